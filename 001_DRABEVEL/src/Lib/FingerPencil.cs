/*
 * Finds a fingertip from Kinect depth data, records it, and saves, loads and replays recordings.
 * For each frame, Calculate_FingerPencil looks for the nearest depth pixel in a window around the
 * hand. It maps that pixel to camera space, corrected 3D space and color space, and keeps the
 * results in static fields. While the drive's RecordState is on, it also appends each frame to
 * parallel lists, which Save writes out as CSV. Load reads such a CSV into a per-player dictionary
 * keyed by frame, and LoadFrame picks the frame that Paint, Paint2D and the play getters read. All
 * state is static, so the class serves one live source and two playback slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using Microsoft;
using Microsoft.Kinect;
using System.Media;

namespace DRABEVEL.Lib
{
    class FingerPencil {
        /// <summary>
        /// Tag stored with each recorded frame; it is read when a frame is recorded and is not
        /// changed by the class.
        /// </summary>
        public static TypeSide Side = TypeSide.Left;

		static int depthWidth = 512;
		static int depthHeigt = 424;
		static int colorWidth = 1920;
		static int colorHeigt = 1080;
        static int displayWidth = 1500;
        /// <summary>
        /// Horizontal pixels cut from the left of the color image; ImageToDraw and the 2D drawing
        /// use X shifted by this amount.
        /// </summary>
        static int colorCrop = 250;

        /// <summary>
        /// Mask image for the hit test: a pixel with alpha 0 means the finger is outside it.
        /// </summary>
        public static System.Drawing.Bitmap ImageToDraw = null;

        static OpenTK.Vector3 fingerPos_My3DSpace;
        static OpenTK.Vector2 fingerPos_MyColorSpace;
        /// <summary>
        /// Result of the hit test for the latest frame; when ImageToDraw is null it keeps the
        /// previous frame's value.
        /// </summary>
        static bool isIn;
        /// <summary>
        /// Null when no fingertip was found in the latest call, which also makes Paint skip live
        /// drawing.
        /// </summary>
        static OpenTK.Vector3? fingerPos_CamaraSpace = null;

        /// <summary>
        /// 記録中の指先データリスト
        /// </summary>
        static List<OpenTK.Vector3> list_recorded_fingerPos_CamaraSpace = null;
        /// <summary>
        /// Recorded lists are parallel: each index is one frame in which a fingertip was found, and
        /// Save reads them by a shared index.
        /// </summary>
        static List<OpenTK.Vector3> list_recorded_fingerPos_My3DSpace = null;
        static List<OpenTK.Vector2> list_recorded_fingerPos_MyColorSpace = new List<OpenTK.Vector2>();
        static List<long> list_recorded_frame = null;
        static List<TimeSpan> list_recorded_time = null;
        static List<bool> list_inIn = null;
        static List<TypeSide> list_side = null;

        /// <summary>
        /// Trail for live 2D drawing, filled by MemorySave_Paint2DValue and cleared by Reset; the
        /// two painted lists stay index-aligned.
        /// </summary>
        static List<OpenTK.Vector2> list_painted_fingerPos_MyColorSpace = new List<OpenTK.Vector2>();
        static List<bool> list_painted_isIn = new List<bool>();

        /// <summary>
        /// False until the first recorded frame of a recording session; it is reset whenever
        /// RecordState is off, so the next session starts with empty lists.
        /// </summary>
        static bool inizialized = false;

        /// <summary>
        /// 距離データ取得
        /// </summary>
        public static OpenTK.Vector2 GetColorSpace {
            get {
                return fingerPos_MyColorSpace;
            }
        }

        public static OpenTK.Vector3? GetCameraSpace {
            get {
                return fingerPos_CamaraSpace;
            }
        }

        static OpenTK.Vector3? fingerPos_CamaraSpace_play1 = null;
        public static OpenTK.Vector3? GetCameraSpace_Play1 {
            get {
                return fingerPos_CamaraSpace_play1;
            }
        }
        static OpenTK.Vector3? fingerPos_CamaraSpace_play2 = null;
        public static OpenTK.Vector3? GetCameraSpace_Play2 {
            get {
                return fingerPos_CamaraSpace_play2;
            }
        }

        static TypeSide side_play1;
        public static TypeSide GetSide_Play1 {
            get {
                return side_play1;
            }
        }

        static TypeSide side_play2;
        public static TypeSide GetSide_Play2 {
            get {
                return side_play2;
            }
        }
        #region データ操作（計算と記録）

        /// <summary>
        /// Clears only the live 2D trail; recorded lists and loaded playback data are kept.
        /// </summary>
        public static void Reset() {
            list_painted_fingerPos_MyColorSpace = new List<OpenTK.Vector2>();
            list_painted_isIn = new List<bool>();
        }

        /// <summary>
		/// 各座標を求める
		/// </summary>
        /// <param name="numFile"></param>
        /// <param name="HandPosition_CameraSpace"></param>
		/// <param name="depthFrameData"></param>
        /// <param name="floorClipPlane"></param>
        public static void Calculate_FingerPencil(byte numFile, OpenTK.Vector3 HandPosition_CameraSpace, ushort[] depthFrameData,Vector4 floorClipPlane, long numFrame, TimeSpan time) {
			// Any exception ends the frame silently, so a partly computed frame can leave older
			// values in fingerPos_My3DSpace and fingerPos_MyColorSpace.
			try {
                // Cleared first so that every early return leaves the frame marked as having no
                // fingertip.
                fingerPos_CamaraSpace = null;

				CameraSpacePoint handCameraSpace = new CameraSpacePoint();
				handCameraSpace.X = HandPosition_CameraSpace.X;
				handCameraSpace.Y = HandPosition_CameraSpace.Y;
				handCameraSpace.Z = HandPosition_CameraSpace.Z;

				DepthSpacePoint handDepthSpace = MainWindow.MyKinectDrive.coordinateMapper.MapCameraPointToDepthSpace(handCameraSpace);

				CameraSpacePoint offSet = new CameraSpacePoint();
				offSet.X = handCameraSpace.X;
				// A point 0.15 above the hand in camera space (meters on Kinect); its distance in
				// depth pixels sets the search size, so the window shrinks as the hand moves away.
				offSet.Y = handCameraSpace.Y + (float)( 0.15 );
				offSet.Z = handCameraSpace.Z;

				DepthSpacePoint offSetDepthSpace = MainWindow.MyKinectDrive.coordinateMapper.MapCameraPointToDepthSpace(offSet);
				
                // ※ 画像の左上を原点としている
				if(handDepthSpace.X < 0f || handDepthSpace.Y < 0f) {
					// A hand that maps off the depth image gives no search window.
					return;
				}
				if(offSetDepthSpace.Y < 0f) {
					// Image Y grows downward, so a point above the hand has a smaller Y; this
					// clamps it to the top row.
					offSetDepthSpace.Y = 0f;
				}

                // 間の距離は指定枠の半分
				float radius = handDepthSpace.Y - offSetDepthSpace.Y;

				// With that example the window is x 216..295 and y 160..239: it reaches 0.15 above
				// the hand but only radius below it, and is clamped to the image.
				int sx = (int)(handDepthSpace.X - radius) < 0 ? 0 : (int)(handDepthSpace.X - radius);
				int sy = (int)offSetDepthSpace.Y;
				int ex = (int)(handDepthSpace.X + radius) > depthWidth ? depthWidth : (int)(handDepthSpace.X + radius);
				int ey = (int)(handDepthSpace.Y + radius) > depthHeigt ? depthHeigt : (int)(handDepthSpace.Y + radius);


				int minX = 0;
				int minY = 0;
				// Sentinel above any expected depth value; depth samples are millimeters, and 0
				// means no reading.
				ushort minDepth = 10000;

				for(int y = sy; y < ey; y++) {
					for(int x = sx; x < ex; x++) {
						// Keeps the nearest nonzero pixel; ties keep the first one in row-major
						// order.
						ushort dpv = depthFrameData[depthWidth * y + x];
						if(dpv > 0) {
							if(dpv < minDepth) {
								minDepth = dpv;
								minX = x;
								minY = y;
							}
						}
					}
				}

				// Still 10000 means no valid pixel was found in the window.
				if(minDepth == 10000 || minDepth <= 0) {
					return;
				}
				DepthSpacePoint fingerDepthSpace = new DepthSpacePoint();
				fingerDepthSpace.X = minX;
				fingerDepthSpace.Y = minY;

				// The pixel's depth is passed so that the mapping gives a real 3D point instead of
				// a ray.
				CameraSpacePoint fingerCameraSpace = MainWindow.MyKinectDrive.coordinateMapper.MapDepthPointToCameraSpace(fingerDepthSpace, minDepth);

				fingerPos_CamaraSpace = new OpenTK.Vector3(fingerCameraSpace.X, fingerCameraSpace.Y, fingerCameraSpace.Z);

                //カメラ距離の立ち上がりの角度補正
                OpenTK.Vector3 fingerCameraSpace_Correct = new OpenTK.Vector3(fingerPos_CamaraSpace.Value.X, fingerPos_CamaraSpace.Value.Y, fingerPos_CamaraSpace.Value.Z);

                // The special floor plane takes priority over the sensor's floor clip plane; with
                // neither flag set, the point is used uncorrected.
                if(MainWindow.Special_CameraAngle_Correct) {
                    fingerCameraSpace_Correct = _3D_geometric.AngleCorrect_Floor(fingerCameraSpace_Correct, MainWindow.Special_FloorPlane);
                } else if(MainWindow.CameraAngle_Correct) {
                    fingerCameraSpace_Correct = _3D_geometric.AngleCorrect_Floor(fingerCameraSpace_Correct, floorClipPlane);
                }


                // Scales the corrected point by 10 for the 3D view, so 0.25 becomes 2.5.
                fingerPos_My3DSpace = new OpenTK.Vector3(fingerCameraSpace_Correct.X * 10, fingerCameraSpace_Correct.Y * 10, fingerCameraSpace_Correct.Z * 10);

				ColorSpacePoint fingerPos_NowColorSpace = MainWindow.MyKinectDrive.coordinateMapper.MapDepthPointToColorSpace(fingerDepthSpace, minDepth);

                fingerPos_MyColorSpace = new OpenTK.Vector2(fingerPos_NowColorSpace.X , fingerPos_NowColorSpace.Y);

                //交差しているかどうかを計算して保持しておく
                try {
                    if(ImageToDraw != null) {
                        // The hit test samples the mask at the color X minus colorCrop; a point
                        // outside the bitmap throws and counts as outside.
                        if(ImageToDraw.GetPixel((int)(fingerPos_MyColorSpace.X - colorCrop), (int)(fingerPos_MyColorSpace.Y)).A == 0) {
                            isIn = false;
                        } else {
                            isIn = true;
                        }
                    }
                } catch {
                    isIn = false;
                }


                #region 記録する
                if(MainWindow.MyKinectDrive.RecordState) {
                    //記録終了して開始したらリストを初期化
                    if(inizialized == false) {
                        list_recorded_fingerPos_CamaraSpace = null;
                        list_recorded_fingerPos_My3DSpace = null;
                        list_recorded_fingerPos_MyColorSpace = null;
                        list_recorded_frame = null;
                        list_recorded_time = null;
                        list_inIn = null;
                        list_side = null;
                        inizialized = true;
                    }


                    //データを記録する
                    if(list_recorded_fingerPos_CamaraSpace == null) {
                        list_recorded_fingerPos_CamaraSpace = new List<OpenTK.Vector3>();
                    }
                    // Only frames in which a fingertip was found get here, so recorded frame
                    // numbers can have gaps.
                    list_recorded_fingerPos_CamaraSpace.Add(fingerPos_CamaraSpace.Value);

                    if(list_recorded_fingerPos_My3DSpace == null) {
                        list_recorded_fingerPos_My3DSpace = new List<OpenTK.Vector3>();
                    }
                    list_recorded_fingerPos_My3DSpace.Add(fingerPos_My3DSpace);

                    if(list_recorded_fingerPos_MyColorSpace == null) {
                        list_recorded_fingerPos_MyColorSpace = new List<OpenTK.Vector2>();
                    }
                    list_recorded_fingerPos_MyColorSpace.Add(fingerPos_MyColorSpace);

                    if(list_recorded_frame == null) {
                        list_recorded_frame = new List<long>();
                    }
                    //フレーム数はKinectから取れないのでこっちで。
                    list_recorded_frame.Add(numFrame - 1);


                    if(list_recorded_time == null) {
                        list_recorded_time = new List<TimeSpan>();
                    }
                    list_recorded_time.Add(time);


                    if(list_inIn == null) {
                        list_inIn = new List<bool>();
                    }
                    list_inIn.Add(isIn);


                    if(list_side == null) {
                        list_side = new List<TypeSide>();
                    }
                    list_side.Add(Side);

                } else {
                    // Recording is off, so the next frame with RecordState on starts a new list
                    // set.
                    inizialized = false;
                }
                #endregion

            } catch {

            }
		}

        #endregion

        /// <summary>
		/// ペンを描く（3D空間ペイント）
		/// </summary>
		/// <returns></returns>
		public static void Paint(byte numPlayer) {
            // Errors are swallowed, such as a playback frame missing from the dictionary, so
            // nothing is drawn for that frame.
            try {

                switch(numPlayer) {
                    // Player 0 is the live fingertip; players 1 and 2 draw the frame chosen by
                    // LoadFrame from the loaded recording.
                    case 0:
                        if(fingerPos_CamaraSpace != null) {
                            _3D_geometric.Sphere(System.Drawing.Color.DeepSkyBlue, (float)fingerPos_My3DSpace.X, (float)fingerPos_My3DSpace.Y, (float)fingerPos_My3DSpace.Z, MainWindow._2DPoint_3DPointSizeRadius, 10, 255);
                        }
                        break;
                    case 1:
                        OpenTK.Vector3 fingerPos_My3DSpace1 = dic_FramePLayItem_Play1[play1_LoadFrame].fingerPos_My3DSpace;
                        _3D_geometric.Sphere(System.Drawing.Color.DeepSkyBlue, (float)fingerPos_My3DSpace1.X, (float)fingerPos_My3DSpace1.Y, (float)fingerPos_My3DSpace1.Z, MainWindow._2DPoint_3DPointSizeRadius, 10, 255);
                        break;
                    case 2:
                        OpenTK.Vector3 fingerPos_My3DSpace2 = dic_FramePLayItem_Play2[play2_LoadFrame].fingerPos_My3DSpace;
                        _3D_geometric.Sphere(System.Drawing.Color.DeepSkyBlue, (float)fingerPos_My3DSpace2.X, (float)fingerPos_My3DSpace2.Y, (float)fingerPos_My3DSpace2.Z, MainWindow._2DPoint_3DPointSizeRadius, 10, 255);
                        break;
                }
                
            } catch {
            }
		}


        /// <summary>
        /// Appends the latest fingertip and hit result to the live trail; calling it once per frame
        /// builds the line that Paint2D draws for player 0.
        /// </summary>
        public static void MemorySave_Paint2DValue() {
            list_painted_fingerPos_MyColorSpace.Add(fingerPos_MyColorSpace);
            list_painted_isIn.Add(isIn);
        }

        /// <summary>
        /// When kagami is false, X is mirrored across displayWidth: for X 800 with crop, kagami
        /// true gives 550 and false gives 1500 - 550 = 950.
        /// </summary>
        public static void Paint2D(byte numPlayer, System.Windows.Media.DrawingContext dc, bool crop, bool kagami) {
            //カラーをクロップするので、クロップする量をx分少なく描画
            int cropValue = crop ? 250 : 0;
            try {
                switch(numPlayer) {
                    case 0:
                        
                        // Draws one segment per pair of neighboring points; fewer than two points
                        // draw nothing.
                        for(int i = 1; i < list_painted_fingerPos_MyColorSpace.Count; i++) {
                            float ax = kagami ? list_painted_fingerPos_MyColorSpace[i - 1].X - cropValue : displayWidth - (list_painted_fingerPos_MyColorSpace[i - 1].X - cropValue);
                            float bx = kagami ? list_painted_fingerPos_MyColorSpace[i].X - cropValue : displayWidth - (list_painted_fingerPos_MyColorSpace[i].X - cropValue);
                            Pen pen = new Pen(System.Windows.Media.Brushes.Red, 5);
                            // Each segment's color comes from its end point: blue when inside the
                            // mask, red otherwise.
                            if(list_painted_isIn[i]) {
                                pen = new Pen(System.Windows.Media.Brushes.DeepSkyBlue, 5);
                            }

                            pen.DashStyle = DashStyles.Solid;

                            dc.DrawLine(pen, new System.Windows.Point(ax, list_painted_fingerPos_MyColorSpace[i - 1].Y), new System.Windows.Point(bx, list_painted_fingerPos_MyColorSpace[i].Y));
                        }
                        break;
                    case 1:
                        // A frame of 0 or less, including the initial -1, means nothing is drawn.
                        if(play1_LoadFrame <= 0) { return; }
                        // Starts at the first key in insertion order, which is the first CSV row
                        // for loaded data, and draws up to the current frame.
                        for(int i = (int)dic_FramePLayItem_Play1.ElementAt(0).Key; i < play1_LoadFrame; i++) {
                            // A segment needs both frames, so a gap in recorded frame numbers
                            // breaks the line there.
                            if(dic_FramePLayItem_Play1.ContainsKey(i) && dic_FramePLayItem_Play1.ContainsKey(i + 1)) {
                                OpenTK.Vector2 fingerPos_MyColorSpace_Old = dic_FramePLayItem_Play1[i].fingerPos_MyColorSpace;
                                OpenTK.Vector2 fingerPos_MyColorSpace_New = dic_FramePLayItem_Play1[i + 1].fingerPos_MyColorSpace;

                                float ax = kagami ? fingerPos_MyColorSpace_Old.X - cropValue : displayWidth - (fingerPos_MyColorSpace_Old.X - cropValue);
                                float bx = kagami ? fingerPos_MyColorSpace_New.X - cropValue : displayWidth - (fingerPos_MyColorSpace_New.X - cropValue);

                                Pen pen = new Pen(System.Windows.Media.Brushes.Red, 5);
                                if(dic_FramePLayItem_Play1[i + 1].isIn) {
                                    pen = new Pen(System.Windows.Media.Brushes.DeepSkyBlue, 5);
                                }

                                pen.DashStyle = DashStyles.Solid;


                                dc.DrawLine(pen, new System.Windows.Point(ax, fingerPos_MyColorSpace_Old.Y), new System.Windows.Point(bx, fingerPos_MyColorSpace_New.Y));
                            }
                        }
                        break;
                    case 2:
                        // Same drawing as player 1, using the second playback slot.
                        if(play2_LoadFrame <= 0) { return; }
                        for(int i = (int)dic_FramePLayItem_Play2.ElementAt(0).Key; i < play2_LoadFrame; i++) {
                            if(dic_FramePLayItem_Play2.ContainsKey(i) && dic_FramePLayItem_Play2.ContainsKey(i + 1)) {
                                OpenTK.Vector2 fingerPos_MyColorSpace_Old = dic_FramePLayItem_Play2[i].fingerPos_MyColorSpace;
                                OpenTK.Vector2 fingerPos_MyColorSpace_New = dic_FramePLayItem_Play2[i + 1].fingerPos_MyColorSpace;

                                float ax = kagami ? fingerPos_MyColorSpace_Old.X - cropValue : displayWidth - (fingerPos_MyColorSpace_Old.X - cropValue);
                                float bx = kagami ? fingerPos_MyColorSpace_New.X - cropValue : displayWidth - (fingerPos_MyColorSpace_New.X - cropValue);

                                Pen pen = new Pen(System.Windows.Media.Brushes.Red, 5);
                                if(dic_FramePLayItem_Play2[i + 1].isIn) {
                                    pen = new Pen(System.Windows.Media.Brushes.DeepSkyBlue, 5);
                                }

                                pen.DashStyle = DashStyles.Solid;


                                dc.DrawLine(pen, new System.Windows.Point(ax, fingerPos_MyColorSpace_Old.Y), new System.Windows.Point(bx, fingerPos_MyColorSpace_New.Y));
                            }
                        }
                        break;
                }

            } catch(Exception ex) {
                // Errors are only logged, for example when no recording is loaded for the chosen
                // player.
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        #region 保存＆ロード

        /// <summary>
        /// 取得データをCSV書き出し
        /// </summary>
        /// <param name="path"></param>
        public static void Save(string path) {
            // Writes one header row and then one row per recorded frame; with nothing recorded yet
            // the lists are null, and the exception is logged after the header.
            CsvFileWriter writer = null;
            try {
                writer = new CsvFileWriter(path);

                CsvRow line = new CsvRow();
                line.Add("FRAME");
                line.Add("TIME");
                line.Add("2D AKIRA X");
                line.Add("2D AKIRA Y");
                line.Add("3D AKIRA X");
                line.Add("3D AKIRA Y");
                line.Add("3D AKIRA Z");
                line.Add("3D KINECT X");
                line.Add("3D KINECT Y");
                line.Add("3D KINECT Z");
                line.Add("Is IN");
                line.Add("SIDE");
                writer.WriteRow(line);


                for(int i = 0; i < list_recorded_fingerPos_CamaraSpace.Count; i++) {
                    line = new CsvRow();

                    line.Add(list_recorded_frame[i].ToString());

                    // This fixed hh:mm:ss.fff layout is what Load parses by character position.
                    line.Add(list_recorded_time[i].ToString(@"hh\:mm\:ss\.fff"));

                    // Numbers and booleans use the current culture's ToString, and Load parses
                    // them with the same culture.
                    line.Add((list_recorded_fingerPos_MyColorSpace[i].X).ToString());
                    line.Add((list_recorded_fingerPos_MyColorSpace[i].Y).ToString());
                    
                    line.Add((list_recorded_fingerPos_My3DSpace[i].X).ToString());
                    line.Add((list_recorded_fingerPos_My3DSpace[i].Y).ToString());
                    line.Add((list_recorded_fingerPos_My3DSpace[i].Z).ToString());

                    line.Add((list_recorded_fingerPos_CamaraSpace[i].X).ToString());
                    line.Add((list_recorded_fingerPos_CamaraSpace[i].Y).ToString());
                    line.Add((list_recorded_fingerPos_CamaraSpace[i].Z).ToString());

                    line.Add(list_inIn[i].ToString());
                    line.Add(list_side[i].ToString());

                    writer.WriteRow(line);
                }

                

                // On success the writer is closed here; the catch block does the same on failure.
                if(writer != null) {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            } catch(Exception ex) {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                if(writer != null) {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// One loaded row of a recording; isIn defaults to true and side to Left when the file does
        /// not give them.
        /// </summary>
        public class PlayItem {
            public OpenTK.Vector3 fingerPos_CamaraSpace;
            public OpenTK.Vector3 fingerPos_My3DSpace;
            public OpenTK.Vector2 fingerPos_MyColorSpace;

            public TimeSpan time;

            public TypeSide side;

            public bool isIn = true;
        }

        /// <summary>
        /// Per-player playback data keyed by frame number; each Load replaces its slot.
        /// </summary>
        static Dictionary<long, PlayItem> dic_FramePLayItem_Play1 = null;
        static Dictionary<long, PlayItem> dic_FramePLayItem_Play2 = null;


        /// <summary>
        /// 取得データをCSV読み込み
        /// </summary>
        /// <param name="path"></param>
        public static void Load(byte numPlayer, string path) {
            // All failures are swallowed, so a parse error or a duplicate frame key leaves the
            // dictionary filled up to the bad row.
            try {
                if(path != null && File.Exists(path)) {
                    
                    using(CsvFileReader reader = new CsvFileReader(path)) {
                        CsvRow line = new CsvRow();

                        // Skips the header row written by Save.
                        reader.ReadRow(line);

                        Dictionary<long, PlayItem> target = null;
                        switch(numPlayer) {
                            case 1:
                                // The new dictionary is set before reading, so a failed load still
                                // replaces the old data.
                                target = dic_FramePLayItem_Play1 = new Dictionary<long, PlayItem>();
                                break;
                            case 2:
                                target = dic_FramePLayItem_Play2 = new Dictionary<long, PlayItem>();
                                break;
                            default:
                                return;
                        }
                        while(reader.ReadRow(line)) {
                            PlayItem pItem = new PlayItem();
                            // Reads hours, minutes, seconds and milliseconds from fixed positions
                            // in "hh:mm:ss.fff", for example "00:01:02.345".
                            pItem.time = new TimeSpan(0, int.Parse(line[1].Substring(0, 2)), int.Parse(line[1].Substring(3, 2)), int.Parse(line[1].Substring(6, 2)), int.Parse(line[1].Substring(9, 3)));
                            pItem.fingerPos_MyColorSpace = new OpenTK.Vector2(float.Parse(line[2]), float.Parse(line[3]));
                            pItem.fingerPos_My3DSpace = new OpenTK.Vector3(float.Parse(line[4]), float.Parse(line[5]), float.Parse(line[6]));
                            pItem.fingerPos_CamaraSpace = new OpenTK.Vector3(float.Parse(line[7]), float.Parse(line[8]), float.Parse(line[9]));
                            pItem.isIn = bool.Parse(line[10]);

                            // Rows with only eleven columns leave side at its default, Left.
                            if(line.Count > 11) {
                                pItem.side = (TypeSide)Enum.Parse(typeof(TypeSide), line[11]);
                            }

                            // The frame is parsed as decimal and then truncated to long; a
                            // repeated frame number makes Add throw.
                            target.Add((long)decimal.Parse(line[0]), pItem);
                        }
                    }

                }
            } catch {
            }
        }


        #endregion


        #region 再生に使った変数を格納する

        /// <summary>
        /// The current playback frame per player, used by Paint and Paint2D; -1 means none was
        /// chosen.
        /// </summary>
        static long play1_LoadFrame = -1;
        static long play2_LoadFrame = -1;


        /// <summary>
        /// セットしたフレームのデータをロードしてリストに格納する。
        /// </summary>
        /// <param name="numFrame"></param>
        public static void LoadFrame(byte numPlayer, long numFrame) {
            // The frame is stored even when it is missing from the data; then the camera position
            // becomes null and the side keeps its last value.
            try {

                if(numPlayer == 1) {
                    play1_LoadFrame = numFrame;
                    try {
                        fingerPos_CamaraSpace_play1 = dic_FramePLayItem_Play1[numFrame].fingerPos_CamaraSpace;
                        side_play1 = dic_FramePLayItem_Play1[numFrame].side;
                    } catch {
                        fingerPos_CamaraSpace_play1 = null;
                    }
                } else if(numPlayer == 2) {
                    play2_LoadFrame = numFrame;
                    try {
                        fingerPos_CamaraSpace_play2 = dic_FramePLayItem_Play2[numFrame].fingerPos_CamaraSpace;
                        side_play2 = dic_FramePLayItem_Play2[numFrame].side;
                    } catch {
                        fingerPos_CamaraSpace_play2 = null;
                    }
                }

            } catch {

            }
        }

        /// <summary>
        /// 記録したフレームを指定して取得
        /// </summary>
        /// <param name="numFrame"></param>
        public static void LoadFrame_NoUpdate(byte numPlayer, long numFrame, out OpenTK.Vector3? fingerPos, out TypeSide side) {
            // Reads a frame without changing any playback state; a missing player, frame or
            // dictionary gives null and Right.
            try {
                fingerPos = null;
                side = TypeSide.Right;

                if(numPlayer == 1) {
                    try {
                        fingerPos = dic_FramePLayItem_Play1[numFrame].fingerPos_CamaraSpace;
                        side = dic_FramePLayItem_Play1[numFrame].side;
                    } catch {
                        fingerPos = null;
                        side = TypeSide.Right;
                    }
                } else if(numPlayer == 2) {
                    try {
                        fingerPos = dic_FramePLayItem_Play2[numFrame].fingerPos_CamaraSpace;
                        side = dic_FramePLayItem_Play2[numFrame].side;
                    } catch {
                        fingerPos = null;
                        side = TypeSide.Right;
                    }
                }
            } catch {
                fingerPos = null;
                side = TypeSide.Right;
            }
        }
        #endregion

        /// <summary>
        /// 指先検知２つ分はよく使うのでEnumにしておく
        /// </summary>
        public enum TypeSide{
            /// <summary>
            /// The numeric values are stored with each frame and written to the CSV by name.
            /// </summary>
            Left = 0,
            Right = 1
        }
    }
}
