/*
 * Exports a course's result CSV files into a folder the user picks, from the CourseResult_Ictus
 * window. The click handler asks for a destination folder, opens a modal wait dialog and does the
 * copying on a worker thread, so the dialog can be shown while files are written. The worker
 * builds an output subfolder name from folderCoursePath and reads the decimal-separator choice on
 * the UI thread. It then walks folderCoursePath_Content by index, where each index selects a fixed
 * set of source file names and numbered output names. Each found file is either copied as-is or
 * passed through CsvFileTool.CSV_ChangeCommaToDot. When the worker ends, it closes the wait dialog
 * on the UI thread, and that releases the click handler.
 */
namespace DRABEVEL.CourseResult
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using System.Linq.Expressions;

    using System.IO;
    using Path = System.IO.Path;

    /// <summary>
    /// CourseResult_Ictus.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CourseResult_Ictus : Window
    {
        /// <summary>
        /// Handles the export button. Control stays in this method until the wait dialog closes,
        /// because the ShowDialog call at the end blocks; the file work runs on the thread started
        /// just before it. If the user cancels the folder picker, nothing else happens.
        /// </summary>
        private void btExport_Click(object sender, RoutedEventArgs e)
        {
            // This try only covers the steps that run on the UI thread. Exceptions inside the
            // worker thread never reach it; the worker's own catch handles those.
            try
            {
                // The WinForms folder picker is used from this WPF window. The using block ends
                // only after the modal wait dialog below has closed, so the picker object is still
                // alive when the worker reads fbd.SelectedPath.
                using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
                {
                    // The picker opens at HpgSettings.HpgDocumentFolder, and the user can browse
                    // anywhere from there.
                    fbd.SelectedPath = HpgSettings.HpgDocumentFolder;
                    System.Windows.Forms.DialogResult selectedFolder = fbd.ShowDialog();

                    // The export goes ahead only on OK with a non-empty path. On Cancel or an
                    // empty selection the method returns without creating the wait dialog or
                    // writing anything.
                    if (selectedFolder == System.Windows.Forms.DialogResult.OK && fbd.SelectedPath != null && fbd.SelectedPath != "")
                    {
                        // A new wait dialog is built for each export and stored in the waitDialog
                        // field. The worker's finally block reads that field to close the dialog,
                        // and a later export replaces the field with a fresh instance.
                        waitDialog = new WaitDialog(false);
                        // Setting Owner ties the wait dialog to this window, so the dialog stays
                        // above it while it is modal.
                        waitDialog.Owner = this;

                        // The worker thread does all file I/O, which leaves the UI thread free to
                        // run the modal wait dialog. Anything inside it that touches WPF objects
                        // (the checkbox, the wait dialog) goes through Dispatcher.Invoke, because
                        // those objects belong to the UI thread.
                        System.Threading.Thread formThread = new System.Threading.Thread((System.Threading.ThreadStart)delegate ()
                        {
                            // A failure is logged by the catch, and the finally closes the wait
                            // dialog whether the export completes or throws part way.
                            try
                            {
                                // The course name comes from the last backslash-separated segment
                                // of folderCoursePath. For example, "C:\Data\Session01.Course"
                                // gives the segment "Session01.Course", so the output folder
                                // becomes "<picked folder>\Session01.Results". A path that ends in
                                // a backslash gives an empty last segment and a folder named
                                // ".Results". A null folderCoursePath throws here and ends in the
                                // catch.
                                String[] folderArr = folderCoursePath.Split(new Char[] { '\\' });
                                // Only the text before the first dot is kept, so "A.B.C" gives
                                // "A", and a segment with no dot is used whole.
                                String[] coursenameArr = folderArr[folderArr.Length - 1].Split(new Char[] { '.' });
                                String outputPath = Path.Combine(fbd.SelectedPath, coursenameArr[0] + ".Results");

                                // An existing results folder is reused. Output files with the same
                                // names are overwritten by the copy branch below, and files with
                                // other names stay in place.
                                if (Directory.Exists(outputPath) == false)
                                {
                                    // CreateDirectory also creates any missing parent folders. It
                                    // is only reached when the results folder does not exist yet.
                                    Directory.CreateDirectory(outputPath);
                                }

                                // The flag starts as true so that it is definitely assigned before
                                // the lambda runs; the real value is read from the checkbox on the
                                // UI thread right after.
                                bool decimalSeparator_IsComma = true;
                                // Dispatcher.Invoke runs the lambda on the UI thread and waits for
                                // it, so the flag is set before the loop starts. Reading
                                // csvDecimalSeparator_Comma directly from this worker thread would
                                // throw, because a WPF control may only be accessed from the
                                // thread that owns it.
                                Dispatcher.Invoke(() =>
                                {
                                    // IsChecked is a nullable bool. If it is null, .Value throws;
                                    // Invoke rethrows the exception on this thread, and the catch
                                    // below logs it and ends the export before any file is
                                    // written. The results folder has already been created by
                                    // then.
                                    decimalSeparator_IsComma = csvDecimalSeparator_Comma.IsChecked.Value;
                                });

                                // Each element of folderCoursePath_Content is one source folder,
                                // and its position alone decides which file names are looked for.
                                // Index 0 produces files prefixed "01_" and index 11 produces
                                // "12_". Indexes above 11 match no case and only cost the pause
                                // below. An empty array leaves just the results folder.
                                for (int i = 0; i < folderCoursePath_Content.Length; i++)
                                {
                                    // Pauses 100 ms before each entry, so twelve entries add at
                                    // least 1.2 seconds to the export while the wait dialog is
                                    // showing.
                                    System.Threading.Thread.Sleep(100);

                                    // Every case follows the same pattern. For each known source
                                    // file that exists, the file is written under outputPath with
                                    // a two-digit prefix of i + 1 and usually a _Score or _Measure
                                    // suffix. Missing files are skipped without notice, so the
                                    // output can hold only part of a course.
                                    switch (i)
                                    {
                                        // Index 0 has two files. The score source is
                                        // Tronco_score.csv in this entry's folder, written as
                                        // 01_Equilibrio_Bipedestación_Score.csv. The measure
                                        // source is Equilibrio_Bipedestación.csv, written as
                                        // 01_Equilibrio_Bipedestación_Measure.csv.
                                        case 0://Equilibrio_Bipedestación
                                            {
                                                // File.Exists returns false both for a missing file
                                                // and for a path it cannot check, so an unreadable
                                                // source is skipped the same way as an absent one.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")))
                                                {
                                                    // When comma is chosen, the file is copied byte for
                                                    // byte with overwrite on, so re-exporting into the
                                                    // same results folder replaces the earlier copy.
                                                    // Otherwise the conversion helper writes the
                                                    // destination from the source.
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv"), Path.Combine(outputPath, "01_Equilibrio_Bipedestación_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv"), Path.Combine(outputPath, "01_Equilibrio_Bipedestación_Score.csv"));
                                                }

                                                // The measure file keeps its source name in the
                                                // output, apart from the 01_ prefix and the _Measure
                                                // suffix.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Equilibrio_Bipedestación.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Equilibrio_Bipedestación.csv"), Path.Combine(outputPath, "01_Equilibrio_Bipedestación_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Equilibrio_Bipedestación.csv"), Path.Combine(outputPath, "01_Equilibrio_Bipedestación_Measure.csv"));
                                                }
                                            }
                                            break;
                                        // Index 1 mirrors index 0 with the 02_ prefix.
                                        // Tronco_score.csv becomes
                                        // 02_Marcha_Bipedestación_Score.csv, and
                                        // Marcha_Bipedestación.csv becomes
                                        // 02_Marcha_Bipedestación_Measure.csv.
                                        case 1://Marcha_Bipedestación
                                            {
                                                // The source score name is the same as in index 0.
                                                // Only the output name keeps the two exports from
                                                // overwriting each other in the single results
                                                // folder.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")))
                                                {
                                                    // The separator choice was read once before the
                                                    // loop, so every file of the course goes through the
                                                    // same branch.
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv"), Path.Combine(outputPath, "02_Marcha_Bipedestación_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv"), Path.Combine(outputPath, "02_Marcha_Bipedestación_Score.csv"));
                                                }

                                                // If this measure file is missing, index 1 exports
                                                // only its score file, if that exists.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Marcha_Bipedestación.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Marcha_Bipedestación.csv"), Path.Combine(outputPath, "02_Marcha_Bipedestación_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Marcha_Bipedestación.csv"), Path.Combine(outputPath, "02_Marcha_Bipedestación_Measure.csv"));
                                                }
                                            }
                                            break;
                                        // Index 2 uses the same two-file pattern with the 03_
                                        // prefix. The measure source name carries the _1 that
                                        // tells it apart from index 3.
                                        case 2://Equilibrio_Sedentación_1
                                            {
                                                // Cases 0 to 3 all read a file named
                                                // Tronco_score.csv, each from its own folder. The
                                                // test name in 03_Equilibrio_Sedentación_1_Score.csv
                                                // comes from the case, not from the source file.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv"), Path.Combine(outputPath, "03_Equilibrio_Sedentación_1_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv"), Path.Combine(outputPath, "03_Equilibrio_Sedentación_1_Score.csv"));
                                                }

                                                // Equilibrio_Sedentación_1.csv becomes
                                                // 03_Equilibrio_Sedentación_1_Measure.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_1.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_1.csv"), Path.Combine(outputPath, "03_Equilibrio_Sedentación_1_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_1.csv"), Path.Combine(outputPath, "03_Equilibrio_Sedentación_1_Measure.csv"));
                                                }
                                            }
                                            break;
                                        // Index 3 uses the 04_ prefix with
                                        // Equilibrio_Sedentación_2.csv as its measure source;
                                        // otherwise it is the same as index 2.
                                        case 3://Equilibrio_Sedentación_2
                                            {
                                                // Another Tronco_score.csv, this time from the
                                                // fourth folder, written as
                                                // 04_Equilibrio_Sedentación_2_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv"), Path.Combine(outputPath, "04_Equilibrio_Sedentación_2_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv"), Path.Combine(outputPath, "04_Equilibrio_Sedentación_2_Score.csv"));
                                                }

                                                // Equilibrio_Sedentación_2.csv becomes
                                                // 04_Equilibrio_Sedentación_2_Measure.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_2.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_2.csv"), Path.Combine(outputPath, "04_Equilibrio_Sedentación_2_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_2.csv"), Path.Combine(outputPath, "04_Equilibrio_Sedentación_2_Measure.csv"));
                                                }
                                            }
                                            break;
                                        // Index 4 is the largest set, with up to seven files: a
                                        // score file, the full measure file, four part files
                                        // Part01 to Part04, and an angular score. Each file that
                                        // exists is written with the 05_ prefix.
                                        case 4://Abdución_Hombro_Der
                                            {
                                                // The score source has no underscore between
                                                // Abdución and Hombro, but the output name does:
                                                // AbduciónHombro_Der_score.csv becomes
                                                // 05_Abdución_Hombro_Der_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Der_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Der_score.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Der_score.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Score.csv"));
                                                }

                                                // Abdución_Hombro_Der.csv becomes
                                                // 05_Abdución_Hombro_Der_Measure.csv, the same
                                                // measure naming as the earlier indexes.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure.csv"));
                                                }

                                                // Part files map to
                                                // 05_Abdución_Hombro_Der_Measure_PartNN.csv with the
                                                // same number. Each part is checked on its own, so a
                                                // folder holding only Part01 and Part03 exports just
                                                // those two, with their numbers kept.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part01.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part01.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure_Part01.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part01.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure_Part01.csv"));
                                                }

                                                // Part02 is exported only if present, and whether
                                                // Part01 existed makes no difference.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part02.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part02.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure_Part02.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part02.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure_Part02.csv"));
                                                }

                                                // Part03 follows the same rule, with _Measure_
                                                // inserted before the part number in the output
                                                // name.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part03.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part03.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure_Part03.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part03.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure_Part03.csv"));
                                                }

                                                // Part04 is the highest part number looked for. A
                                                // Part05 file in the folder would not be exported.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part04.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part04.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure_Part04.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part04.csv"), Path.Combine(outputPath, "05_Abdución_Hombro_Der_Measure_Part04.csv"));
                                                }

                                                // The angular score keeps its source spelling in the
                                                // output. AbduciónHombro_Der_angular_score.csv
                                                // becomes 05_AbduciónHombro_Der_angular_score.csv,
                                                // ending in lowercase score, unlike the
                                                // _angular_Score names of indexes 6 to 9.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Der_angular_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Der_angular_score.csv"), Path.Combine(outputPath, "05_AbduciónHombro_Der_angular_score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Der_angular_score.csv"), Path.Combine(outputPath, "05_AbduciónHombro_Der_angular_score.csv"));
                                                }
                                            }
                                            break;
                                        // Index 5 repeats index 4 for the Izq files with the 06_
                                        // prefix, including the four part files and the angular
                                        // score.
                                        case 5://Abdución_Hombro_Izq
                                            {
                                                // As in index 4, AbduciónHombro_Izq_score.csv gains
                                                // an underscore in its output name,
                                                // 06_Abdución_Hombro_Izq_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Izq_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Izq_score.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Izq_score.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Score.csv"));
                                                }

                                                // Abdución_Hombro_Izq.csv becomes
                                                // 06_Abdución_Hombro_Izq_Measure.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure.csv"));
                                                }

                                                // Izq part files map the same way, for example
                                                // Abdución_Hombro_Izq_Part01.csv becomes
                                                // 06_Abdución_Hombro_Izq_Measure_Part01.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part01.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part01.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure_Part01.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part01.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure_Part01.csv"));
                                                }

                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part02.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part02.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure_Part02.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part02.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure_Part02.csv"));
                                                }

                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part03.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part03.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure_Part03.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part03.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure_Part03.csv"));
                                                }

                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part04.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part04.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure_Part04.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part04.csv"), Path.Combine(outputPath, "06_Abdución_Hombro_Izq_Measure_Part04.csv"));
                                                }

                                                // The angular output keeps the source spelling here
                                                // too, giving
                                                // 06_AbduciónHombro_Izq_angular_score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Izq_angular_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Izq_angular_score.csv"), Path.Combine(outputPath, "06_AbduciónHombro_Izq_angular_score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Izq_angular_score.csv"), Path.Combine(outputPath, "06_AbduciónHombro_Izq_angular_score.csv"));
                                                }
                                            }
                                            break;
                                        // Index 6 exports up to three files with the 07_ prefix:
                                        // score, measure and angular score. All of them come from
                                        // names that start with FlugMeyer_Flexión_Hombro_Der_90.
                                        case 6://FlugMeyer_Flexión_Hombro_Der_90
                                            {
                                                // Here the source score file carries the test name
                                                // itself, so the output name is the prefix plus the
                                                // source name with score capitalized.
                                                // FlugMeyer_Flexión_Hombro_Der_90_score.csv becomes
                                                // 07_FlugMeyer_Flexión_Hombro_Der_90_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90_score.csv"), Path.Combine(outputPath, "07_FlugMeyer_Flexión_Hombro_Der_90_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90_score.csv"), Path.Combine(outputPath, "07_FlugMeyer_Flexión_Hombro_Der_90_Score.csv"));
                                                }

                                                // The plain FlugMeyer_Flexión_Hombro_Der_90.csv is
                                                // the measure file and gets _Measure appended.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90.csv"), Path.Combine(outputPath, "07_FlugMeyer_Flexión_Hombro_Der_90_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90.csv"), Path.Combine(outputPath, "07_FlugMeyer_Flexión_Hombro_Der_90_Measure.csv"));
                                                }

                                                // The angular output ends in _angular_Score.csv, the
                                                // same as for indexes 7 to 9.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90_angular_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90_angular_score.csv"), Path.Combine(outputPath, "07_FlugMeyer_Flexión_Hombro_Der_90_angular_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90_angular_score.csv"), Path.Combine(outputPath, "07_FlugMeyer_Flexión_Hombro_Der_90_angular_Score.csv"));
                                                }
                                            }
                                            break;
                                        // Index 7 is the same three-file set as index 6, but for
                                        // the _180 files and with the 08_ prefix.
                                        case 7://FlugMeyer_Flexión_Hombro_Der_180
                                            {
                                                // FlugMeyer_Flexión_Hombro_Der_180_score.csv becomes
                                                // 08_FlugMeyer_Flexión_Hombro_Der_180_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180_score.csv"), Path.Combine(outputPath, "08_FlugMeyer_Flexión_Hombro_Der_180_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180_score.csv"), Path.Combine(outputPath, "08_FlugMeyer_Flexión_Hombro_Der_180_Score.csv"));
                                                }

                                                // The measure output is
                                                // 08_FlugMeyer_Flexión_Hombro_Der_180_Measure.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180.csv"), Path.Combine(outputPath, "08_FlugMeyer_Flexión_Hombro_Der_180_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180.csv"), Path.Combine(outputPath, "08_FlugMeyer_Flexión_Hombro_Der_180_Measure.csv"));
                                                }

                                                // The angular output is
                                                // 08_FlugMeyer_Flexión_Hombro_Der_180_angular_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180_angular_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180_angular_score.csv"), Path.Combine(outputPath, "08_FlugMeyer_Flexión_Hombro_Der_180_angular_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180_angular_score.csv"), Path.Combine(outputPath, "08_FlugMeyer_Flexión_Hombro_Der_180_angular_Score.csv"));
                                                }
                                            }
                                            break;
                                        // Index 8 is the Izq counterpart of index 6, with the 09_
                                        // prefix.
                                        case 8://FlugMeyer_Flexión_Hombro_Izq_90
                                            {
                                                // FlugMeyer_Flexión_Hombro_Izq_90_score.csv becomes
                                                // 09_FlugMeyer_Flexión_Hombro_Izq_90_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90_score.csv"), Path.Combine(outputPath, "09_FlugMeyer_Flexión_Hombro_Izq_90_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90_score.csv"), Path.Combine(outputPath, "09_FlugMeyer_Flexión_Hombro_Izq_90_Score.csv"));
                                                }

                                                // The measure output is
                                                // 09_FlugMeyer_Flexión_Hombro_Izq_90_Measure.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90.csv"), Path.Combine(outputPath, "09_FlugMeyer_Flexión_Hombro_Izq_90_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90.csv"), Path.Combine(outputPath, "09_FlugMeyer_Flexión_Hombro_Izq_90_Measure.csv"));
                                                }

                                                // The angular output is
                                                // 09_FlugMeyer_Flexión_Hombro_Izq_90_angular_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90_angular_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90_angular_score.csv"), Path.Combine(outputPath, "09_FlugMeyer_Flexión_Hombro_Izq_90_angular_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90_angular_score.csv"), Path.Combine(outputPath, "09_FlugMeyer_Flexión_Hombro_Izq_90_angular_Score.csv"));
                                                }
                                            }
                                            break;
                                        // Index 9 is the Izq counterpart of index 7, with the 10_
                                        // prefix; from here on the prefix has two real digits, not
                                        // a leading zero.
                                        case 9://FlugMeyer_Flexión_Hombro_Izq_180
                                            {
                                                // FlugMeyer_Flexión_Hombro_Izq_180_score.csv becomes
                                                // 10_FlugMeyer_Flexión_Hombro_Izq_180_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180_score.csv"), Path.Combine(outputPath, "10_FlugMeyer_Flexión_Hombro_Izq_180_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180_score.csv"), Path.Combine(outputPath, "10_FlugMeyer_Flexión_Hombro_Izq_180_Score.csv"));
                                                }

                                                // The measure output is
                                                // 10_FlugMeyer_Flexión_Hombro_Izq_180_Measure.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180.csv"), Path.Combine(outputPath, "10_FlugMeyer_Flexión_Hombro_Izq_180_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180.csv"), Path.Combine(outputPath, "10_FlugMeyer_Flexión_Hombro_Izq_180_Measure.csv"));
                                                }

                                                // The angular output is
                                                // 10_FlugMeyer_Flexión_Hombro_Izq_180_angular_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180_angular_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180_angular_score.csv"), Path.Combine(outputPath, "10_FlugMeyer_Flexión_Hombro_Izq_180_angular_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180_angular_score.csv"), Path.Combine(outputPath, "10_FlugMeyer_Flexión_Hombro_Izq_180_angular_Score.csv"));
                                                }
                                            }
                                            break;
                                        // Index 10 has only two files, score and measure, with the
                                        // 11_ prefix. No angular file is looked for in this test.
                                        case 10://FlugMeyer_Teléfono_Der
                                            {
                                                // FlugMeyer_Teléfono_Der_score.csv becomes
                                                // 11_FlugMeyer_Teléfono_Der_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der_score.csv"), Path.Combine(outputPath, "11_FlugMeyer_Teléfono_Der_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der_score.csv"), Path.Combine(outputPath, "11_FlugMeyer_Teléfono_Der_Score.csv"));
                                                }

                                                // FlugMeyer_Teléfono_Der.csv becomes
                                                // 11_FlugMeyer_Teléfono_Der_Measure.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der.csv"), Path.Combine(outputPath, "11_FlugMeyer_Teléfono_Der_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der.csv"), Path.Combine(outputPath, "11_FlugMeyer_Teléfono_Der_Measure.csv"));
                                                }
                                            }
                                            break;
                                        // Index 11 is the last case: the Izq files with the 12_
                                        // prefix. Any later entry in folderCoursePath_Content is
                                        // ignored.
                                        case 11://FlugMeyer_Teléfono_Izq
                                            {
                                                // FlugMeyer_Teléfono_Izq_score.csv becomes
                                                // 12_FlugMeyer_Teléfono_Izq_Score.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq_score.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq_score.csv"), Path.Combine(outputPath, "12_FlugMeyer_Teléfono_Izq_Score.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq_score.csv"), Path.Combine(outputPath, "12_FlugMeyer_Teléfono_Izq_Score.csv"));
                                                }

                                                // FlugMeyer_Teléfono_Izq.csv becomes
                                                // 12_FlugMeyer_Teléfono_Izq_Measure.csv.
                                                if (File.Exists(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq.csv")))
                                                {
                                                    if (decimalSeparator_IsComma == true)//2019-02-25 Add Csv Decimal Separator
                                                        File.Copy(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq.csv"), Path.Combine(outputPath, "12_FlugMeyer_Teléfono_Izq_Measure.csv"), true);
                                                    else
                                                        CsvFileTool.CSV_ChangeCommaToDot(Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq.csv"), Path.Combine(outputPath, "12_FlugMeyer_Teléfono_Izq_Measure.csv"));
                                                }
                                            }
                                            break;
                                    }
                                }                                
                            }
                            catch (Exception ex)
                            {
                                // The whole loop sits in this one try, so any exception from the
                                // worker (a bad path, an I/O error, a failed conversion) stops the
                                // remaining entries. Files already written stay in the results
                                // folder. The failure is only logged at Debug level; the user sees
                                // the wait dialog close just as it does on success.
                                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                            }
                            finally
                            {
                                // Close has to run on the UI thread that owns the window, so it is
                                // marshalled with Invoke. Closing the dialog is what lets
                                // ShowDialog return at the end of the click handler.
                                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                {
                                    waitDialog.Close();
                                }));
                            }
                        });
                        // The thread is started before the wait dialog is shown because ShowDialog
                        // blocks this handler until the dialog closes, so the worker must already
                        // be running to close it. It is a foreground thread, so it keeps the
                        // process alive until it finishes.
                        formThread.Start();

                        // Blocks here, while still processing UI messages, until the worker's
                        // finally closes the dialog. Only then does the using block dispose the
                        // folder picker.
                        waitDialog.ShowDialog();
                    }
                }
            }
            catch (Exception err)
            {
                // Logs failures on the UI thread, such as an exception from the picker or from
                // creating the wait dialog, at Debug level; no message is shown to the user.
                LogOut.WriteLine(err.Message + Environment.NewLine + err.StackTrace, LogOut.LogLevel.Debug);
            }
        }
    }
}
