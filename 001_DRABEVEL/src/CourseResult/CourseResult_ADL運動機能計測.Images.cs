/*
 * Builds the squat result panel and the shared image-capture helpers for a course result screen.
 * Generate starts a worker thread that fills the patient and evaluation sections on the UI
 * dispatcher and then calls CommonGenerateContent. It then polls until the main window is enabled
 * again, may open the INFO evaluation dialog, and finally sets Finished. GetImages reuses PNGs
 * cached in the content folder when FileState.info and CourseResultControlInfo.info hold the same
 * start and end frames. Otherwise it drives the shared player and measure control through reload,
 * analysis, frame seek and view changes, captures images through PrintDialog flags, crops and
 * saves them, and records the frame range. GetImages returns false only for the cache path, and
 * the squat method uses that value to decide whether to recompute its angle texts or read them
 * back from Result.txt.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using DRABEVEL.CourseResult;
using static OpenCvSharp.FileStorage;
using DRABEVEL.CourseResult.ADL運動機能計測;
using DRABEVEL.Measure.運動機能計測;
using OpenCvSharp;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測 : CourseResult_Base
    {

        #region しゃがみこみ・立ち上がり

        /// <summary>
        /// All UI changes go through Dispatcher.Invoke, while the image fetch and its waiting loops
        /// run on the calling thread.
        /// </summary>
        private void GenerateContent_Squat(int fileIndex, int menuIndex)
        {
            ImageSource img1, img2, img3;

            try
            {
                // A forced finish skips this result completely, so neither the images nor the
                // texts are touched.
                if (_controlTime_ForceFinish == true)
                {
                    return;
                }
                // A negative index, or one past the end of the content folder list, makes the
                // method do nothing.
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex)
                {
                    // A file named SKIP in the content folder suppresses this result, even when
                    // cached images exist.
                    if (!File.Exists(_folderCoursePath_Content[fileIndex] + @"\SKIP"))
                    {
                        // This overload asks for color, front 3D and side 3D images for the left
                        // side, with cropTop 0 and cropBottom 2 in tenths of the height. For a 3D
                        // image 1000 px high, the trim unit is 100, so rows 0 to 799 are kept.
                        bool wasGenerated = GetImages<ADL運動機能計測_スクワット>(fileIndex, menuIndex, DRABEVEL.Measure.Side.Left, out img1, out img2, out img3, 0, 2);
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            img_SitDown_1.Source = img1;
                            img_SitDown_2.Source = img2;
                            img_SitDown_3.Source = img3;
                            
                        }));
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // When wasGenerated is true, the angles come from the live measure
                            // control and are written to Result.txt. When it is false, the images
                            // came from the cache, so the saved texts are read back instead.
                            if (wasGenerated)
                            {
                                // If the body was not tracked, the text boxes keep their previous
                                // contents, and those contents are still written to Result.txt
                                // below.
                                if ((DRABEVEL.Measure.MeasureHelper.measureControlPlay1 as ADL運動機能計測_スクワット).IsBodyTracked == true)
                                {
                                    double leftAngle = (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 as ADL運動機能計測_スクワット).KneeExtensionAngle_Max_L;
                                    double rightAngle = (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 as ADL運動機能計測_スクワット).KneeExtensionAngle_Max_R;
                                    // "N0" rounds to a whole number with the culture's group
                                    // separator, so 12.6 shows as "13".
                                    txt_SitDown_1.Text = leftAngle.ToString("N0");
                                    txt_SitDown_2.Text = rightAngle.ToString("N0");
                                }
                                // Overwrites the file (append is false) with two lines, left angle
                                // first and then right. The else branch reads them back in that
                                // order.
                                using (StreamWriter sw = new StreamWriter(_folderCoursePath_Content[fileIndex] + @"\Result.txt", false))
                                {
                                    sw.WriteLine(txt_SitDown_1.Text);
                                    sw.WriteLine(txt_SitDown_2.Text);
                                }
                            }
                            else
                            {
                                // A missing Result.txt leaves both text boxes unchanged.
                                if (File.Exists(_folderCoursePath_Content[fileIndex] + @"\Result.txt"))
                                {
                                    using (StreamReader sr = new StreamReader(_folderCoursePath_Content[fileIndex] + @"\Result.txt"))
                                    {
                                        txt_SitDown_1.Text = sr.ReadLine();
                                        txt_SitDown_2.Text = sr.ReadLine();
                                    }
                                }
                            }
                        }));
                        // Pumps the Windows Forms message queue so pending UI work runs before the
                        // method returns.
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception is logged and swallowed, so one failing result does not stop the
                // rest of the generation.
                LogOut.Write(err, LogOut.LogLevel.Normal);
            }
        }

        #endregion


        #region 初期化


        /// <summary>
        /// Everything runs on a new thread, and each UI step is marshalled through this window's
        /// dispatcher. Finished is set only at the very end.
        /// </summary>
        private void Generate()
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                // This local is set inside the first dispatcher call and read again after the wait
                // loop, so the lambdas share it.
                bool showInfo_flag = false;

                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        //-------------------------------------
                        // 評価結果情報の入力
                        //-------------------------------------
                        System.Collections.Hashtable hashtable = InputEvaluationINFO.ReadData();
                        // A FIM table that holds the key PatientInfo_Gender counts as old-format
                        // FIM data, which also carries the patient info.
                        bool isOldFIM = Check_OldFIM();
                        // With no INFO data, no old FIM data and no open dialog, the patient
                        // record fills the fields, and the INFO dialog is opened later, after the
                        // wait.
                        if (hashtable.Count == 0 && isOldFIM == false && CourseResultHelper.EvaluationDialog == null)
                        {
                            Write_AkiraPatientInfo();
                            showInfo_flag = true;
                        }
                        else
                        {
                            // Chooses the source in priority order: the INFO table first, then the
                            // old-format FIM table, and otherwise the patient record.
                            if (hashtable.Count > 0)
                            {
                                WriteEvaluationINFO(hashtable);
                            }
                            else if (isOldFIM == true)
                            {
                                hashtable = InputEvaluationFIM.ReadData();
                                WriteEvaluationINFO(hashtable);
                            }
                            else
                            {
                                Write_AkiraPatientInfo();
                            }
                            if (CourseResultHelper.EvaluationDialog != null)
                            {
                                // Toggles Topmost to false and then to true, so that the true
                                // assignment takes effect even if the dialog was already topmost.
                                CourseResultHelper.EvaluationDialog.Owner = this;
                                CourseResultHelper.EvaluationDialog.Topmost = false;
                                CourseResultHelper.EvaluationDialog.Topmost = true;
                                // The type checks compare exact types, so subclasses of these
                                // dialogs get no handler. Each known dialog type gets its own
                                // DataChanged handler.
                                if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationINFO))
                                {
                                    (CourseResultHelper.EvaluationDialog as InputEvaluationINFO).DataChanged += EvaluationDialogINFO_DataChanged;
                                }
                                else if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationFIM))
                                {
                                    (CourseResultHelper.EvaluationDialog as InputEvaluationFIM).DataChanged += EvaluationDialogFIM_DataChanged;
                                }
                                else if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationWHODAS))
                                {
                                    (CourseResultHelper.EvaluationDialog as InputEvaluationWHODAS).DataChanged += EvaluationDialogWHODAS_DataChanged;
                                }
                                else if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationBI))
                                {
                                    (CourseResultHelper.EvaluationDialog as InputEvaluationBI).DataChanged += EvaluationDialogBI_DataChanged;
                                }
                            }
                        }

                        // FIM, WHODAS and BI are each checked independently. Any non-empty table
                        // makes its print grid or grids visible and writes its values, whatever
                        // was chosen above.
                        hashtable = InputEvaluationFIM.ReadData();
                        if (hashtable.Count > 0)
                        {
                            // 印刷の2ページめをアクティブにして、評価結果を記入させる
                            gridToPrint_FIM.Visibility = System.Windows.Visibility.Visible;
                            WriteEvaluationFIM(hashtable);
                        }
                        hashtable = InputEvaluationWHODAS.ReadData();
                        if (hashtable.Count > 0)
                        {
                            // 印刷の2ページめをアクティブにして、評価結果を記入させる
                            gridToPrint_WhoDas_1.Visibility = System.Windows.Visibility.Visible;
                            gridToPrint_WhoDas_2.Visibility = System.Windows.Visibility.Visible;
                            WriteEvaluationWHODAS(hashtable);
                        }
                        hashtable = InputEvaluationBI.ReadData();
                        if (hashtable.Count > 0)
                        {
                            // 印刷の2ページめをアクティブにして、評価結果を記入させる
                            gridToPrint_BI_1.Visibility = System.Windows.Visibility.Visible;
                            gridToPrint_BI_2.Visibility = System.Windows.Visibility.Visible;
                            WriteEvaluationBI(hashtable);
                        }
                    }
                    catch (Exception err)
                    {
                        // An exception in the evaluation step is logged, and CommonGenerateContent
                        // still runs right after it inside the same dispatcher call.
                        LogOut.Write(err, LogOut.LogLevel.Normal);
                    }

                    // 結果生成へ
                    CommonGenerateContent(GenerateContent, PDF_AutoSave);
                    
                }));

                // Polls the main window's IsEnabled every 100 ms, with no timeout, so everything
                // below waits for generation to re-enable the window.
                bool finalized = false;
                while (finalized == false)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        finalized = MainWindow.myMainWindows.IsEnabled;
                    }));
                    Thread.Sleep(100);
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    //-------------------------------------
                    // 評価結果情報の入力
                    //-------------------------------------
                    if (showInfo_flag == true)
                    {
                        // Opens a new INFO dialog only if none exists by now and this window is
                        // still visible. Otherwise nothing is shown and the flag has no effect.
                        if (CourseResultHelper.EvaluationDialog == null)
                        {
                            if (this.IsVisible == true)
                            {
                                CourseResultHelper.EvaluationDialog = new ADL運動機能計測.InputEvaluationINFO();
                                CourseResultHelper.EvaluationDialog.Owner = this;
                                (CourseResultHelper.EvaluationDialog as ADL運動機能計測.InputEvaluationINFO).DataChanged += EvaluationDialogINFO_DataChanged;
                                CourseResultHelper.EvaluationDialog.Show();
                            }
                        }
                    }
                }));

                // Set even when no dialog was shown, so it marks that the whole sequence ran, not
                // that anything succeeded.
                this.Finished = true;
            }));
            thread.Start();
        }



        private bool Check_OldFIM()
        {
            System.Collections.Hashtable table = InputEvaluationFIM.ReadData();
            // Only the presence of the key matters, not its value.
            if (table.ContainsKey("PatientInfo_Gender") == true)
            {
                return true;
            }
            return false;
        }
        private void Write_AkiraPatientInfo()
        {
            // Any value other than Male or Female, including unset, shows "未入力".
            txt_Patient_Gender.Text = WorkSpace.myPatient.Sex == HpgSex.Male ? "男性" : WorkSpace.myPatient.Sex == HpgSex.Female ? "女性" : "未入力";
            DateTime birthday = WorkSpace.myPatient.Birth;
            // DateTime.MinValue stands for a missing birthday, and in that case the age text is
            // left unchanged.
            if (birthday != DateTime.MinValue)
            {
                int years = DateTime.Now.Year - birthday.Year;
                // Subtracts one year when this year's birthday has not come yet. With a year
                // difference of 34, a birth month and day later than today's gives 33; on or after
                // the birthday it gives 34.
                txt_Patient_Years.Text = (DateTime.Now.Month < birthday.Month || (DateTime.Now.Month == birthday.Month && DateTime.Now.Day < birthday.Day)) ? (years - 1).ToString() : years.ToString();
            }
            txt_Patient_Commnet.Text = WorkSpace.myPatient.Comment;
        }
        #endregion

        


        #region 共通

        private string Generate_SpineFrontAngleText(double frontAngle)
        {
            // The three format sections cover positive, negative and zero. 5.4 gives "右5" and -3
            // gives "左3" with no minus sign. 0.4 rounds to zero and so uses the third section,
            // giving "0".
            return frontAngle.ToString("右#;左#;0");
        }
        private string Generate_SpineSideAngleText(double sideAngle)
        {
            // Follows the same three-section rule with 前 for positive and 後 for negative, so -7.2
            // gives "後7".
            return sideAngle.ToString("前#;後#;0");
        }

        /// <summary>
        /// 計測メニューのImageを取得
        /// </summary>
        /// <typeparam name="measureType"></typeparam>
        /// <param name="fileIndex"></param>
        /// <param name="menuIndex"></param>
        /// <param name="imageColor"></param>
        /// <param name="image3D_Side"></param>
        /// <returns></returns>
        private bool GetImages<measureType>(int fileIndex, int menuIndex, Measure.Side side, out ImageSource imageColor, out ImageSource image3D_Side, int cropTop = 0, int cropBottom = 0)
        {
            ImageSource _;
            // Requests color and side images only. The front image is discarded, and its capture
            // is skipped because get_image3D_Front is false.
            return GetImages<measureType>(fileIndex, menuIndex, out imageColor, out _, out image3D_Side, true, false, true, side, cropTop, cropBottom);
        }
        /// <summary>
        /// 計測メニューのImageを取得
        /// </summary>
        /// <typeparam name="measureType"></typeparam>
        /// <param name="fileIndex"></param>
        /// <param name="menuIndex"></param>
        /// <param name="imageColor"></param>
        /// <param name="image3D_Front"></param>
        /// <param name="image3D_Side"></param>
        /// <returns></returns>
        private bool GetImages<measureType>(int fileIndex, int menuIndex, Measure.Side side, out ImageSource imageColor, out ImageSource image3D_Front, out ImageSource image3D_Side, int cropTop = 0, int cropBottom = 0)
        {
            // Requests all three images. cropTop and cropBottom apply only to the two 3D images,
            // not the color image.
            return GetImages<measureType>(fileIndex, menuIndex, out imageColor, out image3D_Front, out image3D_Side, true, true, true, side, cropTop, cropBottom);
        }
        /// <summary>
        /// 計測メニューのImageを取得
        /// </summary>
        /// <typeparam name="measureType"></typeparam>
        /// <param name="fileIndex"></param>
        /// <param name="menuIndex"></param>
        /// <param name="imageColor"></param>
        /// <param name="image3D_Front"></param>
        /// <returns></returns>
        private bool GetImages3DFront<measureType>(int fileIndex, int menuIndex, Measure.Side side, out ImageSource imageColor, out ImageSource image3D_Front, int cropTop = 0, int cropBottom = 0, bool side_crop = false)
        {
            ImageSource _;
            // Requests color and front only. side_crop becomes crop_front_image_side, which
            // switches the color and front crops from quarters to sixths.
            return GetImages<measureType>(fileIndex, menuIndex, out imageColor, out image3D_Front, out _, true, true, false, side, cropTop, cropBottom, side_crop);
        }

        private void HorizontalScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // Turns the vertical wheel into horizontal scrolling. One notch up (Delta 120) moves
            // the view 120 units left, and marking the event handled stops the default vertical
            // scroll.
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - e.Delta);
            e.Handled = true;
        }

        
        
        /// <summary>
        /// 計測メニューのImageを取得
        /// </summary>
        /// <typeparam name="measureType"></typeparam>
        /// <param name="fileIndex"></param>
        /// <param name="menuIndex"></param>
        /// <param name="imageColor"></param>
        /// <param name="image3D_Front"></param>
        /// <param name="image3D_Side"></param>
        /// <param name="get_imageColor"></param>
        /// <param name="get_image3D_Front"></param>
        /// <param name="get_image3D_Side"></param>
        /// <returns></returns>
        private bool GetImages<measureType>(int fileIndex, int menuIndex, out ImageSource imageColor, out ImageSource image3D_Front, out ImageSource image3D_Side, bool get_imageColor, bool get_image3D_Front, bool get_image3D_Side, Measure.Side side, int cropTop = 0, int cropBottom = 0, bool crop_front_image_side = false)
        {
            // All outputs start as null. On the cache path, images that were not requested stay
            // null unless their file happens to exist.
            imageColor = null;
            image3D_Front = null;
            image3D_Side = null;
            long currentStart = 0;
            long currentEnd = 0;

            // 過去に生成したImageがあるなら、使う
            string path_color = Path.Combine(_folderCoursePath_Content[fileIndex], "ImageColor1.png");
            string path_3dFront = Path.Combine(_folderCoursePath_Content[fileIndex], "Image3D_Front.png");
            string path_3dSide = Path.Combine(_folderCoursePath_Content[fileIndex], "Image3D_Side.png");
            string controlInfoFileName = Path.Combine(_folderCoursePath_Content[fileIndex], "CourseResultControlInfo.info");
            string fileStateFileName = Path.Combine(_folderCoursePath_Content[fileIndex], "FileState.info");
            // _refreshScore forces regeneration. The cache is used only when both info files
            // exist, their start and end frames match, and every requested image file exists.
            if (File.Exists(fileStateFileName) && _refreshScore == false)
            {
                FileStateSave fileStateInfo = new FileStateSave(fileStateFileName);
                currentStart = fileStateInfo.fileStateInfo.Start_Frame;
                currentEnd = fileStateInfo.fileStateInfo.End_Frame;
                if (File.Exists(controlInfoFileName))
                {
                    FileStateSave controlInfo = new FileStateSave(controlInfoFileName);
                    if (currentStart == controlInfo.fileStateInfo.Start_Frame && currentEnd == controlInfo.fileStateInfo.End_Frame)
                    {
                        if (File.Exists(path_color) || get_imageColor == false)
                        {
                            if (File.Exists(path_3dFront) || get_image3D_Front == false)
                            {
                                if (File.Exists(path_3dSide) || get_image3D_Side == false)
                                {
                                    // Loads every image file that exists, even ones not requested.
                                    // Each System.Drawing bitmap is disposed after conversion to a
                                    // WPF bitmap.
                                    if (File.Exists(path_color))
                                    {
                                        using (System.Drawing.Bitmap bmp = System.Drawing.Image.FromFile(path_color) as System.Drawing.Bitmap)
                                        {
                                            imageColor = new BitMapTransform().ToWpfBitmap(bmp);
                                        }
                                    }
                                    if (File.Exists(path_3dFront))
                                    {
                                        using (System.Drawing.Bitmap bmp = System.Drawing.Image.FromFile(path_3dFront) as System.Drawing.Bitmap)
                                        {
                                            image3D_Front = new BitMapTransform().ToWpfBitmap(bmp);
                                        }
                                    }
                                    if (File.Exists(path_3dSide))
                                    {
                                        using (System.Drawing.Bitmap bmp = System.Drawing.Image.FromFile(path_3dSide) as System.Drawing.Bitmap)
                                        {
                                            image3D_Side = new BitMapTransform().ToWpfBitmap(bmp);
                                        }
                                    }
                                    // false tells the caller the images came from the cache.
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // 処理終了であれば抜ける
            if (_controlTime_ForceFinish == true)
            {
                // This exit and the later early exits return true, the same value as a fresh
                // generation.
                return true;
            }

            // 動画がキャッシュされてないので、まったなし
            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
            {
                // Each pass hands off to WaitAndCheckFinalice, and the method returns as soon as
                // that reports true.
                if (WaitAndCheckFinalice() == true)
                {
                    return true;
                }
            }
            // Reloads when the selected menu differs, or when the measure control is missing or
            // not exactly measureType. Clearing IsVideoCharged first makes the wait loop below
            // hold until the new video is ready.
            if (CourseResultHelper.SelectedItem != menuIndex || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(measureType))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
                {
                    // 読み込み直す
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    CourseResultHelper.SelectedItem = menuIndex;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[fileIndex], CourseResultHelper.CourseResult_title);
                }));
            }

            // この時点でStateUploadはしていることを想定
            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
            {
                if (WaitAndCheckFinalice() == true)
                {
                    return true;
                }
            }
            // If the control still has the wrong type, it is opened by type name. Hip and knee
            // measures get a side suffix, so ADL運動機能計測_膝関節 with the right side becomes
            // ADL運動機能計測_膝関節_右.
            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(measureType))
            {
                string measure_name = typeof(measureType).Name;
                if (measure_name == "ADL運動機能計測_股関節" || measure_name == "ADL運動機能計測_膝関節")
                {
                    measure_name += side == DRABEVEL.Measure.Side.Right ? "_右" : "_左";
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    LogOut.WriteLine("注意！　必要の計測「" + measure_name + "」が合ってない。開く。（データのコメントが空だかもしれない。）", LogOut.LogLevel.Normal);
                    DRABEVEL.Measure.MeasureHelper.Charge_MeasureControl(measure_name, WorkSpace.playFileName1, 1, "", true, false);
                }));
            }

            // 解析が終わるまで待つ
            while (!(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 as DRABEVEL.Measure.運動機能計測.MeasureControlExtend).IsAnalized)
            {
                // The outer loop keeps polling IsAnalized on the control, cast to
                // MeasureControlExtend, until analysis is done or a finish is signalled.
                if (WaitAndCheckFinalice() == true)
                {
                    return true;
                }
            }

            // この時点でMeasureControlはやることはやっている
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(100);
            try
            {
                // 3D画像のイメージファイルが存在しないので、取得する
                // この時点で、measureControlPlay1 は measureType 型になっているはず
                // カラー画像を撮っているのは、カラー画像の高さをそのままもらうため
                WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
                {
                    // Shows the color view in view 1 and the 3D view at angles 0, 0 in view 2
                    // before any capture.
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                }));
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(100);

                WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
                {
                    // リセット
                    WorkSpace.workSpace_view2_3D.ToolPanel_KeepValues();
                    WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(false);
                    WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(2);
                    WorkSpace.workSpace_view2_3D.ToolPanel_BoneSelect(1);
                    WorkSpace.workSpace_view1_color.ToolPanel_KeepValues();
                    WorkSpace.workSpace_view1_color.ToolPanel_KagamiSelect(false);
                    WorkSpace.workSpace_view1_color.ToolPanel_BoneSelect(false);
                }));
                // A SelectedFrame of -1 means no frame is chosen and playback stays where it is.
                // Otherwise the player seeks to that frame and waits until NumFrameVideo1 reports
                // it.
                if ((DRABEVEL.Measure.MeasureHelper.measureControlPlay1 as DRABEVEL.Measure.運動機能計測.MeasureControlExtend).SelectedFrame != -1)
                {
                    WorkSpace.workSpace_playerControl1.GoToFrame((DRABEVEL.Measure.MeasureHelper.measureControlPlay1 as DRABEVEL.Measure.運動機能計測.MeasureControlExtend).SelectedFrame);
                    while (WorkSapace_PlayerControl.NumFrameVideo1 != (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 as DRABEVEL.Measure.運動機能計測.MeasureControlExtend).SelectedFrame)
                    {
                        if (WaitAndCheckFinalice() == true)
                        {
                            return true;
                        }
                    }
                }
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(500);

                // 3D画像のイメージファイルが存在しないので、取得する
                if (get_imageColor == true)
                {
                    // Capture handshake: both flags are raised, and the loop waits until both read
                    // false before using PrintDialog.VideoImage. A forced finish is checked every
                    // 10 ms.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetVideoImage_Flag1 = true;
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);

                        // VideoがPauseしてしまうので、Refreshして再生中にする
                        System.Windows.Forms.Application.DoEvents();

                        if (_controlTime_ForceFinish == true)
                        {
                            return true;
                        }
                    }

                    // 取得した画像にアクセス
                    ImageSource imageColor_aux = PrintDialog.VideoImage.Clone();
                    // Trim is a quarter of the width, or a sixth with side cropping. For a width
                    // of 1200 without side cropping: x = 300 and width = 600, keeping the middle
                    // half. With side cropping: trim 200 and width 600, with x = 400 for the left
                    // side and x = 200 for the right.
                    int crop_left = crop_front_image_side && side == DRABEVEL.Measure.Side.Left ? 2 : 1;
                    int crop_right = crop_front_image_side ? 3 : 2;
                    int width_trim = (int)imageColor_aux.Width / (crop_front_image_side ? 6 : 4);
                    // The captured image is cast as a DrawingImage and rendered to a BitmapSource
                    // before cropping, and the full height is kept.
                    imageColor_aux = new CroppedBitmap(ManageImage.ToBitmapSource(imageColor_aux as DrawingImage), new System.Windows.Int32Rect(width_trim * crop_left, 0, (int)imageColor_aux.Width - width_trim * crop_right, (int)imageColor_aux.Height));
                    imageColor = imageColor_aux;
                    // Freezing lets the image be used from other threads, such as the UI thread
                    // that shows it. The file is saved through the dispatcher.
                    imageColor.Freeze();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Imageを保存
                        ManageImage.SaveDrawingToFile(imageColor_aux, path_color);
                    }));
                }

                if (get_image3D_Front == true)
                {
                    // カラー画像の高さをもとにして、計算させる
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    // The front image goes through the same handshake twice, and only the result
                    // of the second pass is cloned and used.
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice() == true)
                        {
                            return true;
                        }
                    }

                    // 2回目は黒くなっているみたいなので、敢えての2回取得
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice() == true)
                        {
                            return true;
                        }
                    }

                    // 取得した画像にアクセス
                    ImageSource image3D_Front_aux = PrintDialog.Current3DImage2.Clone();
                    int crop_left = crop_front_image_side && side == DRABEVEL.Measure.Side.Left ? 2 : 1;
                    int crop_right = crop_front_image_side ? 3 : 2;
                    int width_trim = (int)image3D_Front_aux.Width / (crop_front_image_side ? 6 : 4);
                    // The height is cut in tenths. For a height of 1000 with cropTop 1 and
                    // cropBottom 2, y = 100 and the height kept is 700. The width uses the same
                    // math as the color crop.
                    int height_trim = (int)image3D_Front_aux.Height / 10;
                    image3D_Front_aux = new CroppedBitmap((image3D_Front_aux as BitmapImage) as BitmapSource, new System.Windows.Int32Rect(width_trim * crop_left, height_trim * cropTop, (int)image3D_Front_aux.Width - width_trim * crop_right, (int)image3D_Front_aux.Height - height_trim * (cropTop + cropBottom)));
                    image3D_Front = image3D_Front_aux;
                    image3D_Front.Freeze();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Imageを保存
                        ManageImage.SaveDrawingToFile(image3D_Front_aux, path_3dFront);
                    }));
                }

                if (get_image3D_Side == true)
                {
                    // 00状態で移動しないところがあるので、1回ずらす
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
                    {
                        // Turns the 3D view to 270 degrees for the left side and 90 for the right
                        // before capturing the side image.
                        if (side == DRABEVEL.Measure.Side.Left)
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                        }
                        else
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                        }
                    }));
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);

                    // 3D画像のイメージファイルが存在しないので、取得する
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    // Uses the same double capture as the front image. Only
                    // PrintDialog.Current3DImage2 after the second pass is kept.
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice() == true)
                        {
                            return true;
                        }
                    }

                    // 2回目は黒くなっているみたいなので、敢えての2回取得
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice() == true)
                        {
                            return true;
                        }
                    }

                    // 取得した画像にアクセス
                    ImageSource image3D_Side_aux = PrintDialog.Current3DImage2.Clone();
                    // 側面の場合はこれがあっている
                    int width_trim = (int)image3D_Side_aux.Width / 6;
                    int height_trim = (int)image3D_Side_aux.Height / 10;
                    // The trim is always a sixth, and the width kept is half. For a width of 1200:
                    // left side x = 200, right side x = 400, width 600. This is the mirror image
                    // of the front side-crop offsets.
                    int crop_left = side == DRABEVEL.Measure.Side.Left ? 1 : 2;
                    image3D_Side_aux = new CroppedBitmap((image3D_Side_aux as BitmapImage) as BitmapSource, new System.Windows.Int32Rect(width_trim * crop_left, height_trim * cropTop, (int)image3D_Side_aux.Width - width_trim * 3, (int)image3D_Side_aux.Height - height_trim * (cropTop + cropBottom)));
                    image3D_Side = image3D_Side_aux;
                    image3D_Side.Freeze();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // 取得したImageを保存
                        ManageImage.SaveDrawingToFile(image3D_Side_aux, path_3dSide);
                    }));
                }

                try
                {
                    // Stores the player's current start and end frames in
                    // CourseResultControlInfo.info, and the next call compares them with
                    // FileState.info to decide whether the cache is valid.
                    FileStateSave fileStateInfo = new FileStateSave(controlInfoFileName);
                    fileStateInfo.fileStateInfo.Start_Frame = (long)WorkSpace.workSpace_playerControl1.startFrame;
                    fileStateInfo.fileStateInfo.End_Frame = (long)WorkSpace.workSpace_playerControl1.endFrame;
                    fileStateInfo.Save();
                }
                catch (Exception err)
                {
                    // A failure to write the frame info is only logged. The images are still
                    // returned, but the next call will not see a cache match.
                    LogOut.Write(err, LogOut.LogLevel.Normal);
                }
            }
            catch (Exception err)
            {
                // Errors during capture are logged, and true is still returned with whichever
                // outputs were set before the failure.
                LogOut.Write(err, LogOut.LogLevel.Normal);
            }
            finally
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke((Action)(() =>
                {
                    // Restores the tool panel values saved by KeepValues. Exits before the try
                    // never called KeepValues, so they skip this.
                    WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                    WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
                }));
            }

            // true means the images were freshly captured, or capture was attempted, rather than
            // loaded from the cache.
            return true;
        }
        #endregion

    }
}
