/*
 * Turns Kinect depth frames into per-row lists of camera-space points in metres, colors them from
 * a color image or by depth, and draws or exports them. The static UpdateInfo picks one of six
 * cached instances by screen and feed. It narrows the X/Y/Z window, to the selected body's joints
 * when asked, creates the instance on first use and calls refresh, which rebuilds the rows on a
 * new thread. Paint and the multi-frame drawer walk those rows, pad them into a fixed-width grid
 * in GPU polygon mode, and feed immediate-mode OpenGL or the shader helper's buffers. PLY_Export
 * writes the same grid as an ASCII PLY mesh, and PLY_Export_3DFIGURE merges two such files. The
 * refresh thread, Paint, PLY_Export and MultyPaintBody_PointCloud_Add share lockPointCloud.
 */
using DRABEVEL.Shader;
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Drawing = System.Drawing;
using Vector4 = Microsoft.Kinect.Vector4;

namespace DRABEVEL
{

    /// <summary>
    /// Holds one frame's cloud as three arrays indexed by output row: points in metres, optional
    /// per-point colors, and each point's column position. It also keeps the depth extremes and
    /// column span found while building them, which drawing and export use to color points and lay
    /// them on a grid.
    /// </summary>
    public class PointCloud
    {
        public enum PointColor
        {
            red = 0,
            green = 1,
            blue = 2
        }
        /// <summary>
        /// One list per row, with one slot per depth frame row. In the depth path, row y of the
        /// depth frame lands at slot y. In the color path, filled rows start at slot 1.
        /// </summary>
        List<CameraSpacePoint>[] pointCloud_Data = null;
        /// <summary>
        /// Largest kept depth in millimetres from the last refresh. Together with realMin it bounds
        /// the depth color ramp used by Paint and PLY_Export.
        /// </summary>
        int realMax;
        /// <summary>
        /// Per depth pixel X/Y factors. Multiplying them by the depth in metres gives camera-space
        /// X and Y, so index width * y + x must follow the depth frame layout.
        /// </summary>
        private PointF[] depthFrameToCameraSpaceTable = null;


        /// <summary>
        /// The feed this instance serves. refresh, Paint and PLY_Export compare it with the
        /// per-feed color settings in MainWindow and WorkSpace to choose a coloring mode.
        /// </summary>
        private SourceType sourceType;

        // ぐりんのバージョンはデータ毎に色が違う

        private List<Drawing.Color>[] pointCloud_Color = null;

        /// <summary>
        /// Public so code outside the class can hold it. The refresh thread, Paint, PLY_Export and
        /// MultyPaintBody_PointCloud_Add all take it, so none of them sees rows, counts and
        /// extremes from two different builds.
        /// </summary>
        public object lockPointCloud = new object();
        // 上からDepthPointの描画に必要なデータの数
        private List<int>[] pointCloud_DepthLineIndex = null;

        /// <summary>
        /// Depth window in millimetres last passed to the constructor or refresh. getCloudCenter
        /// derives its Z from these values, not from the points actually kept.
        /// </summary>
        private int minDepth = 500;
        private int maxDepth = 5000;

        /// <summary>
        /// Number of points kept by the last refresh. When polygon mode is off it sizes the shader
        /// buffers, so it has to equal the sum of all row lengths.
        /// </summary>
        int totalCount = 0;
        /// <summary>
        /// Reset to 5000 before each build and lowered to the nearest kept depth. If nothing is
        /// kept it stays 5000 while realMax stays 0.
        /// </summary>
        public int realMin = 5000;
        /// <summary>
        /// Rows walked by the last refresh: the depth height in the depth path, or one per row
        /// start met in the color path. Paint, PLY_Export and the index buffer use it as the grid
        /// height.
        /// </summary>
        int realDataHeight = 0;
        /// <summary>
        /// Grid width. Each refresh ends by setting it to DepthLineIndex_Max + 1 -
        /// DepthLineIndex_Min, the span of kept column positions.
        /// </summary>
        int realDataWidth = 0;
        /// <summary>
        /// Smallest and largest column position among kept points. They start at 2000 and 0, so the
        /// first kept point sets both. Subtracting the minimum moves the leftmost kept column of
        /// every row to grid column 0.
        /// </summary>
        int DepthLineIndex_Min = 2000;
        int DepthLineIndex_Max = 0;

        // 画面1：ライブDepthのPointCloud
        public static PointCloud pointCloud_screen1_Live = null;

        // 画面1：動画Depth1のPointCloud
        public static PointCloud pointCloud_screen1_Play1 = null;

        // 画面1：動画Depth2のPointCloud
        public static PointCloud pointCloud_screen1_Play2 = null;

        // 画面２：ライブDepthのPointCloud
        public static PointCloud pointCloud_screen2_Live = null;

        // 画面２：動画Depth1のPointCloud
        public static PointCloud pointCloud_screen2_Play1 = null;

        // 画面２：動画Depth2のPointCloud
        public static PointCloud pointCloud_screen2_Play2 = null;

        // ぐりんバージョンの場合はTrueを入れる。
        bool REAL_COLOR = false;

        /// <summary>
        /// 画面・再生元ごとのPointCloudを更新する
        /// </summary>
        /// <param name="screenNumber">画面番号(1,2)</param>
        /// <param name="num_player">0:ライブ 1:動画1 2:動画2</param>
        /// <param name="type_depth3D">0:表示なし 2:選択中の人物だけ</param>
        /// <param name="numBody">人数</param>
        /// <param name="activeBody">選択中の人物</param>
        /// <param name="listOfjoints">人物ごとの関節</param>
        /// <param name="myFrameDepth">深度情報</param>
        /// <param name="colorCameraImg">カラー画像</param>
        public static void UpdateInfo(byte screenNumber, byte num_player, byte type_depth3D, ushort numBody, short activeBody,
            List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, KinectDrive.FrameDepth myFrameDepth, ImageSource colorCameraImg)
        {
            // The locals take the cached instances for the chosen screen. The method works on
            // these copies and writes the one it produced back into the matching static at the
            // end. A screen number other than 1 or 2 leaves every local null and every static
            // untouched.
            PointCloud pointCloud = null;
            PointCloud pointCloud_Live = null;
            PointCloud pointCloud_Play1 = null;
            PointCloud pointCloud_Play2 = null;

            switch (screenNumber)
            {
                case 1:
                    pointCloud_Live = pointCloud_screen1_Live;
                    pointCloud_Play1 = pointCloud_screen1_Play1;
                    pointCloud_Play2 = pointCloud_screen1_Play2;
                    break;
                case 2:
                    pointCloud_Live = pointCloud_screen2_Live;
                    pointCloud_Play1 = pointCloud_screen2_Play1;
                    pointCloud_Play2 = pointCloud_screen2_Play2;
                    break;
            }

            // Default window: Z comes from the MainWindow settings in millimetres. X is either the
            // symmetric half of the configured width or ±2000, and Y is ±2000. X and Y are later
            // compared with camera-space values in metres, so ±2000 lets every point through.
            int minDepth = MainWindow.pointCloud_MinZ;
            int maxDepth = MainWindow.pointCloud_MaxZ;
            float halfWidth = MainWindow.pointCloud_Widht / 2 / 1000;
            float minX = MainWindow.pointCloud_Widht_Active ? -halfWidth : -2000f;
            float maxX = MainWindow.pointCloud_Widht_Active ? halfWidth : 2000f;
            float minY = -2000f;
            float maxY = 2000f;

            // 選択中の人物の関節の範囲に絞る
            if (type_depth3D == 2 && numBody > 0 && activeBody >= 0)
            {
                // These start values lie outside any real joint, so the first tracked joint
                // replaces them. If no joint is tracked they survive: minDepth becomes 1000 /
                // 0.001 - 170 = 999830 and maxDepth 0 / 0.001 + 50 = 50. No depth can pass that
                // window, so the cloud comes out empty.
                float jointMinZ = 1000f;
                float jointMaxZ = 0f;
                float jointMinX = 2000f;
                float jointMaxX = -2000f;
                float jointMinY = 2000f;
                float jointMaxY = -2000f;

                IReadOnlyDictionary<JointType, Joint> joints;
                // An active index at or past numBody falls back to body 0, so listOfjoints must
                // hold at least one entry whenever numBody is above zero.
                if (activeBody < numBody)
                {
                    joints = listOfjoints[activeBody];
                }
                else
                {
                    joints = listOfjoints[0];
                }

                // Only joints whose state is Tracked widen the box; inferred and untracked joints
                // are ignored. ElementAt walks the dictionary for each index, and the order does
                // not matter here because only extremes are taken.
                for (int j = 0; j < joints.Count; j++)
                {
                    Joint joint = joints.ElementAt(j).Value;
                    if (joint.TrackingState == TrackingState.Tracked)
                    {
                        if (joint.Position.Z < jointMinZ)
                        {
                            jointMinZ = joint.Position.Z;
                        }
                        if (joint.Position.Z > jointMaxZ)
                        {
                            jointMaxZ = joint.Position.Z;
                        }
                        if (joint.Position.X < jointMinX)
                        {
                            jointMinX = joint.Position.X;
                        }
                        if (joint.Position.X > jointMaxX)
                        {
                            jointMaxX = joint.Position.X;
                        }
                        if (joint.Position.Y < jointMinY)
                        {
                            jointMinY = joint.Position.Y;
                        }
                        if (joint.Position.Y > jointMaxY)
                        {
                            jointMaxY = joint.Position.Y;
                        }
                    }
                }

                // Joint positions are in metres and the depth window in millimetres, so dividing
                // by 0.001 converts them. The box is padded 170 mm in front and 50 mm behind, 0.1
                // m on X and 0.3 m on Y. Example: joints with Z from 1.2 to 1.6 m give roughly
                // 1030 to 1650 mm, give or take one from float rounding.
                minDepth = (int)(jointMinZ / 0.001f) - 170;
                maxDepth = (int)(jointMaxZ / 0.001f) + 50;
                minX = jointMinX - 0.1f;
                maxX = jointMaxX + 0.1f;
                minY = jointMinY - 0.3f;
                maxY = jointMaxY + 0.3f;
            }

            // Each case reuses or creates the instance for its feed and then refreshes it. A
            // type_depth3D of 0 drops the instance instead, so the next non-zero call builds a
            // fresh one with the tables current at that time.
            switch (num_player)
            {
                case 0:
                    if (pointCloud_Live == null)
                    {
                        // The live instance takes the sensor's depth-to-camera table once, at
                        // creation. Later refreshes keep using that table.
                        pointCloud_Live = new PointCloud(SourceType.LIVE, myFrameDepth, MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable(), minDepth, maxDepth, minX, maxX, minY, maxY);
                    }
                    if (type_depth3D != 0)
                    {
                        // refresh returns at once and builds on a worker thread. The instance
                        // stored below may therefore still hold the previous frame when it is next
                        // painted.
                        pointCloud_Live.refresh(myFrameDepth, minDepth, maxDepth, minX, maxX, minY, maxY, colorCameraImg, MainWindow.MyKinectDrive.depthPointArray);
                    }
                    else
                    {
                        pointCloud_Live = null;
                    }
                    pointCloud = pointCloud_Live;
                    break;
                case 1:
                    // Playback 1 keeps its instance only when its depth file is open and either
                    // its color-to-depth table is open or the sensor is active. Otherwise the
                    // cached instance is dropped.
                    if ((!File_Mapping.Check_ColorToDepthTableOpened(1) && !MainWindow.MyKinectDrive.Active()) || !BodyFile.Check_DepthFile_Opened(1))
                    {
                        pointCloud_Play1 = null;
                    }
                    else
                    {
                        if (pointCloud_Play1 == null)
                        {
                            // A depth-to-camera table loaded with the recording is preferred, and
                            // the sensor's table is the fallback. The choice is made only when the
                            // instance is created.
                            if (File_Mapping.depthFrameToCameraSpaceTable1_play1 != null)
                            {
                                pointCloud_Play1 = new PointCloud(SourceType.VIDEO1, myFrameDepth, File_Mapping.depthFrameToCameraSpaceTable1_play1, minDepth, maxDepth, minX, maxX, minY, maxY);
                            }
                            else
                            {
                                pointCloud_Play1 = new PointCloud(SourceType.VIDEO1, myFrameDepth, MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable(), minDepth, maxDepth, minX, maxX, minY, maxY);
                            }
                        }
                        if (type_depth3D != 0)
                        {
                            // The color-to-depth mapping follows the same order: the recording's
                            // array first, otherwise the sensor's depthPointArray. Only refresh's
                            // color path reads the mapping.
                            if (File_Mapping.colorToDepthMappingArray_play1 != null)
                            {
                                pointCloud_Play1.refresh(myFrameDepth, minDepth, maxDepth, minX, maxX, minY, maxY, colorCameraImg, File_Mapping.colorToDepthMappingArray_play1);
                            }
                            else
                            {
                                pointCloud_Play1.refresh(myFrameDepth, minDepth, maxDepth, minX, maxX, minY, maxY, colorCameraImg, MainWindow.MyKinectDrive.depthPointArray);
                            }
                        }
                        else
                        {
                            pointCloud_Play1 = null;
                        }
                    }
                    pointCloud = pointCloud_Play1;
                    break;
                case 2:
                    // Same rules as case 1, using the playback 2 tables and file checks.
                    if ((!File_Mapping.Check_ColorToDepthTableOpened(2) && !MainWindow.MyKinectDrive.Active()) || !BodyFile.Check_DepthFile_Opened(2))
                    {
                        pointCloud_Play2 = null;
                    }
                    else
                    {
                        if (pointCloud_Play2 == null)
                        {
                            if (File_Mapping.depthFrameToCameraSpaceTable1_play2 != null)
                            {
                                pointCloud_Play2 = new PointCloud(SourceType.VIDEO2, myFrameDepth, File_Mapping.depthFrameToCameraSpaceTable1_play2, minDepth, maxDepth, minX, maxX, minY, maxY);
                            }
                            else
                            {
                                pointCloud_Play2 = new PointCloud(SourceType.VIDEO2, myFrameDepth, MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable(), minDepth, maxDepth, minX, maxX, minY, maxY);
                            }
                        }
                        if (type_depth3D != 0)
                        {
                            if (File_Mapping.colorToDepthMappingArray_play2 != null)
                            {
                                pointCloud_Play2.refresh(myFrameDepth, minDepth, maxDepth, minX, maxX, minY, maxY, colorCameraImg, File_Mapping.colorToDepthMappingArray_play2);
                            }
                            else
                            {
                                pointCloud_Play2.refresh(myFrameDepth, minDepth, maxDepth, minX, maxX, minY, maxY, colorCameraImg, MainWindow.MyKinectDrive.depthPointArray);
                            }
                        }
                        else
                        {
                            pointCloud_Play2 = null;
                        }
                    }
                    pointCloud = pointCloud_Play2;
                    break;
            }

            // Selected-body mode with no body discards the result, even though a refresh may
            // already be running on its thread. The static ends up null, and the next call
            // rebuilds the instance.
            if (type_depth3D == 2)
            {
                if (numBody == 0 || activeBody < 0)
                {
                    pointCloud = null;
                }
            }

            // Writes back the new, refreshed or null instance. A num_player outside 0 to 2 writes
            // nothing.
            switch (screenNumber)
            {
                case 1:
                    switch (num_player)
                    {
                        case 0:
                            pointCloud_screen1_Live = pointCloud;
                            break;
                        case 1:
                            pointCloud_screen1_Play1 = pointCloud;
                            break;
                        case 2:
                            pointCloud_screen1_Play2 = pointCloud;
                            break;
                    }
                    break;
                case 2:
                    switch (num_player)
                    {
                        case 0:
                            pointCloud_screen2_Live = pointCloud;
                            break;
                        case 1:
                            pointCloud_screen2_Play1 = pointCloud;
                            break;
                        case 2:
                            pointCloud_screen2_Play2 = pointCloud;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// 深度情報から点群を作る
        /// </summary>
        /// <param name="sourceType">画面(3種類)指定</param>
        /// <param name="myFrameDepth">自分・動画の深度情報</param>
        /// <param name="depthFrameToCameraSpaceTable">Kinect・自分の3Dより</param>
        /// <param name="minDepth">深度圧縮の最小値</param>
        /// <param name="maxDepth">深度圧縮の最大値</param>
        /// <param name="minX">Kinect座標系のX最小値</param>
        /// <param name="maxX">Kinect座標系のX最大値</param>
        /// <param name="minY">Kinect座標系のY最小値</param>
        /// <param name="maxY">Kinect座標系のY最大値</param>
        public PointCloud(SourceType sourceType, KinectDrive.FrameDepth myFrameDepth, PointF[] depthFrameToCameraSpaceTable, int minDepth, int maxDepth, float minX = -2000, float maxX = 2000, float minY = -2000, float maxY = 2000)
        {
            // Stores the window, table and feed, then allocates the three row arrays with one slot
            // per depth row. Slots stay null until refresh fills them, and readers skip null rows.
            this.minDepth = minDepth;
            this.maxDepth = maxDepth;
            this.depthFrameToCameraSpaceTable = depthFrameToCameraSpaceTable;
            this.sourceType = sourceType;

            pointCloud_Data = new List<CameraSpacePoint>[myFrameDepth.height];
            pointCloud_Color = new List<Drawing.Color>[myFrameDepth.height];
            pointCloud_DepthLineIndex = new List<int>[myFrameDepth.height];
        }


        /// <summary>
        /// These getters read fields that the refresh thread rewrites. Reading them under
        /// lockPointCloud gives values from a single build, as MultyPaintBody_PointCloud_Add does.
        /// </summary>
        public int GetRealDataHeight
        {
            get
            {
                return realDataHeight;
            }
        }

        public int GetRealDataWidth
        {
            get
            {
                return realDataWidth;
            }
        }

        public int GetTotalCount
        {
            get
            {
                return totalCount;
            }
        }

        public int GetDepthLineIndex_Min
        {
            get
            {
                return DepthLineIndex_Min;
            }
        }

        public int GetDepthLineIndex_Max
        {
            get
            {
                return DepthLineIndex_Max;
            }
        }

        /// <summary>
        /// Rebuilds the cloud from a depth frame on a new thread and returns before the work is
        /// done. In color mode it walks the color-to-depth mapping array in rows of 1920 entries,
        /// sampling every third entry on every third row, and colors each kept point from the color
        /// image. Otherwise it walks every depth pixel. A point is kept only when its depth lies in
        /// [minDepth, maxDepth] millimetres and its camera-space X and Y lie in [minX, maxX] and
        /// [minY, maxY] metres.
        /// </summary>
        public void refresh(
            KinectDrive.FrameDepth myFrameDepth,
            int minDepth, int maxDepth,
            float minX = -2000, float maxX = 2000, float minY = -2000, float maxY = 2000
            , ImageSource colorCameraImg = null, DepthSpacePoint[] depthSpacePointArray = null)
        {
            // Each call starts its own thread. The lock makes overlapping refreshes run one after
            // another, in whatever order they acquire it, and keeps Paint and the exporters from
            // reading a half-filled frame.
            Thread thread = new Thread(() =>
            {
                lock (lockPointCloud)
                {
                    try
                    {
                        // Reset first; every point kept below adds one.
                        totalCount = 0;

                        // Color mode applies to the live feed, or to a playback feed holding a
                        // photo, when that feed's setting is NORMAL_COLOR. Recorded videos always
                        // take the depth path here.
                        if ((sourceType == PointCloud.SourceType.LIVE && (MainWindow.typeOf3DColor_Live == MainWindow.TypeOf_Color_3DDepth.NORMAL_COLOR)) ||
                            (sourceType == SourceType.VIDEO1 && WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.PHOTO && (MainWindow.typeOf3DColor_Play1_Photo == MainWindow.TypeOf_Color_3DDepth.NORMAL_COLOR)) ||
                            (sourceType == SourceType.VIDEO2 && WorkSpace.typeOfRecordedFile_play2 == WorkSpace.TypeOfRecordedFile.PHOTO && (MainWindow.typeOf3DColor_Play2_Photo == MainWindow.TypeOf_Color_3DDepth.NORMAL_COLOR)))
                        {
                            // Entering color mode reallocates all three row arrays. Rows from the
                            // depth path are laid out differently, and none of them survives into
                            // the color layout.
                            if (!REAL_COLOR)
                            {
                                // ぐりんversionに切り替わった
                                REAL_COLOR = true;
                                pointCloud_Color = new List<Drawing.Color>[myFrameDepth.height];
                                pointCloud_Data = new List<CameraSpacePoint>[myFrameDepth.height];
                                pointCloud_DepthLineIndex = new List<int>[myFrameDepth.height];
                            }
                        }
                        else
                        {
                            // ぐりんの通常versionで動いていた場合の処理。
                            if (REAL_COLOR)
                            {
                                // Leaving color mode likewise drops the rows built by the color
                                // path. Setting pointCloud_Color to null then signals Paint,
                                // PLY_Export and MultyPaintBody_PointCloud_Add to color points by
                                // depth.
                                pointCloud_Data = new List<CameraSpacePoint>[myFrameDepth.height];
                                pointCloud_DepthLineIndex = new List<int>[myFrameDepth.height];
                            }
                            REAL_COLOR = false;
                            if (pointCloud_Color != null)
                            {
                                pointCloud_Color = null;
                            }
                        }

                        // 4バイトX
                        byte[] pixels = null;
                        // The whole color image is copied into a byte array so colors can be read
                        // by pixel index. The stride rounds bits up to whole bytes: 1920 pixels at
                        // 32 bits give (61440 + 7) / 8 = 7680 bytes per row. The reads below
                        // assume 4 bytes per pixel.
                        BitmapSource bitmap = null;
                        if (REAL_COLOR && (colorCameraImg != null))
                        {
                            bitmap = (BitmapSource)colorCameraImg;

                            int stride = (bitmap.PixelWidth * bitmap.Format.BitsPerPixel + 7) / 8;
                            pixels = new byte[bitmap.PixelHeight * stride];
                            bitmap.CopyPixels(pixels, stride, 0);
                        }


                        // The extremes start inverted, min 5000 and max 0, so the first kept point
                        // sets them.
                        realMin = 5000;
                        realMax = 0;


                        // The new window is stored before building, so getCloudCenter reflects it
                        // even if the build stops partway.
                        this.minDepth = minDepth;
                        this.maxDepth = maxDepth;

                        realDataHeight = 0;
                        realDataWidth = 0;

                        DepthLineIndex_Min = 2000;
                        DepthLineIndex_Max = 0;


                        // Color path. Row 0 is prepared before the loop, but the row counter is
                        // incremented at the very first row start. The color path therefore fills
                        // rows from slot 1 on, and slot 0 stays empty.
                        if (REAL_COLOR)
                        {
                            // 1行目初期化
                            if (pointCloud_Data[0] == null)
                            {
                                pointCloud_Data[0] = new List<CameraSpacePoint>();
                            }
                            else
                            {
                                pointCloud_Data[0].Clear();
                            }
                            if (pointCloud_Color[0] == null)
                            {
                                pointCloud_Color[0] = new List<Drawing.Color>();
                            }
                            else
                            {
                                pointCloud_Color[0].Clear();
                            }
                            if (pointCloud_DepthLineIndex[realDataHeight] == null)
                            {
                                pointCloud_DepthLineIndex[realDataHeight] = new List<int>();
                            }
                            else
                            {
                                pointCloud_DepthLineIndex[realDataHeight].Clear();
                            }

                            // Counts sampled positions in the current row, kept or not. Its value
                            // is the column position stored with each kept point for grid
                            // alignment.
                            int currentDepthLineIndex = 0;

                            // i steps by 3 through the mapping array. Since 1920 is a multiple of
                            // 3, i lands exactly on each row start, where the row skip jumps
                            // ahead. Trace: i = 0 jumps to 3840, the loop adds 3, and row 2 runs
                            // from 3843 to 5757. Then i = 5760 starts row 3 and jumps to row 5. So
                            // rows 2, 5, 8 and so on are read at columns 3, 6, ..., 1917, giving
                            // 639 samples per row.
                            for (int i = 0; i < depthSpacePointArray.Length; i += 3)
                            {
                                //1920を足していくと、Depth座標系（512×424）から見ると、次の行にいっていることになる

                                // Depth座標系（512×424）の次の列に行ったとわかる場所
                                if (i % 1920 == 0)
                                {
                                    // Each row start opens a new output row and records the widest
                                    // previous row before the counter restarts. The row arrays,
                                    // sized by the depth height, need more slots than there are
                                    // sampled rows.
                                    realDataHeight++;

                                    if (currentDepthLineIndex > realDataWidth)
                                    {
                                        realDataWidth = currentDepthLineIndex;
                                    }
                                    currentDepthLineIndex = 0;

                                    // 最初の1920の部分を3840足して、eanbleになるところまで移動（０～３８３９を読み飛ばす）


                                    i += 3840;

                                    // The new row's lists are created on first use and cleared on
                                    // later refreshes; List.Clear keeps their capacity for the
                                    // next frame.
                                    if (pointCloud_Data[realDataHeight] == null)
                                    {
                                        pointCloud_Data[realDataHeight] = new List<CameraSpacePoint>();
                                    }
                                    else
                                    {
                                        pointCloud_Data[realDataHeight].Clear();
                                    }
                                    if (pointCloud_Color[realDataHeight] == null)
                                    {
                                        pointCloud_Color[realDataHeight] = new List<Drawing.Color>();
                                    }
                                    else
                                    {
                                        pointCloud_Color[realDataHeight].Clear();
                                    }
                                    if (pointCloud_DepthLineIndex[realDataHeight] == null)
                                    {
                                        pointCloud_DepthLineIndex[realDataHeight] = new List<int>();
                                    }
                                    else
                                    {
                                        pointCloud_DepthLineIndex[realDataHeight].Clear();
                                    }
                                }
                                else // 通常時
                                {
                                    // The counter advances for every sampled entry, valid or not.
                                    // Gaps left by invalid or filtered entries therefore show up
                                    // as jumps in the stored positions, which Paint turns into
                                    // blank grid cells.
                                    currentDepthLineIndex++;

                                    // depthSpacePoints(512×424です。)
                                    DepthSpacePoint depthSpacePoint = depthSpacePointArray[i];

                                    // 無限小じゃなかったら処理していい（深度情報が帰ってこなかったときは、Infinity)
                                    if ((!Single.IsNegativeInfinity(depthSpacePoint.X)) && (!Single.IsNegativeInfinity(depthSpacePoint.Y)))
                                    {
                                        // Rounds the mapped depth coordinates to the nearest pixel
                                        // for non-negative values: 10.6 + 0.5 = 11.1 truncates to
                                        // 11, and 10.4 gives 10.
                                        int depthX = (int)(depthSpacePoint.X + 0.5f);
                                        int depthY = (int)(depthSpacePoint.Y + 0.5f);


                                        // Only in-frame depth pixels are read. The same index,
                                        // width * depthY + depthX, serves both the depth data and
                                        // the table.
                                        if ((0 <= depthX) && (depthX < myFrameDepth.width) && (0 <= depthY) && (depthY < myFrameDepth.height))
                                        {
                                            UInt16 depth = myFrameDepth.data[(myFrameDepth.width * depthY) + depthX];


                                            //https://msdn.microsoft.com/ja-jp/library/windowspreview.kinect.coordinatemapper.getdepthframetocameraspacetable.aspx
                                            // Depth set of x,y coordinates (doubles) in CameraSpace, specified in meters 

                                            CameraSpacePoint cameraSpacePoint = new CameraSpacePoint();
                                            PointF depthFrameToCamera = depthFrameToCameraSpaceTable[(int)(myFrameDepth.width * depthY) + depthX];

                                            // Table factor times depth in millimetres times 0.001
                                            // gives metres. A factor of 0.5 at depth 2000 gives X
                                            // = 1.0 m and Z = 2.0 m.
                                            cameraSpacePoint.X = depthFrameToCamera.X * depth * 0.001f;
                                            cameraSpacePoint.Y = depthFrameToCamera.Y * depth * 0.001f;
                                            cameraSpacePoint.Z = depth * 0.001f;


                                            // https://social.msdn.microsoft.com/Forums/en-US/c609e26a-9a6a-49b2-ae4a-d0dc015ee714/kinect-20-colorspace-depthspace-and-cameraspace-mapping?forum=kinectv2sdk
                                            if (depth >= minDepth && depth <= maxDepth && cameraSpacePoint.X >= minX && cameraSpacePoint.X <= maxX && cameraSpacePoint.Y >= minY && cameraSpacePoint.Y <= maxY)
                                            {
                                                // The three row lists are appended together, so in
                                                // every row the points, colors and positions keep
                                                // equal length and matching order. Paint and
                                                // PLY_Export index all three with the same counter.
                                                pointCloud_Data[realDataHeight].Add(cameraSpacePoint);

                                                // The color is read from the color image at the same
                                                // index i as the mapping entry, taking bytes at
                                                // offsets 0 to 3 of a 4-byte pixel as B, G, R and A.
                                                Drawing.Color col = Drawing.Color.FromArgb(pixels[i * 4 + 3], pixels[i * 4 + 2], pixels[i * 4 + 1], pixels[i * 4]);
                                                pointCloud_Color[realDataHeight].Add(col);

                                                pointCloud_DepthLineIndex[realDataHeight].Add(currentDepthLineIndex);

                                                // Extremes are taken only over kept points, so the
                                                // depth color ramp spans exactly what is drawn.
                                                if (depth < realMin)
                                                {
                                                    realMin = depth;
                                                }


                                                if (depth > realMax)
                                                {
                                                    realMax = depth;
                                                }

                                                if (currentDepthLineIndex < DepthLineIndex_Min)
                                                {
                                                    DepthLineIndex_Min = currentDepthLineIndex;
                                                }


                                                if (currentDepthLineIndex > DepthLineIndex_Max)
                                                {
                                                    DepthLineIndex_Max = currentDepthLineIndex;
                                                }


                                                totalCount++;
                                            }
                                        }
                                    }
                                }
                            }
                            // 長年掛かってで、アバターの座標系に合わせてあげた（190103)


                            // 最後だけハート飛ばし対策
                            realDataWidth = DepthLineIndex_Max + 1 - DepthLineIndex_Min;

                        }
                        else // こっちが通常バージョンの処理
                        {
                            // どうもここが遅い。。。。

                            int currentDepthLineIndex = 0;
                            // Depth path: row y of the depth frame goes to slot y, and each
                            // point's stored position is its depth column x.
                            for (int y = 0; y < myFrameDepth.height; y++)
                            {
                                // 2次元の画像
                                realDataHeight++;

                                // This count-based width is overwritten after the loop, where
                                // realDataWidth becomes the span of kept columns.
                                if (currentDepthLineIndex > realDataWidth)
                                {
                                    realDataWidth = currentDepthLineIndex;
                                }

                                currentDepthLineIndex = 0;

                                if (pointCloud_Data[y] == null)
                                {
                                    pointCloud_Data[y] = new List<CameraSpacePoint>();
                                }
                                else
                                {
                                    pointCloud_Data[y].Clear();
                                }
                                if (pointCloud_DepthLineIndex[y] == null)
                                {
                                    pointCloud_DepthLineIndex[y] = new List<int>();
                                }
                                else
                                {
                                    pointCloud_DepthLineIndex[y].Clear();
                                }
                                for (int x = 0; x < myFrameDepth.width; x++)
                                {
                                    // ２次元のデータ
                                    var i = myFrameDepth.width * y + x;

                                    ushort u16 = myFrameDepth.data[(int)i];

                                    // Depth is tested first, so the table lookup and
                                    // multiplications run only for pixels in the window. A zero
                                    // reading is dropped whenever minDepth is above zero.
                                    if (u16 >= minDepth && u16 <= maxDepth)
                                    {
                                        // 直前にcameraSpacePointXYを初期化するのではなく、
                                        // 変換に成功した直前で初期化することで最初の無効な頂点(Inf,Inf)を消す

                                        CameraSpacePoint asPoint = new CameraSpacePoint();
                                        PointF pointF = depthFrameToCameraSpaceTable[(int)i];

                                        asPoint.X = pointF.X * u16 * 0.001f;
                                        asPoint.Y = pointF.Y * u16 * 0.001f;
                                        asPoint.Z = u16 * 0.001f;
                                        // The X/Y test is in metres. Only points passing both
                                        // tests widen the column range and the depth extremes.
                                        if (asPoint.X >= minX && asPoint.X <= maxX && asPoint.Y >= minY && asPoint.Y <= maxY)
                                        {
                                            if (x < DepthLineIndex_Min)
                                            {
                                                DepthLineIndex_Min = x;
                                            }


                                            if (x > DepthLineIndex_Max)
                                            {
                                                DepthLineIndex_Max = x;
                                            }
                                            currentDepthLineIndex++;

                                            pointCloud_Data[y].Add(asPoint);
                                            // The stored position is x itself. After subtracting
                                            // DepthLineIndex_Min it becomes the grid column used
                                            // by Paint and PLY_Export.
                                            pointCloud_DepthLineIndex[y].Add(x);

                                            if (u16 < realMin)
                                            {
                                                realMin = u16;
                                            }


                                            if (u16 > realMax)
                                            {
                                                realMax = u16;
                                            }

                                            totalCount++;
                                        }
                                    }
                                }
                            }
                            // Span of kept columns: kept columns 100 to 300 give 201. With no kept
                            // point, Min stays 2000 and Max 0, which gives -1999.
                            realDataWidth = DepthLineIndex_Max + 1 - DepthLineIndex_Min;
                        }

                    }
                    catch (Exception e)
                    {

                        // Any exception ends this build. It is logged, the lock is released, and
                        // whatever rows were filled so far remain.
                        LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    }
                }
            });
            thread.Start();
        }


        // 点群の中心点を返す
        public Vector3 getCloudCenter()
        {
            // The center lies on the Z axis only, halfway through the depth window in metres. A
            // window of 500 to 5000 mm gives 0.5 + (5.0 - 0.5) / 2 = 2.75.
            return new Vector3()
            {
                X = 0.0f,
                Y = 0.0f,
                Z = minDepth * 0.001f + (maxDepth * 0.001f - minDepth * 0.001f) / 2.0f
            };
        }

        /// <summary>
        /// Linear green ramp from full brightness at minDepth down toward 0 at maxDepth; depths
        /// outside the window, or an inverted window, give black. Example: window 500 to 5000 and
        /// depth 2750 give 255 * 2250 / 4500 = 127, so green is 128. When minDepth equals maxDepth,
        /// the integer division by zero throws DivideByZeroException.
        /// </summary>
        Drawing.Color getColorGreenFromDepth(int depth, int minDepth, int maxDepth)
        {
            if ((minDepth > maxDepth) || (depth > maxDepth) || (depth < minDepth))
            {
                return Drawing.Color.FromArgb(0, 0, 0);
            }

            int difMaxMin = (maxDepth - minDepth);
            int difDepthMin = (depth - minDepth);

            Byte no = (Byte)(255 - (byte)(255 * difDepthMin / difMaxMin));

            return Drawing.Color.FromArgb(0, no, 0);
        }

        /// <summary>
        /// Same ramp and edge rules as the green version, on the red channel.
        /// </summary>
        Drawing.Color getColorRedFromDepth(int depth, int minDepth, int maxDepth)
        {
            if ((minDepth > maxDepth) || (depth > maxDepth) || (depth < minDepth))
            {
                return Drawing.Color.FromArgb(0, 0, 0);
            }

            int difMaxMin = (maxDepth - minDepth);
            int difDepthMin = (depth - minDepth);

            Byte no = (Byte)(255 - (byte)(255 * difDepthMin / difMaxMin));

            return Drawing.Color.FromArgb(no, 0, 0);
        }

        /// <summary>
        /// Same ramp and edge rules as the green version, on the blue channel.
        /// </summary>
        Drawing.Color getColorBlueFromDepth(int depth, int minDepth, int maxDepth)
        {
            if ((minDepth > maxDepth) || (depth > maxDepth) || (depth < minDepth))
            {
                return Drawing.Color.FromArgb(0, 0, 0);
            }

            int difMaxMin = (maxDepth - minDepth);
            int difDepthMin = (depth - minDepth);

            Byte no = (Byte)(255 - (byte)(255 * difDepthMin / difMaxMin));

            return Drawing.Color.FromArgb(0, 0, no);
        }

        // HSV変換に対応
       private static Drawing.Color GetColor_HSVtoRGB_FromDepth(int depth, int minDepth, int maxDepth, HSVColor hsvColor, bool allColor = false)
        {
            // Maps depth linearly onto 0 to 210 across [minDepth, maxDepth]. By default nearer
            // points get a higher value (brightness) in the caller's hue and saturation. With
            // allColor, depth drives the hue instead, at full value and saturation 1. Example:
            // window 800 to 1800 and depth 1300 give 210 * 500 / 1000 = 105, so V = 150, or H =
            // 105 with allColor.
            if ((minDepth > maxDepth) || (depth > maxDepth) || (depth < minDepth))
            {
                return Drawing.Color.FromArgb(0, 0, 0);
            }

            int difMaxMin = (maxDepth - minDepth);
            int difDepthMin = (depth - minDepth);
            Byte no = (Byte)(210 * difDepthMin / difMaxMin);

            // V is written into the passed hsvColor before conversion. The returned color always
            // has alpha 255, because only R, G and B are copied.
            hsvColor.V = 255 - no;

            if (allColor)
            {
                hsvColor.H = no;
                hsvColor.V = 255;
                hsvColor.S = 1;
            }



            var color = hsvColor.ToRGB2();
            return Drawing.Color.FromArgb(color.R, color.G, color.B);
        }

        /// <summary>
        /// 点群を描画する
        /// </summary>
        /// <param name="floorClipPlane">地面補正用</param>
        /// <param name="hsvColor">HSC３色指標</param>
        /// <param name="m">姿勢行列</param>
        /// <param name="shaderHelper">shader使用時に指定 無い時はnull</param>
        /// <param name="shader2">true:2つ目のバッファを使用</param>
        public void Paint(Vector4 floorClipPlane, HSVColor hsvColor, Matrix4 m, Helper shaderHelper = null, bool shader2 = false)
        {
            // Drawing takes one of two paths. Without a shader helper it emits immediate-mode
            // points. With a helper it fills flat arrays of positions (x, y, z) and colors (r, g,
            // b, a) and hands them to the helper. In polygon mode the arrays form a realDataWidth
            // by realDataHeight grid padded with zeroed entries; otherwise they hold totalCount
            // points back to back.
            float[] _3dPositionArrayBuffer = null;
            float[] colorArrayBuffer = null;
            if (shaderHelper != null)
            {
                // Shared lookup from a byte to a float in 0 to 1, built once: entry 255 is 1.0 and
                // entry 128 is about 0.502.
                if (byteToFloat == null)
                {
                    byteToFloat = new float[256];
                    var streamsamples = 1.0f / 255.0f;
                    for (int i = 0; i < 256; i++)
                        byteToFloat[i] = i * streamsamples;
                }
            }
            else
            {
                // GL.UseProgram(0) unbinds any shader program before fixed-function drawing. It is
                // skipped when running in a terminal server (remote) session.
                if (!SystemInformation.TerminalServerSession)
                {
                    GL.UseProgram(0);
                }
            }

            // Held for the whole draw, so the refresh thread cannot clear rows or change counts
            // while the buffers are being filled.
            lock (lockPointCloud)
            {
                try
                {
                    // DEPTH_COLOR turns on the full-hue ramp. Unlike refresh's color test,
                    // recorded videos are checked here too.
                    bool calc_AllColor = false;
                    // この部分の処理はライブのデットコピーなので、ダメなら他から持ってくる
                    if ((sourceType == PointCloud.SourceType.LIVE && MainWindow.typeOf3DColor_Live == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR) ||
                        (sourceType == SourceType.VIDEO1 && WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.PHOTO && MainWindow.typeOf3DColor_Play1_Photo == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR) ||
                        (sourceType == SourceType.VIDEO2 && WorkSpace.typeOfRecordedFile_play2 == WorkSpace.TypeOfRecordedFile.PHOTO && MainWindow.typeOf3DColor_Play2_Photo == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR) ||
                        (sourceType == SourceType.VIDEO1 && (WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.VIDEO) && MainWindow.typeOf3DColor_Play1_Video == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR) ||
                        (sourceType == SourceType.VIDEO2 && (WorkSpace.typeOfRecordedFile_play2 == WorkSpace.TypeOfRecordedFile.VIDEO) && MainWindow.typeOf3DColor_Play2_Video == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR))
                    {

                        // この条件が成立したときはスペシャルエリアの色に従う。

                        calc_AllColor = true;
                    }


                    // 点群の表示に変わった
                    if (shaderHelper == null)
                    {
                        // Immediate mode: each point below issues a color and then a vertex, up to
                        // the GL.End after the row loop.
                        GL.PointSize(1);
                        GL.Begin(PrimitiveType.Points);
                    }
                    else
                    {
                        if (MainWindow.pointCloudGpuPolygonModo)
                        {
                            // Polygon mode needs a slot for every grid cell, filled or not. A 201
                            // by 424 grid, for example, takes 201 * 424 * 3 position floats.
                            _3dPositionArrayBuffer = new float[realDataWidth * realDataHeight * 3];
                            colorArrayBuffer = new float[realDataWidth * realDataHeight * 4];  //色  float[0]:Red  [1]:Green  [2]:Blue  [3]:Alpha
                        }
                        else
                        {
                            _3dPositionArrayBuffer = new float[totalCount * 3];
                            colorArrayBuffer = new float[totalCount * 4];  //色  float[0]:Red  [1]:Green  [2]:Blue  [3]:Alpha
                        }
                        int yadd = 0;
                        int xadd = 0;
                        if (MainWindow.pointCloudGpuPolygonModo)
                        {

                            // The index buffer depends only on the grid size, so it is rebuilt
                            // only when the height or width differs from the size cached for the
                            // chosen buffer set; shader2 selects the second set.
                            if ((shader2 == true && (realDataHeight != shaderHelper.IndexBufferHeight2 || realDataWidth != shaderHelper.IndexBufferWidth2))
                                || (shader2 == false && (realDataHeight != shaderHelper.IndexBufferHeight || realDataWidth != shaderHelper.IndexBufferWidth)))
                            {
                                uint[] indexArray = new uint[realDataWidth * realDataHeight * 6];
                                //面  float[0],[1],[2]:1つ目の三角ポリゴンの頂点のIndex、[3],[4],[5]:2つ目の三角ポリゴン
                                try
                                {
                                    // Two triangles per cell. For vertex l = x + y * W they are
                                    // (l, l+1, l+W) and (l+1, l+W+1, l+W); with W = 4, cell (1, 0)
                                    // gives (1, 2, 5) and (2, 6, 5). Rows run up to realDataHeight
                                    // - 3 and columns up to W - 2, so no index reaches the grid's
                                    // last row.
                                    for (yadd = 0; yadd < realDataHeight - 2; yadd++)
                                    {

                                        for (xadd = 0; xadd < realDataWidth - 1; xadd++)
                                        {
                                            int linbase = xadd + yadd * realDataWidth;
                                            indexArray[linbase * 6 + 0] = (uint)(linbase);
                                            indexArray[linbase * 6 + 1] = (uint)(linbase + 1);
                                            indexArray[linbase * 6 + 2] = (uint)(linbase + realDataWidth);
                                            indexArray[linbase * 6 + 3] = (uint)(linbase + 1);
                                            indexArray[linbase * 6 + 4] = (uint)(linbase + realDataWidth + 1);
                                            indexArray[linbase * 6 + 5] = (uint)(linbase + realDataWidth);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                                }

                                if (shader2 == true)
                                {
                                    // The cached size is updated after the upload, so the next
                                    // frame with the same size skips the rebuild.
                                    shaderHelper.UpdateIndexBuffer2(indexArray, MainWindow.pointCloudGpuPolygonModo);
                                    shaderHelper.IndexBufferHeight2 = realDataHeight;
                                    shaderHelper.IndexBufferWidth2 = realDataWidth;

                                }
                                else
                                {
                                    shaderHelper.UpdateIndexBuffer(indexArray, MainWindow.pointCloudGpuPolygonModo);
                                    shaderHelper.IndexBufferHeight = realDataHeight;
                                    shaderHelper.IndexBufferWidth = realDataWidth;

                                }
                            }
                        }
                    }
                    // Next free slot in the flat buffers. In polygon mode, with rows fully padded,
                    // it equals grid row times width plus grid column.
                    int arrayCount = 0;



                    // Only rows below realDataHeight are read, and null rows are skipped.
                    for (int i = 0; i < realDataHeight; i++)
                    {
                        if (pointCloud_Data[i] != null)
                        {
                            // horik indexes the row's three parallel lists; lineikZ tracks the
                            // grid column reached in this row.
                            int horik = 0;
                            int lineikZ = 0;
                            foreach (CameraSpacePoint p in pointCloud_Data[i])
                            {
                                if (shaderHelper != null)
                                {
                                    if (MainWindow.pointCloudGpuPolygonModo)
                                    {
                                        // Pads with zeroed, fully transparent slots up to this
                                        // point's grid column, its stored position minus
                                        // DepthLineIndex_Min. Example: positions 5 and 8 with
                                        // minimum 3 put the points in columns 2 and 5, with two
                                        // blanks before the first and two between them.
                                        for (; lineikZ < (pointCloud_DepthLineIndex[i][horik] - DepthLineIndex_Min); lineikZ++)
                                        {

                                            colorArrayBuffer[arrayCount * 4 + 0] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 1] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 2] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 3] = 0;

                                            _3dPositionArrayBuffer[arrayCount * 3 + 0] = 0;
                                            _3dPositionArrayBuffer[arrayCount * 3 + 1] = 0;
                                            _3dPositionArrayBuffer[arrayCount * 3 + 2] = 0;
                                            arrayCount++;
                                        }
                                    }
                                }
                                //色  float[0]:Red  [1]:Green  [2]:Blue  [3]:Alpha
                                if (pointCloud_Color != null && pointCloud_Color.Length != 0)
                                {
                                    // ぐりんのバージョン

                                    if (shaderHelper == null)
                                    {
                                        // A non-null color array means the last refresh ran the
                                        // color path, so each point uses its own camera color.
                                        GL.Color3(pointCloud_Color[i][horik]);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Alpha comes from the image byte, so the shader blend
                                            // uses the source pixel's alpha.
                                            colorArrayBuffer[arrayCount * 4 + 0] = byteToFloat[pointCloud_Color[i][horik].R];
                                            colorArrayBuffer[arrayCount * 4 + 1] = byteToFloat[pointCloud_Color[i][horik].G];
                                            colorArrayBuffer[arrayCount * 4 + 2] = byteToFloat[pointCloud_Color[i][horik].B];
                                            colorArrayBuffer[arrayCount * 4 + 3] = byteToFloat[pointCloud_Color[i][horik].A];
                                        }
                                        catch
                                        {
                                            arrayCount++;
                                        }
                                    }

                                }
                                else
                                {
                                    // 通常バージョン
                                    if (shaderHelper == null)
                                    {
                                        // Depth path: Z is turned back into millimetres and placed
                                        // on the realMin to realMax ramp, so the full value range
                                        // spans only the kept points.
                                        GL.Color3(GetColor_HSVtoRGB_FromDepth((int)(p.Z * 1000), realMin, realMax, hsvColor, calc_AllColor));
                                    }
                                    else
                                    {
                                        try
                                        {
                                            var col = GetColor_HSVtoRGB_FromDepth((int)(p.Z * 1000), realMin, realMax, hsvColor, calc_AllColor);
                                       
                                            colorArrayBuffer[arrayCount * 4 + 0] = byteToFloat[col.R];
                                            colorArrayBuffer[arrayCount * 4 + 1] = byteToFloat[col.G];
                                            colorArrayBuffer[arrayCount * 4 + 2] = byteToFloat[col.B];
                                            colorArrayBuffer[arrayCount * 4 + 3] = byteToFloat[col.A];
                                        }
                                        catch
                                        {
                                            arrayCount++;
                                        }
                                    }
                                }

                                //３次元アバターの補正
                                var _3DPoint = new Vector3((float)p.X, (float)p.Y, (float)p.Z);
                                // Special_CameraAngle_Correct takes priority and uses the plane
                                // stored in MainWindow. Otherwise CameraAngle_Correct uses the
                                // passed floorClipPlane.
                                if (MainWindow.Special_CameraAngle_Correct)
                                {
                                    _3DPoint = _3D_geometric.AngleCorrect_Floor(_3DPoint, MainWindow.Special_FloorPlane);
                                }
                                else if (MainWindow.CameraAngle_Correct)
                                {
                                    _3DPoint = _3D_geometric.AngleCorrect_Floor(_3DPoint, floorClipPlane);
                                }

                                if (shaderHelper == null)
                                {
                                    // Coordinates are scaled by 10 for the scene. PLY_Export
                                    // applies the same scale before its matrix and undoes it
                                    // afterwards.
                                    GL.Vertex3(_3DPoint.X * 10, _3DPoint.Y * 10, _3DPoint.Z * 10);
                                }
                                else
                                {
                                    try
                                    {
                                        _3dPositionArrayBuffer[arrayCount * 3 + 0] = _3DPoint.X * 10;
                                        _3dPositionArrayBuffer[arrayCount * 3 + 1] = _3DPoint.Y * 10;
                                        _3dPositionArrayBuffer[arrayCount * 3 + 2] = _3DPoint.Z * 10;
                                    }
                                    catch
                                    {
                                        arrayCount++;
                                    }
                                }
                                // All three counters advance once per point, so the list index,
                                // buffer slot and grid column stay in step.
                                horik++;
                                arrayCount++;
                                lineikZ++;
                            }
                            if (shaderHelper != null)
                            {
                                // 使ってない滑空領域を0で埋めてあげる処理
                                if (MainWindow.pointCloudGpuPolygonModo)
                                {
                                    // Rows that received at least one point are padded to the full
                                    // width. A row with no points adds no slots.
                                    if (lineikZ != 0)
                                    {
                                        for (; lineikZ < (realDataWidth); lineikZ++)
                                        {

                                            colorArrayBuffer[arrayCount * 4 + 0] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 1] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 2] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 3] = 0;

                                            _3dPositionArrayBuffer[arrayCount * 3 + 0] = 0;
                                            _3dPositionArrayBuffer[arrayCount * 3 + 1] = 0;
                                            _3dPositionArrayBuffer[arrayCount * 3 + 2] = 0;
                                            arrayCount++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // In the shader path, depth testing and alpha blending are switched on around
                    // the upload and render, so the zero-alpha padding adds no color. The buffer
                    // set chosen by shader2 matches the one whose index buffer was checked above.
                    if (shaderHelper == null)
                    {
                        GL.End();
                    }
                    else
                    {
                        GL.PushMatrix();
                        GL.Enable(EnableCap.DepthTest);
                        GL.Enable(EnableCap.Blend);
                        GL.Enable(EnableCap.IndexArray);
                        GL.DepthFunc(DepthFunction.Less);
                        GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
                        if (shader2 == true)
                        {
                            shaderHelper.UpdateVertexBuffer2(_3dPositionArrayBuffer, MainWindow.pointCloudGpuPolygonModo);
                            shaderHelper.UpdateColorBuffer2(colorArrayBuffer, MainWindow.pointCloudGpuPolygonModo);
                            shaderHelper.Render2(MainWindow.pointCloudGpuPolygonModo);
                        }
                        else
                        {
                            shaderHelper.UpdateVertexBuffer(_3dPositionArrayBuffer, MainWindow.pointCloudGpuPolygonModo);
                            shaderHelper.UpdateColorBuffer(colorArrayBuffer, MainWindow.pointCloudGpuPolygonModo);
                            shaderHelper.Render(MainWindow.pointCloudGpuPolygonModo);

                        }
                        GL.PopMatrix();
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged and the frame is skipped; the lock statement releases
                    // the lock either way.
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                }

            }
        }

        // 上で求めた平面クラスから点と平面間距離を求める関数を作る
        private float Distant_Floor(Vector3 _3DPoint, Vector4 floorClipPlane)
        {
            // Signed distance from a point to the plane Ax + By + Cz + D = 0, divided by the
            // length of the normal so the plane need not be unit length. Example: plane (0, 1, 0,
            // 0.8) and a point with Y = 0.2 give 1.0. The sign tells which side of the plane the
            // point is on.
            var A = floorClipPlane.X;
            var B = floorClipPlane.Y;
            var C = floorClipPlane.Z;
            var D = floorClipPlane.W;

            var Ax0 = A * _3DPoint.X;
            var By0 = B * _3DPoint.Y;
            var Cz0 = C * _3DPoint.Z;

            var Aod = A * A;
            var Bod = B * B;
            var Cod = C * C;

            var p = Ax0 + By0 + Cz0 + D;

            var q = Aod + Bod + Cod;

            var d = p / (float)Math.Sqrt(q);

            return d;
        }

        // Floor平面を求めて、Y=0になるように背面を回転させる処理

        public Vector3 AngleCorrect_Floor(float PosX, float PosY, float PosZ, Vector4 floorClipPlane)
        {
            // D1 : 壁なら法線方向、地面ならD(SDK)
            // D2 : 壁ならD(SDK)、地面なら高さ(SDK)
            // ⇒大きすぎる、小さい方に合わせて考えて、小さい方の数字になるようにくっつける
            double theta = Math.Atan(floorClipPlane.Z / floorClipPlane.Y);
            // theta is atan(Z / Y) of the plane's normal. A plane (0, 1, 0, d) gives 0 and leaves
            // the point as it is, and a Y of 0 gives an infinite ratio and theta of ±π/2. X passes
            // through unchanged, while the new Z and Y are both computed from the original PosY
            // and PosZ.
            double cos = Math.Cos(theta);
            double sin = Math.Sin(theta);

            Vector3 ans = new Vector3(PosX, PosY, PosZ);
            ans.Z = (float)(PosZ * cos - PosY * sin);
            ans.Y = (float)(PosY * cos - PosZ * sin);

            return ans;
        }

        /// <summary>
        /// One exported vertex. index defaults to -1 until the vertex is given its position in the
        /// output order.
        /// </summary>
        public class plyVertex
        {
            public float X { get; set; }
            public float Y { get; set; }
            public float Z { get; set; }

            public Byte R { get; set; }
            public Byte G { get; set; }
            public Byte B { get; set; }

            public int index { get; set; } = -1;
        }

        /// <summary>
        /// Writes the current frame as an ASCII PLY mesh. Points are placed on a realDataHeight by
        /// realDataWidth grid by their column positions, corrected and transformed by m, and
        /// numbered in row-major order. Neighboring grid cells become triangles when their edges
        /// are short enough. Vertices are written in the same order they were numbered, so the face
        /// indices line up.
        /// </summary>
        public void PLY_Export(string filePath, Vector4 floorClipPlane, HSVColor hsvColor, Matrix4 m)
        {
            int i_face = 0;
            // この部分の処理はライブのデットコピーなので、ダメなら他から持ってくる
            bool calc_AllColor = false;
            // Same depth-color rule as Paint.
            if ((sourceType == PointCloud.SourceType.LIVE && MainWindow.typeOf3DColor_Live == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR) ||
       (sourceType == SourceType.VIDEO1 && WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.PHOTO && MainWindow.typeOf3DColor_Play1_Photo == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR) ||
       (sourceType == SourceType.VIDEO2 && WorkSpace.typeOfRecordedFile_play2 == WorkSpace.TypeOfRecordedFile.PHOTO && MainWindow.typeOf3DColor_Play2_Photo == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR) ||
       (sourceType == SourceType.VIDEO1 && (WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.VIDEO) && MainWindow.typeOf3DColor_Play1_Video == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR) ||
       (sourceType == SourceType.VIDEO2 && (WorkSpace.typeOfRecordedFile_play2 == WorkSpace.TypeOfRecordedFile.VIDEO) && MainWindow.typeOf3DColor_Play2_Video == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR))
            {
                calc_AllColor = true;
            }


            // The grid is sized from realDataHeight and realDataWidth inside the lock, so it
            // matches the frame being read.
            plyVertex[][] plyVertexList;
            List<int[]> faceList;


            lock (lockPointCloud)
            {
                // The grid is allocated under the lock. Cells without a point stay null and are
                // neither written nor used in faces.
                plyVertexList = new plyVertex[realDataHeight][];
                for (int i = 0; i < realDataHeight; i++)
                {
                    plyVertexList[i] = new plyVertex[realDataWidth];
                }
                try
                {
                    for (int i = 0; i < realDataHeight; i++)
                    {
                        if (pointCloud_Data[i] != null)
                        {
                            int horik = 0;
                            int lineikZ = 0;
                            foreach (CameraSpacePoint p in pointCloud_Data[i])
                            {

                                // インデックスを整えるために挿入
                                for (; lineikZ < (pointCloud_DepthLineIndex[i][horik] - DepthLineIndex_Min); lineikZ++)
                                {
                                }

                                plyVertexList[i][lineikZ] = new plyVertex();

                                // As in Paint, a color array present means camera colors;
                                // otherwise the depth ramp over realMin to realMax is used.
                                if (pointCloud_Color != null && pointCloud_Color.Length != 0)
                                {
                                    // ぐりんのバージョン
                                    plyVertexList[i][lineikZ].R = pointCloud_Color[i][horik].R;
                                    plyVertexList[i][lineikZ].G = pointCloud_Color[i][horik].G;
                                    plyVertexList[i][lineikZ].B = pointCloud_Color[i][horik].B;
                                }
                                else
                                {
                                    // 通常バージョン
                                    Drawing.Color col = GetColor_HSVtoRGB_FromDepth((int)(p.Z * 1000), realMin, realMax, hsvColor, calc_AllColor);
                               
                                    plyVertexList[i][lineikZ].R = col.R;
                                    plyVertexList[i][lineikZ].G = col.G;
                                    plyVertexList[i][lineikZ].B = col.B;
                                }

                                //３次元アバターの補正
                                var _3DPoint = new Vector3((float)p.X, (float)p.Y, (float)p.Z);
                                if (MainWindow.Special_CameraAngle_Correct)
                                {
                                    _3DPoint = _3D_geometric.AngleCorrect_Floor(_3DPoint, MainWindow.Special_FloorPlane);
                                }
                                else if (MainWindow.CameraAngle_Correct)
                                {
                                    _3DPoint = _3D_geometric.AngleCorrect_Floor(_3DPoint, floorClipPlane);
                                }

                                // m is applied in the ×10 scene space, with w = 1 so its
                                // translation takes effect. The scale is then undone, so the file
                                // keeps the cloud's units.
                                var vertex = new OpenTK.Vector4(_3DPoint.X * 10, _3DPoint.Y * 10, _3DPoint.Z * 10, 1);
                                vertex = OpenTK.Vector4.Transform(vertex, m);
                                plyVertexList[i][lineikZ].X = vertex.X / 10.0f;
                                plyVertexList[i][lineikZ].Y = vertex.Y / 10.0f;
                                plyVertexList[i][lineikZ].Z = vertex.Z / 10.0f;

                                // i_face counts vertices, not faces. Cells are visited row by row
                                // and left to right, which is the order the writer loop emits
                                // them, and its final value is the vertex count in the header.
                                plyVertexList[i][lineikZ].index = i_face;
                                i_face++;


                                horik++;
                                lineikZ++;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                }
            }

            faceList = new List<int[]>();

            try
            {
                // Limit on each of the two edges from a triangle's first vertex, in exported
                // coordinates; the third edge is not measured.
                double checkDisThreshold = 0.1;
                // 面データの作成
                for (int y = 0; y < plyVertexList.Length - 2; y++)
                {
                    // Same cell coverage as the GPU index buffer: rows up to Length - 3 and
                    // columns up to width - 2. The first triangle is (x,y), (x+1,y), (x,y+1) and
                    // the second (x+1,y), (x+1,y+1), (x,y+1). Each needs all three of its cells
                    // filled.
                    for (int x = 0; x < plyVertexList[y].Length - 1; x++)
                    {
                        //１つ目の三角ポリゴン
                        if (plyVertexList[y][x] != null && plyVertexList[y][x + 1] != null && plyVertexList[y + 1][x] != null)
                        {
                            int[] indexValues = new int[3];
                            indexValues[0] = plyVertexList[y][x].index;
                            indexValues[1] = plyVertexList[y][x + 1].index;
                            indexValues[2] = plyVertexList[y + 1][x].index;

                            double distant1 = _3D_geometric.CheckDistant(new Vector3(plyVertexList[y][x].X, plyVertexList[y][x].Y, plyVertexList[y][x].Z),
                                new Vector3(plyVertexList[y][x + 1].X, plyVertexList[y][x + 1].Y, plyVertexList[y][x + 1].Z));
                            double distant2 = _3D_geometric.CheckDistant(new Vector3(plyVertexList[y][x].X, plyVertexList[y][x].Y, plyVertexList[y][x].Z),
                                new Vector3(plyVertexList[y + 1][x].X, plyVertexList[y + 1][x].Y, plyVertexList[y + 1][x].Z));

                            // A triangle is kept only if both measured edges are within 0.1, which
                            // drops faces spanning a jump in depth between neighboring cells.
                            if (distant1 <= checkDisThreshold && distant2 <= checkDisThreshold)
                            {
                                faceList.Add(indexValues);
                            }
                        }
                        //２つ目の三角ポリゴン
                        if (plyVertexList[y][x + 1] != null && plyVertexList[y + 1][x + 1] != null && plyVertexList[y + 1][x] != null)
                        {
                            int[] indexValues = new int[3];
                            indexValues[0] = plyVertexList[y][x + 1].index;
                            indexValues[1] = plyVertexList[y + 1][x + 1].index;
                            indexValues[2] = plyVertexList[y + 1][x].index;

                            double distant1 = _3D_geometric.CheckDistant(new Vector3(plyVertexList[y][x + 1].X, plyVertexList[y][x + 1].Y, plyVertexList[y][x + 1].Z),
                                new Vector3(plyVertexList[y + 1][x + 1].X, plyVertexList[y + 1][x + 1].Y, plyVertexList[y + 1][x + 1].Z));
                            double distant2 = _3D_geometric.CheckDistant(new Vector3(plyVertexList[y][x + 1].X, plyVertexList[y][x + 1].Y, plyVertexList[y][x + 1].Z),
                                new Vector3(plyVertexList[y + 1][x].X, plyVertexList[y + 1][x].Y, plyVertexList[y + 1][x].Z));

                            if (distant1 <= checkDisThreshold && distant2 <= checkDisThreshold)
                            {
                                faceList.Add(indexValues);
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }

            // The header gives counts before the data, so vertices and faces are gathered first.
            // Its thirteen lines are exactly what ReadFile_PLY skips by position, so a change to
            // them needs the same change in the reader.
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.WriteLine("ply");
                sw.WriteLine("format ascii 1.0");
                sw.WriteLine("comment Exported by AKIRA");
                sw.WriteLine("element vertex " + i_face.ToString());
                sw.WriteLine("property float32 x");
                sw.WriteLine("property float32 y");
                sw.WriteLine("property float32 z");
                sw.WriteLine("property uchar red");
                sw.WriteLine("property uchar green");
                sw.WriteLine("property uchar blue");
                sw.WriteLine("element face " + faceList.Count.ToString());
                sw.WriteLine("property list uchar int vertex_index");
                sw.WriteLine("end_header");

                // 頂点データ
                for (int i = 0; i < plyVertexList.Length; i++)
                {
                    for (int j = 0; j < plyVertexList[i].Length; j++)
                    {
                        if (plyVertexList[i][j] != null)
                        {
                            // float.ToString here and the reader's float.TryParse both use the
                            // current culture.
                            sw.WriteLine(plyVertexList[i][j].X.ToString() + " " + plyVertexList[i][j].Y.ToString() + " " + plyVertexList[i][j].Z.ToString() + " " +
                                plyVertexList[i][j].R.ToString() + " " + plyVertexList[i][j].G.ToString() + " " + plyVertexList[i][j].B.ToString());
                        }
                    }
                }

                // 面データ
                foreach (int[] faceValue in faceList)
                {
                    // Each face is written as a count of 3 followed by three vertex indices.
                    sw.WriteLine("3 " + faceValue[0].ToString() + " " + faceValue[1].ToString() + " " + faceValue[2].ToString());
                }
            }
        }

        /// <summary>
        /// Merges two PLY files next to filePath, with suffixes .Back and .Front, into one file at
        /// filePath and then deletes both. Front vertices and faces come first, and Back face
        /// indices are shifted by the Front vertex count: with 1000 Front vertices, a Back face 3 5
        /// 6 7 becomes 3 1005 1006 1007. Any exception is logged. If it happens before the deletes,
        /// the source files remain.
        /// </summary>
        public static void PLY_Export_3DFIGURE(string filePath)
        {
            try
            {
                //ライブデータ
                List<plyVertex> plyVertexList_Live;
                List<int[]> faceList_Live;
                ReadFile_PLY(filePath + ".Back", out plyVertexList_Live, out faceList_Live);

                //通常画像データ
                List<plyVertex> plyVertexList_NormalImage;
                List<int[]> faceList_NormalImage;
                ReadFile_PLY(filePath + ".Front", out plyVertexList_NormalImage, out faceList_NormalImage);

                using (StreamWriter sw = new StreamWriter(filePath))
                {
                    sw.WriteLine("ply");
                    sw.WriteLine("format ascii 1.0");
                    sw.WriteLine("comment Exported by AKIRA");
                    // The counts add up because both vertex lists are written in full.
                    sw.WriteLine("element vertex " + (plyVertexList_NormalImage.Count + plyVertexList_Live.Count).ToString());
                    sw.WriteLine("property float32 x");
                    sw.WriteLine("property float32 y");
                    sw.WriteLine("property float32 z");
                    sw.WriteLine("property uchar red");
                    sw.WriteLine("property uchar green");
                    sw.WriteLine("property uchar blue");
                    sw.WriteLine("element face " + (faceList_NormalImage.Count + faceList_Live.Count).ToString());
                    sw.WriteLine("property list uchar int vertex_index");
                    sw.WriteLine("end_header");

                    // 頂点データ
                    for (int i = 0; i < plyVertexList_NormalImage.Count; i++)
                    {
                        sw.WriteLine(plyVertexList_NormalImage[i].X.ToString() + " " + plyVertexList_NormalImage[i].Y.ToString() + " " + plyVertexList_NormalImage[i].Z.ToString() + " " +
                           plyVertexList_NormalImage[i].R.ToString() + " " + plyVertexList_NormalImage[i].G.ToString() + " " + plyVertexList_NormalImage[i].B.ToString());
                    }
                    for (int i = 0; i < plyVertexList_Live.Count; i++)
                    {
                        sw.WriteLine(plyVertexList_Live[i].X.ToString() + " " + plyVertexList_Live[i].Y.ToString() + " " + plyVertexList_Live[i].Z.ToString() + " " +
                           plyVertexList_Live[i].R.ToString() + " " + plyVertexList_Live[i].G.ToString() + " " + plyVertexList_Live[i].B.ToString());
                    }

                    // 面データ
                    foreach (int[] faceValue in faceList_NormalImage)
                    {
                        sw.WriteLine("3 " + faceValue[0].ToString() + " " + faceValue[1].ToString() + " " + faceValue[2].ToString());
                    }
                    foreach (int[] faceValue in faceList_Live)
                    {
                        sw.WriteLine("3 " + (faceValue[0] + plyVertexList_NormalImage.Count).ToString() + " " + (faceValue[1] + plyVertexList_NormalImage.Count).ToString()
                            + " " + (faceValue[2] + plyVertexList_NormalImage.Count).ToString());
                    }
                }

                File.Delete(filePath + ".Back");
                File.Delete(filePath + ".Front");
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Reads a PLY file in the exact layout PLY_Export writes: three header lines, the vertex
        /// count line, six property lines, the face count line, two more lines, then the data.
        /// Counts come from the text after the last space, and int.TryParse accepts that leading
        /// space. A count that fails to parse becomes 0, so no data is read for it. Each vertex
        /// gets an index equal to its position.
        /// </summary>
        public static void ReadFile_PLY(string filePath, out List<plyVertex> plyVertexList, out List<int[]> faceList)
        {
            using (StreamReader sr = new StreamReader(filePath))
            {
                // ヘッダーを見て必要な情報抜いておこう
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();
                //element vertex
                int num_vertex;
                string vertexArrayNumStr = sr.ReadLine();
                int.TryParse(vertexArrayNumStr.Substring(vertexArrayNumStr.LastIndexOf(" ")), out num_vertex);
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();
                //element face
                int num_face;
                string faceArrayNumStr = sr.ReadLine();
                int.TryParse(faceArrayNumStr.Substring(faceArrayNumStr.LastIndexOf(" ")), out num_face);
                sr.ReadLine();
                sr.ReadLine();


                plyVertexList = new List<plyVertex>();
                for (int i = 0; i < num_vertex; i++)
                {
                    // Fields are split on single spaces. A field that fails to parse leaves 0 for
                    // that value.
                    string[] vertexStr = sr.ReadLine().Split(' ');

                    plyVertex plyVertex = new plyVertex();

                    float ftemp;
                    float.TryParse(vertexStr[0], out ftemp);
                    plyVertex.X = ftemp;
                    float.TryParse(vertexStr[1], out ftemp);
                    plyVertex.Y = ftemp;
                    float.TryParse(vertexStr[2], out ftemp);
                    plyVertex.Z = ftemp;

                    byte btemp;
                    byte.TryParse(vertexStr[3], out btemp);
                    plyVertex.R = btemp;
                    byte.TryParse(vertexStr[4], out btemp);
                    plyVertex.G = btemp;
                    byte.TryParse(vertexStr[5], out btemp);
                    plyVertex.B = btemp;

                    plyVertex.index = i;

                    plyVertexList.Add(plyVertex);
                }

                faceList = new List<int[]>();
                for (int i = 0; i < num_face; i++)
                {
                    // Field 0 holds the count and is skipped; fields 1 to 3 are taken as a
                    // triangle.
                    string[] faceStr = sr.ReadLine().Split(' ');

                    int[] faceValue = new int[3];
                    int.TryParse(faceStr[1], out faceValue[0]);
                    int.TryParse(faceStr[2], out faceValue[1]);
                    int.TryParse(faceStr[3], out faceValue[2]);

                    faceList.Add(faceValue);
                }
            }
        }

        /// <summary>
        /// Returns the live row array, not a copy. refresh may later clear or replace its rows,
        /// which is why MultyPaintBody_PointCloud_Add copies them under the lock.
        /// </summary>
        public List<CameraSpacePoint>[] Get_PointCloud_Data
        {
            get
            {
                return pointCloud_Data;
            }
        }

        /// <summary>
        /// Null whenever the last refresh ran the depth path.
        /// </summary>
        public List<Drawing.Color>[] Get_PointCloud_Color
        {
            get
            {
                return pointCloud_Color;
            }
        }

        public List<int>[] Get_PointCloud_DepthLineIndex
        {
            get
            {
                return pointCloud_DepthLineIndex;
            }
        }

        public int Get_RealMin
        {
            get
            {
                return realMin;
            }
        }

        public int Get_RealMax
        {
            get
            {
                return realMax;
            }
        }

        #region マルチ用
        /// <summary>
        /// The feed an instance serves; it selects which MainWindow and WorkSpace color settings
        /// apply.
        /// </summary>
        public enum SourceType
        {
            LIVE = 0,
            VIDEO1 = 1,
            VIDEO2 = 2
        }

        /// <summary>
        /// Parallel static lists: entry k of each describes the same stored frame, whose number is
        /// MultyPaintBody_Frame[k]. Every append or replacement has to touch all of them at the
        /// same index.
        /// </summary>
        private static List<List<CameraSpacePoint>[]> MultyPaintBody_CloudPoint = new List<List<CameraSpacePoint>[]>();
        private static List<List<Drawing.Color>[]> MultyPaintBody_CloudColor = new List<List<Drawing.Color>[]>();
        private static List<List<int>[]> MultyPaintBody_DepthLineIndex = new List<List<int>[]>();
        private static List<int> MultyPaintBody_RealDataWidth = new List<int>();
        private static List<int> MultyPaintBody_RealDataHeight = new List<int>();
        private static List<int> MultyPaintBody_TotalCount = new List<int>();
        private static List<Int64> MultyPaintBody_Frame = new List<Int64>();
        private static List<int> MultyPaintBody_DepthLineIndex_Min = new List<int>();
        private static List<int> MultyPaintBody_RealMin = new List<int>();
        private static List<int> MultyPaintBody_RealMax = new List<int>();


        /// <summary>
        /// Empties every stored frame. Any exception from the clears is swallowed.
        /// </summary>
        public static void MultyPaintBody_PointCloud_Init()
        {
            try
            {
                MultyPaintBody_Frame.Clear();
                MultyPaintBody_CloudPoint.Clear();
                MultyPaintBody_CloudColor.Clear();
                MultyPaintBody_DepthLineIndex.Clear();
                MultyPaintBody_RealDataWidth.Clear();
                MultyPaintBody_RealDataHeight.Clear();
                MultyPaintBody_TotalCount.Clear();
                MultyPaintBody_DepthLineIndex_Min.Clear();
                MultyPaintBody_RealMin.Clear();
                MultyPaintBody_RealMax.Clear();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores a deep copy of one cloud under frame number num_frame, replacing the existing
        /// entry when that frame is already present, so each number appears once. The copy is taken
        /// under the cloud's lock, so a refresh running on its thread cannot change it midway.
        /// </summary>
        public static void MultyPaintBody_PointCloud_Add(Int64 num_frame, PointCloud pointCloud)
        {
            lock (pointCloud.lockPointCloud)
            {
                try
                {
                    //for:遅くてお話にならないので同じのがあったらそれの場所に代入することとする

                    Int64 IndexMulty = -1;

                    // A new frame number is appended here, and the copies below are appended at
                    // the same position. A known number is replaced in place at the index found.
                    if (!MultyPaintBody_Frame.Contains(num_frame))
                    {
                        MultyPaintBody_Frame.Add(num_frame);
                    }
                    else
                    {
                        IndexMulty = MultyPaintBody_Frame.FindIndex(x => x == num_frame);
                    }


                    List<CameraSpacePoint>[] Data = new List<CameraSpacePoint>[pointCloud.Get_PointCloud_Data.Length];

                    int i = 0;
                    // Null rows become empty lists, so stored frames never contain a null point
                    // row.
                    foreach (var item in pointCloud.Get_PointCloud_Data)
                    {
                        Data[i] = new List<CameraSpacePoint>();
                        foreach (var item2 in pointCloud.Get_PointCloud_Data[i] ?? new List<CameraSpacePoint>())
                        {
                            Data[i].Add(item2);
                        }
                        i++;
                    }

                    if (IndexMulty == -1)
                    {
                        MultyPaintBody_CloudPoint.Add(Data);
                    }
                    else
                    {
                        MultyPaintBody_CloudPoint[(int)IndexMulty] = Data;
                    }

                    // When the cloud has no colors, a new frame stores null. A replaced frame
                    // keeps its previous color entry.
                    if (pointCloud.Get_PointCloud_Color != null)
                    {
                        List<Drawing.Color>[] Color = new List<Drawing.Color>[pointCloud.Get_PointCloud_Color.Length];
                        // Copies each row list, so later refreshes do not change the snapshot.
                        for (int c = 0; c < Color.Length; c++)
                        {
                            Color[c] = pointCloud.Get_PointCloud_Color[c] == null ? null : new List<Drawing.Color>(pointCloud.Get_PointCloud_Color[c]);
                        }
                        if (IndexMulty == -1)
                        {
                            MultyPaintBody_CloudColor.Add(Color);
                        }
                        else
                        {
                            MultyPaintBody_CloudColor[(int)IndexMulty] = Color;
                        }
                    }
                    else
                    {
                        if (IndexMulty == -1)
                        {
                            MultyPaintBody_CloudColor.Add(null);
                        }
                    }

                    List<int>[] LineIndex = new List<int>[pointCloud.Get_PointCloud_DepthLineIndex.Length];
                    i = 0;
                    foreach (var item in pointCloud.Get_PointCloud_DepthLineIndex)
                    {
                        LineIndex[i] = new List<int>();
                        foreach (var item2 in pointCloud.Get_PointCloud_DepthLineIndex[i] ?? new List<int>())
                        {
                            LineIndex[i].Add(item2);
                        }
                        i++;
                    }
                    // The scalars are stored alongside the rows, so drawing needs nothing from the
                    // live instance.
                    if (IndexMulty == -1)
                    {
                        MultyPaintBody_DepthLineIndex.Add(LineIndex);
                        MultyPaintBody_RealDataWidth.Add(pointCloud.GetRealDataWidth);
                        MultyPaintBody_RealDataHeight.Add(pointCloud.GetRealDataHeight);
                        MultyPaintBody_TotalCount.Add(pointCloud.GetTotalCount);
                        MultyPaintBody_DepthLineIndex_Min.Add(pointCloud.GetDepthLineIndex_Min);
                        MultyPaintBody_RealMin.Add(pointCloud.Get_RealMin);
                        MultyPaintBody_RealMax.Add(pointCloud.Get_RealMax);
                    }
                    else
                    {
                        MultyPaintBody_DepthLineIndex[(int)IndexMulty] = LineIndex;
                        MultyPaintBody_RealDataWidth[(int)IndexMulty] = pointCloud.GetRealDataWidth;
                        MultyPaintBody_RealDataHeight[(int)IndexMulty] = pointCloud.GetRealDataHeight;
                        MultyPaintBody_TotalCount[(int)IndexMulty] = pointCloud.GetTotalCount;
                        MultyPaintBody_DepthLineIndex_Min[(int)IndexMulty] = pointCloud.GetDepthLineIndex_Min;
                        MultyPaintBody_RealMin[(int)IndexMulty] = pointCloud.Get_RealMin;
                        MultyPaintBody_RealMax[(int)IndexMulty] = pointCloud.Get_RealMax;
                    }
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// Which coordinate MultyPaintBody_PointCloud_Draw sets to zero after floor correction;
        /// NO_USE keeps all three.
        /// </summary>
        public enum Type_DrawMultyPaintBody_PlaneView
        {
            X_PLANE = 0,
            Y_PLANE = 1,
            Z_PLANE = 2,
            NO_USE = 3
        }

        /// <summary>
        /// Draws every stored frame in list order, each with the same steps as Paint but from the
        /// saved copies. It always uses the full-hue depth ramp for frames without colors, and it
        /// can flatten points onto a plane through the origin. No lock is taken; the static lists
        /// are read as they stand.
        /// </summary>
        public static void MultyPaintBody_PointCloud_Draw(Vector4 floorClipPlane, HSVColor hsvColor, Matrix4 m, Type_DrawMultyPaintBody_PlaneView type_PlaneView
           , Helper shaderHelper = null, bool shader2 = false)
        {

            for (int k = 0; k < MultyPaintBody_CloudPoint.Count; k++)
            {

                float[] _3dPositionArrayBuffer = null;
                float[] colorArrayBuffer = null;

                // Per-frame copies of what Paint reads from instance fields.
                var pointCloud_Data = MultyPaintBody_CloudPoint[k];
                var pointCloud_Color = MultyPaintBody_CloudColor[k];
                var pointCloud_DepthLineIndex = MultyPaintBody_DepthLineIndex[k];
                var realDataHeight = MultyPaintBody_RealDataHeight[k];
                var realDataWidth = MultyPaintBody_RealDataWidth[k];
                var totalCount = MultyPaintBody_TotalCount[k];
                var DepthLineIndex_Min = MultyPaintBody_DepthLineIndex_Min[k];
                var realMin = MultyPaintBody_RealMin[k];
                var realMax = MultyPaintBody_RealMax[k];

                // Runs once per frame inside the loop; the lookup table is built only on the first
                // pass.
                if (shaderHelper != null)
                {
                    if (byteToFloat == null)
                    {
                        byteToFloat = new float[256];
                        var streamsamples = 1.0f / 255.0f;
                        for (int i = 0; i < 256; i++)
                            byteToFloat[i] = i * streamsamples;
                    }
                }
                else
                {
                    if (!SystemInformation.TerminalServerSession)
                    {
                        GL.UseProgram(0);
                    }
                }


                try
                {
                    // Always true here, unlike Paint's per-feed test.
                    bool calc_AllColor = true;


                    // 点群の表示に変わった
                    if (shaderHelper == null)
                    {
                        GL.PointSize(1);
                        GL.Begin(PrimitiveType.Points);
                    }
                    else
                    {
                        if (MainWindow.pointCloudGpuPolygonModo)
                        {
                            _3dPositionArrayBuffer = new float[realDataWidth * realDataHeight * 3];
                            colorArrayBuffer = new float[realDataWidth * realDataHeight * 4];  //色  float[0]:Red  [1]:Green  [2]:Blue  [3]:Alpha
                        }
                        else
                        {
                            _3dPositionArrayBuffer = new float[totalCount * 3];
                            colorArrayBuffer = new float[totalCount * 4];  //色  float[0]:Red  [1]:Green  [2]:Blue  [3]:Alpha
                        }
                        int yadd = 0;
                        int xadd = 0;
                        if (MainWindow.pointCloudGpuPolygonModo)
                        {

                            // The index buffer is cached by size, so a run of frames with
                            // differing grid sizes rebuilds it for each frame.
                            if ((shader2 == true && (realDataHeight != shaderHelper.IndexBufferHeight2 || realDataWidth != shaderHelper.IndexBufferWidth2))
                                || (shader2 == false && (realDataHeight != shaderHelper.IndexBufferHeight || realDataWidth != shaderHelper.IndexBufferWidth)))
                            {
                                uint[] indexArray = new uint[realDataWidth * realDataHeight * 6];
                                //面  float[0],[1],[2]:1つ目の三角ポリゴンの頂点のIndex、[3],[4],[5]:2つ目の三角ポリゴン
                                try
                                {
                                    for (yadd = 0; yadd < realDataHeight - 2; yadd++)
                                    {

                                        for (xadd = 0; xadd < realDataWidth - 1; xadd++)
                                        {
                                            int linbase = xadd + yadd * realDataWidth;
                                            indexArray[linbase * 6 + 0] = (uint)(linbase);
                                            indexArray[linbase * 6 + 1] = (uint)(linbase + 1);
                                            indexArray[linbase * 6 + 2] = (uint)(linbase + realDataWidth);
                                            indexArray[linbase * 6 + 3] = (uint)(linbase + 1);
                                            indexArray[linbase * 6 + 4] = (uint)(linbase + realDataWidth + 1);
                                            indexArray[linbase * 6 + 5] = (uint)(linbase + realDataWidth);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                                }

                                if (shader2 == true)
                                {
                                    shaderHelper.UpdateIndexBuffer2(indexArray, MainWindow.pointCloudGpuPolygonModo);
                                    shaderHelper.IndexBufferHeight2 = realDataHeight;
                                    shaderHelper.IndexBufferWidth2 = realDataWidth;

                                }
                                else
                                {
                                    shaderHelper.UpdateIndexBuffer(indexArray, MainWindow.pointCloudGpuPolygonModo);
                                    shaderHelper.IndexBufferHeight = realDataHeight;
                                    shaderHelper.IndexBufferWidth = realDataWidth;

                                }
                            }
                        }
                    }
                    int arrayCount = 0;



                    for (int i = 0; i < realDataHeight; i++)
                    {
                        if (pointCloud_Data[i] != null)
                        {
                            int horik = 0;
                            int lineikZ = 0;
                            foreach (var p in pointCloud_Data[i])
                            {
                                if (shaderHelper != null)
                                {
                                    if (MainWindow.pointCloudGpuPolygonModo)
                                    {
                                        // Same blank padding up to the grid column as in Paint.
                                        for (; lineikZ < (pointCloud_DepthLineIndex[i][horik] - DepthLineIndex_Min); lineikZ++)
                                        {

                                            colorArrayBuffer[arrayCount * 4 + 0] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 1] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 2] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 3] = 0;

                                            _3dPositionArrayBuffer[arrayCount * 3 + 0] = 0;
                                            _3dPositionArrayBuffer[arrayCount * 3 + 1] = 0;
                                            _3dPositionArrayBuffer[arrayCount * 3 + 2] = 0;
                                            arrayCount++;
                                        }
                                    }
                                }
                                //色  float[0]:Red  [1]:Green  [2]:Blue  [3]:Alpha
                                if (pointCloud_Color != null && pointCloud_Color.Length != 0)
                                {
                                    // ぐりんのバージョン

                                    if (shaderHelper == null)
                                    {
                                        GL.Color3(pointCloud_Color[i][horik]);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            colorArrayBuffer[arrayCount * 4 + 0] = byteToFloat[pointCloud_Color[i][horik].R];
                                            colorArrayBuffer[arrayCount * 4 + 1] = byteToFloat[pointCloud_Color[i][horik].G];
                                            colorArrayBuffer[arrayCount * 4 + 2] = byteToFloat[pointCloud_Color[i][horik].B];
                                            colorArrayBuffer[arrayCount * 4 + 3] = byteToFloat[pointCloud_Color[i][horik].A];
                                        }
                                        catch
                                        {
                                            arrayCount++;
                                        }
                                    }

                                }
                                else
                                {
                                    // 通常バージョン
                                    if (shaderHelper == null)
                                    {
                                        GL.Color3(GetColor_HSVtoRGB_FromDepth((int)(p.Z * 1000), realMin, realMax, hsvColor, calc_AllColor));
                                    }
                                    else
                                    {
                                        try
                                        {
                                            var col = GetColor_HSVtoRGB_FromDepth((int)(p.Z * 1000), realMin, realMax, hsvColor, calc_AllColor);

                                            colorArrayBuffer[arrayCount * 4 + 0] = byteToFloat[col.R];
                                            colorArrayBuffer[arrayCount * 4 + 1] = byteToFloat[col.G];
                                            colorArrayBuffer[arrayCount * 4 + 2] = byteToFloat[col.B];
                                            colorArrayBuffer[arrayCount * 4 + 3] = byteToFloat[col.A];
                                        }
                                        catch
                                        {
                                            arrayCount++;
                                        }
                                    }
                                }

                                //３次元アバターの補正
                                var _3DPoint = new Vector3((float)p.X, (float)p.Y, (float)p.Z);
                                if (MainWindow.Special_CameraAngle_Correct)
                                {
                                    _3DPoint = _3D_geometric.AngleCorrect_Floor(_3DPoint, MainWindow.Special_FloorPlane);
                                }
                                else if (MainWindow.CameraAngle_Correct)
                                {
                                    _3DPoint = _3D_geometric.AngleCorrect_Floor(_3DPoint, floorClipPlane);
                                }

                                // Flattening happens after floor correction and before the ×10
                                // scale. X_PLANE, for example, sets X to 0 and gives a side view
                                // in the Y-Z plane.
                                if (type_PlaneView == Type_DrawMultyPaintBody_PlaneView.X_PLANE)
                                {
                                    _3DPoint.X = 0;
                                }
                                else if (type_PlaneView == Type_DrawMultyPaintBody_PlaneView.Y_PLANE)
                                {
                                    _3DPoint.Y = 0;
                                }
                                else if (type_PlaneView == Type_DrawMultyPaintBody_PlaneView.Z_PLANE)
                                {
                                    _3DPoint.Z = 0;
                                }

                                if (shaderHelper == null)
                                {
                                    GL.Vertex3(_3DPoint.X * 10, _3DPoint.Y * 10, _3DPoint.Z * 10);
                                }
                                else
                                {
                                    try
                                    {
                                        _3dPositionArrayBuffer[arrayCount * 3 + 0] = _3DPoint.X * 10;
                                        _3dPositionArrayBuffer[arrayCount * 3 + 1] = _3DPoint.Y * 10;
                                        _3dPositionArrayBuffer[arrayCount * 3 + 2] = _3DPoint.Z * 10;
                                    }
                                    catch
                                    {
                                        arrayCount++;
                                    }
                                }
                                horik++;
                                arrayCount++;
                                lineikZ++;
                            }
                            if (shaderHelper != null)
                            {
                                // 使ってない滑空領域を0で埋めてあげる処理
                                if (MainWindow.pointCloudGpuPolygonModo)
                                {
                                    if (lineikZ != 0)
                                    {
                                        // Pads filled rows to the full width as in Paint; buffers
                                        // sized by totalCount are never padded.
                                        for (; lineikZ < (realDataWidth); lineikZ++)
                                        {

                                            colorArrayBuffer[arrayCount * 4 + 0] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 1] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 2] = 0;
                                            colorArrayBuffer[arrayCount * 4 + 3] = 0;

                                            _3dPositionArrayBuffer[arrayCount * 3 + 0] = 0;
                                            _3dPositionArrayBuffer[arrayCount * 3 + 1] = 0;
                                            _3dPositionArrayBuffer[arrayCount * 3 + 2] = 0;
                                            arrayCount++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Render state and buffer choice are the same as in Paint, and each stored
                    // frame is uploaded and rendered separately.
                    if (shaderHelper == null)
                    {
                        GL.End();
                    }
                    else
                    {
                        GL.PushMatrix();
                        GL.Enable(EnableCap.DepthTest);
                        GL.Enable(EnableCap.Blend);
                        GL.Enable(EnableCap.IndexArray);
                        GL.DepthFunc(DepthFunction.Less);
                        GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
                        if (shader2 == true)
                        {
                            shaderHelper.UpdateVertexBuffer2(_3dPositionArrayBuffer, MainWindow.pointCloudGpuPolygonModo);
                            shaderHelper.UpdateColorBuffer2(colorArrayBuffer, MainWindow.pointCloudGpuPolygonModo);
                            shaderHelper.Render2(MainWindow.pointCloudGpuPolygonModo);
                        }
                        else
                        {
                            shaderHelper.UpdateVertexBuffer(_3dPositionArrayBuffer, MainWindow.pointCloudGpuPolygonModo);
                            shaderHelper.UpdateColorBuffer(colorArrayBuffer, MainWindow.pointCloudGpuPolygonModo);
                            shaderHelper.Render(MainWindow.pointCloudGpuPolygonModo);

                        }
                        GL.PopMatrix();
                    }
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }


        /// <summary>
        /// Built lazily by Paint or MultyPaintBody_PointCloud_Draw on first shader use and shared
        /// by all instances.
        /// </summary>
        private static float[] byteToFloat = null;

        #endregion
    }
}
