/*
 * Finds straight markers in a 512x424 Kinect frame and turns them into 3D segments and on-screen
 * labels. Calc runs the stages in order: it copies the first ushort array into a 16-bit image,
 * scales it to 8 bits, blurs it, finds Canny edges and Hough segments, groups touching segments,
 * fits a minimum-area rectangle to each group and extends a center line along its long axis. The
 * ends of each center line are then sampled in the depth array, mapped to camera space, filtered
 * by distance, length and X range, and mapped to color space. Results go into public
 * index-parallel lists that DrawHough reads later; only Calc takes the m_objSync lock. HpgLine
 * supplies the segment geometry (length, angle, perpendicular foot, point distance) used
 * throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

using Microsoft.Kinect;

using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using OpenTK;

using Point = System.Windows.Point;
using Point2f = OpenCvSharp.Point2f;


namespace DRABEVEL
{
    /// <summary>
    /// Holds scratch images sized once in the constructor and result lists rebuilt by every Calc
    /// call; after a successful Calc, entry i of each line list describes the same marker.
    /// </summary>
    public class HpgHough
    {
        /// <summary>
        /// Set to 512 in the constructor; also the row stride for indexing depth arrays, so every
        /// depth array passed in must be row-major with width*height entries.
        /// </summary>
        int m_width;                                //画像(横)
        int m_height;                               //画像(縦)
        /// <summary>
        /// 16-bit single-channel copy of the raw frame; CopyPixelData needs the input array to fill
        /// it exactly.
        /// </summary>
        IplImage m_tmpH;                            //一時画像(Ipl形式：深度)
        /// <summary>
        /// 8-bit version of the frame, keeping roughly its high byte after scaling by 1/256.
        /// </summary>
        IplImage m_srcH;                            //原画像(Ipl形式：深度)
        IplImage m_gauH;                            //ガウシアンフィルタ画像(Ipl形式：深度)
        IplImage m_cnyH;                            //輪郭(Ipl形式：深度)
        IplImage m_thH;                             //閾値(Ipl形式：深度)
        /// <summary>
        /// Holds the Hough result sequence; cleared before each HoughLines2 call so segments from
        /// earlier frames do not build up in it.
        /// </summary>
        CvMemStorage m_storage;                     //保存領域
        /// <summary>
        /// Source of the coordinate mappers; this class reads both Kinect_CoordinateMapper and
        /// coordinateMapper from it.
        /// </summary>
        KinectDrive m_driver;


        #region 座標変換

        /// <summary>
        /// カメラ座標系
        /// ⇒ カラー画像座標系
        /// </summary>
        HpgPoint CameraToColor(HpgPoint _p)
        {
            // The Z of the input is used only for the mapping; the returned point carries
            // color-image pixel X and Y with Z set to 0.
            CameraSpacePoint cameraPoint;
            cameraPoint.X = (float)_p.X;
            cameraPoint.Y = (float)_p.Y;
            cameraPoint.Z = (float)_p.Z;

            ColorSpacePoint colorPoint = m_driver.Kinect_CoordinateMapper.MapCameraPointToColorSpace(cameraPoint);

            return new HpgPoint(colorPoint.X, colorPoint.Y, 0);
        }

        /// <summary>
        /// Same as CameraToColor but maps into depth-image pixels, again returning Z as 0.
        /// </summary>
        HpgPoint CameraToDepth(HpgPoint _p)
        {
            var cameraPoint = new CameraSpacePoint();
            cameraPoint.X = (float)_p.X;
            cameraPoint.Y = (float)_p.Y;
            cameraPoint.Z = (float)_p.Z;

            var mapper = m_driver.Kinect_CoordinateMapper;

            DepthSpacePoint depthPoint = mapper.MapCameraPointToDepthSpace(cameraPoint);

            return new HpgPoint(depthPoint.X, depthPoint.Y, 0);
        }


        /// <summary>
        /// 深度座標系
        /// ⇒ カメラ座標系
        /// </summary>
        HpgPoint DepthToCamera(HpgPoint _p)
        {
            // Input X and Y are depth-image pixels and Z is the raw depth value, which is cast to
            // ushort for the mapper; the result is a camera-space point in metres.
            DepthSpacePoint depthPoint;
            depthPoint.X = (float)_p.X;
            depthPoint.Y = (float)_p.Y;
            CameraSpacePoint cameraPoint = m_driver.Kinect_CoordinateMapper.MapDepthPointToCameraSpace(depthPoint, (ushort)(_p.Z));
            return new HpgPoint(cameraPoint.X, cameraPoint.Y, cameraPoint.Z);
        }

        #endregion

        /// <summary>
        /// Serialises Calc so two frames cannot clear and fill the shared result lists at the same
        /// time.
        /// </summary>
        object m_objSync = new object();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HpgHough(KinectDrive _driver)
        {
            m_driver = _driver;
            // 512x424 is the Kinect v2 depth frame size, so every buffer and bounds check below
            // assumes depth-resolution input.
            m_width = 512;
            m_height = 424;

            // 画像情報
            CvSize size = new CvSize(m_width, m_height);
            // 画像作成
            m_tmpH = Cv.CreateImage(size, BitDepth.U16, 1);
            // Single-channel 8-bit images for the scaled frame, the Gaussian output and the Canny
            // edges, reused on every frame.
            m_srcH = Cv.CreateImage(size, BitDepth.U8, 1);
            m_gauH = Cv.CreateImage(size, BitDepth.U8, 1);
            m_cnyH = Cv.CreateImage(size, BitDepth.U8, 1);
            m_thH = Cv.CreateImage(size, BitDepth.U8, 1);
            m_storage = Cv.CreateMemStorage();
        }

        /// <summary>
        /// Returns true only when at least one center line passes all of the 3D filters; any
        /// earlier stage that finds nothing returns false with IsSuccess still false, so DrawHough
        /// draws nothing for that frame.
        /// </summary>
        public bool Calc(ushort[] _dpixI, ushort[] _dpixD, HpgHoughParam _param)
        {
            lock (m_objSync)
            {
                // A null parameter set falls back to a default-constructed HpgHoughParam instead
                // of failing.
                if (_param == null)
                {
                    _param = new HpgHoughParam();
                }
                // The 2D rectangles and the 3D, colour, depth and tip lists are rebuilt from
                // scratch on each frame.
                list_points2D.Clear();
                list_line3D.Clear();
                list_lineColor.Clear();
                list_lineDepth.Clear();
                list_rodEndPoint3D.Clear();
                list_rodEndPointColor.Clear();
                list_rodEndPointDepth.Clear();
                list_rodEndPointInitTape.Clear();

                // Reset before the stages run, so a stale success from the previous frame cannot
                // let DrawHough draw partly rebuilt lists.
                IsSuccess = false;
                List<ArrayList> list_lines2;
                List<Tuple<double, double>> lengthRelationList;

                HpgLine[] lines = FromImageToLines(_dpixI, _param);
                if (lines == null)
                {
                    return false;
                }
                // A frame yielding more than 50 Hough segments is rejected outright rather than
                // grouped.
                if (lines.Length > 50)
                {
                    return false;
                }
                // Each returned group is an ArrayList of HpgLine copies whose endpoints chain
                // together within _param.near.
                list_lines2 = FromLinesToLine2D(lines, _param, _dpixD);
                if (list_lines2.Count == 0)
                {
                    return false;
                }
                // 最小外接四角形
                FromLine2DToRotatedRect(list_lines2);
                // 真ん中線
                if (!FromRotatedRectToCenterLine(out lengthRelationList))
                {
                    return false;
                }
                // 深度位置と距離
                IsSuccess = CalcDepthAnd3D(_dpixD, _param.minDistance, _param.maxDistance, _param.widht_Activated, _param.widht, ref lengthRelationList);

                // MainWindow.rodLength is read as millimetres and divided by 1000, so 2000 becomes
                // a 2.0 m offset along each detected line.
                if (IsSuccess && MainWindow.rodLength > 0)
                {
                    double length = (double)MainWindow.rodLength / 1000;
                    CalcRodEndPoint(length, lengthRelationList);
                    // This stays true once set, because nothing in Calc resets it.
                    IsRodEndPoint = true;
                }

                return IsSuccess;
            }
        }


        /// <summary>
        /// Stays -1 until a rod end point is computed, then holds the MainWindow.rodLength used for
        /// it.
        /// </summary>
        public int RodEndPointLength { get; set; } = -1;

        /// <summary>
        /// For each 3D line, finds the point where the marker's lower edge lies in 3D and then the
        /// point rodLength metres beyond it along the line. It indexes lengthRelationList with the
        /// same n as list_line3D, which works because CalcDepthAnd3D filters both lists together.
        /// </summary>
        private void CalcRodEndPoint(double rodLength, List<Tuple<double, double>> lengthRelationList)
        {
            // 座標系で計算

            for (int n = 0; n < list_line3D.Count; n++)
            {

                HpgLine line = list_line3D[n];
                double length;
                HpgPoint P1 = line.P1; //タオル側
                HpgPoint P2 = line.P2; //電線側
                // In camera space Y grows upward, so isDownP1 is true when P1 is the lower end;
                // direction then always points from the lower end toward the upper one.
                bool isDownP1 = P1.Y < P2.Y; //Y座標は上下逆

                HpgPoint direction = isDownP1 ? P2 - P1 : P1 - P2;

                length = line.Length();
                // Unit vector along the line, so multiplying it by a length in metres gives an
                // offset of exactly that length.
                var vector = direction / length;

                var pointOnRod = vector * rodLength; //例えば2mの向きと長さ

                // Item2/Item1 is the share of the 2D center line taken by one extension past the
                // rectangle; applying it to the 3D length gives that extension in metres. For
                // example, a 0.6 m line with Item1 120 and Item2 10 gives 0.05 m, so tapePoint
                // sits 0.05 m above the lower end.
                var taoloLength = (line.Length() * lengthRelationList[n].Item2) / lengthRelationList[n].Item1;
                var pointOnTape = vector * taoloLength;
                var tapePoint = (isDownP1 ? line.P1 : line.P2) + pointOnTape;

                var pointR = tapePoint + pointOnRod;

                var r = new CameraSpacePoint()
                {
                    X = (float)pointR.X,
                    Y = (float)pointR.Y,
                    Z = (float)pointR.Z
                };

                var depthPoint = m_driver.coordinateMapper.MapCameraPointToDepthSpace(r);
                var colorPoint = m_driver.coordinateMapper.MapCameraPointToColorSpace(r);

                // The depth-space point keeps Z in millimetres, matching the Z stored on
                // list_lineDepth endpoints; the color-space point has Z 0.
                var depthPoint2 = new HpgPoint(depthPoint.X, depthPoint.Y, (r.Z * 1000));
                var colorPoint2 = new HpgPoint(colorPoint.X, colorPoint.Y, 0);

                list_rodEndPoint3D.Add(pointR);
                list_rodEndPointDepth.Add(depthPoint2);
                list_rodEndPointColor.Add(colorPoint2);
                list_rodEndPointInitTape.Add(tapePoint);

                // Set inside the loop, so it changes only when at least one 3D line exists.
                RodEndPointLength = MainWindow.rodLength;
            }


        }

        #region 深度位置と距離を算出
        /// <summary>
        /// Reads depth at both ends of each center line in list_lineDepth, converts the line to
        /// camera space and keeps it only if its scaled 3D length is at least
        /// MainWindow.markerMinimumSize, both end Z values lie within [minDistancia, maxDistance]
        /// (given in millimetres, compared in metres) and, when widthActivated is set, both end X
        /// values lie within the range below. The kept lines are added to list_line3D and
        /// list_lineColor. list_points2D, list_lineDepth and lengthRelationList are then replaced
        /// by their kept entries, so all five lists share one index.
        /// </summary>
        bool CalcDepthAnd3D(ushort[] _dpixD, int minDistancia, int maxDistance, bool widthActivated, int widht, ref List<Tuple<double, double>> lengthRelationList)
        {
            List<HpgPoint[]> list_p2D2 = new List<HpgPoint[]>();
            List<HpgLine> list_l2Dh = new List<HpgLine>();
            List<Tuple<double, double>> list_l2D = new List<Tuple<double, double>>();
            bool bRet = false;

            // 深度位置と距離
            for (int i = 0; i < list_lineDepth.Count; i++)
            {
                HpgLine lineD = list_lineDepth[i];
                // The cast truncates toward zero, so a coordinate such as -0.5 becomes 0 and
                // passes the bounds test.
                int xS = (int)lineD.P1.X, yS = (int)lineD.P1.Y;
                if (xS < 0 || xS >= m_width)
                {
                    continue;
                }
                if (yS < 0 || yS >= m_height)
                {
                    continue;
                }
                // Writes the averaged raw depth into the line stored in list_lineDepth itself;
                // DepthToCamera reads this Z, and a 0 means no valid depth was found around the
                // pixel, so the line is skipped.
                lineD.P1.Z = GetAvgDepth(new OpenCvSharp.CPlusPlus.Point(xS, yS), _dpixD);
                if (lineD.P1.Z == 0)
                {
                    continue;
                }
                int xE = (int)lineD.P2.X, yE = (int)lineD.P2.Y;
                if (xE < 0 || xE >= m_width)
                {
                    continue;
                }
                if (yE < 0 || yE >= m_height)
                {
                    continue;
                }
                lineD.P2.Z = GetAvgDepth(new OpenCvSharp.CPlusPlus.Point(xE, yE), _dpixD);
                if (lineD.P2.Z == 0)
                {
                    continue;
                }
                HpgLine line3D = new HpgLine();
                line3D.P1 = DepthToCamera(lineD.P1);
                line3D.P2 = DepthToCamera(lineD.P2);
                // Half of MainWindow.markerWidth converted from millimetres to metres: a width of
                // 400 allows camera X from -0.2 to 0.2. When MainWindow.markerWidthActivated is
                // false, the limits widen to ±2000 m.
                float dif = MainWindow.markerWidth / (float)2.0 / (float)1000.0;
                float compareMin = MainWindow.markerWidthActivated ? -dif : -2000;
                float compareMax = MainWindow.markerWidthActivated ? dif : 2000;

                double minDis = (double)minDistancia / 1000;
                double maxDis = (double)maxDistance / 1000;

                // The distance returned by CheckDistant is multiplied by 100 before it is compared
                // with MainWindow.markerMinimumSize.
                double distancia = _3D_geometric.CheckDistant(new Vector3((float)line3D.P1.X, (float)line3D.P1.Y, (float)line3D.P1.Z), new Vector3((float)line3D.P2.X, (float)line3D.P2.Y, (float)line3D.P2.Z)) * 100;

                if (distancia >= MainWindow.markerMinimumSize && (line3D.P1.Z >= minDis && line3D.P2.Z >= minDis) && (line3D.P1.Z <= maxDis && line3D.P2.Z <= maxDis))
                {
                    if (widthActivated == false || (line3D.P1.X >= compareMin && line3D.P2.X >= compareMin && line3D.P1.X <= compareMax && line3D.P2.X <= compareMax))
                    {
                        // The rectangle, depth line and length ratio for index i are copied
                        // together so they stay aligned with the 3D line added next.
                        list_p2D2.Add(list_points2D[i]);
                        list_l2Dh.Add(list_lineDepth[i]);
                        list_l2D.Add(lengthRelationList[i]);

                        list_line3D.Add(line3D);

                        // Both ends are mapped back into color-image pixels so DrawHough can draw
                        // over a 1920-wide color frame.
                        var p1_C = CameraToColor(line3D.P1);
                        var p2_C = CameraToColor(line3D.P2);

                        HpgLine tmp = new HpgLine();
                        tmp.P1.X = p1_C.X;
                        tmp.P1.Y = p1_C.Y;
                        tmp.P1.Z = 0;
                        tmp.P2.X = p2_C.X;
                        tmp.P2.Y = p2_C.Y;
                        tmp.P2.Z = 0;

                        list_lineColor.Add(tmp);



                        bRet = true;
                    }
                }

            }
            // Only the kept entries survive; because lengthRelationList is passed by ref, the
            // caller's list is replaced too, which CalcRodEndPoint relies on.
            list_points2D = list_p2D2;
            list_lineDepth = list_l2Dh;
            lengthRelationList = list_l2D;
            return bRet;
        }
        #endregion
        #region 線検出＆直線座標取得
        /// <summary>
        /// 画像
        /// ⇒ 直線(多)
        /// </summary>
        HpgLine[] FromImageToLines(ushort[] _dpixI, HpgHoughParam _param)
        {
            // The input must have exactly m_width*m_height elements to fill the 16-bit image.
            m_tmpH.CopyPixelData(_dpixI);
            // グレイスケール画像
            Cv.ConvertScale(m_tmpH, m_srcH, 1 / 256.0);
            // ガウシアンフィルタ
            m_srcH.Smooth(m_gauH, SmoothType.Gaussian, 9);

            // 輪郭
            m_gauH.Canny(m_cnyH, 50, 200);
            // 点の列の取得
            m_storage.Clear();
            // Rho step is 1 pixel and theta step is 1 degree; each element is read as a
            // CvLineSegmentPoint, so _param.method must be one that returns segment endpoints.
            CvSeq seq = m_cnyH.HoughLines2(m_storage, _param.method, 1, Cv.PI / 180, _param.threshold, _param.length, _param.distance);
            // With no segments, null is returned and Calc reports failure.
            if (seq.Total == 0)
            {
                return null;
            }

            // Endpoints become HpgLines in image pixels with Z 0.
            HpgLine[] lines = new HpgLine[seq.Total];
            for (int i = 0; i < seq.Total; i++)
            {
                CvLineSegmentPoint point = seq.GetSeqElem<CvLineSegmentPoint>(i).Value;
                HpgPoint p1 = new HpgPoint((float)point.P1.X, (float)point.P1.Y, 0.0f);
                HpgPoint p2 = new HpgPoint((float)point.P2.X, (float)point.P2.Y, 0.0f);
                lines[i] = new HpgLine(p1, p2);
            }
            return lines;
        }
        #endregion
        #region 直線(多)
        /// <summary>
        /// 直線(多)
        /// ⇒ 直線(2D)
        /// </summary>
        List<ArrayList> FromLinesToLine2D(HpgLine[] _lines, HpgHoughParam _param, ushort[] _dpixD)
        {
            // Drops lines shorter than _param.minSize, then builds groups greedily: each group
            // starts from the longest remaining line and absorbs remaining lines until none is
            // near any member.
            List<ArrayList> list_lines2 = new List<ArrayList>(); // 直線(2D)

            ArrayList list_near = new ArrayList();
            for (int i = 0; i < _lines.Length; i++)
            {
                list_near.Add(new HpgLine(_lines[i]));
            }
            double minSize = _param.minSize;
            // The index is stepped back after RemoveAt so the element shifted into slot i is still
            // checked.
            for (int i = 0; i < list_near.Count; i++)
            {
                HpgLine line = (HpgLine)list_near[i];
                double len = line.Length();
                if (len < minSize)
                {
                    list_near.RemoveAt(i);
                    --i;
                    continue;
                }
            }

            // Every line left after filtering ends up in exactly one group, and each group holds
            // at least its seed line.
            while (list_near.Count > 0)
            {
                ArrayList list_line = new ArrayList();
                //***最大長の直線
                int maxN = -1;
                double maxL = 0.0;
                for (int i = 0; i < list_near.Count; i++)
                {
                    HpgLine line = (HpgLine)list_near[i];
                    double len = line.Length();
                    if (maxL < len)
                    {
                        maxN = i;
                        maxL = len;
                    }
                }
                // Reached only when every remaining line has length 0, since maxL < len never
                // holds for them; the groups built so far are returned and those lines are
                // dropped.
                if (maxN == -1)
                {
                    return list_lines2;
                }
                list_line.Add(new HpgLine((HpgLine)list_near[maxN]));
                list_near.RemoveAt(maxN);
                while (true)
                {
                    int maxN2 = -1;
                    // The test uses the distance from a point to a segment, so chaining is
                    // transitive: a line can join through any line already in the group. One match
                    // is taken per pass, and when several members match, a later member's match
                    // overwrites an earlier one.
                    foreach (HpgLine line1 in list_line)
                    {
                        for (int j = 0; j < list_near.Count; j++)
                        {
                            HpgLine line2 = (HpgLine)list_near[j];
                            if (line1.Distance(line2.P1) < _param.near || line1.Distance(line2.P2) < _param.near)
                            {
                                maxN2 = j;
                                break;
                            }
                        }
                    }
                    if (maxN2 == -1)
                    {
                        break;
                    }
                    list_line.Add(new HpgLine((HpgLine)list_near[maxN2]));
                    list_near.RemoveAt(maxN2);
                }
                list_lines2.Add(list_line);
            }
            return list_lines2;
        }
        #endregion
        #region 直線(2D)
        /// <summary>
        /// 直線(2D)
        /// ⇒ 最小外接四角形
        /// </summary>
        void FromLine2DToRotatedRect(List<ArrayList> _list_lines2)
        {
            // Each group's endpoints (two per line) are fed to MinAreaRect, and its four corners
            // are stored in list_points2D at the group's index.
            for (int j = 0; j < _list_lines2.Count; j++)
            {
                //最小外接四角形
                HpgPoint[] pointA = new HpgPoint[4];
                ArrayList list_line = _list_lines2[j];
                Point2f[] point2fA = new Point2f[_list_lines2[j].Count * 2];
                for (int i = 0; i < _list_lines2[j].Count; i++)
                {
                    HpgLine line = (HpgLine)_list_lines2[j][i];
                    point2fA[i * 2] = new Point2f((float)line.P1.X, (float)line.P1.Y);
                    point2fA[i * 2 + 1] = new Point2f((float)line.P2.X, (float)line.P2.Y);
                }
                RotatedRect rect = Cv2.MinAreaRect(point2fA);
                for (int i = 0; i < 4; i++)
                {
                    pointA[i] = new HpgPoint(rect.Points()[i].X, rect.Points()[i].Y, 0.0f);
                }
                list_points2D.Add(pointA);
            }
        }
        #endregion
        #region 真ん中線
        /// <summary>
        /// 最小外接四角形
        /// ⇒ 真ん中線
        /// </summary>
        bool FromRotatedRectToCenterLine(out List<Tuple<double, double>> lengthRelationList)
        {
            // For each rectangle, rotates its corners so that side 0-1 is the short side, then
            // extends a line through the short-side midpoints outward by one short-side length at
            // each end. The arrays in list_points2D are reordered in place. Returns true if any
            // rectangle produced a line.
            var list_l2 = new List<Tuple<double, double>>();
            lengthRelationList = list_l2;
            bool bRet = false;
            for (int j = 0; j < list_points2D.Count; j++)
            {
                HpgPoint[] points = list_points2D[j];
                HpgLine line1 = new HpgLine(points[0], points[1]);
                HpgLine line2 = new HpgLine(points[1], points[2]);
                double len1 = line1.Length(), len2 = line2.Length();
                // When side 0-1 is the longer side, the corners shift by one so the old side 1-2,
                // the shorter, becomes side 0-1.
                if (len1 > len2)
                {
                    HpgPoint p = points[0];
                    points[0] = points[1];
                    points[1] = points[2];
                    points[2] = points[3];
                    points[3] = p;

                }
                HpgLine line11 = new HpgLine(points[0], points[1]);	// 横
                HpgLine line12 = new HpgLine(points[1], points[2]);	// 縦
                HpgLine line13 = new HpgLine(points[2], points[3]);	// 横
                HpgLine line14 = new HpgLine(points[3], points[0]);	// 縦

                len1 = line11.Length();
                len2 = line12.Length();
                // A rectangle whose long side has zero length produces no center line and no
                // length-ratio entry.
                if (len2 != 0)
                {
                    HpgPoint mid1, mid2;
                    mid1 = line11.Middle();
                    // (points[2]-points[1]) has length len2, so scaling it by len1/len2 gives a
                    // vector of length len1 along the long axis. For a 10 by 100 rectangle, each
                    // midpoint moves 10 outward and the center line is 120 long.
                    mid1.X -= (points[2].X - points[1].X) * (len1 / len2);
                    mid1.Y -= (points[2].Y - points[1].Y) * (len1 / len2);
                    mid2 = line13.Middle();
                    mid2.X += (points[2].X - points[1].X) * (len1 / len2);
                    mid2.Y += (points[2].Y - points[1].Y) * (len1 / len2);

                    HpgLine line = new HpgLine();
                    line.P1.X = mid1.X;
                    line.P1.Y = mid1.Y;
                    line.P1.Z = mid1.Z;
                    line.P2.X = mid2.X;
                    line.P2.Y = mid2.Y;
                    line.P2.Z = mid2.Z;
                    // 下が選ばれるように座標変更
                    if (line.P1.Y < line.P2.Y)
                    {
                        HpgPoint p = line.P1;
                        line.P1 = line.P2;
                        line.P2 = p;
                    }
                    
                    list_lineDepth.Add(line);

                    var lengthBetween2D = line.Length();

                    // r is the extension added at each end, which equals the short side: (120 -
                    // 100) / 2 = 10 in the example above.
                    var r = (lengthBetween2D - len2) / 2.0;

                    list_l2.Add(new Tuple<double, double>(lengthBetween2D, r));

                    bRet = true;
                }
            }
            return bRet;
        }
        #endregion

        #region 直線を表示
        /// <summary>
        /// Draws two angle labels for line index: 90 minus the XY angle of its 3D line, and a
        /// mapped YZ angle, both in degrees from GetDeg(true). Each is drawn black at two offset
        /// positions and then white on top to give an outline.
        /// </summary>
        void DrawHoughText(int index, int x, int y, HpgLine _line, DrawingContext dc, int cropCorrect = 0, bool kagami = true, int kagamiCorrectValue = 1500)
        {
            int cod;
            if (kagami)
            {
                cod = 0;
            }
            else
            {
                cod = kagamiCorrectValue;
            }
            // Indices past list_line3D draw nothing, which guards against a draw list longer than
            // the 3D list.
            if (index >= list_line3D.Count)
            {
                return;
            }
            string strA;
            string strB;
            HpgPoint p1A = _line.P1;
            p1A.X += x + 20;
            p1A.Y += y + 25;
            HpgPoint p2A = _line.P2;
            p2A.X += x + 20;
            p2A.Y += y - 5;

            double tapeH = p1A.Distance(p2A);

            HpgPoint p2 = p2A;
            p2.Y += tapeH;

            p1A.X = (p2.X + p1A.X) / 2.0;
            p1A.Y = (p2.Y + p1A.Y) / 2.0;

            double degA = list_line3D[index].AngleXY().GetDeg(true);
            degA = 90 - degA;
            // The "." custom format prints no decimals and yields an empty string for values that
            // round to zero, which the next check turns into "0".
            strA = degA.ToString(".");
            if (strA == "")
            {
                strA = "0";
            }
            FormattedText textA, textB;
            // Labels are 40 units high when kagamiCorrectValue is the default 1500 and 20
            // otherwise.
            if (kagamiCorrectValue == 1500)
            {

                textA = new FormattedText(strA, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 40, Brushes.White);
            }
            else
            {
                textA = new FormattedText(strA, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 20, Brushes.White);
            }
            // When kagami is false, X is mirrored to |cod - (x - cropCorrect)|: with cod 1500, x
            // 400 and no crop, the label lands at 1100. With kagami true, cod is 0 and X is just
            // shifted by the crop.
            Point pA = new Point(Math.Abs(cod - (p1A.X - cropCorrect)), p1A.Y);   //画像の中心から
            textA.SetForegroundBrush(Brushes.Black);
            // Black copies go to (+2,-2) and (-2,-2) from the anchor; the white copy is drawn last
            // at the anchor so it stays on top.
            pA.X += 2;
            pA.Y -= 2;
            dc.DrawText(textA, pA);
            pA.X -= 4;
            dc.DrawText(textA, pA);
            pA.X += 2;
            pA.Y += 2;
            textA.SetForegroundBrush(Brushes.White);
            dc.DrawText(textA, pA);
            double degB = list_line3D[index].AngleYZ().GetDeg(true);
            // Angles above 180 become 360 minus the angle and the rest are negated: 350 becomes 10
            // and 30 becomes -30.
            degB = degB > 180.0 ? 360.0 - degB : -degB;
            strB = degB.ToString(".");
            if (strB == "")
            {
                strB = "0";
            }

            if (kagamiCorrectValue == 1500)
            {
                textB = new FormattedText(strB, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 40, Brushes.White);
            }
            else
            {
                textB = new FormattedText(strB, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 20, Brushes.White);
            }
            Point pB = new Point(Math.Abs(cod - (p2A.X - cropCorrect)), p2A.Y);   //画像の中心から
            textB.SetForegroundBrush(Brushes.Black);
            pB.X += 2;
            pB.Y -= 2;
            dc.DrawText(textB, pB);
            pB.X -= 4;
            dc.DrawText(textB, pB);
            pB.X += 2;
            pB.Y += 2;
            textB.SetForegroundBrush(Brushes.White);
            dc.DrawText(textB, pB);
        }
        #endregion

        /// <summary>
        /// Camera-space segments in metres; entry i matches entry i of list_lineColor,
        /// list_lineDepth and list_points2D after a successful Calc.
        /// </summary>
        public List<HpgLine> list_line3D = new List<HpgLine>();
        /// <summary>
        /// The same segments in color-image pixels, used by DrawHough when width is 1920.
        /// </summary>
        public List<HpgLine> list_lineColor = new List<HpgLine>();
        /// <summary>
        /// Center lines in depth-image pixels, with the raw depth written into each endpoint's Z
        /// once that line is processed by CalcDepthAnd3D.
        /// </summary>
        public List<HpgLine> list_lineDepth = new List<HpgLine>();
        /// <summary>
        /// The four corners of each group's minimum-area rectangle, reordered so side 0-1 is the
        /// short side.
        /// </summary>
        public List<HpgPoint[]> list_points2D = new List<HpgPoint[]>();

        /// <summary>
        /// Rod end points in camera space, one for each entry of list_line3D when rod computation
        /// ran.
        /// </summary>
        public List<HpgPoint> list_rodEndPoint3D = new List<HpgPoint>();

        public List<HpgPoint> list_rodEndPointColor = new List<HpgPoint>();
        /// <summary>
        /// Rod end points in depth pixels with Z in millimetres; DrawHough uses them when width is
        /// not 1920.
        /// </summary>
        public List<HpgPoint> list_rodEndPointDepth = new List<HpgPoint>();
        // タオル位置開始
        public List<HpgPoint> list_rodEndPointInitTape = new List<HpgPoint>();

        /// <summary>
        /// True only when the last Calc kept at least one 3D line.
        /// </summary>
        public bool IsSuccess = false;
        public bool IsRodEndPoint = false;

        /// <summary>
        /// Returns false and draws nothing unless the last Calc succeeded. width 1920 selects the
        /// color-space lines and rod points, and any other value selects the depth-space ones. The
        /// same mirroring rule as DrawHoughText is applied to every X.
        /// </summary>
        public bool DrawHough(DrawingContext dc, int cropCorrect = 0, int width = 1920, bool drawGuide = false, bool kagami = true, int kagamiCorrectValue = 1500)
        {
            int cod;
            if (kagami)
            {
                cod = 0;
            }
            else
            {
                cod = kagamiCorrectValue;
            }
            Pen greenPen = new Pen(Brushes.Blue, 6.0);
            Pen redPen = new Pen(Brushes.Yellow, 3.0);
            if (kagamiCorrectValue == 1500)
            {
                redPen = new Pen(Brushes.Yellow, 6.0);
            }
            Pen yellowPen = new Pen(Brushes.Yellow, 6.0);
            Pen grayPen = new Pen(Brushes.Blue, 6.0);
            if (!IsSuccess)
            {
                return false;
            }
            // Lines are drawn only while i is below list_points2D.Count, which after Calc equals
            // the length of both line lists.
            List<HpgLine> list_L = width == 1920 ? list_lineColor : list_lineDepth;

            for (int i = 0; i < list_L.Count; i++)
            {
                HpgLine line = list_L[i];

                if (i < list_points2D.Count)
                {
                    // 線長延長
                    if (line != null)
                    {
                        HpgLine line2D = new HpgLine(line);

                        // Guide reach is 1.5 times the line's 2D length; OPR lies that distance
                        // from P2 back along the angle returned by AngleXY, and the other three
                        // guides run left, right and down (screen Y grows downward) from P2.
                        double epsilonLine = line2D.LengthXY() * 1.5;
                        HpgPoint OPQ = line2D.P1;
                        HpgPoint OPS = line2D.P2;
                        HpgPoint OPR = new HpgPoint();
                        double mathRadianOPQ = line2D.AngleXY().GetRad();
                        OPR.X = OPS.X - Math.Cos(mathRadianOPQ) * epsilonLine;
                        OPR.Y = OPS.Y - Math.Sin(mathRadianOPQ) * epsilonLine;
                        HpgPoint minusPoint = new HpgPoint(OPS.X - epsilonLine, OPS.Y, 0);
                        HpgPoint plusPoint = new HpgPoint(OPS.X + epsilonLine, OPS.Y, 0);
                        HpgPoint upPoint = new HpgPoint(OPS.X, OPS.Y + epsilonLine, 0);

                        if (drawGuide)
                        {
                            //ガイド
                            dc.DrawLine(greenPen, new Point(Math.Abs(cod - (OPS.X - cropCorrect)), OPS.Y), new Point(Math.Abs(cod - (OPR.X - cropCorrect)), OPR.Y));
                            dc.DrawLine(greenPen, new Point(Math.Abs(cod - (OPS.X - cropCorrect)), OPS.Y), new Point(Math.Abs(cod - (minusPoint.X - cropCorrect)), minusPoint.Y));
                            dc.DrawLine(greenPen, new Point(Math.Abs(cod - (OPS.X - cropCorrect)), OPS.Y), new Point(Math.Abs(cod - (plusPoint.X - cropCorrect)), plusPoint.Y));
                            dc.DrawLine(greenPen, new Point(Math.Abs(cod - (OPS.X - cropCorrect)), OPS.Y), new Point(Math.Abs(cod - (upPoint.X - cropCorrect)), upPoint.Y));
                        }

                        // The segment is drawn with redPen, which is 6 thick at the default
                        // kagamiCorrectValue and 3 otherwise, and then drawn again below with the
                        // 6-thick yellowPen over the same endpoints.
                        dc.DrawLine(redPen, new Point(Math.Abs(cod - (OPQ.X - cropCorrect)), OPQ.Y), new Point(Math.Abs(cod - (OPS.X - cropCorrect)), OPS.Y));

                        DrawHoughText(i, 0, 0, line, dc, cropCorrect, kagami, kagamiCorrectValue);
                    }

                    if (line != null)
                    {
                        // 線
                        HpgLine line2D = new HpgLine(line);
                        dc.DrawLine(yellowPen, new Point(Math.Abs(cod - (line2D.P1.X - cropCorrect)), line2D.P1.Y), new Point(Math.Abs(cod - (line2D.P2.X - cropCorrect)), line2D.P2.Y));
                    }
                }
            }

            // Rod end points are drawn as filled circles of radius 10 only after a rod length has
            // been applied at least once.
            if (IsRodEndPoint)
            {
                var list_rodPoint = width == 1920 ? this.list_rodEndPointColor : list_rodEndPointDepth;
                var brush = Brushes.LightBlue;

                double epsilon = 10.0;

                for (int n = 0; n < list_rodPoint.Count; n++)
                {
                    var p = list_rodPoint[n];
                    dc.DrawEllipse(brush, new Pen(brush, 3.0), new Point(Math.Abs(cod - (p.X - cropCorrect)), p.Y), epsilon, epsilon);
                }
            }

            return true;
        }



        #region 深度座標系での指定座標(1ピクセル)の深度を読み取り
        /// <summary>
        /// 深度座標系での指定座標(1ピクセル)の深度を取得
        /// *取得できない場合、周囲の平均
        /// </summary>
        ushort GetAvgDepth(OpenCvSharp.CPlusPlus.Point point, ushort[] depthData)
        {
            // Averages the non-zero depth samples in the 3x3 block around point, skipping pixels
            // outside the image; returns 0 when all of them are zero or out of bounds. For
            // example, samples of 1000, 1002 and seven zeros give 1001. The int sum cannot
            // overflow, since nine samples of at most 65535 fit easily, and the division
            // truncates.
            int depth = 0;
            int cnt = 0;
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    OpenCvSharp.CPlusPlus.Point p2 = new OpenCvSharp.CPlusPlus.Point(point.X + j, point.Y + i);
                    if (p2.X < 0 || p2.Y < 0 || p2.X >= this.m_width || p2.Y >= this.m_height)
                    {
                        continue;
                    }
                    ushort d = depthData[p2.Y * this.m_width + p2.X];
                    if (d > 0)
                    {
                        depth += d;
                        ++cnt;
                    }
                }
            }
            if (cnt > 0)
            {
                return (ushort)(depth / cnt);
            }
            return 0;
        }
        #endregion
    }

    #region 直線クラス
    /// <summary>
    /// 直線クラス
    /// </summary>
    [Serializable]
    public class HpgLine
    {
        /// <summary>
        /// The two endpoints; the class serves both 2D image lines with Z 0 and 3D camera-space
        /// lines.
        /// </summary>
        public HpgPoint P1;	// 端点1
        public HpgPoint P2; // 端点2

        #region デフォルトコンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ
        /// 原点にして初期化
        /// </summary>
        public HpgLine()
        {
            P1 = new HpgPoint();
            P2 = new HpgPoint();
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// 引数で初期化
        /// </summary>
        public HpgLine(HpgPoint _p1, HpgPoint _p2)
        {
            this.P1 = _p1;
            this.P2 = _p2;
        }

        /// <summary>
        /// コンストラクタ
        /// 引数で初期化
        /// </summary>
        public HpgLine(OpenCvSharp.CPlusPlus.Point2f _p1, OpenCvSharp.CPlusPlus.Point2f _p2)
        {
            this.P1 = new HpgPoint(_p1.X, _p1.Y, 0);
            this.P2 = new HpgPoint(_p2.X, _p2.Y, 0);
        }

        /// <summary>
        /// コンストラクタ
        /// コピー
        /// </summary>
        public HpgLine(HpgLine _line)
        {
            // Builds new HpgPoints from the coordinates, so changing the copy's endpoints does not
            // touch the source line.
            this.P1 = new HpgPoint(_line.P1.X, _line.P1.Y, _line.P1.Z);
            this.P2 = new HpgPoint(_line.P2.X, _line.P2.Y, _line.P2.Z);
        }
        #endregion

        #region 各方向からの直線角度
        /// <summary>
        /// 角度を取得
        /// </summary>
        public HpgAngle Angle()
        {
            // Built from the same differences as AngleXY, so both return the same angle.
            return new HpgAngle(this.P2.Y - this.P1.Y, this.P2.X - this.P1.X);
        }
        /// <summary>
        /// XY平面への傾きを取得
        /// </summary>
        public HpgAngle AngleXY()
        {
            return new HpgAngle(this.P2.Y - this.P1.Y, this.P2.X - this.P1.X);
        }
        /// <summary>
        /// XZ平面への傾きを取得
        /// </summary>
        public HpgAngle AngleXZ()
        {
            return new HpgAngle(this.P2.Z - this.P1.Z, this.P2.X - this.P1.X);
        }
        /// <summary>
        /// YZ平面への傾きを取得
        /// </summary>
        public HpgAngle AngleYZ()
        {
            return new HpgAngle(this.P2.Z - this.P1.Z, this.P2.Y - this.P1.Y);
        }
        #endregion

        #region 他対象直線との角度
        /// <summary>
        /// 他対象直線との角度
        /// </summary>
        public double AngleTo(HpgLine line)
        {
            Vector3 A = new Vector3((float)(this.P2.X - this.P1.X), (float)(this.P2.Y - this.P1.Y), (float)(this.P2.Z - this.P1.Z));
            Vector3 B = new Vector3((float)(line.P2.X - line.P1.X), (float)(line.P2.Y - line.P1.Y), (float)(line.P2.Z - line.P1.Z));
            // OpenTK's CalculateAngle returns the angle between the two direction vectors in
            // radians, computed in float precision.
            return OpenTK.Vector3.CalculateAngle(A, B);
        }
        #endregion

        #region 直線の長さ
        /// <summary>
        /// 直線の長さ
        /// </summary>
        public double Length()
        {
            return this.P1.Distance(this.P2);
        }
        /// <summary>
        /// XY平面への直線の長さ
        /// </summary>
        public double LengthXY()
        {
            // Drops Z before measuring, so a 3D line is measured by its projection onto the XY
            // plane.
            HpgPoint p1 = new HpgPoint(this.P1.X, this.P1.Y, 0);
            HpgPoint p2 = new HpgPoint(this.P2.X, this.P2.Y, 0);
            return p1.Distance(p2);
        }
        #endregion

        #region 直線の途中
        /// <summary>
        /// 直線の途中
        /// </summary>
        public HpgPoint Middle()
        {
            return (this.P1 + this.P2) / 2;
        }
        #endregion

        #region 点が直線から一番近い点を求める
        /// <summary>
        /// 点が直線から一番近い点を求める
        /// </summary>
        public double Distance(HpgPoint _p)
        {
            // Returns the distance from _p to the segment in the XY plane: to the perpendicular
            // foot when it falls between the ends, otherwise to the nearer end. A zero-length
            // segment is treated as a single point so Foot and Online never divide by zero.
            if ((this.P1 - this.P2).IsZero())
            {
                return this.P1.Distance(_p);
            }

            //垂線の足を求めて届くなら足までの距離
            HpgPoint Q = this.Foot(_p);
            if (this.IsOnline(Q))
            {
                return _p.Distance(Q);
            }

            //届かないなら近端点への距離で返す
            double d1 = _p.Distance(P1);
            double d2 = _p.Distance(P2);
            return d1 <= d2 ? d1 : d2;
        }
        #endregion

        #region 点から直線へ垂線の足を求める
        /// <summary>
        /// 点から直線へ垂線の足を求める
        /// </summary>
        public HpgPoint Foot(HpgPoint _p)
        {
            if ((this.P1 - this.P2).IsZero())
            {
                return _p;
            }
            // The line is b*x + a*y + c = 0, and d is the signed offset scaled by 1/(a²+b²). For
            // P1 (0,0), P2 (10,0) and _p (3,4): a = -10, b = 0, d = -0.4, and the foot is (3,0).
            double a = this.P1.X - this.P2.X;
            double b = this.P2.Y - this.P1.Y;
            double c = this.P1.Y * this.P2.X - this.P1.X * this.P2.Y;
            double d = (a * _p.Y + b * _p.X + c) / (a * a + b * b);
            return _p - new HpgPoint(b * d, a * d, 0);
        }
        #endregion

        #region 引数が直線上に無いとfalseを返す
        /// <summary>
        /// 引数が直線上に無いとfalseを返す
        /// ※主に引数が垂線の足に値するかを判定
        /// </summary>
        public bool IsOnline(HpgPoint _p)
        {
            // Accepts only parameters from 0 to 1 inclusive, that is, points between P1 and P2
            // along the line.
            double online = this.Online(_p);
            if (online != 0 && online < 0)
            {
                return false;
            }
            if (online - 1 != 0 && 1 < online)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gives _p's position along P1→P2 as a fraction, using the Y axis when rect.Width() is
        /// smaller than rect.Height() and X otherwise, which avoids dividing by a near-zero span.
        /// For P1 (0,0), P2 (10,2) and _p (5,1), it returns 0.5.
        /// </summary>
        public double Online(HpgPoint _p)
        {
            HpgRect rect = new HpgRect(P1, P2);
            if (rect.Width() < rect.Height())
            {
                return (_p.Y - P1.Y) / (P2.Y - P1.Y);
            }
            return (_p.X - P1.X) / (P2.X - P1.X);
        }
        #endregion
    }
    #endregion
}
