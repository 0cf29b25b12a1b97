/*
 * Builds one printable walking-measurement report page for a single exercise folder and exports
 * its figures as CSV files. The constructor fills the header texts and a QR code. GenerateContent
 * makes sure a 歩行計測_2019 player has loaded and analysed the exercise, then fills the step table
 * from score.csv and draws two charts from a serialized series file. It also captures a 2 m frame
 * and a multi-pose image from the shared WorkSpace views, reusing PNGs cached in the folder while
 * the stored frame range still matches. Waits poll shared flags with Sleep and DoEvents and return
 * early once ControlTime_ForceFinish is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DRABEVEL.Lib;
using DRABEVEL.Measure;
using Application = System.Windows.Application;
using DataPoint = System.Windows.Forms.DataVisualization.Charting.DataPoint;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    /// _2019Main_V2.xaml の相互作用ロジック
    /// </summary>
    public partial class _2019Main_V2 : UserControl, 歩行計測総合PAGES
    {
        /// <summary>
        /// Abort flag for every polling loop in this class. Each loop checks it after a 10 ms sleep
        /// and returns as soon as it is true. Setting it from outside through
        /// ControlTime_ForceFinish is therefore the only way to cut a pending generation short.
        /// </summary>
        private bool controlTime_ForceFinish = false;
        public bool ControlTime_ForceFinish { get { return controlTime_ForceFinish; } set { controlTime_ForceFinish = value; } }

        /// <summary>
        /// Set only at the end of GenerateContent, after Generate_2019Main has returned. That
        /// includes returns forced by the abort flag, so true means generation reached an exit, not
        /// that every image was captured.
        /// </summary>
        public bool IsGenerated { get; private set; }

        private string folderCoursePath;
        private string fileComment;
        /// <summary>
        /// Per-exercise folder paths. _numExercise picks the entry whose score.csv, .info files and
        /// cached PNGs are read and written by every method below.
        /// </summary>
        private string[] folderCoursePath_Content;

        /// <summary>
        /// Index into folderCoursePath_Content and the value compared with
        /// CourseResultHelper.SelectedItem. It stays 0 when the three-argument constructor is used
        /// directly.
        /// </summary>
        private int _numExercise;

        /// <summary>
        /// Runs the three-argument constructor first, so _numExercise is still 0 while the header
        /// texts are set. Those header steps do not read it.
        /// </summary>
        public _2019Main_V2(string folderCoursePath, string fileComment, string[] folderCoursePath_Content, int numExercise) : this(folderCoursePath, fileComment, folderCoursePath_Content)
        {
            // From here on every folder lookup and the selected-item comparison in
            // Generate_2019Main use this exercise index.
            _numExercise = numExercise;
        }

        public _2019Main_V2(string folderCoursePath, string fileComment, string[] folderCoursePath_Content)
        {
            // Creates the named XAML elements (text boxes, images, charts, gridToPrint) that every
            // later method writes into.
            InitializeComponent();

            this.folderCoursePath = folderCoursePath;
            this.fileComment = fileComment;
            this.folderCoursePath_Content = folderCoursePath_Content;

            //生成日のセット
            var dateAux = "";
            // The header setup runs through the control's own Dispatcher. Invoke is synchronous,
            // so the texts and QR image are in place before the constructor returns. dateAux is
            // declared outside the lambda but only used inside it.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                //コメントの取得
                string comment = "";

                try
                {
                    // Keeps only the text after the last ']' in fileComment. Without any ']',
                    // LastIndexOf gives -1 and Remove(0, 0) keeps the whole string; for example
                    // "[a][b]note" yields "note". A null fileComment throws, and the catch leaves
                    // the comment box as it was.
                    comment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    comment = comment.Replace("\\r\\n?|\\n", "");

                    // An empty comment leaves whatever text the box already had.
                    if (comment != "")
                    {
                        txt_2019Main_comment.Text = comment;
                    }
                }
                catch
                {
                    comment = "";
                }

                //患者IDの取得
                txt_2019Main_patientCode.Text =
                    Application.Current.TryFindResource("MeasureControl_Walking_CodeNo")?.ToString() + " " +
                    WorkSpace.myPatient.Code;

                //生成日の取得
                try
                {
                    // The first 14 characters of the course folder's name carry the measurement
                    // date and time. A name shorter than 14 characters makes Substring throw, and
                    // the catch switches to the placeholder text below.
                    dateAux = Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    dateAux = "";
                }

                if (dateAux != "")
                {
                    txt_2019Main_date.Text =
                        Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() +
                        dateAux.Substring(0, 4) + "/" +
                        dateAux.Substring(4, 2) + "/" +
                        dateAux.Substring(6, 2) + "　" +
                        dateAux.Substring(9, 2) + ":" +
                        dateAux.Substring(12, 2);
                }
                else
                {
                    // With the ?. operator a missing resource key only drops the label prefix, so
                    // the placeholder dashes are still shown.
                    txt_2019Main_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + "　ー/ー/ー";
                }

                //帳票名の取得
                if (CourseResultHelper.ShowCourseXml.courseInfo.CourseID == "WALK009")
                {
                    // Only course ID "WALK009" selects the walking report title; any other course
                    // gets the gait-analysis title resource.
                    txt_2019Main_CourseName.Text = Application.Current.TryFindResource("walking_report_title").ToString();
                }
                else
                {
                    txt_2019Main_CourseName.Text = Application.Current.TryFindResource("CourseResult_GaitAnalysis_Title").ToString();
                }

                //2次元バーコードの取得
                ImageSource QRCode_Image = QR_Reader_Helper.GenerateQRCode(
                    QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(folderCoursePath)));
                // The QR payload is built from the patient code and the course folder name, the
                // same folder name the date is taken from.
                img_2019Main_QR.Source = QRCode_Image;
            }));
        }

        /// <summary>
        /// Entry point for filling the page. It makes sure a compatible player control exists, then
        /// runs Generate_2019Main, which blocks in Sleep-and-poll loops until the player, the
        /// analysis and the image captures finish or the abort flag is set.
        /// </summary>
        public void GenerateContent()
        {
            try
            {
                // Accepts 歩行計測_2019, 歩行計測_総合, or a type whose direct base type is 歩行計測_総合; a class
                // two levels below 歩行計測_総合 fails the BaseType test. A missing or different control
                // is replaced by a 歩行計測_2019 control.
                if (MeasureHelper.measureControlPlay1 == null ||
                    (MeasureHelper.measureControlPlay1.GetType() != typeof (歩行計測_2019) &&
                     MeasureHelper.measureControlPlay1.GetType() != typeof (歩行計測_総合) &&
                     MeasureHelper.measureControlPlay1.GetType().BaseType != typeof (歩行計測_総合)))
                {
                    this.Dispatcher.Invoke(new Action(() => {
                        // Loads the control for WorkSpace.playFileName1 on the UI thread; Invoke
                        // waits for it before continuing.
                        MeasureHelper.Charge_MeasureControl("歩行計測_2019", WorkSpace.playFileName1, 1, "", true, false);
                    }));
                }
            }
            catch (Exception e)
            {
                // A failure while checking or loading is only logged. Generate_2019Main still runs
                // and waits for a control to appear.
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Normal);
            }

            Generate_2019Main();
            IsGenerated = true;
        }

        //ナンバーを返す
        public int SetNumPage(int numPage)
        {
            // The page takes one page number: the caller passes the running number and gets the
            // next, e.g. 3 in, 4 out.
            return (numPage + 1);
        }

        public List<Visual> GetGridToPrint()
        {
            List<Visual> list = new List<Visual>();
            // Printing uses only gridToPrint, so anything that must appear on paper has to live
            // inside that grid.
            list.Add(gridToPrint);
            return list;
        }

        public void GenerateCSV(string saveDirectoryPath)
        {
            // The three exports are independent. Each catches its own errors and returns a bool
            // that is ignored here, so one failing file does not stop the others. They read the
            // text boxes and series filled by GenerateContent; before generation they write
            // whatever those controls and series hold.
            Save_TabletInformation(saveDirectoryPath);
            Save_LeftRightFoot_Z_Diference(saveDirectoryPath);
            Save_serieCoxisMove(saveDirectoryPath);
        }

        /////////////////////////////////// Get Info ///////////////////////////////////

        private List<long> frameList = new List<long>();
        /// <summary>
        /// Appends the frame number of every step in the player's stepsHelper, in step order. Each
        /// entry later drives one 3D capture in Generate_2019Main. A control that is not 歩行計測_2019
        /// makes the cast throw, and the empty catch leaves the list as it was.
        /// </summary>
        private void Get_FrameList()
        {
            try
            {
                // The loop bound is read from stepsHelper.Count on every pass, and Get(i).numFrame
                // supplies the frame for step i.
                for (int i = 0; i < ((歩行計測_2019)MeasureHelper.measureControlPlay1).stepsHelper.Count; i++)
                {
                    frameList.Add(((歩行計測_2019)MeasureHelper.measureControlPlay1).stepsHelper.Get(i).numFrame);
                }
            }
            catch
            {

            }
        }

        //全体の生成
        List<System.Windows.Controls.Image> list_Image_3D = new List<System.Windows.Controls.Image>();

        List<ImageSource> list_ImageSource_Color = new List<ImageSource>();
        /// <summary>
        /// Collects one frozen 3D capture per frameList entry, in the same order, so index i in the
        /// capture loop addresses the image just added.
        /// </summary>
        List<ImageSource> list_ImageSource_3D     = new List<ImageSource>();

        /// <summary>
        /// 2mの人型3D画像を取得します
        /// </summary>
        private ImageSource imageSource_2m_Color    = null;
        /// <summary>
        /// Filled either from the cached Image_2m_3DF1.png or by a fresh capture in
        /// Get_2mFrameImages, then shown by Generate_2019Main. It stays null if neither succeeds.
        /// </summary>
        private ImageSource imageSource_2m_3D_Front = null;
        /// <summary>
        /// Filled by CheckMultyPaintBody_Image from the cached PNG or by GetMultyPaintBody_Image
        /// after capture. It stays null if both fail, which leaves the image control empty.
        /// </summary>
        private ImageSource imageSource_MultyPaintBody = null;

        //2019帳票の生成
        private void Generate_2019Main()
        {
            //【PAGE1】,【PAGE2】の生成
            if (CourseResultHelper.SelectedItem != _numExercise ||
                MeasureHelper.measureControlPlay1 == null ||
                MeasureHelper.measureControlPlay1.GetType() != typeof (歩行計測_2019))
            {
                // Reloads the player when another exercise is selected or the control is not
                // 歩行計測_2019. IsVideoCharged is cleared before the file is reselected, so the wait
                // loop below cannot pass on the previous video's loaded state. SelectedItem is set
                // to this exercise, so a later call for the same exercise with a 歩行計測_2019 control
                // skips the reload.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    //▲▲ 空の解析が開始されていることを確認　→　空の解析は行わない ▲▲
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                    //解析場からの値を受け取る
                    CourseResultHelper.SelectedItem = _numExercise;
                    // Asks the workspace menu to open this exercise's folder, passing the course
                    // title, as the selection path for the player.
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[_numExercise], CourseResultHelper.CourseResult_title);
                }));

                // Polls every 10 ms until the player exists and reports its video loaded. DoEvents
                // keeps WinForms messages flowing meanwhile, and an abort returns before anything
                // is read or captured.
                while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true)
                    {
                        return;
                    }
                }
            }

            // The analysis must be complete before steps, score and charts are read. The cast in
            // the condition expects the control to be 歩行計測_2019 by this point.
            while (MeasureHelper.measureControlPlay1 == null ||
                   ((歩行計測_2019) MeasureHelper.measureControlPlay1).IsAnalized == false)
            {
                //10ms停止 ◇
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            //各歩のFrameの取得
            Get_FrameList();

            //静止画ページのリンクをオンにする
            WorkSapace_PlayerControl workSapace_PlayerControl = WorkSpace.workSpace_playerControl1;
            // The same two settings are assigned again in Get_2mFrameImages and
            // GetMultyPaintBody_Image before they move the player.
            WorkSpace.LinkModo = true;
            WorkSpace.numLinkModo = 1;

            //テーブル情報の取得
            MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
            {
                // Both methods write WPF text boxes and the WinForms charts, so they run on the
                // main window's dispatcher. They read only files in the exercise folder, not the
                // player.
                Get_ResultTable();
                Get_ChartInfo();
            }));

            //2mFrameの取得
            Get_2mFrameImages();

            MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
            {
                // Hands the 2 m images to the UI thread. Null sources leave the images blank after
                // a failed or aborted capture.
                img_2019Main_2mFrame_3D.Source = imageSource_2m_3D_Front;
                img_2019Main_2mFrame_Color.Source = imageSource_2m_Color;
            }));

            //3D画像を横方向から見る
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                // Switches view 1 to color and view 2 to 3D with angles (90, 0), while
                // Get_2mFrameImages used (0, 0); the multi-pose frames are captured in this
                // orientation.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
            }));

            //描画が追いつくのを待つ
            System.Windows.Forms.Application.DoEvents();
            // The view switch was dispatched synchronously. This thread then runs one DoEvents
            // pass and blocks for 500 ms before checking or capturing the multi-pose image.
            System.Threading.Thread.Sleep(500);

            //多重描画が存在しているか判定し，なければ取得する
            if (CheckMultyPaintBody_Image() == false)
            {
                // Runs only when no cached Image_MultyPaintBody.png matches the current frame
                // range. It captures one 3D image per step frame, lets OpenTK_Body draw the
                // combined poses, and has GetMultyPaintBody_Image crop and save the result.
                try
                {
                    // KeepValues here pairs with RestoreValues in the finally below. The 3D view's
                    // tool panel therefore returns to its earlier settings even when a capture
                    // throws, or when an abort returns from inside the loop.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        //設定値の保存
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                        //骨格線のカラーあり
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    }));

                    // With an empty frameList the loop is skipped, but DrawMultyPaintBody and the
                    // overlay capture still run.
                    for (int i = 0; i < frameList.Count; i++)
                    {
                        long numFrame = frameList[i];
                        // Each capture is saved as Image3D_{start}_{end}_{frame}.png in the
                        // exercise folder. "N0" formats the range bounds with the current
                        // culture's group separator, so a start frame of 12345 appears as "12,345"
                        // under an English culture.
                        string image3D_filePath = folderCoursePath_Content[_numExercise] + "\\Image3D_" + WorkSpace.workSpace_playerControl1.startFrame.ToString("N0") + "_" + WorkSpace.workSpace_playerControl1.endFrame.ToString("N0") + "_" + numFrame + ".png";
                        // GoToFrame only starts the seek. The loop below waits until the static
                        // WorkSapace_PlayerControl.NumFrameVideo1 reports exactly this frame, then
                        // another 500 ms before capturing.
                        workSapace_PlayerControl.GoToFrame(numFrame);

                        //設定したFrameのImageが表示されたlことを確認
                        while (WorkSapace_PlayerControl.NumFrameVideo1 != numFrame)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }
                        System.Threading.Thread.Sleep(500);

                        // InitMultyPaintBody is called for every step frame once the view shows
                        // it. DrawMultyPaintBody is called once after the loop, and
                        // EndMultyPaintBody in the finally closes the sequence on every exit.
                        OpenTK_Body.InitMultyPaintBody();

                        // Capture handshake: setting both flags requests a 3D capture, and the
                        // loop treats both flags being false again as completion. The abort check
                        // inside can return while a request is still pending.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 == true ||
                               PrintDialog.GetImage_Flag == true)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // The same request is issued a second time. Only the image left in
                        // Current3DImage2 after this second round is used.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 == true ||
                               PrintDialog.GetImage_Flag == true)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // The clone is cast to BitmapImage, so any other image type throws; the
                        // outer catch logs it and ends the loop. The CroppedBitmap covers the full
                        // width and height, giving a plain BitmapSource without trimming anything.
                        ImageSource current3DImage = PrintDialog.Current3DImage2.Clone();
                        current3DImage = new CroppedBitmap((BitmapSource)(BitmapImage)current3DImage,
                            new Int32Rect(0,
                                0,
                                (int)current3DImage.Width,
                                (int)current3DImage.Height));

                        list_ImageSource_3D.Add(current3DImage);
                        // Freezing lets the UI thread read the image for saving. Index i matches
                        // the entry just added because each completed iteration adds exactly one
                        // image.
                        list_ImageSource_3D[i].Freeze();
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                            System.Windows.Forms.Application.DoEvents();
                            // Writes the PNG on the control's dispatcher; Invoke waits, so the
                            // file is written before the next frame is requested.
                            ManageImage.SaveDrawingToFile(list_ImageSource_3D[i], image3D_filePath);
                        }));

                        System.Windows.Forms.Application.DoEvents();
                        // A short pause after each save before seeking to the next step frame.
                        System.Threading.Thread.Sleep(100);
                    }

                    // Called once after every step frame has been visited, before
                    // GetMultyPaintBody_Image grabs the combined view.
                    OpenTK_Body.DrawMultyPaintBody(20f, null, 30f, OpenTK_Body.Type_DrawMultyPaintBody_PlaneView.NO_USE);
                    // Its bool result is ignored. It saves Image_MultyPaintBody.png and, unless
                    // aborted, rewrites CourseResultControlInfo.info.
                    GetMultyPaintBody_Image();

                }
                catch (Exception ex)
                {
                    // Any failure in the capture loop is logged and stops the remaining frames;
                    // the finally still runs.
                    LogOut.Write(ex, LogOut.LogLevel.Normal);
                }
                finally
                {
                    // Runs on every exit of the try, including the early returns in the polling
                    // loops, so the multi-pose mode is ended and the tool panel values are
                    // restored even on abort.
                    OpenTK_Body.EndMultyPaintBody();
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
                    {
                        //設定値の書き戻し
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }));
                }
            }

            this.Dispatcher.Invoke(() =>
            {
                // Shows whichever overlay image was loaded or captured. This line is not reached
                // after an abort inside the capture try, because those returns leave the method.
                img_2019Main_MultyBodyPaint.Source = imageSource_MultyPaintBody;
            });
        }

        /// <summary>
        /// Gets the 2 m frame color and 3D images. Returns false when both PNGs are reused from the
        /// folder, and true on every other exit, including aborts and swallowed capture errors. The
        /// caller ignores the value.
        /// </summary>
        private bool Get_2mFrameImages()
        {
            //解析済みが取得できているか判断
            var start_Frame = 0L;
            var end_Frame   = 0L;
            
            // Cache check: FileState.info holds the exercise's frame range, and
            // CourseResultControlInfo.info holds the range recorded after the last capture. Only
            // when both files exist, the two ranges are equal and both PNGs exist are the images
            // loaded instead of captured.
            if (File.Exists(folderCoursePath_Content[_numExercise] + "\\FileState.info"))
            {
                FileStateSave fileState = new FileStateSave(folderCoursePath_Content[_numExercise] + "\\FileState.info");
                start_Frame = fileState.fileStateInfo.Start_Frame;
                end_Frame   = fileState.fileStateInfo.End_Frame;

                if (File.Exists(folderCoursePath_Content[_numExercise] + "\\CourseResultControlInfo.info"))
                {
                    FileStateSave courseResultControlInfo = new FileStateSave(folderCoursePath_Content[_numExercise] + "\\CourseResultControlInfo.info");
                    if (start_Frame == courseResultControlInfo.fileStateInfo.Start_Frame &&
                        end_Frame == courseResultControlInfo.fileStateInfo.End_Frame)
                    {
                        if (File.Exists(folderCoursePath_Content[_numExercise] + "\\Image_2m_Color1.png") &&
                            File.Exists(folderCoursePath_Content[_numExercise] + "\\Image_2m_3DF1.png"))
                        {
                            // The cached color and 3D files are read through System.Drawing and
                            // converted with BitMapTransform.ToWpfBitmap.
                            imageSource_2m_Color = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[_numExercise] + "\\Image_2m_Color1.png"));
                            imageSource_2m_3D_Front = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[_numExercise] + "\\Image_2m_3DF1.png"));

                            // Early return on a cache hit: no player wait, no view switch and no
                            // save of the range.
                            return false;
                        }
                    }
                }
            }


            // Side 2m Frame

            start_Frame = Math.Max(0, start_Frame);
            // Without FileState.info, start_Frame stays 0, and the clamp above raises a negative
            // stored start to 0. This value is the fallback frame when no 2 m step is found.
            if (controlTime_ForceFinish == true)
            {
                return true;
            }

            // Waits for the player as in Generate_2019Main. An abort here returns before any view
            // settings are changed, so nothing needs restoring.
            while (WorkSpace.workSpace_playerControl1 == null ||
                   WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return true;
                }
            }

            while (WorkSpace.workSpace_playerControl1 == null ||
                   WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
            {
                //10ms停止 ◇

                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return true;
                }
            }

            // The analysis must be finished, because Get_2mStep_Frame below reads it.
            while (MeasureHelper.measureControlPlay1 == null ||
                   ((歩行計測_2019) MeasureHelper.measureControlPlay1).IsAnalized == false)
            {
                //10ms停止 ◇
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return true;
                }
            }


            //2mFrameの取得
            WorkSapace_PlayerControl workSapace_PlayerControl = WorkSpace.workSpace_playerControl1;
            WorkSpace.LinkModo = true;
            WorkSpace.numLinkModo = 1;
            // Get_2mStep_Frame picks the step to show. When it returns null the capture falls back
            // to start_Frame, e.g. frame 0 when FileState.info is missing.
            _3D_Steps.Step step_2m = ((歩行計測_2019) MeasureHelper.measureControlPlay1).Get_2mStep_Frame();
            long numFrame = ((step_2m == null) ? start_Frame : step_2m.numFrame);

            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                // Angles (0, 0) set the 3D view orientation for the 2 m capture, unlike the (90,
                // 0) used later for the multi-pose image.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
            }));
            //描画が追いつくのを待つ
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);

            // KeepValues on both views is paired with RestoreValues in the finally below. In
            // between, the panels are set to fixed options, so the captures do not depend on the
            // user's panel settings.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                //設定値の保存
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                //カガミなし
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);

                //骨格線のカラーあり
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);



                //設定値の保存
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();

                //カガミなし
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);

                //骨格線なし
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
            }));


            try
            {
                long tempFrame = numFrame;

                string imageColor_filePath = "";
                string image3DF_filePath   = "";
                // Fixed file names in the exercise folder; these are the files the cache check at
                // the top of this method looks for.
                imageColor_filePath = folderCoursePath_Content[_numExercise] + "\\Image_2m_Color1.png";
                image3DF_filePath = folderCoursePath_Content[_numExercise] + "\\Image_2m_3DF1.png";

                // GoToFrame only starts the seek; the loop waits for NumFrameVideo1 to match and
                // then adds 500 ms.
                workSapace_PlayerControl.GoToFrame(tempFrame);

                //設定したFrameのImageが表示されたlことを確認
                while (WorkSapace_PlayerControl.NumFrameVideo1 != tempFrame)
                {
                    //10ms停止　◇
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true)
                    {
                        return true;
                    }
                }
                System.Threading.Thread.Sleep(500);

                // Normal
                PrintDialog.GetImage_Flag = true;
                // The color capture uses its own flag, GetVideoImage_Flag1, together with
                // GetImage_Flag, and its result is read from PrintDialog.VideoImage.
                PrintDialog.GetVideoImage_Flag1 = true;
                while (PrintDialog.GetVideoImage_Flag1 == true || 
                       PrintDialog.GetImage_Flag == true)
                {
                    //10ms停止　◇
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true)
                    {
                        return true;
                    }
                }

                ImageSource Image = PrintDialog.VideoImage.Clone();
                // Keeps the middle half of the frame by cutting a quarter of the width from each
                // side. A 1920-wide frame loses 480 px on each edge and keeps 960 px at full
                // height.
                int iueHabake = ((int)Image.Width) / 4;
                // The color capture is cast to DrawingImage and rasterised with
                // ManageImage.ToBitmapSource before cropping; any other image type throws into the
                // empty catch.
                Image = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)Image),
                    new Int32Rect(iueHabake,
                        0,
                        (int)Image.Width - iueHabake * 2,
                        (int)Image.Height));
                imageSource_2m_Color = Image;
                // Frozen so the UI thread can read it here for saving and in Generate_2019Main for
                // display.
                imageSource_2m_Color.Freeze();

                // 3D
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 == true || 
                       PrintDialog.GetImage_Flag == true)
                {
                    //10ms停止　◇
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true)
                    {
                        return true;
                    }
                }

                // The 3D request is issued twice, as in the multi-pose capture; only the second
                // result is read.
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 == true || 
                       PrintDialog.GetImage_Flag == true)
                {
                    //10ms停止　◇
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true)
                    {
                        return true;
                    }
                }

                ImageSource current3DImage = PrintDialog.Current3DImage2.Clone();
                // The 3D capture is cropped the same way, with the margin recomputed from its own
                // width.
                iueHabake = (int)(current3DImage.Width) / 4;
                current3DImage = new CroppedBitmap((BitmapSource)(BitmapImage)current3DImage,
                    new Int32Rect(iueHabake,
                        0,
                        (int)current3DImage.Width - iueHabake * 2,
                        (int)current3DImage.Height));
                imageSource_2m_3D_Front = current3DImage;
                imageSource_2m_3D_Front.Freeze();

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // Both PNGs are written on the UI thread. Next time, these are the files the
                    // cache check reuses.
                    ManageImage.SaveDrawingToFile(Image, imageColor_filePath);
                    ManageImage.SaveDrawingToFile(current3DImage, image3DF_filePath);
                }));
            }
            catch
            {
            }
            finally
            {
                // Runs on every exit of the try, including aborts and capture errors swallowed by
                // the empty catch.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    //設定値の書き戻し
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                }));
            }

            // An abort skips the range save below, so a partial capture is not recorded as
            // matching the current range.
            if (controlTime_ForceFinish == true)
            {
                return true;
            }

            //解析範囲の保存
            try
            {
                FileStateSave fileState = new FileStateSave(folderCoursePath_Content[_numExercise] + "\\CourseResultControlInfo.info");
                // Stores the player's current start and end frames. The next call compares them
                // with FileState.info, so the cached PNGs are reused only while the two ranges are
                // equal. CheckMultyPaintBody_Image reads the same file, so this save also feeds
                // its cache decision.
                fileState.fileStateInfo.Start_Frame = (long)WorkSpace.workSpace_playerControl1.startFrame;
                fileState.fileStateInfo.End_Frame = (long)WorkSpace.workSpace_playerControl1.endFrame;
                fileState.Save();
            }
            catch
            {
                //情報の取得に失敗
            }


            return true;
        }

        /// <summary>
        /// Returns true and loads imageSource_MultyPaintBody when FileState.info and
        /// CourseResultControlInfo.info hold the same range and Image_MultyPaintBody.png exists.
        /// Any missing file or range mismatch returns false, and Generate_2019Main then recaptures.
        /// </summary>
        private bool CheckMultyPaintBody_Image()
        {
            //解析済みが取得できているか判断
            var start_Frame = 0L;
            var end_Frame   = 0L;

            if (File.Exists(folderCoursePath_Content[_numExercise] + "\\FileState.info"))
            {
                FileStateSave fileState = new FileStateSave(folderCoursePath_Content[_numExercise] + "\\FileState.info");
                start_Frame = fileState.fileStateInfo.Start_Frame;
                end_Frame = fileState.fileStateInfo.End_Frame;

                if (File.Exists(folderCoursePath_Content[_numExercise] + "\\CourseResultControlInfo.info"))
                {
                    FileStateSave courseResultControlInfo = new FileStateSave(folderCoursePath_Content[_numExercise] + "\\CourseResultControlInfo.info");
                    if (start_Frame == courseResultControlInfo.fileStateInfo.Start_Frame &&
                        end_Frame == courseResultControlInfo.fileStateInfo.End_Frame)
                    {
                        if (File.Exists(folderCoursePath_Content[_numExercise] + "\\Image_MultyPaintBody.png"))
                        {
                            // Loads the cached overlay the same way the 2 m images are loaded; an
                            // unreadable file throws to the caller.
                            imageSource_MultyPaintBody = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[_numExercise] + "\\Image_MultyPaintBody.png"));

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Captures the combined pose drawing set up by the caller. It does not keep or restore the
        /// 3D tool panel itself: Generate_2019Main saves those values before the frame loop and
        /// restores them in its finally. It returns true on every path, and the result is not used.
        /// </summary>
        private bool GetMultyPaintBody_Image()
        {
            if (controlTime_ForceFinish == true)
            {
                return true;
            }

            // An abort here returns before the HUD or view settings are touched.
            while (WorkSpace.workSpace_playerControl1 == null ||
                   WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
            {
                //10ms停止 ◇

                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return true;
                }
            }

            while (MeasureHelper.measureControlPlay1 == null ||
                   ((歩行計測_2019) MeasureHelper.measureControlPlay1).IsAnalized == false)
            {
                //10ms停止 ◇
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return true;
                }
            }


            // Read but not used below; the player is not moved in this method.
            WorkSapace_PlayerControl workSapace_PlayerControl = WorkSpace.workSpace_playerControl1;

            //静止画ページのリンクをオンにする
            WorkSpace.LinkModo = true;
            WorkSpace.numLinkModo = 1;


            // The zoom-out of 15 happens before the side-view switch; after the pause the view is
            // zoomed in by 4.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                //カガミを消す
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);

                //骨格線のカラーあり
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);

                //描画エリアのズームを出す
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomOut(15);
            }));

            //3D画像を横方向から見る
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
            }));


            //描画が追いつくのを待つ
            System.Windows.Forms.Application.DoEvents();
            // One DoEvents pass and a 500 ms block let the view switch and zoom settle before the
            // capture request.
            System.Threading.Thread.Sleep(500);

            //ズームしたのを巻き戻す
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                //描画エリアのズームを戻す
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomIn(4);
            }));


            try
            {
                // Hidden from this thread and restored in the finally through the workspace
                // dispatcher, so every exit of the try shows the HUD again.
                HudDirectionControl.IsHide = true;

                string imageMultyPaintBodyPath = "";
                // The fixed overlay file name that CheckMultyPaintBody_Image looks for.
                imageMultyPaintBodyPath = folderCoursePath_Content[_numExercise] + "\\Image_MultyPaintBody.png";



                //3DFront
                System.Threading.Thread.Sleep(500);

                // The capture request is issued twice, as in the other methods; only the image
                // after the second round is read.
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 == true ||
                       PrintDialog.GetImage_Flag == true)
                {
                    //10ms停止　◇
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true)
                    {
                        return true;
                    }
                }

                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 == true ||
                       PrintDialog.GetImage_Flag == true)
                {
                    //10ms停止　◇
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true)
                    {
                        return true;
                    }
                }

                ImageSource _3DImage = PrintDialog.Current3DImage2.Clone();

                int ueshitaHabake;
                // Crop margins depend on AnkleToHead_cm: below 160 a quarter of the height is cut
                // from top and bottom, otherwise a fifth. Each side loses width × 1.05 / 11.5. A
                // 1000 × 800 capture at 150 cm loses 200 px top and bottom and 91 px left and
                // right, keeping 818 × 400 at (91, 200). At 170 cm the kept height is 480.
                if (((歩行計測_2019) MeasureHelper.measureControlPlay1).AnkleToHead_cm < 160)
                {
                    ueshitaHabake = ((int)_3DImage.Height) / 4;
                }
                else
                {
                    ueshitaHabake = ((int)_3DImage.Height) / 5;
                }

                int hidariHabake = (int)((int)_3DImage.Width * 1.05 / 11.5);
                int migiHabake = (int)((int)_3DImage.Width * 1.05 / 11.5);

                // The cast to BitmapImage throws for any other capture type; the empty catch then
                // leaves imageSource_MultyPaintBody unchanged.
                _3DImage = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImage,
                    new Int32Rect(hidariHabake,
                        ueshitaHabake,
                        (int)_3DImage.Width - (hidariHabake + migiHabake),
                        (int)_3DImage.Height - ueshitaHabake * 2));
                // Frozen so the UI thread can show it after this method returns.
                imageSource_MultyPaintBody = _3DImage;
                imageSource_MultyPaintBody.Freeze();

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // The PNG is written on the UI thread, and Invoke waits for it.
                    ManageImage.SaveDrawingToFile(_3DImage, imageMultyPaintBodyPath);
                }));
            }
            catch
            {
            }
            finally
            {
                // Restores the HUD on every exit, including aborts from the capture loops.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() => { HudDirectionControl.IsHide = false; }));
            }

            if (controlTime_ForceFinish == true)
            {
                return true;
            }

            //解析範囲の保存
            try
            {
                // Records the same range as Get_2mFrameImages; the next CheckMultyPaintBody_Image
                // compares it with FileState.info.
                FileStateSave fileState = new FileStateSave(folderCoursePath_Content[_numExercise] + "\\CourseResultControlInfo.info");
                fileState.fileStateInfo.Start_Frame = (long)WorkSpace.workSpace_playerControl1.startFrame;
                fileState.fileStateInfo.End_Frame = (long)WorkSpace.workSpace_playerControl1.endFrame;
                fileState.Save();
            }
            catch
            {
                //情報の取得に失敗
            }


            return true;

        }






        /// <summary>
        /// Maps a step index 0–9 to the name text box of the matching table row as filled from
        /// score.csv. Any other index gives an empty string.
        /// </summary>
        private string GetStepText(int numStep)
        {
            switch (numStep)
            {
                case 0:
                    return txt_2019Main_Current_Name_1.Text;
                case 1:
                    return txt_2019Main_Current_Name_2.Text;
                case 2:
                    return txt_2019Main_Current_Name_3.Text;
                case 3:
                    return txt_2019Main_Current_Name_4.Text;
                case 4:
                    return txt_2019Main_Current_Name_5.Text;
                case 5:
                    return txt_2019Main_Current_Name_6.Text;
                case 6:
                    return txt_2019Main_Current_Name_7.Text;
                case 7:
                    return txt_2019Main_Current_Name_8.Text;
                case 8:
                    return txt_2019Main_Current_Name_9.Text;
                case 9:
                    return txt_2019Main_Current_Name_10.Text;
                default:
                    return "";
            }
        }

        //score.csvファイルから，テーブルに記載する値を取得
        string scoreWalking_path = null;     //テーブルに記載する値
        /// <summary>
        /// Finds the first file in the exercise folder whose path contains "score.csv" and not
        /// ".Bak", and fills the average and per-step rows from it. The path is kept in a field, so
        /// a later call that finds no such file reuses the earlier path. Failures in listing or
        /// parsing are swallowed and leave the boxes as they were.
        /// </summary>
        private void Get_ResultTable()
        {
            //テーブルに記載する値の取出し
            try
            {
                if (folderCoursePath_Content.Length >= 1)
                {
                    string[] file2;
                    // GetFiles returns the folder's files in no guaranteed order, so with several
                    // matching names the first one returned wins.
                    file2 = System.IO.Directory.GetFiles(folderCoursePath_Content[_numExercise]);
                    foreach (string filename in file2)
                    {
                        if (filename.Contains("score.csv") && !filename.Contains(".Bak"))
                        {
                            scoreWalking_path = filename;
                            break;
                        }
                    }
                }
            }
            catch
            {
                //存在していないエラー
            }

            if (scoreWalking_path != null && File.Exists(scoreWalking_path))
            {
                try
                {
                    // One CsvRow instance is reused for every ReadRow call.
                    CsvFileReader reader = new CsvFileReader(scoreWalking_path);
                    CsvRow row = new CsvRow();

                    //header読み捨て
                    reader.ReadRow(row);

                    int counter = 0;
                    // counter counts the data rows after the header, starting at 0. The three
                    // average rows are matched by their first cell, and the step rows by position:
                    // counters 3 to 12 fill table rows 1 to 10, so the fourth data row is step 1.
                    // A row shorter than the columns read throws, and the empty catch stops
                    // filling at that row.
                    while (reader.ReadRow(row))
                    {
                        switch (row[0])
                        {
                            case "Left_Average":
                                // Unit suffixes are added here, so the text boxes, and later
                                // InfoTable.csv, carry values such as "0.55m" and "60m/min".
                                txt_2019Main_AverageLeft_StrideLength.Text = row[1] + "m";
                                txt_2019Main_AverageLeft_Separation.Text = row[2] + "m";
                                txt_2019Main_AverageLeft_Speed.Text = row[3] + "m/min";
                                break;
                            case "Right_Average":
                                txt_2019Main_AverageRight_StrideLength.Text = row[1] + "m";
                                txt_2019Main_AverageRight_Separation.Text = row[2] + "m";
                                txt_2019Main_AverageRight_Speed.Text = row[3] + "m/min";
                                break;
                            case "Total_Average":
                                txt_2019Main_Average_StrideLength.Text = row[1] + "m";
                                txt_2019Main_Average_Separation.Text = row[2] + "m";
                                txt_2019Main_Average_Speed.Text = row[3] + "m/min";
                                break;
                        }

                        switch (counter)
                        {
                            case 3:
                                // The assignment sets the step name even when it is empty. An
                                // empty name leaves that row's value boxes unchanged, and
                                // Save_TabletInformation later writes an empty CSV row for it.
                                if ((txt_2019Main_Current_Name_1.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_1.Text = row[1];
                                    txt_2019Main_Current_Separation_1.Text = row[2];
                                    txt_2019Main_Current_Speed_1.Text = row[3];
                                    txt_2019Main_Current_Frame_1.Text = row[4];
                                }
                                break;
                            case 4:
                                if ((txt_2019Main_Current_Name_2.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_2.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_2.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_2.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_2.Text = row[4];
                                }
                                break;
                            case 5:
                                if ((txt_2019Main_Current_Name_3.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_3.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_3.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_3.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_3.Text = row[4];
                                }
                                break;
                            case 6:
                                if ((txt_2019Main_Current_Name_4.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_4.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_4.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_4.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_4.Text = row[4];
                                }
                                break;
                            case 7:
                                if ((txt_2019Main_Current_Name_5.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_5.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_5.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_5.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_5.Text = row[4];
                                }
                                break;
                            case 8:
                                if ((txt_2019Main_Current_Name_6.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_6.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_6.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_6.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_6.Text = row[4];
                                }
                                break;
                            case 9:
                                if ((txt_2019Main_Current_Name_7.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_7.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_7.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_7.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_7.Text = row[4];
                                }
                                break;
                            case 10:
                                if ((txt_2019Main_Current_Name_8.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_8.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_8.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_8.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_8.Text = row[4];
                                }
                                break;
                            case 11:
                                if ((txt_2019Main_Current_Name_9.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_9.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_9.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_9.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_9.Text = row[4];
                                }
                                break;
                            case 12:
                                if ((txt_2019Main_Current_Name_10.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_10.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_10.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_10.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_10.Text = row[4];
                                }
                                break;
                        }

                        counter++;
                    }
                }
                catch
                {

                }

            }
        }



        //空のデータから「グラフ用のデータ」を取得
        private void Get_ChartInfo()
        {
            // Loads the saved series, then builds two WinForms charts and shows them as images.
            // Any failure, including a missing or truncated series file, is logged at Debug level
            // and skips the rest of the chart setup.
            try
            {
                // Fills the series fields from the series file. With no file it returns early and
                // the series keep their earlier contents, which are empty on first use.
                LoadChartInfo();

                //Trunk2
                double trunk_X_max = -100000;
                // Starting sentinels: the first point's lateral value replaces both, and the min
                // and max then span the right, left and corrected serieCoxisMove points.
                double trunk_X_min = 100000;

                foreach (DataPoint point in serieRight_Position.Points)
                {
                    if (trunk_X_max < point.YValues[0])
                    {
                        trunk_X_max = point.YValues[0];
                    }
                    if (trunk_X_min > point.YValues[0])
                    {
                        trunk_X_min = point.YValues[0];
                    }

                    // The footstep series hold distance in X and lateral offset in Y. The V2
                    // copies swap them, so the lateral offset runs along the chart's X axis and
                    // the distance runs up its Y axis, matching the axis titles below.
                    serieRight_PositionV2.Points.AddXY(point.YValues[0], point.XValue);
                }

                foreach (DataPoint point in serieLeft_Position.Points)
                {
                    if (trunk_X_max < point.YValues[0])
                    {
                        trunk_X_max = point.YValues[0];
                    }
                    if (trunk_X_min > point.YValues[0])
                    {
                        trunk_X_min = point.YValues[0];
                    }

                    serieLeft_PositionV2.Points.AddXY(point.YValues[0], point.XValue);
                }

                // Recreated on each call, so points from an earlier run are not appended to.
                serieCoxisMove_CorrectionV2 = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieCoxisMove_CorrectionV2.ChartType =
                    System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                serieCoxisMove_CorrectionV2.MarkerStyle =
                    System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieCoxisMove_CorrectionV2.XValueType =
                    System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                foreach (DataPoint point in serieCoxisMove_Correction.Points)
                {
                    if (trunk_X_max < point.YValues[0])
                    {
                        trunk_X_max = point.YValues[0];
                    }
                    if (trunk_X_min > point.YValues[0])
                    {
                        trunk_X_min = point.YValues[0];
                    }

                    // Same swap as for the footsteps, so the corrected path is drawn in the same
                    // axes.
                    serieCoxisMove_CorrectionV2.Points.AddXY(point.YValues[0], point.XValue);
                }

                //高さは404
                chart_2019Main_2_1.ChartAreas.Add("ChartArea1");
                chart_2019Main_2_1.Height = 404;
                chart_2019Main_2_1.Width = 203;
                System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea =
                    chart_2019Main_2_1.ChartAreas[0];
                // ElementPosition takes percentages of the chart: the area starts at x 0 and y 1.5
                // and covers 98 % of the width and 98.5 % of the height.
                chartArea.Position =
                    new System.Windows.Forms.DataVisualization.Charting.ElementPosition(0.0f, 1.5f, 98, 98.5f);

                //X軸
                chart_2019Main_2_1.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("Trebuchet MS", 7,
                    System.Drawing.FontStyle.Regular); // タイトルのフォントとサイズを指定
                chart_2019Main_2_1.ChartAreas[0].AxisX.Title = "Ⅹ（ｍ）";
                chart_2019Main_2_1.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7,
                    System.Drawing.FontStyle.Regular); // X軸本体のフォントを指定
                chart_2019Main_2_1.ChartAreas[0].AxisX.Interval = 0.05;
                // Rounds the lateral range outward to multiples of the 0.05 m interval; a min of
                // −0.123 becomes −0.15 and a max of 0.123 becomes 0.15. Fix_Range then widens the
                // range to at least 0.3 m.
                trunk_X_min = Fix_RangeToInterval(trunk_X_min, false, chart_2019Main_2_1.ChartAreas[0].AxisX.Interval);
                trunk_X_max = Fix_RangeToInterval(trunk_X_max, true, chart_2019Main_2_1.ChartAreas[0].AxisX.Interval);
                Fix_Range(ref trunk_X_min, ref trunk_X_max);
                chart_2019Main_2_1.ChartAreas[0].AxisX.Minimum = trunk_X_min;
                chart_2019Main_2_1.ChartAreas[0].AxisX.Maximum = trunk_X_max;
                // With a reversed axis, larger lateral values are drawn on the left.
                chart_2019Main_2_1.ChartAreas[0].AxisX.IsReversed = true;
                chart_2019Main_2_1.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                chart_2019Main_2_1.ChartAreas[0].AxisX.IsMarginVisible = false;
                chart_2019Main_2_1.ChartAreas[0].AxisX.LabelStyle.Angle = 90;

                //Y軸
                chart_2019Main_2_1.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Trebuchet MS", 7,
                    System.Drawing.FontStyle.Regular); // タイトルのフォントとサイズを指定
                chart_2019Main_2_1.ChartAreas[0].AxisY.Title = "距離Ｚ（ｍ）";
                chart_2019Main_2_1.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7,
                    System.Drawing.FontStyle.Regular); // Y軸本体のフォントを指定
                // The distance axis starts at 1 m; its maximum is left to the chart.
                chart_2019Main_2_1.ChartAreas[0].AxisY.Minimum = 1;
                chart_2019Main_2_1.ChartAreas[0].AxisY.Interval = 0.5;
                chart_2019Main_2_1.ChartAreas[0].AxisY.IsReversed = false;
                chart_2019Main_2_1.ChartAreas[0].AxisY.IsLabelAutoFit = false;
                chart_2019Main_2_1.ChartAreas[0].AxisY.IsMarginVisible = false;

                //Series追加       
                chart_2019Main_2_1.Series.Add(serieCoxisMove_CorrectionV2);
                chart_2019Main_2_1.Series.Add(serieLeft_PositionV2);
                chart_2019Main_2_1.Series.Add(serieRight_PositionV2);

                // The WinForms chart is rendered to a bitmap, and only that bitmap is shown in
                // imgChart1.
                imgChart1.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart_2019Main_2_1);

                //Chart2つめのグラフ1
                chart_2019Main_2_2.ChartAreas.Add("ChartArea1");
                chart_2019Main_2_2.Height = 134;
                chart_2019Main_2_2.Width = 680;
                //Y軸
                chart_2019Main_2_2.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Trebuchet MS", 7,
                    System.Drawing.FontStyle.Regular); // タイトルのフォントとサイズを指定
                chart_2019Main_2_2.ChartAreas[0].AxisY.Title = "上下Ｙ（ｍ）";
                chart_2019Main_2_2.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7,
                    System.Drawing.FontStyle.Regular); // Y軸本体のフォントを指定
                chart_2019Main_2_2.ChartAreas[0].AxisY.Interval = 0.1;
                chart_2019Main_2_2.ChartAreas[0].AxisY.Minimum = -0.2;
                chart_2019Main_2_2.ChartAreas[0].AxisY.Maximum = 0.2;
                chart_2019Main_2_2.ChartAreas[0].AxisY.IsLabelAutoFit = false;

                //X軸
                chart_2019Main_2_2.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("Trebuchet MS", 7,
                    System.Drawing.FontStyle.Regular); // タイトルのフォントとサイズを指定
                chart_2019Main_2_2.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart_2019Main_2_2.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7,
                    System.Drawing.FontStyle.Regular); // X軸本体のフォントを指定
                // The second chart uses a fixed 1–5 m distance window, reversed like the first
                // chart's lateral axis, and a fixed vertical range of −0.2 to 0.2 m.
                chart_2019Main_2_2.ChartAreas[0].AxisX.Minimum = 1;
                chart_2019Main_2_2.ChartAreas[0].AxisX.Maximum = 5;
                chart_2019Main_2_2.ChartAreas[0].AxisX.Interval = 0.5;
                chart_2019Main_2_2.ChartAreas[0].AxisX.IsReversed = true;
                chart_2019Main_2_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;

                chart_2019Main_2_2.Series.Add(serieCoxisMove2);

                foreach (DataPoint point in serieLeft_Position.Points)
                {
                    // Each footstep's distance is placed at y −0.2, the axis minimum, so steps
                    // show as markers along the bottom edge under the vertical trace.
                    serieLeft_PositionV2_Vertical.Points.AddXY(point.XValue, -0.2);
                }

                chart_2019Main_2_2.Series.Add(serieLeft_PositionV2_Vertical);


                foreach (DataPoint point in serieRight_Position.Points)
                {
                    serieRight_PositionV2_Vertical.Points.AddXY(point.XValue, -0.2);
                }

                chart_2019Main_2_2.Series.Add(serieRight_PositionV2_Vertical);

                imgChart2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart_2019Main_2_2);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Snaps a bound to a multiple of interval, rounding a max up and a min down. With 0.05:
        /// max 0.123 → 0.10 + 0.05 = 0.15; max −0.123 → −0.10; min −0.123 → −0.10 − 0.05 = −0.15;
        /// min 0.123 → 0.10. Zero has sign 0 and returns 0 in both cases. A positive max or a
        /// negative min that already sits on a multiple still moves one interval outward.
        /// </summary>
        private double Fix_RangeToInterval(double range, bool isMax, double interval)
        {
            int sign = Math.Sign(range);
            // Working on the absolute value makes % return a non-negative remainder, so the
            // truncation below always moves toward zero before the outward step is added.
            double range_abs = range * sign;

            double amari = range_abs % interval;

            if (isMax)
            {
                return (range_abs - amari) * sign + ((sign == 1)?1:0) * interval;
            }

            return (range_abs - amari) * sign - ((sign == -1) ? 1 : 0) * interval;
        }

        /// <summary>
        /// Widens a range narrower than 0.3 in 0.05 steps, lowering the min first and then raising
        /// the max in turn. For −0.05..0.10 the steps give −0.10, then 0.15, then −0.15, ending
        /// near −0.15..0.15. Rounding error in the doubles can add one more step.
        /// </summary>
        private void Fix_Range(ref double min_range, ref double max_range)
        {
            bool isMin = true;
            while (max_range - min_range < 0.3)
            {
                if (isMin)
                {
                    min_range = min_range - 0.05;
                }
                else
                {
                    max_range = max_range + 0.05;
                }

                isMin = (isMin == false);
            }
        }

        //グラフ用のSeries
        private System.Windows.Forms.DataVisualization.Charting.Series serieCoxisMove_CorrectionV2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// These series are shared by LoadChartInfo, Get_ChartInfo and the CSV exports, and they
        /// start empty, so readers see no points until LoadChartInfo replaces them. The four knee
        /// series are never recreated, so points loaded into them accumulate in these initial
        /// instances.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Series serieLeft_PositionV2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieRight_PositionV2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieLeft_PositionV2_Vertical = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieRight_PositionV2_Vertical = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieCoxisMove = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieCoxisMove_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieCoxisMove2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// The series written by Save_LeftRightFoot_Z_Diference.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Series serie = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieLeft = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieRight = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieKneeLeft_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieKneeRight_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieKneeLeftToSpineDistant = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieKneeRightToSpineDistant = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieLeft_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieRight_Position = new System.Windows.Forms.DataVisualization.Charting.Series();

        /// <summary>
        /// Finds the first file whose path contains "ChartSeries_NotRotate.Info", recreates the
        /// styled series, and reads the point lists in a fixed order: serie, left, right, the three
        /// serieCoxisMove lists, then the four knee lists and the two footstep lists. This order
        /// has to match the order the file was written in. A failure in the first six reads
        /// propagates to Get_ChartInfo; failures in the later ones are caught here.
        /// </summary>
        private void LoadChartInfo()
        {
            string file_path = "";
            FileStream fileStream = null;
            try
            {
                if (folderCoursePath_Content.Length >= 1)
                {
                    string[] file2;
                    file2 = System.IO.Directory.GetFiles(folderCoursePath_Content[_numExercise]);
                    foreach (string filename in file2)
                    {
                        if (filename.Contains("ChartSeries_NotRotate.Info"))
                        {
                            file_path = filename;
                            break;
                        }
                    }
                }

                // No file found: returns before any series is recreated, so the previous contents
                // remain.
                if (file_path == "")
                {
                    return;
                }

                // Initialize temporary Serie
                serieCoxisMove = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieCoxisMove.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                serieCoxisMove.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieCoxisMove.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                serieCoxisMove_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieCoxisMove_Correction.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                serieCoxisMove_Correction.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieCoxisMove_Correction.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                serieCoxisMove2 = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieCoxisMove2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                serieCoxisMove2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieCoxisMove2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;


                serie = new System.Windows.Forms.DataVisualization.Charting.Series();
                serie.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                serie.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serie.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;


                serieLeft = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieLeft.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieLeft.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieLeft.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieLeft.Color = System.Drawing.Color.Red;
                serieLeft.MarkerSize = 10;
                serieLeft.Name = "LEFT STEP";

                serieRight = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieRight.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieRight.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieRight.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieRight.Color = System.Drawing.Color.Blue;
                serieRight.MarkerSize = 10;
                serieRight.Name = "RIGHT STEP";


                serieLeft_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieLeft_Position.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieLeft_Position.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieLeft_Position.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieLeft_Position.Color = System.Drawing.Color.Red;
                serieLeft_Position.MarkerSize = 10;
                serieLeft_Position.Name = "FootstepLeft";

                serieRight_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieRight_Position.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieRight_Position.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieRight_Position.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieRight_Position.Color = System.Drawing.Color.Blue;
                serieRight_Position.MarkerSize = 10;

                serieRight_Position.Name = "FootstepRight";




                serieLeft_PositionV2 = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieLeft_PositionV2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieLeft_PositionV2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieLeft_PositionV2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieLeft_PositionV2.Color = System.Drawing.Color.Red;
                serieLeft_PositionV2.MarkerSize = 10;
                serieLeft_PositionV2.Name = "FootstepLeft";

                serieRight_PositionV2 = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieRight_PositionV2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieRight_PositionV2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieRight_PositionV2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieRight_PositionV2.Color = System.Drawing.Color.Blue;
                serieRight_PositionV2.MarkerSize = 10;

                serieRight_PositionV2.Name = "FootstepRight";

                serieLeft_PositionV2_Vertical = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieLeft_PositionV2_Vertical.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieLeft_PositionV2_Vertical.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieLeft_PositionV2_Vertical.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieLeft_PositionV2_Vertical.Color = System.Drawing.Color.Red;
                serieLeft_PositionV2_Vertical.MarkerSize = 10;
                serieLeft_PositionV2_Vertical.Name = "FootstepLeft";

                serieRight_PositionV2_Vertical = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieRight_PositionV2_Vertical.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieRight_PositionV2_Vertical.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieRight_PositionV2_Vertical.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieRight_PositionV2_Vertical.Color = System.Drawing.Color.Blue;
                serieRight_PositionV2_Vertical.MarkerSize = 10;
                serieRight_PositionV2_Vertical.Name = "FootstepRight";
                



                // FileMode.Open throws if the file disappeared after the listing. The finally
                // closes the stream on every path.
                fileStream = new System.IO.FileStream(file_path, FileMode.Open);
                var formatter = new BinaryFormatter();
                // The binder limits deserialization to Point lists and arrays; any other type name
                // throws SerializationException and ends the load.
                formatter.Binder = new PointListBinder();

                ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serie);
                ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieLeft);
                foreach (var point in serieLeft.Points)
                {
                    // Each left and right step point is labelled with its own Y value.
                    point.Label = point.YValues[0].ToString();
                }


                ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieRight);
                foreach (var point in serieRight.Points)
                {
                    point.Label = point.YValues[0].ToString();
                }

                ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieCoxisMove);
                ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieCoxisMove_Correction);
                ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieCoxisMove2);
                // If the file ends after the first six lists, the series read so far keep their
                // points and the knee and footstep series stay as they were.
                try
                {
                    ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieKneeLeft_Correction);
                    ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieKneeRight_Correction);
                    ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieKneeLeftToSpineDistant);
                    ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieKneeRightToSpineDistant);

                    ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieLeft_Position);
                    ChargeListPointInSerie((System.Collections.Generic.List<System.Windows.Point>)formatter.Deserialize(fileStream), serieRight_Position);
                }
                catch
                {
                    //古い保存のため，ロードできない場合がある
                }

                return;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        //保存されたPointのリスト以外の型は読み込まない
        private sealed class PointListBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Returning null lets BinaryFormatter resolve the named type itself, and only the
            /// System.Windows.Point, Point[] and List&lt;Point&gt; names get that far. Any other
            /// name, including null, throws with the type name as the message.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == "System.Windows.Point" ||
                    typeName == "System.Windows.Point[]" ||
                    (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[System.Windows.Point,", StringComparison.Ordinal)))
                {
                    return null;
                }

                throw new System.Runtime.Serialization.SerializationException(typeName);
            }
        }

        /// <summary>
        /// Adds each Point as (X, Y) to the series, appending to the points it already holds; an
        /// empty list adds nothing.
        /// </summary>
        private void ChargeListPointInSerie(System.Collections.Generic.List<System.Windows.Point> list, System.Windows.Forms.DataVisualization.Charting.Series serie)
        {
            foreach (System.Windows.Point point in list)
            {
                serie.Points.AddXY(point.X, point.Y);
            }
            return;
        }

        /// <summary>
        /// Writes InfoTable.csv: a header, three average rows with an empty frame cell, and ten
        /// step rows. Text is read from the text boxes through Dispatcher.Invoke, which waits for
        /// the lambda, so each row is complete before WriteRow. Values keep the unit suffixes added
        /// when the table was filled. Returns false after logging on any error.
        /// </summary>
        private bool Save_TabletInformation(string saveDirectoryPath)
        {
            try
            {
                using (CsvFileWriter writer = new CsvFileWriter(saveDirectoryPath + "\\InfoTable.csv"))
                {
                    CsvRow rowHeader = new CsvRow();
                    rowHeader.Add("値名");
                    rowHeader.Add("歩幅");
                    rowHeader.Add("歩隔");
                    rowHeader.Add("速度");
                    rowHeader.Add("フレーム");
                    writer.WriteRow(rowHeader);


                    rowHeader = new CsvRow();
                    rowHeader.Add("平均-左");
                    // The text boxes belong to the UI thread, so only the reads run inside Invoke;
                    // the row itself is built and written on the calling thread.
                    this.Dispatcher.Invoke(new Action(() => {
                        rowHeader.Add(txt_2019Main_AverageLeft_StrideLength.Text);
                        rowHeader.Add(txt_2019Main_AverageLeft_Separation.Text);
                        rowHeader.Add(txt_2019Main_AverageLeft_Speed.Text);
                    }));
                    rowHeader.Add("");
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    rowHeader.Add("平均-右");
                    this.Dispatcher.Invoke(new Action(() => {
                        rowHeader.Add(txt_2019Main_AverageRight_StrideLength.Text);
                        rowHeader.Add(txt_2019Main_AverageRight_Separation.Text);
                        rowHeader.Add(txt_2019Main_AverageRight_Speed.Text);
                    }));
                    rowHeader.Add("");
                    writer.WriteRow(rowHeader);


                    rowHeader = new CsvRow();
                    rowHeader.Add("平均");
                    this.Dispatcher.Invoke(new Action(() => {
                        rowHeader.Add(txt_2019Main_Average_StrideLength.Text);
                        rowHeader.Add(txt_2019Main_Average_Separation.Text);
                        rowHeader.Add(txt_2019Main_Average_Speed.Text);
                    }));
                    rowHeader.Add("");
                    writer.WriteRow(rowHeader);

                    // A step with an empty name still produces a WriteRow call with no cells, so
                    // the writer is always called 14 times.
                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_1.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_1.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_1.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_1.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_1.Text);

                            rowHeader.Add(txt_2019Main_Current_Frame_1.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_2.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_2.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_2.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_2.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_2.Text);
                            rowHeader.Add(txt_2019Main_Current_Frame_2.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_3.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_3.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_3.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_3.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_3.Text);
                            rowHeader.Add(txt_2019Main_Current_Frame_3.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_4.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_4.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_4.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_4.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_4.Text);
                            rowHeader.Add(txt_2019Main_Current_Frame_4.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_5.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_5.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_5.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_5.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_5.Text);
                            rowHeader.Add(txt_2019Main_Current_Frame_5.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_6.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_6.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_6.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_6.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_6.Text);
                            rowHeader.Add(txt_2019Main_Current_Frame_6.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_7.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_7.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_7.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_7.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_7.Text);
                            rowHeader.Add(txt_2019Main_Current_Frame_7.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_8.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_8.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_8.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_8.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_8.Text);
                            rowHeader.Add(txt_2019Main_Current_Frame_8.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_9.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_9.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_9.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_9.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_9.Text);
                            rowHeader.Add(txt_2019Main_Current_Frame_9.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);

                    rowHeader = new CsvRow();
                    this.Dispatcher.Invoke(new Action(() => {
                        if (txt_2019Main_Current_Name_10.Text != "")
                        {
                            rowHeader.Add(txt_2019Main_Current_Name_10.Text);
                            rowHeader.Add(txt_2019Main_Current_StrideLength_10.Text);
                            rowHeader.Add(txt_2019Main_Current_Separation_10.Text);
                            rowHeader.Add(txt_2019Main_Current_Speed_10.Text);
                            rowHeader.Add(txt_2019Main_Current_Frame_10.Text);
                        }
                    }));
                    writer.WriteRow(rowHeader);
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes Coccyx.csv from serieCoxisMove_Correction, pairing its i-th point with the i-th
        /// point of serieCoxisMove2. Z comes from the X value, X from the correction's Y value, and
        /// Y from serieCoxisMove2's Y value. If serieCoxisMove2 has fewer points the indexer
        /// throws, and the error is logged and false returned.
        /// </summary>
        private bool Save_serieCoxisMove(string saveDirectoryPath)
        {
            if (serieCoxisMove_Correction == null || serieCoxisMove2 == null)
            {
                return false;
            }


            try
            {
                using (CsvFileWriter writer = new CsvFileWriter(saveDirectoryPath + "\\Coccyx.csv"))
                {
                    CsvRow rowHeader = new CsvRow();
                    rowHeader.Add("Z");
                    rowHeader.Add("X");
                    rowHeader.Add("Y");
                    writer.WriteRow(rowHeader);
                    int counter = 0;
                    foreach (DataPoint point in serieCoxisMove_Correction.Points)
                    {
                        rowHeader = new CsvRow();

                        // "N3" gives three decimals with the current culture's separators, e.g.
                        // 1234.5678 becomes "1,234.568" under an English culture.
                        rowHeader.Add(point.XValue.ToString("N3"));
                        rowHeader.Add(point.YValues[0].ToString("N3"));
                        rowHeader.Add(serieCoxisMove2.Points[counter].YValues[0].ToString("N3"));

                        writer.WriteRow(rowHeader);

                        counter++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes LeftRightFoot_Z_Diference.csv from serie. The Frame column takes each point's Y
        /// value and the difference column its X value, both formatted "N3". Returns false after
        /// logging on any error.
        /// </summary>
        private bool Save_LeftRightFoot_Z_Diference(string saveDirectoryPath)
        {
            if (serie == null)
            {
                return false;
            }

            try
            {
                using (CsvFileWriter writer = new CsvFileWriter(saveDirectoryPath + "\\LeftRightFoot_Z_Diference.csv"))
                {
                    CsvRow rowHeader = new CsvRow();
                    rowHeader.Add("Frame");
                    rowHeader.Add("Ankle_L.Z - Ankle_R.Z");
                    writer.WriteRow(rowHeader);
                    foreach (DataPoint point in serie.Points)
                    {
                        rowHeader = new CsvRow();

                        rowHeader.Add(point.YValues[0].ToString("N3"));
                        rowHeader.Add(point.XValue.ToString("N3"));

                        writer.WriteRow(rowHeader);
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                return false;
            }

            return true;
        }

    }
}
