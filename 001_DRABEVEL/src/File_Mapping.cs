/*
 * Records Kinect coordinate-mapping tables into side files of a recording folder and rebuilds them
 * for two independent playback slots and a CSV reader. The depth-to-camera-space table is written
 * once and read back whole. The color-to-depth file is a header (version, a placeholder long for
 * the index offset, frames per table, an LZ4-compressed base table), then one LZ4-compressed diff
 * per table. At close, a list of diff offsets is appended and its offset is patched into the
 * header. Recording must call Create_ColorToDepthTable, then Add_ColorToDepthTable for each table,
 * then CloseRecord_ColorToDepthTable. During playback, Update_DepthToColorMappingArray_play1/2
 * rebuild tables on background threads under a per-slot lock and prefetch the next one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Kinect;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Threading;
using LZ4;

namespace DRABEVEL
{
	class File_Mapping
	{
		/// <summary>
		/// Version written into new color-to-depth files. Below 4, diffs are a serialized
		/// Dictionary&lt;int, PointF&gt;; from 4 up they are packed floats produced by
		/// ColorToDepthArrayChanges_TO_ByteArray.
		/// </summary>
		private static byte version_ColorToDepth = 4;

		/// <summary>
		/// In this class, only the slot-1 loader threads take this lock, so table loads for slot 1
		/// run one at a time; File_MappingLock2 does the same for slot 2.
		/// </summary>
		public static object File_MappingLock1 = new object();
		public static object File_MappingLock2 = new object();

		private static FileStream fs_record_DepthToSpaceTable = null; //DepthToSpace のFilestreamを保持
		private static FileStream fs_record_ColorToDepthTable = null; //ColorToDepth のFilestreamを保持
		private static FileStream fs_play_DepthToSpaceTable = null;   //DepthToSpace のFilestreamを保持
		private static FileStream fs_play_ColorToDepthTable = null;   //ColorToDepth のFilestreamを保持
		private static FileStream fs_play2_DepthToSpaceTable = null;  //DepthToSpace のFilestreamを保持
		private static FileStream fs_play2_ColorToDepthTable = null;  //ColorToDepth のFilestreamを保持

		/// <summary>
		/// Byte offset of each diff record, in write order. Add_ColorToDepthTable appends to it and
		/// CloseRecord_ColorToDepthTable serializes it as the file's index.
		/// </summary>
		public static List<long> listFilePosition_Record_ColorToDepthTable = new List<long>();//添付ファイルの各フレームの位置情報（rec用）
		/// <summary>
		/// Open_Play_ColorToDepthTable replaces this with the deserialized index. Entry k is the
		/// offset of table k, where k = num_frame / frames-per-table.
		/// </summary>
		public static List<long> listFilePosition_play_ColorToDepthTable = new List<long>();//添付ファイルの各フレームの位置情報(play用）
		public static List<long> listFilePosition_play2_ColorToDepthTable = new List<long>();//添付ファイルの各フレームの位置情報(play用)

		/// <summary>
		/// Slot-1 table in use, assigned by the loader thread. It holds one depth-space point per
		/// color-table entry.
		/// </summary>
		public static DepthSpacePoint[] colorToDepthMappingArray_play1 = null; //ColorFrame 解像度に変換したDepthとColorの位置のテーブルを再生用に再現したもの
		/// <summary>
		/// Copy of the live depthPointArray taken at record start. Every later
		/// Add_ColorToDepthTable call compares against it.
		/// </summary>
		private static DepthSpacePoint[] colorToDepthMappingArray_Base_record = null;
		public static DepthSpacePoint[] colorToDepthMappingArray_Base_play1 = null;
		public static DepthSpacePoint[] colorToDepthMappingArray_Base_play2 = null;
		public static DepthSpacePoint[] colorToDepthMappingArray_play2 = null; //ColorFrame 解像度に変換したDepthとColorの位置のテーブルを再生用に再現したもの								
		/// <summary>
		/// Table index most recently requested for slot 1. The value -1 makes the next Update call
		/// start a load whatever the frame.
		/// </summary>
		public static long currentFrame_play = -1;
		public static long currentFrame_play2 = -1;
		/// <summary>
		/// True on frames where num_frame is a multiple of frames-per-table. When no file is open,
		/// it is true only on frame 0.
		/// </summary>
		public static bool refresh_frame_play = true;
		public static bool refresh_frame_play2 = true;
		/// <summary>
		/// Filled by Open_Play_DepthToSpaceTable and Open_Play2_DepthToSpaceTable.
		/// </summary>
		public static PointF[] depthFrameToCameraSpaceTable1_play1 = null;
		public static PointF[] depthFrameToCameraSpaceTable1_play2 = null;

		/// <summary>
		/// Frames covered by one color-to-depth table, overwritten from the file header on open. It
		/// is a divisor in every frame-to-index conversion, so it must be nonzero.
		/// </summary>
		private static byte num_frame_per_ColorToDepthTable_play1 = 30;
		private static byte num_frame_per_ColorToDepthTable_play2 = 30;
		public static long AddCounting = 0;
		/// <summary>
		/// Prefetch cache keyed by table index. After each loader run it holds at most one entry,
		/// because every insert is preceded by Clear.
		/// </summary>
		public static Dictionary<long, DepthSpacePoint[]> colorToDepthMappingArray_play1_buffer = new Dictionary<long, DepthSpacePoint[]>();
		public static Dictionary<long, DepthSpacePoint[]> colorToDepthMappingArray_play2_buffer = new Dictionary<long, DepthSpacePoint[]>();
		/// <summary>
		/// Table index whose data the loader has finished assigning to
		/// colorToDepthMappingArray_play1, or -1 before any load completes.
		/// Check_ColorToDepthTableCharged compares against this value.
		/// </summary>
		private static long colorToDepthMappingArray_play1_numberFrameCharged = -1;
		private static long colorToDepthMappingArray_play2_numberFrameCharged = -1;

		/// <summary>
		/// State for the CSV reader. It is independent of both playback slots, so CSV export can
		/// run while they are open.
		/// </summary>
		private static FileStream fs_CSV_ColorToDepthTable = null;//添付ファイルのFilestreamを保持
		private static List<long> listFilePosition_CSV_ColorToDepthTable = new List<long>();//添付ファイルの各フレームの位置情報
		private static byte version_ColorToDepth_Play1 = 0, version_ColorToDepth_Play2 = 0, version_ColorToDepth_CSV = 0;
		private static long num_frame_per_ColorToDepthTable_CSV;
		public static DepthSpacePoint[] colorToDepthMappingArray_Base_CSV;

		public static KinectDrive.FrameDepth myFrameDepth_live;   // Current Depth information captured from the Kinect sensor
		public static KinectDrive.FrameDepth myFrameDepth_play1;
		public static KinectDrive.FrameDepth myFrameDepth_play2;
		public static Vector4 floorClipPlane_live;
		public static Vector4 floorClipPlane_play1;
		public static Vector4 floorClipPlane_play2;


		//----------------------------------------------------------
		// DepthToSpace
		//----------------------------------------------------------
		public static bool Create_DepthToSpaceTable(String path_DepthToSpaceTables, byte version)
		{
			// Writes the caller's version byte, then the camera-space table as a byte array, and
			// closes the file at once. FileMode.Create overwrites an existing file. Without a
			// coordinate mapper, the method returns false and creates no file.
			BinaryFormatter fm = new BinaryFormatter();

			if(MainWindow.MyKinectDrive.coordinateMapper != null){
				//配置ファイルの出力
				fs_record_DepthToSpaceTable = new FileStream(path_DepthToSpaceTables, FileMode.Create);
				fm.Serialize(fs_record_DepthToSpaceTable, version);						//バージョン

				PointF[] d2cTable = MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable();
				// The reader accepts only files whose version byte equals BodyFile.Version, so
				// callers must pass that value for the file to reopen.
				fm.Serialize(fs_record_DepthToSpaceTable, BodyFile.ObjectToByteArray(d2cTable));

				fs_record_DepthToSpaceTable.Close();
				fs_record_DepthToSpaceTable.Dispose();
				fs_record_DepthToSpaceTable = null;

				return true;

			}else{
				return false;
			}
		}

		/// <summary>
		/// Returns 0 on success, -1 when the file cannot be opened, and -2 when the version byte
		/// differs from BodyFile.Version. The file sits inside the folder fileName and is named
		/// after the 21 characters that follow the last backslash. Substring throws
		/// ArgumentOutOfRangeException when fewer remain, and that happens outside the try.
		/// </summary>
		public static long Open_Play_DepthToSpaceTable(String fileName)
		{
			//添付ファイル名
			String filename_DepthToSpaceTables = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
			String path_DepthToSpaceTables = Path.Combine(fileName, "Kinect-DepthToSpaceTables-" + filename_DepthToSpaceTables + ".mapping");

			try{
				fs_play_DepthToSpaceTable = new FileStream(path_DepthToSpaceTables, FileMode.Open, FileAccess.Read, FileShare.Read);
			}catch(Exception e){
				LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
				return -1;
			}

			BinaryFormatter fm = new BinaryFormatter();
			fm.Binder = new Lib.RecordingFileBinder();
			// The version byte is read first because the table that follows is trusted only after
			// the version matches.
			byte version = (byte)fm.Deserialize(fs_play_DepthToSpaceTable);
			if(version != BodyFile.Version)
			{
				return -2;
			}

			// The table was written as a byte array wrapped by BodyFile.ObjectToByteArray, so it
			// is unwrapped twice: once by the formatter and once by ByteArrayToObject.
			depthFrameToCameraSpaceTable1_play1 = (PointF[])BodyFile.ByteArrayToObject((byte[])fm.Deserialize(fs_play_DepthToSpaceTable));

			if (fs_play_DepthToSpaceTable != null)
			{
				try
				{
					fs_play_DepthToSpaceTable.Close();
					fs_play_DepthToSpaceTable.Dispose();
					fs_play_DepthToSpaceTable = null;
				}
				catch
				{
				}
			}

			return 0;
		}

		/// <summary>
		/// Same steps and return codes as the slot-1 reader, but the table goes into
		/// depthFrameToCameraSpaceTable1_play2.
		/// </summary>
		public static long Open_Play2_DepthToSpaceTable(String fileName)
		{
			//添付ファイル名
			String filename_DepthToSpaceTables = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
			String path_DepthToSpaceTables = Path.Combine(fileName, "Kinect-DepthToSpaceTables-" + filename_DepthToSpaceTables + ".mapping");

			try
			{
				fs_play2_DepthToSpaceTable = new FileStream(path_DepthToSpaceTables, FileMode.Open, FileAccess.Read, FileShare.Read);
			}catch(Exception e){
				LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
				return -1;
			}

			BinaryFormatter fm = new BinaryFormatter();
			fm.Binder = new Lib.RecordingFileBinder();
			byte version = (byte)fm.Deserialize(fs_play2_DepthToSpaceTable);
			if(version != BodyFile.Version)
			{
				return -2;
			}

			depthFrameToCameraSpaceTable1_play2 = (PointF[])BodyFile.ByteArrayToObject((byte[])fm.Deserialize(fs_play2_DepthToSpaceTable));

			if (fs_play2_DepthToSpaceTable != null)
			{
				try
				{
					fs_play2_DepthToSpaceTable.Close();
					fs_play2_DepthToSpaceTable.Dispose();
					fs_play2_DepthToSpaceTable = null;
				}
				catch
				{
				}
			}

				return 0;
		}

		//----------------------------------------------------------
		// ColorToDepth
		//----------------------------------------------------------
		public static bool Create_ColorToDepthTable(String path_ColorToDepthTable, byte num_frame_per_ColorToDepthTable)
		{
			// Starts a recording by writing the header and base table, and leaves the stream open
			// for Add_ColorToDepthTable. It returns false, and creates no file, when the live
			// depthPointArray is null.
			BinaryFormatter fm = new BinaryFormatter();

			if(MainWindow.MyKinectDrive.depthPointArray != null){
				//配置ファイルの出力
				fs_record_ColorToDepthTable = new FileStream(path_ColorToDepthTable, FileMode.Create);
				fm.Serialize(fs_record_ColorToDepthTable, version_ColorToDepth);						//バージョン
				// Open_* readers treat a 0 here as an unfinished file and return -1, so only
				// CloseRecord_ColorToDepthTable makes the file playable.
				fm.Serialize(fs_record_ColorToDepthTable, (long)0);										//添付ファイルの開始位置（直ぐ後で上書き。高速化のため固定長）
				fm.Serialize(fs_record_ColorToDepthTable, num_frame_per_ColorToDepthTable);				//添付ファイル記録数
				{
					// Points are stored as interleaved X,Y ints, and the cast drops fractions; for
					// example (12.7, 3.2) is written as (12, 3). Readers rebuild the base from
					// these ints.
					int[] buffArray = new int[MainWindow.MyKinectDrive.depthPointArray.Length * 2];			//圧縮効率を良くする為、int[] に変換
					for (int i = 0; i < MainWindow.MyKinectDrive.depthPointArray.Length; i++)
					{
						buffArray[i * 2] = (int)MainWindow.MyKinectDrive.depthPointArray[i].X; //X座標
						buffArray[i * 2 + 1] = (int)MainWindow.MyKinectDrive.depthPointArray[i].Y; //Y座標
					}
					byte[] buffByteArray = new byte[buffArray.Length * 4];
					// BlockCopy keeps machine byte order, which matches the BitConverter.ToInt32
					// reads used by the Open_* methods.
					Buffer.BlockCopy(buffArray, 0, buffByteArray, 0, buffByteArray.Length); //高速にint[] → byte[] に変換
					fm.Serialize(fs_record_ColorToDepthTable, LZ4Codec.Wrap(buffByteArray)); //初期テーブルを LZ4 圧縮して記録
				}
				// This in-memory base keeps the unrounded float values. Diffs in
				// Add_ColorToDepthTable are computed against it, not against the truncated ints in
				// the file.
				colorToDepthMappingArray_Base_record = new DepthSpacePoint[MainWindow.MyKinectDrive.depthPointArray.Length];
				for (int i = 0; i < colorToDepthMappingArray_Base_record.Length; i++)
				{
					colorToDepthMappingArray_Base_record[i].X = MainWindow.MyKinectDrive.depthPointArray[i].X;
					colorToDepthMappingArray_Base_record[i].Y = MainWindow.MyKinectDrive.depthPointArray[i].Y;
				}

				listFilePosition_Record_ColorToDepthTable.Clear();

				AddCounting = 0;

				return true;

			}else{
				return false;
			}
		}

		//指定配列と初期配列の差分だけ書き出し
		public static void Add_ColorToDepthTable(DepthSpacePoint[] newColorToDepthArray)
		{
			// Does nothing when no recording is open. The new array must be at least as long as
			// the base, or indexing throws.
			if (fs_record_ColorToDepthTable != null)
			{
				//同一の項目はスキップ
				Dictionary<int, PointF> dic = new Dictionary<int, PointF>();
				// Only indices whose X or Y differ from the base go into the diff, so an unchanged
				// table produces an empty record that still gets an index entry.
				for (int i = 0; i < colorToDepthMappingArray_Base_record.Length; i++)
				{
					if (colorToDepthMappingArray_Base_record[i].X != newColorToDepthArray[i].X || colorToDepthMappingArray_Base_record[i].Y != newColorToDepthArray[i].Y)
					{
						PointF p;
						p.X = newColorToDepthArray[i].X;
						p.Y = newColorToDepthArray[i].Y;
						dic.Add(i, p);
						// After a recorded change, the loop skips the next two indices, so a
						// change at i stands for i, i+1 and i+2. For example, a change at 3
						// records key 3 and comparison resumes at 6. Slot playback looks up only
						// multiples of 3, while the CSV reader applies any key.
						i += 2;//1ピクセル当たり 红．绿．蓝の３値ある為
					}
				}

				BinaryFormatter fm = new BinaryFormatter();

				// The offset is taken before writing, so entry n points at the start of diff
				// record n. That entry is what Update_DepthToColorMappingArray_* seek to.
				listFilePosition_Record_ColorToDepthTable.Add(fs_record_ColorToDepthTable.Position);//次の項目位置を記録
				if (version_ColorToDepth < 4)
				{
					fm.Serialize(fs_record_ColorToDepthTable, LZ4Codec.Wrap(BodyFile.ObjectToByteArray(dic)));		//差分データを LZ4 圧縮
				}
				else
				{
					byte[] bytes = ColorToDepthArrayChanges_TO_ByteArray(dic);						//効率をあげるためbyte[]に変換して保存
					fm.Serialize(fs_record_ColorToDepthTable, LZ4Codec.Wrap(bytes));		//差分データを LZ4 圧縮
				}

			}

		}

		//配置ファイルの終了処理
		public static bool CloseRecord_ColorToDepthTable()
		{
			// Returns true whether or not a recording was open.
			if (fs_record_ColorToDepthTable != null)
			{
				BinaryFormatter fm = new BinaryFormatter();

				//録画中のストリーム位置の記録
				long nextPosition;
				// The index goes at the current end of the stream, and this offset is what the
				// header placeholder must hold.
				nextPosition = fs_record_ColorToDepthTable.Position;
				fm.Serialize(fs_record_ColorToDepthTable, listFilePosition_Record_ColorToDepthTable);

				//録画開始位置に移動
				fs_record_ColorToDepthTable.Seek(0, System.IO.SeekOrigin.Begin);

				//録画開始
				//添付ファイルの区画を上書きする為、ストリーム位置をずらす
				byte versionOld = (byte)fm.Deserialize(fs_record_ColorToDepthTable);
				
				//録画開始位置に添付ファイルの記録開始位置を記録（録画中の項目の最後部分を上書き）
				fm.Serialize(fs_record_ColorToDepthTable, nextPosition);

				//後片付け
				listFilePosition_Record_ColorToDepthTable.Clear();

				fs_record_ColorToDepthTable.Close();
				fs_record_ColorToDepthTable.Dispose();
				fs_record_ColorToDepthTable = null;

			}

			return true;
		}

		/// <summary>
		/// Opens slot 1. It reads the header and base table, then jumps to the offset index.
		/// Returns 0 on success or -1 on any failure: open error, unfinished file, or
		/// deserialization error inside the try.
		/// </summary>
		public static long Open_Play_ColorToDepthTable(String fileName)
		{
			// Resetting the marker makes Check_ColorToDepthTableCharged report false until the
			// first table for this file is loaded.
			colorToDepthMappingArray_play1_numberFrameCharged = -1;

			//添付ファイル名
			String filename_DepthToColorTables = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
			String path_ColorToDepthTables = Path.Combine(fileName, "Kinect-ColorToDepthTables-" + filename_DepthToColorTables + ".mapping");

			try
			{
				fs_play_ColorToDepthTable = new FileStream(path_ColorToDepthTables, FileMode.Open, FileAccess.Read, FileShare.Read);
			}catch(Exception e){
				LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
				return -1;
			}

			BinaryFormatter fm = new BinaryFormatter();
			fm.Binder = new Lib.RecordingFileBinder();
			// The version is read outside the try, so a malformed first record throws to the
			// caller instead of returning -1. The version also selects the diff decoder used
			// later.
			version_ColorToDepth_Play1 = (byte)fm.Deserialize(fs_play_ColorToDepthTable);

			try
			{
				long wAttachFileStartPosition = (long)fm.Deserialize(fs_play_ColorToDepthTable);
				if(wAttachFileStartPosition == 0){
					return -1;	//v0.6以降対応
				}
				num_frame_per_ColorToDepthTable_play1 = (byte)fm.Deserialize(fs_play_ColorToDepthTable);
				{
					byte[] buffByteArray = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play_ColorToDepthTable)); //初期マップを LZ4 展開
					// Each point occupies two 4-byte ints, so an 80-byte base gives 10 points.
					colorToDepthMappingArray_Base_play1 = new DepthSpacePoint[buffByteArray.Length / 4 / 2];
					for (int i = 0; i < colorToDepthMappingArray_Base_play1.Length; i++)
					{
						colorToDepthMappingArray_Base_play1[i].X = BitConverter.ToInt32(buffByteArray, (i * 2 + 0) * 4);//byte[] → int[] に変換
						colorToDepthMappingArray_Base_play1[i].Y = BitConverter.ToInt32(buffByteArray, (i * 2 + 1) * 4);
					}
				}

				//添付ファイルのread用ストリームを移動
				fs_play_ColorToDepthTable.Seek(wAttachFileStartPosition, System.IO.SeekOrigin.Begin);

				listFilePosition_play_ColorToDepthTable.Clear();
				//添付ファイルの位置情報
				listFilePosition_play_ColorToDepthTable = (List<long>)fm.Deserialize(fs_play_ColorToDepthTable);

				//カレントフレームを初期化
				currentFrame_play = -1;

			}catch(Exception e){
				LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Same steps and return codes as Open_Play_ColorToDepthTable, but for slot-2 fields.
		/// </summary>
		public static long Open_Play2_ColorToDepthTable(String fileName)
		{
			colorToDepthMappingArray_play2_numberFrameCharged = -1;

			//添付ファイル名
			String filename_DepthToColorTables = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
			String path_ColorToDepthTables = Path.Combine(fileName, "Kinect-ColorToDepthTables-" + filename_DepthToColorTables + ".mapping");

			try
			{
				fs_play2_ColorToDepthTable = new FileStream(path_ColorToDepthTables, FileMode.Open, FileAccess.Read, FileShare.Read);
			}catch(Exception e){
				LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
				return -1;
			}

			BinaryFormatter fm = new BinaryFormatter();
			fm.Binder = new Lib.RecordingFileBinder();
			version_ColorToDepth_Play2 = (byte)fm.Deserialize(fs_play2_ColorToDepthTable);

			try
			{
				long wAttachFileStartPosition = (long)fm.Deserialize(fs_play2_ColorToDepthTable);
				if(wAttachFileStartPosition == 0){
					return -1;	//v0.6以降対応
				}
				num_frame_per_ColorToDepthTable_play2 = (byte)fm.Deserialize(fs_play2_ColorToDepthTable);
				{
					byte[] buffByteArray = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play2_ColorToDepthTable)); //初期マップを LZ4 展開
					colorToDepthMappingArray_Base_play2 = new DepthSpacePoint[buffByteArray.Length / 4 / 2];
					for (int i = 0; i < colorToDepthMappingArray_Base_play2.Length; i++)
					{
						colorToDepthMappingArray_Base_play2[i].X = BitConverter.ToInt32(buffByteArray, (i * 2 + 0) * 4);//byte[] → int[] に変換
						colorToDepthMappingArray_Base_play2[i].Y = BitConverter.ToInt32(buffByteArray, (i * 2 + 1) * 4);
					}
				}

				//添付ファイルのread用ストリームを移動
				fs_play2_ColorToDepthTable.Seek(wAttachFileStartPosition, System.IO.SeekOrigin.Begin);

				listFilePosition_play2_ColorToDepthTable.Clear();
				//添付ファイルの位置情報
				listFilePosition_play2_ColorToDepthTable = (List<long>)fm.Deserialize(fs_play2_ColorToDepthTable);

				//カレントフレームを初期化
				currentFrame_play2 = -1;

			}catch(Exception e){
				LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
				return -1;
			}

			return 0;
		}
		
		/// <summary>
		/// Returns false when slot 1 has no file. Otherwise it sets refresh_frame_play and returns
		/// true. If the table index is unchanged, nothing else happens; if not, it records the
		/// index and starts a loader thread. With 30 frames per table, frame 65 gives index 2 and
		/// frame 60 gives index 2 with refresh true. True does not mean the table is ready;
		/// Check_ColorToDepthTableCharged reports that.
		/// </summary>
		public static bool Update_DepthToColorMappingArray_play1(long num_frame)
		{
			if(fs_play_ColorToDepthTable == null){
				if (num_frame == 0)
				{
					refresh_frame_play = true;
				}
				else
				{
					refresh_frame_play = false;
				}
				return false;
			}


			if (num_frame % num_frame_per_ColorToDepthTable_play1 == 0)
			{
				refresh_frame_play = true;
			}
			else
			{
				refresh_frame_play = false;
			}

			if ((num_frame / num_frame_per_ColorToDepthTable_play1) == currentFrame_play)
			{
				return true;
			}

			currentFrame_play = (num_frame / num_frame_per_ColorToDepthTable_play1);

			//別スレッドでコピー
			Thread thread = new Thread(() =>
			{
				lock (File_MappingLock1)
				{
					try
					{
						long this_currentFrame_play = currentFrame_play;

						// A thread whose request was superseded before it got the lock returns
						// without I/O. This way, fast seeking does not load every intermediate
						// table.
						if (this_currentFrame_play != (num_frame / num_frame_per_ColorToDepthTable_play1))
						{
							return;
						}

						//ループした時はバッファクリアー
						if (colorToDepthMappingArray_play1_buffer.ContainsKey((num_frame + (num_frame_per_ColorToDepthTable_play1 * 2)) / num_frame_per_ColorToDepthTable_play1))
						{
							colorToDepthMappingArray_play1_buffer.Clear();
							colorToDepthMappingArray_play1_buffer.Add((num_frame + num_frame_per_ColorToDepthTable_play1) / num_frame_per_ColorToDepthTable_play1, colorToDepthMappingArray_play1);
						}
						//バッファに存在しないフレーム？
						if (colorToDepthMappingArray_play1_buffer.ContainsKey(this_currentFrame_play) == false)
						{
							//対象フレームファイルの位置取得
							long readPosition = listFilePosition_play_ColorToDepthTable[(int)(num_frame / num_frame_per_ColorToDepthTable_play1)];
							//対象フレームファイル部分への移動
							fs_play_ColorToDepthTable.Seek(readPosition, System.IO.SeekOrigin.Begin);

							//変更点情報データの読み出し
							BinaryFormatter fm = new BinaryFormatter();
							fm.Binder = new Lib.RecordingFileBinder();
							Dictionary<int, PointF> dic;
							if (version_ColorToDepth_Play1 < 4)//以前の形式
							{
								byte[] bytes = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play_ColorToDepthTable)); //座標差分配列を取得
								dic = (Dictionary<int, PointF>)BodyFile.ByteArrayToObject(bytes);
							}
							else
							{
								byte[] buffByteArray = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play_ColorToDepthTable)); //座標差分配列を取得
								dic = ByteArray_TO_ColorToDepthArrayChanges(buffByteArray);
							}

							//読み取った変更点情報を配列にセット
							DepthSpacePoint[] buff = new DepthSpacePoint[colorToDepthMappingArray_Base_play1.Length];
							// Entries are filled in groups of three, and only keys that are
							// multiples of 3 are looked up. For example, key 3 sets entries 3–5 to
							// its point, while a missing key copies base[3] into all three. The
							// base length must be a multiple of 3, or buff[i + 2] throws and the
							// error is logged below.
							for (int i = 0; i < colorToDepthMappingArray_Base_play1.Length; i += 3)
							{
								if (dic.ContainsKey(i))
								{
									PointF point = dic[i];
									buff[i + 0].X = point.X;
									buff[i + 0].Y = point.Y;
									buff[i + 1].X = point.X;
									buff[i + 1].Y = point.Y;
									buff[i + 2].X = point.X;
									buff[i + 2].Y = point.Y;
								}
								else
								{
									//初期値を設定
									buff[i + 0].X = colorToDepthMappingArray_Base_play1[i + 0].X;
									buff[i + 0].Y = colorToDepthMappingArray_Base_play1[i + 0].Y;
									buff[i + 1].X = colorToDepthMappingArray_Base_play1[i + 0].X;
									buff[i + 1].Y = colorToDepthMappingArray_Base_play1[i + 0].Y;
									buff[i + 2].X = colorToDepthMappingArray_Base_play1[i + 0].X;
									buff[i + 2].Y = colorToDepthMappingArray_Base_play1[i + 0].Y;
								}
							}

							//チャージしたフレームの作成
							colorToDepthMappingArray_play1 = buff;
						}
						else
						{
							//バッファされている配列をコピー
							colorToDepthMappingArray_play1 = colorToDepthMappingArray_play1_buffer[this_currentFrame_play];
						}

						// Set only after the array is assigned, so a true result from
						// Check_ColorToDepthTableCharged means colorToDepthMappingArray_play1
						// already holds that table.
						colorToDepthMappingArray_play1_numberFrameCharged = this_currentFrame_play;

						//次のフレームを先読みバッファ
						if (colorToDepthMappingArray_play1_buffer.ContainsKey((num_frame + num_frame_per_ColorToDepthTable_play1) / num_frame_per_ColorToDepthTable_play1) == false)//これにより重複は防げている・・・別スレッドも含めると片肺
						{
							//範囲内？
							if ((num_frame + num_frame_per_ColorToDepthTable_play1) / num_frame_per_ColorToDepthTable_play1 < listFilePosition_play_ColorToDepthTable.Count)
							{
								// Clearing drops whatever was buffered, including the entry just
								// used, so only the prefetched table remains.
								colorToDepthMappingArray_play1_buffer.Clear();//これをしておかないとfor文で重なるかも・・・

								//変更点は次のフレーム部分へ移動
								int numData = (int)(num_frame + num_frame_per_ColorToDepthTable_play1) / num_frame_per_ColorToDepthTable_play1;
								//対象フレームファイルの位置取得
								long readPosition = listFilePosition_play_ColorToDepthTable[numData];
								//対象フレームファイル部分への移動
								fs_play_ColorToDepthTable.Seek(readPosition, System.IO.SeekOrigin.Begin);

								//変更点情報データの読み出し
								BinaryFormatter fm = new BinaryFormatter();
								fm.Binder = new Lib.RecordingFileBinder();
								Dictionary<int, PointF> dic;
								if (version_ColorToDepth_Play1 < 4)//以前の形式
								{
									byte[] bytes = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play_ColorToDepthTable)); //座標差分配列を取得
									dic = (Dictionary<int, PointF>)BodyFile.ByteArrayToObject(bytes);
								}
								else
								{
									byte[] buffByteArray = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play_ColorToDepthTable)); //座標差分配列を取得
									dic = ByteArray_TO_ColorToDepthArrayChanges(buffByteArray);
								}

								//読み取った変更点情報を配列にセット
								DepthSpacePoint[] buff = new DepthSpacePoint[colorToDepthMappingArray_Base_play1.Length];
								for (int i = 0; i < colorToDepthMappingArray_Base_play1.Length; i += 3)//0x03バイトを1pixelとして換算・・・詳細はget_colorPixelMappingDepthData 参照
								{
									if (dic.ContainsKey(i))
									{
										PointF point = dic[i];
										buff[i + 0].X = point.X;
										buff[i + 0].Y = point.Y;
										buff[i + 1].X = point.X;
										buff[i + 1].Y = point.Y;
										buff[i + 2].X = point.X;
										buff[i + 2].Y = point.Y;
									}
									else
									{
										//初期値を設定
										buff[i + 0].X = colorToDepthMappingArray_Base_play1[i + 0].X;
										buff[i + 0].Y = colorToDepthMappingArray_Base_play1[i + 0].Y;
										buff[i + 1].X = colorToDepthMappingArray_Base_play1[i + 0].X;
										buff[i + 1].Y = colorToDepthMappingArray_Base_play1[i + 0].Y;
										buff[i + 2].X = colorToDepthMappingArray_Base_play1[i + 0].X;
										buff[i + 2].Y = colorToDepthMappingArray_Base_play1[i + 0].Y;
									}
								}

								//バッファの作成
								colorToDepthMappingArray_play1_buffer.Add(numData, buff);
							}

						}

					}catch(Exception e){
						LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
					}
				}
			});
			thread.Start();

			return true;
		}
		
		/// <summary>
		/// Updates only refresh_frame_play, using the same rule as the loader but without starting
		/// a load.
		/// </summary>
		public static void UpdateColorInfo_play1(long num_frame)
		{
			if(fs_play_ColorToDepthTable == null){
				if (num_frame == 0)
				{
					refresh_frame_play = true;
				}
				else
				{
					refresh_frame_play = false;
				}

				return;
			}


			if (num_frame % num_frame_per_ColorToDepthTable_play1 == 0)
			{
				refresh_frame_play = true;
			}
			else
			{
				refresh_frame_play = false;
			}
		}

		/// <summary>
		/// Slot-2 version of UpdateColorInfo_play1.
		/// </summary>
		public static void UpdateColorInfo_play2(long num_frame)
		{
			if(fs_play2_ColorToDepthTable == null){
				if (num_frame == 0)
				{
					refresh_frame_play2 = true;
				}
				else
				{
					refresh_frame_play2 = false;
				}

				return;
			}

			if (num_frame % num_frame_per_ColorToDepthTable_play2 == 0)
			{
				refresh_frame_play2 = true;
			}
			else
			{
				refresh_frame_play2 = false;
			}
		}

		/// <summary>
		/// Slot-2 version of Update_DepthToColorMappingArray_play1. It uses File_MappingLock2,
		/// fs_play2_ColorToDepthTable and the slot-2 buffer, marker and frames-per-table, with the
		/// same return values and loop handling.
		/// </summary>
		public static bool Update_DepthToColorMappingArray_play2(long num_frame)
		{
			if(fs_play2_ColorToDepthTable == null){
				if (num_frame == 0)
				{
					refresh_frame_play2 = true;
				}
				else
				{
					refresh_frame_play2 = false;
				}
				return false;
			}

			if (num_frame % num_frame_per_ColorToDepthTable_play2 == 0)
			{
				refresh_frame_play2 = true;
			}
			else
			{
				refresh_frame_play2 = false;
			}

			if ((num_frame / num_frame_per_ColorToDepthTable_play2) == currentFrame_play2)
			{
				return true;
			}

			currentFrame_play2 = (num_frame / num_frame_per_ColorToDepthTable_play2);

			//別スレッドでコピー
			Thread thread = new Thread(() => {
				lock (File_MappingLock2)
				{
					try
					{
						long this_currentFrame_play = currentFrame_play2;

						if (this_currentFrame_play != (num_frame / num_frame_per_ColorToDepthTable_play2))
						{
							return;
						}

						//ループした時はバッファクリアー
						if (colorToDepthMappingArray_play2_buffer.ContainsKey((num_frame + (num_frame_per_ColorToDepthTable_play2 * 2)) / num_frame_per_ColorToDepthTable_play2))
						{
							colorToDepthMappingArray_play2_buffer.Clear();
							colorToDepthMappingArray_play2_buffer.Add((num_frame + num_frame_per_ColorToDepthTable_play2) / num_frame_per_ColorToDepthTable_play2, colorToDepthMappingArray_play2);
						}

						//バッファに存在しないフレーム？
						if (colorToDepthMappingArray_play2_buffer.ContainsKey(this_currentFrame_play) == false)
						{
							//対象フレームファイルの位置取得
							long readPosition = listFilePosition_play2_ColorToDepthTable[(int)(num_frame / num_frame_per_ColorToDepthTable_play2)];
							//対象フレームファイル部分への移動
							fs_play2_ColorToDepthTable.Seek(readPosition, System.IO.SeekOrigin.Begin);

							//変更点情報データの読み出し
							BinaryFormatter fm = new BinaryFormatter();
							fm.Binder = new Lib.RecordingFileBinder();
							Dictionary<int, PointF> dic;
							if (version_ColorToDepth_Play2 < 4)//以前の形式
							{
								byte[] bytes = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play2_ColorToDepthTable)); //座標差分配列を取得
								dic = (Dictionary<int, PointF>)BodyFile.ByteArrayToObject(bytes);
							}
							else
							{
								byte[] buffByteArray = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play2_ColorToDepthTable)); //座標差分配列を取得
								dic = ByteArray_TO_ColorToDepthArrayChanges(buffByteArray);
							}


							//読み取った変更点情報を配列にセット
							DepthSpacePoint[] buff = new DepthSpacePoint[colorToDepthMappingArray_Base_play2.Length];
							// Same three-entry expansion as slot 1, keyed on multiples of 3 and
							// falling back to the slot-2 base.
							for (int i = 0; i < colorToDepthMappingArray_Base_play2.Length; i += 3)
							{
								if (dic.ContainsKey(i))
								{
									PointF point = dic[i];
									buff[i + 0].X = point.X;
									buff[i + 0].Y = point.Y;
									buff[i + 1].X = point.X;
									buff[i + 1].Y = point.Y;
									buff[i + 2].X = point.X;
									buff[i + 2].Y = point.Y;
								}
								else
								{
									//初期値を設定
									buff[i + 0].X = colorToDepthMappingArray_Base_play2[i + 0].X;
									buff[i + 0].Y = colorToDepthMappingArray_Base_play2[i + 0].Y;
									buff[i + 1].X = colorToDepthMappingArray_Base_play2[i + 0].X;
									buff[i + 1].Y = colorToDepthMappingArray_Base_play2[i + 0].Y;
									buff[i + 2].X = colorToDepthMappingArray_Base_play2[i + 0].X;
									buff[i + 2].Y = colorToDepthMappingArray_Base_play2[i + 0].Y;
								}
							}

							//チャージしたフレームの作成
							colorToDepthMappingArray_play2 = buff;
						}
						else
						{
							//バッファされている配列をコピー
							colorToDepthMappingArray_play2 = colorToDepthMappingArray_play2_buffer[this_currentFrame_play];
						}

						// Marks slot 2 as charged for this index only after
						// colorToDepthMappingArray_play2 is set.
						colorToDepthMappingArray_play2_numberFrameCharged = this_currentFrame_play;

						//次のフレームを先読みバッファ
						if (colorToDepthMappingArray_play2_buffer.ContainsKey((num_frame + num_frame_per_ColorToDepthTable_play2) / num_frame_per_ColorToDepthTable_play2) == false)//これにより重複は防げている・・・別スレッドも含めると片肺
						{
							//範囲内？
							if ((num_frame + num_frame_per_ColorToDepthTable_play2) / num_frame_per_ColorToDepthTable_play2 < listFilePosition_play2_ColorToDepthTable.Count)
							{
								colorToDepthMappingArray_play2_buffer.Clear();//これをしておかないとfor文で重なるかも・・・

								//変更点は次のフレーム部分へ移動
								int numData = (int)(num_frame + num_frame_per_ColorToDepthTable_play2) / num_frame_per_ColorToDepthTable_play2;
								//対象フレームファイルの位置取得
								long readPosition = listFilePosition_play2_ColorToDepthTable[numData];
								//対象フレームファイル部分への移動
								fs_play2_ColorToDepthTable.Seek(readPosition, System.IO.SeekOrigin.Begin);

								//変更点情報データの読み出し
								BinaryFormatter fm = new BinaryFormatter();
								fm.Binder = new Lib.RecordingFileBinder();
								Dictionary<int, PointF> dic;
								if (version_ColorToDepth_Play2 < 4)//以前の形式
								{
									byte[] bytes = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play2_ColorToDepthTable)); //座標差分配列を取得
									dic = (Dictionary<int, PointF>)BodyFile.ByteArrayToObject(bytes);
								}
								else
								{
									byte[] buffByteArray = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_play2_ColorToDepthTable)); //座標差分配列を取得
									dic = ByteArray_TO_ColorToDepthArrayChanges(buffByteArray);
								}

								//読み取った変更点情報を配列にセット
								DepthSpacePoint[] buff = new DepthSpacePoint[colorToDepthMappingArray_Base_play2.Length];
								for (int i = 0; i < colorToDepthMappingArray_Base_play2.Length; i += 3)//0x03バイトを1pixelとして換算・・・詳細はget_colorPixelMappingDepthData 参照
								{
									if (dic.ContainsKey(i))
									{
										PointF point = dic[i];
										buff[i + 0].X = point.X;
										buff[i + 0].Y = point.Y;
										buff[i + 1].X = point.X;
										buff[i + 1].Y = point.Y;
										buff[i + 2].X = point.X;
										buff[i + 2].Y = point.Y;
									}
									else
									{
										//初期値を設定
										buff[i + 0].X = colorToDepthMappingArray_Base_play2[i + 0].X;
										buff[i + 0].Y = colorToDepthMappingArray_Base_play2[i + 0].Y;
										buff[i + 1].X = colorToDepthMappingArray_Base_play2[i + 0].X;
										buff[i + 1].Y = colorToDepthMappingArray_Base_play2[i + 0].Y;
										buff[i + 2].X = colorToDepthMappingArray_Base_play2[i + 0].X;
										buff[i + 2].Y = colorToDepthMappingArray_Base_play2[i + 0].Y;
									}
								}

								//バッファの作成
								colorToDepthMappingArray_play2_buffer.Add(numData, buff);
							}

						}

					}catch(Exception e){
						LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
					}
				}
			});
			thread.Start();

			return true;
		}

		/// <summary>
		/// Only player numbers 1 and 2 are recognized; any other value returns false.
		/// </summary>
		public static bool Check_ColorToDepthTableOpened(byte num_player)
		{
			if (num_player == 1)
			{
				if (fs_play_ColorToDepthTable != null)
				{
					return true;
				}
			}
			else if (num_player == 2)
			{
				if (fs_play2_ColorToDepthTable != null)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Compares the table index of frame_number with the loader's charged marker. With 30 per
		/// table, frame 65 matches a marker of 2. Right after open, the marker is -1, so the result
		/// is false until a load completes.
		/// </summary>
		public static bool Check_ColorToDepthTableCharged(long frame_number, byte num_player)
		{
			if (num_player == 1)
			{
				if ((frame_number / num_frame_per_ColorToDepthTable_play1) == colorToDepthMappingArray_play1_numberFrameCharged)
				{
					return true;
				}
			}
			else if (num_player == 2)
			{
				if ((frame_number / num_frame_per_ColorToDepthTable_play2) == colorToDepthMappingArray_play2_numberFrameCharged)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Clears the slot-1 tables and offset index and closes the stream. The prefetch buffer and
		/// currentFrame_play are left untouched; Open_Play_ColorToDepthTable resets the latter.
		/// </summary>
		public static void ClosePlay_ColorToDepthTable()
		{
			colorToDepthMappingArray_play1 = null;
			colorToDepthMappingArray_Base_play1 = null;
			listFilePosition_play_ColorToDepthTable.Clear();
			if (fs_play_ColorToDepthTable != null)
			{
				fs_play_ColorToDepthTable.Close();
				fs_play_ColorToDepthTable.Dispose();
				fs_play_ColorToDepthTable = null;
			}
		}

		/// <summary>
		/// Slot-2 version of ClosePlay_ColorToDepthTable.
		/// </summary>
		public static void ClosePlay2_ColorToDepthTable()
		{
			colorToDepthMappingArray_play2 = null;
			colorToDepthMappingArray_Base_play2 = null;
			listFilePosition_play2_ColorToDepthTable.Clear();
			if (fs_play2_ColorToDepthTable != null)
			{
				fs_play2_ColorToDepthTable.Close();
				fs_play2_ColorToDepthTable.Dispose();
				fs_play2_ColorToDepthTable = null;
			}
		}

		//----------------------------------------------------------
		// CSV
		//----------------------------------------------------------
		public static long Open_CSV_ColorToDepthTable(String fileName)
		{
			//添付ファイル名
			String filename_DepthToColorTables = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
			// Uses the same file naming as the playback readers, including the 21-character
			// Substring outside the try.
			String path_ColorToDepthTables = Path.Combine(fileName, "Kinect-ColorToDepthTables-" + filename_DepthToColorTables + ".mapping");

			try
			{
				// No FileShare is given, and for read access FileStream then uses FileShare.Read.
				fs_CSV_ColorToDepthTable = new FileStream(path_ColorToDepthTables, FileMode.Open, FileAccess.Read);
			}catch(Exception e){
				LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
				return -1;
			}

			BinaryFormatter fm = new BinaryFormatter();
			fm.Binder = new Lib.RecordingFileBinder();
			// The version decides which diff decoder Get_CSV_ColorToDepthMappingArray uses.
			version_ColorToDepth_CSV = (byte)fm.Deserialize(fs_CSV_ColorToDepthTable);

			try
			{
				long wAttachFileStartPosition = (long)fm.Deserialize(fs_CSV_ColorToDepthTable);
				if(wAttachFileStartPosition == 0){
					return -1;	//v0.6以降対応
				}
				// Stored in a long field, but read as the byte the recorder wrote.
				num_frame_per_ColorToDepthTable_CSV = (byte)fm.Deserialize(fs_CSV_ColorToDepthTable);
				{
					byte[] buffByteArray = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_CSV_ColorToDepthTable)); //初期マップを LZ4 展開
					colorToDepthMappingArray_Base_CSV = new DepthSpacePoint[buffByteArray.Length / 4 / 2];
					for (int i = 0; i < colorToDepthMappingArray_Base_CSV.Length; i++)
					{
						colorToDepthMappingArray_Base_CSV[i].X = BitConverter.ToInt32(buffByteArray, (i * 2 + 0) * 4);//byte[] → int[] に変換
						colorToDepthMappingArray_Base_CSV[i].Y = BitConverter.ToInt32(buffByteArray, (i * 2 + 1) * 4);
					}
				}

				//添付ファイルのread用ストリームを移動
				fs_CSV_ColorToDepthTable.Seek(wAttachFileStartPosition, System.IO.SeekOrigin.Begin);
				
				listFilePosition_CSV_ColorToDepthTable.Clear();
				//添付ファイルの位置情報
				listFilePosition_CSV_ColorToDepthTable = (List<long>)fm.Deserialize(fs_CSV_ColorToDepthTable);
			}catch(Exception e){
				LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
				return -1;
			}

			return 0;
		}

		//num_frameから該当するColorToDepth情報配列とColorToDepth情報配列の番号を返す・・・変更ない場合はnullで、numDataは更新しない。（offset）
		public static DepthSpacePoint[] Get_CSV_ColorToDepthMappingArray(long num_frame, ref long numData)
		{
			// With no file open, the method returns null and sets numData to -1, so a later call
			// after reopening always reloads.
			if (fs_CSV_ColorToDepthTable == null){
				numData = -1;
				return null;
			}

			// numData is the caller's last table index. When the frame falls in the same table,
			// the method returns null and leaves numData unchanged; with 30 per table, frame 45
			// and numData 1 give null.
			if (num_frame / num_frame_per_ColorToDepthTable_CSV == numData){
				return null;
			}

			int read_number_frame = (int)(num_frame / num_frame_per_ColorToDepthTable_CSV);
			try
			{
				long readPosition = listFilePosition_CSV_ColorToDepthTable[read_number_frame];
				fs_CSV_ColorToDepthTable.Seek(readPosition, System.IO.SeekOrigin.Begin);
				BinaryFormatter fm = new BinaryFormatter();
				fm.Binder = new Lib.RecordingFileBinder();
				// Both formats are LZ4-unwrapped first; the version only decides how the unwrapped
				// bytes are read.
				byte[] bytes = LZ4Codec.Unwrap((byte[])fm.Deserialize(fs_CSV_ColorToDepthTable));

				Dictionary<int, PointF> dic;
				if (version_ColorToDepth_CSV < 4)//以前の形式
				{
					dic = (Dictionary<int, PointF>)BodyFile.ByteArrayToObject(bytes);
				}
				else
				{
				    dic = ByteArray_TO_ColorToDepthArrayChanges(bytes);
				}

				// Starting from a copy of the base means the cached base table is never modified
				// by a diff.
				DepthSpacePoint[] colorToDepthTable = new DepthSpacePoint[colorToDepthMappingArray_Base_CSV.Length];
				colorToDepthMappingArray_Base_CSV.CopyTo(colorToDepthTable, 0);
				// Each key sets three consecutive entries starting at the key, and keys not
				// divisible by 3 are applied too. A key within two entries of the end throws; the
				// catch logs it, sets numData to -1 and returns null.
				foreach (KeyValuePair<int, PointF> item in dic)
				{
					//ここでほぼ時間が掛かってる
					colorToDepthTable[item.Key + 0].X = item.Value.X;
					colorToDepthTable[item.Key + 0].Y = item.Value.Y;

					colorToDepthTable[item.Key + 1].X = item.Value.X;
					colorToDepthTable[item.Key + 1].Y = item.Value.Y;

					colorToDepthTable[item.Key + 2].X = item.Value.X;
					colorToDepthTable[item.Key + 2].Y = item.Value.Y;
				}

				// numData advances only after a successful rebuild, so a failure forces the next
				// call to read again.
				numData = read_number_frame; //現在位置更新
				return colorToDepthTable;
			}catch(Exception e){
				LogOut.Write(e, LogOut.LogLevel.Normal);

				numData = -1;
				return null;
			}
		}

		public static void Close_CSV_ColorToDepthTable()
		{
			// Releases the base table and index and closes the stream; each step is skipped when
			// its target is already null.
			colorToDepthMappingArray_Base_CSV = null;
			if (listFilePosition_CSV_ColorToDepthTable != null)
			{
				listFilePosition_CSV_ColorToDepthTable.Clear();
			}
			
			if (fs_CSV_ColorToDepthTable != null)
			{
				fs_CSV_ColorToDepthTable.Close();
				fs_CSV_ColorToDepthTable.Dispose();
				fs_CSV_ColorToDepthTable = null;
			}
		}

		// ----------------------------------------------------------------
		// ColorToDepthデーター
		// ----------------------------------------------------------------
		private static byte[] ColorToDepthArrayChanges_TO_ByteArray(Dictionary<int, PointF> dic)
		{
			// Three floats per change: key, X, Y. Float keys are exact only up to 16,777,216, so
			// larger indices would not round-trip.
			float[] tmp = new float[dic.Count * 3];

			//添付ファイルに記録
			long addCounter = 0;
			foreach (KeyValuePair<int, PointF> item in dic)
			{
				tmp[addCounter++] = item.Key;
				tmp[addCounter++] = item.Value.X;
				tmp[addCounter++] = item.Value.Y;
			}
			//byte配列化
			byte[] bytes = new byte[tmp.Length * 4];
			// Byte length is four times the float count; for example, two changes give 6 floats
			// and 24 bytes.
			Buffer.BlockCopy(tmp, 0, bytes, 0, bytes.Length);

			return bytes;
		}

		private static Dictionary<int, PointF> ByteArray_TO_ColorToDepthArrayChanges(byte[] byteArray)
		{
			Dictionary<int, PointF> dic = new Dictionary<int, PointF>();
			// Each entry takes 12 bytes, and trailing bytes that do not fill an entry are ignored;
			// 36 bytes give 3 entries.
			int wLoopCount = byteArray.Length / 4 / 3;
			for (int i = 0; i < wLoopCount; i++)
			{
				float buffKey = BitConverter.ToSingle(byteArray, (i * 3 + 0) * 4);//byte[] → float に変換
				float buffX = BitConverter.ToSingle(byteArray, (i * 3 + 1) * 4);//byte[] → float に変換
				float buffY = BitConverter.ToSingle(byteArray, (i * 3 + 2) * 4);//byte[] → float に変換
				// Add throws on a repeated key. Records from ColorToDepthArrayChanges_TO_ByteArray
				// have unique keys because they come from a dictionary.
				dic.Add((int)buffKey, new PointF() { X = buffX, Y = buffY});
			}
			return dic;
		}
	}
}
