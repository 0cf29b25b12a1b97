/*
 * Copies per-measurement Kinect CSV files from a course data folder into an export folder named in
 * a settings text file. Each copy is renamed with course, training, patient, sensor, app version
 * and machine identifiers. CSV_Save and CSV2_Save are the entry points. Each one checks that a
 * course is executing or that this is a re-export, then matches the course event ID against
 * hard-coded lists, resolves the output folder and walks every measurement subfolder.
 * GenerateFileName takes its values either from the result-viewer state (re-export) or from the
 * live course execution state. When CheckIfNeedMergeMarkerInfo matches, OverwriteCsvWithMarkerInfo
 * first rewrites the joints CSV by replaying the recorded body and marker files, with
 * MergeCsvJointLines interleaving marker columns per frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Kinect;
using OpenTK;
using DRABEVEL.CourseResult;
using System.Windows;
using System.IO;

namespace DRABEVEL.Lib
{
    /// <summary>
    /// Only static members and no fields; every method reads shared global state from
    /// CourseExecuteHelper, CourseResultHelper, WorkSpace and MainWindow instead of taking it as
    /// arguments.
    /// </summary>
    class CSV_Output
    {
        /// <summary>
        /// Both folder names must be at least 21 characters long or Substring throws. index is the
        /// measurement folder's position from Directory.GetDirectories and is used directly into
        /// CourseItems, so a folder count larger than the item count throws on live export.
        /// </summary>
        static string GenerateFileName(string courseFolder, string measureFolder, int index, bool isExportAgain)
        {
            // These out values are only used in the re-export branches below; live export reads
            // the running sensor, assembly and machine instead.
            CourseResultHelper.GetInfoFromInfoFile(out string kinectID, out string versionNumber, out string courseID, out string operatingSystem);

            // Only the first 21 characters of the course and measurement folder names are kept as
            // the UUID and timestamp parts.
            string UUID = Path.GetFileName(courseFolder).Substring(0, 21),
                    timestamp = Path.GetFileName(measureFolder).Substring(0, 21),
                    CourseName = isExportAgain ? CourseResultHelper.ShowCourseXml.courseInfo.CourseName : CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseName,
                    training = isExportAgain ? CourseResultHelper.GetTrainingHeader(measureFolder, null) : CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseItems[index].Header,
                    P_code = WorkSpace.myPatient.Code,
                    k_code = isExportAgain ? kinectID : MainWindow.MyKinectDrive.UniqueKinectId,
                    version = isExportAgain ? versionNumber.Replace(".", "") : $"{System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Major}" + $"{System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Minor}" + $"{System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Build}" + $"{System.Reflection.Assembly.GetEntryAssembly().GetName().Version.MinorRevision}",
                    PCid = isExportAgain ? operatingSystem : Environment.MachineName,
                    eventID = isExportAgain ? CourseResult.CourseResultHelper.ShowCourseXml.courseInfo.CourseID : CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseID;   

            // Resulting shape:
            // UUID_timestamp_Course_Training_sPatient_kKinect_aVersion_pPC_Kinect-Csv2.csv.
            string csvFileName = UUID + "_" +
                                timestamp + "_" +
                                CourseName + "_" +
                                training + "_s" +
                                P_code + "_k" +
                                k_code + "_a" +
                                version + "_p" +
                                PCid + "_Kinect-Csv2.csv";

            string csvFileName_WholeVirtualMarker = UUID + "_" +
                                timestamp + "_" +
                                CourseName + "_" +
                                training + "_全仮想マーカー_s" +
                                P_code + "_k" +
                                k_code + "_a" +
                                version + "_p" +
                                PCid + ".csv";


            // Only course PHRO001 gets the whole-virtual-marker name without the Kinect-Csv2
            // suffix; every other ID gets csvFileName.
            if (eventID == "PHRO001")
            {
                return csvFileName_WholeVirtualMarker;
            }
            else
            {
                return csvFileName;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the dialog on the UI thread and blocks the calling thread until
        /// the modal dialog is closed, so an export loop pauses on each error.
        /// </summary>
        static void ShowError(String txt_message)
        {
            Application.Current.Dispatcher.Invoke(
            new Action(delegate () {
                var ret_string = Application.Current.TryFindResource("AutoOutput_Error_Title").ToString();
                AlertDialog alertObj = new AlertDialog(ret_string, txt_message, AlertDialog.typeButton.OK, true);
                alertObj.ShowDialog();
            }));
        }

        #region イベントIDを半固定化でコントロールするブロック
        /// <summary>
        /// Kinect-Csv-****.csv を出力するコースのイベントIDのリストを検証する。
        /// </summary>
        /// <param name="courseID">検証したいコースのイベントID</param>
        /// <returns>真偽値</returns>
        /// <remarks>保守担当者はここを書き換えればいいです</remarks>
        static bool ValidateCourseID_JointsCSV(string courseID)
        {

            // Membership here gates CSV_Save entirely and, together with the marker list,
            // CSV2_Save; matching is exact and case-sensitive, so "WALK009_4T" does not match
            // "WALK009".
            List<string> eventIDs_JointsCSV = new List<string>
            {
                "NEDO001",
                "NEDO002",
                "NEDO002-1",
                "WALK009",
                "WALK009_4T",
                "PHRO001"
            };

            if (eventIDs_JointsCSV.Contains(courseID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Kinect-Csv2-****.csv を出力するコースのイベントIDのリストを検証する。
        /// </summary>
        /// <param name="courseID">検証したいコースのイベントID</param>
        /// <returns>真偽値</returns>
        /// <remarks>保守担当者はここを書き換えればいいです</remarks>
        static bool ValidateCourseID_MarkerCSV(string courseID)
        {
            // As listed this is empty, so the method returns false for every ID and CSV2_Save
            // never copies the marker-only file.
            List<string> eventIDs_MarkerCSV = new List<string>
            {
            };

            if (eventIDs_MarkerCSV.Contains(courseID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 出力CSVについて、マーカー情報も統合する対象のコースか判定する
        /// </summary>
        /// <param name="courseID">検証したいコースのイベントID</param>
        /// <returns>真偽値</returns>
        /// <remarks>保守担当者はここを書き換えればいいです</remarks>
        static bool CheckIfNeedMergeMarkerInfo(string courseID)
        {
            // As listed this is empty, so CSV_Save never calls OverwriteCsvWithMarkerInfo.
            List<string> eventIDs_MarkerCSV = new List<string>
            {
            };

            if (eventIDs_MarkerCSV.Contains(courseID))
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// csvファイルを読み込み、カラム0の値をkeyとして行テキストを格納する
        /// </summary>
        /// <param name="csvFilePath">読み込むcsvファイルのパス</param>
        /// <returns>行情報Dictionary</returns>
        static Dictionary<string, string> LoadCsvJointLines(string csvFilePath)
        {
            // Keys are column 0 text, which the merge code treats as the frame number. A repeated
            // key makes Dictionary.Add throw and aborts the load.
            var csvJointLines = new Dictionary<string, string>();
            using (CsvFileReader csvFileReader = new CsvFileReader(csvFilePath))
            {
                // A single CsvRow is reused for every ReadRow call; only the key and LineText
                // string are kept per row.
                CsvRow csvRow = new CsvRow();
                while (csvFileReader.ReadRow(csvRow))
                {
                    csvJointLines.Add(csvRow[0], csvRow.LineText);
                }
            }
            return csvJointLines;
        }

        /// <summary>
        /// フレーム数とCsvJointLinesのkeyの値が一致しないときに、前フレーム終了カウントから現フレーム数までCsvJointLinesを探索して、
        /// 対応するkeyがあればcsvに書き込んでいく
        /// 現フレーム数に対応するkeyがなければ、(空行, findMarker値, kinectBodyId値) でcsvに書く
        /// </summary>
        /// <param name="numFrame">現在のフレーム数</param>
        /// <param name="csvFileWriter">csvを書き込むcsvFileWriter</param>
        /// <param name="mergeFrame">前フレーム終了のカウント値</param>
        /// <param name="csvJointLines">統合するcsvファイルの行情報Dictionary</param>
        /// <param name="isForAddMarkers">csvのJoint情報にMaker情報を付加するか</param>
        static void MergeCsvJointLines(long numFrame, CsvFileWriter csvFileWriter, ref long mergeFrame, Dictionary<string, string> csvJointLines, bool isForAddMarkers = true)
        {
            //前フレームまで終了していても、現フレームを書き込むためのカウント値
            //フレームは1から始まっているので+1
            for (long currentFrame = mergeFrame + 1; currentFrame <= numFrame; currentFrame++)
            {
                // Example: mergeFrame = -1, numFrame = 3, keys "0","1","3". Frames 0 and 1 are
                // written as full lines, frame 2 writes nothing, and frame 3 is written with a
                // trailing comma and no newline so the marker columns continue on the same line.
                var textFrame = currentFrame.ToString();
                if (csvJointLines.ContainsKey(textFrame))
                {
                    if ((currentFrame == numFrame) && isForAddMarkers)
                    {
                        //書き込むフレームカウント数が現フレームカウント数で、かつマーカー情報を書き込む予定なら
                        //csvの文末に  ,  を書き込んで
                        csvFileWriter.Write(csvJointLines[textFrame] + ",");

                        //マーカー情報はcsvFileWriter側で書き込むこと
                        continue;
                    }
                    else
                    {
                        //違うなら、改行して書き込む
                        csvFileWriter.WriteLine(csvJointLines[textFrame]);
                        continue;
                    }



                }
                else if (currentFrame == numFrame && isForAddMarkers)
                {
                    //書き込み済みが現フレームのkeyが対応なしでなおかつマーカー情報を書き込む予定なら
                    //keyをカラム0にして 空行, findMarker値, kinectBodyId値 をcsvに書き込む
                    var nullStr = ",,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,";
                    // The frame number plus a long run of commas stands in for the empty joint
                    // columns, so the marker columns that follow still land in the same column
                    // positions as on rows with joint data.
                    csvFileWriter.Write(textFrame + nullStr);
                }

                //書き込み済みが現フレームのkeyが対応なしでなおかつマーカー情報を書き込まない予定なら
                //起こりえない

            }

            // Records how far joint lines have been emitted so the next call resumes at numFrame +
            // 1 and no line is written twice.
            mergeFrame = numFrame;
        }
        /// <summary>
        /// Rewrites csvFilePath in place from the first .kb and .km files in its folder. With
        /// keep_csvInfo true, the original joint lines are interleaved with marker columns on
        /// frames that have markers. With false, the file ends up holding only marker rows, each
        /// starting with its frame number.
        /// </summary>
        static void OverwriteCsvWithMarkerInfo(string csvFilePath, bool keep_csvInfo=true)
        {
            var outputDir = Path.GetDirectoryName(csvFilePath);
            var kinectBodyFiles = System.IO.Directory.GetFiles(outputDir, @"Kinect-Body-*.kb");
            var kinectMarkerFiles = System.IO.Directory.GetFiles(outputDir, @"Kinect-Marker-*.km");

            // If either recording is missing, the file is left untouched when keeping joint data,
            // or emptied otherwise.
            if (kinectBodyFiles.Length == 0 || kinectMarkerFiles.Length == 0)
            {
                if (!keep_csvInfo)
                {
                    //keep_csvInfoはcsv上に計測結果を残したいかどうか
                    //マーカー情報を追加したcsv2だけ残して 計測結果もあるcsvは消したいので
                    //csvを作ってから空ファイルを作る： .kb  or  .km が意図せず無かった時はからcsv が出来る
                    using (CsvFileWriter csvFileWriter = new CsvFileWriter(csvFilePath))
                    {
                    }
                }
                return;
            }
            // The joint lines are read into memory before the writer below reopens the same path,
            // because the rewritten file is produced from this copy.
            var csvJointLines = keep_csvInfo ? LoadCsvJointLines(csvFilePath) : null;


            //参考にしたのはALFClass.OpenTKBodyOutputClass.Timerのif (IsPlay == true){ // 再生中時のタイマー処理ブロック分岐 } 

            FileStream bStream = null, mStream = null;
            // Both Open calls overwrite this by ref; the marker open runs last, so its version is
            // what both GetFrame calls below use.
            byte majorVersion = 0;  // ファイルのヘッダーに記録されているメジャーバージョン

            List<long> bIndexArray = new List<long>(), mIndexArray = new List<long>();
            SpheresList spheresLisOfMarker = new SpheresList(SpheresList.TypeOfSpheresList.Marker);     // マーカー表示用
            HpgHough hphough = new HpgHough(MainWindow.MyKinectDrive);            // ハフ変換情報のインスタンスを生成

            //kinectBodyFilesの１つ目のindex付きデータを得て、bStreamと得たindex配列、things j:=0てきなやつを現在フレームとして返して貰う
            long numLastBodyFile = BodyFile.PlayFileGeneric_Open(kinectBodyFiles[0], ref bStream, ref bIndexArray, ref majorVersion); // パス,　Streamを戻す変数へのref参照変数、データインデックスへの参照変数、Majorバージョンを戻す変数
            long numLastMarkerFile = BodyFile.PlayFileMarkerGeneric_Open(kinectMarkerFiles[0], ref mStream, ref mIndexArray, ref majorVersion); // パス,　Streamを戻す変数へのref参照変数、データインデックスへの参照変数、Majorバージョンを戻す変数

            using (CsvFileWriter csvFileWriter = new CsvFileWriter(csvFilePath))
            {
            long mergeFrame = -1;

            // The loop is bounded by the marker file's last frame but also indexes bIndexArray
            // with the same frame, so a body file with fewer frames throws out of range.
            for (long currentFrame = 0; currentFrame <= numLastMarkerFile; currentFrame++)
            {

                // 次フレームのデータを得る
                mStream.Seek(mIndexArray[(int)currentFrame], SeekOrigin.Begin);
                // Seeking by index for every frame keeps both streams on the same frame number
                // regardless of how much each GetFrame call reads.
                bStream.Seek(bIndexArray[(int)currentFrame], SeekOrigin.Begin);

                long dataTimeStamp = 0, dataRelativeTimeStamp = 0;
                TimeSpan moduleTimeAboutBodyData = new TimeSpan();
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort bodyCountData = 0;

                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandStates = new List<HandState>(), rightHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                // The body frame is read first because its floorClipPlane is needed to place the
                // markers below; the marker read then overwrites dataTimeStamp.
                BodyFile.PlayFileGeneric_GetFrame(majorVersion, bStream, ref dataTimeStamp, ref dataRelativeTimeStamp, ref moduleTimeAboutBodyData, ref floorClipPlane, ref bodyCountData, joints, leftHandStates, rightHandStates, jointOrientations);
                BodyFile.PlayFileGeneric_GetFrameMarker(majorVersion, ref hphough, mStream, ref dataTimeStamp);

                //マーカー情報のジョイントの球設定
                OpenTK_Body.Charge_NewMarkerValues(ref spheresLisOfMarker, floorClipPlane, hphough);

                // Frames with fewer than two marker spheres produce no row here. Their joint lines
                // are emitted later, with newlines, by the next merge call or the final flush.
                if (spheresLisOfMarker.Count >= 2)
                {
                    //マーカーから取得した値があれば (画面上にマーカー情報があれば)
                    //mergeFrameをMergeCsvJointLinesに引き渡して、処理後の値を返してもらう

                    if (keep_csvInfo) MergeCsvJointLines(currentFrame, csvFileWriter, ref mergeFrame, csvJointLines, true);

                    //マーカー情報を書き込む
                    CsvRow csvRow = new CsvRow();
                    // Each marker adds five columns: MARKERn, Tracked or Inferred, then X, Y, Z.
                    // For example, two markers give ten columns, plus the frame number column when
                    // joint data is not kept.
                    for (int markerId = 0; markerId < spheresLisOfMarker.Count; markerId++)
                    {
                        var isTrackedMarker = (spheresLisOfMarker.GetJointTrakingState(markerId) == SpheresList.Sphere.JointTrackingState.Tracking);
                        var trackedIndex = isTrackedMarker ? "Tracked" : "Inferred";
                        var pos = spheresLisOfMarker.Get_SphereKinectPosition(markerId);
                        // When joint data is kept, the frame number already came from the joint
                        // line written by MergeCsvJointLines, so it is added only in marker-only
                        // mode.
                        if ((markerId == 0) && !keep_csvInfo)
                        {
                            //マーカー情報を書き込む行のカラム0なので、
                            //行データの先頭にだけ「フレーム番号」を書き込む
                            csvRow.Add(currentFrame.ToString());
                        }
                        // column0				1			2				3,4,5
                        //"MARKERid",	inferredOrNot,	Jointの3Dベクトル,	,,
                        csvRow.Add("MARKER" + markerId.ToString());
                        csvRow.Add(trackedIndex);
                        csvRow.Add(pos.X.ToString());
                        csvRow.Add(pos.Y.ToString());
                        csvRow.Add(pos.Z.ToString());
                    }
                    //マーカーが見つかったときにだけ、csvの行に書き込む
                    csvFileWriter.WriteRow(csvRow);
                }
            }

            // Flushes any joint lines after the last marker frame, each on its own line, since
            // isForAddMarkers is false.
            if (keep_csvInfo) MergeCsvJointLines(numLastMarkerFile, csvFileWriter, ref mergeFrame, csvJointLines, false);
            }

        }

        /// <summary>
        /// csv出力先ディレクトリを取得する
        /// </summary>
        /// <param name="settingFileName"></param>
        /// <returns>ディレクトリ "" は無または保存失敗</returns>
        public static string GetCsvOutputDirectory(string settingFileName= "DRABEVEL_CSV_OutputFolderPath.txt")
        {
            // The settings file sits in a "JalraLor" subfolder of the app data folder and its
            // whole text is used as the path, with no trimming, so a trailing newline becomes part
            // of the path.
            string csvOutputDirectory = "";
            var csv_setting_dir = Path.Combine(HpgSettings.m_HpgAppDataFolder, "JalraLor");
            var csv_setting_file = Path.Combine(csv_setting_dir, settingFileName);

            if (File.Exists(csv_setting_file))
            {
                csvOutputDirectory = File.ReadAllText(csv_setting_file);
            }

            // A missing or empty settings file means export is switched off, signalled by "".
            if (string.IsNullOrEmpty(csvOutputDirectory))
            {
                return "";
            }

            if (!Directory.Exists(csvOutputDirectory))
            {
                // A missing output folder is created on demand. If that fails, the error is logged
                // and shown and "" is returned, so the caller skips the export.
                try
                {
                    Directory.CreateDirectory(csvOutputDirectory);
                }
                catch
                {
                    //ディレクトリ作れなかったらエラー表示
                    var message2 = Application.Current.TryFindResource("AutoOutput_Error_Folder").ToString();
                    LogOut.WriteLine(message2, LogOut.LogLevel.Normal);
                    ShowError(message2);

                    return "";
                }
            }

            // The returned path comes from this second read of the settings file, not from the
            // first one.
            if (!File.Exists(csv_setting_file))
            {
                return "";
            }
            csvOutputDirectory = File.ReadAllText(csv_setting_file);

            return csvOutputDirectory;

        }

        /// <summary>
        /// 指定されたディレクトリ下の CSV を再出力
        /// 2018/08/17 時点では、出力済みのものがあったら、上書きしないように細工した
        /// </summary>
        /// <param name="dataCourse_path"></param>
        public static void CSV_Save(string dataCourse_path, bool isExportAgain)
        {

            // Live export runs only while a course is executing; re-export skips that check.
            if (!isExportAgain && !CourseExecuteHelper.courseExecuteActive)
                return;

            var courseID = isExportAgain ? CourseResultHelper.ShowCourseXml.courseInfo.CourseID : CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseID;
            var csv_outputDir = GetCsvOutputDirectory("DRABEVEL_CSV_OutputFolderPath.txt");

            // Only courses in the joints list are exported by this method.
            bool isMatchCourseID = ValidateCourseID_JointsCSV(courseID);

            if (csv_outputDir == "" || !isMatchCourseID)
            {
                return;
            }

            // Each immediate subfolder is one measurement; its position is passed to
            // GenerateFileName as the course item index.
            var measure_dirs = System.IO.Directory.GetDirectories(dataCourse_path);

            for (int measure_dir_index = 0; measure_dir_index < measure_dirs.Length; measure_dir_index++)
            {
                var current_measure_dir = measure_dirs[measure_dir_index];

                var kinectCsvFiles = System.IO.Directory.GetFiles(current_measure_dir, @"Kinect-Csv-*.csv");
                // Folders without a Kinect-Csv-*.csv are skipped; when several match, only the
                // first is used.
                if (kinectCsvFiles.Length == 0)
                {
                    continue;
                }

                try
                {
                    // The marker merge rewrites the source CSV in place before the copy, so the
                    // exported file includes the marker columns.
                    if (CheckIfNeedMergeMarkerInfo(courseID))
                    {
                        //csvにマーカー情報を混ぜたいならば
                        OverwriteCsvWithMarkerInfo(kinectCsvFiles[0]);
                    }

                    var csvFileName = GenerateFileName(dataCourse_path, current_measure_dir, measure_dir_index, isExportAgain);
                    var csvFilePath = Path.Combine(csv_outputDir, csvFileName);

                    // Live export always copies, and File.Copy throws if the target exists, which
                    // lands in the catch below. Re-export silently skips targets that already
                    // exist.
                    if (!isExportAgain || !File.Exists(csvFilePath))
                        System.IO.File.Copy(kinectCsvFiles[0], csvFilePath);

                }
                catch (Exception ex)
                {
                    // Errors are handled per measurement folder, so one failure is logged and
                    // shown and the loop continues with the next folder.
                    var message = Application.Current.TryFindResource("AutoOutput_Error_Output").ToString();
                    LogOut.WriteLine(message, LogOut.LogLevel.Normal);
                    LogOut.Write(ex, LogOut.LogLevel.Normal);
                    ShowError(message);
                }
            }
        }

        /// <summary>
        /// Same flow as CSV_Save but for Kinect-Csv2 files: a joints file and a marker-only file
        /// are each copied under their own export name.
        /// </summary>
        public static void CSV2_Save(string dataCourse_path, bool isExportAgain)
        {

            if (!isExportAgain && !CourseExecuteHelper.courseExecuteActive)
                return;

            var courseID = isExportAgain ? CourseResultHelper.ShowCourseXml.courseInfo.CourseID : CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseID;
            // PHRO001 reads its output folder from a separate settings file, so it can export to a
            // different place than other courses.
            var settingFileName = courseID == "PHRO001" ? "DRABEVEL_SWE_CSV_OutputFolderPath.txt" : "DRABEVEL_CSV_OutputFolderPath.txt";

            var csv_outputDir = GetCsvOutputDirectory(settingFileName);


            bool isMatchCourseID_joints = ValidateCourseID_JointsCSV(courseID);
            bool isMatchCourseID_marker = ValidateCourseID_MarkerCSV(courseID);

            // Proceeds when the ID is in either list; each copy below is then gated by its own
            // list.
            if (csv_outputDir == "" || (!isMatchCourseID_joints && !isMatchCourseID_marker ))
            {
                return;
            }

            var measure_dirs = System.IO.Directory.GetDirectories(dataCourse_path);

            for (int measure_dir_index = 0; measure_dir_index < measure_dirs.Length; measure_dir_index++)
            {
                var current_measure_dir = measure_dirs[measure_dir_index];

                try
                {
                    //ここからcsv2を出力
                    var csvFileName = GenerateFileName(dataCourse_path, current_measure_dir, measure_dir_index, isExportAgain);

                    var csv2Path = new List<string>(System.IO.Directory.GetFiles(current_measure_dir, "Kinect-Csv2-*.csv"));
                    // Nothing is copied unless the folder holds at least two Csv2 files and the
                    // course is in the joints list, so a lone Csv2 file is ignored.
                    if (csv2Path.Count >= 2 && isMatchCourseID_joints)
                    {

                        // Files are split by whether the path contains "_Marker.csv"; Find returns
                        // null when none matches, which the IsNullOrEmpty checks below handle.
                        var csv2Path_nomarker = csv2Path.Find((string _path) => { return !_path.Contains("_Marker.csv"); });
                        var csv2Path_markerOnly = csv2Path.Find((string _path) => { return _path.Contains("_Marker.csv"); });
                        var csvFilePath = Path.Combine(csv_outputDir, csvFileName);


                        //Kinect-Csv-****.csv 相当
                        if (isMatchCourseID_joints && !string.IsNullOrEmpty(csv2Path_nomarker))
                        {
                            // Live export copies without overwrite and throws on an existing
                            // target; re-export skips it.
                            if (!isExportAgain || !File.Exists(csvFilePath))
                                System.IO.File.Copy(csv2Path_nomarker, csvFilePath);
                        }

                        //Kinect-Csv2-****.csv 相当
                        var csvFileName_Marker = csvFileName.Replace(@".csv", @"-Marker.csv");
                        // The marker copy reuses the base name with ".csv" replaced, e.g.
                        // "..._Kinect-Csv2.csv" becomes "..._Kinect-Csv2-Marker.csv".
                        csvFilePath = Path.Combine(csv_outputDir, csvFileName_Marker);
                        // The marker-only file is copied only for courses in the marker list.
                        if (isMatchCourseID_marker && !string.IsNullOrEmpty(csv2Path_markerOnly))
                        {
                            if (!isExportAgain || !File.Exists(csvFilePath))
                                System.IO.File.Copy(csv2Path_markerOnly, csvFilePath);
                        }

                    }



                }
                catch (Exception ex)
                {
                    // As in CSV_Save, a failure in one measurement folder is logged and shown,
                    // then the loop moves on.
                    var message = Application.Current.TryFindResource("AutoOutput_Error_Output").ToString();
                    LogOut.WriteLine(message, LogOut.LogLevel.Normal);
                    LogOut.Write(ex, LogOut.LogLevel.Normal);
                    ShowError(message);
                }
            }
        }

    }
}
