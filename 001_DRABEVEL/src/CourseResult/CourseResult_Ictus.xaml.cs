/*
 * Displays the result window for one course folder and produces its report data on a background
 * thread. Construction first records the current 3D view angles and screen types of both screens,
 * then loads the folder's Comment.txt and its list of subfolders. Window_Loaded fills the comment,
 * course name, patient code, date and QR image, then calls GenerateReport. GenerateReport disables
 * this window and the main window, shows a wait dialog, starts a two-minute timer, and runs the
 * CSV, chart and angular-velocity steps on a new thread. That thread's finally block closes the
 * dialog, calls BackToOriginalScreenState and enables both windows again; pressing cancel in the
 * dialog instead sets a force-finish flag, rewinds the first player and closes this window.
 */
namespace DRABEVEL.CourseResult
{
  public partial class CourseResult_Ictus : System.Windows.Window, System.Windows.Markup.IComponentConnector
  {
    /// <summary>
    /// version defaults to 1 and is only stored here. SaveOriginalValues runs before
    /// InitializeComponent and before NotShow_ToolPanel is set, so the saved angles and screen
    /// types describe the workspace as it was when this window was created.
    /// </summary>
    public CourseResult_Ictus(string folderCoursePath, byte version = 1)
    {
      this.version = version;
      SaveOriginalValues();
      MainWindow.ChargeDataBinding(this);
      this.InitializeComponent();
      WorkSpace.NotShow_ToolPanel = true;
      this.folderCoursePath = folderCoursePath;
      // Comment.txt is optional. When it is absent, fileComment and folderCoursePath_Content both
      // stay null, and the try block in Window_Loaded then leaves the comment label unchanged.
      string path = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
      if (System.IO.File.Exists(path))
      {
        try
        {
          // Reading the comment and listing the subfolders share one try block. If the read
          // throws, the exception is logged at Debug level and the subfolder list is not collected
          // either.
          System.IO.TextReader textReader = new System.IO.StreamReader(path);
          fileComment = textReader.ReadToEnd();
          textReader.Close();
          folderCoursePath_Content = System.IO.Directory.GetDirectories(folderCoursePath);
        }
        catch (System.Exception exception)
        {
          LogOut.WriteLine($"{exception.Message}{System.Environment.NewLine}{exception.StackTrace}", LogOut.LogLevel.Debug);
        }
      }
    }

    /// <summary>
    /// Each 3D view's angles come from the first two entries of GetAnglesValues and are read only
    /// when that view exists. Otherwise the ushort fields keep their current value, which is 0 on a
    /// new window. Each screen type depends on the link mode.
    /// </summary>
    public void SaveOriginalValues()
    {
      if (WorkSpace.workSpace_view1_3D != null)
      {
        var list = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
        originalAngleX = list[0];
        originalAngleY = list[1];
      }
      // Screen 1 normally records the first player's type. Only when linking is on and numLinkModo
      // is 2 does it record the second player's type. In both branches the Live type is used when
      // the chosen player control is null. Example: LinkModo true, numLinkModo 2 and
      // playerControl2 present give screen1_Player2_Type.
      if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)
      {
        if (WorkSpace.workSpace_playerControl1 != null)
        {
          originalScreenType = WorkSpace.screen1_Player1_Type;
        }
        else
        {
          originalScreenType = WorkSpace.screen1_Live_Type;
        }
      }
      else if (WorkSpace.workSpace_playerControl2 != null)
      {
        originalScreenType = WorkSpace.screen1_Player2_Type;
      }
      else
      {
        originalScreenType = WorkSpace.screen1_Live_Type;
      }
      // Screen 2 follows the same steps as screen 1, using the second 3D view and its own player
      // and link rules.
      if (WorkSpace.workSpace_view2_3D != null)
      {
        var list2 = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
        originalAngleX2 = list2[0];
        originalAngleY2 = list2[1];
      }
      // This is the mirror rule for screen 2: it follows player 1 only when linking is on with
      // numLinkModo 1, and player 2 otherwise. Each branch falls back to the Live type. The return
      // statements only end the method.
      if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1)
      {
        if (WorkSpace.workSpace_playerControl2 != null)
        {
          originalScreenType2 = WorkSpace.screen2_Player2_Type;
          return;
        }
        originalScreenType2 = WorkSpace.screen2_Live_Type;
        return;
      }
      else
      {
        if (WorkSpace.workSpace_playerControl1 != null)
        {
          originalScreenType2 = WorkSpace.screen2_Player1_Type;
          return;
        }
        originalScreenType2 = WorkSpace.screen2_Live_Type;
        return;
      }
    }

    private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // BlockRefresh is set to true here and is not reset anywhere in this handler.
      SubScreen_Helper.BlockRefresh = true;
      // Dispatcher.Invoke on the UI thread runs the delegate at once, so all labels and the QR
      // image are set before GenerateReport starts.
      Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
      {
        string text = "";
        try
        {
          // Keeps only the text after the last ']'. Example: "[a]hi\r\nyou" becomes "hi\r\nyou",
          // and the next line turns it into "hiyou". With no ']' the index is -1, so Remove(0, 0)
          // keeps the whole text. A null fileComment throws, and the catch leaves the label
          // unchanged.
          text = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
          // The pattern matches CRLF, a lone CR or a lone LF, so the comment is shown on one line.
          text = System.Text.RegularExpressions.Regex.Replace(text, "\\r\\n?|\\n", "");
          // An empty result leaves the label's text as defined in XAML.
          if (text != "")
          {
            txt_comment.Text = text;
          }
        }
        catch
        {
          text = "";
        }
        txt_CourseName.Text = "Ictus";
        System.Windows.Controls.TextBlock textBlock = txt_patientCode8;
        System.Windows.Controls.TextBlock textBlock2 = txt_patientCode7;
        System.Windows.Controls.TextBlock textBlock3 = txt_patientCode6;
        System.Windows.Controls.TextBlock textBlock4 = txt_patientCode5;
        System.Windows.Controls.TextBlock textBlock5 = txt_patientCode4;
        System.Windows.Controls.TextBlock textBlock6 = txt_patientCode3;
        // This chained assignment puts the same "Código: …" string into all eight txt_patientCode
        // blocks.
        string text2 = txt_patientCode2.Text = txt_patientCode.Text = $"Código: {WorkSpace.myPatient.Code}";
        string text3;
        textBlock6.Text = text3 = text2;
        string text4;
        textBlock5.Text = text4 = text3;
        string text5;
        textBlock4.Text = text5 = text4;
        string text6;
        textBlock3.Text = text6 = text5;
        string text7;
        textBlock2.Text = text7 = text6;
        textBlock.Text = text7;
        string text8 = "";
        try
        {
          // Substring(0, 14) throws when the folder name is shorter than 14 characters. The catch
          // turns that into the placeholder branch below.
          text8 = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
        }
        catch
        {
          text8 = "";
        }
        if (text8 != "")
        {
          System.Windows.Controls.TextBlock textBlock7 = txt_date8;
          System.Windows.Controls.TextBlock textBlock8 = txt_date7;
          System.Windows.Controls.TextBlock textBlock9 = txt_date6;
          System.Windows.Controls.TextBlock textBlock10 = txt_date5;
          System.Windows.Controls.TextBlock textBlock11 = txt_date4;
          System.Windows.Controls.TextBlock textBlock12 = txt_date3;
          string text9 = txt_date2.Text = txt_date.Text = $"Fecha:　{text8.Substring(6, 2)}/{text8.Substring(4, 2)}/{text8.Substring(0, 4)}　{text8.Substring(9, 2)}:{text8.Substring(12, 2)}";
          string text10;
          textBlock12.Text = text10 = text9;
          string text11;
          textBlock11.Text = text11 = text10;
          string text12;
          textBlock10.Text = text12 = text11;
          string text13;
          textBlock9.Text = text13 = text12;
          string text14;
          textBlock8.Text = text14 = text13;
          textBlock7.Text = text14;
        }
        else
        {
          // Used when the folder name has no 14-character prefix. All eight date blocks get the
          // same placeholder.
          txt_date.Text = "Fecha:　ー/ー/ー";
          txt_date2.Text = "Fecha:　ー/ー/ー";
          txt_date3.Text = "Fecha:　ー/ー/ー";
          txt_date4.Text = "Fecha:　ー/ー/ー";
          txt_date5.Text = "Fecha:　ー/ー/ー";
          txt_date6.Text = "Fecha:　ー/ー/ー";
          txt_date7.Text = "Fecha:　ー/ー/ー";
          txt_date8.Text = "Fecha:　ー/ー/ー";
        }
        // The QR content is built from the patient code and the full folder name, not only its
        // 14-character prefix.
        System.Windows.Media.ImageSource source = DRABEVEL.Lib.QR_Reader_Helper.GenerateQRCode(DRABEVEL.Lib.QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, System.IO.Path.GetFileName(folderCoursePath)));
        img_QR.Source = source;
      }));
      // Any exception thrown while GenerateReport sets up is ignored, and the window stays open as
      // it is.
      try
      {
        GenerateReport();
      }
      catch
      {
      }
    }

    private void GenerateReport()
    {
      // A new wait dialog is created on each call and owned by this window, so it stays above it.
      waitDialog = new WaitDialog(true);
      waitDialog.sendCancelPressed += WaitDialog_sendCancelPressed;
      waitDialog.Owner = this;
      // Tick fires every two minutes while the worker runs. TimeSpan(0, 2, 0) means 0 hours, 2
      // minutes and 0 seconds. The timer is stopped in the worker's finally block or in the cancel
      // handler.
      dispatcherTimer.Tick += dispatcherTimer_Tick;
      dispatcherTimer.Interval = new System.TimeSpan(0, 2, 0);
      dispatcherTimer.Start();
      // Both windows are disabled for the whole run. They are enabled again either in the worker's
      // finally block or in WaitDialog_sendCancelPressed.
      IsEnabled = false;
      MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
      {
        MainWindow.myMainWindows.IsEnabled = false;
      }));
      // The three steps run in this order on a separate thread. An exception in one step skips the
      // steps after it and is swallowed, and the finally block still runs.
      new System.Threading.Thread(delegate ()
      {
        try
        {
          GenerateCSV();
          Get_ChartInfo();
          Get_AngularVelocityAcelerationInfo();
        }
        catch
        {
        }
        finally
        {
          // This code runs on the worker thread, so the dialog and windows are reached through
          // their own dispatchers.
          waitDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
          {
            waitDialog.Close();
          }));
          // Stopping the timer and BackToOriginalScreenState are called directly on the worker
          // thread, between closing the dialog and enabling the windows.
          dispatcherTimer.Stop();
          BackToOriginalScreenState();
          Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
          {
            IsEnabled = true;
          }));
          MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
          {
            MainWindow.myMainWindows.IsEnabled = true;
          }));
          try
          {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
              // Setting Topmost to true and then false brings the main window to the front without
              // leaving it always on top.
              System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
              MainWindow.myMainWindows.Activate();
              MainWindow.myMainWindows.Topmost = true;
              MainWindow.myMainWindows.Topmost = false;
              MainWindow.myMainWindows.Focus();
            }));
          }
          catch
          {
          }
          // CurrentDispatcher creates a dispatcher for this worker thread. Shutdown is queued
          // before Run, so Run handles it and returns, and the thread can then end.
          var currentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
          currentDispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
          System.Windows.Threading.Dispatcher.Run();
        }
      }).Start();
      // Show is not modal. The worker's Close call is sent to the UI dispatcher and queued behind
      // this handler, so it runs after Show.
      waitDialog.Show();
    }

    /// <summary>
    /// Called from the wait dialog's sendCancelPressed event. The flag is set before anything else.
    /// The UI block then enables this window, rewinds player 1 to frame 0 if it exists, stops the
    /// timer, closes the dialog and enables the main window.
    /// </summary>
    private void WaitDialog_sendCancelPressed()
    {
      controlTime_ForceFinish = true;
      Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
      {
        IsEnabled = true;
        if (WorkSpace.workSpace_playerControl1 != null)
        {
          WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
          {
            WorkSpace.workSpace_playerControl1.GoToFrame(0L);
          }));
        }
        dispatcherTimer.Stop();
        waitDialog.Close();
        Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
        {
          IsEnabled = true;
        }));
        MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
        {
          MainWindow.myMainWindows.IsEnabled = true;
        }));
      }));
      // btnClose_Click is called with null sender and arguments, after the dispatched block has
      // run.
      btnClose_Click(null, null);
    }

    /// <summary>
    /// The course folder. Its name supplies the date prefix and the QR content, and its Comment.txt
    /// supplies the comment.
    /// </summary>
    private string folderCoursePath;

    /// <summary>
    /// The raw text of Comment.txt. It is null when the file is missing or could not be read.
    /// </summary>
    private string fileComment;

    /// <summary>
    /// This field has no initializer, so it holds 0, which comes before the numbers 1 to 11 given
    /// to the other exercise fields below.
    /// </summary>
    private byte exerciseNumber_Equilibrio_Bipedestación;

    /// <summary>
    /// Filled only when Comment.txt exists and was read without error; otherwise null.
    /// </summary>
    private string[] folderCoursePath_Content;

    /// <summary>
    /// Screen types and angles recorded by SaveOriginalValues when the window is constructed, kept
    /// separately for screen 1 and screen 2.
    /// </summary>
    private WorkSpace.ScreenType originalScreenType;

    /// <summary>
    /// Entry 0 of GetAnglesValues for the first 3D view; the next field holds entry 1.
    /// </summary>
    private ushort originalAngleX;

    private ushort originalAngleY;

    private WorkSpace.ScreenType originalScreenType2;

    /// <summary>
    /// The same two angles for the second 3D view, read only if that view exists.
    /// </summary>
    private ushort originalAngleX2;

    private ushort originalAngleY2;

    /// <summary>
    /// Taken from the constructor argument, which defaults to 1.
    /// </summary>
    private byte version;

    private string csvExercisePath_Equilibrio_Bipedestación;

    private string csvExercisePath_Marcha_Bipedestación;

    private string csvExercisePath_Equilibrio_Sedentación_1;

    private string csvExercisePath_Equilibrio_Sedentación_2;

    private string csvExercisePath_Abdución_Hombro_Der;

    private string csvExercisePath_Abdución_Hombro_Izq;

    private string csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90;

    private string csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180;

    private string csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90;

    private string csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180;

    private string csvExercisePath_FlugMeyer_Teléfono_Der;

    private string csvExercisePath_FlugMeyer_Teléfono_Izq;

    /// <summary>
    /// Each shoulder abduction side has four part paths in addition to its single exercise path
    /// above.
    /// </summary>
    private string csvExercisePath_Abdución_Hombro_Der_Part1;

    private string csvExercisePath_Abdución_Hombro_Der_Part2;

    private string csvExercisePath_Abdución_Hombro_Der_Part3;

    private string csvExercisePath_Abdución_Hombro_Der_Part4;
    
    private string csvExercisePath_Abdución_Hombro_Izq_Part1;

    private string csvExercisePath_Abdución_Hombro_Izq_Part2;

    private string csvExercisePath_Abdución_Hombro_Izq_Part3;

    private string csvExercisePath_Abdución_Hombro_Izq_Part4;

    /// <summary>
    /// Set to true only by WaitDialog_sendCancelPressed, and never reset in this class.
    /// </summary>
    private bool controlTime_ForceFinish;

    private System.Drawing.Color boneColor_Live_OriginalValue;

    private System.Drawing.Color boneColor_Play1_OriginalValue;

    private System.Drawing.Color boneColor_Play2_OriginalValue;

    /// <summary>
    /// Replaced with a new dialog on each GenerateReport call and closed either by the worker or by
    /// the cancel handler.
    /// </summary>
    private WaitDialog waitDialog;

    /// <summary>
    /// The exercise numbers run from 1 to 11 in the order the fields are declared.
    /// </summary>
    private byte exerciseNumber_Marcha_Bipedestación = 1;

    private byte exerciseNumber_Equilibrio_Sedentación_1 = 2;

    private byte exerciseNumber_Equilibrio_Sedentación_2 = 3;

    private byte exerciseNumber_Abdución_Hombro_Der = 4;

    private byte exerciseNumber_Abdución_Hombro_Izq = 5;

    private byte exerciseNumber_FlugMeyer_Flexión_Hombro_Der_90 = 6;

    private byte exerciseNumber_FlugMeyer_Flexión_Hombro_Der_180 = 7;

    private byte exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_90 = 8;

    private byte exerciseNumber_FlugMeyer_Flexión_Hombro_Izq_180 = 9;

    private byte exerciseNumber_FlugMeyer_Teléfono_Der = 10;

    private byte exerciseNumber_FlugMeyer_Teléfono_Izq = 11;

    /// <summary>
    /// Chart series are created empty when the window is built. Groups 01–04 each hold a frontal
    /// and a sagittal plane series. Groups 05–12 each hold five angle series, with suffixes p1 to
    /// p4 used twice over. Groups 13 and 14 are split into 90 and 180 sets of three, and 15 and 16
    /// hold three series each.
    /// </summary>
    private System.Windows.Forms.DataVisualization.Charting.Series serie_01_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_01_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_02_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_02_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_03_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_03_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_04_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_04_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_05_AnguloFrontal_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_05_AnguloHorizontal_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_05_AnguloCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_05_AntebrazoFrontalCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_05_AntebrazoHorizontalCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_06_AnguloFrontal_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_06_AnguloHorizontal_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_06_AnguloCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_06_AntebrazoFrontalCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_06_AntebrazoHorizontalCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_07_AnguloFrontal_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_07_AnguloHorizontal_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_07_AnguloCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_07_AntebrazoFrontalCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_07_AntebrazoHorizontalCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_08_AnguloFrontal_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_08_AnguloHorizontal_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_08_AnguloCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_08_AntebrazoFrontalCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_08_AntebrazoHorizontalCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_09_AnguloFrontal_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_09_AnguloHorizontal_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_09_AnguloCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_09_AntebrazoFrontalCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_09_AntebrazoHorizontalCodo_p1 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_10_AnguloFrontal_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_10_AnguloHorizontal_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_10_AnguloCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_10_AntebrazoFrontalCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_10_AntebrazoHorizontalCodo_p2 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_11_AnguloFrontal_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_11_AnguloHorizontal_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_11_AnguloCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_11_AntebrazoFrontalCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_11_AntebrazoHorizontalCodo_p3 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_12_AnguloFrontal_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_12_AnguloHorizontal_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_12_AnguloCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_12_AntebrazoFrontalCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_12_AntebrazoHorizontalCodo_p4 = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_13_90_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_13_90_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_13_90_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_13_180_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_13_180_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_13_180_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_14_90_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_14_90_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_14_90_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_14_180_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_14_180_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_14_180_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_15_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_15_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_15_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_16_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_16_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();

    private System.Windows.Forms.DataVisualization.Charting.Series serie_16_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

    /// <summary>
    /// Created when the field is initialized, so it is bound to the dispatcher of the thread that
    /// constructs the window, and its Tick is raised on that thread.
    /// </summary>
    private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

  }
}
