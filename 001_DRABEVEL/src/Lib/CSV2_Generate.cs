/*
 * Builds two derived CSV files for a measurement folder: one with per-frame joint data and one
 * with per-frame marker data, each row stamped with its frame index and the seconds since the
 * first frame. Joint positions come from an existing Kinect-Csv file and an optional body-ID file.
 * Timing and markers are replayed frame by frame from the recorded .kb body and .km marker files.
 * Generate loads both sources and writes one row per replayed frame, looking up joint data by the
 * same index. GenerateAllCSV2 runs this for a folder or its subfolders, and CheckIfExistDataCSV2
 * tests whether the outputs already exist.
 */
using DRABEVEL.Lib;
using Microsoft.Kinect;
using OpenTK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace DRABEVEL.Lib
{
    class CSV2_Generate
    {
        /// <summary>
        /// One position sample held as text that is already formatted for output, so writing a row
        /// only copies strings in the order Status, X, Y, Z.
        /// </summary>
        private struct PointInfo
        {
            public string Status;
            public string X;
            public string Y;
            public string Z;
        }

        /// <summary>
        /// Reads the joint CSV into a map from each row's first cell to one PointInfo per
        /// JointIndex name. Reads the optional body-ID CSV into a map from first cell to second
        /// cell. Dictionary.Add throws on a repeated first cell in either file, and a non-numeric
        /// coordinate makes double.Parse throw.
        /// </summary>
        static void LoadJointInfoFromCsvFiles(string csvFilePath, string bodyIdCsvFilePath, out Dictionary<string, List<PointInfo>> dicCsvJointsInfo, out Dictionary<string, string> dicBodyIdInfo)
        {
            dicCsvJointsInfo = new Dictionary<string, List<PointInfo>>();

            using (var reader = new CsvFileReader(csvFilePath))
            {
                var row = new CsvRow();
                while (reader.ReadRow(row))
                {
                    var jointsInfo = new List<PointInfo>();
                    // Each joint takes five columns after the leading frame cell; the first of the
                    // five is skipped and the next four give status, X, Y and Z. With two joint
                    // names the loop visits columns 1 and 6, reading cells 2-5 and 7-10.
                    var jointCount = Enum.GetNames(typeof(KinectDrive.JointIndex)).Length;
                    for (int column = 1; column < jointCount * 5 + 1; column += 5)
                    {
                        // N3 rounds to three decimals and inserts the current culture's group
                        // separator, so 1234.5678 becomes 1,234.568 under an en-US culture.
                        var pointInfo = new PointInfo
                        {
                            Status = row[column + 1],
                            X = double.Parse(row[column + 2]).ToString("N3"),
                            Y = double.Parse(row[column + 3]).ToString("N3"),
                            Z = double.Parse(row[column + 4]).ToString("N3")
                        };

                        jointsInfo.Add(pointInfo);
                    }

                    dicCsvJointsInfo.Add(row[0], jointsInfo); // Frame番号 X 関節のPointInfo情報リスト
                }
            }

            dicBodyIdInfo = new Dictionary<string, string>();

            // A null path, passed when no body-ID file was found, leaves the map empty, so every
            // BodyID cell is written blank.
            if (bodyIdCsvFilePath != null)
            {
                using (var reader = new CsvFileReader(bodyIdCsvFilePath))
                {
                    var row = new CsvRow();
                    while (reader.ReadRow(row))
                    {
                        // Rows with fewer than two cells are skipped rather than indexed.
                        if (row.Count >= 2)
                        {
                            dicBodyIdInfo.Add(row[0], row[1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replays the first .kb body file and the first .km marker file in the folder. For each
        /// marker frame it returns the body frame's relative time and the marker positions, plus
        /// the largest marker count seen. timeSpanList and markersList each get one entry per loop
        /// pass, so they stay the same length and index-aligned. An empty file match makes the [0]
        /// index throw IndexOutOfRangeException.
        /// </summary>
        static void LoadInfoFromAkiraFiles(string measureDataFolder, out List<TimeSpan> timeSpanList, out int maxNumMarkers, out List<List<PointInfo>> markersList)
        {
            timeSpanList = new List<TimeSpan>();
            maxNumMarkers = 0;
            markersList = new List<List<PointInfo>>();

            var FilesBody = Directory.GetFiles(measureDataFolder, "Kinect-Body-*.kb");
            var FilesMarker = Directory.GetFiles(measureDataFolder, "Kinect-Marker-*.km");

            FileStream bodyFileStream = null;
            FileStream markerFileStream = null;

            // Both Open calls receive this by reference, and every frame read is decoded with
            // whatever value they leave.
            byte compressed = 0;
            List<Int64> FramePositionInFile = new List<Int64>();
            List<Int64> FramePositionInFileMarker = new List<long>();

            // Passed by reference to Charge_NewMarkerValues each frame; its Count afterwards sets
            // how many markers that frame contributes.
            SpheresList currentMarkers = new SpheresList(SpheresList.TypeOfSpheresList.Marker);
            HpgHough hpgHough = new HpgHough(DRABEVEL.MainWindow.MyKinectDrive);


            try
            {
            BodyFile.PlayFileGeneric_Open(FilesBody[0], ref bodyFileStream, ref FramePositionInFile, ref compressed);
            // Returns the marker frame count used as the loop bound; both Open calls also fill the
            // per-frame byte offsets used for seeking.
            Int64 numFrameMarker = BodyFile.PlayFileMarkerGeneric_Open(FilesMarker[0], ref markerFileStream, ref FramePositionInFileMarker, ref compressed);


            // The same index seeks both streams, so body frame n is paired with marker frame n,
            // and FramePositionInFile must hold at least as many offsets as the marker list.
            for (Int64 markerFrameN = 0; markerFrameN <= numFrameMarker; markerFrameN++)
            {
                // フレーム位置を移動
                markerFileStream.Seek(FramePositionInFileMarker[(int)markerFrameN], SeekOrigin.Begin);
                bodyFileStream.Seek(FramePositionInFile[(int)markerFrameN], SeekOrigin.Begin);
                // Receives the frame number read from the body file and hands it on to the marker
                // read.
                long lastFrameN = 0;    // bodyFrameN
                long currentTimeStampMarker = 0;
                TimeSpan relativeTime = TimeSpan.Zero;


                // Body情報を取得
                Microsoft.Kinect.Vector4 floorClipPlane = default(Microsoft.Kinect.Vector4);
                ushort elevationAngle = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandState = new List<HandState>();
                List<HandState> rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                // The body read must come first: it supplies relativeTime and the floor clip plane
                // that Charge_NewMarkerValues uses for this frame's markers.
                BodyFile.PlayFileGeneric_GetFrame(compressed, bodyFileStream, ref lastFrameN,
                    ref currentTimeStampMarker, ref relativeTime, ref floorClipPlane, ref elevationAngle,
                    joints, leftHandState, rightHandState, jointOrientations);

                // Marker情報を取得
                BodyFile.PlayFileGeneric_GetFrameMarker(compressed, ref hpgHough, markerFileStream, ref lastFrameN);

                OpenTK_Body.Charge_NewMarkerValues(ref currentMarkers, floorClipPlane, hpgHough);

                // 現在の相対時刻をリストに追加
                timeSpanList.Add(relativeTime);

                // 現在のMarkerの情報をリストに追加
                List<PointInfo> markerInfo = new List<PointInfo>();
                for (int sphereN = 0; sphereN < currentMarkers.Count; sphereN++)
                {
                    var status = currentMarkers.GetJointTrakingState(sphereN).ToString();
                    var point = currentMarkers.Get_SphereKinectPosition(sphereN);
                    markerInfo.Add(new PointInfo
                    {
                        Status = status,
                        X = point.X.ToString("N3"),
                        Y = point.Y.ToString("N3"),
                        Z = point.Z.ToString("N3")
                    });
                }

                markersList.Add(markerInfo);

                // Tracks the widest frame so the marker header can name enough columns for every
                // row.
                maxNumMarkers = Math.Max(maxNumMarkers, currentMarkers.Count);
            }
            }
            finally
            {
                // Closing in finally releases both files even when an Open, seek or read throws,
                // and the exception still reaches the caller.
                if (bodyFileStream != null) bodyFileStream.Close();
                if (markerFileStream != null) markerFileStream.Close();
            }
        }


        /// <summary>
        /// Generates the two output files from the first Kinect-Csv file in the folder and returns
        /// true, or returns false when there is none. When isCourse is true, a missing CSV is an
        /// error unless the folder holds a file named SKIP.
        /// </summary>
        static bool GenerateForDataFolder(string measureDataFolder, bool isCourse)
        {
            var csvFiles = Directory.GetFiles(measureDataFolder, "Kinect-Csv-*.csv");
            var csvIdFiles = Directory.GetFiles(measureDataFolder, "Kinect-CsvBodyID-*.csv");

            if (csvFiles.Length == 0)
            {
                if (isCourse && (!File.Exists(Path.Combine(measureDataFolder, "SKIP"))))
                {
                    throw new InvalidOperationException("File csv doesn't exist");
                }
                else
                {
                    return false;
                }
            }

            var csvFilePath = csvFiles[0];
            // No body-ID file becomes null, which LoadJointInfoFromCsvFiles treats as no IDs.
            var csvIdFilePath = csvIdFiles.Length == 0 ? null : csvIdFiles[0];

            // Output names come from the input name: Kinect-Csv-A.csv gives Kinect-Csv2-A.csv and
            // Kinect-Csv2-A_Marker.csv in the same folder.
            var csv2FileName = Path.GetFileName(csvFilePath).Replace("-Csv-", "-Csv2-");
            var csv2MarkerFileName = Path.GetFileName(csv2FileName).Replace(".csv", "_Marker.csv");
            var csv2FilePath = Path.Combine(measureDataFolder, csv2FileName);
            var csv2MarkerFilePath = Path.Combine(measureDataFolder, csv2MarkerFileName);

            Generate(measureDataFolder, csvFilePath, csvIdFilePath, csv2FilePath, csv2MarkerFilePath);

            return true;
        }

        /// <summary>
        /// Loads the joint data and the replayed frames, then writes one header and one row per
        /// replayed frame to each file. Both writers are disposed together when the loop ends or
        /// throws.
        /// </summary>
        private static void Generate(string measureDataFolder, string csvFilePath, string bodyIdCsvFilePath, string csv2FilePath, string csv2MarkerFilePath)
        {
            Dictionary<string, List<PointInfo>> dicCsvJointsInfo;
            Dictionary<string, string> dicBodyIdInfo;
            LoadJointInfoFromCsvFiles(csvFilePath, bodyIdCsvFilePath, out dicCsvJointsInfo, out dicBodyIdInfo);

            List<TimeSpan> timeSpanList;
            int maxNumMarkers;
            List<List<PointInfo>> markersList;
            LoadInfoFromAkiraFiles(measureDataFolder, out timeSpanList, out maxNumMarkers, out markersList);

            using (var csv2Writer = new CsvFileWriter(csv2FilePath))
            using (var csv2MarkerWriter = new CsvFileWriter(csv2MarkerFilePath))
            {
                csv2Writer.WriteRow(GenerateRow_JointsCsvHeader());
                csv2MarkerWriter.WriteRow(GenerateRow_MarkerCsvHeader(maxNumMarkers));

                TimeSpan timeStampInitial = TimeSpan.Zero;
                // The replayed frame count decides how many rows are written, not the joint CSV.
                // Joint data is matched by the index as text, so a CSV frame key "5" fills row 5,
                // and a frame missing from the CSV leaves that row with only Frame and Time.
                for (var i = 0; i < timeSpanList.Count; i++)
                {
                    var jointsRow = new CsvRow();
                    var markersRow = new CsvRow();

                    // Times are seconds from the first frame: relative times of 10.000 s and
                    // 10.033 s give 0.000 and 0.033. timeStampInitial is assigned only after row
                    // 0's text is built, which is why row 0 is written as a literal.
                    var timeStamp = (i == 0) ? "0.000" : (timeSpanList[i] - timeStampInitial).TotalSeconds.ToString("N3");
                    if (i == 0) timeStampInitial = timeSpanList[0];

                    jointsRow.Add(i.ToString());
                    markersRow.Add(i.ToString());

                    jointsRow.Add(timeStamp);
                    markersRow.Add(timeStamp);

                    if (dicCsvJointsInfo.ContainsKey(i.ToString()))
                    {
                        // BodyID is written only when the frame has joints, which keeps the joint
                        // cells after it in the header's column positions; a missing ID gives an
                        // empty cell.
                        jointsRow.Add(dicBodyIdInfo.ContainsKey(i.ToString()) ? dicBodyIdInfo[i.ToString()] : "");

                        foreach (var pointInfo in dicCsvJointsInfo[i.ToString()])
                        {
                            WriteInfo(jointsRow, pointInfo.Status, pointInfo.X, pointInfo.Y, pointInfo.Z);
                        }
                    }

                    // Marker rows vary in width with each frame's marker count; a row has no cells
                    // for markers beyond that count.
                    foreach (var pointInfo in markersList[i])
                    {
                        WriteInfo(markersRow, pointInfo.Status, pointInfo.X, pointInfo.Y, pointInfo.Z);
                    }

                    csv2Writer.WriteRow(jointsRow);
                    csv2MarkerWriter.WriteRow(markersRow);
                }
            }
        }

        /// <summary>
        /// Appends four cells in the Status, X, Y, Z order used by both headers.
        /// </summary>
        static void WriteInfo(CsvRow row, string status, string x, string y, string z)
        {
            row.Add(status);
            row.Add(x);
            row.Add(y);
            row.Add(z);
        }

        /// <summary>
        /// Column names follow the JointIndex enum order, the same order LoadJointInfoFromCsvFiles
        /// uses to build each frame's list, so data cell n lines up with header n.
        /// </summary>
        static CsvRow GenerateRow_JointsCsvHeader()
        {
            var row = new CsvRow();

            row.Add("Frame");
            row.Add("Time");
            row.Add("BodyID");

            foreach (var index in Enum.GetNames(typeof(KinectDrive.JointIndex)))
            {
                row.Add(index + "_Status");
                row.Add(index + "_X");
                row.Add(index + "_Y");
                row.Add(index + "_Z");
            }

            return row;
        }

        /// <summary>
        /// Two leading columns plus four per marker: max_markers of 2 gives Frame, Time,
        /// MARKER0_Status to MARKER0_Z and MARKER1_Status to MARKER1_Z, ten cells in all.
        /// </summary>
        static CsvRow GenerateRow_MarkerCsvHeader(int max_markers)
        {
            var row = new CsvRow();

            row.Add("Frame");
            row.Add("Time");

            for (var i = 0; i < max_markers; i++)
            {
                row.Add("MARKER" + i.ToString() + "_Status");
                row.Add("MARKER" + i.ToString() + "_X");
                row.Add("MARKER" + i.ToString() + "_Y");
                row.Add("MARKER" + i.ToString() + "_Z");
            }

            return row;
        }

        /// <summary>
        /// Shows an alert on the UI thread through the application dispatcher; Invoke is
        /// synchronous and ShowDialog is modal, so the caller waits until the user closes the
        /// dialog.
        /// </summary>
        static void ShowError(string txt_message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                string title = Application.Current.TryFindResource("AutoOutput_Error_Title").ToString();
                AlertDialog win = new AlertDialog(title, txt_message, AlertDialog.typeButton.OK, true);
                win.ShowDialog();
            }));
        }

        /// <summary>
        /// Returns true when the folder itself holds at least two Csv2 files, since the pattern
        /// matches both the joint and the _Marker outputs. Otherwise every subfolder without a SKIP
        /// file must hold two. A folder with no subfolders and fewer than two files counts as done.
        /// </summary>
        static public bool CheckIfExistDataCSV2(string measureDataFolder)
        {
            if (Directory.GetFiles(measureDataFolder, "Kinect-Csv2-*.csv").Length >= 2)
            {
                return true;
            }

            foreach (var targetDir in Directory.GetDirectories(measureDataFolder))
            {
                if (!File.Exists(Path.Combine(targetDir, "SKIP")))
                {
                    if(Directory.GetFiles(targetDir, "Kinect-Csv2-*.csv").Length < 2)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tries the folder itself first, without the missing-file error; only when it has no
        /// Kinect-Csv file are its subfolders processed as course folders. A failure in one
        /// subfolder is logged and shown, then the loop moves on to the next.
        /// </summary>
        static public void GenerateAllCSV2(string dataCourse_path)
        {
            var result = GenerateForDataFolder(dataCourse_path, false);
            if (result) return;

            foreach (var targetDir in Directory.GetDirectories(dataCourse_path))
            {
                try
                {
                    result = GenerateForDataFolder(targetDir, true);
                }
                catch (Exception ex)
                {
                    LogOut.Write(ex, LogOut.LogLevel.Normal);
                    var message = "CSV2 Output error. Path: " + targetDir;
                    LogOut.WriteLine(message, LogOut.LogLevel.Normal);
                    ShowError(message);
                }
            }
        }
    }
}
