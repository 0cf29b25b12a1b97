/*
 * Builds a report window for one recorded course folder. The constructor records the current 3D
 * view angles and screen types, reads Comment.txt and lists the folder's subdirectories. The
 * Loaded handler then fills the comment, patient code, date and QR image before starting the
 * report. The report runs GenerateCSV and then Get_ChartInfo on a background thread, while a wait
 * dialog is shown and both this window and the main window are disabled. When that thread ends,
 * with or without an error, it closes the dialog, stops a two-minute timer, restores the saved
 * screen state and re-enables and refocuses the main window. The dialog's cancel event takes a
 * shorter path: it rewinds the first player, re-enables both windows and closes this window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using DRABEVEL.Lib;
using Microsoft.Kinect;
using Point = System.Drawing.Point;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// Lógica de interacción para CourseResult_TelmeVik.xaml
    /// </summary>
    public partial class CourseResult_TelmeVik : Window
    {
        #region Variables
        /// <summary>
        /// Course folder given to the constructor. Comment.txt is read from it, and its file name
        /// supplies both the date text and the data encoded in the QR image.
        /// </summary>
        string folderCoursePath;
        /// <summary>
        /// Raw text of Comment.txt. It stays null when that file is missing or reading it fails,
        /// and Window_Loaded copes with that through its catch block.
        /// </summary>
        string fileComment;
        /// <summary>
        /// Set from the constructor argument, which defaults to 1 when the caller gives none.
        /// </summary>
        byte version;
        /// <summary>
        /// Fixed indices 0 to 9, one per exercise, in the order the fields are declared.
        /// </summary>
        byte exerciseNumber_Equilibrio_Bipedestación = 0;
        byte exerciseNumber_Marcha_Bipedestación = 1;
        byte exerciseNumber_Equilibrio_Sedentación_1 = 2;
        byte exerciseNumber_Equilibrio_Sedentación_2 = 3;
        byte exerciseNumber_Abdución_Hombro_Der = 4;
        byte exerciseNumber_Abdución_Hombro_Izq = 5;
        byte exerciseNumber_FlugMeyer_Flexión_Hombro_Der = 6;
        byte exerciseNumber_FlugMeyer_Flexión_Hombro_Izq = 7;
        byte exerciseNumber_FlugMeyer_Teléfono_Der = 8;
        byte exerciseNumber_FlugMeyer_Teléfono_Izq = 9;

        /// <summary>
        /// Subdirectories of the course folder. This is filled only after Comment.txt has been read
        /// without error, so it stays null when the comment file is absent or unreadable.
        /// </summary>
        string[] folderCoursePath_Content;

        /// <summary>
        /// Screen type and 3D view angles of the first screen, captured by SaveOriginalValues
        /// before the window is built.
        /// </summary>
        WorkSpace.ScreenType originalScreenType;
        ushort originalAngleX;
        ushort originalAngleY;
        /// <summary>
        /// The same snapshot taken for the second screen.
        /// </summary>
        WorkSpace.ScreenType originalScreenType2;
        ushort originalAngleX2;
        ushort originalAngleY2;

        /// <summary>
        /// File paths kept one per exercise. The two shoulder abduction exercises also carry four
        /// per-part paths each.
        /// </summary>
        string csvExercisePath_Equilibrio_Bipedestación;
        string csvExercisePath_Marcha_Bipedestación;
        string csvExercisePath_Equilibrio_Sedentación_1;
        string csvExercisePath_Equilibrio_Sedentación_2;
        string csvExercisePath_Abdución_Hombro_Der;
        string csvExercisePath_Abdución_Hombro_Izq;
        string csvExercisePath_FlugMeyer_Flexión_Hombro_Der;
        string csvExercisePath_FlugMeyer_Flexión_Hombro_Izq;
        string csvExercisePath_FlugMeyer_Teléfono_Der;
        string csvExercisePath_FlugMeyer_Teléfono_Izq;
        string csvExercisePath_Abdución_Hombro_Der_Part1;
        string csvExercisePath_Abdución_Hombro_Der_Part2;
        string csvExercisePath_Abdución_Hombro_Der_Part3;
        string csvExercisePath_Abdución_Hombro_Der_Part4;
        string csvExercisePath_Abdución_Hombro_Izq_Part1;
        string csvExercisePath_Abdución_Hombro_Izq_Part2;
        string csvExercisePath_Abdución_Hombro_Izq_Part3;
        string csvExercisePath_Abdución_Hombro_Izq_Part4;

        /// <summary>
        /// Set to true when the wait dialog's cancel event fires.
        /// </summary>
        bool controlTime_ForceFinish = false;

        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;

        /// <summary>
        /// A new dialog is created by each GenerateReport call. It is closed either by the worker
        /// thread's finally block or by the cancel handler.
        /// </summary>
        WaitDialog waitDialog;

        /// <summary>
        /// Chart series grouped by a two-digit number. Groups 01 to 04 hold two series each, groups
        /// 05 to 12 hold five each with a part suffix p1 to p4, and groups 13 to 16 hold three
        /// each.
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serie_01_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_01_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_02_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_02_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_03_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_03_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_04_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_04_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_05_AnguloFrontal_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_05_AnguloHorizontal_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_05_AnguloCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_05_AntebrazoFrontalCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_05_AntebrazoHorizontalCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_06_AnguloFrontal_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_06_AnguloHorizontal_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_06_AnguloCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_06_AntebrazoFrontalCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_06_AntebrazoHorizontalCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_07_AnguloFrontal_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_07_AnguloHorizontal_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_07_AnguloCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_07_AntebrazoFrontalCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_07_AntebrazoHorizontalCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_08_AnguloFrontal_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_08_AnguloHorizontal_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_08_AnguloCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_08_AntebrazoFrontalCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_08_AntebrazoHorizontalCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_09_AnguloFrontal_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_09_AnguloHorizontal_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_09_AnguloCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_09_AntebrazoFrontalCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_09_AntebrazoHorizontalCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_10_AnguloFrontal_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_10_AnguloHorizontal_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_10_AnguloCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_10_AntebrazoFrontalCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_10_AntebrazoHorizontalCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_11_AnguloFrontal_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_11_AnguloHorizontal_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_11_AnguloCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_11_AntebrazoFrontalCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_11_AntebrazoHorizontalCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_12_AnguloFrontal_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_12_AnguloHorizontal_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_12_AnguloCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_12_AntebrazoFrontalCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_12_AntebrazoHorizontalCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_13_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_13_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_13_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_14_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_14_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_14_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_15_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_15_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_15_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

        System.Windows.Forms.DataVisualization.Charting.Series serie_16_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_16_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_16_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

        /// <summary>
        /// Started with a two-minute interval in GenerateReport, with its Tick routed to
        /// dispatcherTimer_Tick. It is stopped when the worker finishes or when the dialog is
        /// cancelled.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        #endregion

        /// <summary>
        /// Guarda los valores originales sobre la cámara al entrar en el Módulo
        /// <para>Datos que posteriormente se restablecen en 'BackToOriginalScreenState()'</para>
        /// </summary>
        public void SaveOriginalValues()
        {
            // Reused for both 3D views. Only elements 0 and 1 of the returned array are read, as
            // the X and Y angles.
            ushort[] value = null;
            // View1_3D
            if (WorkSpace.workSpace_view1_3D != null)
            {
                // Skipped when the view is null, which leaves the matching angle fields at their
                // default of zero.
                value = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                originalAngleX = value[0];
                originalAngleY = value[1];
            }
            // Screen1
            if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)
            {
                // Unless link mode is on with numLinkModo equal to 2, screen 1 takes the first
                // player's type when a first player control exists, and the live type otherwise.
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    originalScreenType = WorkSpace.screen1_Player1_Type;
                }
                else
                {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }
            else
            {
                // In link mode 2, screen 1 is read from the second player's entry instead. It
                // still falls back to the live type when no second player control exists.
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    originalScreenType = WorkSpace.screen1_Player2_Type;
                }
                else
                {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }

            // View2_3D
            if (WorkSpace.workSpace_view2_3D != null)
            {
                // The same angle snapshot, taken for the second 3D view.
                value = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                originalAngleX2 = value[0];
                originalAngleY2 = value[1];
            }
            // Screen2
            if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1)
            {
                // Mirror of the screen 1 rule: normally the second player drives screen 2, but
                // link mode 1 makes it read the first player's entry.
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    originalScreenType2 = WorkSpace.screen2_Player2_Type;
                }
                else
                {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
            else
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    originalScreenType2 = WorkSpace.screen2_Player1_Type;
                }
                else
                {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
        }

        public CourseResult_TelmeVik(string folderCoursePath, byte version = 1)
        {
            this.version = version;

            // The snapshot is taken first, before InitializeComponent builds this window, so the
            // stored values reflect the workspace as it was when the window was opened.
            SaveOriginalValues();

            MainWindow.ChargeDataBinding(this);

            InitializeComponent();
            // Set once the window is built. Nothing in this class sets it back.
            WorkSpace.NotShow_ToolPanel = true;

            this.folderCoursePath = folderCoursePath;
            // Cargar el comentario
            string path_File_Comment = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
            // When Comment.txt is absent, neither the comment nor the subdirectory list is loaded.
            if (System.IO.File.Exists(path_File_Comment))
            {
                try
                {
                    System.IO.TextReader file = new System.IO.StreamReader(path_File_Comment);
                    fileComment = file.ReadToEnd();
                    file.Close();

                    // Obtener el contenido de los subdirectorios del recorrido:
                    folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);
                }
                catch (Exception ex)
                {
                    // Read or listing errors are logged at Debug level and swallowed. Construction
                    // still succeeds, leaving fileComment and folderCoursePath_Content null.
                    LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }


        #region Margin

        /// Carga los datos generales en la ventana y después genera el reporte.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before any loading starts; this method does not clear it.
            SubScreen_Helper.BlockRefresh = true;

            // The delegate is invoked on the window's own dispatcher from its own thread, so it
            // runs synchronously and the texts are filled before GenerateReport starts.
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                delegate
                {
                    string _comment = "";
                    try
                    {
                        // Keeps only the text after the last ']'. For example, "[x] hi" has ']' at
                        // index 2, so three characters are removed and " hi" remains. With no ']',
                        // LastIndexOf returns -1, nothing is removed and the whole text is kept. A
                        // null fileComment throws here, and the catch leaves txt_comment
                        // untouched.
                        _comment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                        _comment = _comment.Replace("\\r\\n?|\\n", "");
                        // An empty remainder leaves whatever text txt_comment already holds.
                        if (_comment != "")
                        {
                            txt_comment.Text = _comment;
                        }
                    }
                    catch { _comment = ""; }

                    // Cargar el datos generales:
                    txt_CourseName.Text = "TelmeVik";
                    // The same patient code line is written into all seven code labels in one
                    // chained assignment.
                    txt_patientCode.Text = txt_patientCode2.Text = txt_patientCode3.Text = txt_patientCode4.Text = txt_patientCode5.Text = txt_patientCode6.Text = txt_patientCode7.Text =
                        "Código: " + WorkSpace.myPatient.Code;

                    string aux = "";
                    try
                    {
                        // Takes the first 14 characters of the folder name. A shorter name throws
                        // here, leaves aux empty and leads to the placeholder branch.
                        aux = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
                    }
                    catch { aux = ""; }
                    if (aux != "")
                    {
                        // Characters 0 to 3 are read as the year, 4 to 5 as the month, 6 to 7 as
                        // the day, 9 to 10 as the hour and 12 to 13 as the minute. Positions 8 and
                        // 11 are skipped, and the text is shown day first, then month, then year,
                        // then time.
                        txt_date.Text = txt_date2.Text = txt_date3.Text = txt_date4.Text = txt_date5.Text = txt_date6.Text = txt_date7.Text =
                            "Fecha:　" + aux.Substring(6, 2) + "/" + aux.Substring(4, 2) + "/" + aux.Substring(0, 4) + "　" + aux.Substring(9, 2) + ":" + aux.Substring(12, 2);
                    }
                    else
                    {
                        // The same placeholder is set separately in each of the seven date labels.
                        txt_date.Text = "Fecha:　ー/ー/ー";
                        txt_date2.Text = "Fecha:　ー/ー/ー";
                        txt_date3.Text = "Fecha:　ー/ー/ー";
                        txt_date4.Text = "Fecha:　ー/ー/ー";
                        txt_date5.Text = "Fecha:　ー/ー/ー";
                        txt_date6.Text = "Fecha:　ー/ー/ー";
                        txt_date7.Text = "Fecha:　ー/ー/ー";
                    }

                    // QR
                    System.Windows.Media.ImageSource imageSource = QR_Reader_Helper.GenerateQRCode(QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, System.IO.Path.GetFileName(folderCoursePath)));
                    // The QR image encodes the patient code together with the course folder name.
                    img_QR.Source = imageSource;
                }
                )
            );

            // Any exception thrown while setting up the report is swallowed, so the window stays
            // open even if the worker thread never starts.
            try
            {
                GenerateReport();
            }
            catch
            {
            }
        }
        #endregion

        /// Se encarga de desplegar la ventana de espera, generar el documento e invocar los
        /// procesos de generación y exportación de .csv, y al final, se encarga de retornar la aplicación a estado normal.
        /// El proceso de generación del reporte es invocado en un thread.
        private void GenerateReport()
        {
            // Its cancel event is routed to WaitDialog_sendCancelPressed, and it is owned by this
            // window.
            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += new WaitDialog.cancelPressed(WaitDialog_sendCancelPressed);
            waitDialog.Owner = this;

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // TimeSpan(0, 2, 0) is a two-minute interval.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();

            // Both this window and the main window are disabled while the worker runs. The finally
            // block below, or the cancel handler, is what re-enables them.
            this.IsEnabled = false;
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        MainWindow.myMainWindows.IsEnabled = false;
                    }));

            // Worker thread: the CSV step runs before Get_ChartInfo. Any exception from either is
            // swallowed, so the cleanup in finally always runs.
            Thread thread = new Thread(() =>
            {
                try
                {
                    GenerateCSV();
                    Get_ChartInfo();
                }
                catch { }
                finally
                {
                    // The dialog belongs to the UI thread, so the worker closes it through the
                    // dialog's dispatcher rather than directly.
                    waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            delegate
                            {
                                waitDialog.Close();
                            }));

                    dispatcherTimer.Stop();
                    // Called from the worker thread after the dialog is closed, and before either
                    // window is re-enabled.
                    BackToOriginalScreenState();

                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                        delegate
                        {
                            this.IsEnabled = true;
                        }));
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                        delegate
                        {
                            MainWindow.myMainWindows.IsEnabled = true;
                        }));


                    try
                    {
                        // Toggling Topmost to true and then back to false brings the main window
                        // to the front without leaving it always on top. Any failure in this focus
                        // step is ignored.
                        MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(
                                delegate
                                {
                                    System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                                    MainWindow.myMainWindows.Activate();
                                    MainWindow.myMainWindows.Topmost = true;
                                    MainWindow.myMainWindows.Topmost = false;
                                    MainWindow.myMainWindows.Focus();
                                }
                        ));

                    }
                    catch { }

                    // CurrentDispatcher creates a dispatcher for the worker thread. Because the
                    // shutdown request is queued first, Run processes the queued items, shuts down
                    // and returns, which lets the thread end.
                    System.Windows.Threading.Dispatcher thisThreadDisp = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    thisThreadDisp.BeginInvokeShutdown(DispatcherPriority.Normal);
                    System.Windows.Threading.Dispatcher.Run();
                }
            });

            thread.Start();
            // Show is not modal, so GenerateReport and Window_Loaded return while the worker is
            // still running.
            waitDialog.Show();
        }

        /// <summary>
        /// Al terminar el tiempo de espera. Se desactiva la ventana de espera y se cierra la ventana
        /// </summary>
        private void WaitDialog_sendCancelPressed()
        {
            // Por si en un momento lo negro se mantiene en el player:
            controlTime_ForceFinish = true;

            // Ocultar el WaitDialog
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        // Everything in this delegate runs on this window's thread, so the nested
                        // Invoke calls on the same dispatcher run inline.
                        this.IsEnabled = true;
                        if (WorkSpace.workSpace_playerControl1 != null)
                        { // Moverse por el SubPlayback:
                            // The first player is rewound to frame 0 through its own dispatcher,
                            // and only when that player exists.
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal,
                                new Action(
                                    delegate
                                    {
                                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                                    })
                            );
                        }
                        // The timer is stopped and the dialog closed before either window is
                        // re-enabled.
                        dispatcherTimer.Stop();
                        waitDialog.Close();

                        this.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            delegate
                            {
                                this.IsEnabled = true;
                            }));
                        // The main window is re-enabled here too, rather than waiting for the
                        // worker's finally block, before btnClose_Click closes this window.
                        MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(
                                delegate
                                {
                                    MainWindow.myMainWindows.IsEnabled = true;
                                }));
                    })
                );
            // Cerrar la ventana
            btnClose_Click(null, null);
        }
    }
}
