using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows.Resources;
using System.Windows.Documents.Serialization;

using System.Windows.Forms;

using Application = System.Windows.Application;

namespace DRABEVEL.ComparativeReport
{
    /// <summary>
    /// ComparativeReport_姿勢計測Basicコーススクワット.xaml の相互作用ロジック
    /// </summary>
    public partial class ComparativeReport_姿勢計測Basicコーススクワット : Window
    {
        string current_CoursePath;
        string before_CoursePath;

        string[] folderCoursePath_Content = new string[0];
        string[] folderCoursePath_Content_Before;

        string scoreExercisePath_FrontSnap = null;
        string scoreExercisePath_Banzai = null;
        string scoreExercisePath_Squat = null;

        string title;

        DateTime file_timeStamp;

        string path_printXSP = HpgSettings.HpgCurrentPatientFolder;

        /// <summary>
        /// エクササイズ番号（起立：表）
        /// </summary>
        Byte exerciseNumber_FrontSnap = 1;
        /// <summary>
        /// エクササイズ番号（万歳：動画）
        /// </summary>
        Byte exerciseNumber_Banzai = 2;
        /// <summary>
        /// エクササイズ番号（スクワット：表１）
        /// </summary>
        Byte exerciseNumber_Squat = 3;
        /// <summary>
        /// コーススクワットのデータ格納
        /// </summary>
        DRABEVEL.Measure.姿勢計測Basicコース.スクワット.PartRecord recordInfo = new Measure.姿勢計測Basicコース.スクワット.PartRecord();

        /// <summary>
        /// ２分で表示を自動で閉じるためのタイマー。
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// 強制終了かどうか
        /// </summary>
        bool controlTime_ForceFinish = false;

        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;

        WaitDialog waitDialog;

        #region 元の情報記録用の変数
        WorkSpace.ScreenType originalScreenType;
        UInt16 originalAngleX;
        UInt16 originalAngleY;
        WorkSpace.ScreenType originalScreenType2;
        UInt16 originalAngleX2;
        UInt16 originalAngleY2;
        #endregion

        #region 比較画像用
        System.Windows.Media.ImageSource _3DImageL_Banzai;

        // 比較用動画データ
        System.Windows.Media.ImageSource _3DImageL_Banzai_2;

        System.Windows.Media.ImageSource _3DImageF_Banzai;

        System.Windows.Media.ImageSource _3DImage_Lateral;
        System.Windows.Media.ImageSource _3DImage_Lateral_2;

        System.Windows.Media.ImageSource _3DImage_Front;
        System.Windows.Media.ImageSource _3DImage_Last_F;
        System.Windows.Media.ImageSource _3DImage_Last_L;
        #endregion

        public ComparativeReport_姿勢計測Basicコーススクワット(string currentPath, string beforePath)
        {
            title = "姿勢計測Basicコース【スクワット】";
            
            // Saves the viewer types and 3D angles before anything is changed, so that
            // BackToOriginalScreenState can restore them.
            SaveOriginalValues();
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();

            // BlockRefresh is set while this report is open and cleared only in Window_Closed.
            SubScreen_Helper.BlockRefresh = true;

            current_CoursePath = currentPath;
            before_CoursePath = beforePath;
            try
            {
                string[] getDirectories = Directory.GetDirectories(current_CoursePath);
                string[] getBeforeDirectories = Directory.GetDirectories(before_CoursePath);
                folderCoursePath_Content = getDirectories;
                folderCoursePath_Content_Before = getBeforeDirectories;
            }
            catch { }
        }

        void Get_Results()
        {
            #region current
            try
            {
                #region 起立
                try
                {
                    string[] values = GetResult_FrontSnap();
                    txtFrontSnap_Shoulder_R.Text = values[0];
                    txtFrontSnap_Shoulder_L.Text = values[1];

                    txtFrontSnap_Hip_R.Text = values[2];
                    txtFrontSnap_Hip_L.Text = values[3];

                    txtFrontSnap_Knee_R.Text = values[4];
                    txtFrontSnap_Knee_L.Text = values[5];
                }
                catch { }
                #endregion
                #region 万歳
                try
                {
                    string[] values = GetResult_Banzai();
                    txtBanzai_RightArmCoronalAngel.Text = values[0];
                    txtBanzai_LeftArmCoronalAngel.Text = values[1];
                    
                    txtBanzai_RightArmSagitalAngel.Text = values[2];
                    txtBanzai_LeftArmSagitalAngel.Text = values[3];
                }
                catch { }
                #endregion
                #region スクワット
                try
                {
                    // folderCoursePath_Content is indexed by exercise number, so index 3 is the
                    // squat folder. This relies on Directory.GetDirectories returning the exercise
                    // subfolders in that order.
                    GetResult_Squat(Path.Combine(folderCoursePath_Content[exerciseNumber_Squat], "スクワット_score.csv"));

                    txtSquat_SpineAngel_Front.Text = recordInfo.minAngle_spineFront.ToString() + "°";
                    txtSquat_SpineAngel_Lateral.Text = recordInfo.minAngle_spineSagittal.ToString() + "°";

                    txtSquat_KneeAngel_Left.Text = recordInfo.minAngle_kneeLeft.ToString() + "°";
                    txtSquat_KneeAngel_Right.Text = recordInfo.minAngle_kneeRight.ToString() + "°";

                    txtSquat_AnkleAngel_Left.Text = recordInfo.minAngle_ankleLeft.ToString() + "°";
                    txtSquat_AnkleAngel_Right.Text = recordInfo.minAngle_ankleRight.ToString() + "°";
                }
                catch { }
                #endregion
                #region png
                try
                {
                    img_front_4.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_1.png")).Clone();
                    img_front_1.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content_Before[exerciseNumber_FrontSnap] + "\\resultImage_1.png")).Clone();
                }
                catch { }
                try
                {
                    img_banzai_video_2.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_1.png")).Clone();
                    img_banzai_video.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content_Before[exerciseNumber_Banzai] + "\\resultImage_1.png")).Clone();
                }
                catch { }
                try
                {
                    img_squat_1_2.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_Last.png")).Clone();
                    img_squat_1_1.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content_Before[exerciseNumber_Squat] + "\\ColorVideo_Last.png")).Clone();
                }
                catch { }
                #endregion png

            }
            catch { }
            #endregion current
            #region before
            try
            {
                // GetResult_FrontSnap and GetResult_Banzai read folderCoursePath_Content, so it is
                // temporarily pointed at the earlier session. The finally block below points it
                // back at the current session.
                string[] getBeforeDirectories = Directory.GetDirectories(before_CoursePath);
                folderCoursePath_Content = getBeforeDirectories;
                try
                {
                    string[] values = GetResult_FrontSnap();
                    txtFrontSnap_Shoulder_R_2.Text = values[0];
                    txtFrontSnap_Shoulder_L_2.Text = values[1];

                    txtFrontSnap_Hip_R_2.Text = values[2];
                    txtFrontSnap_Hip_L_2.Text = values[3];

                    txtFrontSnap_Knee_R_2.Text = values[4];
                    txtFrontSnap_Knee_L_2.Text = values[5];
                }
                catch { }
                try
                {
                    string[] values = GetResult_Banzai();
                    txtBanzai_RightArmCoronalAngel_2.Text = values[0];
                    txtBanzai_LeftArmCoronalAngel_2.Text = values[1];

                    txtBanzai_RightArmSagitalAngel_2.Text = values[2];
                    txtBanzai_LeftArmSagitalAngel_2.Text = values[3];
                }
                catch { }
                #region スクワット
                try
                {
                    // GetResult_Squat writes into the shared recordInfo, so the values displayed
                    // next are the earlier session's and overwrite the current ones.
                    GetResult_Squat(Path.Combine(folderCoursePath_Content_Before[exerciseNumber_Squat], "スクワット_score.csv"));

                    // These use += whereas the current-session fields use =, so text already
                    // present in the earlier-session fields is kept in front.
                    txtSquat_SpineAngel_Front_2.Text += recordInfo.minAngle_spineFront.ToString() + "°";
                    txtSquat_SpineAngel_Lateral_2.Text += recordInfo.minAngle_spineSagittal.ToString() + "°";

                    txtSquat_KneeAngel_Left_2.Text += recordInfo.minAngle_kneeLeft.ToString() + "°";
                    txtSquat_KneeAngel_Right_2.Text += recordInfo.minAngle_kneeRight.ToString() + "°";

                    txtSquat_AnkleAngel_Left_2.Text += recordInfo.minAngle_ankleLeft.ToString() + "°";
                    txtSquat_AnkleAngel_Right_2.Text += recordInfo.minAngle_ankleRight.ToString() + "°";
                }
                catch { }
                #endregion

            }
            catch { }
            finally
            {
                // Restores the current session's folders even if reading the earlier results
                // failed. Later code, such as the SKIP check in Window_Loaded, indexes this array.
                string[] getDirectories = Directory.GetDirectories(current_CoursePath);
                folderCoursePath_Content = getDirectories;
            }
            #endregion before
        }

        #region button event
        /// <summary>
        /// ボタンが押されたときのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The close is deferred by 100 ms and then marshalled back to the UI thread. Because
            // of this, the method can also be called from handlers that still have dispatcher work
            // pending.
            new Thread(new ThreadStart(
                delegate{
                    Thread.Sleep(100);
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate{
                            Close();
                        }
                        ));
                }
                )).Start();
        }
        #endregion

        #region windows event
        /// <summary>
        /// ウィンドウの閉じるボタンが押されたとき(メイン画面に戻るとき)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BackToOriginalScreenState();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// ウィンドウがロードされた時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
               delegate
               {
                   //患者番号
                   txt_patientCode.Text = "コードNo：" + WorkSpace.myPatient.Code;

                   //印刷時間
                   file_timeStamp = DateTime.Now;
                   try
                   {
                       txt_date.Text = "印刷日時　" + file_timeStamp.ToString("yyyy" + "\\/" + "MM" + "\\/" + "dd" + "　HH:mm");
                   }
                   catch
                   {
                       txt_date.Text = "印刷日時　ー/ー/ー";
                   }

                   // The folder names are expected to begin with a 14-character timestamp whose
                   // first 8 characters are yyyyMMdd. A shorter name throws here.
                   string usingItems_beforeData = System.IO.Path.GetFileName(before_CoursePath).Substring(0, 14);
                   txt_date_before.Text = usingItems_beforeData.Substring(0, 4) + "/" + usingItems_beforeData.Substring(4, 2) + "/" + usingItems_beforeData.Substring(6, 2);
                   usingItems_beforeData = System.IO.Path.GetFileName(current_CoursePath).Substring(0, 14);
                   txt_date_current.Text = usingItems_beforeData.Substring(0, 4) + "/" + usingItems_beforeData.Substring(4, 2) + "/" + usingItems_beforeData.Substring(6, 2);
               }));

            txt_CourseName.Text = title;

            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += WaitDialog_sendCancelPressed;
            waitDialog.Owner = this;


            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // If the snapshot sequence hangs, the timer forces it to finish after two minutes. The
            // worker stops the timer once it completes normally.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);// 2分間
            dispatcherTimer.Start();

            this.IsEnabled = false;
            //メインウィンドウのボタン操作はロックする
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                   delegate
                   {
                       MainWindow.myMainWindows.IsEnabled = false;
                   }
               ));

            boneColor_Live_OriginalValue = DRABEVEL.MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = DRABEVEL.MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = DRABEVEL.MainWindow.boneColor_Play2;
            // White bones are switched to dark gray while the snapshots are taken, presumably to
            // show against the WhiteSmoke background. The original colors are restored at the end
            // of the worker, on cancel, and on timeout.
            if (DRABEVEL.MainWindow.boneColor_Live == System.Drawing.Color.White) DRABEVEL.MainWindow.boneColor_Live = System.Drawing.Color.DarkGray;
            if (DRABEVEL.MainWindow.boneColor_Play1 == System.Drawing.Color.White) DRABEVEL.MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            if (DRABEVEL.MainWindow.boneColor_Play2 == System.Drawing.Color.White) DRABEVEL.MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;
            
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

            // The snapshot sequence runs on a background thread because it busy-waits on the
            // workspace viewers. Every UI change it makes goes through Dispatcher.Invoke.
            new Thread(new ThreadStart(
            delegate
            {
                #region 各比較用画像取得
                Get_ComparativeImage_StandUp();
                Get_ComparativeImage_Banzai();
                Get_ComparativeImage_Squat();
                #endregion

                #region 結果の取得
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        // Results are read after the images are captured, because
                        // Get_ComparativeImage_Squat also fills recordInfo. Get_Results then
                        // re-reads both squat CSVs itself.
                        Get_Results();
                    }
                    ));
                #endregion

                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        WorkSpace.workSpace_View_Menu2.Force_SendChangeToRealTime(false);
                    }
                    ));
                WorkSpace.numLinkModo = 1;
                WorkSpace.LinkModo = true;
                #region 表示用にロードして画面を表示して終わる
                // After the snapshots, view 1 reloads the first exercise folder of the current
                // session, unless that folder is marked SKIP.
                if (!File.Exists(folderCoursePath_Content[0] + @"\SKIP"))
                {
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate
                        {
                            CourseResult.CourseResultHelper.SelectedItem = 0;
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], CourseResult.CourseResultHelper.CourseResult_title);
                        }
                        ));
                }
                
                #endregion

                
                DRABEVEL.MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                DRABEVEL.MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                DRABEVEL.MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

                OpenTK_Body.Background = System.Drawing.Color.Black;

                dispatcherTimer.Stop();

                BackToOriginalScreenState();

                waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                   delegate
                   {

                       waitDialog.Close();
                   }
                   ));

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                          delegate
                          {
                              this.IsEnabled = true;
                          }
                      ));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           MainWindow.myMainWindows.IsEnabled = true;
                       }
                   ));


            })).Start();
            waitDialog.Show();

        }
        void WaitDialog_sendCancelPressed()
        {
            // This flag makes every wait loop in the worker thread return. The restore steps are
            // then carried out here rather than by the worker.
            controlTime_ForceFinish = true;

            DRABEVEL.MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            DRABEVEL.MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            DRABEVEL.MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            OpenTK_Body.Background = System.Drawing.Color.Black;

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           this.IsEnabled = true;
                           if (WorkSpace.workSpace_playerControl1 != null)
                           {
                               WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                               delegate
                                               {
                                                   WorkSpace.workSpace_playerControl1.GoToFrame(0);
                                               }));
                           }

                           dispatcherTimer.Stop();

                           waitDialog.Close();

                           this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                   delegate
                                   {
                                       this.IsEnabled = true;
                                   }
                               ));
                           MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                   delegate
                                   {
                                       try
                                       {
                                           ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                                           ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_RestoreValues();
                                           ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                                       }
                                       catch { }

                                       MainWindow.myMainWindows.IsEnabled = true;
                                   }
                               ));
                       }
                   ));
            // Closing goes through btnClose_Click, which closes the window after a 100 ms delay on
            // another thread. Closing in turn triggers BackToOriginalScreenState.
            btnClose_Click(null, null);
        }
        /// <summary>
        /// 設定された時間が経過したときのイベント　（２分経過でウィンドウのメモリなどを開放する）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            controlTime_ForceFinish = true;

            DRABEVEL.MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            DRABEVEL.MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            DRABEVEL.MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            OpenTK_Body.Background = System.Drawing.Color.Black;

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           this.IsEnabled = true;
                           if (WorkSpace.workSpace_playerControl1 != null)
                           {
                               WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                                   delegate
                                                   {
                                                       WorkSpace.workSpace_playerControl1.GoToFrame(0);
                                                   }));
                           }

                           dispatcherTimer.Stop();

                           waitDialog.Close();

                           this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                   delegate
                                   {
                                       this.IsEnabled = true;
                                   }
                               ));
                           MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                   delegate
                                   {
                                       try
                                       {
                                           ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                                           ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_RestoreValues();
                                           ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                                       }
                                       catch { }

                                       MainWindow.myMainWindows.IsEnabled = true;
                                   }
                               ));
                       }
                   ));
            btnClose_Click(null, null);

            new AlertDialog(System.Windows.Application.Current.TryFindResource("CourseResult_Error_Title").ToString(), System.Windows.Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK, false).Show();
        }
        #endregion

        #region 分析したときの結果を取得


        /// <summary>
        /// The first row is skipped as a header. Every later row is matched on column 0; Max and
        /// Min rows also take a frame number from column 2, which is parsed as a decimal and
        /// truncated to long. Unknown keys are ignored, a missing file leaves recordInfo unchanged,
        /// and any parse error stops the read and silently keeps whatever was already set.
        /// </summary>
        void GetResult_Squat(string path)
        {
            try
            {
                scoreExercisePath_Squat = path;

                if ((scoreExercisePath_Squat != null) && File.Exists(scoreExercisePath_Squat))
                {
                    CsvFileReader reader = new CsvFileReader(scoreExercisePath_Squat);
                    CsvRow row = new CsvRow();
                    //1行ずつ読み込み用
                    reader.ReadRow(row);//ヘッダ行は読み飛ばす

                    while (reader.ReadRow(row))
                    {
                        switch (row[0])
                        {
                            case "SpineFront_Current":
                                recordInfo.spineFront = Double.Parse(row[1]);
                                break;
                            case "SpineFront_Max":
                                recordInfo.spineFront_Max = Double.Parse(row[1]);
                                recordInfo.spineFront_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "SpineFront_Min":
                                recordInfo.spineFront_Min = Double.Parse(row[1]);
                                recordInfo.spineFront_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "SpineSagittal_Current":
                                recordInfo.spineSagittal = Double.Parse(row[1]);
                                break;
                            case "SpineSagittal_Max":
                                recordInfo.spineSagittal_Max = Double.Parse(row[1]);
                                recordInfo.spineSagittal_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "SpineSagittal_Min":
                                recordInfo.spineSagittal_Min = Double.Parse(row[1]);
                                recordInfo.spineSagittal_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "KneeLeft_Current":
                                recordInfo.kneeLeft = Double.Parse(row[1]);
                                break;
                            case "KneeLeft_Max":
                                recordInfo.kneeLeft_Max = Double.Parse(row[1]);
                                recordInfo.kneeLeft_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;

                            case "KneeLeft_Min":
                                recordInfo.kneeLeft_Min = Double.Parse(row[1]);
                                recordInfo.kneeLeft_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;

                            case "KneeRight_Current":
                                recordInfo.kneeRight = Double.Parse(row[1]);
                                break;
                            case "KneeRight_Max":
                                recordInfo.kneeRight_Max = Double.Parse(row[1]);
                                recordInfo.kneeRight_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;

                            case "KneeRight_Min":
                                recordInfo.kneeRight_Min = Double.Parse(row[1]);
                                recordInfo.kneeRight_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;

                            case "AnkleLeft_Current":
                                recordInfo.ankleLeft = Double.Parse(row[1]);
                                break;
                            case "AnkleLeft_Max":
                                recordInfo.ankleLeft_Max = Double.Parse(row[1]);
                                recordInfo.ankleLeft_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;

                            case "AnkleLeft_Min":
                                recordInfo.ankleLeft_Min = Double.Parse(row[1]);
                                recordInfo.ankleLeft_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;

                            case "AnkleRight_Current":
                                recordInfo.ankleRight = Double.Parse(row[1]);
                                break;
                            case "AnkleRight_Max":
                                recordInfo.ankleRight_Max = Double.Parse(row[1]);
                                recordInfo.ankleRight_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;

                            case "AnkleRight_Min":
                                recordInfo.ankleRight_Min = Double.Parse(row[1]);
                                recordInfo.ankleRight_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "AngleBtwLegs_Current":
                                recordInfo.angleBtwLegs = Double.Parse(row[1]);
                                break;
                            case "AngleBtwLegs_Max":
                                recordInfo.angleBtwLegs_Max = Double.Parse(row[1]);
                                recordInfo.angleBtwLegs_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "AngleBtwLegs_Min":
                                recordInfo.angleBtwLegs_Min = Double.Parse(row[1]);
                                recordInfo.angleBtwLegs_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;

                            case "MinAngle_spineFront":
                                recordInfo.minAngle_spineFront = Double.Parse(row[1]);
                                break;
                            case "MinAngle_spineSagittal":
                                recordInfo.minAngle_spineSagittal = Double.Parse(row[1]);
                                break;
                            case "MinAngle_kneeLeft":
                                recordInfo.minAngle_kneeLeft = Double.Parse(row[1]);
                                break;
                            case "MinAngle_kneeRight":
                                recordInfo.minAngle_kneeRight = Double.Parse(row[1]);
                                break;
                            case "MinAngle_ankleLeft":
                                recordInfo.minAngle_ankleLeft = Double.Parse(row[1]);
                                break;
                            case "MinAngle_ankleRight":
                                recordInfo.minAngle_ankleRight = Double.Parse(row[1]);
                                break;
                            case "MinAngle_angleBtwLegs":
                                recordInfo.minAngle_angleBtwLegs = Double.Parse(row[1]);
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        string[] GetResult_FrontSnap()
        {
            // The six slots are right then left for shoulder, hip and knee. Any slot whose row is
            // missing stays null.
            string[] returnValues = new string[6];
            try
            {
                #region scoreExercisePath

                // 前回の履歴も含めて指定しなおす。
                scoreExercisePath_FrontSnap = null;
                if (folderCoursePath_Content.Length > exerciseNumber_FrontSnap)
                {
                    // The first file whose name contains "score.csv" and not ".Bak" is used.
                    // scoreExercisePath_FrontSnap is cleared first, so if no file matches, no
                    // file is read.
                    string[] files = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_FrontSnap]);
                    foreach (string file in files)
                    {
                        if ((file.Contains("score.csv")) && (!file.Contains(".Bak")))
                        {
                            scoreExercisePath_FrontSnap = file;
                            break;
                        }
                    }
                }
                #endregion
                if ((scoreExercisePath_FrontSnap != null) && File.Exists(scoreExercisePath_FrontSnap))
                {
                    CsvFileReader reader = new CsvFileReader(scoreExercisePath_FrontSnap);
                    CsvRow row = new CsvRow();
                    //1行ずつ読み込み用
                    reader.ReadRow(row);//ヘッダ行は読み飛ばす

                    while (reader.ReadRow(row))
                    {
                        switch (row[0])
                        {
                            case "肩の全額面での角度":
                                try
                                {
                                    // A negative value is shown on the left side, and a positive
                                    // value is shown on the right side with a minus sign added.
                                    // Zero shows "0 mm" on both sides, and an unparsable value
                                    // leaves both sides blank.
                                    int num_1 = int.Parse(row[1]);
                                    if (num_1 < 0)
                                    {
                                        returnValues[0] = "";
                                        returnValues[1] = row[1] + "mm";
                                    }
                                    else if (num_1 > 0)
                                    {
                                        returnValues[0] = "-" + row[1] + "mm";
                                        returnValues[1] = "";
                                    }
                                    else
                                    {
                                        returnValues[0] = "0 mm";
                                        returnValues[1] = "0 mm";
                                    }
                                }
                                catch {
                                    returnValues[0] = "";
                                    returnValues[1] = "";
                                }
                                break;
                            case "腰の全額面での角度":
                                try
                                {
                                    int num_2 = int.Parse(row[1]);
                                    if (num_2 < 0)
                                    {
                                        returnValues[2] = "";
                                        returnValues[3] = row[1] + "mm";
                                    }
                                    else if (num_2 > 0)
                                    {
                                        returnValues[2] = "-" + row[1] + "mm";
                                        returnValues[3] = "";
                                    }
                                    else 
                                    {
                                        returnValues[2] = "0 mm";
                                        returnValues[3] = "0 mm";
                                    }
                                }
                                catch {
                                    returnValues[2] = "";
                                    returnValues[3] = "";
                                }
                                break;
                            case "膝の全額面での角度":
                                try
                                {
                                    int num_3 = int.Parse(row[1]);
                                    if (num_3 < 0)
                                    {
                                        returnValues[4] = "";
                                        returnValues[5] = row[1] + "mm";
                                    }
                                    else if (num_3 > 0)
                                    {
                                        returnValues[4] = "-" + row[1] + "mm";
                                        returnValues[5] = "";
                                    }
                                    else 
                                    {
                                        returnValues[4] = "0 mm";
                                        returnValues[5] = "0 mm";
                                    }
                                }
                                catch {
                                    returnValues[4] = "";
                                    returnValues[5] = "";
                                }
                                break;
                        }
                    }
                }
            }
            catch { }
            return returnValues;
        }

        string[] GetResult_Banzai()
        {
            // The four slots are right and left clavicle-upper-arm angle, then right and left
            // sagittal angle. Each value comes straight from column 1 with a degree sign appended.
            string[] returnValues = new string[4];
            try
            {
                #region scoreExercisePath

                // 前回の履歴も含めて指定しなおす。
                scoreExercisePath_Banzai = null;
                if (folderCoursePath_Content.Length > exerciseNumber_Banzai)
                {
                    string[] files = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_Banzai]);
                    foreach (string file in files)
                    {
                        if ((file.Contains("score.csv")) && (!file.Contains(".Bak")))
                        {
                            scoreExercisePath_Banzai = file;
                            break;
                        }
                    }
                }
                #endregion
                if ((scoreExercisePath_Banzai != null) && File.Exists(scoreExercisePath_Banzai))
                {
                    CsvFileReader reader = new CsvFileReader(scoreExercisePath_Banzai);
                    CsvRow row = new CsvRow();
                    
                    //1行ずつ読み込み用
                    reader.ReadRow(row);//ヘッダ行は読み飛ばす

                    while (reader.ReadRow(row))
                    {
                        switch (row[0])
                        {
                            case "右_鎖骨上腕角度":
                                returnValues[0] = row[1]+"°";
                                break;
                            case "左_鎖骨上腕角度":
                                returnValues[1] = row[1]+"°";
                                break;
                            case "右_上腕矢状面角度":
                                returnValues[2] = row[1]+"°";
                                break;
                            case "左_上腕矢状面角度":
                                returnValues[3] = row[1]+"°";
                                break;
                        }
                    }
                }
            }
            catch { }
            return returnValues;
        }
        #endregion

        #region 印刷
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            //一時的にクリック不可にする
            this.IsEnabled = false;
            try
            {
                // Any earlier out.xps is removed, because the file is recreated in ReadWrite mode
                // in the patient folder each time.
                if (File.Exists(path_printXSP + @"\out.xps")) File.Delete(path_printXSP + @"\out.xps");
                using (XpsDocument doc = new XpsDocument(path_printXSP + @"\out.xps", FileAccess.ReadWrite))
                {
                    XpsDocumentWriter xdw = XpsDocument.CreateXpsDocumentWriter(doc);
                    SerializerWriterCollator swc = xdw.CreateVisualsCollator();
                    swc.BeginBatchWrite();
                    // The grid is written at its fixed size of 794x1123, which matches an A4 page
                    // at 96 dpi.
                    swc.Write(gridToPrint_Vertical);
                    swc.EndBatchWrite();

                    PrintDialog_ResultPage dialog = new PrintDialog_ResultPage(doc);
                    dialog.ShowDialog();
                }
            }
            catch (Exception e_)
            {
                LogOut.WriteLine(e_.Message + Environment.NewLine + e_.StackTrace, LogOut.LogLevel.Normal);
            }
            finally { this.IsEnabled = true; }

            // The report window closes after printing, whether or not printing succeeded.
            btnClose_Click(null, null);
        }
        #endregion

        #region 元の情報記録用

        /// <summary>
        /// 起動時に現在の表示を記録する
        /// </summary>
        public void SaveOriginalValues()
        {
            UInt16[] angleValue = null;
            if (WorkSpace.workSpace_view1_3D != null)
            {
                angleValue = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                originalAngleX = angleValue[0];
                originalAngleY = angleValue[1];
            }
            // In link mode 2, screen 1 is recorded from player 2's type, and in link mode 1,
            // screen 2 is recorded from player 1's type. Otherwise each screen is recorded from
            // its own player, and it falls back to the live type when that player is null.
            if ((WorkSpace.LinkModo == false) || (WorkSpace.numLinkModo != 2))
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
            else
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    originalScreenType = WorkSpace.screen1_Player2_Type;
                }
                else
                {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }
            if (WorkSpace.workSpace_view2_3D != null)
            {
                angleValue = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                originalAngleX2 = angleValue[0];
                originalAngleY2 = angleValue[1];
            }
            if ((WorkSpace.LinkModo == false) || (WorkSpace.numLinkModo != 1))
            {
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


        /// <summary>
        /// 元の表示内容にする
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                   delegate
                   {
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
                           WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);
                       }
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
                           WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
                       }
                   }
               ));
        }
        #endregion
        #region コース画像を保存


        void Get_ComparativeImage_StandUp()
        {
            #region 起立動画　正面
            // Each capture runs only when the exercise folder exists in both sessions and has no
            // SKIP marker file. Otherwise its image slots stay empty.
            if ((folderCoursePath_Content.Length > exerciseNumber_FrontSnap) && (folderCoursePath_Content_Before.Length > exerciseNumber_FrontSnap) && (!File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\SKIP")))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                           CourseResult.CourseResultHelper.SelectedItem = exerciseNumber_FrontSnap;
                           WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FrontSnap], CourseResult.CourseResultHelper.CourseResult_title);
                       }
                   ));
                // The wait includes a null player because Force_SendPlayFileSlected may create the
                // player control asynchronously.
                while (WorkSpace.workSpace_playerControl1 == null || ((WorkSpace.workSpace_playerControl1.IsVideoCharged == false)))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           if (WorkSpace.workSpace_playerControl2 != null)
                           {
                               WorkSpace.workSpace_playerControl2.IsVideoCharged = false;
                           }
                           WorkSpace.workSpace_View_Menu2.Force_SendPlayFileSlected(folderCoursePath_Content_Before[exerciseNumber_FrontSnap], CourseResult.CourseResultHelper.CourseResult_title);
                       }
                   ));
                while (WorkSpace.workSpace_playerControl2 == null || ((WorkSpace.workSpace_playerControl2.IsVideoCharged == false)))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               // 270 and 90 are the angles used for the front and side snapshots
                               // respectively. Rotating first to 270 and waiting for the tool
                               // panels makes sure both 3D views exist before their settings are
                               // saved.
                               WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(270, 0, true);
                               WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                               Thread.Sleep(100);
                           }
                       ));
                while ((WorkSpace.workSpace_view1_3D as WorkSpace_3DView) == null || ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).IsToolPanelActive == false)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                while ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView) == null || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                // Setting both flags asks PrintDialog to capture an image. The loop treats both
                // flags returning to false as the signal that the capture has finished.
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                DRABEVEL.PrintDialog.GetFront3DImage_Flag2 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag2 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_KeepValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_BoneSelect(1);
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_depth3DSelect(0);
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_KagamiSelect(false);
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_FusionSelect(true);

                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(0);
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);

                Thread.Sleep(500);
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                             delegate
                             {
                                 WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(0, 0, true);
                                 WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                                 Thread.Sleep(100);
                             }
                       ));

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                // The capture is requested twice in a row, and only the image from the second
                // request is kept. The adjacent comment gives the reason as possible error, so the
                // first result is discarded on purpose.
                DRABEVEL.PrintDialog.GetFront3DImage_Flag1 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag1 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                DRABEVEL.PrintDialog.GetFront3DImage_Flag1 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag1 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                // Front3DImage is read only after the second capture has completed. Moving this
                // read earlier would pick up a frame from the previous camera angle.
                _3DImage_Front = DRABEVEL.PrintDialog.Front3DImage;

                int cropValue = (int)_3DImage_Front.Width / 4;
                // Crops a quarter of the width off each side and 28 px off top and bottom.
                // Example: an 800x600 snapshot gives cropValue 200 and a 400x544 region starting
                // at (200,28). The cast to BitmapImage means Front3DImage must be a BitmapImage,
                // otherwise the source is null and CroppedBitmap cannot render.
                _3DImage_Front = new System.Windows.Media.Imaging.CroppedBitmap(_3DImage_Front as System.Windows.Media.Imaging.BitmapImage, new System.Windows.Int32Rect(cropValue, 28, ((int)_3DImage_Front.Width - (cropValue * 2)), ((int)_3DImage_Front.Height - 56)));
                _3DImage_Front.Freeze();

                if (_3DImage_Front != null)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               img_front_2.Source = _3DImage_Front;
                               System.Windows.Forms.Application.DoEvents();
                           }
                       ));
                }

                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(90, 0, true);
                           WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                           Thread.Sleep(100);
                       }
                   ));

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                DRABEVEL.PrintDialog.GetFront3DImage_Flag1 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag1 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                DRABEVEL.PrintDialog.GetFront3DImage_Flag1 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag1 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                _3DImage_Lateral = DRABEVEL.PrintDialog.Front3DImage;
                cropValue = (int) _3DImage_Lateral.Width / 4;
                _3DImage_Lateral = new System.Windows.Media.Imaging.CroppedBitmap(_3DImage_Lateral as System.Windows.Media.Imaging.BitmapImage, new System.Windows.Int32Rect(cropValue, 28, ((int)_3DImage_Lateral.Width - (cropValue * 2)), ((int)_3DImage_Lateral.Height - 56)));

                _3DImage_Lateral.Freeze();

                if (_3DImage_Lateral != null)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               img_front_3_2.Source = _3DImage_Lateral;
                               System.Windows.Forms.Application.DoEvents();
                           }
                       ));
                }

                #region 終了時の設定
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_RestoreValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                #endregion
            }
            #endregion
        }

        void Get_ComparativeImage_Banzai()
        {
            if ((folderCoursePath_Content.Length > exerciseNumber_Banzai) && (folderCoursePath_Content_Before.Length > exerciseNumber_Banzai) && (!File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + @"\SKIP")))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResult.CourseResultHelper.SelectedItem = exerciseNumber_Banzai;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Banzai], CourseResult.CourseResultHelper.CourseResult_title);
                    }
                    ));
                // For banzai, the wait also needs the measure control to exist, because
                // RecordMaxScore is called on it next.
                while (WorkSpace.workSpace_playerControl1 == null || ((WorkSpace.workSpace_playerControl1.IsVideoCharged == false) || (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null)))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                long max_numFrame;
                try
                {
                    //自動採点　bestframeから、再探索し直して取得する
                    ((DRABEVEL.Measure.所作美RangeOfMotion_側方挙上)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).RecordMaxScore(folderCoursePath_Content[exerciseNumber_Banzai]);
                    // BestFrame is used only when it was found (not -1) and lies within the
                    // player's range. In every other case, including an exception from
                    // RecordMaxScore, the last frame is used.
                    max_numFrame = DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame != -1 && DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame <= WorkSpace.workSpace_playerControl1.Max_NumFrame ? DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame : WorkSpace.workSpace_playerControl1.Max_NumFrame;
                }
                catch
                {
                    max_numFrame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                }
                WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(max_numFrame);
                    }));
                while (WorkSpace.workSpace_playerControl1.NumFrame != max_numFrame)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate
                        {
                            if (WorkSpace.workSpace_playerControl2 != null)
                            {
                                WorkSpace.workSpace_playerControl2.IsVideoCharged = false;
                            }
                            WorkSpace.workSpace_View_Menu2.Force_SendPlayFileSlected(folderCoursePath_Content_Before[exerciseNumber_Banzai], CourseResult.CourseResultHelper.CourseResult_title);
                        }
                    ));
                while (WorkSpace.workSpace_playerControl2 == null || ((WorkSpace.workSpace_playerControl2.IsVideoCharged == false) || (DRABEVEL.Measure.MeasureHelper.measureControlPlay2 == null)))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                try
                {
                    //自動採点　bestframeから、再探索し直して取得する
                    ((DRABEVEL.Measure.所作美RangeOfMotion_側方挙上)DRABEVEL.Measure.MeasureHelper.measureControlPlay2).RecordMaxScore(folderCoursePath_Content_Before[exerciseNumber_Banzai]);
                    max_numFrame = DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame != -1 && DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame <= WorkSpace.workSpace_playerControl2.Max_NumFrame ? DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame : WorkSpace.workSpace_playerControl2.Max_NumFrame;
                }
                catch
                {
                    max_numFrame = WorkSpace.workSpace_playerControl2.Max_NumFrame;
                }
                WorkSpace.workSpace_playerControl2.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                               delegate
                               {
                                   WorkSpace.workSpace_playerControl2.GoToFrame(max_numFrame);
                               }));

                while (WorkSpace.workSpace_playerControl2.NumFrame != max_numFrame)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(270, 0, true);
                               WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                               Thread.Sleep(100);
                           }
                       ));
                while ((WorkSpace.workSpace_view1_3D as WorkSpace_3DView) == null || ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).IsToolPanelActive == false)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                while ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView) == null || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                DRABEVEL.PrintDialog.GetFront3DImage_Flag2 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag2 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_KeepValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_BoneSelect(1);
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_depth3DSelect(0);
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_KagamiSelect(false);
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_FusionSelect(true);
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(0);
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);

                Thread.Sleep(500);
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                             delegate
                             {
                                 WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(0, 0, true);
                                 WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                                 Thread.Sleep(100);
                             }
                       ));

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                DRABEVEL.PrintDialog.GetFront3DImage_Flag1 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag1 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                DRABEVEL.PrintDialog.GetFront3DImage_Flag1 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag1 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                _3DImageF_Banzai = DRABEVEL.PrintDialog.Front3DImage;
                int cropValue = (int)_3DImageF_Banzai.Width / 4;
                _3DImageF_Banzai = new System.Windows.Media.Imaging.CroppedBitmap(_3DImageF_Banzai as System.Windows.Media.Imaging.BitmapImage, new System.Windows.Int32Rect(cropValue, 28, ((int)_3DImageF_Banzai.Width - (cropValue * 2)), ((int)_3DImageF_Banzai.Height - 56)));
                _3DImageF_Banzai.Freeze();

                if (_3DImageF_Banzai != null)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               img_banzai_1.Source = _3DImageF_Banzai;
                               System.Windows.Forms.Application.DoEvents();
                           }
                       ));
                }

                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(90, 0, true);
                           WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                           Thread.Sleep(100);
                       }
                   ));

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                DRABEVEL.PrintDialog.GetFront3DImage_Flag1 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag1 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                DRABEVEL.PrintDialog.GetImage_Flag = true;
                DRABEVEL.PrintDialog.GetFront3DImage_Flag1 = true;
                while ((DRABEVEL.PrintDialog.GetFront3DImage_Flag1 == true) || (DRABEVEL.PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                _3DImageL_Banzai = DRABEVEL.PrintDialog.Front3DImage;
                cropValue = (int)_3DImageL_Banzai.Width / 4;
                _3DImageL_Banzai = new System.Windows.Media.Imaging.CroppedBitmap(_3DImageL_Banzai as System.Windows.Media.Imaging.BitmapImage, new System.Windows.Int32Rect(cropValue, 28, ((int)_3DImageL_Banzai.Width - (cropValue * 2)), ((int)_3DImageL_Banzai.Height - 56)));
                _3DImageL_Banzai.Freeze();

                if (_3DImageL_Banzai != null)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               img_banzai_2_2.Source = _3DImageL_Banzai;
                               System.Windows.Forms.Application.DoEvents();
                           }
                       ));
                }

                #region 終了時の設定
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_RestoreValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                #endregion
            }
        }

        void Get_ComparativeImage_Squat()
        {
            if ((folderCoursePath_Content.Length > exerciseNumber_Squat) && (folderCoursePath_Content_Before.Length > exerciseNumber_Squat) && (!File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + @"\SKIP")))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        }
                        CourseResult.CourseResultHelper.SelectedItem = exerciseNumber_Squat;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Squat], CourseResult.CourseResultHelper.CourseResult_title);
                    }
                    ));
                // For squat, the wait continues until the analysis is done, because the deepest
                // frame comes from the score CSV read immediately after.
                while (WorkSpace.workSpace_playerControl1 == null || (WorkSpace.workSpace_playerControl1.IsVideoCharged == false) || (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || ((DRABEVEL.Measure.姿勢計測Basicコース.スクワット)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized == false))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                GetResult_Squat(Path.Combine(folderCoursePath_Content[exerciseNumber_Squat], "スクワット_score.csv"));
                // 採取値が最も深い時のフレームをロードする
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    // The frame shown is the one where the smaller of the two knee minimum angles
                    // was recorded. It is read from recordInfo, which the GetResult_Squat call
                    // just above refills, so this call must stay before the frame is picked.
                    long minAngle_numFrame = recordInfo.kneeLeft_Min < recordInfo.kneeRight_Min ? recordInfo.kneeLeft_Min_Frame : recordInfo.kneeRight_Min_Frame;
                    // The recorded frame is capped at the player's last frame so that the wait
                    // loop below can be satisfied. A larger value would never match NumFrame and
                    // would spin until the two-minute timer forces an exit.
                    if (minAngle_numFrame > WorkSpace.workSpace_playerControl1.Max_NumFrame) minAngle_numFrame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(minAngle_numFrame);
                        }));
                    // This busy-waits until the player reports the requested frame. Each wait loop
                    // in this class polls every 10 ms, pumps messages with DoEvents, and returns
                    // early once controlTime_ForceFinish is set by the timer or by cancel.
                    while (WorkSpace.workSpace_playerControl1.NumFrame != minAngle_numFrame)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish == true) return;
                    }
                }

                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           if (WorkSpace.workSpace_playerControl2 != null)
                           {
                               WorkSpace.workSpace_playerControl2.IsVideoCharged = false;
                           }
                           WorkSpace.workSpace_View_Menu2.Force_SendPlayFileSlected(folderCoursePath_Content_Before[exerciseNumber_Squat], CourseResult.CourseResultHelper.CourseResult_title);
                       }
                   ));
                while (WorkSpace.workSpace_playerControl2 == null || (WorkSpace.workSpace_playerControl2.IsVideoCharged == false) || (DRABEVEL.Measure.MeasureHelper.measureControlPlay2 == null || ((DRABEVEL.Measure.姿勢計測Basicコース.スクワット)DRABEVEL.Measure.MeasureHelper.measureControlPlay2).IsAnalized == false))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                GetResult_Squat(Path.Combine(folderCoursePath_Content_Before[exerciseNumber_Squat], "スクワット_score.csv"));
                // 採取値が最も深い時のフレームをロードする
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    long minAngle_numFrame = recordInfo.kneeLeft_Min < recordInfo.kneeRight_Min ? recordInfo.kneeLeft_Min_Frame : recordInfo.kneeRight_Min_Frame;
                    if (minAngle_numFrame > WorkSpace.workSpace_playerControl2.Max_NumFrame) minAngle_numFrame = WorkSpace.workSpace_playerControl2.Max_NumFrame;
                    WorkSpace.workSpace_playerControl2.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate
                        {
                            WorkSpace.workSpace_playerControl2.GoToFrame(minAngle_numFrame);
                        }));

                    while (WorkSpace.workSpace_playerControl2.NumFrame != minAngle_numFrame)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish == true) return;
                    }
                }
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(270, 0, true);
                               WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                               Thread.Sleep(100);
                           }
                       ));
                while ((WorkSpace.workSpace_view1_3D as WorkSpace_3DView) == null || ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).IsToolPanelActive == false)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                while ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView) == null || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetFront3DImage_Flag2 = true;
                while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_KeepValues();

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_BoneSelect(1);
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_depth3DSelect(0);
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_KagamiSelect(false);
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_FusionSelect(true);

                Thread.Sleep(500);
                #region 下
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                            delegate
                            {
                                // Clicking the link button on player 1 here changes the link state
                                // between the two viewers. After this, only view 1 is rotated for
                                // the squat snapshots, unlike the stand-up and banzai steps.
                                WorkSpace.workSpace_playerControl1.btLinkModo_Click(null, null);
                                Thread.Sleep(100);
                            }
                    ));
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                             delegate
                             {
                                 WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(0, 0, true);
                                 Thread.Sleep(100);
                             }
                       ));

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetFront3DImage_Flag1 = true;
                while ((PrintDialog.GetFront3DImage_Flag1 == true) || (PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetFront3DImage_Flag1 = true;
                while ((PrintDialog.GetFront3DImage_Flag1 == true) || (PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                _3DImage_Last_F = DRABEVEL.PrintDialog.Front3DImage;
                int cropValue = (int)_3DImage_Last_F.Width / 4;
                _3DImage_Last_F = new System.Windows.Media.Imaging.CroppedBitmap(_3DImage_Last_F as System.Windows.Media.Imaging.BitmapImage, new System.Windows.Int32Rect(cropValue, 28, ((int)_3DImage_Last_F.Width - (cropValue * 2)), ((int)_3DImage_Last_F.Height - 56)));
                _3DImage_Last_F.Freeze();

                if (_3DImage_Last_F != null)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               img_squat_2_1.Source = _3DImage_Last_F;
                               System.Windows.Forms.Application.DoEvents();
                           }
                       ));
                }
                #endregion
                #region 横
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(90, 0, true);
                               Thread.Sleep(100);
                           }
                      ));

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetFront3DImage_Flag1 = true;
                while ((PrintDialog.GetFront3DImage_Flag1 == true) || (PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Set_FusionPoint(0);
                //誤差が出るかもしれないので二重に
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetFront3DImage_Flag1 = true;
                while ((PrintDialog.GetFront3DImage_Flag1 == true) || (PrintDialog.GetImage_Flag == true))
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true) return;
                }

                _3DImage_Last_L = DRABEVEL.PrintDialog.Front3DImage;
                cropValue = (int)_3DImage_Last_L.Width / 6;
                // The side squat view is cropped asymmetrically: with width 600, cropValue is 100,
                // so the region starts at x=200 and is 300 px wide, dropping two sixths on the
                // left and one sixth on the right.
                _3DImage_Last_L = new System.Windows.Media.Imaging.CroppedBitmap(_3DImage_Last_L as System.Windows.Media.Imaging.BitmapImage, new System.Windows.Int32Rect(cropValue * 2, 28, ((int)_3DImage_Last_L.Width - (cropValue * 3)), ((int)_3DImage_Last_L.Height - 56)));
                _3DImage_Last_L.Freeze();

                if (_3DImage_Last_L != null)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               img_squat_2_2.Source = _3DImage_Last_L;
                               System.Windows.Forms.Application.DoEvents();
                           }
                       ));
                }

                #region 終了時の設定
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_RestoreValues();
                #endregion
                #endregion
            }
        }

        #endregion
    }
}
