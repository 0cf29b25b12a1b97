/*
 * Builds this window's course report on a worker thread while a wait dialog is shown.
 * GenerateReport disables this window and the main window and starts a two-minute dispatcher
 * timer. The worker then writes the CSV data, loads chart info, fills the result tables on the UI
 * dispatcher, loads images and reads the angular acceleration values. Its finally block closes the
 * dialog, stops the timer, restores the window and re-enables both windows, even when a step
 * throws. WaitDialog_sendCancelPressed is the cancel path, and Get_AngularVelocityAcelerationInfo
 * copies one row from each of four score CSV files into text boxes.
 */
using Size = System.Drawing.Size;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// Lógica de interacción para CourseResult_TelmeVik_Parkinson.xaml
    /// </summary>
    public partial class CourseResult_TelmeVik_Parkinson : System.Windows.Window
    {
        /// <summary>
        /// Must start on the UI thread, because it creates the dialog and sets IsEnabled directly;
        /// the report work itself runs on the worker thread started below.
        /// </summary>
        private void GenerateReport()
        {
            //Lanzar pantalla de espera
            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += WaitDialog_sendCancelPressed;
            waitDialog.Owner = this;

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // The Tick handler fires after two minutes unless the worker's finally block stops the
            // timer first.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();

            IsEnabled = false;
            // Invoke is synchronous, so the main window is already disabled before the worker
            // thread exists.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));
            // Any exception inside the try is swallowed, so a failing step only stops the later
            // steps; whatever was filled before it stays on screen.
            Thread worker = new Thread(delegate ()
            {
                try
                {
                    GenerateCSV();
                    Get_ChartInfo();
                    // These table builders run synchronously on this window's dispatcher, so the
                    // worker waits here until all nine finish; each table method other than the
                    // first three is called once for the right and once for the left exercise.
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        Get_ResultTable_StandingBalance();
                        Get_ResultTable_GaitAnalysis();
                        Get_ResultTable_180Turn();
                        Get_ResultTable_ElbowFlexion(exerciseNumber_FlexiónCodo_HombroEnAbdución_Der);
                        Get_ResultTable_ElbowFlexion(exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq);
                        Get_ResultTable_KneeMouth(exerciseNumber_Test_RodillaBoca_Der);
                        Get_ResultTable_KneeMouth(exerciseNumber_Test_RodillaBoca_Izq);
                        Get_ResultTable_HipFlexion(exerciseNumber_Flexión_Cadera_Sedentación_Der);
                        Get_ResultTable_HipFlexion(exerciseNumber_Flexión_Cadera_Sedentación_Izq);
                    }));
                    // Unlike the tables, these two run on the worker thread; the acceleration
                    // reader marshals each text box write itself.
                    GetAllImages();
                    Get_AngularVelocityAcelerationInfo();
                }
                catch
                {
                }
                finally
                {
                    //Cerrar pantalla de espera
                    waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        // The UI thread is still inside GenerateReport until waitDialog.Show
                        // returns, so this blocking Invoke can only run after the dialog has been
                        // shown.
                        waitDialog.Close();
                    }));

                    //Si termina de cargar o si se acaba el tiempo, cerrar el Timer
                    dispatcherTimer.Stop();

                    //Redimensionar la ventana a la previa
                    BackToOriginalScreenState();
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        IsEnabled = true;
                    }));
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        MainWindow.myMainWindows.IsEnabled = true;
                    }));

                    // Focus failures are ignored so they cannot stop the dispatcher shutdown that
                    // follows.
                    try
                    {
                        //Colocar focus en la ventana principal
                        MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            Keyboard.Focus(MainWindow.myMainWindows);
                            MainWindow.myMainWindows.Activate();
                            // Setting Topmost to true and then back to false brings the main
                            // window to the front without leaving it always on top.
                            MainWindow.myMainWindows.Topmost = true;
                            MainWindow.myMainWindows.Topmost = false;
                            MainWindow.myMainWindows.Focus();
                        }));
                    }
                    catch
                    {
                    }

                    // CurrentDispatcher creates or returns the dispatcher bound to the worker
                    // thread; queuing its shutdown and then calling Run processes that shutdown,
                    // so Run returns and the dispatcher has ended before the thread exits.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                    System.Windows.Threading.Dispatcher.Run();
                }
            });
            worker.Start();
            // Show is not modal, so GenerateReport returns at once and the worker's closing
            // Invokes are handled later by the UI message loop.
            waitDialog.Show();

        }

        /// <summary>
        /// Handles the dialog's cancel event by setting controlTime_ForceFinish first, then running
        /// the UI reset on this window's dispatcher; Invoke runs inline when already on that
        /// thread.
        /// </summary>
        private void WaitDialog_sendCancelPressed()
        {
            controlTime_ForceFinish = true;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                IsEnabled = true;

                // The player exists only in some states, so it is rewound to frame 0 only when
                // present.
                if (WorkSpace.workSpace_playerControl1 != null)
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                //Si termina de cargar o si se acaba el tiempo, cerrar el Timer
                dispatcherTimer.Stop();

                //Cerrar pantalla de espera
                waitDialog.Close();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            // Calls the close button's handler with a null sender and null event args, so that
            // handler must not rely on either.
            btnClose_Click(null, null);
        }

        /// <summary>
        /// Obtiene la información requerida a partir del más reciente de la velocidad angular y la aceleración angular
        /// </summary>
        private void Get_AngularVelocityAcelerationInfo()
        {
            //ACELERACIÓN ANGULAR PARA FLEXIÓN DE HOMBRO 90° DERECHO
            try
            {
                // The first ReadRow skips the header row, and the loop then scans the remaining
                // rows for the acceleration entry. A missing file or folder entry throws into the
                // outer catch, so the other three readings still run.
                using (var reader = new CsvFileReader(Path.Combine(folderCoursePath_Content[exerciseNumber_FlexiónHombro_90_Der], "Flexión_Hombro_90【Der】_score.csv")))
                {
                    CsvRow row = new CsvRow();
                    reader.ReadRow(row);
                    while (reader.ReadRow(row))
                    {
                        // A later matching row overwrites the text box, so the last match in the
                        // file wins.
                        if (row[0] == "Angular_Acceleration(rad/s2)")
                        {
                            try
                            {
                                // The Invoke is synchronous, so the delegate reads row before the
                                // next ReadRow changes it.
                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    // Parsing and formatting both use the current culture; for
                                    // example, 3.14159 becomes "3.14" with N2. A parse failure is
                                    // caught per row and leaves the previous text.
                                    txt_AceleracionAngular_Flex90_Der.Text = double.Parse(row[1]).ToString("N2");

                                }));
                            }
                            catch { }
                        }
                    }
                }
            }
            catch
            {
            }

            //ACELERACIÓN ANGULAR PARA FLEXIÓN DE HOMBRO 180° DERECHO
            try
            {
                // Same steps for the right 180° shoulder flexion file and its text box.
                using (var reader = new CsvFileReader(Path.Combine(folderCoursePath_Content[exerciseNumber_FlexiónHombro_180_Der], "Flexión_Hombro_180【Der】_score.csv")))
                {
                    CsvRow row = new CsvRow();
                    reader.ReadRow(row);
                    while (reader.ReadRow(row))
                    {
                        if (row[0] == "Angular_Acceleration(rad/s2)")
                        {
                            try
                            {
                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    txt_AceleracionAngular_Flex180_Der.Text = double.Parse(row[1]).ToString("N2");
                                }));
                            }
                            catch { }
                        }
                    }
                }
            }
            catch
            {
            }

            //ACELERACIÓN ANGULAR PARA FLEXIÓN DE HOMBRO 90° IZQUIERDO
            try
            {
                // Same steps for the left 90° shoulder flexion file.
                using (var reader = new CsvFileReader(Path.Combine(folderCoursePath_Content[exerciseNumber_FlexiónHombro_90_Izq], "Flexión_Hombro_90【Izq】_score.csv")))
                {
                    CsvRow row = new CsvRow();
                    reader.ReadRow(row);
                    while (reader.ReadRow(row))
                    {
                        if (row[0] == "Angular_Acceleration(rad/s2)")
                        {
                            try
                            {
                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    txt_AceleracionAngular_Flex90_Izq.Text = double.Parse(row[1]).ToString("N2");
                                }));
                            }
                            catch { }
                        }
                    }
                }
            }
            catch
            {
            }
            //ACELERACIÓN ANGULAR PARA FLEXIÓN DE HOMBRO 180° IZQUIERDO
            try
            {
                // Same steps for the left 180° shoulder flexion file; each of the four blocks
                // fails on its own without affecting the others.
                using (var reader = new CsvFileReader(Path.Combine(folderCoursePath_Content[exerciseNumber_FlexiónHombro_180_Izq], "Flexión_Hombro_180【Izq】_score.csv")))
                {
                    CsvRow row = new CsvRow();
                    reader.ReadRow(row);
                    while (reader.ReadRow(row))
                    {
                        if (row[0] == "Angular_Acceleration(rad/s2)")
                        {
                            try
                            {
                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    txt_AceleracionAngular_Flex180_Izq.Text = double.Parse(row[1]).ToString("N2");
                                }));
                            }
                            catch { }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
