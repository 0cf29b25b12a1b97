/*
 * Walks twelve exercise folders of a course in a fixed order. For each folder that exists, has no
 * SKIP marker and still lacks its output CSV, it makes the workspace load that exercise's
 * recording and then has the loaded measurement control write the CSV. Loading is requested on the
 * workspace dispatcher: the player's loaded flag is reset, the shared selected-item index is set,
 * and the menu is forced to play the folder. The method then polls, with short sleeps and message
 * pumping, until the player reports a loaded video with frames and a measurement control exists.
 * Exercises whose CSV already exists are passed over, so a later call resumes where an earlier one
 * stopped.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL.CourseResult
{
	public partial class CourseResult_Ictus:Window, System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		/// Returns nothing; its only results are CSV files on disk and the changed shared selection
		/// and player state. It blocks the calling thread until every exercise is handled, the
		/// force-finish flag is seen in a wait loop, or an exception is caught. The exercise order
		/// is fixed: the four trunk exercises (Equilibrio Bipedestación, Marcha, two Equilibrio
		/// Sedentación), then the two shoulder abductions, the four FlugMeyer flexions and the two
		/// FlugMeyer Teléfono exercises.
		/// </summary>
		private void GenerateCSV()
		{
			// Any exception in any block ends the whole method, so exercises after the failing one
			// are not processed in this call. CSVs already written stay on disk and are passed
			// over on the next call by the File.Exists checks.
			try
			{
					// The first video is waited for only when at least one present exercise lacks
					// a SKIP marker. When every exercise is skipped or has no folder, there is no
					// recording to load, and waiting would never end unless the force-finish flag
					// were set.
					if((folderCoursePath_Content.Length <= exerciseNumber_Equilibrio_Bipedestación || File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Bipedestación] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_Marcha_Bipedestación || File.Exists(folderCoursePath_Content[exerciseNumber_Marcha_Bipedestación] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_Equilibrio_Sedentación_1 || File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_1] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_Equilibrio_Sedentación_2 || File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_2] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_Abdución_Hombro_Der || File.Exists(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_Abdución_Hombro_Izq || File.Exists(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Flexión_Hombro_Der_90 || File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der_90] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Flexión_Hombro_Der_180 || File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der_180] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_90 || File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_90] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_180 || File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_180] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Teléfono_Der || File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Der] + "\\SKIP")) &&
						(folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Teléfono_Izq || File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Izq] + "\\SKIP")))
					{
					} else
					{
						// This first wait only needs a player and its loaded flag. It does not
						// check the frame count or the measurement control; each exercise block
						// waits for those itself.
						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)//walt hasta que se cargue el primer video
						{
							// Each poll sleeps 10 ms, then pumps pending Windows Forms messages on
							// this thread, so the loop re-checks the shared fields roughly every
							// 10 ms plus the time taken to pump.
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							// Force-finish returns at once without logging. No CSV is written for
							// the current exercise or any later one.
							if(controlTime_ForceFinish)
							{
								return;
							}
						}
					}
				

				//Equilibrio Bipedestación
				Thread.Sleep(100);
				// An exercise is handled only if its index falls inside folderCoursePath_Content
				// and its folder has no file named SKIP. For example, with four folders in the
				// array, an index of 4 fails the length test and the folder is never indexed. The
				// same guard shape repeats for every exercise below.
				if(folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Bipedestación && !File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Bipedestación] + "\\SKIP"))
				{
					// The CSV path is kept in a class field, so it is set even when the file
					// already exists and nothing is written.
					csvExercisePath_Equilibrio_Bipedestación = Path.Combine(folderCoursePath_Content[exerciseNumber_Equilibrio_Bipedestación], "Equilibrio_Bipedestación.csv");
					// Generation runs only when the CSV is missing, so an existing file, even one
					// from an earlier partial run, is never overwritten here.
					if(!File.Exists(csvExercisePath_Equilibrio_Bipedestación))
					{
						// A load is requested when another exercise is selected, when no
						// measurement control exists, or when the control is not of the trunk
						// type. If this exercise is already selected with a 体幹 control, no load is
						// requested and the wait below can pass at once on the current video.
						if(CourseResultHelper.SelectedItem != exerciseNumber_Equilibrio_Bipedestación || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.基本運動.体幹))
						{
							// Dispatcher.Invoke is synchronous, so the selection change and load
							// request have been carried out on the workspace dispatcher before the
							// wait loop starts polling.
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									// The loaded flag is cleared before the new load is requested.
									// Without this, the wait loop could see the flag still true
									// from the previous exercise's video and go on before the new
									// recording is in.
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								// SelectedItem is shared static state. The next block compares
								// against it to decide whether its own exercise still needs
								// loading.
								CourseResultHelper.SelectedItem = exerciseNumber_Equilibrio_Bipedestación;
								// The exercise folder and the course title are handed to the menu,
								// which starts playback of that folder's recording in the
								// workspace player.
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Equilibrio_Bipedestación], CourseResultHelper.CourseResult_title);

							}));
						}


						// Waits for four things: a player, its loaded flag, a measurement control,
						// and a nonzero frame count. The frame-count check holds off writing while
						// the player is flagged loaded but has no frames yet. Only force-finish
						// leaves this loop early; there is no time limit.
						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						// The control is cast to the trunk type expected for this exercise. If a
						// control of another type were loaded, the cast would throw and the outer
						// catch would end the method.
						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.基本運動.体幹)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_Equilibrio_Bipedestación);
						}
					}
				}

				//Marcha
				Thread.Sleep(100);
				// Marcha follows the same steps as the block above and also expects a 体幹 control.
				// Because the selected index differs from the previous exercise, a load is
				// requested even though the control type already matches.
				if(folderCoursePath_Content.Length > exerciseNumber_Marcha_Bipedestación && !File.Exists(folderCoursePath_Content[exerciseNumber_Marcha_Bipedestación] + "\\SKIP"))
				{
					// Marcha writes Marcha_Bipedestación.csv in its own folder. Its missing-file
					// check alone decides whether the video is loaded again.
					csvExercisePath_Marcha_Bipedestación = Path.Combine(folderCoursePath_Content[exerciseNumber_Marcha_Bipedestación], "Marcha_Bipedestación.csv");
					if(!File.Exists(csvExercisePath_Marcha_Bipedestación))
					{
						if(CourseResultHelper.SelectedItem != exerciseNumber_Marcha_Bipedestación || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.基本運動.体幹))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_Marcha_Bipedestación;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Marcha_Bipedestación], CourseResultHelper.CourseResult_title);

							}));
						}

						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.基本運動.体幹)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_Marcha_Bipedestación);
						}
					}
				}


				//Equilibrio Sedentación
				Thread.Sleep(100);
				// The first seated-balance exercise writes Equilibrio_Sedentación_1.csv and reuses
				// the trunk control type, with the same skip, load and wait steps.
				if(folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Sedentación_1 && !File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_1] + "\\SKIP"))
				{
					csvExercisePath_Equilibrio_Sedentación_1 = Path.Combine(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_1], "Equilibrio_Sedentación_1.csv");
					if(!File.Exists(csvExercisePath_Equilibrio_Sedentación_1))
					{
						// The same trunk type is checked here, so the selected index alone usually
						// decides whether a reload is requested.
						if(CourseResultHelper.SelectedItem != exerciseNumber_Equilibrio_Sedentación_1 || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.基本運動.体幹))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_Equilibrio_Sedentación_1;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_1], CourseResultHelper.CourseResult_title);

							}));
						}


						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.基本運動.体幹)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_Equilibrio_Sedentación_1);
						}
					}
				}

				//Equilibrio Sedentación
				Thread.Sleep(100);
				// The second seated-balance exercise differs from the first only in its index and
				// its file name, Equilibrio_Sedentación_2.csv.
				if(folderCoursePath_Content.Length > exerciseNumber_Equilibrio_Sedentación_2 && !File.Exists(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_2] + "\\SKIP"))
				{
					csvExercisePath_Equilibrio_Sedentación_2 = Path.Combine(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_2], "Equilibrio_Sedentación_2.csv");
					if(!File.Exists(csvExercisePath_Equilibrio_Sedentación_2))
					{
						if(CourseResultHelper.SelectedItem != exerciseNumber_Equilibrio_Sedentación_2 || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.基本運動.体幹))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_Equilibrio_Sedentación_2;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Equilibrio_Sedentación_2], CourseResultHelper.CourseResult_title);
							}));
						}

						// The same load-and-frames wait as above, with no timeout beyond the
						// force-finish flag.
						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.基本運動.体幹)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_Equilibrio_Sedentación_2);
						}
					}
				}

				// Each exercise block starts after a fixed 100 ms pause, adding about 1.2 s across
				// the twelve blocks even when nothing is generated.
				Thread.Sleep(100);
				// The right shoulder abduction changes the output check: it writes a main CSV plus
				// a score CSV and tests four part files.
				if(folderCoursePath_Content.Length > exerciseNumber_Abdución_Hombro_Der && !File.Exists(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der] + "\\SKIP"))
				{
					csvExercisePath_Abdución_Hombro_Der   = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der.csv");
					// Four part paths are kept in fields. Here they are used only to decide
					// whether generation is needed.
					csvExercisePath_Abdución_Hombro_Der_Part1 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der_Part01.csv");
					csvExercisePath_Abdución_Hombro_Der_Part2 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der_Part02.csv");
					csvExercisePath_Abdución_Hombro_Der_Part3 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der_Part03.csv");
					csvExercisePath_Abdución_Hombro_Der_Part4 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "Abdución_Hombro_Der_Part04.csv");
					// The score file path is local to this block and is passed to CreateCSV
					// together with the main CSV path.
					string scorePath = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], "AbduciónHombro_Der_score.csv");
					// Unlike the other exercises, the trigger is the four part files, not the main
					// CSV. Generation runs if any one of them is missing, even when
					// Abdución_Hombro_Der.csv already exists.
					if(!File.Exists(csvExercisePath_Abdución_Hombro_Der_Part1) ||
						!File.Exists(csvExercisePath_Abdución_Hombro_Der_Part2)||
						!File.Exists(csvExercisePath_Abdución_Hombro_Der_Part3)||
						!File.Exists(csvExercisePath_Abdución_Hombro_Der_Part4))
					{
						// The expected control type for both abductions is AbduciónHombro, so a
						// mismatch in either the index or the type requests a reload.
						if(CourseResultHelper.SelectedItem != exerciseNumber_Abdución_Hombro_Der || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.TelmeVik.AbduciónHombro))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_Abdución_Hombro_Der;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Der], CourseResultHelper.CourseResult_title);

							}));
						}

						// Waits for the abduction recording's frames before CreateCSV reads from
						// the loaded control.
						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						// The two-argument CreateCSV receives the main CSV path and the score
						// path. It is called when any of the four part files was missing.
						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.TelmeVik.AbduciónHombro)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_Abdución_Hombro_Der, scorePath);
						}
					}
				}

				Thread.Sleep(100);
				// The left shoulder abduction mirrors the right one, with Izq file names and its
				// own local score path.
				if(folderCoursePath_Content.Length > exerciseNumber_Abdución_Hombro_Izq && !File.Exists(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq] + "\\SKIP"))
				{
					csvExercisePath_Abdución_Hombro_Izq   = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq.csv");
					csvExercisePath_Abdución_Hombro_Izq_Part1 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq_Part01.csv");
					csvExercisePath_Abdución_Hombro_Izq_Part2 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq_Part02.csv");
					csvExercisePath_Abdución_Hombro_Izq_Part3 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq_Part03.csv");
					csvExercisePath_Abdución_Hombro_Izq_Part4 = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "Abdución_Hombro_Izq_Part04.csv");
					string scorePath = Path.Combine(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], "AbduciónHombro_Izq_score.csv");
					// As on the right side, the absence of any one of the four Izq part files
					// triggers regeneration.
					if(!File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part1) ||
					   	!File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part2) ||
						!File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part3) ||
						!File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part4))
					{
						// The type matches the right abduction, so after the right side only the
						// index change forces a new load.
						if(CourseResultHelper.SelectedItem != exerciseNumber_Abdución_Hombro_Izq || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.TelmeVik.AbduciónHombro))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_Abdución_Hombro_Izq;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Abdución_Hombro_Izq], CourseResultHelper.CourseResult_title);

							}));
						}

						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						// The left control writes Abdución_Hombro_Izq.csv and
						// AbduciónHombro_Izq_score.csv through the same two-argument call.
						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.TelmeVik.AbduciónHombro)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_Abdución_Hombro_Izq, scorePath);
						}
					}
				}

				Thread.Sleep(100);
				// Four flexion exercises (right 90, right 180, left 90, left 180) share the
				// FlugMeyer_Flexión_Hombro type and differ only in index and output file.
				if(folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Der_90 && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der_90] + "\\SKIP"))
				{
					csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90 = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der_90], "FlugMeyer_Flexión_Hombro_Der_90.csv");
					if(!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90))
					{
						// Since all four flexion exercises share one type, going from one to the
						// next always reloads through the selected-index comparison, not the type
						// test.
						if(CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Der_90 || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Der_90;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der_90], CourseResultHelper.CourseResult_title);

							}));
						}

						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						// The single-argument CreateCSV writes
						// FlugMeyer_Flexión_Hombro_Der_90.csv.
						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90);
						}
					}
				}

				Thread.Sleep(100);
				// Right flexion to 180 repeats the 90 block with its own index and file.
				if(folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Der_180 && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der_180] + "\\SKIP"))
				{
					csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180 = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der_180], "FlugMeyer_Flexión_Hombro_Der_180.csv");
					if(!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180))
					{
						if(CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Der_180 || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Der_180;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der_180], CourseResultHelper.CourseResult_title);

							}));
						}

						// The same wait is repeated so the 180 recording, not the 90 one, is
						// loaded before writing.
						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180);
						}
					}
				}

				Thread.Sleep(100);
				// Left flexion to 90 follows the same steps and writes
				// FlugMeyer_Flexión_Hombro_Izq_90.csv.
				if(folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_90 && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_90] + "\\SKIP"))
				{
					csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90 = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_90], "FlugMeyer_Flexión_Hombro_Izq_90.csv");
					if(!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90))
					{
						if(CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_90 || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_90;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_90], CourseResultHelper.CourseResult_title);

							}));
						}

						// Polls until the left 90 recording reports frames, or returns on
						// force-finish.
						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90);
						}
					}
				}

				Thread.Sleep(100);
				// Left flexion to 180 is the last flexion exercise and writes
				// FlugMeyer_Flexión_Hombro_Izq_180.csv.
				if(folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_180 && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_180] + "\\SKIP"))
				{
					csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180 = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_180], "FlugMeyer_Flexión_Hombro_Izq_180.csv");
					if(!File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180))
					{
						if(CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_180 || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_180;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_180], CourseResultHelper.CourseResult_title);

							}));
						}

						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						// A missing control after the wait skips the write without raising an
						// error.
						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180);
						}
					}
				}
				Thread.Sleep(100);
				// The two Teléfono exercises, right then left, expect the FlugMeyer_Teléfono
				// control type.
				if(folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Teléfono_Der && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Der] + "\\SKIP"))
				{
					csvExercisePath_FlugMeyer_Teléfono_Der = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Der], "FlugMeyer_Teléfono_Der.csv");
					if(!File.Exists(csvExercisePath_FlugMeyer_Teléfono_Der))
					{
						// Coming from the flexion exercises, both the index and the type differ
						// here, so a load is requested unless this exercise was already selected
						// with a Teléfono control.
						if(CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Teléfono_Der || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Teléfono))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Teléfono_Der;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Der], CourseResultHelper.CourseResult_title);

							}));
						}

						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						// Writes FlugMeyer_Teléfono_Der.csv from the loaded Teléfono control.
						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.TelmeVik.FlugMeyer_Teléfono)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_FlugMeyer_Teléfono_Der);
						}
					}
				}
				Thread.Sleep(100);
				// The left Teléfono exercise is the last block. After it, the workspace stays on
				// whichever exercise was loaded last.
				if(folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Teléfono_Izq && !File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Izq] + "\\SKIP"))
				{
					csvExercisePath_FlugMeyer_Teléfono_Izq = Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Izq], "FlugMeyer_Teléfono_Izq.csv");
					if(!File.Exists(csvExercisePath_FlugMeyer_Teléfono_Izq))
					{
						if(CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Teléfono_Izq || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Teléfono))
						{
							WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
							{
								if(WorkSpace.workSpace_playerControl1 != null)
								{
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
								}
								CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Teléfono_Izq;
								WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Teléfono_Izq], CourseResultHelper.CourseResult_title);

							}));
						}

						// Same wait as every other block. Force-finish here still leaves earlier
						// CSVs in place.
						while(WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0)//Cargar vídeo dentro del ejercicio
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if(controlTime_ForceFinish)
							{
								return;
							}
						}

						if(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
						{
							((DRABEVEL.Measure.TelmeVik.FlugMeyer_Teléfono)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_FlugMeyer_Teléfono_Izq);
						}
					}
				}
				
			} catch(Exception ex)
			{
				// Only the message and stack trace are logged, at Debug level. The exception is
				// not rethrown, so callers cannot tell an early failure from a full run.
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
			}
		}
	}
}
