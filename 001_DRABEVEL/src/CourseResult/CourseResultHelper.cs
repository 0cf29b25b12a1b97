using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// 記録済みコースの“コース結果”画面を開く・閉じる・更新するための共通処理。
    /// 結果画面のクラスは "CourseResult_" + コース名 で見つける。
    /// </summary>
    public static class CourseResultHelper
    {
        /// <summary>コース結果を表示している間 true。</summary>
        public static bool MODO_COURSE_RESULT = false;
        /// <summary>結果画面を作成している間 true（計測画面の描画を止めるのに使う）。</summary>
        public static bool CreatingCourseResultScreen = false;
        /// <summary>表示中の結果画面。</summary>
        public static Window myCourseResult = null;
        /// <summary>結果画面から開いた評価入力ダイアログ。</summary>
        public static Window EvaluationDialog = null;
        /// <summary>プレイヤー１に読み込んでいる種目フォルダの番号（未選択は -1）。</summary>
        public static int SelectedItem = -1;
        /// <summary>プレイヤーへ渡すコースの表題（コース表題 + 記録日時）。</summary>
        public static string CourseResult_title = "";
        /// <summary>表示中のコースの設定（Course.xml）。</summary>
        public static MenuCourseXml ShowCourseXml = null;
        /// <summary>表示中のコースフォルダに記録されたコース情報。</summary>
        public static Lib.RecordedCourseInfoXml RecordedCourseInfo = new Lib.RecordedCourseInfoXml();

        /// <summary>
        /// Stays empty until Show_CourseResult finds a course. Reopen and GetMeasurementDataFolder
        /// treat an empty value as no course shown.
        /// </summary>
        private static string courseFolderPath = "";

        public static string GetCourseFolderPath { get { return courseFolderPath; } }

        /// <summary>コースフォルダ名の先頭２１文字（記録日時）。</summary>
        public static string GetCourseFolderName
        {
            get
            {
                // A path ending in a separator gives an empty name here. That leaves the title
                // suffix empty and makes the age lookup return -1.
                string name = Path.GetFileName(courseFolderPath ?? "");
                // Only the first 21 characters are kept, so a 30-character name yields its first
                // 21 and a shorter name comes back whole. The first 8 must read as yyyyMMdd for
                // GetPatientYearsAtRecordedTime.
                return name.Length >= 21 ? name.Substring(0, 21) : name;
            }
        }

        #region 表示・終了

        /// <summary>
        /// コースフォルダの結果画面を開く。プレイヤー１には最初の（スキップしていない）種目を読み込む。
        /// </summary>
        public static void Show_CourseResult(string folderCoursePath, bool justAfterCourseExecution)
        {
            try
            {
                // Closing first keeps at most one result window and evaluation dialog open, and it
                // resets SelectedItem to -1.
                if (MODO_COURSE_RESULT) Close_CourseResult();

                // If no course settings are found, this returns before any shared state changes,
                // but any earlier screen has already been closed above.
                MenuCourseXml courseXml = Get_CourseXmlInfo(folderCoursePath);
                if (courseXml == null)
                {
                    LogOut.WriteLine("コース結果：コース情報がありません " + folderCoursePath, LogOut.LogLevel.Normal);
                    return;
                }

                courseFolderPath = folderCoursePath;
                ShowCourseXml = courseXml;
                // A fresh instance is made so nothing read for an earlier course carries over.
                RecordedCourseInfo = new Lib.RecordedCourseInfoXml();
                RecordedCourseInfo.Read(folderCoursePath);
                // GetCourseFolderName reads courseFolderPath, so the assignment above must come
                // first.
                CourseResult_title = courseXml.courseInfo.CourseTitle + " " + GetCourseFolderName;
                MODO_COURSE_RESULT = true;

                // SelectedItem is an index into this array. GetMeasurementDataFolder and
                // GetTrainingHeader list the folders again and rely on getting the same order.
                string[] contents = Directory.GetDirectories(folderCoursePath);
                for (int i = 0; i < contents.Length; i++)
                {
                    // Folders holding a SKIP file are passed over. If every folder has one,
                    // nothing goes to the player and SelectedItem keeps its previous value.
                    if (File.Exists(Path.Combine(contents[i], "SKIP"))) continue;
                    SelectedItem = i;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(contents[i], CourseResult_title);
                    break;
                }

                // If no screen class matches, myCourseResult is null while MODO_COURSE_RESULT
                // stays true, and Refresh_CurseResult then does nothing.
                ShowResultScreen(courseXml.courseInfo.CourseName, folderCoursePath, out myCourseResult, false, justAfterCourseExecution);
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// コース名に対応する結果画面を作成して表示する。対応する画面がなければ null。
        /// </summary>
        public static void ShowResultScreen(string courseName, string folderCoursePath, out Window courseResult, bool refreshScore, bool justAfterCourseExecution)
        {
            // This is set before the first return, so every early exit hands back null.
            courseResult = null;
            if (string.IsNullOrEmpty(courseName)) return;

            string className = "CourseResult_" + courseName;
            // ADL運動機能計測は NEDO002 のときだけ全項目版、それ以外は歩行のみ版。
            if (courseName == "ADL運動機能計測" && (ShowCourseXml == null || ShowCourseXml.courseInfo.CourseID != "NEDO002"))
                className += "_OnlyGait";

            // The lookups run in order and the first type found wins: this namespace, then a
            // namespace named after the class, then DRABEVEL.
            Type type = typeof(CourseResultHelper).Assembly.GetType(typeof(CourseResultHelper).Namespace + "." + className);
            // 専用フォルダの結果画面は同名の名前空間にある（例：CourseResult_ADLアウトカム評価コース）。
            if (type == null) type = typeof(CourseResultHelper).Assembly.GetType(typeof(CourseResultHelper).Namespace + "." + className + "." + className);
            // src 直下の結果画面は DRABEVEL 名前空間にある（例：CourseResult_RealLine, CourseResult_SFBBS）。
            if (type == null) type = typeof(CourseResultHelper).Assembly.GetType("DRABEVEL." + className);
            // The type must derive from Window, because the object built below is cast to Window.
            if (type == null || !typeof(Window).IsAssignableFrom(type))
            {
                LogOut.WriteLine("コース結果：結果画面がありません " + className, LogOut.LogLevel.Normal);
                return;
            }

            // Constructors are tried in the order reflection returns them. The first one whose
            // parameters can all be filled is used. Its first parameter must be a string, and it
            // receives the course folder.
            foreach (ConstructorInfo ctor in type.GetConstructors())
            {
                ParameterInfo[] ps = ctor.GetParameters();
                if (ps.Length == 0 || ps[0].ParameterType != typeof(string)) continue;

                object[] args = new object[ps.Length];
                args[0] = folderCoursePath;
                bool usable = true;
                for (int p = 1; p < ps.Length && usable; p++)
                {
                    // Later parameters are matched by name, and some also by type, not by
                    // position. For example, (string path, bool refreshScore, string title)
                    // receives the folder, refreshScore and CourseResult_title. The recorded
                    // version is used before the installed one. A Type_Side parameter becomes
                    // Right when the first line of Comment.txt contains "_右", and Left otherwise,
                    // even when the file does not exist. Any other parameter needs a default
                    // value, or the constructor is skipped.
                    if (ps[p].Name == "refreshScore") args[p] = refreshScore;
                    else if (ps[p].Name == "isJustAfterCourseExecution") args[p] = justAfterCourseExecution;
                    else if (ps[p].Name == "title" && ps[p].ParameterType == typeof(string)) args[p] = CourseResult_title;
                    else if (ps[p].Name == "version" && ps[p].ParameterType == typeof(byte))
                        args[p] = (byte)(RecordedCourseInfo.InfoXml != null ? RecordedCourseInfo.InfoXml.Version : ShowCourseXml.courseInfo.Version);
                    else if (ps[p].ParameterType == typeof(CourseResult_乳がんコース.Type_Side))
                        args[p] = (ReadBracketedFirstLine(Path.Combine(folderCoursePath, "Comment.txt")) ?? "").Contains("_右") ? CourseResult_乳がんコース.Type_Side.Right : CourseResult_乳がんコース.Type_Side.Left;
                    else if (ps[p].HasDefaultValue) args[p] = ps[p].DefaultValue;
                    else usable = false;
                }
                if (!usable) continue;

                courseResult = (Window)ctor.Invoke(args);
                // Owner is set before Show, so the result window stays above the main window and
                // closes with it.
                courseResult.Owner = MainWindow.myMainWindows;
                courseResult.Show();
                return;
            }
        }

        /// <summary>
        /// コース結果の表示を終える。
        /// </summary>
        public static void Close_CourseResult()
        {
            // The flags are cleared first, so they are reset even if closing a window throws.
            MODO_COURSE_RESULT = false;
            SelectedItem = -1;

            if (EvaluationDialog != null)
            {
                try { EvaluationDialog.Close(); } catch (Exception ex) { LogOut.Write(ex, LogOut.LogLevel.Debug); }
                EvaluationDialog = null;
            }

            // The field is cleared before closing, so it is null afterwards whatever Close does.
            Window window = myCourseResult;
            myCourseResult = null;
            if (window != null)
            {
                // Dispatcher.Invoke runs the close on the window's own thread, so this may be
                // called from another thread. Only a window that is still loaded is closed.
                try { window.Dispatcher.Invoke(() => { if (window.IsLoaded) window.Close(); }); }
                catch (Exception ex) { LogOut.Write(ex, LogOut.LogLevel.Debug); }
            }
        }

        /// <summary>
        /// 結果画面を作り直して採点をやり直す。
        /// </summary>
        public static void Refresh_ResultScreenAndScore()
        {
            Reopen(true);
        }

        /// <summary>
        /// 評価の入力後、開いている結果画面を作り直す。
        /// </summary>
        public static void Refresh_CurseResult()
        {
            if (MODO_COURSE_RESULT && myCourseResult != null) Reopen(false);
        }

        /// <summary>
        /// Both refresh paths pass false for justAfterCourseExecution.
        /// </summary>
        private static void Reopen(bool refreshScore)
        {
            if (ShowCourseXml == null || string.IsNullOrEmpty(courseFolderPath)) return;

            // This closes the old window directly, without the dispatcher, so it has to run on
            // that window's thread.
            Window old = myCourseResult;
            myCourseResult = null;
            if (old != null) old.Close();

            ShowResultScreen(ShowCourseXml.courseInfo.CourseName, courseFolderPath, out myCourseResult, refreshScore, false);
        }

        #endregion

        #region コース・種目の情報

        /// <summary>
        /// 記録済みコースフォルダからコース設定を読む。わからないときは null。
        /// </summary>
        public static MenuCourseXml Get_CourseXmlInfo(string folderCoursePath)
        {
            string coursePath = null;

            var recorded = new Lib.RecordedCourseInfoXml();
            // CourseID is read only when Read reports success. An empty ID falls through to the
            // Comment.txt lookup.
            if (recorded.Read(folderCoursePath) && !string.IsNullOrEmpty(recorded.InfoXml.CourseID))
                coursePath = WorkSpace_View_Menu.GetCuorsePath_FromID(recorded.InfoXml.CourseID);

            // 古い記録はコメントの１行目 "[コース名]" からコースを探す。
            if (coursePath == null)
            {
                string name = ReadBracketedFirstLine(Path.Combine(folderCoursePath, "Comment.txt"));
                if (!string.IsNullOrEmpty(name)) coursePath = WorkSpace_View_Menu.GetCuorsePath(name);
            }

            // A course found by ID or by name still gives null when its folder has no Course.xml.
            if (coursePath == null || !File.Exists(Path.Combine(coursePath, "Course.xml"))) return null;
            return new MenuCourseXml(Path.Combine(coursePath, "Course.xml"));
        }

        /// <summary>
        /// 表示中のコースフォルダに記録したコース情報のバージョンを、インストールされているコースの
        /// バージョンに書き換える。書き換えたら true。
        /// </summary>
        public static bool UpgradeRecordedCourseVersion()
        {
            try
            {
                if (ShowCourseXml == null || RecordedCourseInfo.InfoXml == null) return false;
                var info = RecordedCourseInfo.InfoXml;
                // Only the version changes; the recorded ID and title are written back as they
                // are.
                RecordedCourseInfo.Write(courseFolderPath, info.CourseID, info.CourseTitle, ShowCourseXml.courseInfo.Version);
                return true;
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                return false;
            }
        }

        /// <summary>
        /// 種目フォルダ（または中のファイル）のコメントから種目の表題を取る。
        /// </summary>
        public static string GetTrainingHeader(string folderPath, CourseXml courseInfo)
        {
            // A path that is not an existing directory, whether a file or a path that does not
            // exist, is treated as a file, and its parent is used.
            string folder = Directory.Exists(folderPath) ? folderPath : Path.GetDirectoryName(folderPath);
            string header = ReadBracketedFirstLine(Path.Combine(folder, "Comment.txt"));
            if (string.IsNullOrEmpty(header) && courseInfo != null)
            {
                // The fallback uses the folder's position among its siblings. Array.IndexOf needs
                // an exact string match, so a path written differently gives -1 and an empty
                // header.
                string[] contents = Directory.GetDirectories(Path.GetDirectoryName(folder));
                header = GetTraningHeaderFromIndex(Array.IndexOf(contents, folder), courseInfo);
            }
            return header ?? "";
        }

        /// <summary>
        /// 種目フォルダの番号に当たるコース項目の表題。
        /// </summary>
        public static string GetTraningHeaderFromIndex(int folderIndex, CourseXml courseInfo)
        {
            // GetItemIndex returns -1 for a bad index or a null course, and the header is then
            // empty.
            int item = GetItemIndex(folderIndex, courseInfo);
            return item < 0 ? "" : courseInfo.CourseItems[item].Header;
        }

        /// <summary>
        /// プレイヤーに読み込んでいる種目のトレーニング名。わからないときは null。
        /// </summary>
        public static string Get_CurrentTraningName()
        {
            if (ShowCourseXml == null) return null;
            int item = GetItemIndex(SelectedItem, ShowCourseXml.courseInfo);
            return item < 0 ? null : ShowCourseXml.courseInfo.CourseItems[item].Name;
        }

        /// <summary>
        /// コース項目の番号（１から）に当たる種目フォルダの番号。
        /// フォルダを作らない "CheckBefore-Training" 項目は数えない。
        /// </summary>
        public static int GetFileIndex(int itemNumber)
        {
            // Example: with items [CheckBefore-Training, A, B], itemNumber 3 counts only A and
            // gives folder 1, which is B's folder. An itemNumber of 1 or less gives 0.
            // ShowCourseXml must already be set.
            int folderIndex = 0;
            var items = ShowCourseXml.courseInfo.CourseItems;
            for (int i = 0; i < itemNumber - 1 && i < items.Count; i++)
                if (items[i].Type != "CheckBefore-Training") folderIndex++;
            return folderIndex;
        }

        /// <summary>
        /// This is the inverse of GetFileIndex. With items [CheckBefore-Training, A, B], folder 1
        /// maps to item 2 (B). A folder index past the last folder gives -1.
        /// </summary>
        private static int GetItemIndex(int folderIndex, CourseXml courseInfo)
        {
            if (folderIndex < 0 || courseInfo == null) return -1;
            int folder = -1;
            for (int i = 0; i < courseInfo.CourseItems.Count; i++)
            {
                if (courseInfo.CourseItems[i].Type == "CheckBefore-Training") continue;
                if (++folder == folderIndex) return i;
            }
            return -1;
        }

        /// <summary>
        /// プレイヤーに読み込んでいる種目のフォルダ（未選択なら最初の種目）。コースを表示していなければ ""。
        /// </summary>
        public static string GetMeasurementDataFolder()
        {
            if (string.IsNullOrEmpty(courseFolderPath) || !Directory.Exists(courseFolderPath)) return "";
            string[] contents = Directory.GetDirectories(courseFolderPath);
            if (contents.Length == 0) return courseFolderPath;
            // A SelectedItem out of range, including -1, falls back to the first folder. With no
            // subfolders, the course folder itself was returned above.
            return contents[(SelectedItem >= 0 && SelectedItem < contents.Length) ? SelectedItem : 0];
        }

        /// <summary>
        /// 記録時に書いた Info.txt（KINECT ID、バージョン、地域、PC名の順）を読む。
        /// </summary>
        public static void GetInfoFromInfoFile(out string kinectID, out string versionNumber, out string region, out string pcName)
        {
            // The four values start as empty strings. A file that does not exist, or one with
            // fewer lines, leaves the rest empty, and lines past the fourth are ignored.
            string[] values = new string[4] { "", "", "", "" };
            string folder = GetMeasurementDataFolder();
            string path = folder == "" ? "" : Path.Combine(folder, "Info.txt");
            if (path != "" && File.Exists(path))
            {
                string[] lines = File.ReadAllLines(path);
                for (int i = 0; i < values.Length && i < lines.Length; i++)
                {
                    // Only the first colon splits the line, so "Version: 1:2" gives "1:2". A line
                    // without a colon is used whole, after trimming.
                    int colon = lines[i].IndexOf(':');
                    values[i] = colon < 0 ? lines[i].Trim() : lines[i].Substring(colon + 1).Trim();
                }
            }
            kinectID = values[0];
            versionNumber = values[1];
            region = values[2];
            pcName = values[3];
        }

        /// <summary>
        /// 記録日（コースフォルダ名の yyyyMMdd）時点の患者の年齢。わからないときは -1。
        /// </summary>
        public static int GetPatientYearsAtRecordedTime()
        {
            DateTime birth = WorkSpace.myPatient.Birth;
            DateTime recorded;
            // A birth date of DateTime.MinValue is treated as unknown and gives -1. So does a
            // folder name shorter than 8 characters or one that does not start with yyyyMMdd.
            if (birth == DateTime.MinValue || GetCourseFolderName.Length < 8 ||
                !DateTime.TryParseExact(GetCourseFolderName.Substring(0, 8), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out recorded))
                return -1;

            return HpgMath.GetAge(recorded, birth);
        }

        private static string ReadBracketedFirstLine(string path)
        {
            if (!File.Exists(path)) return null;
            // Only the first line is read. A file that does not exist gives null, and an empty
            // file gives an empty string.
            string line = File.ReadLines(path).FirstOrDefault() ?? "";
            // The text between the first '[' and the first ']' is returned untrimmed, so "[Walk]
            // note" gives "Walk". Without such a pair, including when ']' comes first, the whole
            // line is returned trimmed.
            int open = line.IndexOf('['), close = line.IndexOf(']');
            return (open >= 0 && close > open) ? line.Substring(open + 1, close - open - 1) : line.Trim();
        }

        #endregion

        #region 出力制御情報

        /// <summary>
        /// 種目フォルダの結果を作った時点の再生範囲を保存する。
        /// </summary>
        public static void Write_CourseResultControlInfo(string path)
        {
            WriteFrameState(path, "CourseResultControlInfo.info",
                WorkSpace.workSpace_playerControl1.startFrame, WorkSpace.workSpace_playerControl1.endFrame);
        }

        /// <summary>
        /// 保存した結果の再生範囲が記録ファイルの範囲と同じなら true。
        /// </summary>
        public static bool Check_CourseResultControlInfo(string path)
        {
            // This returns false when either file is absent, so a result that was never saved
            // counts as changed.
            return SameFrameState(path, "CourseResultControlInfo.info");
        }

        /// <summary>
        /// PDFの自動出力が必要（いずれかの種目が前回の出力から変わった、または未出力）なら true。
        /// </summary>
        public static bool Check_PdfOutputControlInfo(string[] folderCoursePath_Content)
        {
            foreach (string path in folderCoursePath_Content)
            {
                // SKIP folders are ignored. An empty array, or one in which every folder is
                // skipped, gives false.
                if (File.Exists(Path.Combine(path, "SKIP"))) continue;
                if (!SameFrameState(path, "PdfOutputControlInfo.info")) return true;
            }
            return false;
        }

        /// <summary>
        /// PDFを出力した時点の各種目の範囲を保存する。
        /// </summary>
        public static void Save_PdfOutputControlInfo(string[] folderCoursePath_Content)
        {
            // Unlike the check, this does not exclude SKIP folders; it skips only folders without
            // FileState.info.
            foreach (string path in folderCoursePath_Content)
            {
                string fileState = Path.Combine(path, "FileState.info");
                if (!File.Exists(fileState)) continue;
                var state = new FileStateSave(fileState);
                WriteFrameState(path, "PdfOutputControlInfo.info", state.fileStateInfo.Start_Frame, state.fileStateInfo.End_Frame);
            }
        }

        /// <summary>
        /// Errors are logged and not passed on to the caller.
        /// </summary>
        private static void WriteFrameState(string path, string fileName, long startFrame, long endFrame)
        {
            try
            {
                var info = new FileStateSave(Path.Combine(path, fileName));
                info.fileStateInfo.Start_Frame = startFrame;
                info.fileStateInfo.End_Frame = endFrame;
                info.Save();
            }
            catch (Exception e)
            {
                LogOut.Write(e);
            }
        }

        private static bool SameFrameState(string path, string fileName)
        {
            string fileState = Path.Combine(path, "FileState.info"), saved = Path.Combine(path, fileName);
            if (!File.Exists(fileState) || !File.Exists(saved)) return false;
            var a = new FileStateSave(fileState);
            var b = new FileStateSave(saved);
            // Both the start frame and the end frame must match; if either differs, the result
            // counts as changed.
            return a.fileStateInfo.Start_Frame == b.fileStateInfo.Start_Frame && a.fileStateInfo.End_Frame == b.fileStateInfo.End_Frame;
        }

        #endregion

        #region 帳票の出力

        /// <summary>
        /// WindowsForms のグラフを WPF の画像にする。
        /// </summary>
        public static BitmapImage WinFormChart_To_BitmapImage(System.Windows.Forms.DataVisualization.Charting.Chart chart)
        {
            using (var stream = new MemoryStream())
            {
                chart.SaveImage(stream, System.Windows.Forms.DataVisualization.Charting.ChartImageFormat.Png);
                // After SaveImage the stream sits at its end, so it is rewound before decoding.
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes during EndInit, so the image stays usable after the using block
                // disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                // Freezing makes the image read-only and usable from other threads.
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// 出力ファイル名の共通部分：記録日時_出力日時_コース名_s患者コード
        /// </summary>
        private static string OutputFileName(string kind, DateTime exportTime)
        {
            // The milliseconds in the export time keep two exports made in the same second apart.
            // The kind sits between the course name and "_s" plus the patient code.
            string name = GetCourseFolderName + "_" + exportTime.ToString("yyyyMMdd-HH-mm-ss-fff") + "_" +
                (ShowCourseXml != null ? ShowCourseXml.courseInfo.CourseName : "") + "_" + kind + "_s" + WorkSpace.myPatient.Code;
            // Characters not allowed in file names, from any part of the name, become '_'.
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return name;
        }

        /// <summary>
        /// 帳票のCSVを設定された自動出力フォルダへコピーする。フォルダ未設定なら何もしない。
        /// </summary>
        public static void AutoOutput_ReportCsv(string csvFilePath, string kind, DateTime exportTime)
        {
            try
            {
                // Course ID PHRO001 reads its folder from a separate setting file. An empty
                // directory means output is not configured.
                string dir = Lib.CSV_Output.GetCsvOutputDirectory(ShowCourseXml.courseInfo.CourseID == "PHRO001" ? "DRABEVEL_SWE_CSV_OutputFolderPath.txt" : "DRABEVEL_CSV_OutputFolderPath.txt");
                if (dir == "" || !File.Exists(csvFilePath)) return;
                File.Copy(csvFilePath, Path.Combine(dir, OutputFileName(kind, exportTime) + ".csv"), true);
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// 帳票の各ページを画像にして、設定されたPDF出力フォルダへ１つのPDFとして書く。
        /// 出力日時を返す（CSVの自動出力でも同じ日時を使う）。
        /// </summary>
        public static DateTime CreateCoursePDF(List<Visual> pages, bool isDispAni = true)
        {
            // The time is taken before the try, so the same value is returned on success, early
            // return or error, and the CSV export can share it.
            DateTime exportTime = DateTime.Now;
            try
            {
                bool errorShown;
                string dir = Lib.PDFOutput.GetPdfOutputDirectory(out errorShown);
                // With no folder or no pages, nothing is written, but the time is still returned.
                if (dir == "" || pages == null || pages.Count == 0) return exportTime;

                string path = Path.Combine(dir, OutputFileName("REPORT", exportTime) + ".pdf");
                Lib.PDFOutput.WriteImagesPdf(path, pages);

                if (isDispAni)
                    new AlertDialog("PDF", path, AlertDialog.typeButton.OK, false).ShowDialog();
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
            return exportTime;
        }

        #endregion
    }
}
