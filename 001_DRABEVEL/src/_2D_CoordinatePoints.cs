/*
 * Keeps a list of points placed on a Kinect color image, measures each point's camera-space 3D
 * position from the depth frame, and draws the points, the lines between linked neighbours,
 * distances and angles, both on a WPF DrawingContext and in an OpenGL scene. Points are added,
 * moved and removed by list index, while a dictionary of occupied pixels maps a screen pixel back
 * to its point and keeps new points from landing on existing ones. Each point may link to a
 * previous and a next point; a pending index set by NextLinePoint decides what the next added
 * point attaches to. Each frame a refresh method updates the 3D positions, then Paint_2D and
 * Paint_3D draw, and flags passed between them decide whether angles, distances and locked points
 * are recalculated. The nested sphere class holds a point's position in metres plus cached
 * floor-corrected copies, and does the geometry and GL drawing.
 */
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;

namespace DRABEVEL
{
    /// <summary>
    /// Each instance owns its points and pixel map; the static fields below are shared by every
    /// instance, so changing a size or the enable flag affects all of them at once.
    /// </summary>
    public class _2D_CoordinatePoints
    {
        /// <summary>
        /// Half the side, in pixels, of the square each new point claims and draws: with 8 a point
        /// covers a 17 by 17 pixel block around its rounded position. Points copy this value into
        /// their own radius when added.
        /// </summary>
        public static int pointSizeRadius = 8;
        /// <summary>
        /// Extra pixel gap between filled-in line points; AddLinePoint spaces them at twice the
        /// point radius plus this value, which is 24 pixels with the defaults.
        /// </summary>
        public static int linePoint_interdistant = 8;
        /// <summary>
        /// Sphere radius passed to the nested Paint call for every point drawn in 3D.
        /// </summary>
        public static float _3DpointSizeRadius = 0.05f;
        /// <summary>
        /// Set by each Paint_3D call so the nested sphere class, which holds no reference to its
        /// owner, can pass every 3D text it draws to this object; when null the text is only drawn.
        /// </summary>
        public static _2DTextDisplay_ClipBoardManage textDisplay_ClipBoardManage;

        /// <summary>
        /// One placed point: its screen position, its measured 3D position, links to its neighbours
        /// in a line, and flags for which labels to show.
        /// </summary>
        private class _2D_CoordinatePoint
        {
            /// <summary>
            /// When true the refresh methods leave the 3D values alone, unless Z is negative or a
            /// forced refresh is pending; Paint_3D also reuses cached corrected positions for
            /// locked points.
            /// </summary>
            public bool fixValues = false;
            public _2D_CoordinatePoint next_CoordinatePoint = null;
            public _2D_CoordinatePoint prev_CoordinatePoint = null;
            public Point _2D_Point = new Point(-1, -1);
            public _3DSphere _3D_Point = new _3DSphere(-1, -1, -1);
            public bool infoText = false;
            /// <summary>
            /// Set when a locked point is unlocked to be measured; on the next refresh it relocks
            /// the point after a second measurement, so a locked point gets two fresh readings
            /// before it freezes.
            /// </summary>
            public bool oneRefresh = false;
            public bool infoDistant = true;
            public bool infoAngle = true;
            public int radius = 8;

            /// <summary>
            /// Copies only the position values and the two lock flags; links, label flags and
            /// radius keep the defaults of a new point, so a copied point has no neighbours and
            /// radius 8.
            /// </summary>
            public _2D_CoordinatePoint GetCopyForCsvOut()
            {
                _2D_CoordinatePoint cp = new _2D_CoordinatePoint();
                cp._2D_Point = new Point(_2D_Point.X, _2D_Point.Y);
                cp._3D_Point = new _3DSphere(_3D_Point.X, _3D_Point.Y, _3D_Point.Z);
                cp.fixValues = this.fixValues;
                cp.oneRefresh = this.oneRefresh;
                return cp;
            }
        }

        /// <summary>
        /// Indexes returned by Add_point and used by every by-index method are positions in this
        /// list, and RemoveAt in ClearPoint shifts every later point down by one.
        /// </summary>
        private List<_2D_CoordinatePoint> listOfPoints = new List<_2D_CoordinatePoint>();
        private bool showNumber = false;
        private Microsoft.Kinect.CoordinateMapper coordinateMapper;
        private int depthWidth = 0;
        private int depthHeigt = 0;
        private int colorWidth = 0;
        private int colorHeigt = 0;
        private int displayWidth = 0;
        private int colorCrop = 0;
        /// <summary>
        /// inUse marks this instance as counted in the static numOfUse; the count rises by one when
        /// the first point is added and falls by one when the list empties, so numOfUse counts the
        /// instances holding at least one point.
        /// </summary>
        private bool inUse = false;
        public static int numOfUse = 0;
        /// <summary>
        /// Global switch; while it is false, Add_point, AddLinePoint and ChangePointPosition do
        /// nothing.
        /// </summary>
        public static bool isEnable = true;
        private int fontSizeSize = 30;
        /// <summary>
        /// Per-instance block with the same effect as a false isEnable on adding and moving points.
        /// </summary>
        public bool notDepthInfo_Block = false;

        /// <summary>
        /// Forces locked points to be measured again on the next refresh; it is set in
        /// Refresh_Values when 3D painting resumes, and cleared at the end of either refresh
        /// method.
        /// </summary>
        private bool refresh_fixed_info = false;
        /// <summary>
        /// True when no Paint_3D ran since the previous Refresh_Values; Paint_2D then recalculates
        /// angles and distances itself, because no 3D pass has done it.
        /// </summary>
        private bool refresh_3D_info = false;

        /// <summary>
        /// Set by Set3DCenterReference to a point's raw camera-space coordinates in metres; the
        /// default vector stays until then.
        /// </summary>
        public OpenTK.Vector3 SelectedCenter = new OpenTK.Vector3(0, 10, 10);

        /// <summary>
        /// Maps each occupied screen pixel to the point covering it. Key = rounded y * (colorWidth
        /// * 10000) + rounded x; with colorWidth 1920 the pixel (100, 50) gives 50 * 19,200,000 +
        /// 100 = 960,000,100. Adding, moving and clearing points keep it in step with every point's
        /// square.
        /// </summary>
        private Dictionary<ulong, _2D_CoordinatePoint> screenUsedPixel = new Dictionary<ulong, _2D_CoordinatePoint>();

        /// <summary>
        /// Brush for dots, lines and labels; Refresh_Values switches it between the two MainWindow
        /// brushes according to depthTable_updated.
        /// </summary>
        private System.Windows.Media.Brush paintColor = MainWindow._2DPoint_Color_Mapping;

        /// <summary>
        /// Stores the mapper and frame sizes used to index the color-to-depth table and the pixel
        /// map; displayWidth is the width used to mirror x, and colorCrop is added to x when
        /// indexing the mapping table.
        /// </summary>
        public _2D_CoordinatePoints(Microsoft.Kinect.CoordinateMapper coordinateMapper, int depthWidth, int depthHeigt, int colorWidth, int colorHeigt, int displayWidth = 1500, int colorCrop = 0)
        {
            this.coordinateMapper = coordinateMapper;
            this.depthWidth = depthWidth;
            this.depthHeigt = depthHeigt;
            this.colorWidth = colorWidth;
            this.colorHeigt = colorHeigt;
            this.colorCrop = colorCrop;
            this.displayWidth = displayWidth;
        }

        /// <summary>
        /// Returns the point's camera-space position in metres. An index at or past the end gives
        /// the zero vector, and a negative index throws inside the try and also yields zero after
        /// logging.
        /// </summary>
        public OpenTK.Vector3 getPointCoordinates(int index)
        {
            try
            {
                if (listOfPoints.Count > index)
                {
                    return new OpenTK.Vector3(listOfPoints[index]._3D_Point.X, listOfPoints[index]._3D_Point.Y, listOfPoints[index]._3D_Point.Z);
                }
                return new OpenTK.Vector3(0, 0, 0);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return new OpenTK.Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// Returns the stored screen position as is, not mirrored; out-of-range indexes yield (0,
        /// 0) the same way as in getPointCoordinates.
        /// </summary>
        public System.Windows.Point getPoint2DCoordinates(int index)
        {
            try
            {
                if (listOfPoints.Count > index)
                {
                    return listOfPoints[index]._2D_Point;
                }
                return new System.Windows.Point(0, 0);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return new System.Windows.Point(0, 0);
            }
        }

        /// <summary>
        /// Per-frame update of the 3D positions from the depth frame. It first settles the
        /// handshake with Paint_3D, then picks a color-to-depth table: the one given, or a fresh
        /// one mapped from depthFrameData when that argument is null. Each point that needs
        /// measuring is looked up in that table, then in the depth frame, and converted to camera
        /// space either by the mapper or by the per-pixel table.
        /// </summary>
        public void Refresh_Values(ushort[] depthFrameData, Microsoft.Kinect.DepthSpacePoint[] colorToDepthMappingArray, Microsoft.Kinect.PointF[] depthFrameToCameraSpaceTable = null, bool depthTable_updated = true)
        {
            // paintColor follows this flag, so the 2D drawing shows whether the depth table was
            // updated for this frame.
            if (depthTable_updated)
            {
                paintColor = MainWindow._2DPoint_Color_Mapping;
            }
            else
            {
                paintColor = MainWindow._2DPoint_Color_NoMapping;
            }

            // _3D_painted is true when Paint_3D ran since the last call. Trace: with 3D painting
            // every frame, refresh_3D_info stays false; with none, it turns true; on the first
            // refresh after 3D painting resumes, refresh_3D_info is still true, so
            // refresh_fixed_info forces locked points to be measured once more.
            if (_3D_painted)
            {
                //３D表示描画中にrefresh_3D_infoがTrueになったら
                if (refresh_3D_info) { refresh_fixed_info = true; }
                refresh_3D_info = false;
            }
            else
            { refresh_3D_info = true; }
            // Reset so the next call can tell whether Paint_3D ran in between.
            _3D_painted = false;

            Microsoft.Kinect.DepthSpacePoint[] folloutArray = null;

            // The mapping is built only when there are points; with none, folloutArray stays null
            // and the loop below is skipped, though paintColor and the flags are still updated.
            if (listOfPoints.Count > 0)
            {
                if (colorToDepthMappingArray == null)
                {
                    // One depth-space entry per color pixel, filled by the mapper from
                    // depthFrameData.
                    folloutArray = new DepthSpacePoint[colorWidth * colorHeigt];
                    coordinateMapper.MapColorFrameToDepthSpace(depthFrameData, folloutArray);
                }
                else
                {
                    folloutArray = colorToDepthMappingArray;
                }
            }


            if (folloutArray != null)
            {
                foreach (var item in listOfPoints)
                {
                    // && binds tighter than ||, so a point is measured when it is unlocked, when
                    // it is locked but still unmeasured (negative Z), or when a forced refresh is
                    // pending.
                    if (item.fixValues == false || (item.fixValues == true && item._3D_Point.Z < 0 || refresh_fixed_info))
                    {
                        // Lock state machine. A locked unmeasured point, or any point under a
                        // forced refresh, is unlocked with oneRefresh set and measured now; on the
                        // next call the else branch relocks it and it is measured once more; after
                        // that it is skipped until its Z turns negative again.
                        if ((item.fixValues == true && item._3D_Point.Z < 0) || refresh_fixed_info)
                        {
                            item.fixValues = false;
                            item.oneRefresh = true;
                        }
                        else if (item.oneRefresh == true)
                        {
                            item.fixValues = true;
                            item.oneRefresh = false;
                        }

                        // An X of -1 is the nested class default and means the point has no screen
                        // position, so it keeps its old 3D values.
                        if (item._2D_Point.X != -1)
                        {
                            if (depthFrameData != null)
                            {
                                try
                                {
                                    DepthSpacePoint depthPoint = new DepthSpacePoint();
                                    // Index into the color-sized table: rounded x plus colorCrop
                                    // plus rounded y times colorWidth. With colorWidth 1920,
                                    // colorCrop 0 and the point (100.4, 50.6), x rounds to 100 and
                                    // y to 51, so the index is 51 * 1920 + 100 = 98,020.
                                    depthPoint.X = folloutArray[(int)(item._2D_Point.X + 0.5) + colorCrop + ((int)(item._2D_Point.Y + 0.5) * colorWidth)].X;
                                    depthPoint.Y = folloutArray[(int)(item._2D_Point.X + 0.5) + colorCrop + ((int)(item._2D_Point.Y + 0.5) * colorWidth)].Y;

                                    // A negative depth-space coordinate means the color pixel has
                                    // no depth match; the point is then marked unmeasured with -1
                                    // on all three axes.
                                    if ((depthPoint.X < 0) || (depthPoint.Y < 0))
                                    {
                                        item._3D_Point.X = -1;
                                        item._3D_Point.Y = -1;
                                        item._3D_Point.Z = -1;
                                    }
                                    else
                                    {
                                        // Depth-space x and y are floats here. Each axis is cast
                                        // before the index is built, as in the per-pixel table
                                        // lookup below.
                                        ushort depth = depthFrameData[(int)depthPoint.Y * depthWidth + (int)depthPoint.X];

                                        CameraSpacePoint pointFromDepth;

                                        // Without a per-pixel table the mapper converts the depth
                                        // pixel and its depth; with one, the table's factors are
                                        // scaled by the depth.
                                        if (depthFrameToCameraSpaceTable == null)
                                        {
                                            pointFromDepth = coordinateMapper.MapDepthPointToCameraSpace(depthPoint, depth);
                                        }
                                        else
                                        {
                                            Microsoft.Kinect.PointF uv = depthFrameToCameraSpaceTable[(int)depthPoint.Y * depthWidth + (int)depthPoint.X];

                                            // Depth is in millimetres and 0.001 turns it into
                                            // metres. Example: factors (0.2, -0.1) with depth 1500
                                            // give X 0.3, Y -0.15 and Z 1.5. A depth of 0 yields Z
                                            // 0, which the drawing methods treat as having no
                                            // depth.
                                            pointFromDepth.X = uv.X * depth * 0.001f;
                                            pointFromDepth.Y = uv.Y * depth * 0.001f;
                                            pointFromDepth.Z = (float)depth * 0.001f;
                                        }

                                        item._3D_Point.X = pointFromDepth.X;
                                        item._3D_Point.Y = pointFromDepth.Y;
                                        item._3D_Point.Z = pointFromDepth.Z;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An index outside either array ends up here; the point keeps
                                    // the 3D values it had before this call.
                                    LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                }
                            }
                            else
                            {
                                // No depth frame: every visited point becomes unmeasured, so a
                                // locked point is picked up again on the next call that has data.
                                item._3D_Point.X = -1;
                                item._3D_Point.Y = -1;
                                item._3D_Point.Z = -1;
                            }
                        }
                    }
                }
            }
            // The forced refresh applies to a single call.
            refresh_fixed_info = false;
        }

        /// <summary>
        /// Copies the raw camera-space coordinates; an invalid index throws to the caller, as there
        /// is no try here.
        /// </summary>
        public void Set3DCenterReference(int index)
        {
            SelectedCenter = new OpenTK.Vector3(listOfPoints[index]._3D_Point.X, listOfPoints[index]._3D_Point.Y, listOfPoints[index]._3D_Point.Z);
        }

        /// <summary>
        /// Hit test: returns the list index of the point whose square covers the rounded pixel, or
        /// -1. IndexOf matches by reference, since the nested class does not override Equals, and
        /// it scans the list, so the cost grows with the number of points.
        /// </summary>
        public int checkPixelUsed(System.Windows.Point _2DPoint)
        {
            try
            {
                ulong index =
                    ((ulong)(_2DPoint.Y + 0.5) * ((ulong)colorWidth * 10000)) + (ulong)(_2DPoint.X + 0.5);

                if (screenUsedPixel.ContainsKey(index))
                {
                    _2D_CoordinatePoint ret = screenUsedPixel[(ulong)(_2DPoint.Y + 0.5) * ((ulong)colorWidth * 10000) + (ulong)(_2DPoint.X + 0.5)];
                    // The dictionary holds the point object, not its index, so the index returned
                    // stays correct after earlier points are removed.
                    return listOfPoints.IndexOf(ret);
                }
                return -1;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return -1;
            }
        }

        public int getNumberOf2DPoint()
        {
            return listOfPoints.Count;
        }

        /// <summary>
        /// Probes only the four corners of the square a new point would take, using the static
        /// radius. Example with radius 8 and point (100.6, 40.2): the centre rounds to (101, 40)
        /// and the corners probed are (93, 32), (93, 48), (109, 32) and (109, 48). Any hit refuses
        /// the point.
        /// </summary>
        public bool CheckPointAllowed(System.Windows.Point _2DPoint)
        {
            List<System.Windows.Point> pointPerimeter = new List<Point>();

            pointPerimeter.Add(new Point((int)(_2DPoint.X + 0.5) - pointSizeRadius, (int)(_2DPoint.Y + 0.5) - pointSizeRadius));
            pointPerimeter.Add(new Point((int)(_2DPoint.X + 0.5) - pointSizeRadius, (int)(_2DPoint.Y + 0.5) + pointSizeRadius));
            pointPerimeter.Add(new Point((int)(_2DPoint.X + 0.5) + pointSizeRadius, (int)(_2DPoint.Y + 0.5) - pointSizeRadius));
            pointPerimeter.Add(new Point((int)(_2DPoint.X + 0.5) + pointSizeRadius, (int)(_2DPoint.Y + 0.5) + pointSizeRadius));

            foreach (var item in pointPerimeter)
            {
                if (checkPixelUsed(item) != -1) return false;
            }

            return true;
        }

        /// <summary>
        /// Same corner probe with an explicit radius; ChangePointPosition passes the moved point's
        /// own radius.
        /// </summary>
        public bool CheckPointAllowed(System.Windows.Point _2DPoint, int radius)
        {
            List<System.Windows.Point> pointPerimeter = new List<Point>();

            pointPerimeter.Add(new Point((int)(_2DPoint.X + 0.5) - radius, (int)(_2DPoint.Y + 0.5) - radius));
            pointPerimeter.Add(new Point((int)(_2DPoint.X + 0.5) - radius, (int)(_2DPoint.Y + 0.5) + radius));
            pointPerimeter.Add(new Point((int)(_2DPoint.X + 0.5) + radius, (int)(_2DPoint.Y + 0.5) - radius));
            pointPerimeter.Add(new Point((int)(_2DPoint.X + 0.5) + radius, (int)(_2DPoint.Y + 0.5) + radius));

            foreach (var item in pointPerimeter)
            {
                if (checkPixelUsed(item) != -1) return false;
            }

            return true;
        }

        /// <summary>
        /// Adds a point and returns its list index, or -1 when disabled, blocked or refused by the
        /// corner probe. It registers the point's whole pixel square and, when NextLinePoint set a
        /// pending index, links the new point to that one and clears the pending index.
        /// </summary>
        public int Add_point(System.Windows.Point _2DPoint, bool fixValues = false, bool infoDisplay = true, bool infoDistant = true, bool infoAngle = true)
        {
            if (!isEnable || notDepthInfo_Block) return -1;

            if (CheckPointAllowed(_2DPoint))
            {
                _2D_CoordinatePoint point = new _2D_CoordinatePoint();
                point.fixValues = fixValues;
                point._2D_Point = _2DPoint;
                point.infoText = infoDisplay;
                point.infoDistant = infoDistant;
                // A Z of -1 marks the point unmeasured, so a point created locked is still
                // measured by the next refresh.
                point._3D_Point.Z = -1;
                point.infoAngle = infoAngle;
                // The radius is stored per point so that later moves and removals clear the same
                // square even if pointSizeRadius changes in the meantime.
                point.radius = pointSizeRadius;

                listOfPoints.Add(point);


                // Counted once per instance, however many points it holds.
                if (!inUse)
                {
                    inUse = true;
                    numOfUse++;
                }

                int add_index = listOfPoints.Count;

                // Registers every pixel of the (2r+1) by (2r+1) square, 289 keys for radius 8.
                // Dictionary.Add throws on a key already present, so the square must be free.
                for (int y_plus_or_minus = (int)(_2DPoint.Y + 0.5) - pointSizeRadius; y_plus_or_minus <= (int)(_2DPoint.Y + 0.5) + pointSizeRadius; y_plus_or_minus++)
                {
                    for (int x_plus_or_minus = (int)(_2DPoint.X + 0.5) - pointSizeRadius; x_plus_or_minus <= (int)(_2DPoint.X + 0.5) + pointSizeRadius; x_plus_or_minus++)
                    {
                        screenUsedPixel.Add(((ulong)y_plus_or_minus * ((ulong)colorWidth * 10000)) + (ulong)x_plus_or_minus, listOfPoints[add_index - 1]);
                    }
                }

                if (nextLine_indexPoint != -1)
                {
                    // If the pending point already has a next neighbour but no previous one, the
                    // new point goes in front of it; otherwise the new point becomes the pending
                    // point's next, replacing any next it had.
                    if (listOfPoints[nextLine_indexPoint].next_CoordinatePoint != null && listOfPoints[nextLine_indexPoint].prev_CoordinatePoint == null)
                    {
                        listOfPoints[nextLine_indexPoint].prev_CoordinatePoint = point;
                        point.next_CoordinatePoint = listOfPoints[nextLine_indexPoint];
                    }
                    else
                    {
                        listOfPoints[nextLine_indexPoint].next_CoordinatePoint = point;
                        point.prev_CoordinatePoint = listOfPoints[nextLine_indexPoint];
                    }

                    nextLine_indexPoint = -1;
                }

                // The new point is always appended, so its index is the last one.
                return listOfPoints.Count - 1;

            }
            return -1;
        }

        /// <summary>
        /// Adds an end point and fills the gap to the pending start point with evenly spaced locked
        /// points, chaining them all. Returns false when disabled, when the end point is refused
        /// (the pending index is then kept), or when no start is pending (the end point stays,
        /// unlinked).
        /// </summary>
        public bool AddLinePoint(System.Windows.Point _2DPoint)
        {
            if (!isEnable || notDepthInfo_Block) return false;

            // The pending index is cleared so Add_point adds the end point without linking it; the
            // chain is joined to the end point at the bottom instead.
            int tmpIndex = nextLine_indexPoint;
            nextLine_indexPoint = -1;

            int retIndex = Add_point(_2DPoint, true, false, false, false);

            if (retIndex == -1)
            {
                nextLine_indexPoint = tmpIndex;
                return false;
            }
            else if (tmpIndex == -1)
            {
                return false;
            }

            _2D_CoordinatePoint pre_point = listOfPoints[tmpIndex];
            // Like the end point added above, the start point is locked and shows no distance or
            // angle, so a drawn line carries no labels.
            pre_point.fixValues = true;

            pre_point.infoAngle = false;
            pre_point.infoDistant = false;


            _2D_CoordinatePoint new_point = listOfPoints[retIndex];

            double disntant = Math.Sqrt(Math.Pow(new_point._2D_Point.X - pre_point._2D_Point.X, 2) + Math.Pow(new_point._2D_Point.Y - pre_point._2D_Point.Y, 2));

            // Spacing between filled points: 2 * 8 + 8 = 24 pixels with the defaults.
            double point_interdistant = (pointSizeRadius * 2) + linePoint_interdistant;

            // Trace for a horizontal 100-pixel line: 100 / 24 truncates to 4, so points are tried
            // at 24, 48, 72 and 96 along it. The one at 96 is refused, since its corner (104, y -
            // 8) lies inside the end point's square, and is skipped.
            int num_points = (int)(disntant / point_interdistant);

            OpenTK.Vector2d line = new OpenTK.Vector2d(new_point._2D_Point.X - pre_point._2D_Point.X, new_point._2D_Point.Y - pre_point._2D_Point.Y);

            line.Normalize();

            _2D_CoordinatePoint current_point = pre_point;
            // Each accepted filler becomes the pending point so the next one links after it; a
            // refused filler leaves the pending index on the last accepted point.
            nextLine_indexPoint = tmpIndex;
            for (int i = 1; i <= num_points; i++)
            {
                // Positions run along the unit direction from the start; rounding is left to
                // Add_point.
                Point newPoint = new Point(pre_point._2D_Point.X + line.X * (i * point_interdistant), pre_point._2D_Point.Y + line.Y * (i * point_interdistant));

                tmpIndex = Add_point(newPoint, true, false, false, false);

                if (tmpIndex != -1)
                {
                    nextLine_indexPoint = tmpIndex;
                }
            }

            // Closes the chain from the last accepted point, or from the start when none was
            // accepted, to the end point, then clears the pending index.
            listOfPoints[nextLine_indexPoint].next_CoordinatePoint = new_point;
            new_point.prev_CoordinatePoint = listOfPoints[nextLine_indexPoint];
            nextLine_indexPoint = -1;
            return true;
        }

        /// <summary>
        /// Moves a point by freeing its square, probing the new place with the point's own radius,
        /// and registering the square again at the new place, or at the old one when refused. A
        /// moved point is unlocked and its oneRefresh cleared, so the next refresh measures it
        /// normally.
        /// </summary>
        public void ChangePointPosition(System.Windows.Point _2DPoint_NewPosition, int point_index)
        {
            if (!isEnable || notDepthInfo_Block) return;
            try
            {
                // The old square is freed first so the point cannot block its own new position.
                for (int y_plus_or_minus = (int)(listOfPoints[point_index]._2D_Point.Y + 0.5) - listOfPoints[point_index].radius; y_plus_or_minus <= (int)(listOfPoints[point_index]._2D_Point.Y + 0.5) + listOfPoints[point_index].radius; y_plus_or_minus++)
                {
                    for (int x_plus_or_minus = (int)(listOfPoints[point_index]._2D_Point.X + 0.5) - listOfPoints[point_index].radius; x_plus_or_minus <= (int)(listOfPoints[point_index]._2D_Point.X + 0.5) + listOfPoints[point_index].radius; x_plus_or_minus++)
                    {
                        screenUsedPixel.Remove(((ulong)y_plus_or_minus * ((ulong)colorWidth * 10000)) + (ulong)x_plus_or_minus);
                    }
                }

                if (CheckPointAllowed(_2DPoint_NewPosition, listOfPoints[point_index].radius))
                {
                    listOfPoints[point_index]._2D_Point = _2DPoint_NewPosition;
                    listOfPoints[point_index].fixValues = false;
                    listOfPoints[point_index].oneRefresh = false;

                    for (int y_plus_or_minus = (int)(_2DPoint_NewPosition.Y + 0.5) - listOfPoints[point_index].radius; y_plus_or_minus <= (int)(_2DPoint_NewPosition.Y + 0.5) + listOfPoints[point_index].radius; y_plus_or_minus++)
                    {
                        for (int x_plus_or_minus = (int)(_2DPoint_NewPosition.X + 0.5) - listOfPoints[point_index].radius; x_plus_or_minus <= (int)(_2DPoint_NewPosition.X + 0.5) + listOfPoints[point_index].radius; x_plus_or_minus++)
                        {
                            screenUsedPixel.Add(((ulong)y_plus_or_minus * ((ulong)colorWidth * 10000)) + (ulong)x_plus_or_minus, listOfPoints[point_index]);
                        }
                    }
                }
                else
                {
                    // Refused move: the same square is restored at the old position, and the point
                    // keeps its lock state.
                    for (int y_plus_or_minus = (int)(listOfPoints[point_index]._2D_Point.Y + 0.5) - listOfPoints[point_index].radius; y_plus_or_minus <= (int)(listOfPoints[point_index]._2D_Point.Y + 0.5) + listOfPoints[point_index].radius; y_plus_or_minus++)
                    {
                        for (int x_plus_or_minus = (int)(listOfPoints[point_index]._2D_Point.X + 0.5) - listOfPoints[point_index].radius; x_plus_or_minus <= (int)(listOfPoints[point_index]._2D_Point.X + 0.5) + listOfPoints[point_index].radius; x_plus_or_minus++)
                        {
                            screenUsedPixel.Add(((ulong)y_plus_or_minus * ((ulong)colorWidth * 10000)) + (ulong)x_plus_or_minus, listOfPoints[point_index]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Unlinks the point from both neighbours, frees its square and removes it from the list.
        /// Later points move down one index, so callers holding indexes must look them up again;
        /// the pending line index is reset for the same reason.
        /// </summary>
        public void ClearPoint(int index)
        {
            try
            {
                if (listOfPoints[index].prev_CoordinatePoint != null)
                {
                    listOfPoints[index].prev_CoordinatePoint.next_CoordinatePoint = null;
                }

                if (listOfPoints[index].next_CoordinatePoint != null)
                {
                    listOfPoints[index].next_CoordinatePoint.prev_CoordinatePoint = null;
                }

                for (int y_plus_or_minus = (int)(listOfPoints[index]._2D_Point.Y + 0.5) - listOfPoints[index].radius; y_plus_or_minus <= (int)(listOfPoints[index]._2D_Point.Y + 0.5) + listOfPoints[index].radius; y_plus_or_minus++)
                {
                    for (int x_plus_or_minus = (int)(listOfPoints[index]._2D_Point.X + 0.5) - listOfPoints[index].radius; x_plus_or_minus <= (int)(listOfPoints[index]._2D_Point.X + 0.5) + listOfPoints[index].radius; x_plus_or_minus++)
                    {
                        screenUsedPixel.Remove(((ulong)y_plus_or_minus * ((ulong)colorWidth * 10000)) + (ulong)x_plus_or_minus);
                    }
                }
                listOfPoints.RemoveAt(index);
                nextLine_indexPoint = -1;

                // Last point gone: the instance leaves the static count.
                if (listOfPoints.Count == 0)
                {
                    if (inUse)
                    {
                        numOfUse--;
                        inUse = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Toggles whether coordinates are shown next to the point; an invalid index throws to the
        /// caller.
        /// </summary>
        public void ChangeInfoText(int index)
        {
            if (listOfPoints[index].infoText)
            {
                listOfPoints[index].infoText = false;
            }
            else
            {
                listOfPoints[index].infoText = true;
            }
        }

        /// <summary>
        /// Returns true when the index is invalid, after logging.
        /// </summary>
        public bool GetInfoText(int index)
        {
            try
            {
                return listOfPoints[index].infoText;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return true;
            }
        }

        /// <summary>
        /// Locks the point's 3D values; the refresh methods still measure it while its Z is
        /// negative.
        /// </summary>
        public void FixPoint(int index)
        {
            try
            {
                listOfPoints[index].fixValues = true;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Locks every point; on an empty list nothing happens.
        /// </summary>
        public void FixAllPoint()
        {
            try
            {
                for (int i = 0; i < listOfPoints.Count; i++)
                {
                    listOfPoints[i].fixValues = true;
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Index of the point the next added point links to, or -1 for none. Add_point consumes it;
        /// ClearPoint and Clear reset it.
        /// </summary>
        private int nextLine_indexPoint = -1;

        /// <summary>
        /// The index is not checked here; Add_point uses it as given.
        /// </summary>
        public void NextLinePoint(int index)
        {
            nextLine_indexPoint = index;
        }

        /// <summary>
        /// Removes all points and pixel entries, and leaves the static count if this instance was
        /// counted.
        /// </summary>
        public void Clear()
        {
            if (inUse)
            {
                numOfUse--;
                inUse = false;
            }
            listOfPoints.Clear();
            screenUsedPixel.Clear();
            nextLine_indexPoint = -1;
        }

        /// <summary>
        /// Toggles drawing of the 1-based point numbers for all points of this instance.
        /// </summary>
        public void Change_ShowNumber_All()
        {
            showNumber = !showNumber;
        }

        public bool Get_ShowNumber()
        {
            return showNumber;
        }

        /// <summary>
        /// Draws on a WPF context. For each point it recalculates the angle when refresh_3D_info is
        /// set and both neighbours exist, then draws the dot and label, the segment to its next
        /// point with its distance label, and the point number. With kagami true the stored
        /// positions are used; otherwise x is mirrored as displayWidth - x, so with width 1500 a
        /// point at x 300 is drawn at 1200.
        /// </summary>
        public void Paint_2D(System.Windows.Media.DrawingContext dc, Microsoft.Kinect.Vector4 floorClipPlane, bool kagami)
        {
            // Incremented before use, so the numbers shown start at 1.
            int index = 0;
            foreach (var item in listOfPoints)
            {
                index++;

                // Only when no 3D pass ran since the last refresh; otherwise Paint_3D has already
                // set the angle.
                if (refresh_3D_info)
                {
                    if (item.next_CoordinatePoint != null && item.prev_CoordinatePoint != null && item.infoAngle)
                    {
                        item._3D_Point.CalculateAngle(item.prev_CoordinatePoint._3D_Point, item.next_CoordinatePoint._3D_Point, floorClipPlane);
                    }
                }

                DrawPointCoordinates(item, dc, kagami, floorClipPlane);

                // Segments are drawn only from a point to its next, so each link is drawn once.
                if (item.next_CoordinatePoint != null)
                {
                    if (kagami)
                    {
                        dc.DrawLine(new Pen(paintColor, 3), item._2D_Point, item.next_CoordinatePoint._2D_Point);
                    }
                    else
                    {
                        Point p1 = new Point(displayWidth - item._2D_Point.X, item._2D_Point.Y);
                        Point p2 = new Point(displayWidth - item.next_CoordinatePoint._2D_Point.X, item.next_CoordinatePoint._2D_Point.Y);

                        dc.DrawLine(new Pen(paintColor, 3), p1, p2);
                    }

                    // The distance label needs both ends to allow it; filled line points never do.
                    if (item.infoDistant && item.next_CoordinatePoint.infoDistant)
                    {
                        if (refresh_3D_info)
                        {
                            item._3D_Point.CalculateDistant(item.next_CoordinatePoint._3D_Point, floorClipPlane);
                        }
                        DrawDistantance(item, dc, kagami);
                    }
                }

                if (showNumber)
                {
                    DrawPointNumber(item, index, dc, kagami);
                }
            }
        }

        /// <summary>
        /// Starts true so the first Refresh_Values counts as following a 3D pass.
        /// </summary>
        private bool _3D_painted = true;
        /// <summary>
        /// Draws every measured point (Z above 0) in the OpenGL scene, with its line to the next
        /// point, the distance text, the angle arc and the coordinate text. When a point and its
        /// neighbours are all locked, the sphere methods get refresh false and reuse the corrected
        /// positions stored by an earlier call. Setting _3D_painted tells the next Refresh_Values
        /// that the 3D values were just handled.
        /// </summary>
        public void Paint_3D(Microsoft.Kinect.Vector4 floorClipPlane, ushort angleX, ushort angleY, bool kagami, int resolution_h, int resolution_w, _2DTextDisplay_ClipBoardManage textDisplay_ClipBoardManage)
        {
            _2D_CoordinatePoints.textDisplay_ClipBoardManage = textDisplay_ClipBoardManage;
            _3D_painted = true;
            foreach (var item in listOfPoints)
            {
                if (item._3D_Point.Z > 0)
                {
                    if (item.next_CoordinatePoint != null)
                    {
                        // The sphere is drawn from cached corrected values when this point and its
                        // next are both locked.
                        if (item.fixValues == true && item.next_CoordinatePoint.fixValues == true)
                        {
                            item._3D_Point.Paint(floorClipPlane, false, _3DpointSizeRadius);
                        }
                        else
                        {
                            item._3D_Point.Paint(floorClipPlane, true, _3DpointSizeRadius);
                        }
                    }
                    else
                    {
                        if (item.fixValues == true)
                        {
                            item._3D_Point.Paint(floorClipPlane, false, _3DpointSizeRadius);
                        }
                        else
                        {
                            item._3D_Point.Paint(floorClipPlane, true, _3DpointSizeRadius);
                        }
                    }

                    // PaintLine runs before DrawDistantText because it refreshes the corrected
                    // positions of this point and its next, which the midpoint of the distance
                    // text reads.
                    if (item.next_CoordinatePoint != null)
                    {

                        if (item.fixValues == true && item.next_CoordinatePoint.fixValues == true)
                        {
                            item._3D_Point.PaintLine(item.next_CoordinatePoint._3D_Point, floorClipPlane, false);
                            if (item.infoDistant && item.next_CoordinatePoint.infoDistant)
                            {
                                item._3D_Point.DrawDistantText(item.next_CoordinatePoint._3D_Point, floorClipPlane, angleX, angleY, kagami, System.Drawing.Color.Yellow, resolution_h, resolution_w, false);
                            }
                        }
                        else
                        {
                            item._3D_Point.PaintLine(item.next_CoordinatePoint._3D_Point, floorClipPlane, true);
                            if (item.infoDistant && item.next_CoordinatePoint.infoDistant)
                            {
                                item._3D_Point.DrawDistantText(item.next_CoordinatePoint._3D_Point, floorClipPlane, angleX, angleY, kagami, System.Drawing.Color.Yellow, resolution_h, resolution_w, true);
                            }
                        }

                        // An angle needs both neighbours; cached values are used only when all
                        // three points are locked.
                        if (item.prev_CoordinatePoint != null && item.infoAngle)
                        {
                            if (item.fixValues == true && item.next_CoordinatePoint.fixValues == true && item.prev_CoordinatePoint.fixValues == true)
                            {
                                if (item.infoAngle)
                                {
                                    item._3D_Point.PaintAngle(item.prev_CoordinatePoint._3D_Point, item.next_CoordinatePoint._3D_Point, floorClipPlane, false);
                                }
                            }
                            else
                            {
                                if (item.infoAngle)
                                {
                                    item._3D_Point.PaintAngle(item.prev_CoordinatePoint._3D_Point, item.next_CoordinatePoint._3D_Point, floorClipPlane);
                                }
                            }

                            // The angle text uses the angle just computed by PaintAngle or the one
                            // stored from before.
                            if (item.infoText)
                            {
                                string str = "[" + item._3D_Point.X.ToString("N3") + " | " + item._3D_Point.Y.ToString("N3") + " | " + item._3D_Point.Z.ToString("N3") + " | " + item._3D_Point.angle.ToString("N1") + "°]";
                                item._3D_Point.DrawText(str, angleX, angleY, kagami, System.Drawing.Color.Red, resolution_h, resolution_w);
                            }
                            else
                            {
                                string str = "[" + item._3D_Point.angle.ToString("N1") + "°]";
                                item._3D_Point.DrawText(str, angleX, angleY, kagami, System.Drawing.Color.Red, resolution_h, resolution_w);
                            }
                        }
                        else
                        {
                            // With no angle shown the angle is cleared to 0, so
                            // DrawPointCoordinates, which treats 0 as no angle, stops showing a
                            // stale value.
                            item._3D_Point.angle = 0;
                            if (item.infoText)
                            {
                                string str = "[" + item._3D_Point.X.ToString("N3") + " | " + item._3D_Point.Y.ToString("N3") + " | " + item._3D_Point.Z.ToString("N3") + "]";
                                item._3D_Point.DrawText(str, angleX, angleY, kagami, System.Drawing.Color.Red, resolution_h, resolution_w);
                            }
                        }
                    }
                    else
                    {
                        item._3D_Point.angle = 0;
                        if (item.infoText)
                        {
                            string str = "[" + item._3D_Point.X.ToString("N3") + " | " + item._3D_Point.Y.ToString("N3") + " | " + item._3D_Point.Z.ToString("N3") + "]";
                            item._3D_Point.DrawText(str, angleX, angleY, kagami, System.Drawing.Color.Red, resolution_h, resolution_w);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the distance label at the on-screen midpoint of the segment. Past x 750 the text
        /// is right-aligned; whether it is lifted by fontSizeSize + 5 depends on the slope of the
        /// segment, tested on stored coordinates on the right side and on mirrored ones on the
        /// left.
        /// </summary>
        private void DrawDistantance(_2D_CoordinatePoint point, System.Windows.Media.DrawingContext drawingContext, bool kagami)
        {
            System.Windows.Point draw_distance_point;

            Point p1;
            Point p2;
            if (kagami)
            {
                p1 = new Point(point._2D_Point.X, point._2D_Point.Y);
                p2 = new Point(point.next_CoordinatePoint._2D_Point.X, point.next_CoordinatePoint._2D_Point.Y);
            }
            else
            {
                p1 = new Point(displayWidth - point._2D_Point.X, point._2D_Point.Y);
                p2 = new Point(displayWidth - point.next_CoordinatePoint._2D_Point.X, point.next_CoordinatePoint._2D_Point.Y);
            }

            draw_distance_point = new Point((p2.X + p1.X) / 2, (p2.Y + p1.Y) / 2);

            FormattedText text = new FormattedText("[" + point._3D_Point.distant.ToString("N3") + "m]", CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), fontSizeSize, System.Windows.Media.Brushes.Yellow);

            if (draw_distance_point.X > 750)
            {
                text.TextAlignment = System.Windows.TextAlignment.Right;
                if ((point._2D_Point.X < point.next_CoordinatePoint._2D_Point.X && point._2D_Point.Y > point.next_CoordinatePoint._2D_Point.Y) ||
                    (point._2D_Point.X > point.next_CoordinatePoint._2D_Point.X && point._2D_Point.Y < point.next_CoordinatePoint._2D_Point.Y))
                {
                    draw_distance_point.Y = draw_distance_point.Y - (fontSizeSize + 5);
                }
            }
            else
            {
                if ((p1.X < p2.X && p1.Y < p2.Y) || (p1.X > p2.X && p1.Y > p2.Y))
                {
                    draw_distance_point.Y = draw_distance_point.Y - (fontSizeSize + 5);
                }
            }

            // Outline effect: the text is drawn in black at (+2, -2) and (-2, -2) from the label
            // position, then in yellow at the position itself.
            text.SetForegroundBrush(System.Windows.Media.Brushes.Black);
            draw_distance_point.X += 2;
            draw_distance_point.Y -= 2;
            drawingContext.DrawText(text, draw_distance_point);
            draw_distance_point.X -= 4;
            drawingContext.DrawText(text, draw_distance_point);
            draw_distance_point.X += 2;
            draw_distance_point.Y += 2;
            text.SetForegroundBrush(System.Windows.Media.Brushes.Yellow);
            drawingContext.DrawText(text, draw_distance_point);
        }

        /// <summary>
        /// Draws an arc of orange dots at pc between the arms to p1 and p2. Its radius is half the
        /// shorter arm: with pc (0, 0), p1 (40, 0) and p2 (0, 20) the half-arms are 20 and 10, so r
        /// is 10.
        /// </summary>
        private void Draw2DPointArcAngle(System.Windows.Point pc, System.Windows.Point p1, System.Windows.Point p2, System.Windows.Media.DrawingContext dc, int num_point = 30)
        {
            System.Windows.Point p11 = new Point((pc.X + p1.X) / 2, (pc.Y + p1.Y) / 2);
            System.Windows.Point p22 = new Point((pc.X + p2.X) / 2, (pc.Y + p2.Y) / 2);

            double r1 = Math.Sqrt(Math.Pow(pc.X - p11.X, 2) + Math.Pow(pc.Y - p11.Y, 2));
            double r2 = Math.Sqrt(Math.Pow(pc.X - p22.X, 2) + Math.Pow(pc.Y - p22.Y, 2));

            double r;

            System.Windows.Point start;
            System.Windows.Point end;

            if (r1 > r2)
            {
                r = r2;

                OpenTK.Vector2d retDir = new Vector2d((p1.X - pc.X), (p1.Y - pc.Y));
                retDir.Normalize();
                start = new Point(pc.X + (retDir * r).X, pc.Y + (retDir * r).Y);
                end = p22;
            }
            else
            {
                r = r1;

                OpenTK.Vector2d retDir = new Vector2d((p2.X - pc.X), (p2.Y - pc.Y));
                retDir.Normalize();
                start = p11;
                end = new Point(pc.X + (retDir * r).X, pc.Y + (retDir * r).Y);
            }

            // Atan2 gets x before y here, so the angles are measured from the y axis; only their
            // difference is used.
            double start_angle = Math.Atan2(p1.X - pc.X, p1.Y - pc.Y);
            double end_angle = Math.Atan2(p2.X - pc.X, p2.Y - pc.Y);

            double total_angle = end_angle - start_angle;

            double _total_angle = start_angle - end_angle;

            OpenTK.Vector2d start_direc = new Vector2d((p1.X - pc.X), (p1.Y - pc.Y));
            OpenTK.Vector2d end_direc = new Vector2d((p2.X - pc.X), (p2.Y - pc.Y));

            // A difference over pi is wrapped to the shorter way round and the arm directions are
            // swapped. Example: a start of -170 degrees and an end of 170 degrees give 340, which
            // becomes -20.
            if (Math.Abs(total_angle) > Math.PI)
            {
                total_angle = Math.Sign(total_angle) * (Math.Abs(total_angle) - 2 * Math.PI);

                double temp = end_angle;
                end_angle = start_angle;
                start_angle = temp;

                start_direc = new Vector2d((p2.X - pc.X), (p2.Y - pc.Y));
                end_direc = new Vector2d((p1.X - pc.X), (p1.Y - pc.Y));
            }

            start_direc.Normalize();
            end_direc.Normalize();

            double t;

            t = 0;

            // Steps t from 0.01 by 0.05 up to about 1.01, so roughly 21 dots are drawn.
            for (t = 0.01; t <= 1 + 0.01; t += 0.05)
            {

                // slerp
                double left_theta = Math.Sin((1 - t) * total_angle) / Math.Sin(total_angle);
                double right_theta = Math.Sin(t * total_angle) / Math.Sin(total_angle);


                // Spherical interpolation of the two unit directions, weighted by sin((1 - t) *
                // angle) and sin(t * angle) over sin(angle); the result is scaled by r from the
                // centre point.
                Vector2d result = (Vector2d.Multiply(end_direc, (float)left_theta) + Vector2d.Multiply(start_direc, (float)right_theta)); ;

                System.Windows.Point line_point = new Point(pc.X + Vector2d.Multiply(result, r).X, pc.Y + Vector2d.Multiply(result, r).Y);
                dc.DrawEllipse(System.Windows.Media.Brushes.Orange, new Pen(System.Windows.Media.Brushes.Orange, 3), line_point, 2, 2);
            }
        }

        /// <summary>
        /// Draws a point's dot and, when wanted, its label. Label text: no depth when Z is 0 or
        /// less; the angle, with coordinates if infoText, when an angle is stored and allowed, plus
        /// the on-screen arc; otherwise a resource string followed by the coordinates. p1 is the
        /// next and p2 the previous point in screen space, left at (0, 0) when missing.
        /// </summary>
        private void DrawPointCoordinates(_2D_CoordinatePoint point, System.Windows.Media.DrawingContext drawingContext, bool kagami, Microsoft.Kinect.Vector4 floorClipPlane)
        {
            FormattedText text;

            System.Windows.Point draw_coordinate_point;
            Point p0;
            Point p1 = default(Point);
            Point p2 = default(Point);

            if (kagami)
            {
                p0 = new Point(point._2D_Point.X, point._2D_Point.Y);
                draw_coordinate_point = p0;

                if (point.next_CoordinatePoint != null)
                {
                    p1 = new Point(point.next_CoordinatePoint._2D_Point.X, point.next_CoordinatePoint._2D_Point.Y);
                }
                if (point.prev_CoordinatePoint != null)
                {
                    p2 = new Point(point.prev_CoordinatePoint._2D_Point.X, point.prev_CoordinatePoint._2D_Point.Y);
                }
            }
            else
            {
                p0 = new Point(displayWidth - point._2D_Point.X, point._2D_Point.Y);
                draw_coordinate_point = p0;

                if (point.next_CoordinatePoint != null)
                {
                    p1 = new Point(displayWidth - point.next_CoordinatePoint._2D_Point.X, point.next_CoordinatePoint._2D_Point.Y);
                }
                if (point.prev_CoordinatePoint != null)
                {
                    p2 = new Point(displayWidth - point.prev_CoordinatePoint._2D_Point.X, point.prev_CoordinatePoint._2D_Point.Y);
                }
            }

            if (point._3D_Point.Z <= 0)
            {
                text = new FormattedText("[NOT DEPTH INFO]", CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), fontSizeSize, paintColor);
            }
            else if (point._3D_Point.angle != 0 && point.infoAngle)
            {
                if (point.infoText)
                {
                    text = new FormattedText("[" + point._3D_Point.X.ToString("N3") + " | " + point._3D_Point.Y.ToString("N3") + " | " + point._3D_Point.Z.ToString("N3") + " | " + point._3D_Point.angle.ToString("N1") + "°]", CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), fontSizeSize, paintColor);
                }
                else
                {
                    text = new FormattedText("[" + point._3D_Point.angle.ToString("N1") + "°]", CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), fontSizeSize, paintColor);
                }
                Draw2DPointArcAngle(p0, p1, p2, drawingContext, 30);
            }
            else
            {
                // The prefix text comes from the application's resources by key and is looked up
                // on every draw.
                string _2D_Coordinates_Line_RAW = System.Windows.Application.Current.TryFindResource(@"_2D_Coordinates_Line_RAW").ToString();

                text = new FormattedText(_2D_Coordinates_Line_RAW + "[" + point._3D_Point.X.ToString("N3") + " | " + point._3D_Point.Y.ToString("N3") + " | " + point._3D_Point.Z.ToString("N3") + "]", CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), fontSizeSize, paintColor);
            }

            System.Windows.Point draw_pointInfo = new System.Windows.Point(p0.X, p0.Y);

            // Past x 750 the label is right-aligned and placed left of the dot. It goes above the
            // dot when the neighbour lies lower and on the side the text runs toward, and 10
            // pixels below it otherwise.
            if (p0.X > 750)
            {
                text.TextAlignment = System.Windows.TextAlignment.Right;
                if (point.next_CoordinatePoint != null)
                {
                    if (p0.X > p1.X && p0.Y < p1.Y)
                    {
                        draw_pointInfo.Y = draw_pointInfo.Y - (fontSizeSize + 10);
                    }
                    else
                    {
                        draw_pointInfo.Y = draw_pointInfo.Y + 10;
                    }
                }
                else if (point.prev_CoordinatePoint != null)
                {
                    if (p0.X > p2.X && p0.Y < p2.Y)
                    {
                        draw_pointInfo.Y = draw_pointInfo.Y - (fontSizeSize + 10);
                    }
                    else
                    {
                        draw_pointInfo.Y = draw_pointInfo.Y + 10;
                    }
                }
                else
                {
                    draw_pointInfo.Y = draw_pointInfo.Y + 10;
                }
                draw_pointInfo.X -= 15;
            }
            else
            {
                if (point.next_CoordinatePoint != null)
                {
                    if ((p0.X < p1.X && p0.Y < p1.Y))
                    {
                        draw_pointInfo.Y = draw_pointInfo.Y - (fontSizeSize + 10);
                    }
                    else
                    {
                        draw_pointInfo.Y = draw_pointInfo.Y + 10;
                    }
                }
                else if (point.prev_CoordinatePoint != null)
                {
                    if ((p0.X < p2.X && p0.Y < p2.Y))
                    {
                        draw_pointInfo.Y = draw_pointInfo.Y - (fontSizeSize + 10);
                    }
                    else
                    {
                        draw_pointInfo.Y = draw_pointInfo.Y + 10;
                    }
                }
                else
                {
                    draw_pointInfo.Y = draw_pointInfo.Y + 10;
                }
                draw_pointInfo.X -= 15;
            }





            // The label is drawn only with coordinates on, no depth, or an angle to show; plain
            // coordinate text is otherwise skipped. The outline is the same as in DrawDistantance,
            // with paintColor on top.
            if (point.infoText || text.Text.Contains(@"NOT DEPTH INFO") || (!point.infoText && point._3D_Point.angle != 0 && point.infoAngle))
            {
                text.SetForegroundBrush(System.Windows.Media.Brushes.Black);
                draw_pointInfo.X += 2;
                draw_pointInfo.Y -= 2;
                drawingContext.DrawText(text, draw_pointInfo);
                draw_pointInfo.X -= 4;
                drawingContext.DrawText(text, draw_pointInfo);
                draw_pointInfo.X += 2;
                draw_pointInfo.Y += 2;
                text.SetForegroundBrush(paintColor);
                drawingContext.DrawText(text, draw_pointInfo);
            }

            // The dot uses the point's own radius, at the mirrored or stored position.
            drawingContext.DrawEllipse(paintColor, new Pen(paintColor, 3), new System.Windows.Point(p0.X, p0.Y), point.radius, point.radius);

            return;
        }

        /// <summary>
        /// Draws the 1-based number as blue Arial Black geometry outlined in light grey; numbers
        /// past x 1450 are right-aligned 15 pixels left of the dot, and the others start 15 pixels
        /// right of it.
        /// </summary>
        private void DrawPointNumber(_2D_CoordinatePoint point, int indexPoint, System.Windows.Media.DrawingContext drawingContext, bool kagami)
        {
            System.Windows.Media.SolidColorBrush paintColor = System.Windows.Media.Brushes.Blue;
            System.Windows.Media.SolidColorBrush paintBackColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(224, 224, 224));

            double p0x = kagami ? point._2D_Point.X : displayWidth - point._2D_Point.X;
            Point p0 = new Point(p0x, point._2D_Point.Y);

            FormattedText text = new FormattedText(indexPoint.ToString("N0"), CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial Black"), fontSizeSize, paintColor);

            if (p0.X > 1450)
            {
                text.TextAlignment = System.Windows.TextAlignment.Right;
                p0.X -= 15;
            }
            else
            {
                p0.X += 15;
            }
            // Raised 18 pixels unless the dot is within 15 pixels of the top edge.
            if (p0.Y > 15)
            {
                p0.Y -= 18;
            }

            System.Windows.Media.Geometry geometry = text.BuildGeometry(new Point(p0.X, p0.Y));

            drawingContext.DrawGeometry(paintColor, new Pen(paintBackColor, 2), geometry);
        }

        /// <summary>
        /// Snapshot for export, with the same mapper and sizes and copied points. Links, label
        /// flags and the pixel map are not copied, so hit tests on the copy return -1, and the copy
        /// is not counted in numOfUse.
        /// </summary>
        public _2D_CoordinatePoints GetCopyForCsvOut()
        {
            _2D_CoordinatePoints cp = new _2D_CoordinatePoints(coordinateMapper, depthWidth, depthHeigt, colorWidth, colorHeigt, displayWidth, colorCrop);

            foreach (var item in listOfPoints)
            {
                cp.listOfPoints.Add(item.GetCopyForCsvOut());
            }

            return cp;
        }

        /// <summary>
        /// Alternative refresh that needs both the color-to-depth table and the per-pixel camera
        /// table. Unlike Refresh_Values, it clears each visited point to -1 first and keeps -1 when
        /// the depth frame or either table is missing, the mapping is negative or the depth is 0.
        /// It does not touch the 3D paint handshake or paintColor.
        /// </summary>
        public void Refresh_3DValues(ushort[] depthFrameData, Microsoft.Kinect.PointF[] depthFrameToCameraSpaceTable, Microsoft.Kinect.DepthSpacePoint[] colorToDepthMappingTable)
        {
            foreach (var item in listOfPoints)
            {
                if (item.fixValues == false || (item.fixValues == true && item._3D_Point.Z < 0 || refresh_fixed_info))
                {
                    if ((item.fixValues == true && item._3D_Point.Z < 0) || refresh_fixed_info)
                    {
                        item.fixValues = false;
                        item.oneRefresh = true;
                    }
                    else if (item.oneRefresh == true)
                    {
                        item.fixValues = true;
                        item.oneRefresh = false;
                    }

                    item._3D_Point.X = -1;
                    item._3D_Point.Y = -1;
                    item._3D_Point.Z = -1;

                    if (depthFrameData != null)
                    {
                        try
                        {
                            DepthSpacePoint depthPoint = new DepthSpacePoint();

                            if (colorToDepthMappingTable != null && depthFrameToCameraSpaceTable != null)
                            {
                                // Same index as in Refresh_Values: rounded x plus colorCrop plus
                                // rounded y times colorWidth.
                                depthPoint = colorToDepthMappingTable[(int)(item._2D_Point.X + 0.5) + colorCrop + ((int)(item._2D_Point.Y + 0.5) * colorWidth)];

                                if (depthPoint.X >= 0 && depthPoint.Y >= 0)
                                {
                                    ushort depth = depthFrameData[(int)depthPoint.Y * depthWidth + (int)depthPoint.X];

                                    CameraSpacePoint pointFromDepth;

                                    // A depth of 0 leaves the point at -1, so it shows as having
                                    // no depth.
                                    if (depth > 0)
                                    {
                                        Microsoft.Kinect.PointF uv = depthFrameToCameraSpaceTable[(int)depthPoint.Y * depthWidth + (int)depthPoint.X];

                                        pointFromDepth.X = uv.X * depth * 0.001f;
                                        pointFromDepth.Y = uv.Y * depth * 0.001f;
                                        pointFromDepth.Z = (float)depth * 0.001f;

                                        item._3D_Point.X = pointFromDepth.X;
                                        item._3D_Point.Y = pointFromDepth.Y;
                                        item._3D_Point.Z = pointFromDepth.Z;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed lookup leaves the point at -1, whereas Refresh_Values keeps
                            // the old values.
                            LogOut.Write(ex, LogOut.LogLevel.Normal);
                        }
                    }
                }
            }
            // Here too, the forced refresh applies to a single call.
            refresh_fixed_info = false;
        }

        /// <summary>
        /// A point's camera-space position in metres, plus the floor-corrected copies, angle,
        /// distance and arc radius derived from it and its neighbours. The GL methods draw at ten
        /// times the metre values.
        /// </summary>
        private class _3DSphere
        {
            public float X = -1;
            public float Y = -1;
            public float Z = -1;

            private System.Drawing.Color color = System.Drawing.Color.Red;

            private float arcRadius = 1;
            /// <summary>
            /// Angle in degrees at this point between the arms to the previous and next point; 0
            /// means none.
            /// </summary>
            public double angle = 0;

            /// <summary>
            /// Straight-line distance in metres to the next point, from uncorrected coordinates.
            /// </summary>
            public double distant = 0;

            private float distantFloor_Point = 0;
            private float distantFloor_NextPoint = 0;

            private OpenTK.Vector3 middlePoint = new Vector3(0, 0, 0);
            private float middlePoint_DistantFloor = 0;

            /// <summary>
            /// Corrected positions cached by the last refreshing call; calls with refresh false
            /// draw from them.
            /// </summary>
            private OpenTK.Vector3 correctAngleFloor_newPoint;
            private OpenTK.Vector3 correctAngleFloor_newNextPoint;
            private OpenTK.Vector3 correctAngleFloor_newPrevPoint;

            /// <summary>
            /// Scaled by 10 as used in the GL scene; PaintAngle passes them to the arc drawing.
            /// </summary>
            private OpenTK.Vector3 pivotPoint;
            private OpenTK.Vector3 Point1;
            private OpenTK.Vector3 Point2;

            public _3DSphere(float X, float Y, float Z)
            {
                this.X = X;
                this.Y = Y;
                this.Z = Z;
            }

            /// <summary>
            /// With refresh true the corrected position is recomputed, using the special floor
            /// plane when that MainWindow flag is set, else the given plane when correction is on,
            /// else the raw position; with refresh false the cached one is drawn.
            /// </summary>
            public void Paint(Microsoft.Kinect.Vector4 floorClipPlane, bool refresh = true, float radius = 0.05f)
            {
                if (refresh)
                {
                    correctAngleFloor_newPoint = new Vector3(X, Y, Z);

                    if (MainWindow.Special_CameraAngle_Correct)
                    {
                        correctAngleFloor_newPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newPoint, MainWindow.Special_FloorPlane);
                    }
                    else if (MainWindow.CameraAngle_Correct)
                    {
                        correctAngleFloor_newPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newPoint, floorClipPlane);
                    }

                    distantFloor_Point = Distant_Floor(correctAngleFloor_newPoint, floorClipPlane);
                }

                // Scaled by 10 into scene units.
                _3D_geometric.Sphere(color, correctAngleFloor_newPoint.X * 10, correctAngleFloor_newPoint.Y * 10, correctAngleFloor_newPoint.Z * 10, radius, 10);

            }

            /// <summary>
            /// Applies the same correction as Paint to this point and to its next, then draws a
            /// 3-pixel line between them; LineWidth is set back to 1 afterwards.
            /// </summary>
            public void PaintLine(_3DSphere nextPoint, Microsoft.Kinect.Vector4 floorClipPlane, bool refresh = true)
            {
                if (refresh)
                {
                    correctAngleFloor_newPoint = new Vector3(X, Y, Z);

                    if (MainWindow.Special_CameraAngle_Correct)
                    {
                        correctAngleFloor_newPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newPoint, MainWindow.Special_FloorPlane);
                    }
                    else if (MainWindow.CameraAngle_Correct)
                    {
                        correctAngleFloor_newPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newPoint, floorClipPlane);
                    }

                    distantFloor_Point = Distant_Floor(correctAngleFloor_newPoint, floorClipPlane);

                    correctAngleFloor_newNextPoint = new Vector3(nextPoint.X, nextPoint.Y, nextPoint.Z);

                    if (MainWindow.Special_CameraAngle_Correct)
                    {
                        correctAngleFloor_newNextPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newNextPoint, MainWindow.Special_FloorPlane);
                    }
                    else if (MainWindow.CameraAngle_Correct)
                    {
                        correctAngleFloor_newNextPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newNextPoint, floorClipPlane);
                    }

                    distantFloor_NextPoint = Distant_Floor(correctAngleFloor_newNextPoint, floorClipPlane);
                }

                GL.Color3(color);

                GL.PushMatrix();
                GL.LineWidth(3);

                GL.Begin(PrimitiveType.Lines);

                GL.Vertex3(correctAngleFloor_newPoint.X * 10, correctAngleFloor_newPoint.Y * 10, correctAngleFloor_newPoint.Z * 10);
                GL.Vertex3(correctAngleFloor_newNextPoint.X * 10, correctAngleFloor_newNextPoint.Y * 10, correctAngleFloor_newNextPoint.Z * 10);

                GL.End();
                GL.LineWidth(1);
                GL.PopMatrix();
            }

            /// <summary>
            /// Computes the angle in degrees and the arc radius from corrected copies of the three
            /// points. Example: arms pointing along x and along y give a dot product of 0 and an
            /// angle of 90.
            /// </summary>
            public void CalculateAngle(_3DSphere prevPoint, _3DSphere nextPoint, Microsoft.Kinect.Vector4 floorClipPlane)
            {

                // This point, the next point and the previous point are all corrected again on
                // every call.
                {
                    correctAngleFloor_newPoint = new Vector3(X, Y, Z);

                    if (MainWindow.Special_CameraAngle_Correct)
                    {
                        correctAngleFloor_newPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newPoint, MainWindow.Special_FloorPlane);
                    }
                    else if (MainWindow.CameraAngle_Correct)
                    {
                        correctAngleFloor_newPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newPoint, floorClipPlane);
                    }
                }

                {
                    correctAngleFloor_newNextPoint = new Vector3(nextPoint.X, nextPoint.Y, nextPoint.Z);

                    if (MainWindow.Special_CameraAngle_Correct)
                    {
                        correctAngleFloor_newNextPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newNextPoint, MainWindow.Special_FloorPlane);
                    }
                    else if (MainWindow.CameraAngle_Correct)
                    {
                        correctAngleFloor_newNextPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newNextPoint, floorClipPlane);
                    }
                }

                correctAngleFloor_newPrevPoint = new Vector3(prevPoint.X, prevPoint.Y, prevPoint.Z);

                if (MainWindow.Special_CameraAngle_Correct)
                {
                    correctAngleFloor_newPrevPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newPrevPoint, MainWindow.Special_FloorPlane);
                }
                else if (MainWindow.CameraAngle_Correct)
                {
                    correctAngleFloor_newPrevPoint = _3D_geometric.AngleCorrect_Floor(correctAngleFloor_newPrevPoint, floorClipPlane);
                }

                pivotPoint = new Vector3(correctAngleFloor_newPoint.X * 10, correctAngleFloor_newPoint.Y * 10, correctAngleFloor_newPoint.Z * 10);
                Point1 = new Vector3(correctAngleFloor_newPrevPoint.X * 10, correctAngleFloor_newPrevPoint.Y * 10, correctAngleFloor_newPrevPoint.Z * 10);
                Point2 = new Vector3(correctAngleFloor_newNextPoint.X * 10, correctAngleFloor_newNextPoint.Y * 10, correctAngleFloor_newNextPoint.Z * 10);

                Vector3 v1 = Vector3.Normalize(Point1 - pivotPoint);
                Vector3 v2 = Vector3.Normalize(Point2 - pivotPoint);

                // Acos returns 0 to 180 degrees, so the angle carries no direction.
                angle = Math.Acos(Vector3.Dot(v1, v2)) * 180.0 / Math.PI;

                Vector3 middlePointLeft = new Vector3((correctAngleFloor_newPoint.X + correctAngleFloor_newNextPoint.X) / 2, (correctAngleFloor_newPoint.Y + correctAngleFloor_newNextPoint.Y) / 2, (correctAngleFloor_newPoint.Z + correctAngleFloor_newNextPoint.Z) / 2);
                Vector3 middlePointRight = new Vector3((correctAngleFloor_newPoint.X + correctAngleFloor_newPrevPoint.X) / 2, (correctAngleFloor_newPoint.Y + correctAngleFloor_newPrevPoint.Y) / 2, (correctAngleFloor_newPoint.Z + correctAngleFloor_newPrevPoint.Z) / 2);

                // Distance from X, Y, Z as stored to each arm's midpoint; the smaller becomes the
                // arc radius, so the arc fits the shorter arm. With no correction on, these equal
                // half of each arm length.
                double rHLeft = Math.Sqrt(Math.Pow(middlePointLeft.X - X, 2) + Math.Pow(middlePointLeft.Y - Y, 2) + Math.Pow(middlePointLeft.Z - Z, 2));
                double rHRight = Math.Sqrt(Math.Pow(middlePointRight.X - X, 2) + Math.Pow(middlePointRight.Y - Y, 2) + Math.Pow(middlePointRight.Z - Z, 2));

                if (rHLeft > rHRight)
                {
                    this.arcRadius = (float)rHRight;
                }
                else
                {
                    this.arcRadius = (float)rHLeft;
                }
            }

            /// <summary>
            /// Recalculates when asked, then draws the arc from the scaled pivot and arm points
            /// with the arc radius times 10 and a count of 30; without recalculation the values of
            /// the last CalculateAngle are used.
            /// </summary>
            public void PaintAngle(_3DSphere prevPoint, _3DSphere nextPoint, Microsoft.Kinect.Vector4 floorClipPlane, bool refreshAngel = true)
            {
                if (refreshAngel)
                {
                    CalculateAngle(prevPoint, nextPoint, floorClipPlane);
                }

                OpenTK.Vector3 tha_pointArc = _3D_geometric.Arc_line(pivotPoint, Point1, Point2, angle, arcRadius * 10, 30);
            }

            /// <summary>
            /// Euclidean distance in metres. Example: (0, 0, 1) to (0.3, 0.4, 1) gives 0.5.
            /// </summary>
            public void CalculateDistant(_3DSphere nextPoint, Microsoft.Kinect.Vector4 floorClipPlane)
            {
                distant = Math.Sqrt(Math.Pow(nextPoint.X - X, 2) + Math.Pow(nextPoint.Y - Y, 2) + Math.Pow(nextPoint.Z - Z, 2));
            }

            /// <summary>
            /// Draws the distance text at the segment midpoint in the GL scene. The distance is
            /// always recalculated; refresh only decides whether the midpoint is rebuilt from the
            /// cached corrected positions, which PaintLine sets just before.
            /// </summary>
            public void DrawDistantText(_3DSphere nextPoint, Microsoft.Kinect.Vector4 floorClipPlane, ushort angleX, ushort angleY, bool kagami, Color color, int resolution_h, int resolution_w, bool refresh = true)
            {
                CalculateDistant(nextPoint, floorClipPlane);
                string str = "[" + distant.ToString("N3") + "m]";

                if (refresh)
                {
                    middlePoint.X = (correctAngleFloor_newPoint.X + correctAngleFloor_newNextPoint.X) / 2;
                    middlePoint.Y = (correctAngleFloor_newPoint.Y + correctAngleFloor_newNextPoint.Y) / 2;
                    middlePoint.Z = (correctAngleFloor_newPoint.Z + correctAngleFloor_newNextPoint.Z) / 2;
                    middlePoint_DistantFloor = Distant_Floor(middlePoint, floorClipPlane);
                }

                GL.PushMatrix();
                GL.Translate(middlePoint.X * 10, middlePoint.Y * 10, middlePoint.Z * 10);
                // 360 - (a % 360) equals a rotation by -a: with angleX 30 the text turns by 330
                // degrees about Y, and angleY does the same about X.
                float CharAngleX = 360 - (angleX % 360);
                GL.Rotate(CharAngleX, 0f, 1f, 0f);
                float CharAngleY = 360 - (angleY % 360);
                GL.Rotate(CharAngleY, 1f, 0f, 0f);

                // Depth testing is off while the text draws and is turned on again afterwards, so
                // scene geometry does not hide the text.
                GL.Disable(EnableCap.DepthTest);
                _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(400, 40), color, 24);
                text.AddLine(str, new System.Drawing.PointF(0, 0));

                // kagami moves the text's x offset from -0.5 to 0.5.
                if (kagami)
                {
                    text.Draw3D(0.5, -0.5, 0, kagami, 6, 0.6);
                }
                else
                {
                    text.Draw3D(-0.5, -0.5, 0, kagami, 6, 0.6);
                }

                // Every drawn text is also passed to the manager set by Paint_3D, when there is
                // one.
                if (_2D_CoordinatePoints.textDisplay_ClipBoardManage != null)
                {
                    _2D_CoordinatePoints.textDisplay_ClipBoardManage.Add(str);
                }

                // Disposed on each call, as a new text object is built for every draw.
                text.Dispose();
                GL.Enable(EnableCap.DepthTest);

                GL.PopMatrix();
            }

            /// <summary>
            /// Same as DrawDistantText but placed at the uncorrected X, Y, Z scaled by 10, in a
            /// 450-pixel-wide text area.
            /// </summary>
            public void DrawText(string text, ushort angleX, ushort angleY, bool kagami, Color color, int resolution_h, int resolution_w)
            {
                GL.PushMatrix();
                GL.Translate(X * 10, Y * 10, Z * 10);
                float CharAngleX = 360 - (angleX % 360);
                GL.Rotate(CharAngleX, 0f, 1f, 0f);
                float CharAngleY = 360 - (angleY % 360);
                GL.Rotate(CharAngleY, 1f, 0f, 0f);

                GL.Disable(EnableCap.DepthTest);
                _2DTextDisplay text3D = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(450, 40), color, 24);
                text3D.AddLine(text, new System.Drawing.PointF(0, 0));

                if (kagami)
                {
                    text3D.Draw3D(0.5, -0.5, 0, kagami, 6, 0.6);
                }
                else
                {
                    text3D.Draw3D(-0.5, -0.5, 0, kagami, 6, 0.6);
                }

                if (_2D_CoordinatePoints.textDisplay_ClipBoardManage != null)
                {
                    _2D_CoordinatePoints.textDisplay_ClipBoardManage.Add(text);
                }

                text3D.Dispose();
                GL.Enable(EnableCap.DepthTest);

                GL.PopMatrix();
            }

            /// <summary>
            /// Signed distance from the point to the plane Ax + By + Cz + D = 0, computed as (Ax +
            /// By + Cz + D) / sqrt(A^2 + B^2 + C^2). Example: the plane (0, 1, 0, 1.2) and a point
            /// with y -0.3 give 0.9. The sign tells which side of the plane the point is on.
            /// </summary>
            private float Distant_Floor(OpenTK.Vector3 _3DPoint, Microsoft.Kinect.Vector4 floorClipPlane)
            {
                float A = floorClipPlane.X;
                float B = floorClipPlane.Y;
                float C = floorClipPlane.Z;
                float D = floorClipPlane.W;

                float Ax = A * _3DPoint.X;
                float By = B * _3DPoint.Y;
                float Cz = C * _3DPoint.Z;

                float A2 = A * A;
                float B2 = B * B;
                float C2 = C * C;

                float up = Ax + By + Cz + D;
                float down = A2 + B2 + C2;
                return up / (float)Math.Sqrt(down);
            }

            // 計測修正を行なう関数
            public OpenTK.Vector3 AngleCorrect_Floor(float PosX, float PosY, float PosZ, Microsoft.Kinect.Vector4 floorClipPlane)
            {
                // Takes the position as three floats; X passes through unchanged, and only Y and Z
                // are rotated by an angle taken from the plane normal.
                OpenTK.Vector3 newDepthPoint = new Vector3(PosX, PosY, PosZ);

                // 床への法線の回転角
                double Rotate = Math.Atan(floorClipPlane.Z / floorClipPlane.Y);

                // Example: a normal whose Z/Y is 0.25 gives atan(0.25), about 0.245 radians. If Y
                // is 0 the ratio is not finite and the angle is no longer usable.
                double cosR = Math.Cos(Rotate);
                double sinR = Math.Sin(Rotate);

                // Z軸とY軸を回転(本来は上下とすべきだが、
                // カメラが横向きなので上を計算しています)
                newDepthPoint.Z = (float)(PosZ * cosR - PosY * sinR);
                newDepthPoint.Y = (float)(PosY * cosR - PosZ * sinR);

                return newDepthPoint;
            }
        }
    }
}
