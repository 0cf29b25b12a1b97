/*
 * Builds a comparison report window for a circular-motion course that shows five recorded sessions
 * side by side: a 健側 baseline and four numbered attempts, each passed in as a result folder path.
 * The constructor handles the sessions in order. For each one it parses a date and time from the
 * folder name and takes subfolders 0 and 1 as the front and sagittal exercises. It copies area and
 * speed values from each score.csv into labels, loads a recolored result image for attempts one to
 * four, and overlays the closed trajectory from AreaPoints.Info onto a shared front or sagittal
 * canvas in that session's color. Window_Loaded then fills in the patient, the print time and a
 * side-specific title; the print and zoom buttons render the page to an XPS file, and the CSV
 * button writes the label values into two tables.
 */
using System;
using System.Collections.Generic;

namespace DRABEVEL.ComparativeReport
{
    /// <summary>
    /// ComparativeReport_上肢コース.xaml の相互作用ロジック
    /// </summary>
    public partial class ComparativeReport_上肢コース : System.Windows.Window
    {
        #region member(課題毎の差分)

        /// <summary>
        /// Hand side read from a Comment.txt. It is Right when the text before the file's last ']'
        /// contains 右 and Left otherwise, and it stays at Right when the file can't be read.
        /// </summary>
        public enum Type_Side { Left, Right }

        /// <summary>
        /// Path of the score.csv found for each session (0 to 4) and subfolder (_1 for index 0, _2
        /// for index 1). Each is reset to null right before its search, so a failed search leaves
        /// null rather than the previous session's path.
        /// </summary>
        string scoreExercisePath_File0_1 = null;
        string scoreExercisePath_File0_2 = null;
        string scoreExercisePath_File1_1 = null;
        string scoreExercisePath_File1_2 = null;
        string scoreExercisePath_File2_1 = null;
        string scoreExercisePath_File2_2 = null;
        string scoreExercisePath_File3_1 = null;
        string scoreExercisePath_File3_2 = null;
        string scoreExercisePath_File4_1 = null;
        string scoreExercisePath_File4_2 = null;
        /// <summary>
        /// Index into the array returned by Directory.GetDirectories that is used as the
        /// front-plane exercise. The sagittal side uses index 1, so a session folder needs at least
        /// two subfolders or the rest of that session is skipped.
        /// </summary>
        byte exerciseNumber_前額面 = 0;
        /// <summary>
        /// Subfolders of the session currently being processed. The constructor overwrites it for
        /// each session, and MapColorImages reads it instead of taking a path, so it must hold the
        /// current session's folders before any recoloring call.
        /// </summary>
        string[] folderCoursePath_Content = null;
        /// <summary>
        /// Set by Window_Loaded and by the right-hand branch in DrawCanvas_SagittalArea. The
        /// mirroring in that method reads its own local variable, not this field.
        /// </summary>
        Type_Side type_side = Type_Side.Right;

        #endregion

        #region member(一般的なもの)
        /// <summary>
        /// Prefix of the folder name that btCSV_OUT_Click creates, followed by the print timestamp
        /// and ".Results".
        /// </summary>
        private string title;
        /// <summary>
        /// Empty by default. The constructor overwrites all five, and Window_Loaded compares File1
        /// to File4 against "" to choose which Comment.txt to read.
        /// </summary>
        private string path_File0 = "";
        private string path_File1 = "";
        private string path_File2 = "";
        private string path_File3 = "";
        private string path_File4 = "";
        /// <summary>
        /// The baseline session's date and time are kept as plain strings rather than in
        /// TextBlocks. Both CSV tables read them, and they stay "" when that session's folder name
        /// can't be parsed.
        /// </summary>
        private string txt_date_0 = "";
        private string txt_time_0 = "";
        /// <summary>
        /// Set to DateTime.Now in Window_Loaded. It is shown as the print time and also names the
        /// CSV output folder, so a CSV export before loading would use the default DateTime.
        /// </summary>
        private DateTime file_timeStamp;
        /// <summary>
        /// Folder where out.xps is written for printing and zooming. The field initializer reads
        /// the current patient folder when the window is constructed, so later changes to that
        /// setting don't affect this window.
        /// </summary>
        private string path_printXSP = HpgSettings.HpgCurrentPatientFolder;
        /// <summary>
        /// Index of the subfolder treated as the sagittal exercise. Its score values go to the L
        /// labels and the Lateral CSV table.
        /// </summary>
        private byte exerciseNumber_矢状面 = 1;
        #endregion

        /*=========================================================
        * 関数説明：引数に過去結果の保存フォルダパスを指定してｸﾞﾗﾌを生成
        * =======================================================*/
        #region Function(Public)
        public ComparativeReport_上肢コース(string path_File0, string path_File1, string path_File2, string path_File3, string path_File4)
        {
            // Used only as the CSV folder prefix. The visible course title is set later in
            // Window_Loaded.
            title = "CircularMotion-比較帳票";
            MainWindow.ChargeDataBinding(this);
            this.InitializeComponent();
            // Hides the tool panel while this window is open; Window_Closing sets the flag back to
            // false.
            WorkSpace.NotShow_ToolPanel = true;

            // The constructor keeps these paths so that Window_Loaded can find a Comment.txt after
            // the window is shown.
            this.path_File0 = path_File0;
            this.path_File1 = path_File1;
            this.path_File2 = path_File2;
            this.path_File3 = path_File3;
            this.path_File4 = path_File4;

            // 健側
            #region 画像データ
            try
            {
                // 日付取得
                string date = System.IO.Path.GetFileName(path_File0).Substring(0, 14);
                // The first 14 characters of the folder name are sliced by position: characters
                // 0–3, 4–5 and 6–7 are joined with slashes, and 9–10 and 12–13 with a colon, so
                // characters 8 and 11 are skipped. A name shorter than 14 characters makes
                // Substring throw, and the outer catch then skips the whole baseline session.
                txt_date_0 = date.Substring(0, 4) + '/' + date.Substring(4, 2) + '/' + date.Substring(6, 2);
                txt_time_0 = date.Substring(9, 2) + ':' + date.Substring(12, 2);

                // 画像貼り付け：前額面
                string[] folderCoursePath_Content = System.IO.Directory.GetDirectories(path_File0);
                // Kept in the field for consistency with the other sessions; the next session's
                // block overwrites it.
                this.folderCoursePath_Content = folderCoursePath_Content;

                #region 面積
                // This inner try keeps a missing or malformed score file from stopping the path
                // drawing below, which still runs for the same subfolder.
                try
                {
                    scoreExercisePath_File0_1 = null;
                    // Directory.GetFiles lists the front subfolder, and Find returns the first
                    // path that ends with score.csv, or null when none does.
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_前額面]));
                    scoreExercisePath_File0_1 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File0_1 != null && System.IO.File.Exists(scoreExercisePath_File0_1))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File0_1))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            // Skips the first row. Every following row is treated as a key in
                            // column 0 and a value in column 1.
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                // Each row is compared against all three keys. A key that appears
                                // twice leaves the later row's value in the label, and unknown
                                // keys are ignored.
                                string score_kodu = read_result_line_in_column[0];

                                // The F0 labels hold the baseline's front-plane values, which
                                // Save_TabletInformation_Front later writes in the 健側 column.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_F0.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_F0.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_F0.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region パス
                // The index expression is evaluated here, outside the inner try, so a session with
                // no subfolders throws into the outer catch. Errors inside the drawing are caught
                // by DrawCanvas_FrontArea itself.
                DrawCanvas_FrontArea(folderCoursePath_Content[exerciseNumber_前額面], System.Windows.Media.Brushes.Black);
                #endregion

                // 画像貼り付け：矢状面
                #region 面積
                try
                {
                    // This block repeats the front-plane parse for subfolder index 1 and fills the
                    // baseline's L labels, which feed the Lateral CSV table.
                    scoreExercisePath_File0_2 = null;
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_矢状面]));
                    scoreExercisePath_File0_2 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File0_2 != null && System.IO.File.Exists(scoreExercisePath_File0_2))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File0_2))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                string score_kodu = read_result_line_in_column[0];

                                // Same three keys as the front block; here they go to the L0
                                // labels.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_L0.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_L0.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_L0.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region パス
                // The baseline draws in black on both canvases. No result image is loaded for it.
                DrawCanvas_SagittalArea(folderCoursePath_Content[exerciseNumber_矢状面], System.Windows.Media.Brushes.Black);
                #endregion
            }
            catch { }

            #endregion

            // １回目
            #region 画像データ
            try
            {
                // 日付取得
                string date = System.IO.Path.GetFileName(path_File1).Substring(0, 14);
                // From attempt one onward, the date and time go straight into TextBlocks rather
                // than fields, and the CSV tables read them back from those controls.
                txt_date_1.Text = date.Substring(0, 4) + '/' + date.Substring(4, 2) + '/' + date.Substring(6, 2);
                txt_time_1.Text = date.Substring(9, 2) + ':' + date.Substring(12, 2);

                // 画像貼り付け：前額面
                string[] folderCoursePath_Content = System.IO.Directory.GetDirectories(path_File1);
                // Must run before the image block below, because MapColorImages builds its file
                // paths from this field rather than from the local array.
                this.folderCoursePath_Content = folderCoursePath_Content;

                #region 面積
                try
                {
                    // Reset so that a failed GetFiles or Find leaves null for this attempt instead
                    // of a stale path.
                    scoreExercisePath_File1_1 = null;
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_前額面]));
                    scoreExercisePath_File1_1 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File1_1 != null && System.IO.File.Exists(scoreExercisePath_File1_1))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File1_1))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                string score_kodu = read_result_line_in_column[0];

                                // Attempt one's front values go to the F1 labels, the １回目 column
                                // of the Front table.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_F1.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_F1.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_F1.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region 画像
                // A failure to create or load the image leaves img_F1 empty, but the path on the
                // canvas is still drawn afterwards.
                try
                {
                    // The blue variant is created only when it is missing. MapColorImages writes
                    // all of its colored copies into this folder at once, so later openings of the
                    // same session reuse those files.
                    if (!System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Blue.png"))
                        MapColorImages(exerciseNumber_前額面);
                    // The PNG is loaded through System.Drawing, copied into a new Bitmap,
                    // converted to a WPF bitmap by BitMapTransform, and cloned before being
                    // assigned.
                    img_F1.Source = new BitMapTransform().ToWpfBitmap(new System.Drawing.Bitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Blue.png"))).Clone();
                }
                catch { }
                #endregion

                #region パス
                // Attempt one draws in blue, matching the blue-recolored image shown next to it.
                DrawCanvas_FrontArea(folderCoursePath_Content[exerciseNumber_前額面], System.Windows.Media.Brushes.Blue);
                #endregion

                // 画像貼り付け：矢状面
                #region 面積
                try
                {
                    // Sagittal parse for attempt one, from subfolder index 1, into the L1 labels.
                    scoreExercisePath_File1_2 = null;
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_矢状面]));
                    scoreExercisePath_File1_2 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File1_2 != null && System.IO.File.Exists(scoreExercisePath_File1_2))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File1_2))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                string score_kodu = read_result_line_in_column[0];

                                // The L1 values appear in the １回目 column of the Lateral table.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_L1.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_L1.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_L1.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region 画像
                try
                {
                    // The sagittal branch of MapColorImages also writes resultImage_1_Blue.png, so
                    // the same existence check works for both planes.
                    if (!System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Blue.png"))
                        MapColorImages(exerciseNumber_矢状面);
                    // Same loading chain as the front image, shown in the sagittal image slot.
                    img_L1.Source = new BitMapTransform().ToWpfBitmap(new System.Drawing.Bitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Blue.png"))).Clone();
                }
                catch { }
                #endregion

                #region パス
                // Blue overlay on the sagittal canvas, added on top of the baseline's black path.
                DrawCanvas_SagittalArea(folderCoursePath_Content[exerciseNumber_矢状面], System.Windows.Media.Brushes.Blue);
                #endregion
            }
            catch { }

            #endregion

            // ２回目
            #region 画像データ
            try
            {
                // 日付取得
                string date = System.IO.Path.GetFileName(path_File2).Substring(0, 14);
                // Attempt two's date and time, parsed by the same character positions as the
                // baseline.
                txt_date_2.Text = date.Substring(0, 4) + '/' + date.Substring(4, 2) + '/' + date.Substring(6, 2);
                txt_time_2.Text = date.Substring(9, 2) + ':' + date.Substring(12, 2);

                // 画像貼り付け：前額面
                string[] folderCoursePath_Content = System.IO.Directory.GetDirectories(path_File2);
                // Now points at attempt two's subfolders, so the recoloring below writes into this
                // session's folders.
                this.folderCoursePath_Content = folderCoursePath_Content;

                #region 面積
                try
                {
                    // Front score search for attempt two.
                    scoreExercisePath_File2_1 = null;
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_前額面]));
                    scoreExercisePath_File2_1 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File2_1 != null && System.IO.File.Exists(scoreExercisePath_File2_1))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File2_1))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                string score_kodu = read_result_line_in_column[0];

                                // Fills the F2 labels, the ２回目 column of the Front table.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_F2.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_F2.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_F2.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region 画像
                // Loads the red variant, creating it first if it is missing.
                try
                {
                    // Checks for the red file specifically; MapColorImages creates it together
                    // with the other colored copies.
                    if (!System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Red.png"))
                        MapColorImages(exerciseNumber_前額面);
                    // The red image goes into the front slot for attempt two.
                    img_F2.Source = new BitMapTransform().ToWpfBitmap(new System.Drawing.Bitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Red.png"))).Clone();
                }
                catch { }
                #endregion

                #region パス
                // Red overlay. Each call adds lines to the same canvas, so all sessions stay
                // visible, with later ones drawn over earlier ones.
                DrawCanvas_FrontArea(folderCoursePath_Content[exerciseNumber_前額面], System.Windows.Media.Brushes.Red);
                #endregion

                // 画像貼り付け：矢状面
                #region 面積
                try
                {
                    // Sagittal score search for attempt two.
                    scoreExercisePath_File2_2 = null;
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_矢状面]));
                    scoreExercisePath_File2_2 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File2_2 != null && System.IO.File.Exists(scoreExercisePath_File2_2))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File2_2))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                string score_kodu = read_result_line_in_column[0];

                                // Fills the L2 labels used by the ２回目 column of the Lateral table.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_L2.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_L2.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_L2.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region 画像
                try
                {
                    // The red sagittal variant is produced by the sagittal branch of
                    // MapColorImages.
                    if (!System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Red.png"))
                        MapColorImages(exerciseNumber_矢状面);
                    // Red image for the sagittal slot of attempt two.
                    img_L2.Source = new BitMapTransform().ToWpfBitmap(new System.Drawing.Bitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Red.png"))).Clone();
                }
                catch { }
                #endregion

                #region パス
                // Red path on the sagittal canvas.
                DrawCanvas_SagittalArea(folderCoursePath_Content[exerciseNumber_矢状面], System.Windows.Media.Brushes.Red);
                #endregion
            }
            catch { }

            #endregion

            // ３回目
            #region 画像データ
            try
            {
                // 日付取得
                string date = System.IO.Path.GetFileName(path_File3).Substring(0, 14);
                // Attempt three's date and time.
                txt_date_3.Text = date.Substring(0, 4) + '/' + date.Substring(4, 2) + '/' + date.Substring(6, 2);
                txt_time_3.Text = date.Substring(9, 2) + ':' + date.Substring(12, 2);

                // 画像貼り付け：前額面
                string[] folderCoursePath_Content = System.IO.Directory.GetDirectories(path_File3);
                // Field updated for attempt three before any recoloring.
                this.folderCoursePath_Content = folderCoursePath_Content;

                #region 面積
                try
                {
                    // Front score search for attempt three.
                    scoreExercisePath_File3_1 = null;
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_前額面]));
                    scoreExercisePath_File3_1 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File3_1 != null && System.IO.File.Exists(scoreExercisePath_File3_1))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File3_1))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                string score_kodu = read_result_line_in_column[0];

                                // Fills the F3 labels, the ３回目 column of the Front table.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_F3.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_F3.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_F3.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region 画像
                try
                {
                    // Light-green front variant; the front branch of MapColorImages writes it as
                    // resultImage_1_LGreen.png.
                    if (!System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_LGreen.png"))
                        MapColorImages(exerciseNumber_前額面);
                    // Light-green image for the front slot of attempt three.
                    img_F3.Source = new BitMapTransform().ToWpfBitmap(new System.Drawing.Bitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_LGreen.png"))).Clone();
                }
                catch { }
                #endregion

                #region パス
                // Light-green overlay on the front canvas.
                DrawCanvas_FrontArea(folderCoursePath_Content[exerciseNumber_前額面], System.Windows.Media.Brushes.LightGreen);
                #endregion

                // 画像貼り付け：矢状面
                #region 面積
                try
                {
                    // Sagittal score search for attempt three.
                    scoreExercisePath_File3_2 = null;
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_矢状面]));
                    scoreExercisePath_File3_2 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File3_2 != null && System.IO.File.Exists(scoreExercisePath_File3_2))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File3_2))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                string score_kodu = read_result_line_in_column[0];

                                // Fills the L3 labels, the ３回目 column of the Lateral table.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_L3.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_L3.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_L3.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region 画像
                try
                {
                    // Uses resultImage_1.png as it is, with no existence check or recoloring.
                    // MapColorImages passes LightGreen as the second argument for the sagittal
                    // plane, and this attempt also strokes its path in LightGreen.
                    img_L3.Source = new BitMapTransform().ToWpfBitmap(new System.Drawing.Bitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1.png"))).Clone();
                }
                catch { }
                #endregion

                #region パス
                // Light-green path on the sagittal canvas.
                DrawCanvas_SagittalArea(folderCoursePath_Content[exerciseNumber_矢状面], System.Windows.Media.Brushes.LightGreen);
                #endregion
            }
            catch { }

            #endregion

            // ４回目
            #region 画像データ
            try
            {
                // 日付取得
                string date = System.IO.Path.GetFileName(path_File4).Substring(0, 14);
                // Attempt four's date and time.
                txt_date_4.Text = date.Substring(0, 4) + '/' + date.Substring(4, 2) + '/' + date.Substring(6, 2);
                txt_time_4.Text = date.Substring(9, 2) + ':' + date.Substring(12, 2);

                // 画像貼り付け：前額面
                string[] folderCoursePath_Content = System.IO.Directory.GetDirectories(path_File4);
                // Field updated for attempt four.
                this.folderCoursePath_Content = folderCoursePath_Content;

                #region 面積
                try
                {
                    // Front score search for attempt four.
                    scoreExercisePath_File4_1 = null;
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_前額面]));
                    scoreExercisePath_File4_1 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File4_1 != null && System.IO.File.Exists(scoreExercisePath_File4_1))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File4_1))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                string score_kodu = read_result_line_in_column[0];

                                // Fills the F4 labels, the ４回目 column of the Front table.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_F4.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_F4.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_F4.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region 画像
                try
                {
                    // Uses resultImage_1.png as it is. MapColorImages passes LightBlue as the
                    // second argument for the front plane, and this attempt strokes its path in
                    // LightBlue.
                    img_F4.Source = new BitMapTransform().ToWpfBitmap(new System.Drawing.Bitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1.png"))).Clone();
                }
                catch { }
                #endregion

                #region パス
                // Light-blue overlay on the front canvas, drawn last and so on top.
                DrawCanvas_FrontArea(folderCoursePath_Content[exerciseNumber_前額面], System.Windows.Media.Brushes.LightBlue);
                #endregion

                // 画像貼り付け：矢状面
                #region 面積
                try
                {
                    // Sagittal score search for attempt four.
                    scoreExercisePath_File4_2 = null;
                    List<string> listFilePath = new List<string>(System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_矢状面]));
                    scoreExercisePath_File4_2 = listFilePath.Find(x => x.EndsWith("score.csv"));

                    // 特定の文字列を含むファイルからパラメータを取得
                    if (scoreExercisePath_File4_2 != null && System.IO.File.Exists(scoreExercisePath_File4_2))
                    {
                        using (CsvFileReader read_result = new CsvFileReader(scoreExercisePath_File4_2))
                        {
                            CsvRow read_result_line_in_column = new CsvRow();
                            read_result.ReadRow(read_result_line_in_column); //先頭行を読み飛ばす
                            while (read_result.ReadRow(read_result_line_in_column))
                            {
                                string score_kodu = read_result_line_in_column[0];

                                // Fills the L4 labels, the ４回目 column of the Lateral table.
                                if (score_kodu == "AREA(m2)")
                                    txt_area_L4.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_MAX(m/s)")
                                    txt_speedMax_L4.Text = read_result_line_in_column[1];
                                if (score_kodu == "SPEED_AVERAGE(m/s)")
                                    txt_speedAve_L4.Text = read_result_line_in_column[1];
                            }
                        }
                    }
                }
                catch { }
                #endregion

                #region 画像
                try
                {
                    // resultImage_1_LBlue.png is written only by the sagittal branch of
                    // MapColorImages.
                    if (!System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_LBlue.png"))
                        MapColorImages(exerciseNumber_矢状面);
                    // Light-blue image for the sagittal slot of attempt four.
                    img_L4.Source = new BitMapTransform().ToWpfBitmap(new System.Drawing.Bitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_LBlue.png"))).Clone();
                }
                catch { }
                #endregion

                #region パス
                // Light-blue path on the sagittal canvas, drawn last.
                DrawCanvas_SagittalArea(folderCoursePath_Content[exerciseNumber_矢状面], System.Windows.Media.Brushes.LightBlue);
                #endregion
            }
            catch { }

            #endregion
        }
        #endregion

        #region Function(Private)
        /// <summary>
        /// Reads the list of 2D points stored in AreaPoints.Info and draws it on canvas_front as a
        /// closed outline with 10-wide strokes in the given brush. Each point is scaled by 100 and
        /// negated on both axes, then shifted by the offset from Get_TranslatePoint so that the
        /// outline's bounding box is centered at (850, 1000). Any failure, such as a missing file,
        /// a rejected type or a bad cast, is swallowed, and nothing more is drawn for that call.
        /// </summary>
        private void DrawCanvas_FrontArea(string data_folderPath, System.Windows.Media.Brush color)
        {
            try
            {
                //軌跡ファイルを読み込む
                List<OpenTK.Vector2> listOfPoint = new List<OpenTK.Vector2>();
                // FileMode.Open throws when the file is absent, which ends the method through the
                // catch with nothing drawn.
                using (System.IO.FileStream filestrm = new System.IO.FileStream(data_folderPath + @"\AreaPoints.Info", System.IO.FileMode.Open))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The binder limits deserialization to the Vector2 and List<Vector2> type
                    // names; any other type in the stream makes Deserialize throw.
                    bf.Binder = new AreaPointsBinder();
                    listOfPoint = (List<OpenTK.Vector2>)bf.Deserialize(filestrm);
                }

                // 座標変換の原点をPositionTrackの平均座標とする
                System.Windows.Point point = Get_TranslatePoint(listOfPoint);

                // 線を引く
                for (int i = 0; i < listOfPoint.Count - 1; i++)
                {
                    // 線
                    System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
                    // Screen position = -value × 100 + offset. For example, with the offset X at
                    // 870, a point with X 0.1 lands at 860 and one with X 0.3 lands at 840.
                    line.X1 = -listOfPoint[i].X * 100 + point.X;
                    line.Y1 = -listOfPoint[i].Y * 100 + point.Y;
                    line.X2 = -listOfPoint[i + 1].X * 100 + point.X;
                    line.Y2 = -listOfPoint[i + 1].Y * 100 + point.Y;
                    // Keeps the thick lines aligned to device pixels when they are rendered.
                    line.SnapsToDevicePixels = true;
                    line.Stroke = color;
                    line.StrokeThickness = 10;
                    // Lines are only ever added, never cleared, so all five sessions' outlines
                    // build up on the same canvas.
                    canvas_front.Children.Add(line);

                    // 閉じた図形
                    if (i == listOfPoint.Count - 2)
                    {
                        // Runs once, on the last loop pass, and joins the first point to the last
                        // to close the outline. With two points it retraces the single segment;
                        // with zero or one point the loop never runs and nothing is drawn.
                        line = new System.Windows.Shapes.Line();
                        line.X1 = -listOfPoint[0].X * 100 + point.X;
                        line.Y1 = -listOfPoint[0].Y * 100 + point.Y;
                        line.X2 = -listOfPoint[i + 1].X * 100 + point.X;
                        line.Y2 = -listOfPoint[i + 1].Y * 100 + point.Y;
                        line.SnapsToDevicePixels = true;
                        line.Stroke = color;
                        line.StrokeThickness = 10;
                        canvas_front.Children.Add(line);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Draws the sagittal outline like the front one, but first reads the folder's Comment.txt
        /// to choose the side. For Right, X is negated and the offset comes from
        /// Get_TranslatePoint; for Left, X keeps its sign and the offset comes from
        /// Get_TranslatePoint2, which mirrors the shape horizontally around the same center.
        /// </summary>
        private void DrawCanvas_SagittalArea(string data_folderPath, System.Windows.Media.Brush color)
        {
            try
            {
                //利き手情報を取得する
                string resultDataPath = data_folderPath;
                // This local decides the mirroring and starts as Right, so a missing or unreadable
                // Comment.txt draws the right-hand form.
                Type_Side type_side = Type_Side.Right;
                try
                {
                    using (System.IO.TextReader textReader = new System.IO.StreamReader(System.IO.Path.Combine(resultDataPath, "Comment.txt")))
                    {
                        string comment = textReader.ReadToEnd();
                        // Only the text before the last ']' is searched. When there is no ']',
                        // LastIndexOf returns -1, Substring throws, the message is logged, and the
                        // side stays Right.
                        string substr = comment.Substring(0, comment.LastIndexOf(']'));
                        if (substr.Contains("右"))
                        {
                            // This branch writes the window's field; the local keeps its initial
                            // Right, so the drawing below still takes the right-hand form.
                            this.type_side = Type_Side.Right;
                        }
                        else
                        {
                            // Only the local changes here, which switches the drawing below to the
                            // mirrored left-hand form.
                            type_side = Type_Side.Left;
                        }
                    }
                }
                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }

                //軌跡ファイルを読み込む
                System.Collections.Generic.List<OpenTK.Vector2> listOfPoint = new List<OpenTK.Vector2>();
                // Same binder-restricted load as in DrawCanvas_FrontArea; failures end the method
                // through the outer catch.
                using (System.IO.FileStream filestrm = new System.IO.FileStream(data_folderPath + @"\AreaPoints.Info", System.IO.FileMode.Open))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf.Binder = new AreaPointsBinder();
                    listOfPoint = (System.Collections.Generic.List<OpenTK.Vector2>)bf.Deserialize(filestrm);
                }

                // 座標変換の原点をPositionTrackの平均座標とする
                System.Windows.Point point = new System.Windows.Point();
                // The offset method has to match the X sign used below, or the outline would not
                // be centered at X 850.
                if(type_side == Type_Side.Right)
                    point = Get_TranslatePoint(listOfPoint);
                else
                    point = Get_TranslatePoint2(listOfPoint);//ポイントの取り方が異なる！

                // 線を引く
                for (int i = 0; i < listOfPoint.Count - 1; i++)
                {
                    // 線
                    System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
                    // Negating X for Right and keeping it for Left mirrors the left-hand outline
                    // horizontally.
                    if(type_side == Type_Side.Right)
                    { 
                        line.X1 = -listOfPoint[i].X * 100 + point.X;
                        line.X2 = -listOfPoint[i + 1].X * 100 + point.X;
                    }
                    else
                    {
                        line.X1 = listOfPoint[i].X * 100 + point.X;
                        line.X2 = listOfPoint[i + 1].X * 100 + point.X;
                    }
                    // Y is negated on both sides, so points with larger Y appear higher on the
                    // canvas.
                    line.Y1 = -listOfPoint[i].Y * 100 + point.Y;
                    line.Y2 = -listOfPoint[i + 1].Y * 100 + point.Y;
                    line.SnapsToDevicePixels = true;
                    line.Stroke = color;
                    line.StrokeThickness = 10;
                    // Added to canvas_sagittal on top of earlier sessions' lines.
                    canvas_sagittal.Children.Add(line);

                    // 閉じた図形
                    if (i == listOfPoint.Count - 2)
                    {
                        // Closing segment from the first point to the last, with the same
                        // side-dependent X sign as the loop.
                        line = new System.Windows.Shapes.Line();
                        if (type_side == Type_Side.Right)
                        {
                            line.X1 = -listOfPoint[0].X * 100 + point.X;
                            line.X2 = -listOfPoint[i + 1].X * 100 + point.X;
                        }
                        else
                        {
                            line.X1 = listOfPoint[0].X * 100 + point.X;
                            line.X2 = listOfPoint[i + 1].X * 100 + point.X;
                        }
                        line.Y1 = -listOfPoint[0].Y * 100 + point.Y;
                        line.Y2 = -listOfPoint[i + 1].Y * 100 + point.Y;
                        line.SnapsToDevicePixels = true;
                        line.Stroke = color;
                        line.StrokeThickness = 10;
                        canvas_sagittal.Children.Add(line);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Computes the canvas offset that centers the negated, ×100 outline at (850, 1000) using
        /// the bounding box. Example: X values 0.1 and 0.3 negate to -0.1 and -0.3, so xmax is -0.1
        /// and xmin is -0.3; the midpoint is -0.1 - 0.1 = -0.2, and the offset X is 850 - (-0.2 ×
        /// 100) = 870. An empty list leaves the sentinels, whose midpoint is 0, giving (850, 1000).
        /// </summary>
        private System.Windows.Point Get_TranslatePoint(List<OpenTK.Vector2> listOfPoint)
        {
            System.Windows.Point point = new System.Windows.Point();

            // 平均座標を求める
            float xmax = -100000;
            // Start values of ±100000 are replaced by the first point, since any realistic
            // coordinate is inside that range.
            float xmin = 100000;
            float ymax = -100000;
            float ymin = 100000;
            foreach (var pos in listOfPoint)
            {
                // The bounds are taken on negated X and Y, the same transform that DrawCanvas
                // applies before scaling.
                if (-(pos.X) > xmax)
                    xmax = -(pos.X);
                if (-(pos.X) < xmin)
                    xmin = -(pos.X);
                if (-(pos.Y) > ymax)
                    ymax = -(pos.Y);
                if (-(pos.Y) < ymin)
                    ymin = -(pos.Y);
            }
            // 0.85, 1.0
            point.X = (850.0f - (xmax - ((xmax - xmin) / 2.0f)) * 100);
            // Same centering on Y. For example, Y values 0.2 and 0.6 negate to -0.2 and -0.6, the
            // midpoint is -0.4, and the offset Y is 1000 + 40 = 1040.
            point.Y = (1000.0f - (ymax - ((ymax - ymin) / 2.0f)) * 100);

            return point;
        }
        /// <summary>
        /// Same centering as Get_TranslatePoint, but with X bounds taken on the raw X values. This
        /// matches the left-hand drawing, which does not negate X; Y is still negated.
        /// </summary>
        private System.Windows.Point Get_TranslatePoint2(List<OpenTK.Vector2> listOfPoint)
        {
            System.Windows.Point point = new System.Windows.Point();

            // 平均座標を求める
            float xmax = -100000;
            float xmin = 100000;
            float ymax = -100000;
            float ymin = 100000;
            foreach (var pos in listOfPoint)
            {
                // With X values 0.1 and 0.3, the midpoint is 0.2, the offset X is 850 - 20 = 830,
                // and the points land at 840 and 860.
                if (pos.X > xmax)
                    xmax = pos.X;
                if (pos.X < xmin)
                    xmin = pos.X;
                if (-(pos.Y) > ymax)
                    ymax = -(pos.Y);
                if (-(pos.Y) < ymin)
                    ymin = -(pos.Y);
            }
            // 0.85, 1.0
            point.X = (850.0f - (xmax - ((xmax - xmin) / 2.0f)) * 100);
            // Y is computed exactly as in Get_TranslatePoint, because neither side changes the Y
            // sign.
            point.Y = (1000.0f - (ymax - ((ymax - ymin) / 2.0f)) * 100);

            return point;
        }

        #region 帳票関連
        /// <summary>
        /// Runs after the window is shown. It fills the patient code and name and the print time,
        /// then picks the course title from the hand side in a session Comment.txt. Any failure in
        /// the side step falls back to a title with no side.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Blocks refreshes while this window is open; Window_Closed clears the flag.
            SubScreen_Helper.BlockRefresh = true;

            // Called from the Loaded handler on the UI thread, so Invoke runs the delegate right
            // away, before the side detection below.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // 名前
                txt_patientCode.Text = "コードNo：" + WorkSpace.myPatient.Code;
                txt_patientName.Text = "氏名：" + WorkSpace.myPatient.Name;

                // 規定の時刻
                file_timeStamp = DateTime.Now;
                // The try keeps a formatting failure from stopping the rest of loading and shows
                // placeholder dashes instead.
                try
                {
                    // The escaped slashes are literal characters, so the printed date uses '/'
                    // whatever the culture's date separator is.
                    this.txt_date.Text = "印刷日時　" + file_timeStamp.ToString("yyyy\\/MM\\/dd　HH:mm");
                }
                catch
                {
                    this.txt_date.Text = "印刷日時　ー/ー/ー";
                }
            }));

            // 利き手判定
            try
            {
                System.IO.TextReader reader;
                // Takes the first non-empty path from attempts one to four; the baseline path is
                // never used here.
                if (path_File1 != "")
                    reader = new System.IO.StreamReader(System.IO.Path.Combine(path_File1, @"Comment.txt"));
                else if (path_File2 != "")
                    reader = new System.IO.StreamReader(System.IO.Path.Combine(path_File2, @"Comment.txt"));
                else if (path_File3 != "")
                    reader = new System.IO.StreamReader(System.IO.Path.Combine(path_File3, @"Comment.txt"));
                else if (path_File4 != "")
                    reader = new System.IO.StreamReader(System.IO.Path.Combine(path_File4, @"Comment.txt"));
                else
                    reader = null;
                // When all four paths are empty, reader is null, and the NullReferenceException
                // falls through to the catch that sets the generic title.
                string comment = reader.ReadToEnd();
                reader.Close();
                // Same rule as DrawCanvas_SagittalArea: a file with no ']' throws, and the catch
                // shows the generic title.
                string substr = comment.Substring(0, comment.LastIndexOf(']'));
                if (substr.Contains("右"))
                {
                    // The field is set together with the (右) title; the left branch below sets
                    // Left and the (左) title.
                    this.type_side = Type_Side.Right;
                    this.txt_CourseName.Text = "Motion of Daily Living - Circular Motion（右）比較帳票";
                }
                else
                {
                    this.type_side = Type_Side.Left;
                    this.txt_CourseName.Text = "Motion of Daily Living - Circular Motion（左）比較帳票";
                }
            }
            catch(Exception ex) { this.txt_CourseName.Text = "Motion of Daily Living - Circular Motion 比較帳票"; LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
        }
        /// <summary>
        /// Renders gridToPrint_Vertical into out.xps at a fixed size and opens the print dialog on
        /// that document. Afterwards it always closes this window, closes the course result view
        /// and switches the menu to the real-time view, including when printing threw and was
        /// logged.
        /// </summary>
        private void btPrint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Disabling the window blocks further clicks while the XPS is built and the dialog is
            // open; the finally block turns it back on.
            this.IsEnabled = false;

            try
            {
                // サイズ調整
                grid1.Width = 794;
                // The layout is fixed at 794 × 1123 for rendering; the values are restored to NaN
                // after the page is written.
                grid1.Height = 1123;
                this.InvalidateVisual();

                // 待つ
                System.Windows.Forms.Application.DoEvents();

                // Deletes any earlier out.xps so that the package is created fresh instead of
                // opening old content.
                if (System.IO.File.Exists(path_printXSP + "\\out.xps"))
                    System.IO.File.Delete(path_printXSP + "\\out.xps");
                // The document stays open until the dialog closes, because the using block ends
                // only after ShowDialog returns.
                using (System.Windows.Xps.Packaging.XpsDocument xpsDocument = new System.Windows.Xps.Packaging.XpsDocument(path_printXSP + "\\out.xps", System.IO.FileAccess.ReadWrite))
                {
                    System.Windows.Xps.XpsDocumentWriter documentWriter = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                    System.Windows.Documents.Serialization.SerializerWriterCollator collator = documentWriter.CreateVisualsCollator();
                    collator.BeginBatchWrite();
                    // A single Write inside the batch sends the grid as the document's only
                    // visual.
                    collator.Write(gridToPrint_Vertical);
                    collator.EndBatchWrite();

                    // サイズ（戻す）
                    grid1.Width = double.NaN;
                    // NaN returns the grid to automatic sizing before the dialog appears.
                    grid1.Height = double.NaN;
                    this.InvalidateVisual();

                    // 待つ
                    System.Windows.Forms.Application.DoEvents();

                    // Modal; execution waits here until the print dialog closes.
                    PrintDialog_ResultPage printDialog = new PrintDialog_ResultPage(xpsDocument);
                    printDialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at Normal level, and the window is then closed as if printing
                // had succeeded.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                // Runs on success and after the catch, so the window is never left disabled.
                this.IsEnabled = true;
            }

            // 印刷後、最初の画面へもどる
            this.btnClose_Click(null, null);
            // Reached on every path out of the try, because the catch does not return.
            DRABEVEL.CourseResult.CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }
        /// <summary>
        /// Closes the window from a background thread after a 100 ms delay and returns at once, so
        /// the caller, btPrint_Click included, keeps running before the window actually closes.
        /// </summary>
        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // ウィンドウを閉じる
            new System.Threading.Thread(new System.Threading.ThreadStart(
                () =>
                {
                    // The sleep runs on the new thread, so the UI thread is not blocked during the
                    // delay.
                    System.Threading.Thread.Sleep(100);
                    // Close has to run on the window's dispatcher thread; Invoke marshals it
                    // there.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            this.Close();
                        }
                        )
                    );
                }
                )
            ).Start();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Undoes the constructor's hiding of the tool panel when the window starts to close.
            WorkSpace.NotShow_ToolPanel = false;
        }
        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Pairs with Window_Loaded and clears the refresh block once the window is gone.
            SubScreen_Helper.BlockRefresh = false;
        }
        /// <summary>
        /// Same XPS rendering as btPrint_Click, but it opens a zoom view of the page and leaves
        /// this window open afterwards.
        /// </summary>
        private void BtZoom_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.IsEnabled = false;

            try
            {
                // サイズ調整
                grid1.Width = 794;
                // Same fixed render size as printing, so the zoomed page matches the printed one.
                grid1.Height = 1123;
                this.InvalidateVisual();

                // 待つ
                System.Windows.Forms.Application.DoEvents();

                // Uses the same out.xps path as printing, so zooming and printing overwrite each
                // other's file.
                if (System.IO.File.Exists(path_printXSP + "\\out.xps"))
                    System.IO.File.Delete(path_printXSP + "\\out.xps");
                using (System.Windows.Xps.Packaging.XpsDocument xpsDocument = new System.Windows.Xps.Packaging.XpsDocument(path_printXSP + "\\out.xps", System.IO.FileAccess.ReadWrite))
                {
                    System.Windows.Xps.XpsDocumentWriter documentWriter = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                    System.Windows.Documents.Serialization.SerializerWriterCollator collator = documentWriter.CreateVisualsCollator();
                    collator.BeginBatchWrite();
                    // Writes the same grid that printing uses.
                    collator.Write(gridToPrint_Vertical);
                    collator.EndBatchWrite();

                    // サイズ（戻す）
                    grid1.Width = double.NaN;
                    // Restores automatic sizing before the modal zoom view opens.
                    grid1.Height = double.NaN;
                    this.InvalidateVisual();

                    // 待つ
                    System.Windows.Forms.Application.DoEvents();

                    // The zoom view receives the open document, which is disposed only after the
                    // view closes.
                    ResultPage_ZoomView zoomView = new ResultPage_ZoomView(xpsDocument);
                    zoomView.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, and the window is re-enabled in the finally block.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }
        /// <summary>
        /// Lets the user pick a folder, creates a subfolder named from title and the print time,
        /// and writes the Front and Lateral tables there from the values currently shown in the
        /// labels. A cancelled dialog or an empty path writes nothing.
        /// </summary>
        private void btCSV_OUT_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
                {
                    // The dialog opens at the configured documents folder.
                    fbd.SelectedPath = HpgSettings.HpgDocumentFolder;
                    System.Windows.Forms.DialogResult result = fbd.ShowDialog();

                    // Export proceeds only on OK with a non-empty path.
                    if (result == System.Windows.Forms.DialogResult.OK
                        && fbd.SelectedPath != null
                        && fbd.SelectedPath != "")
                    {
                        // 保存先フォルダ
                        string filePath = System.IO.Path.Combine(fbd.SelectedPath, title + file_timeStamp.ToString("yyyyMMdd-HH-mm") + ".Results");
                        // Folder name = title + print time in yyyyMMdd-HH-mm + ".Results". A
                        // second export within the same window reuses this folder, because
                        // file_timeStamp does not change.
                        if (!System.IO.Directory.Exists(filePath))
                        {
                            System.IO.Directory.CreateDirectory(filePath);
                        }

                        // 生データ表の書き出し
                        Save_TabletInformation_Front(filePath);
                        // Both writers return a success flag that is ignored here; each one logs
                        // its own failure, so one table can be written while the other is not.
                        Save_TabletInformation_Lateral(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        /// <summary>
        /// Writes InfoTable_Front.csv as five rows: a header with an empty corner cell and the five
        /// session names, then date, area, top speed and average speed. The values are read from
        /// the front-plane labels that the constructor filled. It returns false and logs when
        /// writing fails.
        /// </summary>
        private bool Save_TabletInformation_Front(string saveDirectoryPath)
        {
            try
            {
                // The writer is disposed at the end of the block even when a row fails.
                using (CsvFileWriter writer = new CsvFileWriter(saveDirectoryPath + "\\InfoTable_Front.csv"))
                {
                    // ヘッダ表作成、保存
                    CsvRow rowHeader = new CsvRow();

                    rowHeader = new CsvRow();
                    // The empty first cell leaves a corner above the row-name column.
                    rowHeader.Add("");
                    rowHeader.Add("健側");
                    rowHeader.Add("１回目");
                    rowHeader.Add("２回目");
                    rowHeader.Add("３回目");
                    rowHeader.Add("４回目");
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("日付");

                    // The labels are read through the window's dispatcher; this handler already
                    // runs on the UI thread, so the delegate runs at once.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The baseline cell joins the stored strings, which gives a single space
                        // when the baseline folder name could not be parsed.
                        rowHeader.Add(txt_date_0 + " " + txt_time_0);
                        rowHeader.Add(txt_date_1.Text + " " + txt_time_1.Text);
                        rowHeader.Add(txt_date_2.Text + " " + txt_time_2.Text);
                        rowHeader.Add(txt_date_3.Text + " " + txt_time_3.Text);
                        rowHeader.Add(txt_date_4.Text + " " + txt_time_4.Text);
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("面積");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Each row lists the sessions in the same order as the header: 健側, then
                        // attempts one to four.
                        rowHeader.Add(txt_area_F0.Text);
                        rowHeader.Add(txt_area_F1.Text);
                        rowHeader.Add(txt_area_F2.Text);
                        rowHeader.Add(txt_area_F3.Text);
                        rowHeader.Add(txt_area_F4.Text);
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("スピード(最速)");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        rowHeader.Add(txt_speedMax_F0.Text);
                        rowHeader.Add(txt_speedMax_F1.Text);
                        rowHeader.Add(txt_speedMax_F2.Text);
                        rowHeader.Add(txt_speedMax_F3.Text);
                        rowHeader.Add(txt_speedMax_F4.Text);
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("スピード(平均)");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        rowHeader.Add(txt_speedAve_F0.Text);
                        rowHeader.Add(txt_speedAve_F1.Text);
                        rowHeader.Add(txt_speedAve_F2.Text);
                        rowHeader.Add(txt_speedAve_F3.Text);
                        rowHeader.Add(txt_speedAve_F4.Text);
                    }));
                    writer.WriteRow(rowHeader);
                }
            }
            catch (Exception ex)
            {
                // Logged at Normal level; the false result is not checked by btCSV_OUT_Click.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same five-row layout as the Front table, but it writes InfoTable_Lateral.csv from the L
        /// labels, the values the constructor read from subfolder index 1.
        /// </summary>
        private bool Save_TabletInformation_Lateral(string saveDirectoryPath)
        {
            try
            {
                using (CsvFileWriter writer = new CsvFileWriter(saveDirectoryPath + "\\InfoTable_Lateral.csv"))
                {
                    // ヘッダ表作成、保存
                    CsvRow rowHeader = new CsvRow();

                    // Same header row as the Front table.
                    rowHeader = new CsvRow();
                    rowHeader.Add("");
                    rowHeader.Add("健側");
                    rowHeader.Add("１回目");
                    rowHeader.Add("２回目");
                    rowHeader.Add("３回目");
                    rowHeader.Add("４回目");
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("日付");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The date row is shared with the Front table, since both planes come from
                        // the same session folder.
                        rowHeader.Add(txt_date_0 + " " + txt_time_0);
                        rowHeader.Add(txt_date_1.Text + " " + txt_time_1.Text);
                        rowHeader.Add(txt_date_2.Text + " " + txt_time_2.Text);
                        rowHeader.Add(txt_date_3.Text + " " + txt_time_3.Text);
                        rowHeader.Add(txt_date_4.Text + " " + txt_time_4.Text);
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("面積");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The L labels hold the sagittal values.
                        rowHeader.Add(txt_area_L0.Text);
                        rowHeader.Add(txt_area_L1.Text);
                        rowHeader.Add(txt_area_L2.Text);
                        rowHeader.Add(txt_area_L3.Text);
                        rowHeader.Add(txt_area_L4.Text);
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("スピード(最速)");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        rowHeader.Add(txt_speedMax_L0.Text);
                        rowHeader.Add(txt_speedMax_L1.Text);
                        rowHeader.Add(txt_speedMax_L2.Text);
                        rowHeader.Add(txt_speedMax_L3.Text);
                        rowHeader.Add(txt_speedMax_L4.Text);
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("スピード(平均)");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        rowHeader.Add(txt_speedAve_L0.Text);
                        rowHeader.Add(txt_speedAve_L1.Text);
                        rowHeader.Add(txt_speedAve_L2.Text);
                        rowHeader.Add(txt_speedAve_L3.Text);
                        rowHeader.Add(txt_speedAve_L4.Text);
                    }));
                    writer.WriteRow(rowHeader);
                }
            }
            catch (Exception ex)
            {
                // Logs the failure and returns false; the caller ignores it.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the colored copies of resultImage_1.png in the current session's subfolder at
        /// folderCoursePath_Content[numExercise]. The front index and any other index lead to
        /// different sets of calls, and every failure is swallowed.
        /// </summary>
        private void MapColorImages(int numExercise)
        {
            try
            {
                // Compares against the front index; any other value, in practice the sagittal
                // index, takes the else branch.
                if (numExercise == this.exerciseNumber_前額面)
                {
                    // Each call passes the source PNG, LightBlue, an output path and a target
                    // color. The four calls write the Black, Blue, Red and LGreen files that the
                    // front image loaders look for.
                    ManageImage.ChangeMapColor(folderCoursePath_Content[numExercise] + "\\resultImage_1.png", System.Drawing.Color.LightBlue, folderCoursePath_Content[numExercise] + "\\resultImage_1_Black.png", System.Drawing.Color.Black);
                    ManageImage.ChangeMapColor(folderCoursePath_Content[numExercise] + "\\resultImage_1.png", System.Drawing.Color.LightBlue, folderCoursePath_Content[numExercise] + "\\resultImage_1_Blue.png", System.Drawing.Color.Blue);
                    ManageImage.ChangeMapColor(folderCoursePath_Content[numExercise] + "\\resultImage_1.png", System.Drawing.Color.LightBlue, folderCoursePath_Content[numExercise] + "\\resultImage_1_Red.png", System.Drawing.Color.Red);
                    ManageImage.ChangeMapColor(folderCoursePath_Content[numExercise] + "\\resultImage_1.png", System.Drawing.Color.LightBlue, folderCoursePath_Content[numExercise] + "\\resultImage_1_LGreen.png", System.Drawing.Color.LightGreen);
                }
                else
                {
                    // The sagittal set passes LightGreen as the second argument and writes Black,
                    // Blue, Red and LBlue, which the sagittal loaders for attempts one, two and
                    // four look for.
                    ManageImage.ChangeMapColor(folderCoursePath_Content[numExercise] + "\\resultImage_1.png", System.Drawing.Color.LightGreen, folderCoursePath_Content[numExercise] + "\\resultImage_1_Black.png", System.Drawing.Color.Black);
                    ManageImage.ChangeMapColor(folderCoursePath_Content[numExercise] + "\\resultImage_1.png", System.Drawing.Color.LightGreen, folderCoursePath_Content[numExercise] + "\\resultImage_1_Blue.png", System.Drawing.Color.Blue);
                    ManageImage.ChangeMapColor(folderCoursePath_Content[numExercise] + "\\resultImage_1.png", System.Drawing.Color.LightGreen, folderCoursePath_Content[numExercise] + "\\resultImage_1_Red.png", System.Drawing.Color.Red);
                    ManageImage.ChangeMapColor(folderCoursePath_Content[numExercise] + "\\resultImage_1.png", System.Drawing.Color.LightGreen, folderCoursePath_Content[numExercise] + "\\resultImage_1_LBlue.png", System.Drawing.Color.LightBlue);
                }
            }
            catch { }
        }
        #endregion

        // 軌跡ファイルで許可する型のみ復元する
        private sealed class AreaPointsBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Returning null lets the formatter resolve the type in its normal way, so only the
            /// allowed names are loaded. A null or any other name throws, which aborts Deserialize
            /// and is caught by the calling draw method.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The list check looks at the generic type name's prefix up to the Vector2
                // element's assembly, so only lists of that element type pass.
                if (typeName != null
                    && (typeName.StartsWith("OpenTK.Vector2")
                        || typeName.StartsWith("System.Collections.Generic.List`1[[OpenTK.Vector2,")))
                    return null;
                // The rejected type name becomes the exception message.
                throw new System.Runtime.Serialization.SerializationException(typeName);
            }
        }

        #endregion
    }
}
