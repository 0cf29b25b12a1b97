/*
 * Produces per-exercise CSV results for a course. It loads each exercise's recording into the
 * shared workspace player and waits for the measurement control to finish analysing it.
 * GenerateCSV walks fourteen exercise folders from folderCoursePath_Content in a fixed order. It
 * passes over any index past the array end and any folder holding a SKIP file. It reprocesses an
 * exercise only when its CSV is absent, refreshScore is set, or CourseResultHelper reports the
 * folder's control info as not valid. To reprocess, it has the UI dispatcher select the exercise
 * and send its folder to the player, then polls static state in WorkSpace and MeasureHelper until
 * loading and analysis are done. It then records control info, in most blocks right after the
 * control's CreateCSV writes the file; controlTime_ForceFinish or any exception ends the run
 * early.
 */
using DRABEVEL.Measure;
using DRABEVEL.Measure.TelmeVik;
using System;
using System.Threading;
using System.IO;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows.Controls;

namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_TelmeVik_Parkinson : Window
    {
        /// <summary>
        /// Returns nothing and blocks its caller until every pending exercise is handled or the run
        /// stops early. Results show up only as CSV files, control info in the exercise folders,
        /// the csv path fields, and the static selection and player state it changes.
        /// </summary>
        void GenerateCSV()
        {
            // Everything below sits inside one try. The first exception from any block, such as
            // from a file check, the dispatcher call or a measurement cast, ends the whole run,
            // and no later exercise is processed.
            try
            {
                // The wait for a loaded recording is skipped only when every one of the fourteen
                // exercises holds a SKIP marker or, as in the per-exercise blocks below, has no
                // folder. If even one exercise is still to be processed, the method first blocks
                // until the player reports a recording as loaded.
                if (!(((folderCoursePath_Content.Length <= exerciseNumber_Equilibrio_Bipedestación || File.Exists(folderCoursePath_Content[(int)exerciseNumber_Equilibrio_Bipedestación] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_Functional_Reach || File.Exists(folderCoursePath_Content[(int)exerciseNumber_Functional_Reach] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_Marcha_Bipedestación || File.Exists(folderCoursePath_Content[(int)exerciseNumber_Marcha_Bipedestación] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_Giro180_Marcha || File.Exists(folderCoursePath_Content[(int)exerciseNumber_Giro180_Marcha] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_FlexiónHombro_90_Der || File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Der] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_FlexiónHombro_90_Izq || File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Izq] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_FlexiónHombro_180_Der || File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Der] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_FlexiónHombro_180_Izq || File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Izq] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_FlexiónCodo_HombroEnAbdución_Der || File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Der] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq || File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_Test_RodillaBoca_Der || File.Exists(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Der] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_Test_RodillaBoca_Izq || File.Exists(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Izq] + @"\SKIP"))
                     && (folderCoursePath_Content.Length <= exerciseNumber_Flexión_Cadera_Sedentación_Der || File.Exists(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Der] + @"\SKIP")))
                    &&

                    ((folderCoursePath_Content.Length <= exerciseNumber_Flexión_Cadera_Sedentación_Izq || File.Exists(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Izq] + @"\SKIP")))
                    ))
                {
                    // This startup wait has no timeout. It ends only when the player flag becomes
                    // true or controlTime_ForceFinish is set.
                    for (; ; )
                    {
                        // A null player and a player with IsVideoCharged false both keep the loop
                        // going. The null test comes first so the property is never read on a
                        // missing player.
                        if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged)
                            break;

                        // A 10 ms sleep between polls limits the check rate to about a hundred per
                        // second, plus whatever time DoEvents spends.
                        Thread.Sleep(10);
                        // DoEvents processes pending Windows Forms messages on the calling thread
                        // between polls, so queued work on that thread can still run while this
                        // method waits.
                        System.Windows.Forms.Application.DoEvents();
                        // A forced finish here returns before any exercise is touched, leaving
                        // every CSV file and all control info as they were.
                        if (controlTime_ForceFinish) { return; }
                    }
                }
                // A fixed 100 ms pause separates the startup wait from the first exercise. The
                // same pause comes before every later block.
                Thread.Sleep(100);

                #region Equilibrio_Bipedestación
                // An exercise number equal to or above the array length is passed over without
                // indexing the array. For example, index 3 against a length of 3 skips the block,
                // and an empty array skips every block.
                if (folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Bipedestación)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_Equilibrio_Bipedestación] + @"\SKIP"))
                    {
                        // The path goes into a class field, so it stays set after the method
                        // returns even when the CSV is not regenerated below.
                        csvExercisePath_Equilibrio_Bipedestación = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Equilibrio_Bipedestación], "Equilibrio_Bipedestación.csv");
                        
                        // Regeneration happens when any one of three tests holds: no CSV at the
                        // path, refreshScore set, or the folder's control info check returning
                        // false. With the file present, refreshScore false and the check true, the
                        // block does nothing beyond setting the path field.
                        if (!File.Exists(csvExercisePath_Equilibrio_Bipedestación) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Equilibrio_Bipedestación]))
                        {
                            // The recording is reloaded unless the selected item already equals
                            // this exercise and the current control is exactly StandingBalance.
                            // GetType compares the exact runtime type, so a derived type would
                            // still trigger a reload.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Equilibrio_Bipedestación || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(StandingBalance))
                            {
                                // Dispatcher.Invoke runs the delegate on the workspace's
                                // dispatcher thread and blocks until it finishes. Selection and
                                // file dispatch are therefore complete before polling starts.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Clearing IsVideoCharged before sending the new folder means
                                    // the wait below ignores the flag left by the previous
                                    // recording. The wait can break only after the flag is set
                                    // true again.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // SelectedItem is set before the send. A later pass that finds
                                    // this same item and a matching control type can then skip the
                                    // reload.
                                    CourseResultHelper.SelectedItem = exerciseNumber_Equilibrio_Bipedestación;
                                    // The menu receives the exercise folder together with
                                    // CourseResultHelper.CourseResult_title and is the route by
                                    // which the folder reaches the player.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_Equilibrio_Bipedestación], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Like the startup wait, this loop has no timeout. It exits only when
                            // loading and analysis are complete or a forced finish is requested.
                            for (; ; )
                            {
                                // The conditions short-circuit from left to right: the player
                                // exists and is loaded, a control exists, the frame count is
                                // nonzero, and only then is the control cast to read IsAnalized.
                                // The cast throws if the control is another type, and the outer
                                // catch logs that and ends the run.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((StandingBalance)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Same 10 ms poll interval as the startup wait.
                                Thread.Sleep(10);
                                // Messages are pumped on every pass, so the player's load and
                                // analysis work has a chance to run when it depends on this
                                // thread's queue.
                                System.Windows.Forms.Application.DoEvents();
                                // Returning here writes nothing for this exercise. The conditions
                                // that triggered regeneration are left as they were.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((StandingBalance)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExercisePath_Equilibrio_Bipedestación);
                            // Control info is written only after CreateCSV returns normally. If
                            // CreateCSV throws, the catch skips this write and the folder gets no
                            // control info.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Equilibrio_Bipedestación]);
                        }
                    }
                #endregion
                // 100 ms pause before the next exercise.
                Thread.Sleep(100);
                #region Functional_Reach
                // Functional_Reach follows the same bounds check. Its folder is read only when the
                // array has an entry at this index.
                if (folderCoursePath_Content.Length > exerciseNumber_Functional_Reach)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_Functional_Reach] + @"\SKIP"))
                    {
                        // CSV name for this exercise, stored in its own field and joined to the
                        // folder with Path.Combine.
                        csvExercisePath_Functional_Reach = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Functional_Reach], "Functional_Reach.csv");
                        
                        // A stale or missing CSV, refreshScore, or a failed control info check
                        // each force a new pass for this folder.
                        if (!File.Exists(csvExercisePath_Functional_Reach) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Functional_Reach]))
                        {
                            // If the previous block left a StandingBalance control loaded, the
                            // type test fails here and the FunctionalReach recording is sent. The
                            // same happens whenever SelectedItem points at another exercise.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Functional_Reach || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(FunctionalReach))
                            {
                                // The selection change and the send run synchronously on the UI
                                // dispatcher, before this thread begins waiting.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // The player may be null at this point. The flag is cleared
                                    // only when a player exists, and the wait below tolerates the
                                    // null case.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Recorded as the current selection so that later checks
                                    // compare against this exercise.
                                    CourseResultHelper.SelectedItem = exerciseNumber_Functional_Reach;
                                    // The folder for Functional_Reach is sent to the player
                                    // through the menu.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_Functional_Reach], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for the FunctionalReach control to report its analysis
                            // finished.
                            for (; ; )
                            {
                                // Max_NumFrame must be nonzero, so a recording reported as loaded
                                // but with zero frames keeps the loop waiting. The cast assumes
                                // the control is a FunctionalReach.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((FunctionalReach)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Keeps the calling thread's message queue moving while waiting.
                                System.Windows.Forms.Application.DoEvents();
                                // A forced finish leaves this exercise without a new CSV or
                                // control info.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((FunctionalReach)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExercisePath_Functional_Reach);
                            // Marks the folder's control info once the FunctionalReach CSV has
                            // been written.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Functional_Reach]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region Marcha_Bipedestación
                // Marcha_Bipedestación is guarded by the same index-versus-length test.
                if (folderCoursePath_Content.Length > exerciseNumber_Marcha_Bipedestación)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_Marcha_Bipedestación] + @"\SKIP"))
                    {
                        // Path of the gait CSV inside the exercise folder.
                        csvExercisePath_Marcha_Bipedestación = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Marcha_Bipedestación], "Marcha_Bipedestación.csv");
                        
                        // Gait results are regenerated under the same three-way condition as the
                        // other exercises.
                        if (!File.Exists(csvExercisePath_Marcha_Bipedestación) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Marcha_Bipedestación]))
                        {
                            // Both the selected index and the exact control type MedicionMarcha
                            // have to match for the loaded recording to be reused.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Marcha_Bipedestación || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(MedicionMarcha))
                            {
                                // The reload request goes through the workspace dispatcher and
                                // completes before polling.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Resets the loaded flag so that a recording from an earlier
                                    // exercise cannot satisfy the wait.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // SelectedItem now names the gait exercise.
                                    CourseResultHelper.SelectedItem = exerciseNumber_Marcha_Bipedestación;
                                    // Sends the gait folder to the player.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_Marcha_Bipedestación], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Polls until MedicionMarcha reports IsAnalized.
                            for (; ; )
                            {
                                // The frame count and the analysis flag are read only after the
                                // player and control are confirmed non-null.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((MedicionMarcha)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump between polls.
                                System.Windows.Forms.Application.DoEvents();
                                // Stops the run without touching this folder's outputs.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((MedicionMarcha)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExercisePath_Marcha_Bipedestación);
                            // Control info is written after the gait CSV.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Marcha_Bipedestación]);
                        }
                    }

                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region Giro180_Marcha
                // Giro180_Marcha is processed only if the folder array reaches its index.
                if (folderCoursePath_Content.Length > exerciseNumber_Giro180_Marcha)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_Giro180_Marcha] + @"\SKIP"))
                    {
                        // This exercise's file name ends in "_score.csv", and its path is kept in
                        // csvExerciseNumber_Giro180_Marcha.
                        csvExerciseNumber_Giro180_Marcha = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Giro180_Marcha], "Giro 180°(Marcha) _score.csv");
                        
                        // The existence test uses that "_score.csv" path.
                        if (!File.Exists(csvExerciseNumber_Giro180_Marcha) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Giro180_Marcha]))
                        {
                            // The reload decision compares against the Giro180_Marcha control
                            // type.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Giro180_Marcha || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(Giro180_Marcha))
                            {
                                // Selection and send run synchronously on the UI dispatcher.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Clears the loaded flag before the new folder is sent.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Records Giro180_Marcha as selected.
                                    CourseResultHelper.SelectedItem = exerciseNumber_Giro180_Marcha;
                                    // Sends this exercise's folder to the player.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_Giro180_Marcha], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for the Giro180_Marcha control's analysis.
                            for (; ; )
                            {
                                // The same readiness conditions, with the cast to Giro180_Marcha.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((Giro180_Marcha)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Forced finish leaves this exercise unrecorded.
                                if (controlTime_ForceFinish) { return; }
                            }

                            // In this block the control info is written straight after the wait;
                            // no CreateCSV call comes between them.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Giro180_Marcha]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region FlexiónHombro_90_Der (Der)
                // First of four shoulder flexion exercises, processed in the order 90 right, 180
                // right, 90 left, 180 left. This differs from the order used in the startup skip
                // test, which affects neither result.
                if (folderCoursePath_Content.Length > exerciseNumber_FlexiónHombro_90_Der)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Der] + @"\SKIP"))
                    {
                        // CSV path for the 90 degree right shoulder measurement.
                        csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90 = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Der],"FlugMeyer_Flexión_Hombro_Der_90.csv");
                        
                        // Same regeneration rule, applied to this folder and path.
                        if (!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Der]))
                        {
                            // All four shoulder exercises use FlexionHombro. A reload here is
                            // decided by the SelectedItem comparison or by a different control
                            // type left by the previous exercise.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlexiónHombro_90_Der || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(FlexionHombro))
                            {
                                // The UI dispatcher performs the reload synchronously.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Loaded flag cleared so the wait cannot break on the previous
                                    // recording.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Marks 90 right as the selected exercise.
                                    CourseResultHelper.SelectedItem = exerciseNumber_FlexiónHombro_90_Der;
                                    // Sends the 90 right folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Der], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for the FlexionHombro analysis of this recording.
                            for (; ; )
                            {
                                // The readiness test matches the other blocks, with a cast to
                                // FlexionHombro.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((FlexionHombro)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((FlexionHombro)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90);
                            // Records control info after writing the 90 right CSV.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Der]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region FlexiónHombro_180_Der
                // 180 degree right shoulder flexion, guarded by the array length.
                if (folderCoursePath_Content.Length > exerciseNumber_FlexiónHombro_180_Der)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Der] + @"\SKIP"))
                    {
                        // CSV path for the 180 right measurement.
                        csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180 = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Der],"FlugMeyer_Flexión_Hombro_Der_180.csv");
                        
                        // Regenerates under the usual three conditions.
                        if (!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Der]))
                        {
                            // Example: after 90 right was just processed, the control is a
                            // FlexionHombro and SelectedItem is 90 right. The type test passes but
                            // the index differs, so the 180 right folder is still sent.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlexiónHombro_180_Der || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(FlexionHombro))
                            {
                                // Synchronous reload on the UI dispatcher.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Clears the flag before the send.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Selects 180 right.
                                    CourseResultHelper.SelectedItem = exerciseNumber_FlexiónHombro_180_Der;
                                    // Sends the 180 right folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Der], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits until the newly loaded recording is analysed.
                            for (; ; )
                            {
                                // Readiness conditions as before, with the FlexionHombro cast.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((FlexionHombro)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((FlexionHombro)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180);
                            // Control info for 180 right.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Der]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region FlexiónHombro_90_Izq
                // 90 degree left shoulder flexion.
                if (folderCoursePath_Content.Length > exerciseNumber_FlexiónHombro_90_Izq)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Izq] + @"\SKIP"))
                    {
                        // CSV path for 90 left.
                        csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90 = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Izq], "FlugMeyer_Flexión_Hombro_Izq_90.csv");
                        
                        // Usual regeneration test.
                        if (!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Izq]))
                        {
                            // The previous exercise also uses FlexionHombro, so here the reload is
                            // decided by the SelectedItem comparison.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlexiónHombro_90_Izq || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(FlexionHombro))
                            {
                                // Synchronous reload.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Flag reset.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Selects 90 left.
                                    CourseResultHelper.SelectedItem = exerciseNumber_FlexiónHombro_90_Izq;
                                    // Sends the 90 left folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Izq], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for analysis.
                            for (; ; )
                            {
                                // FlexionHombro readiness test.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((FlexionHombro)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((FlexionHombro)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90);
                            // Control info for 90 left.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_90_Izq]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region FlexiónHombro_180_Izq
                // 180 degree left shoulder flexion, the last of the four shoulder blocks.
                if (folderCoursePath_Content.Length > exerciseNumber_FlexiónHombro_180_Izq)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Izq] + @"\SKIP"))
                    {
                        // CSV path for 180 left.
                        csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180 = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Izq], "FlugMeyer_Flexión_Hombro_Izq_180.csv");
                        
                        // Usual regeneration test.
                        if (!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Izq]))
                        {
                            // FlexionHombro again, so the reload depends on SelectedItem unless
                            // the control was replaced or is null.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlexiónHombro_180_Izq || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(FlexionHombro))
                            {
                                // Synchronous reload.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Flag reset.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Selects 180 left.
                                    CourseResultHelper.SelectedItem = exerciseNumber_FlexiónHombro_180_Izq;
                                    // Sends the 180 left folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Izq], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for analysis.
                            for (; ; )
                            {
                                // FlexionHombro readiness test.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((FlexionHombro)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((FlexionHombro)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180);
                            // Control info for 180 left.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónHombro_180_Izq]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region FlexiónCodo_HombroEnAbdución_Der
                if (folderCoursePath_Content.Length > exerciseNumber_FlexiónCodo_HombroEnAbdución_Der)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Der] + @"\SKIP"))
                    {
                        // Right elbow flexion CSV path, held in a field named csvExerciseNumber_.
                        csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Der = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Der], "FlexiónCodo_HombroEnAbdución_Der.csv");
                        
                        // Usual regeneration test on the right elbow folder.
                        if (!File.Exists(csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Der) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Der]))
                        {
                            // Coming from a shoulder block, the control type is FlexionHombro
                            // rather than FlexionCodo_HombroEnAbduccion. The type test alone
                            // forces the reload.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlexiónCodo_HombroEnAbdución_Der || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(FlexionCodo_HombroEnAbduccion))
                            {
                                // Synchronous reload.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Flag reset.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Selects right elbow flexion.
                                    CourseResultHelper.SelectedItem = exerciseNumber_FlexiónCodo_HombroEnAbdución_Der;
                                    // Sends its folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Der], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for the FlexionCodo_HombroEnAbduccion analysis.
                            for (; ; )
                            {
                                // Readiness test with a cast to FlexionCodo_HombroEnAbduccion.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((FlexionCodo_HombroEnAbduccion)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((FlexionCodo_HombroEnAbduccion)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Der);
                            // Control info for right elbow flexion.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Der]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region FlexiónCodo_HombroEnAbdución_Izq
                if (folderCoursePath_Content.Length > exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq] + @"\SKIP"))
                    {
                        // Left elbow flexion CSV path.
                        csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Izq = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq], "FlexiónCodo_HombroEnAbdución_Izq.csv");
                        
                        // Usual regeneration test.
                        if (!File.Exists(csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Izq) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq]))
                        {
                            // Both elbow sides share FlexionCodo_HombroEnAbduccion, so after the
                            // right side only the index comparison triggers the reload.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(FlexionCodo_HombroEnAbduccion))
                            {
                                // Synchronous reload.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Flag reset.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Selects left elbow flexion.
                                    CourseResultHelper.SelectedItem = exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq;
                                    // Sends its folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for analysis.
                            for (; ; )
                            {
                                // Same elbow readiness test.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((FlexionCodo_HombroEnAbduccion)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((FlexionCodo_HombroEnAbduccion)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Izq);
                            // Control info for left elbow flexion.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region Test_RodillaBoca_Der
                if (folderCoursePath_Content.Length > exerciseNumber_Test_RodillaBoca_Der)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Der] + @"\SKIP"))
                    {
                        // Right knee-to-mouth CSV path.
                        csvExerciseNumber_Test_RodillaBoca_Der = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Der], "Test_RodillaBoca_Der.csv");
                        
                        // Usual regeneration test.
                        if (!File.Exists(csvExerciseNumber_Test_RodillaBoca_Der) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Der]))
                        {
                            // Switching from the elbow control to Rodilla_Boca fails the type test
                            // and forces a reload.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Test_RodillaBoca_Der || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(Rodilla_Boca))
                            {
                                // Synchronous reload.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Flag reset.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Selects the right knee-to-mouth test.
                                    CourseResultHelper.SelectedItem = exerciseNumber_Test_RodillaBoca_Der;
                                    // Sends its folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Der], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for the Rodilla_Boca analysis.
                            for (; ; )
                            {
                                // Readiness test with a cast to Rodilla_Boca.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((Rodilla_Boca)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((Rodilla_Boca)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExerciseNumber_Test_RodillaBoca_Der);
                            // Control info for the right side.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Der]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region Test_RodillaBoca_Izq
                if (folderCoursePath_Content.Length > exerciseNumber_Test_RodillaBoca_Izq)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Izq] + @"\SKIP"))
                    {
                        // Left knee-to-mouth CSV path.
                        csvExerciseNumber_Test_RodillaBoca_Izq = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Izq], "Test_RodillaBoca_Izq.csv");
                        
                        // Usual regeneration test.
                        if (!File.Exists(csvExerciseNumber_Test_RodillaBoca_Izq) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Izq]))
                        {
                            // Same control type as the right side, so the index comparison decides
                            // the reload.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Test_RodillaBoca_Izq || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(Rodilla_Boca))
                            {
                                // Synchronous reload.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Flag reset.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Selects the left knee-to-mouth test.
                                    CourseResultHelper.SelectedItem = exerciseNumber_Test_RodillaBoca_Izq;
                                    // Sends its folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Izq], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for analysis.
                            for (; ; )
                            {
                                // Rodilla_Boca readiness test.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((Rodilla_Boca)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((Rodilla_Boca)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExerciseNumber_Test_RodillaBoca_Izq);
                            // Control info for the left side.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Test_RodillaBoca_Izq]);
                        }
                    }
                #endregion
                // Pause between exercises.
                Thread.Sleep(100);
                #region Flexión_Cadera_Sedentación_Der
                if (folderCoursePath_Content.Length > exerciseNumber_Flexión_Cadera_Sedentación_Der)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Der] + @"\SKIP"))
                    {
                        // Right seated hip flexion CSV path.
                        csvExerciseNumber_Flexión_Cadera_Sedentación_Der = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Der], "Flexión_Cadera_Sedentación_Der.csv");
                        
                        // Usual regeneration test.
                        if (!File.Exists(csvExerciseNumber_Flexión_Cadera_Sedentación_Der) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Der]))
                        {
                            // The FlexionCaderaSedentacion type differs from Rodilla_Boca, so
                            // arriving from the knee blocks forces a reload.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Flexión_Cadera_Sedentación_Der || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(FlexionCaderaSedentacion))
                            {
                                // Synchronous reload.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Flag reset.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Selects right seated hip flexion.
                                    CourseResultHelper.SelectedItem = exerciseNumber_Flexión_Cadera_Sedentación_Der;
                                    // Sends its folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Der], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for the FlexionCaderaSedentacion analysis.
                            for (; ; )
                            {
                                // Same short-circuit readiness chain written on one line, ending
                                // in the FlexionCaderaSedentacion cast.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged && MeasureHelper.measureControlPlay1 != null && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0 && ((FlexionCaderaSedentacion)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((FlexionCaderaSedentacion)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExerciseNumber_Flexión_Cadera_Sedentación_Der);
                            // Control info for the right side.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Der]);
                        }
                    }
                #endregion
                // Pause before the final exercise.
                Thread.Sleep(100);
                #region Flexión_Cadera_Sedentación_Izq
                // Last exercise. Once this block finishes or is skipped, the method returns
                // normally.
                if (folderCoursePath_Content.Length > exerciseNumber_Flexión_Cadera_Sedentación_Izq)
                    if (!File.Exists(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Izq] + @"\SKIP"))
                    {
                        // Left seated hip flexion CSV path.
                        csvExerciseNumber_Flexión_Cadera_Sedentación_Izq = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Izq], "Flexión_Cadera_Sedentación_Izq.csv");
                        
                        // Usual regeneration test.
                        if (!File.Exists(csvExerciseNumber_Flexión_Cadera_Sedentación_Izq) || refreshScore || !CourseResultHelper.Check_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Izq]))
                        {
                            // Same control type as the right side, so only a different
                            // SelectedItem or a replaced control triggers the reload.
                            if (CourseResultHelper.SelectedItem != exerciseNumber_Flexión_Cadera_Sedentación_Izq || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(FlexionCaderaSedentacion))
                            {
                                // Synchronous reload.
                                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // Flag reset.
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                    // Selects left seated hip flexion.
                                    CourseResultHelper.SelectedItem = exerciseNumber_Flexión_Cadera_Sedentación_Izq;
                                    // Sends its folder.
                                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Izq], CourseResultHelper.CourseResult_title);
                                }));
                            }

                            // Waits for analysis.
                            for (; ; )
                            {
                                // FlexionCaderaSedentacion readiness test.
                                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                                        && MeasureHelper.measureControlPlay1 != null
                                          && WorkSpace.workSpace_playerControl1.Max_NumFrame != 0
                                            && ((FlexionCaderaSedentacion)(MeasureHelper.measureControlPlay1)).IsAnalized)
                                    break;

                                // Poll delay.
                                Thread.Sleep(10);
                                // Message pump.
                                System.Windows.Forms.Application.DoEvents();
                                // Early exit on forced finish.
                                if (controlTime_ForceFinish) { return; }
                            }

                            ((FlexionCaderaSedentacion)(MeasureHelper.measureControlPlay1)).CreateCSV(csvExerciseNumber_Flexión_Cadera_Sedentación_Izq);
                            // Final control info write of the run.
                            CourseResultHelper.Write_CourseResultControlInfo(folderCoursePath_Content[(int)exerciseNumber_Flexión_Cadera_Sedentación_Izq]);
                        }
                    }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception is logged with message and stack trace at Debug level and then
                // swallowed. Callers see a normal return, which looks the same as a completed run
                // or a forced finish.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
    }
}
