/*
 * Builds a comparison sheet for up to four recorded runs, each given as a folder path whose name
 * begins with a timestamp. The constructor fills four column groups in turn: a date and time cut
 * from the folder name, five scores from a score.csv file in the run's selected subfolder, and
 * front and lateral tracking images in a per-column colour. When a coloured image is missing,
 * MapColorImages produces it first. Each column sits in its own try block, so one unreadable run
 * leaves its fields blank without stopping the others. Once loaded, the sheet can be captured to
 * out.xps for printing or zooming, or its displayed values can be exported to InfoTable.csv, while
 * WorkSpace.NotShow_ToolPanel and SubScreen_Helper.BlockRefresh are held set until the window
 * closes.
 */
using DRABEVEL.CourseResult;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace DRABEVEL.ComparativeReport
{
    /// <summary>
    /// ComparativeReport_開腹術コース.xaml の相互作用ロジック
    /// </summary>
    public partial class ComparativeReport_開腹術コース : Window
    {
        /// <summary>
        /// Path of the score.csv file found for column 1, or null when no file in that subfolder
        /// ends with score.csv; the next three fields play the same role for columns 2 to 4.
        /// </summary>
        private string scoreExercisePath_File1_1;
        private string scoreExercisePath_File2_1;
        private string scoreExercisePath_File3_1;
        private string scoreExercisePath_File4_1;
        /// <summary>
        /// Index into the subfolder list used by every column. The code here leaves it at its
        /// default of 0, so each column reads the first entry that Directory.GetDirectories
        /// returns.
        /// </summary>
        private byte exerciseNumber_前額面;
        /// <summary>
        /// Subfolder list of the column being loaded. Each column block overwrites it before any
        /// MapColorImages call, and that method reads its element 0, so recoloured images are
        /// written to the folder of the column currently loading.
        /// </summary>
        private string[] folderCoursePath_Content;
        /// <summary>
        /// Used as the first part of the export folder name in btCSV_OUT_Click.
        /// </summary>
        private string title;
        /// <summary>
        /// Set to the current time in Window_Loaded and used for both the printed date and the
        /// export folder name, so every export from one window gets the same folder name.
        /// </summary>
        private DateTime file_timeStamp;
        private string path_File1 = "";
        private string path_File2 = "";
        private string path_File3 = "";
        private string path_File4 = "";
        /// <summary>
        /// Folder for out.xps, read from HpgSettings once when the window object is created; a
        /// later change to that setting doesn't reach this window.
        /// </summary>
        private string path_printXSP = HpgSettings.HpgCurrentPatientFolder;

        public ComparativeReport_開腹術コース(string path_File1, string path_File2, string path_File3, string path_File4)
        {
            this.title = "開腹術コース-比較帳票";

            //data binding
            MainWindow.ChargeDataBinding(this);
            // The txt_ and img_ elements written below are created by InitializeComponent, so the
            // column blocks must stay after this call.
            InitializeComponent();
            // Hides the tool panel while this window is open; Window_Closing sets it back to
            // false.
            WorkSpace.NotShow_ToolPanel = true;

            this.path_File1 = path_File1;
            this.path_File2 = path_File2;
            this.path_File3 = path_File3;
            this.path_File4 = path_File4;

            #region File1
            //スコア反映
            try
            {
                // The first 14 characters of the folder name are taken as the timestamp. A name
                // shorter than 14 characters throws here, and the outer catch then skips the whole
                // column, leaving its date, scores and images empty.
                string fileName = Path.GetFileName(path_File1).Substring(0, 14);//タイムスタンプ
                // Characters 0–3, 4–5 and 6–7 form the date and 9–10 and 12–13 form the time,
                // while characters 8 and 11 are skipped. For example, a name starting
                // AAAABBCC_DD_EE gives AAAA/BB/CC and DD:EE.
                this.txt_date_1.Text = fileName.Substring(0, 4) + "/" + fileName.Substring(4, 2) + "/" + fileName.Substring(6, 2);
                this.txt_time_1.Text = fileName.Substring(9, 2) + ":" + fileName.Substring(12, 2);
                //課題回数
                string[] folderCourse = Directory.GetDirectories(path_File1);
                // Must be stored before MapColorImages can run below, because that method builds
                // all its paths from element 0 of this array.
                this.folderCoursePath_Content = folderCourse;

                //書き出し
                try
                {
                    // Takes the first file in the selected subfolder whose name ends with
                    // score.csv. If there are no subfolders, the index throws; the catch closing
                    // this scores block absorbs it, and the image blocks below fail and are
                    // skipped in the same way.
                    scoreExercisePath_File1_1 = new List<string>(Directory.GetFiles(folderCourse[this.exerciseNumber_前額面])).Find(x => x.EndsWith("score.csv"));

                    // Without a matching file, the score text boxes for this column keep whatever
                    // text the XAML gave them.
                    if (scoreExercisePath_File1_1 != null && File.Exists(scoreExercisePath_File1_1))
                    {
                        using (CsvFileReader reader = new CsvFileReader(scoreExercisePath_File1_1))
                        {
                            CsvRow row = new CsvRow();
                            // This first ReadRow discards the file's first line as a header. The
                            // loop then reads one name/value row at a time into the same CsvRow.
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                //header & content
                                string header = row[0];

                                // Cell 0 names the metric and cell 1 holds its value, and a unit
                                // is appended for display: a row AREA(m2),0.12 shows as 0.12m2.
                                // Unknown names are ignored, and a repeated name overwrites the
                                // earlier value. A row with only one cell throws, which ends the
                                // loop but keeps the values already set.
                                switch (header)
                                {
                                    case "AREA(m2)":
                                        txt_area_F1.Text = row[1] + "m2";
                                        break;
                                    case "SPEED_MAX(m/s)":
                                        txt_speedMax_F1.Text = row[1] + "m/s";
                                        break;
                                    case "SPEED_AVERAGE(m/s)":
                                        txt_speedAve_F1.Text = row[1] + "m/s";
                                        break;
                                    case "TOTAL_TIME(s)":
                                        txt_time_F1.Text = row[1] + "s";
                                        break;

                                    case "BLUR(m)":
                                        txt_blur_F1.Text = row[1] + "m";
                                        break;
                                }

                            }
                        }
                    }
                }
                catch { }



                //トラッキング画像
                try
                {
                    // Column 1 uses the Blue variant. If it is missing, MapColorImages writes all
                    // eight coloured variants into folderCoursePath_Content[0], which is this
                    // column's selected subfolder while exerciseNumber_前額面 is 0.
                    if (!File.Exists(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_frontTracking_Blue.png"))
                    {
                        MapColorImages();
                    }

                    // The PNG is loaded as a System.Drawing bitmap, converted for WPF by
                    // BitMapTransform.ToWpfBitmap and cloned. If the file still doesn't exist,
                    // FromFile throws and the catch leaves img_F1 unset.
                    this.img_F1.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_frontTracking_Blue.png")).Clone();
                }
                catch
                {
                }

                // The lateral image has its own try block, so a failed front image doesn't prevent
                // it from loading.
                try
                {
                    if (!File.Exists(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_lateralTracking_Blue.png"))
                    {
                        MapColorImages();
                    }

                    this.img_L1.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_lateralTracking_Blue.png")).Clone();
                }
                catch
                {
                }
            }
            catch
            {
            }
            #endregion

            #region File2
            //スコア反映
            try
            {
                // Column 2 repeats the column 1 steps with the _2, F2 and L2 controls and the Red
                // image variants.
                string fileName = Path.GetFileName(path_File2).Substring(0, 14);//タイムスタンプ
                this.txt_date_2.Text = fileName.Substring(0, 4) + "/" + fileName.Substring(4, 2) + "/" + fileName.Substring(6, 2);
                this.txt_time_2.Text = fileName.Substring(9, 2) + ":" + fileName.Substring(12, 2);
                //課題回数
                string[] folderCourse = Directory.GetDirectories(path_File2);
                this.folderCoursePath_Content = folderCourse;

                //書き出し
                try
                {
                    scoreExercisePath_File2_1 = new List<string>(Directory.GetFiles(folderCourse[this.exerciseNumber_前額面])).Find(x => x.EndsWith("score.csv"));

                    if (scoreExercisePath_File2_1 != null && File.Exists(scoreExercisePath_File2_1))
                    {
                        using (CsvFileReader reader = new CsvFileReader(scoreExercisePath_File2_1))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                //header & content
                                string header = row[0];

                                switch (header)
                                {
                                    case "AREA(m2)":
                                        txt_area_F2.Text = row[1] + "m2";
                                        break;
                                    case "SPEED_MAX(m/s)":
                                        txt_speedMax_F2.Text = row[1] + "m/s";
                                        break;
                                    case "SPEED_AVERAGE(m/s)":
                                        txt_speedAve_F2.Text = row[1] + "m/s";
                                        break;
                                    case "TOTAL_TIME(s)":
                                        txt_time_F2.Text = row[1] + "s";
                                        break;

                                    case "BLUR(m)":
                                        txt_blur_F2.Text = row[1] + "m";
                                        break;
                                }

                            }
                        }
                    }
                }
                catch { }



                //トラッキング画像
                try
                {
                    if (!File.Exists(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_frontTracking_Red.png"))
                    {
                        MapColorImages();
                    }

                    this.img_F2.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_frontTracking_Red.png")).Clone();
                }
                catch
                {
                }

                try
                {
                    if (!File.Exists(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_lateralTracking_Red.png"))
                    {
                        MapColorImages();
                    }

                    this.img_L2.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_lateralTracking_Red.png")).Clone();
                }
                catch
                {
                }
            }
            catch
            {
            }
            #endregion

            #region File3
            //スコア反映
            try
            {
                // Column 3 repeats the same steps with the _3, F3 and L3 controls and the LGreen
                // image variants.
                string fileName = Path.GetFileName(path_File3).Substring(0, 14);//タイムスタンプ
                this.txt_date_3.Text = fileName.Substring(0, 4) + "/" + fileName.Substring(4, 2) + "/" + fileName.Substring(6, 2);
                this.txt_time_3.Text = fileName.Substring(9, 2) + ":" + fileName.Substring(12, 2);
                //課題回数
                string[] folderCourse = Directory.GetDirectories(path_File3);
                this.folderCoursePath_Content = folderCourse;

                //書き出し
                try
                {
                    scoreExercisePath_File3_1 = new List<string>(Directory.GetFiles(folderCourse[this.exerciseNumber_前額面])).Find(x => x.EndsWith("score.csv"));

                    if (scoreExercisePath_File3_1 != null && File.Exists(scoreExercisePath_File3_1))
                    {
                        using (CsvFileReader reader = new CsvFileReader(scoreExercisePath_File3_1))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                //header & content
                                string header = row[0];

                                switch (header)
                                {
                                    case "AREA(m2)":
                                        txt_area_F3.Text = row[1] + "m2";
                                        break;
                                    case "SPEED_MAX(m/s)":
                                        txt_speedMax_F3.Text = row[1] + "m/s";
                                        break;
                                    case "SPEED_AVERAGE(m/s)":
                                        txt_speedAve_F3.Text = row[1] + "m/s";
                                        break;
                                    case "TOTAL_TIME(s)":
                                        txt_time_F3.Text = row[1] + "s";
                                        break;

                                    case "BLUR(m)":
                                        txt_blur_F3.Text = row[1] + "m";
                                        break;
                                }

                            }
                        }
                    }
                }
                catch { }



                //トラッキング画像
                try
                {
                    if (!File.Exists(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_frontTracking_LGreen.png"))
                    {
                        MapColorImages();
                    }

                    this.img_F3.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_frontTracking_LGreen.png")).Clone();
                }
                catch
                {
                }

                try
                {
                    if (!File.Exists(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_lateralTracking_LGreen.png"))
                    {
                        MapColorImages();
                    }

                    this.img_L3.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_lateralTracking_LGreen.png")).Clone();
                }
                catch
                {
                }
            }
            catch
            {
            }
            #endregion

            #region File4
            //スコア反映
            try
            {
                // Column 4 repeats the same steps with the _4, F4 and L4 controls and the LBlue
                // image variants.
                string fileName = Path.GetFileName(path_File4).Substring(0, 14);//タイムスタンプ
                this.txt_date_4.Text = fileName.Substring(0, 4) + "/" + fileName.Substring(4, 2) + "/" + fileName.Substring(6, 2);
                this.txt_time_4.Text = fileName.Substring(9, 2) + ":" + fileName.Substring(12, 2);
                //課題回数
                string[] folderCourse = Directory.GetDirectories(path_File4);
                this.folderCoursePath_Content = folderCourse;

                //書き出し
                try
                {
                    scoreExercisePath_File4_1 = new List<string>(Directory.GetFiles(folderCourse[this.exerciseNumber_前額面])).Find(x => x.EndsWith("score.csv"));

                    if (scoreExercisePath_File4_1 != null && File.Exists(scoreExercisePath_File4_1))
                    {
                        using (CsvFileReader reader = new CsvFileReader(scoreExercisePath_File4_1))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                //header & content
                                string header = row[0];

                                switch (header)
                                {
                                    case "AREA(m2)":
                                        txt_area_F4.Text = row[1] + "m2";
                                        break;
                                    case "SPEED_MAX(m/s)":
                                        txt_speedMax_F4.Text = row[1] + "m/s";
                                        break;
                                    case "SPEED_AVERAGE(m/s)":
                                        txt_speedAve_F4.Text = row[1] + "m/s";
                                        break;
                                    case "TOTAL_TIME(s)":
                                        txt_time_F4.Text = row[1] + "s";
                                        break;

                                    case "BLUR(m)":
                                        txt_blur_F4.Text = row[1] + "m";
                                        break;
                                }

                            }
                        }
                    }
                }
                catch { }



                //トラッキング画像
                try
                {
                    if (!File.Exists(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_frontTracking_LBlue.png"))
                    {
                        MapColorImages();
                    }

                    this.img_F4.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_frontTracking_LBlue.png")).Clone();
                }
                catch
                {
                }

                try
                {
                    if (!File.Exists(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_lateralTracking_LBlue.png"))
                    {
                        MapColorImages();
                    }

                    this.img_L4.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCourse[this.exerciseNumber_前額面] + "\\resultImage_lateralTracking_LBlue.png")).Clone();
                }
                catch
                {
                }
            }
            catch
            {
            }
            #endregion
        }

        /// <summary>
        /// Sets SubScreen_Helper.BlockRefresh for the lifetime of the window (Window_Closed clears
        /// it), then fills in the patient fields, the print date and the course heading.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SubScreen_Helper.BlockRefresh = true;

            //紹介文印刷
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                //患者データ印刷
                txt_patientCode.Text = "コードNo：" + WorkSpace.myPatient.Code;
                // Loaded runs on the UI thread, so the surrounding Dispatcher.Invoke executes
                // these lines synchronously before the course heading below is set.
                txt_patientName.Text = "氏名：" + WorkSpace.myPatient.Name;

                //印刷の日時を記載
                file_timeStamp = DateTime.Now;
                try
                {
                    txt_date.Text = "印刷日時　" + file_timeStamp.ToString("yyyy\\/MM\\/dd　HH:mm");
                }
                catch
                {
                    // Placeholder shown only if formatting the timestamp throws.
                    txt_date.Text = "印刷日時　ー/ー/ー";
                }
            }));

            #region //紹介文
            // Fixed heading text, set independently of the title field.
            txt_CourseName.Text = "Motion of Daily Living - Stand and Sit Motion 比較帳票";
            #endregion
        }

        /// <summary>
        /// Renders gridToPrint_Vertical into out.xps at a fixed size and shows
        /// PrintDialog_ResultPage on that document. Afterwards it closes this window and the course
        /// result screen whether or not the capture succeeded, because those calls come after the
        /// try/finally.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the window blocks further clicks during the capture; the finally block
            // re-enables it even after an exception.
            this.IsEnabled = false;
            try
            {
                // grid1 is fixed to 794 × 1123 while the visual is written. InvalidateVisual and
                // DoEvents let pending window messages be processed, so the new size is applied
                // before the capture.
                grid1.Width = 794;
                grid1.Height = 1123;
                this.InvalidateVisual();
                System.Windows.Forms.Application.DoEvents();

                //XpsDocumentへ出力
                if (File.Exists(path_printXSP + @"\out.xps")) File.Delete(path_printXSP + @"\out.xps");
                // Any earlier out.xps is deleted first, so each capture starts a fresh document at
                // the same path. The document stays open for ReadWrite while the dialog runs and
                // is disposed when the using block ends.
                using (var xpsd = new XpsDocument(path_printXSP + @"\out.xps", System.IO.FileAccess.ReadWrite))
                {
                    XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xpsd);
                    SerializerWriterCollator coll = xw.CreateVisualsCollator();
                    // The collator writes gridToPrint_Vertical as a single visual between
                    // BeginBatchWrite and EndBatchWrite.
                    coll.BeginBatchWrite();
                    coll.Write(gridToPrint_Vertical);
                    coll.EndBatchWrite();

                    // NaN returns grid1 to automatic sizing for on-screen display before the
                    // dialog opens.
                    grid1.Width = double.NaN;
                    grid1.Height = double.NaN;
                    this.InvalidateVisual();
                    System.Windows.Forms.Application.DoEvents();

                    new PrintDialog_ResultPage(xpsd).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and the handler goes on to the finally block and then to the
                // closing calls below.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                this.IsEnabled = true;
            }

            //印刷してお終い
            this.btnClose_Click(null, null);
            // These run after printing or after a logged failure. btnClose_Click only schedules
            // the close, so both calls run before this window actually closes.
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Starts a background thread that waits 100 ms and then calls Close through the
        /// dispatcher. The current handler, including the follow-up calls in btPrint_Click,
        /// therefore finishes first. Sender and e are unused, which is why btPrint_Click can pass
        /// null.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            new Thread(delegate ()
            {
                Thread.Sleep(100);
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    this.Close();
                }));

            }).Start();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Undoes the tool-panel flag set in the constructor.
            WorkSpace.NotShow_ToolPanel = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the flag set in Window_Loaded.
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Performs the same fixed-size capture into the same out.xps as btPrint_Click, but shows
        /// ResultPage_ZoomView and leaves this window open afterwards.
        /// </summary>
        private void BtZoom_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            try
            {
                grid1.Width = 794;
                grid1.Height = 1123;
                this.InvalidateVisual();
                System.Windows.Forms.Application.DoEvents();

                //XpsDocumentへ出力
                if (File.Exists(path_printXSP + @"\out.xps")) File.Delete(path_printXSP + @"\out.xps");
                using (var xpsd = new XpsDocument(path_printXSP + @"\out.xps", System.IO.FileAccess.ReadWrite))
                {
                    XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xpsd);
                    SerializerWriterCollator coll = xw.CreateVisualsCollator();
                    coll.BeginBatchWrite();
                    coll.Write(gridToPrint_Vertical);
                    coll.EndBatchWrite();

                    grid1.Width = double.NaN;
                    grid1.Height = double.NaN;
                    this.InvalidateVisual();
                    System.Windows.Forms.Application.DoEvents();

                    new ResultPage_ZoomView(xpsd).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Asks for a target folder and creates a subfolder named title + file_timeStamp as
        /// yyyyMMdd-HH-mm + .Results inside it, then writes the table there. Cancelling or choosing
        /// an empty path writes nothing. The bool returned by Save_TabletInformation is not
        /// checked.
        /// </summary>
        private void btCSV_OUT_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //csvの保存
                using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
                {
                    fbd.SelectedPath = HpgSettings.HpgDocumentFolder;
                    System.Windows.Forms.DialogResult result = fbd.ShowDialog();

                    if (result == System.Windows.Forms.DialogResult.OK && fbd.SelectedPath != null && fbd.SelectedPath != "")
                    {

                        //フォルダ作成
                        string path = System.IO.Path.Combine(fbd.SelectedPath, title + this.file_timeStamp.ToString("yyyyMMdd-HH-mm") + ".Results");
                        // An existing folder with the same name is reused rather than recreated.
                        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

                        //csv:出力
                        Save_TabletInformation(path);
                    }
                }
            }
            catch (Exception ex)
            {
                // Export failures are logged at Debug level, while print and table-writing
                // failures use Normal.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }



        /// <summary>
        /// Writes InfoTable.csv as a grid: a header row with one column per run, then one row per
        /// metric copied from the displayed text boxes. The values therefore carry the units
        /// appended during loading, and a column that failed to load exports whatever text its
        /// controls held. Returns false after logging if anything throws, and true otherwise.
        /// </summary>
        private bool Save_TabletInformation(string saveDirectoryPath)
        {
            CsvRow rowHeader = null;

            //タブレット情報書き出し
            try
            {
                //開始
                using (CsvFileWriter csvSave = new CsvFileWriter(saveDirectoryPath + @"\" + "InfoTable" + ".csv"))
                {
                    rowHeader = new CsvRow();
                    // The empty first cell keeps the run headings above the value columns, with
                    // the row labels in column 0.
                    rowHeader.Add("");
                    rowHeader.Add("１回目");
                    rowHeader.Add("２回目");
                    rowHeader.Add("３回目");
                    rowHeader.Add("４回目");
                    csvSave.WriteRow(rowHeader);


                    rowHeader = new CsvRow();
                    rowHeader.Add("日付");
                    // The text boxes are read through Dispatcher.Invoke. Called from the click
                    // handler on the UI thread, it runs inline, so rowHeader is complete before
                    // WriteRow.
                    Dispatcher.Invoke(
                    new Action(delegate ()
                    {
                        rowHeader.Add(this.txt_date_1.Text + " " + this.txt_time_1.Text);
                        rowHeader.Add(this.txt_date_2.Text + " " + this.txt_time_2.Text);
                        rowHeader.Add(this.txt_date_3.Text + " " + this.txt_time_3.Text);
                        rowHeader.Add(this.txt_date_4.Text + " " + this.txt_time_4.Text);
                    }
                    ));
                    csvSave.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("合計時間");
                    Dispatcher.Invoke(
                        new Action(delegate ()
                        {
                            rowHeader.Add(this.txt_time_F1.Text);
                            rowHeader.Add(this.txt_time_F2.Text);
                            rowHeader.Add(this.txt_time_F3.Text);
                            rowHeader.Add(this.txt_time_F4.Text);
                        }
                        ));
                    csvSave.WriteRow(rowHeader);


                    rowHeader = new CsvRow();
                    rowHeader.Add("面積");
                    Dispatcher.Invoke(
                        new Action(delegate ()
                        {
                            rowHeader.Add(this.txt_area_F1.Text);
                            rowHeader.Add(this.txt_area_F2.Text);
                            rowHeader.Add(this.txt_area_F3.Text);
                            rowHeader.Add(this.txt_area_F4.Text);
                        }
                        ));
                    csvSave.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("スピード(平均)");
                    Dispatcher.Invoke(
                        new Action(delegate ()
                        {
                            rowHeader.Add(this.txt_speedAve_F1.Text);
                            rowHeader.Add(this.txt_speedAve_F2.Text);
                            rowHeader.Add(this.txt_speedAve_F3.Text);
                            rowHeader.Add(this.txt_speedAve_F4.Text);
                        }
                        ));
                    csvSave.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("スピード(最速)");
                    Dispatcher.Invoke(
                        new Action(delegate ()
                        {
                            rowHeader.Add(this.txt_speedMax_F1.Text);
                            rowHeader.Add(this.txt_speedMax_F2.Text);
                            rowHeader.Add(this.txt_speedMax_F3.Text);
                            rowHeader.Add(this.txt_speedMax_F4.Text);
                        }
                        ));
                    csvSave.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    // Fills the row from the BLUR(m) values read from score.csv.
                    rowHeader.Add("ブレ(前額面)");
                    Dispatcher.Invoke(
                        new Action(delegate ()
                        {
                            rowHeader.Add(this.txt_blur_F1.Text);
                            rowHeader.Add(this.txt_blur_F2.Text);
                            rowHeader.Add(this.txt_blur_F3.Text);
                            rowHeader.Add(this.txt_blur_F4.Text);
                        }
                        ));
                    csvSave.WriteRow(rowHeader);
                }
            }
            catch (Exception ex)
            {
                // After logging, false tells the caller that the table may be incomplete.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Produces four coloured variants of both the front and the lateral tracking image in
        /// folderCoursePath_Content[0], each from the base resultImage_frontTracking.png or
        /// resultImage_lateralTracking.png, passing Black and the variant's colour. All eight files
        /// are regenerated on every call, so a column missing only one variant rewrites the others
        /// too. An exception stops the remaining calls without being reported.
        /// </summary>
        private void MapColorImages()
        {
            try
            {
                // Front-plane variants: Blue, Red, LightGreen and LightBlue, matching columns 1 to
                // 4.
                ManageImage.ChangeMapColor(folderCoursePath_Content[0] + "\\resultImage_frontTracking.png",
                    System.Drawing.Color.Black, folderCoursePath_Content[0] + "\\resultImage_frontTracking_Blue.png", System.Drawing.Color.Blue);

                ManageImage.ChangeMapColor(folderCoursePath_Content[0] + "\\resultImage_frontTracking.png",
                   System.Drawing.Color.Black, folderCoursePath_Content[0] + "\\resultImage_frontTracking_Red.png", System.Drawing.Color.Red);

                ManageImage.ChangeMapColor(folderCoursePath_Content[0] + "\\resultImage_frontTracking.png",
                   System.Drawing.Color.Black, folderCoursePath_Content[0] + "\\resultImage_frontTracking_LGreen.png", System.Drawing.Color.LightGreen);

                ManageImage.ChangeMapColor(folderCoursePath_Content[0] + "\\resultImage_frontTracking.png",
                   System.Drawing.Color.Black, folderCoursePath_Content[0] + "\\resultImage_frontTracking_LBlue.png", System.Drawing.Color.LightBlue);

                //側額面
                ManageImage.ChangeMapColor(folderCoursePath_Content[0] + "\\resultImage_lateralTracking.png",
                    System.Drawing.Color.Black, folderCoursePath_Content[0] + "\\resultImage_lateralTracking_Blue.png", System.Drawing.Color.Blue);

                // Lateral-plane variants use the same four colours in the same column order.
                ManageImage.ChangeMapColor(folderCoursePath_Content[0] + "\\resultImage_lateralTracking.png",
                   System.Drawing.Color.Black, folderCoursePath_Content[0] + "\\resultImage_lateralTracking_Red.png", System.Drawing.Color.Red);

                ManageImage.ChangeMapColor(folderCoursePath_Content[0] + "\\resultImage_lateralTracking.png",
                   System.Drawing.Color.Black, folderCoursePath_Content[0] + "\\resultImage_lateralTracking_LGreen.png", System.Drawing.Color.LightGreen);

                ManageImage.ChangeMapColor(folderCoursePath_Content[0] + "\\resultImage_lateralTracking.png",
                   System.Drawing.Color.Black, folderCoursePath_Content[0] + "\\resultImage_lateralTracking_LBlue.png", System.Drawing.Color.LightBlue);
            }
            catch
            {
            }
        }
    }
}
