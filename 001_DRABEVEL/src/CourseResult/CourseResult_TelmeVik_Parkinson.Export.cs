/*
 * Exports a course's result CSV files into a folder the user picks. A folder browser supplies the
 * destination, and a subfolder named after the course path plus ".Results" is created there. Each
 * known score and measure file found in the per-exercise folders listed in
 * folderCoursePath_Content is then written into it under a numbered name. The copying runs on a
 * worker thread while the UI thread sits in a modal wait dialog, and every access to WPF objects
 * from the worker goes through Dispatcher.Invoke. When the comma option is checked, files are
 * copied unchanged; otherwise each goes through CsvFileTool.CSV_ChangeCommaToDot to the same
 * target name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_TelmeVik_Parkinson.xaml 的交互逻辑
    /// </summary>
    public partial class CourseResult_TelmeVik_Parkinson : Window
    {
        /// <summary>
        /// Runs on the UI thread when the export button is clicked, and returns only after the
        /// export has finished or been cancelled, because it ends in the modal
        /// waitDialog.ShowDialog call. The order matters: pick the folder, create the wait dialog,
        /// start the worker, then block in ShowDialog. The worker's Dispatcher.Invoke calls queue
        /// up until that modal loop starts pumping. Its finally closes the dialog, which lets this
        /// method leave the using block and dispose the folder browser.
        /// </summary>
        private void btExport_Click(object sender, RoutedEventArgs e)
        {
            // This try only guards work done on the UI thread: building and showing the folder
            // browser, creating the wait dialog, starting the thread and showing the dialog.
            // Anything thrown inside the worker lambda is handled by that lambda's own catch.
            try
            {
                // The using disposes the browser when the block ends. The worker reads
                // dlg.SelectedPath before that happens, because the block cannot end until
                // waitDialog.ShowDialog returns, and that happens only after the worker's finally
                // has run.
                using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
                {
                    // The browser opens at HpgSettings.HpgDocumentFolder. The user can navigate
                    // elsewhere, and only the folder finally chosen is used as the export root.
                    dlg.SelectedPath = HpgSettings.HpgDocumentFolder;

                    // Blocks the UI thread until the user closes the browser; pressing Cancel or
                    // closing the window yields a result other than OK.
                    System.Windows.Forms.DialogResult result = dlg.ShowDialog();
                    // Unless the result is OK with a non-empty path, the handler ends right here:
                    // no wait dialog is created, no thread starts and nothing is written. The
                    // empty check matters because Path.Combine with an empty first part would give
                    // a bare relative name such as "Session1.Results", resolved against the
                    // process working directory.
                    if (result == System.Windows.Forms.DialogResult.OK && dlg.SelectedPath != null && dlg.SelectedPath != "")
                    {
                        // A fresh WaitDialog is made for each export and kept in the waitDialog
                        // field, so the worker's finally can close this same instance. It is
                        // created here, on the UI thread, because a WPF window belongs to the
                        // thread that creates it.
                        this.waitDialog = new WaitDialog(false);
                        // Setting the owner ties the modal wait dialog to this result window, so
                        // it stays above it while the export runs.
                        this.waitDialog.Owner = this;

                        // The export runs on its own thread so the UI thread stays free to show
                        // the modal wait dialog and the alerts. WPF objects belong to the UI
                        // thread, so this thread reaches them only through Dispatcher.Invoke.
                        // Exceptions thrown on this thread do not reach the catch at the end of
                        // btExport_Click; they are logged by the catch below, then the finally runs.
                        new System.Threading.Thread(() =>
                        {
                            // This try spans the entire export, from deriving the folder name to
                            // the last file. Exceptions from these steps are logged by its catch
                            // rather than left unhandled on the thread.
                            try
                            {
                                // Get ResultsFolder path.
                                string[] array = folderCoursePath.Split('\\');
                                // folderCoursePath is split on backslashes only, so forward
                                // slashes are not treated as separators. Worked example:
                                // D:\Courses\Session1.dat splits to "D:", "Courses" and
                                // "Session1.dat". The last element splits on "." to "Session1" and
                                // "dat", and element 0, "Session1", becomes the base name. With
                                // several dots, as in "A.B.C", only "A" is kept. A path ending in
                                // a backslash has an empty last element, which gives a folder
                                // named just ".Results".
                                string[] array2 = array[array.Length - 1].Split('.');
                                // The results folder is always a direct child of the chosen
                                // folder. With the example above and a chosen folder E:\Export,
                                // this gives E:\Export\Session1.Results.
                                string resultsFolderPath = System.IO.Path.Combine(dlg.SelectedPath, array2[0] + ".Results");

                                // Check ResultsFolerPath
                                if (!System.IO.Directory.Exists(resultsFolderPath))
                                {
                                    // Directory.CreateDirectory also builds any missing parent
                                    // folders. When the folder already exists from an earlier
                                    // export it is reused, and same-named files inside it are
                                    // overwritten below. Files this export does not produce are
                                    // left untouched.
                                    System.IO.Directory.CreateDirectory(resultsFolderPath);
                                }

                                {
                                    // The initial true is never what the loop sees. The
                                    // synchronous Invoke below assigns the radio button's state
                                    // before the loop starts, and if that Invoke throws, the
                                    // worker jumps to its catch without copying anything.
                                    bool CSV_DecimalSeparator_IsComma = true;
                                    // Dispatcher.Invoke blocks this worker until the UI thread
                                    // runs the delegate. The UI thread stays inside btExport_Click
                                    // until it reaches waitDialog.ShowDialog, so this read happens
                                    // only once the wait dialog's modal loop starts pumping
                                    // messages.
                                    Dispatcher.Invoke(() =>
                                    {
                                        // IsChecked is read once for the whole export, so every
                                        // file uses the same choice. Checked means files are
                                        // passed through unchanged; unchecked sends each one
                                        // through CsvFileTool.CSV_ChangeCommaToDot.
                                        CSV_DecimalSeparator_IsComma = (bool)this.csvDecimalSeparator_Comma.IsChecked;
                                    });

                                    // Each index of folderCoursePath_Content is treated as one
                                    // exercise folder, and the switch below handles indexes 0 to
                                    // 13. With fewer entries the later exercises are simply not
                                    // exported, and entries past 13 are visited but match no case.
                                    // An empty array skips the loop and leaves only the empty
                                    // results folder.
                                    for (int i = 0; i < folderCoursePath_Content.Length; i++)
                                    {
                                        // The 100 ms pause runs for every index, matched or not,
                                        // so 14 entries add at least 1.4 seconds during which the
                                        // wait dialog stays up.
                                        System.Threading.Thread.Sleep(100);

                                        // The index picks both the source folder and the output
                                        // prefix, which is always the index plus one in two
                                        // digits: index 0 writes 01_ files, index 4 writes 05_ and
                                        // index 13 writes 14_. Within a case the score file is
                                        // handled before the measure file, and each has its own
                                        // try, so one failure does not skip its partner.
                                        switch (i)
                                        {
                                            // Index 0 writes 01_Equilibrio_Bipedestación_Score.csv
                                            // and 01_Equilibrio_Bipedestación_Measure.csv. Each of
                                            // the two source files is optional on its own; if only
                                            // one exists, only that one is exported.
                                            case 0:   //EquilibrioBipedestación_Score

                                                // A missing source file is skipped without any alert
                                                // or log entry, so an exercise that was never run
                                                // leaves no file behind. File.Exists also returns
                                                // false when the path cannot be accessed, and that
                                                // case is handled the same way.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "EquilibrioBipedestación_score.csv")))
                                                {
                                                    // The try wraps one file only, so an IOException
                                                    // here still lets the measure file of this exercise
                                                    // and all later indexes be attempted.
                                                    try
                                                    {
                                                        // Both branches write the same target path, so the
                                                        // output file name does not depend on the separator
                                                        // option; only the content handling differs.
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            // File.Copy with overwrite set to true replaces a
                                                            // same-named file left by a previous export. A
                                                            // target that is locked, for example because it is
                                                            // open in a spreadsheet program, makes File.Copy
                                                            // throw IOException, which the catch below turns
                                                            // into an alert.
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "EquilibrioBipedestación_score.csv"), System.IO.Path.Combine(resultsFolderPath, "01_Equilibrio_Bipedestación_Score.csv"), true);
                                                        }
                                                        else  //CSV separator is dot.
                                                        {
                                                            // The converter gets the same source and target pair
                                                            // as the copy branch; what it writes into the target
                                                            // is up to CsvFileTool.
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "EquilibrioBipedestación_score.csv"), System.IO.Path.Combine(resultsFolderPath, "01_Equilibrio_Bipedestación_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        // Only IOException is caught here; it shows the
                                                        // alert and the export moves on to the next file.
                                                        // Dispatcher.Invoke waits until the alert is
                                                        // dismissed, so the export pauses at each failure,
                                                        // and each failed file gets its own alert. The
                                                        // message names the output file and asks the user to
                                                        // check that it is not open. Other exception types
                                                        // leave the whole loop; they are logged, and the
                                                        // finally below still runs.
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "01_Equilibrio_Bipedestación_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // The measure file uses a different source name
                                                // pattern from the score file. It is exported with
                                                // the _Measure suffix instead of _Score, under the
                                                // same 01_ prefix.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Equilibrio_Bipedestación.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Equilibrio_Bipedestación.csv"), System.IO.Path.Combine(resultsFolderPath, "01_Equilibrio_Bipedestación_Measure.csv"), true);
                                                        }
                                                        else  //CSV separator is dot.
                                                        {
                                                            // In dot mode the measure file also goes through the
                                                            // converter, so within one run both files of an
                                                            // exercise get the same treatment.
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Equilibrio_Bipedestación.csv"), System.IO.Path.Combine(resultsFolderPath, "01_Equilibrio_Bipedestación_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        // This works like the score file above, with an
                                                        // alert that names the measure target. A failure
                                                        // here does not undo a score file already written.
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "01_Equilibrio_Bipedestación_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // Each case ends with break because C# does not
                                                // allow falling through into the next case label.
                                                break;

                                            // Index 1 writes the 02_ pair from
                                            // folderCoursePath_Content[1]:
                                            // FunctionalReach_score.csv becomes
                                            // 02_Functional_Reach_Score.csv, and
                                            // Functional_Reach.csv becomes
                                            // 02_Functional_Reach_Measure.csv.
                                            case 1: //FunctionalReach_Score

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FunctionalReach_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            // The copy keeps the source bytes, so a
                                                            // comma-separated file stays comma-separated in
                                                            // 02_Functional_Reach_Score.csv.
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FunctionalReach_score.csv"), System.IO.Path.Combine(resultsFolderPath, "02_Functional_Reach_Score.csv"), true);
                                                        }
                                                        else  //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FunctionalReach_score.csv"), System.IO.Path.Combine(resultsFolderPath, "02_Functional_Reach_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        // The alert text names the target file, not the
                                                        // source, so the user sees the numbered name they
                                                        // would look for in the results folder.
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "02_Functional_Reach_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // This check is independent of the score file above,
                                                // so a folder holding only the measure file still
                                                // yields 02_Functional_Reach_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Functional_Reach.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Functional_Reach.csv"), System.IO.Path.Combine(resultsFolderPath, "02_Functional_Reach_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Functional_Reach.csv"), System.IO.Path.Combine(resultsFolderPath, "02_Functional_Reach_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        // As with every alert in this loop, the worker waits
                                                        // on the dialog, so later files are not touched
                                                        // while the message is shown. The wait dialog stays
                                                        // open underneath, because only the finally closes
                                                        // it.
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "02_Functional_Reach_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 2 writes the 03_ pair. The score target
                                            // 03_Marcha_Bipedestación_Score.csv does not follow
                                            // its source name MARCHA-Media_score.csv, so the
                                            // mapping exists only in these string literals.
                                            case 2: //MARCHA_Media_Score

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "MARCHA-Media_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "MARCHA-Media_score.csv"), System.IO.Path.Combine(resultsFolderPath, "03_Marcha_Bipedestación_Score.csv"), true);
                                                        }
                                                        else
                                                        {
                                                            // Converted output goes to the same 03_ target the
                                                            // plain copy would use.
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "MARCHA-Media_score.csv"), System.IO.Path.Combine(resultsFolderPath, "03_Marcha_Bipedestación_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "03_Marcha_Bipedestación_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // The measure source Marcha_Bipedestación.csv is
                                                // written as 03_Marcha_Bipedestación_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Marcha_Bipedestación.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Marcha_Bipedestación.csv"), System.IO.Path.Combine(resultsFolderPath, "03_Marcha_Bipedestación_Measure.csv"), true);
                                                        }
                                                        else//CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Marcha_Bipedestación.csv"), System.IO.Path.Combine(resultsFolderPath, "03_Marcha_Bipedestación_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "03_Marcha_Bipedestación_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 3 exports only a score file. There is no
                                            // measure branch, so the results folder gets
                                            // 04_Giro180_Marcha_Score.csv and never a 04_ measure
                                            // file.
                                            case 3: //Giro 180°(Marcha) Score

                                                // This source name contains a space, a degree sign,
                                                // parentheses and a space before _score. It must
                                                // match the file on disk exactly, apart from letter
                                                // case on Windows.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Giro 180°(Marcha) _score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Giro 180°(Marcha) _score.csv"), System.IO.Path.Combine(resultsFolderPath, "04_Giro180_Marcha_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Giro 180°(Marcha) _score.csv"), System.IO.Path.Combine(resultsFolderPath, "04_Giro180_Marcha_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "04_Giro180_Marcha_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // With only one file in this case, an IOException on
                                                // it is the only alert index 3 can raise.
                                                break;

                                            // Index 4 writes the 05_ pair for the _Der side from
                                            // folderCoursePath_Content[4].
                                            case 4: //FlexiónHombro_90_Derecho_Score

                                                // The source name holds the full-width brackets 【
                                                // and 】 around Der. The output name
                                                // 05_FlexiónHombro_90_Der_Score.csv drops them and
                                                // uses plain underscores.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_90【Der】_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_90【Der】_score.csv"), System.IO.Path.Combine(resultsFolderPath, "05_FlexiónHombro_90_Der_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_90【Der】_score.csv"), System.IO.Path.Combine(resultsFolderPath, "05_FlexiónHombro_90_Der_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "05_FlexiónHombro_90_Der_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // The measure source starts with FlugMeyer_ and ends
                                                // in _Der_90, an order different from the score
                                                // name. It is written as
                                                // 05_FlexiónHombro_90_Der_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90.csv"), System.IO.Path.Combine(resultsFolderPath, "05_FlexiónHombro_90_Der_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_90.csv"), System.IO.Path.Combine(resultsFolderPath, "05_FlexiónHombro_90_Der_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "05_FlexiónHombro_90_Der_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 5 mirrors index 4 for the _Izq side, writing
                                            // the 06_ pair from folderCoursePath_Content[5].
                                            case 5: //FlexionHombro_90_Izquierdo_Score

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_90【Izq】_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_90【Izq】_score.csv"), System.IO.Path.Combine(resultsFolderPath, "06_FlexiónHombro_90_Izq_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_90【Izq】_score.csv"), System.IO.Path.Combine(resultsFolderPath, "06_FlexiónHombro_90_Izq_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "06_FlexiónHombro_90_Izq_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // FlugMeyer_Flexión_Hombro_Izq_90.csv is written as
                                                // 06_FlexiónHombro_90_Izq_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90.csv"), System.IO.Path.Combine(resultsFolderPath, "06_FlexiónHombro_90_Izq_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_90.csv"), System.IO.Path.Combine(resultsFolderPath, "06_FlexiónHombro_90_Izq_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "06_FlexiónHombro_90_Izq_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 6 writes the 07_ pair for the _Der side, with
                                            // 180 in place of 90 in every name.
                                            case 6: // FlexiónHombro_180_Der_Score

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_180【Der】_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_180【Der】_score.csv"), System.IO.Path.Combine(resultsFolderPath, "07_FlexiónHombro_180_Der_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_180【Der】_score.csv"), System.IO.Path.Combine(resultsFolderPath, "07_FlexiónHombro_180_Der_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "07_FlexiónHombro_180_Der_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // FlugMeyer_Flexión_Hombro_Der_180.csv is written as
                                                // 07_FlexiónHombro_180_Der_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180.csv"), System.IO.Path.Combine(resultsFolderPath, "07_FlexiónHombro_180_Der_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_180.csv"), System.IO.Path.Combine(resultsFolderPath, "07_FlexiónHombro_180_Der_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "07_FlexiónHombro_180_Der_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 7 mirrors index 6 for _Izq, producing the 08_
                                            // pair from folderCoursePath_Content[7].
                                            case 7: // FlexiónHombro_180_Izq_Score

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_180【Izq】_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_180【Izq】_score.csv"), System.IO.Path.Combine(resultsFolderPath, "08_FlexiónHombro_180_Izq_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Hombro_180【Izq】_score.csv"), System.IO.Path.Combine(resultsFolderPath, "08_FlexiónHombro_180_Izq_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "08_FlexiónHombro_180_Izq_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // FlugMeyer_Flexión_Hombro_Izq_180.csv is written as
                                                // 08_FlexiónHombro_180_Izq_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180.csv"), System.IO.Path.Combine(resultsFolderPath, "08_FlexiónHombro_180_Izq_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_180.csv"), System.IO.Path.Combine(resultsFolderPath, "08_FlexiónHombro_180_Izq_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "08_FlexiónHombro_180_Izq_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 8 writes the 09_ pair marked _Der. Its score
                                            // source name, FlexionCodo_HombroAbduccion_score.csv,
                                            // carries no side marker and no accents, while the
                                            // measure source carries _Der.
                                            case 8: // FlexiónCodo_HombroEnAbdución_Der_Score

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexionCodo_HombroAbduccion_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            // The target carries _Der even though the source
                                                            // name does not; the side comes only from which
                                                            // index, and so which folder, is being processed.
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexionCodo_HombroAbduccion_score.csv"), System.IO.Path.Combine(resultsFolderPath, "09_FlexiónCodo_HombroEnAbdución_Der_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexionCodo_HombroAbduccion_score.csv"), System.IO.Path.Combine(resultsFolderPath, "09_FlexiónCodo_HombroEnAbdución_Der_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "09_FlexiónCodo_HombroEnAbdución_Der_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // The measure source name uses the accented spelling
                                                // and the _Der marker, unlike the score source
                                                // above.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCodo_HombroEnAbdución_Der.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCodo_HombroEnAbdución_Der.csv"), System.IO.Path.Combine(resultsFolderPath, "09_FlexiónCodo_HombroEnAbdución_Der_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCodo_HombroEnAbdución_Der.csv"), System.IO.Path.Combine(resultsFolderPath, "09_FlexiónCodo_HombroEnAbdución_Der_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "09_FlexiónCodo_HombroEnAbdución_Der_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 9 writes the 10_ pair marked _Izq from
                                            // folderCoursePath_Content[9].
                                            case 9: //FlexiónCodo_HombroEnAbdución_Izq_Score

                                                // This looks for the same score file name as index
                                                // 8. The two exports stay apart only because they
                                                // read from folderCoursePath_Content[8] and [9]; if
                                                // both entries held the same folder, the same score
                                                // would be written twice, as 09_ and 10_.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexionCodo_HombroAbduccion_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            // The same source file name as at index 8 is written
                                                            // under the 10_ prefix with _Izq.
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexionCodo_HombroAbduccion_score.csv"), System.IO.Path.Combine(resultsFolderPath, "10_FlexiónCodo_HombroEnAbdución_Izq_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexionCodo_HombroAbduccion_score.csv"), System.IO.Path.Combine(resultsFolderPath, "10_FlexiónCodo_HombroEnAbdución_Izq_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "10_FlexiónCodo_HombroEnAbdución_Izq_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // FlexiónCodo_HombroEnAbdución_Izq.csv is written as
                                                // 10_FlexiónCodo_HombroEnAbdución_Izq_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCodo_HombroEnAbdución_Izq.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCodo_HombroEnAbdución_Izq.csv"), System.IO.Path.Combine(resultsFolderPath, "10_FlexiónCodo_HombroEnAbdución_Izq_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCodo_HombroEnAbdución_Izq.csv"), System.IO.Path.Combine(resultsFolderPath, "10_FlexiónCodo_HombroEnAbdución_Izq_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "10_FlexiónCodo_HombroEnAbdución_Izq_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;


                                            // Index 10 writes the 11_ pair for _Der. As with
                                            // indexes 8 and 9, the score source
                                            // Rodilla_Boca_score.csv has no side marker, and index
                                            // 11 reads the same name from its own folder.
                                            case 10: // Rodilla_Boca_Der_Score

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Rodilla_Boca_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            // Rodilla_Boca_score.csv from
                                                            // folderCoursePath_Content[10] is written as
                                                            // 11_Test_RodillaBoca_Der_Score.csv, gaining a Test_
                                                            // part the source name lacks.
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Rodilla_Boca_score.csv"), System.IO.Path.Combine(resultsFolderPath, "11_Test_RodillaBoca_Der_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Rodilla_Boca_score.csv"), System.IO.Path.Combine(resultsFolderPath, "11_Test_RodillaBoca_Der_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "11_Test_RodillaBoca_Der_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // Test_RodillaBoca_Der.csv is written as
                                                // 11_Test_RodillaBoca_Der_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Test_RodillaBoca_Der.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Test_RodillaBoca_Der.csv"), System.IO.Path.Combine(resultsFolderPath, "11_Test_RodillaBoca_Der_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Test_RodillaBoca_Der.csv"), System.IO.Path.Combine(resultsFolderPath, "11_Test_RodillaBoca_Der_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "11_Test_RodillaBoca_Der_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 11 writes the 12_ pair for _Izq from
                                            // folderCoursePath_Content[11].
                                            case 11: // Rodilla_Boca_Izq_Score  

                                                // This is the same score file name as index 10, read
                                                // from a different folder and written under the 12_
                                                // prefix.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Rodilla_Boca_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Rodilla_Boca_score.csv"), System.IO.Path.Combine(resultsFolderPath, "12_Test_RodillaBoca_Izq_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Rodilla_Boca_score.csv"), System.IO.Path.Combine(resultsFolderPath, "12_Test_RodillaBoca_Izq_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "12_Test_RodillaBoca_Izq_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // Test_RodillaBoca_Izq.csv is written as
                                                // 12_Test_RodillaBoca_Izq_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Test_RodillaBoca_Izq.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Test_RodillaBoca_Izq.csv"), System.IO.Path.Combine(resultsFolderPath, "12_Test_RodillaBoca_Izq_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Test_RodillaBoca_Izq.csv"), System.IO.Path.Combine(resultsFolderPath, "12_Test_RodillaBoca_Izq_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "12_Test_RodillaBoca_Izq_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 12 writes the 13_ pair for _Der. The score
                                            // source FlexiónCaderaSedentación_score.csv again has
                                            // no side marker, and index 13 reuses the name.
                                            case 12: // FlexionCaderaSedentacion_Der_Score

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCaderaSedentación_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            // The target adds underscores the source name lacks:
                                                            // FlexiónCaderaSedentación_score.csv becomes
                                                            // 13_Flexión_Cadera_Sedentación_Der_Score.csv.
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCaderaSedentación_score.csv"), System.IO.Path.Combine(resultsFolderPath, "13_Flexión_Cadera_Sedentación_Der_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCaderaSedentación_score.csv"), System.IO.Path.Combine(resultsFolderPath, "13_Flexión_Cadera_Sedentación_Der_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "13_Flexión_Cadera_Sedentación_Der_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // Flexión_Cadera_Sedentación_Der.csv is written as
                                                // 13_Flexión_Cadera_Sedentación_Der_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Cadera_Sedentación_Der.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Cadera_Sedentación_Der.csv"), System.IO.Path.Combine(resultsFolderPath, "13_Flexión_Cadera_Sedentación_Der_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Cadera_Sedentación_Der.csv"), System.IO.Path.Combine(resultsFolderPath, "13_Flexión_Cadera_Sedentación_Der_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "13_Flexión_Cadera_Sedentación_Der_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                break;

                                            // Index 13 is the last index handled; it writes the
                                            // 14_ pair for _Izq from folderCoursePath_Content[13].
                                            case 13: // FlexionCaderaSedentacion_Izq_Score

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCaderaSedentación_score.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            // The same score source as index 12, this time from
                                                            // folderCoursePath_Content[13], is written as
                                                            // 14_Flexión_Cadera_Sedentación_Izq_Score.csv.
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCaderaSedentación_score.csv"), System.IO.Path.Combine(resultsFolderPath, "14_Flexión_Cadera_Sedentación_Izq_Score.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "FlexiónCaderaSedentación_score.csv"), System.IO.Path.Combine(resultsFolderPath, "14_Flexión_Cadera_Sedentación_Izq_Score.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "14_Flexión_Cadera_Sedentación_Izq_Score.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // Flexión_Cadera_Sedentación_Izq.csv is written as
                                                // 14_Flexión_Cadera_Sedentación_Izq_Measure.csv.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Cadera_Sedentación_Izq.csv")))
                                                {
                                                    try
                                                    {
                                                        if (CSV_DecimalSeparator_IsComma)   //CSV separator is comma.
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Cadera_Sedentación_Izq.csv"), System.IO.Path.Combine(resultsFolderPath, "14_Flexión_Cadera_Sedentación_Izq_Measure.csv"), true);
                                                        }
                                                        else //CSV separator is dot.
                                                        {
                                                            CsvFileTool.CSV_ChangeCommaToDot(System.IO.Path.Combine(folderCoursePath_Content[i], "Flexión_Cadera_Sedentación_Izq.csv"), System.IO.Path.Combine(resultsFolderPath, "14_Flexión_Cadera_Sedentación_Izq_Measure.csv"));
                                                        }
                                                    }
                                                    catch (System.IO.IOException)
                                                    {
                                                        // This is the last file the loop can write. After
                                                        // it, the thread goes on to the finally once any
                                                        // remaining indexes have been visited.
                                                        Dispatcher.Invoke(() => { new AlertDialog("ERROR", "14_Flexión_Cadera_Sedentación_Izq_Measure.csv no se pudo copiar.\nCompruebe que el fichero no esta abierto", AlertDialog.typeButton.OK, true).ShowDialog(); });
                                                    }
                                                }

                                                // After this break the loop moves to index 14 if the
                                                // array has one; such entries only trigger the
                                                // pause.
                                                break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception not caught per file lands here, for example a
                                // failure to create the results folder. It is only written to the
                                // log at Debug level, with no alert, so the user sees the wait
                                // dialog close as if the export had ended. Files written before
                                // the failure remain in the results folder.
                                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                            }
                            finally
                            {
                                // This runs after success and after a logged failure alike.
                                // Without it the modal wait dialog would never close,
                                // waitDialog.ShowDialog would not return, and the result window
                                // would stay blocked. Invoke waits until the UI thread has run
                                // Close, so the thread ends only after the dialog is gone.
                                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                {
                                    // Closing the wait dialog ends its modal loop, which lets
                                    // btExport_Click continue past waitDialog.ShowDialog.
                                    this.waitDialog.Close();
                                }));
                            }
                        }).Start();

                        // Blocks this handler in a modal loop that keeps pumping the dispatcher,
                        // which lets the worker's Invoke calls run: the separator read, each alert
                        // and the final Close. The thread was started just before this call, but
                        // its first Invoke waits until this loop begins, so Close cannot run
                        // before the dialog is shown.
                        waitDialog.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs failures on the UI side, such as the folder browser or the wait dialog
                // throwing, at Debug level without telling the user. Exceptions from the worker
                // never arrive here.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
    }
}
