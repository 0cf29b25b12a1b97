/*
 * Walks through the ten exercises of a course in a fixed order. For each one that has a folder,
 * has no SKIP marker file and has no CSV yet, it writes a result CSV. It first asks the workspace,
 * on its dispatcher thread, to open that exercise's recording. It then polls the shared player and
 * measure controls until the video is charged and frames exist. Finally it casts the current
 * measure control to the type that exercise expects and calls CreateCSV. State is shared through
 * static members of WorkSpace, CourseResultHelper and MeasureHelper, so each load request must
 * come before its wait, and each wait before its export.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using OpenTK;
using System.Diagnostics;
using System.Windows.Markup;
using DRABEVEL.Measure;
using OpenTK.Input;
using System.IO.Compression;
using System.Windows.Threading;
using CSharp_Theora;
using System.Threading;
using DRABEVEL.Measure.TelmeVik;

namespace DRABEVEL
{
    namespace CourseResult
    {
        /// <summary>
        /// CourseResult_TelmeVik.xaml の相互作用ロジック
        /// </summary>
        public partial class CourseResult_TelmeVik : Window
        {
            /// <summary>
            /// Blocks the calling thread from start to end, since every wait is a Thread.Sleep poll
            /// with DoEvents. It returns once all blocks are done, once controlTime_ForceFinish is
            /// seen, or after an exception is logged. Exercises whose CSV already exists are passed
            /// over, so calling it again after an early return carries on with the ones still
            /// missing.
            /// </summary>
            private void GenerateCSV()
            {
                // One try covers all ten exercises. A failure in any step, such as the cast of a
                // measure control of another type, stops every exercise after it. CSV files
                // already written stay on disk.
                try
                {
                    // Waits while at least one of the ten exercises is present and not skipped,
                    // and the player has no video loaded. It stops waiting once a video is charged
                    // or every exercise is skipped or has no folder, as in the checks below.
                    while (((folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Bipedestación && !File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Bipedestación] + "\\SKIP")) || (folderCoursePath_Content.Length > exerciseNumber_Marcha_Bipedestación && !File.Exists(folderCoursePath_Content[exerciseNumber_Marcha_Bipedestación] + "\\SKIP")) || (folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Sedentación_1 && !File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_1] + "\\SKIP")) || (folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Sedentación_2 && !File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_2] + "\\SKIP")) || (folderCoursePath_Content.Length > exerciseNumber_Abdución_Hombro_Der && !File.Exists(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der] + "\\SKIP")) || (folderCoursePath_Content.Length > exerciseNumber_Abdución_Hombro_Izq && !File.Exists(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq] + "\\SKIP")) || (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Der && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\SKIP")) || (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Izq && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\SKIP")) || (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Teléfono_Der && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Der] + "\\SKIP")) || (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Teléfono_Izq && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Izq] + "\\SKIP")))
                            && (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged))
                    {
                        // Polls every 10 ms. This loop has no timeout, so it runs until one of its
                        // exit conditions holds or controlTime_ForceFinish is set.
                        Thread.Sleep(10);
                        // Application.DoEvents processes the Windows Forms messages queued for
                        // this thread on each poll, so message-driven work on this thread can
                        // still run while the method waits.
                        System.Windows.Forms.Application.DoEvents();
                        // Checked after each sleep, so a forced finish is noticed within about one
                        // 10 ms poll plus the DoEvents time. Returning from this first wait writes
                        // no CSV at all.
                        if (controlTime_ForceFinish == true)
                            return;
                    }

                    // One-second pause placed before each of the ten exercise blocks. With ten
                    // such pauses, the method takes at least about ten seconds even when every
                    // exercise is skipped or already exported.
                    Thread.Sleep(1000);

                    // Presence test repeated in every block: the index must lie inside
                    // folderCoursePath_Content, and the folder must not contain a file named SKIP.
                    // For example, with three folders, an exercise number of 3 or more counts as
                    // absent and the array is never indexed. File.Exists is false for a directory,
                    // so only a file called SKIP marks a skip.
                    if (folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Bipedestación && !File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Bipedestación] + "\\SKIP"))
                    {
                        // The path goes into a field, and that same field is what CreateCSV
                        // receives at the end of this block.
                        csvExercisePath_Equilibrio_Bipedestación = Path.Combine(folderCoursePath_Content[exerciseNumber_Equilibrio_Bipedestación], "Equilibrio_Bipedestación.csv");
                        // An existing CSV counts as a finished export, so the video is not loaded
                        // again and the block does nothing more.
                        if (!File.Exists(csvExercisePath_Equilibrio_Bipedestación))
                        {
                            // The reload is avoided only when this exercise is already the
                            // selected item and the current measure control is exactly 体幹. GetType
                            // equality does not accept a subclass. In every other case the
                            // recording is opened anew.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Equilibrio_Bipedestación || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(Measure.基本運動.体幹)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // IsVideoCharged is cleared before the new file is requested
                                    // so that the wait below depends on the new video. A true
                                    // value left over from the previous recording could otherwise
                                    // end the wait at once.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // SelectedItem is set before the file request, so later reload
                                    // tests and other readers of CourseResultHelper see this
                                    // exercise as the current one.
                                    CourseResultHelper.SelectedItem = exerciseNumber_Equilibrio_Bipedestación;
                                    // Receives this exercise's folder and the course title.
                                    // Dispatcher.Invoke is synchronous, so the request has been
                                    // made on the workspace's dispatcher thread before the polling
                                    // below begins.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Equilibrio_Bipedestación], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // The wait ends only when four things hold: a player control
                                // exists, it reports a charged video, a measure control exists,
                                // and the player has a nonzero frame count. Like the first wait,
                                // it has no timeout.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // A forced finish here leaves this exercise without a CSV. Because
                                // the file is checked first, a later call starts again from this
                                // exercise. Once the wait ends, the control is cast to 体幹. A
                                // control of any other type throws at that cast, and the catch
                                // then ends the whole method.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.基本運動.体幹)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_Equilibrio_Bipedestación);
                        }
                    }

                    // Same pause as before the first block. Each later block repeats that pattern
                    // with its own exercise number, file name and expected measure type.
                    Thread.Sleep(1000);

                    // Second exercise. It is exported through the 体幹 control, like the first; only
                    // the exercise number and the file name differ.
                    if (folderCoursePath_Content.Length > exerciseNumber_Marcha_Bipedestación && !File.Exists(folderCoursePath_Content[exerciseNumber_Marcha_Bipedestación] + "\\SKIP"))
                    {
                        csvExercisePath_Marcha_Bipedestación = Path.Combine(folderCoursePath_Content[exerciseNumber_Marcha_Bipedestación], "Marcha_Bipedestación.csv");
                        // An existing Marcha_Bipedestación.csv means this exercise is done, and
                        // the block falls through to the next pause.
                        if (!File.Exists(csvExercisePath_Marcha_Bipedestación))
                        {
                            // Reload test as in the first block, again expecting exactly 体幹 and
                            // the matching selected item.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Marcha_Bipedestación || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(Measure.基本運動.体幹)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Reset so the following wait cannot be ended by the video of
                                    // the exercise handled just before.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    CourseResultHelper.SelectedItem = exerciseNumber_Marcha_Bipedestación;
                                    // Opens this exercise's folder synchronously on the
                                    // dispatcher, before polling starts.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Marcha_Bipedestación], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // Same polling as in the first block. The export after it writes
                                // Marcha_Bipedestación.csv through the single-path CreateCSV of
                                // 体幹.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // Returning here leaves the first exercise's CSV, if written, in
                                // place, and this one unwritten.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.基本運動.体幹)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_Marcha_Bipedestación);

                        }
                    }

                    // Pause before the third block.
                    Thread.Sleep(1000);

                    // Third exercise, the first of two sitting balance entries, again measured
                    // through 体幹.
                    if (folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Sedentación_1 && !File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_1] + "\\SKIP"))
                    {
                        csvExercisePath_Equilibrio_Sedentación_1 = Path.Combine(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_1], "Equilibrio_Sedentación_1.csv");
                        // Skips the load and export when Equilibrio_Sedentación_1.csv already
                        // exists.
                        if (!File.Exists(csvExercisePath_Equilibrio_Sedentación_1))
                        {
                            // A different selected item or a measure control of another type
                            // forces the reload below.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Equilibrio_Sedentación_1 || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(Measure.基本運動.体幹)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Cleared so that only the newly requested video can satisfy
                                    // the wait.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    CourseResultHelper.SelectedItem = exerciseNumber_Equilibrio_Sedentación_1;
                                    // Opens the third exercise's folder with the course title.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_1], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // Waits for a charged video with frames and a measure control
                                // before the 体幹 cast and export.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit point of the third block.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.基本運動.体幹)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_Equilibrio_Sedentación_1);

                        }
                    }

                    // Pause before the fourth block.
                    Thread.Sleep(1000);

                    // Fourth exercise, the second sitting balance entry. It uses 体幹 and its own _2
                    // file name.
                    if (folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Sedentación_2 && !File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_2] + "\\SKIP"))
                    {
                        csvExercisePath_Equilibrio_Sedentación_2 = Path.Combine(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_2], "Equilibrio_Sedentación_2.csv");
                        // An existing Equilibrio_Sedentación_2.csv ends this block without loading
                        // anything.
                        if (!File.Exists(csvExercisePath_Equilibrio_Sedentación_2))
                        {
                            // Reload test identical in shape to the earlier 体幹 blocks.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Equilibrio_Sedentación_2 || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(Measure.基本運動.体幹)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Stale charge flag cleared before the load request.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    CourseResultHelper.SelectedItem = exerciseNumber_Equilibrio_Sedentación_2;
                                    // Opens the fourth exercise's folder on the dispatcher thread.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_2], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // Same 10 ms polling; the single-path 体幹 export follows once the
                                // wait ends.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit point of the fourth block.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.基本運動.体幹)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_Equilibrio_Sedentación_2);

                        }
                    }

                    // Pause before the right shoulder abduction block.
                    Thread.Sleep(1000);

                    // Right shoulder abduction differs from the 体幹 blocks. It derives one base
                    // path, four part paths and a score table path, and it exports through
                    // AbduciónHombro.
                    if (folderCoursePath_Content.Length > exerciseNumber_Abdución_Hombro_Der && !File.Exists(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der] + "\\SKIP"))
                    {
                        // Base path handed to CreateCSV. It plays no part in the existence test
                        // below, so this file existing on its own does not prevent an export.
                        csvExercisePath_Abdución_Hombro_Der = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der.csv");
                        // The part paths numbered 01 to 04 are the files whose presence decides
                        // whether this exercise is exported.
                        csvExercisePath_Abdución_Hombro_Der_Part1 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der_Part01.csv");
                        csvExercisePath_Abdución_Hombro_Der_Part2 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der_Part02.csv");
                        csvExercisePath_Abdución_Hombro_Der_Part3 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der_Part03.csv");
                        csvExercisePath_Abdución_Hombro_Der_Part4 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der_Part04.csv");
                        // Score table path, used only as the second argument of the two-argument
                        // CreateCSV.
                        string csvSoreTablePath = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "AbduciónHombro_Der_score.csv");
                        // Export runs if any one of the four part files is missing. For example,
                        // with Part01 to Part03 present and Part04 absent, the video is loaded and
                        // CreateCSV is called again.
                        if (!File.Exists(csvExercisePath_Abdución_Hombro_Der_Part1) || !File.Exists(csvExercisePath_Abdución_Hombro_Der_Part2) || !File.Exists(csvExercisePath_Abdución_Hombro_Der_Part3) || !File.Exists(csvExercisePath_Abdución_Hombro_Der_Part4))
                        {
                            // No reload happens only when this exercise is selected and the
                            // control is exactly AbduciónHombro.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Abdución_Hombro_Der || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.TelmeVik.AbduciónHombro)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Charge flag cleared so the wait tracks the abduction
                                    // recording just requested.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    CourseResultHelper.SelectedItem = exerciseNumber_Abdución_Hombro_Der;
                                    // Opens the right abduction folder with the course title.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // Polls until the abduction video is charged and has frames.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit point of this block. Otherwise the control is cast to
                                // AbduciónHombro and given the base path and the score table path.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.TelmeVik.AbduciónHombro)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_Abdución_Hombro_Der, csvSoreTablePath);
                        }
                    }

                    // Pause before the left shoulder abduction block.
                    Thread.Sleep(1000);

                    // Left shoulder abduction mirrors the right side: the same four-part test and
                    // the same two-argument export, with Izq file names.
                    if (folderCoursePath_Content.Length > exerciseNumber_Abdución_Hombro_Izq && !File.Exists(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq] + "\\SKIP"))
                    {
                        // Base path for the left side, passed to CreateCSV but not checked for
                        // existence.
                        csvExercisePath_Abdución_Hombro_Izq = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq.csv");
                        csvExercisePath_Abdución_Hombro_Izq_Part1 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq_Part01.csv");
                        csvExercisePath_Abdución_Hombro_Izq_Part2 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq_Part02.csv");
                        csvExercisePath_Abdución_Hombro_Izq_Part3 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq_Part03.csv");
                        csvExercisePath_Abdución_Hombro_Izq_Part4 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq_Part04.csv");
                        // Left-side score table path, the second argument of CreateCSV.
                        string csvSotreTablePath = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "AbduciónHombro_Izq_score.csv");
                        // Any missing part file among Part01 to Part04 triggers the export.
                        if (!File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part1) || !File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part2) || !File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part3) || !File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part4))
                        {
                            // Expects exactly AbduciónHombro and this exercise as the selected
                            // item.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Abdución_Hombro_Izq || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.TelmeVik.AbduciónHombro)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Charge flag cleared before requesting the left abduction
                                    // file.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    CourseResultHelper.SelectedItem = exerciseNumber_Abdución_Hombro_Izq;
                                    // Opens the left abduction folder on the dispatcher thread.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // Waits for the left abduction video and its frame count.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit point before the two-argument export of the left
                                // side.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.TelmeVik.AbduciónHombro)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_Abdución_Hombro_Izq, csvSotreTablePath);
                        }
                    }

                    // Pause before the right shoulder flexion block.
                    Thread.Sleep(1000);

                    // Right shoulder flexion returns to a single CSV path, like the 体幹 blocks, but
                    // expects a FlugMeyer_Flexión_Hombro control.
                    if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Der && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\SKIP"))
                    {
                        csvExercisePath_FlugMeyer_Flexión_Hombro_Der = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der], "FlugMeyer_Flexión_Hombro_Der.csv");
                        // An existing FlugMeyer_Flexión_Hombro_Der.csv marks this exercise as
                        // done.
                        if (!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der))
                        {
                            // Reload unless this exercise is selected and the control is exactly
                            // FlugMeyer_Flexión_Hombro.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Der || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(Measure.TelmeVik.FlugMeyer_Flexión_Hombro)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Stale charge flag cleared before loading.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Der;
                                    // Opens the right flexion folder with the course title.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // Polls until the flexion video is ready, then casts to
                                // FlugMeyer_Flexión_Hombro for the single-path export.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit point of the right flexion block.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.TelmeVik.FlugMeyer_Flexión_Hombro)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_FlugMeyer_Flexión_Hombro_Der);

                        }
                    }

                    // Pause before the left shoulder flexion block.
                    Thread.Sleep(1000);

                    // Left shoulder flexion, handled exactly like the right side with Izq names.
                    if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Izq && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\SKIP"))
                    {
                        csvExercisePath_FlugMeyer_Flexión_Hombro_Izq = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq], "FlugMeyer_Flexión_Hombro_Izq.csv");
                        // Skips when FlugMeyer_Flexión_Hombro_Izq.csv already exists.
                        if (!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq))
                        {
                            // Same exact-type test against FlugMeyer_Flexión_Hombro.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Izq || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(Measure.TelmeVik.FlugMeyer_Flexión_Hombro)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Charge flag cleared before the left flexion request.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Izq;
                                    // Opens the left flexion folder on the dispatcher thread.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // Waits for the left flexion video before its export.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit point of the left flexion block.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.TelmeVik.FlugMeyer_Flexión_Hombro)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_FlugMeyer_Flexión_Hombro_Izq);

                        }
                    }

                    // Pause before the right telephone block.
                    Thread.Sleep(1000);

                    // Right telephone exercise, exported through a FlugMeyer_Teléfono control with
                    // one CSV path.
                    if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Teléfono_Der && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Der] + "\\SKIP"))
                    {
                        csvExercisePath_FlugMeyer_Teléfono_Der = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Der], "FlugMeyer_Teléfono_Der.csv");
                        // An existing FlugMeyer_Teléfono_Der.csv ends this block at once.
                        if (!File.Exists(csvExercisePath_FlugMeyer_Teléfono_Der))
                        {
                            // Reload unless this exercise is selected and the control is exactly
                            // FlugMeyer_Teléfono.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Teléfono_Der || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Teléfono)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Charge flag cleared before requesting the telephone
                                    // recording.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Teléfono_Der;
                                    // Opens the right telephone folder with the course title.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Der], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // Polls until the telephone video is charged and has frames.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit point before the FlugMeyer_Teléfono export.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.TelmeVik.FlugMeyer_Teléfono)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_FlugMeyer_Teléfono_Der);

                        }
                    }

                    // Pause before the last block.
                    Thread.Sleep(1000);

                    // Left telephone exercise, the last of the ten. When it is done or skipped,
                    // the method returns normally.
                    if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Teléfono_Izq && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Izq] + "\\SKIP"))
                    {
                        csvExercisePath_FlugMeyer_Teléfono_Izq = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Izq], "FlugMeyer_Teléfono_Izq.csv");
                        // Skips when FlugMeyer_Teléfono_Izq.csv already exists.
                        if (!File.Exists(csvExercisePath_FlugMeyer_Teléfono_Izq))
                        {
                            // Same exact-type test against FlugMeyer_Teléfono.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Teléfono_Izq || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1 == null || !(MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Teléfono)))
                            {
                                // 動画をロード
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Charge flag cleared before the final load request.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Teléfono_Izq;
                                    // Opens the left telephone folder on the dispatcher thread.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Izq], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // 初期計測完了まで待機
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)
                            {
                                // Waits for the last video before its single-path export.
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit point of the final block.
                                if (controlTime_ForceFinish == true)
                                    return;
                            }

                            // CSV出力
                            ((Measure.TelmeVik.FlugMeyer_Teléfono)(MeasureHelper.measureControlPlay1)).CreateCSV(this.csvExercisePath_FlugMeyer_Teléfono_Izq);

                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs only the message and the stack trace, at Debug level. The exception is
                    // not rethrown, so the method returns to its caller as after a completed or
                    // forced run.
                    LogOut.WriteLine(e.Message+Environment.NewLine+e.StackTrace, LogOut.LogLevel.Debug);
                }


            }

        }
    }
}
