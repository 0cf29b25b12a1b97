/*
 * Copies a course's per-exercise result CSV files into a "<course>.Results" folder that the user
 * picks, prints the result pages, and puts the workspace back into its earlier state when the
 * window closes. The export runs on a worker thread while a modal wait dialog blocks this window,
 * and the worker closes that dialog through the dispatcher when it finishes. The result pages are
 * split across three screens chosen by printScroll's value, which the mouse wheel also steps
 * through. Printing gives the seven grids a fixed size, writes them into an XPS file and hands it
 * to a print dialog. Closing the window, whether by button, print or timer tick, goes through a
 * delayed close that restores both view modes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

using System.IO;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;

using System.Threading;


namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_TelmeVik.xaml 的互動邏輯
    /// </summary>
    public partial class CourseResult_TelmeVik : System.Windows.Window
    {

        //**********
        #region "透過選定目錄的檔案進行Results轉存"    

        private void btExport_Click(object sender, RoutedEventArgs e)
        {
            // The outer handler only covers setup on the UI thread: showing the folder dialog and
            // creating the wait dialog. Errors inside the worker thread are caught by its own
            // handler and logged at Normal level instead of Debug.
            try
            {
                // The using block cannot end until waitDialog.ShowDialog returns below, and that
                // happens only after the worker closes the wait dialog. So
                // dialogMode2.SelectedPath is still valid for the whole time the worker thread
                // reads it.
                using (FolderBrowserDialog dialogMode2 = new FolderBrowserDialog())
                {
                    // The browser opens at HpgSettings.HpgDocumentFolder; the user can choose any
                    // other folder.
                    dialogMode2.SelectedPath = HpgSettings.HpgDocumentFolder;
                    DialogResult DResult = dialogMode2.ShowDialog();

                    // Cancel or close returns without creating a folder or starting a thread.
                    if (DResult == System.Windows.Forms.DialogResult.OK)
                    {
                        // An empty or null selection skips the export silently, with no message
                        // and no wait dialog.
                        if (dialogMode2.SelectedPath != null && dialogMode2.SelectedPath != "")
                        {
                            // waitDialog is a field, not a local. The worker's finally block and
                            // dispatcherTimer_Tick both close whatever dialog it currently holds,
                            // so a new instance is assigned before each export.
                            waitDialog = new WaitDialog(false);
                            waitDialog.Owner = this;

                            // 執行緒1：啟動XPS製作方式動作
                            Thread thread1 = new Thread(delegate ()
                            {

                                // Any exception here, such as a locked destination file, ends the
                                // loop at once. Files already copied stay in place, and the
                                // finally block still closes the wait dialog.
                                try
                                {
                                    // The output folder is named after the last path segment of
                                    // folderCoursePath, cut at its first dot. For example,
                                    // "D:\x\Course7.dat" gives the segment "Course7.dat", then
                                    // arr2[0] "Course7", then "<selected>\Course7.Results". A name
                                    // like "a.b.c" keeps only "a".
                                    string[] arr1 = folderCoursePath.Split('\\');
                                    string[] arr2 = arr1[arr1.Length - 1].Split('.');
                                    // The destination is built inside the thread from
                                    // dialogMode2.SelectedPath, so that value must stay unchanged
                                    // until the worker ends.
                                    string fileFolder = System.IO.Path.Combine(dialogMode2.SelectedPath, arr2[0] + ".Results");

                                    // 進行path重新命名處理行為
                                    // 先檢查fileFolder是否存在，如果未存在時產生資料夾
                                    if (System.IO.Directory.Exists(fileFolder) == false)
                                    {
                                        // CreateDirectory creates every missing parent folder as
                                        // well. If the folder already exists, the existing files
                                        // are kept and any with the same name are overwritten by
                                        // the copies below.
                                        System.IO.Directory.CreateDirectory(fileFolder);
                                    }



                                    // 一共10個檔案
                                    for (int i = 0; i < folderCoursePath_Content.Length; i++)
                                    {
                                        // The 100 ms pause runs before every item. With ten
                                        // folders that adds about one second in total, so the wait
                                        // dialog stays visible even when no files exist.
                                        Thread.Sleep(100);
                                        // The position in folderCoursePath_Content decides which
                                        // exercise's file names are looked for. Entry 0 must hold
                                        // the first exercise's files, entry 1 the second, and so
                                        // on. If the array is shorter than ten, the later cases
                                        // never run. Indices from 10 upward fall to default and
                                        // copy nothing.
                                        switch (i)
                                        {
                                            // Each case copies only the source files that exist
                                            // and skips missing ones without logging. The
                                            // overwrite flag true lets a repeated export replace
                                            // earlier copies. The two-digit prefix on each
                                            // destination name keeps the output folder sorted in
                                            // exercise order.
                                            case 0: // 1.Equilibrio Bipedestación
                                                // Cases 0 to 3 all read a score file with the same
                                                // name, "Tronco_score.csv". The destination names
                                                // differ by prefix, so the four copies do not
                                                // overwrite one another in the shared output folder.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "01_Equilibrio_Bipedestación_Score.csv"), true);
                                                }

                                                // The measure file's source name differs per
                                                // exercise and is used as the base of the
                                                // destination name, with "_Measure" added.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Equilibrio_Bipedestación.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Equilibrio_Bipedestación.csv")
                                                        , System.IO.Path.Combine(fileFolder, "01_Equilibrio_Bipedestación_Measure.csv"), true);

                                                }
                                                break;

                                            // Same pattern as case 0: a shared score file plus a
                                            // measure file, written with prefix 02.
                                            case 1: // 2.Marcha Bipedestación
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "02_Marcha_Bipedestación_Score.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Marcha_Bipedestación.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Marcha_Bipedestación.csv")
                                                        , System.IO.Path.Combine(fileFolder, "02_Marcha_Bipedestación_Measure.csv"), true);

                                                }
                                                break;

                                            // The source name "Equilibrio_Sedentación_1.csv" keeps
                                            // its numeric suffix in the destination, so prefix 03
                                            // and the suffix both appear.
                                            case 2: // 3.Equilibrio Sedentacion1
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "03_Equilibrio_Sedentación_1_Score.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_1.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_1.csv")
                                                        , System.IO.Path.Combine(fileFolder, "03_Equilibrio_Sedentación_1_Measure.csv"), true);

                                                }
                                                break;

                                            // Mirrors case 2 with suffix 2 and prefix 04.
                                            case 3: // 4.Equilibrio Sedentacion2
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Tronco_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "04_Equilibrio_Sedentación_2_Score.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_2.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Equilibrio_Sedentación_2.csv")
                                                        , System.IO.Path.Combine(fileFolder, "04_Equilibrio_Sedentación_2_Measure.csv"), true);

                                                }
                                                break;

                                            // Cases 4 and 5 also copy up to four part files
                                            // besides the score and measure files. Each part is
                                            // checked on its own, so a missing Part02 does not
                                            // stop Part03 or Part04 from being copied.
                                            case 4: // 5.Equilibrio Abduccion Hombro der
                                                // The source score name
                                                // "AbduciónHombro_Der_score.csv" has no underscore
                                                // between the two words, while the destination does.
                                                // Changing one name without the other breaks the
                                                // match.
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Der_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Der_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "05_Abdución_Hombro_Der_Score.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der.csv")
                                                         , System.IO.Path.Combine(fileFolder, "05_Abdución_Hombro_Der_Measure.csv"), true);
                                                }

                                                // Part files keep their Part0N suffix after
                                                // "_Measure", for example
                                                // "Abdución_Hombro_Der_Part01.csv" becomes
                                                // "05_Abdución_Hombro_Der_Measure_Part01.csv".
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part01.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part01.csv")
                                                         , System.IO.Path.Combine(fileFolder, "05_Abdución_Hombro_Der_Measure_Part01.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part02.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part02.csv")
                                                         , System.IO.Path.Combine(fileFolder, "05_Abdución_Hombro_Der_Measure_Part02.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part03.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part03.csv")
                                                         , System.IO.Path.Combine(fileFolder, "05_Abdución_Hombro_Der_Measure_Part03.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part04.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Der_Part04.csv")
                                                         , System.IO.Path.Combine(fileFolder, "05_Abdución_Hombro_Der_Measure_Part04.csv"), true);

                                                }

                                                break;

                                            // Left-side counterpart of case 4 with prefix 06; the
                                            // same source-name spelling rules apply.
                                            case 5: // 6.Equilibrio Abduccion Hombro Izq
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Izq_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "AbduciónHombro_Izq_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "06_Abdución_Hombro_Izq_Score.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq.csv")
                                                         , System.IO.Path.Combine(fileFolder, "06_Abdución_Hombro_Izq_Measure.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part01.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part01.csv")
                                                         , System.IO.Path.Combine(fileFolder, "06_Abdución_Hombro_Izq_Measure_Part01.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part02.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part02.csv")
                                                         , System.IO.Path.Combine(fileFolder, "06_Abdución_Hombro_Izq_Measure_Part02.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part03.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part03.csv")
                                                         , System.IO.Path.Combine(fileFolder, "06_Abdución_Hombro_Izq_Measure_Part03.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part04.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "Abdución_Hombro_Izq_Part04.csv")
                                                         , System.IO.Path.Combine(fileFolder, "06_Abdución_Hombro_Izq_Measure_Part04.csv"), true);

                                                }


                                                break;

                                            // Cases 6 to 9 copy only a score and a measure file.
                                            // Their source names already carry the full exercise
                                            // prefix, so only the number is added, and the
                                            // lowercase "score" becomes "Score".
                                            case 6: // 7.Equilibrio Flexion Hombro Der
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "07_FlugMeyer_Flexión_Hombro_Der_Score.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Der.csv")
                                                         , System.IO.Path.Combine(fileFolder, "07_FlugMeyer_Flexión_Hombro_Der_Measure.csv"), true);

                                                }

                                                break;

                                            // Left-side counterpart of case 6 with prefix 08.
                                            case 7: // 8.Equilibrio Flexion Hombro Izq
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "08_FlugMeyer_Flexión_Hombro_Izq_Score.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Flexión_Hombro_Izq.csv")
                                                         , System.IO.Path.Combine(fileFolder, "08_FlugMeyer_Flexión_Hombro_Izq_Measure.csv"), true);

                                                }
                                                break;

                                            // Same two-file pattern as cases 6 and 7, with prefix
                                            // 09.
                                            case 8: // 9.Equilibrio Telefono Der
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "09_FlugMeyer_Teléfono_Der_Score.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Der.csv")
                                                         , System.IO.Path.Combine(fileFolder, "09_FlugMeyer_Teléfono_Der_Measure.csv"), true);

                                                }

                                                break;

                                            // Last handled index; prefix 10 completes the
                                            // ten-entry numbering.
                                            case 9: // 10.Equilibrio Telefono Izq
                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq_score.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq_score.csv")
                                                        , System.IO.Path.Combine(fileFolder, "10_FlugMeyer_Teléfono_Izq_Score.csv"), true);
                                                }

                                                if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq.csv")) == true)
                                                {
                                                    System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[i], "FlugMeyer_Teléfono_Izq.csv")
                                                         , System.IO.Path.Combine(fileFolder, "10_FlugMeyer_Teléfono_Izq_Measure.csv"), true);

                                                }

                                                break;

                                            // Any index above 9 still pays the 100 ms sleep but
                                            // copies nothing.
                                            default:

                                                break;
                                        }
                                    }



                                }
                                catch (Exception err)
                                {
                                    // The failure is only logged. The user sees the wait dialog
                                    // close as it would after success, and no error message is
                                    // shown.
                                    LogOut.WriteLine(err.Message + Environment.NewLine + err.StackTrace, LogOut.LogLevel.Normal);
                                }
                                finally
                                {
                                    //*************************************
                                    // 執行緒UI更新處理
                                    //*************************************
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                        delegate ()
                                        {
                                            // waitDialog belongs to the UI thread, so it is closed
                                            // through this window's Dispatcher. Invoke blocks the
                                            // worker until the close has run. Closing the dialog
                                            // ends the ShowDialog call in the click handler, which
                                            // then lets the using block dispose the folder dialog.
                                            waitDialog.Close();
                                        }
                                        ));
                                    //*************************************
                                }
                            });
                            // The thread must start before ShowDialog, because ShowDialog blocks
                            // this handler until the dialog closes. If the worker reaches its
                            // finally first, its Invoke waits in the queue until the dialog's
                            // message loop processes it.
                            thread1.Start();
                            // Modal and owned by this window, so the results window cannot be used
                            // during the copy.
                            waitDialog.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Only setup failures reach this handler, and they are logged at Debug level.
                LogOut.WriteLine(err.Message + Environment.NewLine + err.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        #endregion

        /// <summary>
        /// Maps the scroll value to one of three screens: 1 shows grids 1 to 3, 2 shows grids 4 to
        /// 6, and 3 shows grid 7 alone. Printing also depends on this, because it sets the value to
        /// bring each group onto the screen before writing it.
        /// </summary>
        private void printScroll_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // The cast truncates, so 2.9 counts as 2. Values outside 1 to 3 hit default and leave
            // visibility as it was.
            switch ((int)printScroll.Value)
            {
                case 1:
                    grid1.Visibility = System.Windows.Visibility.Visible;
                    grid2.Visibility = System.Windows.Visibility.Visible;
                    grid3.Visibility = System.Windows.Visibility.Visible;
                    grid4.Visibility = System.Windows.Visibility.Collapsed;
                    grid5.Visibility = System.Windows.Visibility.Collapsed;
                    grid6.Visibility = System.Windows.Visibility.Collapsed;
                    grid7.Visibility = System.Windows.Visibility.Collapsed;

                    break;

                case 2:

                    grid1.Visibility = System.Windows.Visibility.Collapsed;
                    grid2.Visibility = System.Windows.Visibility.Collapsed;
                    grid3.Visibility = System.Windows.Visibility.Collapsed;
                    grid4.Visibility = System.Windows.Visibility.Visible;
                    grid5.Visibility = System.Windows.Visibility.Visible;
                    grid6.Visibility = System.Windows.Visibility.Visible;
                    grid7.Visibility = System.Windows.Visibility.Collapsed;

                    break;

                case 3:
                    grid1.Visibility = System.Windows.Visibility.Collapsed;
                    grid2.Visibility = System.Windows.Visibility.Collapsed;
                    grid3.Visibility = System.Windows.Visibility.Collapsed;
                    grid4.Visibility = System.Windows.Visibility.Collapsed;
                    grid5.Visibility = System.Windows.Visibility.Collapsed;
                    grid6.Visibility = System.Windows.Visibility.Collapsed;
                    grid7.Visibility = System.Windows.Visibility.Visible;

                    break;
                // An unmatched value changes nothing, so the previous screen stays visible.
                default:
                    break;

            }
        }

        /// <summary>
        /// The mouse wheel moves one screen per notch and never leaves the range 1 to 3. It sets
        /// printScroll.Value, which raises printScroll_ValueChanged to swap the visible grids.
        /// </summary>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta (wheel away from the user) goes back one screen; on screen 1
            // nothing happens.
            if (e.Delta > 0) // 上一頁
            {
                if ((int)printScroll.Value == 2)
                {
                    printScroll.Value = 1;
                }
                else if ((int)printScroll.Value == 3)
                {
                    printScroll.Value = 2;
                }
            }
            else // 下一頁
            {

                // Delta zero or negative moves forward; on screen 3 nothing happens.
                if ((int)printScroll.Value == 1)
                {
                    printScroll.Value = 2;
                }
                else if ((int)printScroll.Value == 2)
                {

                    printScroll.Value = 3;
                }
            }
        }


        //**********
        #region "Timer專用列印控制" 
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The flag is set before the UI work below, so it is already true by the time the
            // window is re-enabled and closed.
            controlTime_ForceFinish = true;

            // A DispatcherTimer tick already runs on this window's thread. Invoke on the same
            // dispatcher therefore runs the delegate at once, and the nested Invoke for this
            // window does the same.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    // The timer path re-enables this window because btPrint_Click disables it. The
                    // player is reset to frame 0 if one exists, the timer is stopped so this
                    // handler runs only once, and the wait dialog is closed.
                    this.IsEnabled = true; // 當整個流程完成時還原到可執行狀態 

                    // 還原第一畫面為0frame狀態
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        // 更動視訊控制器處理
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                // The null check skips the reset when no player control exists.
                                // The call goes through the player's own dispatcher, which may
                                // differ from this window's.
                                WorkSpace.workSpace_playerControl1.GoToFrame(0);
                            }));
                    }

                    //控制UI處理
                    dispatcherTimer.Stop();

                    // 關閉等待視窗
                    waitDialog.Close();

                    //*************************************
                    // 執行緒UI更新處理
                    //*************************************
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            // 還原MainWindow可執行狀態
                            this.IsEnabled = true;

                        }));
                    // MainWindow is re-enabled through its own dispatcher; Invoke waits until that
                    // has run.
                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            // 還原MainWindow可執行狀態
                            MainWindow.myMainWindows.IsEnabled = true;

                        }));
                    //*************************************

                }));

            // 關閉result
            this.btnClose_Click(null, null);

            // Both resource keys must exist in the application resources, because ToString is
            // called straight on the TryFindResource result. The window's close is already queued
            // about 100 ms ahead by btnClose_Click.
            AlertDialog alertDialog = new AlertDialog(System.Windows.Application.Current.TryFindResource("CourseResult_Error_Title").ToString(),
                System.Windows.Application.Current.TryFindResource("CourseResult_Error_Message").ToString(),
                AlertDialog.typeButton.OK, false);
            // Show is non-modal, so the tick handler returns at once while the alert stays open
            // independently of the closing results window.
            alertDialog.Show();
        }

        #endregion

        /// <summary>
        /// Print flow: fix the page size, write seven page visuals into out.xps, restore the
        /// layout, show the print dialog, then close the results window and switch the workspace to
        /// real-time view. The window is closed even when printing fails.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the window blocks user input while layout is changed and pages are
            // captured; finally turns it back on.
            this.IsEnabled = false;

            try
            {
                // The screen the user was viewing is remembered so it can be shown again after
                // printing steps through all three screens.
                int i = (int)printScroll.Value; // 紀錄目前頁面

                // 開始進行iamge轉換動作
                grid1.Width = 794;
                // Every grid gets 794 by 1123 device-independent units. At 96 units per inch this
                // is about an A4 sheet (210 x 297 mm gives 793.7 x 1122.5), so each written visual
                // is laid out at page size.
                grid1.Height = 1123;
                grid2.Width = 794;
                grid2.Height = 1123;
                grid3.Width = 794;
                grid3.Height = 1123;
                grid4.Width = 794;
                grid4.Height = 1123;
                grid5.Width = 794;
                grid5.Height = 1123;
                grid6.Width = 794;
                grid6.Height = 1123;
                grid7.Width = 794;
                grid7.Height = 1123;

                // InvalidateVisual and DoEvents let pending layout and render messages run, so the
                // new sizes take effect before capture.
                this.InvalidateVisual();
                System.Windows.Forms.Application.DoEvents();

                // 啟動XPS製作方式動作
                if (System.IO.File.Exists(folderCoursePath + "\\out.xps") == true)
                {
                    // Any earlier out.xps in the course folder is deleted so the package is
                    // created from scratch rather than opened from existing content.
                    System.IO.File.Delete(folderCoursePath + "\\out.xps");
                }

                // The XPS document stays open until the print dialog closes, because that dialog
                // receives it. Only then does the using block dispose it.
                using (System.Windows.Xps.Packaging.XpsDocument xpsDocument = new System.Windows.Xps.Packaging.XpsDocument(folderCoursePath + "\\out.xps", System.IO.FileAccess.ReadWrite))
                {
                    System.Windows.Xps.XpsDocumentWriter xpsWriter = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                    // The collator collects every Write call between BeginBatchWrite and
                    // EndBatchWrite into one document. Each written visual becomes one page, seven
                    // pages in total.
                    System.Windows.Documents.Serialization.SerializerWriterCollator visualWriter = xpsWriter.CreateVisualsCollator();
                    visualWriter.BeginBatchWrite();

                    // 頁面1
                    printScroll.Value = 1;
                    // Switching the screen before each group makes those grids visible when they
                    // are written; DoEvents lets that visibility change be processed first.
                    System.Windows.Forms.Application.DoEvents();
                    // Screen 1 gives pages one to three, in this order.
                    visualWriter.Write(gridToPrint_Vertical);
                    visualWriter.Write(gridToPrint_Vertical2);
                    visualWriter.Write(gridToPrint_Vertical3);


                    // 頁面2
                    printScroll.Value = 2;
                    // Screen 2 gives pages four to six.
                    System.Windows.Forms.Application.DoEvents();
                    visualWriter.Write(gridToPrint_Vertical4);
                    visualWriter.Write(gridToPrint_Vertical5);
                    visualWriter.Write(gridToPrint_Vertical6);


                    // 頁面3
                    printScroll.Value = 3;
                    // Screen 3 holds only grid 7, so it adds a single page.
                    System.Windows.Forms.Application.DoEvents();
                    visualWriter.Write(gridToPrint_Vertical7);


                    // EndBatchWrite finishes the batch; it must run before the document is passed
                    // to the print dialog.
                    visualWriter.EndBatchWrite();


                    // 恢復可以顯示屬性，裡面透過Double.NaN，達到活動化的讀取方式。
                    grid1.Width = Double.NaN;
                    // NaN is WPF's Auto size, so each grid goes back to sizing from its layout
                    // instead of the fixed page size.
                    grid1.Height = Double.NaN;
                    grid2.Width = Double.NaN;
                    grid2.Height = Double.NaN;
                    grid3.Width = Double.NaN;
                    grid3.Height = Double.NaN;
                    grid4.Width = Double.NaN;
                    grid4.Height = Double.NaN;
                    grid5.Width = Double.NaN;
                    grid5.Height = Double.NaN;
                    grid6.Width = Double.NaN;
                    grid6.Height = Double.NaN;
                    grid7.Width = Double.NaN;
                    grid7.Height = Double.NaN;
                    this.InvalidateVisual();
                    // Setting the saved value again raises printScroll_ValueChanged, which
                    // restores the visibility for the screen the user had open.
                    printScroll.Value = i;
                    System.Windows.Forms.Application.DoEvents();


                    // 開啟列印XPS檔案動作
                    PrintDialog_ResultPage showPrintDialog = new PrintDialog_ResultPage(xpsDocument);
                    // Modal; the code below runs only after the print dialog is closed.
                    showPrintDialog.ShowDialog();


                }
            }
            catch (Exception err)
            {
                // Failures are logged only. The steps after finally still close the window and
                // switch the view.
                LogOut.WriteLine(err.Message + Environment.NewLine + err.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                // Runs on success and failure alike, so the window never stays disabled.
                this.IsEnabled = true;
            }

            // btnClose_Click only schedules a close about 100 ms later, so Close_CourseResult and
            // the view switch below run while this window is still open.
            btnClose_Click(null, null);
            // After the window is scheduled to close, the view is switched to real time.
            CourseResultHelper.Close_CourseResult();

            // 透過強制切換的方式進行最後顯示動作
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Closes the window after about 100 ms from a short-lived thread and returns at once.
        /// sender and e are not read, which is why the print and timer paths pass null.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // 透過執行緒延遲後關閉視窗
            Thread thread3 = new Thread(delegate ()
            {
                // The pause runs off the UI thread, so the window keeps processing messages, such
                // as the print or timer follow-up work, before closing.
                Thread.Sleep(100);

                // Close must run on the window's own thread, hence the Dispatcher call.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate ()
                    {

                        // 關閉視窗
                        this.Close();

                    }));
            });
            thread3.Start();



        }

        /// <summary>
        /// Every close path, including the title-bar button, runs this. It clears
        /// WorkSpace.NotShow_ToolPanel and puts both views back into the modes stored in the
        /// original* fields.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Reset before the screens are restored.
            WorkSpace.NotShow_ToolPanel = false;
            // Restores both workspace views before the window finishes closing.
            BackToOriginalScreenState();
        }

        /// <summary>
        /// Runs after the window is gone and sets SubScreen_Helper.BlockRefresh back to false.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
         
            // **描繪Kinect SkeUI檢查BlockRefresh行為
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Restores each workspace view on its own, from the original* fields. Any screen type
        /// other than color, depth or 3D leaves that view unchanged. Invoke blocks the closing
        /// window until the workspace has applied both changes.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            // 檢查螢幕狀態，並且更換行為
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    #region "還原主畫面模式"

                    // View 1 uses originalScreenType and the angles originalAngleX and
                    // originalAngleY.
                    if (originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR)
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                    }
                    else if (originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR)
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                    }
                    else if (originalScreenType == WorkSpace.ScreenType._3D)
                    {
                        // The 3D switch is given the saved X and Y angles, with true as its third
                        // argument.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);
                    }


                    // View 2 uses its own fields (originalScreenType2 and the angles ending in 2),
                    // so the two views can return to different modes.
                    if (originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR)
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                    }
                    else if (originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR)
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                    }
                    else if (originalScreenType2 == WorkSpace.ScreenType._3D)
                    {
                        // Same 3D restore as view 1, with view 2's saved angles.
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
                    }
                    #endregion

                }));

        }



    }

}
