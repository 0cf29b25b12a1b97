/*
 * Builds the content of a course result page for gait-only motor function measurement: patient and
 * evaluation data (INFO, FIM, WHODAS, BI) go into the page's text fields and grids, and the images
 * for each measurement are captured from the workspace players. Generate runs the data work on the
 * UI dispatcher from a background thread, then waits until the main window is enabled again before
 * it may open the INFO input dialog and set Finished. The GetImages overloads and
 * GetWalkMultiImages either reload PNG files cached in the measurement folder or drive the shared
 * workspace (file selection, measure control, camera, tool panels) and capture new images. They
 * poll through WaitAndCheckFinalice so that _controlTime_ForceFinish can stop them at any wait.
 * Callers get false when cached images were used and true when images were generated or the work
 * was stopped.
 */
using DRABEVEL.CourseResult.ADL運動機能計測;
using DRABEVEL.Measure;
using DRABEVEL.Measure.運動機能計測;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_ADL運動機能計測_OnlyGait : CourseResult_Base
    {
        /// <summary>
        /// 描画内容を生成する
        /// </summary>
        private void Generate()
        {
            // A background thread is used so that the polling loop further down, which sleeps
            // between checks, never blocks the UI thread; all UI access inside it goes through
            // Dispatcher.Invoke.
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // Written inside the first dispatcher call and read in the last one, so the
                // decision to open the INFO dialog is made before content generation but acted on
                // only after the main window becomes enabled again.
                bool showInfo_flag = false;
                // Dispatcher.Invoke is synchronous, so the polling loop below starts only after
                // this block, including CommonGenerateContent, has finished.
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // ReadData returns a hash of stored INFO items; a count of zero means no
                        // INFO evaluation has been entered yet.
                        var hashInfo = InputEvaluationINFO.ReadData();
                        var oldFIM = Check_OldFIM();

                        // The AKIRA patient data is used, and the INFO dialog is scheduled, only
                        // when there is no INFO data, no old-format FIM data, and no evaluation
                        // dialog is already open.
                        if (hashInfo.Count == 0 && !oldFIM && CourseResultHelper.EvaluationDialog == null)
                        {
                            Write_AkiraPatientInfo();
                            showInfo_flag = true;
                        }
                        else
                        {
                            // Precedence of the patient data source: INFO data first, then
                            // old-format FIM data (which carries the patient info keys), and
                            // otherwise the AKIRA registration.
                            if (hashInfo.Count > 0)
                            {
                                WriteEvaluationINFO(hashInfo);
                            }
                            else if (oldFIM)
                            {
                                // In the old FIM format the patient info items were stored with
                                // the FIM data, so the same writer WriteEvaluationINFO is fed from
                                // the FIM hash.
                                hashInfo = InputEvaluationFIM.ReadData();
                                WriteEvaluationINFO(hashInfo);
                            }
                            else
                            {
                                // Reached when no evaluation data exists but a dialog is already
                                // open; the AKIRA data is shown and no new dialog is scheduled,
                                // because showInfo_flag stays false.
                                Write_AkiraPatientInfo();
                            }
                            // An evaluation dialog left open from another page is re-owned by this
                            // window so that it stays attached to the current result page.
                            if (CourseResultHelper.EvaluationDialog != null)
                            {
                                CourseResultHelper.EvaluationDialog.Owner = this;
                                // Assigning true when Topmost is already true would change
                                // nothing, so it is cleared first to force the dialog to be raised
                                // above the newly shown owner.
                                CourseResultHelper.EvaluationDialog.Topmost = false;
                                CourseResultHelper.EvaluationDialog.Topmost = true;
                                // The exact runtime type chooses which DataChanged handler is
                                // attached, so edits in the open dialog refresh this page; a
                                // dialog of any other type gets no handler.
                                if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationINFO))
                                {
                                    ((InputEvaluationINFO)CourseResultHelper.EvaluationDialog).DataChanged += new EventHandler(EvaluationDialogINFO_DataChanged);
                                }
                                else if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationFIM))
                                {
                                    ((InputEvaluationFIM)CourseResultHelper.EvaluationDialog).DataChanged += new EventHandler(EvaluationDialogFIM_DataChanged);
                                }
                                else if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationWHODAS))
                                {
                                    ((InputEvaluationWHODAS)CourseResultHelper.EvaluationDialog).DataChanged += new EventHandler(EvaluationDialogWHODAS_DataChanged);
                                }
                                else if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationBI))
                                {
                                    ((InputEvaluationBI)CourseResultHelper.EvaluationDialog).DataChanged += new EventHandler(EvaluationDialogBI_DataChanged);
                                }
                            }
                        }

                        // Each evaluation section is independent: its print grid becomes visible
                        // and is filled only when that evaluation has stored data, and otherwise
                        // it keeps its current visibility.
                        var hashFIM = InputEvaluationFIM.ReadData();
                        if (hashFIM.Count > 0)
                        {
                            gridToPrint_FIM.Visibility = System.Windows.Visibility.Visible;
                            WriteEvaluationFIM(hashFIM);
                        }

                        // WHODAS and BI each span two print grids, so both are made visible
                        // together before the data is written.
                        var hashWHODAS = InputEvaluationWHODAS.ReadData();
                        if (hashWHODAS.Count > 0)
                        {
                            gridToPrint_WhoDas_1.Visibility = System.Windows.Visibility.Visible;
                            gridToPrint_WhoDas_2.Visibility = System.Windows.Visibility.Visible;
                            WriteEvaluationWHODAS(hashWHODAS);
                        }

                        var hashBI = InputEvaluationBI.ReadData();
                        if (hashBI.Count > 0)
                        {
                            gridToPrint_BI_1.Visibility = System.Windows.Visibility.Visible;
                            gridToPrint_BI_2.Visibility = System.Windows.Visibility.Visible;
                            WriteEvaluationBI(hashBI);
                        }

                    }
                    catch (Exception e)
                    {
                        // Any failure while reading or writing evaluation data is only logged, so
                        // the page is still generated with whatever sections were filled before
                        // the exception.
                        LogOut.Write(e, LogOut.LogLevel.Normal);
                    }

                    // Runs after the try/catch, so content generation and the PDF auto-save step
                    // happen even when the evaluation data could not be written.
                    CommonGenerateContent(GenerateContent,PDF_AutoSave);
                }));

                // Polls the main window's IsEnabled on the UI thread; the loop leaves only once it
                // reads true, so the INFO dialog is never opened while the main window is
                // disabled.
                bool finalized = false;
                while (!finalized)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        finalized = MainWindow.myMainWindows.IsEnabled;
                    }));
                    // The 100 ms sleep happens on the background thread, so the UI stays
                    // responsive between checks.
                    System.Threading.Thread.Sleep(100);
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    // Re-checks that no dialog was opened in the meantime and that this page is
                    // still visible, because the user may have closed the page or opened a dialog
                    // during the wait.
                    if (showInfo_flag && CourseResultHelper.EvaluationDialog == null && IsVisible)
                    {
                        CourseResultHelper.EvaluationDialog = new InputEvaluationINFO();
                        CourseResultHelper.EvaluationDialog.Owner = this;
                        ((InputEvaluationINFO)CourseResultHelper.EvaluationDialog).DataChanged += new EventHandler(EvaluationDialogINFO_DataChanged);
                        CourseResultHelper.EvaluationDialog.Show();
                    }
                }));
                // Set from the background thread after the dialog step, so Finished means both
                // content generation and the optional dialog handling are complete.
                Finished = true;
            })).Start();
        }

        /// <summary>
        /// 古いバージョンのFIM項目が入力されているかどうか
        /// </summary>
        /// <returns>true:入力されている</returns>
        private bool Check_OldFIM()
        {
            // The presence of the patient gender key inside FIM data marks the old format, in
            // which patient info was stored together with the FIM items; an empty FIM hash returns
            // false.
            var hash = InputEvaluationFIM.ReadData();
            if (hash.ContainsKey("PatientInfo_Gender"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// AKIRAに登録してある性別・年齢データをTextに書き込む
        /// </summary>
        private void Write_AkiraPatientInfo()
        {
            // Any sex value other than Male or Female is shown as not entered.
            txt_Patient_Gender.Text = WorkSpace.myPatient.Sex == HpgSex.Male ? "男性" :
                                      WorkSpace.myPatient.Sex == HpgSex.Female ? "女性" : "未入力";
            DateTime birth = WorkSpace.myPatient.Birth;
            // DateTime.MinValue marks an unregistered birth date; in that case the age field is
            // left unchanged.
            if (birth != DateTime.MinValue)
            {
                int years = DateTime.Now.Year - birth.Year;
                // The year difference is reduced by one when this year's birthday has not yet
                // come: someone born on the 20th of a month, checked on the 10th of that same
                // month, gets the plain year difference minus one.
                bool beforeBirthday = DateTime.Now.Month < birth.Month || (DateTime.Now.Month == birth.Month && DateTime.Now.Day < birth.Day);
                txt_Patient_Years.Text = beforeBirthday ? (years - 1).ToString() : years.ToString();
            }
            // The comment registered with the patient is copied as is.
            txt_Patient_Commnet.Text = WorkSpace.myPatient.Comment;
        }

        /// <summary>
        /// 脊柱アライメントの左右の傾きのテキストを作る
        /// </summary>
        /// <param name="frontAngle"></param>
        /// <returns></returns>
        private string Generate_SpineFrontAngleText(double frontAngle)
        {
            // The three-section format gives a rounded integer prefixed with the right or left
            // marker by sign, with the minus sign dropped: 3.6 gives "右4", -2.2 gives "左2" and 0
            // gives "0".
            return frontAngle.ToString("右#;左#;0");
        }

        /// <summary>
        /// 脊柱アライメントの矢状面位置傾きのテキストを作る
        /// </summary>
        /// <param name="sideAngle"></param>
        /// <returns></returns>
        private string Generate_SpineSideAngleText(double sideAngle)
        {
            // Same three-section scheme with forward and backward markers: 5.4 gives "前5", -1.7
            // gives "後2", 0 gives "0".
            return sideAngle.ToString("前#;後#;0");
        }

        /// <summary>
        /// 個視点画像　カラー画像と矢状面画像
        /// </summary>
        /// <param name="imageColor"></param>
        /// <param name="image3D_Side"></param>
        /// <returns></returns>
        bool GetImages<measureType>(int fileIndex, int menuIndex, Side side, out System.Windows.Media.ImageSource imageColor, out System.Windows.Media.ImageSource image3D_Side,int cropTop=0,int cropBottom=0)
        {
            ImageSource dummy;
            // Requests the color and sagittal images only; the front output goes into a discarded
            // local because the full overload always has three outputs.
            return GetImages<measureType>(fileIndex, menuIndex, out imageColor,out dummy,out image3D_Side, get_imageColor: true, get_image3D_Front: false, get_image3D_Side: true,side,cropTop, cropBottom);
        }

        /// <summary>
        /// 個視点画像　カラー画像と矢状面画像と正面画像
        /// </summary>
        /// <param name="imageColor"></param>
        /// <param name="image3D_Side"></param>
        /// <param name="image3D_Front"></param>
        /// <returns></returns>
        bool GetImages<measureType>(int fileIndex, int menuIndex, Side side, out System.Windows.Media.ImageSource imageColor, out System.Windows.Media.ImageSource image3D_Front, out System.Windows.Media.ImageSource image3D_Side,int cropTop=0, int cropBottom=0)
        {
            // Requests all three images in one pass, so the measurement file is selected and
            // analyzed only once for all of them.
            return GetImages<measureType>(fileIndex, menuIndex, out imageColor, out image3D_Front, out image3D_Side, get_imageColor: true, get_image3D_Front: true, get_image3D_Side: true,side,cropTop,cropBottom);
        }

        bool GetImages3DFront<measureType>(int fileIndex, int menuIndex, Side side, out System.Windows.Media.ImageSource imageColor, out System.Windows.Media.ImageSource image3D_Front,int cropTop = 0, int cropBottom = 0, bool side_crop=false)
        {

            ImageSource dummy;
            // Requests color and front images and passes side_crop through as
            // crop_front_image_side, which switches both crops to the narrower, side-dependent
            // window.
            return GetImages<measureType>(fileIndex, menuIndex, out imageColor, out image3D_Front, out dummy, get_imageColor: true, get_image3D_Front: true, get_image3D_Side: false,side,cropTop, cropBottom,side_crop);
        }
        private void HorizontalScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            ScrollViewer scv = (ScrollViewer)sender;
            // Turns the vertical wheel into horizontal scrolling: a wheel-up delta of 120 moves
            // the offset 120 units left.
            scv.ScrollToHorizontalOffset(scv.HorizontalOffset - e.Delta);
            // Marking the event handled keeps the ScrollViewer and its parents from also scrolling
            // vertically.
            e.Handled = true;
        }

        /// <summary>
        /// 個視点画像取得
        /// </summary>
        /// <param name="imageColor"></param>
        /// <param name="image3D_Side"></param>
        /// <param name="image3D_Front"></param>
        /// <param name="get_imageColor"></param>
        /// <param name="get_image3D_Side"></param>
        /// <param name="get_image3D_Front"></param>
        /// <returns></returns>
        bool GetImages<measureType>(int fileIndex, int menuIndex, out System.Windows.Media.ImageSource imageColor, out System.Windows.Media.ImageSource image3D_Front, out System.Windows.Media.ImageSource image3D_Side, bool get_imageColor, bool get_image3D_Front, bool get_image3D_Side,Side side,int cropTop=0, int cropBottom=0, bool crop_front_image_side=false)
        {
            // Outputs are cleared first, so any early return (a stopped wait or an exception)
            // leaves null for images that were not produced.
            imageColor = null;
            image3D_Front = null;
            image3D_Side = null;
            long startFrame = 0;
            long endFrame = 0;

            // Every path is in the content folder of the measurement at fileIndex; the PNG files
            // are both the cache that is read and the target that is written.
            string path_color = System.IO.Path.Combine(_folderCoursePath_Content[fileIndex], "ImageColor1.png");
            string path_3dFront = System.IO.Path.Combine(_folderCoursePath_Content[fileIndex], "Image3D_Front.png");
            string path_3dSide = System.IO.Path.Combine(_folderCoursePath_Content[fileIndex], "Image3D_Side.png");
            string path_CourseResultControlInfo = System.IO.Path.Combine(_folderCoursePath_Content[fileIndex], "CourseResultControlInfo.info");
            string path_FileState = System.IO.Path.Combine(_folderCoursePath_Content[fileIndex], "FileState.info");

            // The cache is used only when FileState.info exists and _refreshScore is false; a
            // refresh request always forces regeneration.
            if (System.IO.File.Exists(path_FileState)&&!_refreshScore)
            {
                FileStateSave fiileState = new FileStateSave(path_FileState);
                startFrame = fiileState.fileStateInfo.Start_Frame;
                endFrame = fiileState.fileStateInfo.End_Frame;
                if (System.IO.File.Exists(path_CourseResultControlInfo))
                {
                    FileStateSave courseResultControlInfo = new FileStateSave(path_CourseResultControlInfo);
                    // The cached images are valid only if they were made for the same start and
                    // end frames as the current file state; CourseResultControlInfo.info records
                    // the frames used when they were captured.
                    if (startFrame == courseResultControlInfo.fileStateInfo.Start_Frame
                        && endFrame == courseResultControlInfo.fileStateInfo.End_Frame)
                    {
                        // Each of the three checks passes when its image was not requested or when
                        // its file exists, so every requested image must be on disk for the cache
                        // to be used.
                        if ((System.IO.File.Exists(path_color) && get_imageColor)
                            || !get_imageColor)
                        {
                            if ((System.IO.File.Exists(path_3dFront) && get_image3D_Front)
                                || !get_image3D_Front)
                            {
                                if ((System.IO.File.Exists(path_3dSide) && get_image3D_Side)
                                    || !get_image3D_Side)
                                {

                                    // Loads every existing cached file, including ones not
                                    // requested, so an output can be non-null even when its get_
                                    // flag was false.
                                    if (System.IO.File.Exists(path_color))
                                    {
                                        using (System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(path_color)) imageColor = (new BitMapTransform()).ToWpfBitmap(bmp);
                                    }
                                    if (System.IO.File.Exists(path_3dFront))
                                    {
                                        using (System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(path_3dFront)) image3D_Front = (new BitMapTransform()).ToWpfBitmap(bmp);
                                    }
                                    if (System.IO.File.Exists(path_3dSide))
                                    {
                                        using (System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(path_3dSide)) image3D_Side = (new BitMapTransform()).ToWpfBitmap(bmp);
                                    }
                                    // False tells the caller that cached images were used and
                                    // nothing was generated.
                                    return false;
                                }
                            }
                        }
                    }
                }
            }



            // A pending force-finish stops before any workspace state is touched; true is returned
            // with all outputs still null.
            if (_controlTime_ForceFinish)
            {
                return true;
            }
            // Waits until the first player exists and has its video loaded, checking the
            // force-finish flag every 10 ms.
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                if (WaitAndCheckFinalice()) { return true; }
            }
            // The workspace is reloaded when a different menu item is selected or when the active
            // measure control is not of measureType.
            if (CourseResultHelper.SelectedItem != menuIndex
                || MeasureHelper.measureControlPlay1 == null
                || MeasureHelper.measureControlPlay1.GetType() != typeof(measureType))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    // IsVideoCharged is cleared before the new file is selected, so the following
                    // wait loop blocks until the new video has actually loaded rather than seeing
                    // the old state.
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    CourseResultHelper.SelectedItem = menuIndex;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[fileIndex], CourseResultHelper.CourseResult_title);
                });

            }

            // Second wait, for the video selected just above; if no reselection happened it passes
            // at once.
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                if (WaitAndCheckFinalice()) { return true; }
    
            }
            // Even after reselection the measure control can still be of another type; then it is
            // loaded explicitly by type name.
            if (MeasureHelper.measureControlPlay1 == null
                || MeasureHelper.measureControlPlay1.GetType() != typeof(measureType))
            {

                string measure_name = typeof(measureType).Name;
                // Hip and knee measurements exist per side, so their names get the right or left
                // suffix from side; all other measure names are used unchanged.
                if (measure_name == "ADL運動機能計測_股関節" || measure_name== "ADL運動機能計測_膝関節")
                {
                    measure_name += side==Side.Right? "_右" :"_左";
                }

                Dispatcher.Invoke(() =>
                {
                    LogOut.WriteLine("注意！　必要の計測「"+ measure_name + "」が合ってない。開く。（データのコメントが空だかもしれない。）", LogOut.LogLevel.Normal);
                    // Charges the named measure control on the UI thread for the file currently
                    // playing in player 1.
                    MeasureHelper.Charge_MeasureControl(measure_name, WorkSpace.playFileName1, 1, "", true, false);
                });


            }
            // Analysis must be complete before any image is captured; this cast assumes the active
            // measure control derives from MeasureControlExtend.
            while (!((MeasureControlExtend)MeasureHelper.measureControlPlay1).IsAnalized)
            {
                if (WaitAndCheckFinalice()) { return true; }

            }

            // Lets pending messages be processed and gives the views a moment to update before the
            // view modes are changed.
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);

            try
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    // Player 1 is put into color mode and player 2 into 3D mode with camera angles
                    // 0 and 0, the front view that the front capture relies on.
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0,true);
                });
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);



                // Current tool panel settings are kept before mirroring, depth and bone display
                // are changed for capture; the finally block below restores them on every exit
                // from this try, early returns included.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);

                    //カラー画像
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
                });

                // A SelectedFrame of -1 means no frame is selected and the current frame is used;
                // otherwise capture waits until the player reports that exact frame.
                if (((MeasureControlExtend)MeasureHelper.measureControlPlay1).SelectedFrame != -1)
                {
                    WorkSpace.workSpace_playerControl1.GoToFrame(((MeasureControlExtend)MeasureHelper.measureControlPlay1).SelectedFrame);
                    while (WorkSapace_PlayerControl.NumFrameVideo1 != ((MeasureControlExtend)MeasureHelper.measureControlPlay1).SelectedFrame)
                    {
                        if (WaitAndCheckFinalice())
                        {
                            return true;
                        }
                    }
                }
                System.Windows.Forms.Application.DoEvents();
                // The longer 500 ms pause gives the views time to render the new frame before any
                // capture is requested.
                System.Threading.Thread.Sleep(500);


                if (get_imageColor)
                {
                    // Capture works by a flag handshake: both flags are set to request an image,
                    // and the loop waits until both read false again before VideoImage is read.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetVideoImage_Flag1 = true;
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish)
                        {
                            return true;
                        }
                    }

                    // A clone is taken so that later captures into the shared PrintDialog image do
                    // not affect this result.
                    System.Windows.Media.ImageSource imageColor_aux = PrintDialog.VideoImage.Clone();

                    // The width is split into quarters, or sixths for the side crop. Width 1200
                    // without side crop: 300 per part, x 300, width 600. With side crop: 200 per
                    // part; Left starts at 400 and Right at 200, both 600 wide.
                    int addLeft = (crop_front_image_side && side==Side.Left)? 2 : 1;
                    int addRight = crop_front_image_side ? 3 : 2;
                    int laftRightCropSize = (int)imageColor_aux.Width / (crop_front_image_side? 6:4);

                    // The color capture is converted from a DrawingImage to a bitmap source before
                    // cropping; the full height is kept.
                    imageColor_aux = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)imageColor_aux),
                        new System.Windows.Int32Rect(laftRightCropSize * addLeft, 0, (int)imageColor_aux.Width - laftRightCropSize * addRight, (int)imageColor_aux.Height));
                    imageColor = imageColor_aux;
                    // Freezing makes the image usable from threads other than the one that created
                    // it, which is needed because this method runs off the UI thread.
                    imageColor.Freeze();
                    Dispatcher.Invoke(() =>
                    {
                        // The cropped image is saved on the UI thread to the cache path, so the
                        // next call can reuse it while the frames still match.
                        ManageImage.SaveDrawingToFile(imageColor_aux, path_color, 1, false);
                    });
                }

                if (get_image3D_Front)
                {
                    // Front 3D capture uses the same flag handshake on player 2's 3D view.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice())
                        {
                            return true;
                        }
                    }

                    // The capture is requested a second time and only the result of this second
                    // request is kept.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice())
                        {
                            return true;
                        }
                    }
                    System.Windows.Media.ImageSource image3D_Front_aux = PrintDialog.Current3DImage2.Clone();


                    // The horizontal crop uses the same scheme as the color image, so both front
                    // images cover the same horizontal region.
                    int addLeft = (crop_front_image_side && side == Side.Left) ? 2 : 1;
                    int addRight = crop_front_image_side ? 3 : 2;
                    int laftRightCropSize = (int)image3D_Front_aux.Width / (crop_front_image_side ? 6 : 4);
                    // The height is split into tenths and cropTop/cropBottom count tenths: height
                    // 1000 with cropTop 1 and cropBottom 2 gives y 100 and height 700.
                    int topBottomCropSize = (int)image3D_Front_aux.Height / 10;

                    image3D_Front_aux =
                        new CroppedBitmap((BitmapImage)image3D_Front_aux,
                        new System.Windows.Int32Rect(laftRightCropSize * addLeft, topBottomCropSize * cropTop,
                         (int)image3D_Front_aux.Width - laftRightCropSize * addRight, (int)image3D_Front_aux.Height - topBottomCropSize * (cropTop + cropBottom)));
                    image3D_Front = image3D_Front_aux;
                    image3D_Front.Freeze();
                    Dispatcher.Invoke(() =>
                    {
                        ManageImage.SaveDrawingToFile(image3D_Front_aux, path_3dFront, 1, false);
                    });
                }

                if (get_image3D_Side)
                {
                    // The camera is turned to 270 degrees for the left side and 90 degrees for the
                    // right side so that the sagittal view faces the measured side.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                    {
                        if (side == Side.Left)
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0,true);
                        }
                        else
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0,true);
                        }
                    });

                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(100);

                    // As with the front image, the capture is requested twice after the rotation
                    // and only the second result is used.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice())
                        {
                            return true;
                        }
                    }

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice())
                        {
                            return true;
                        }
                    }
                    System.Windows.Media.ImageSource image3D_Side_aux = PrintDialog.Current3DImage2.Clone();

                    // Sixths of the width, always keeping half of it: width 1200 gives parts of
                    // 200; Left keeps x 200 to 800, Right keeps x 400 to 1000. Vertical crop
                    // follows the tenths rule used for the front image.
                    int laftRightCropSize = (int)image3D_Side_aux.Width / 6;
                    int topBottomCropSize = (int)image3D_Side_aux.Height / 10;
                    int addLeft = side == Side.Left ? 1 : 2;
                    image3D_Side_aux = new CroppedBitmap((BitmapImage)image3D_Side_aux,
                        new System.Windows.Int32Rect(laftRightCropSize * addLeft, topBottomCropSize * cropTop, (int)image3D_Side_aux.Width - laftRightCropSize * 3, (int)image3D_Side_aux.Height - topBottomCropSize * (cropTop + cropBottom)));
                    image3D_Side = image3D_Side_aux;
                    image3D_Side.Freeze();
                    Dispatcher.Invoke(() =>
                    {
                        ManageImage.SaveDrawingToFile(image3D_Side_aux, path_3dSide, 1, false);
                    });


                }
                try
                {
                    // Records the player's current start and end frames in
                    // CourseResultControlInfo.info, which the cache check compares against
                    // FileState.info on the next call; a failure here is only logged and the new
                    // images are still returned.
                    FileStateSave courseResultControlInfo = new FileStateSave(path_CourseResultControlInfo);
                    courseResultControlInfo.fileStateInfo.Start_Frame = (long)WorkSpace.workSpace_playerControl1.startFrame;
                    courseResultControlInfo.fileStateInfo.End_Frame = (long)WorkSpace.workSpace_playerControl1.endFrame;
                    courseResultControlInfo.Save();
                }
                catch (Exception e)
                {
                    LogOut.Write(e, LogOut.LogLevel.Normal);
                }
            }
            catch (Exception e)
            {
                // An exception during capture is logged, and outputs not yet assigned stay null;
                // true is still returned.
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
            finally
            {
                // Restores both views' tool panels after the earlier KeepValues calls, also when a
                // wait loop returned early because of force-finish.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                }));
            }

            // True means the images were generated now, or generation was attempted and failed.
            return true;
        }

        /// <summary>
        /// 歩行計測の多重描画画像を生成する
        /// </summary>
        /// <param name="wasGenerated"></param>
        /// <returns></returns>
        bool GetWalkMultiImages(int fileIndex, int menuIndex,bool wasGenerated,out System.Windows.Media.ImageSource imageMulti3D)
        {
            // Null is the result whenever nothing is loaded or captured.
            imageMulti3D = null;
            // When the caller reports the images as not to be generated, only the cached
            // multi-frame image is loaded, if it exists, and false is returned without touching
            // the workspace.
            if (!wasGenerated)
            {
                if (System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\ImageMultiFrame3D.png"))
                {
                    using (System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[fileIndex] + "\\ImageMultiFrame3D.png")) imageMulti3D = (new BitMapTransform()).ToWpfBitmap(bmp);
                }
                return false;
            }
            // Regeneration follows the same select, load and analyze sequence as GetImages, with
            // the measure type fixed to walking measurement.
            if (_controlTime_ForceFinish)
            {
                return true;
            }
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                if (WaitAndCheckFinalice()) { return true; }
  
            }
            // The walking measurement file is selected again when another item is active or the
            // measure control is not a walking measurement.
            if (CourseResultHelper.SelectedItem != menuIndex
                || MeasureHelper.measureControlPlay1 == null
                || MeasureHelper.measureControlPlay1.GetType() != typeof(ADL運動機能計測_歩行計測))
            {

                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    CourseResultHelper.SelectedItem = menuIndex;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[fileIndex], CourseResultHelper.CourseResult_title);
                });

            }
            // One combined loop waits for both the video load and the analysis; it assumes the
            // measure control derives from MeasureControlExtend.
            while (WorkSpace.workSpace_playerControl1 == null || (!WorkSpace.workSpace_playerControl1.IsVideoCharged || !((MeasureControlExtend)MeasureHelper.measureControlPlay1).IsAnalized))
            {
                if (WaitAndCheckFinalice()) { return true; }

            }

            try
            {
                // Only the 3D view's tool panel is kept and changed here, because only 3D images
                // are captured; the outer finally restores it.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                });

                // Fills _frameList with the frame number of each detected step; those frames are
                // the poses drawn into the multi-frame image.
                Get_FrameList();

                try
                {
                    for (int i = 0; i < _frameList.Count; i++)
                    {
                        long frame = (long)_frameList[i];
                        // The file name holds the player's start and end frames in N0 format (with
                        // group separators under cultures that use them, such as 12,345) and the
                        // step frame, so images from different frame ranges do not overwrite each
                        // other.
                        string image3D_fileName = "Image3D_" + WorkSpace.workSpace_playerControl1.startFrame.ToString("N0")
                                                             + "_" + WorkSpace.workSpace_playerControl1.endFrame.ToString("N0")
                                                             + "_" + frame.ToString() + ".png";
                        string image3D_filePath = System.IO.Path.Combine(_folderCoursePath_Content[fileIndex], image3D_fileName);

                        // Jumps to the step frame and waits until the player reports it before the
                        // pose is captured.
                        WorkSpace.workSpace_playerControl1.GoToFrame(frame);
                        while (WorkSapace_PlayerControl.NumFrameVideo1 != frame)
                        {
                            if (WaitAndCheckFinalice())
                            {
                                return true;
                            }
                        }
                        // The 500 ms pause gives the 3D view time to render the body at the new
                        // frame.
                        System.Threading.Thread.Sleep(500);

                        // Called before each step capture, while the 3D view shows the body at
                        // this step's frame.
                        OpenTK_Body.InitMultyPaintBody();
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            if (WaitAndCheckFinalice())
                            {
                                return true;
                            }
                        }

                        // Each single-step image is also taken from the second of two capture
                        // requests.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            if (WaitAndCheckFinalice())
                            {
                                return true;
                            }
                        }
                        System.Windows.Media.ImageSource dummy = PrintDialog.Current3DImage2.Clone();


                        // Cropping to the full rectangle keeps the size and makes the image a
                        // CroppedBitmap, the same kind of source as the other captures.
                        dummy = new CroppedBitmap((BitmapImage)dummy,
                        new System.Windows.Int32Rect(0, 0,
                         (int)dummy.Width, (int)dummy.Height));

                        // The image is appended and then frozen through index i, which is the item
                        // just added only when the list held no items before the loop.
                        _list_ImageSource_3D.Add(dummy);
                        _list_ImageSource_3D[i].Freeze();
                        // Saved on the UI thread under the per-frame file name built above.
                        Dispatcher.Invoke(() =>
                        {
                            System.Windows.Forms.Application.DoEvents();
                            ManageImage.SaveDrawingToFile(_list_ImageSource_3D[i], image3D_filePath, 1, false);
                        });
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                    // After all steps are captured, the collected poses are drawn together in one
                    // view; the numeric arguments are passed as they stand.
                    OpenTK_Body.DrawMultyPaintBody(20f, null, 30f, OpenTK_Body.Type_DrawMultyPaintBody_PlaneView.NO_USE);

                    // Zoom out by 15, then turn the camera to 90 degrees, the side view used for
                    // the combined image.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomOut(15);
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                    });

                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(500);

                    // After a 500 ms pause, zoom back in by 4 so the combined figure fills more of
                    // the frame.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomIn(4);
                    });
                    // The direction HUD is hidden so it does not appear in the captured combined
                    // image; finally shows it again.
                    HudDirectionControl.IsHide = true;

                    string imageMultyPaintBodyPath = "";
                    imageMultyPaintBodyPath = _folderCoursePath_Content[fileIndex] + "\\ImageMultiFrame3D.png";

                    System.Threading.Thread.Sleep(500);
                    HudDirectionControl.IsHide = true;
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice())
                        {
                            return true;
                        }
                    }

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice())
                        {
                            return true;
                        }
                    }
                    System.Windows.Media.ImageSource _3DImage = PrintDialog.Current3DImage2.Clone();
                    int crop_top, crop_left, crop_right;
                    // The vertical crop depends on AnkleToHead_cm: below 160 a quarter of the
                    // height is cut at top and bottom, otherwise a fifth. Height 1000 keeps 500 or
                    // 600 rows.
                    crop_top = ((ADL運動機能計測_歩行計測)MeasureHelper.measureControlPlay1).AnkleToHead_cm < 160 ? (int)_3DImage.Height / 4 : (int)_3DImage.Height / 5;
                    // Left and right each lose 1.05/11.5 of the width: width 1150 gives 105 per
                    // side, leaving 940.
                    crop_left = (int)((int)_3DImage.Width * 1.05 / 11.5);
                    crop_right = (int)((int)_3DImage.Width * 1.05 / 11.5);
                    _3DImage = new CroppedBitmap((BitmapImage)_3DImage,
                        new System.Windows.Int32Rect(crop_left, crop_top, (int)_3DImage.Width - (crop_left + crop_right), (int)_3DImage.Height - crop_top * 2));
                    imageMulti3D = _3DImage;
                    imageMulti3D.Freeze();
                    Dispatcher.Invoke(() =>
                    {
                        ManageImage.SaveDrawingToFile(_3DImage, imageMultyPaintBodyPath, 1, false);
                    });
                }
                catch (Exception e)
                {
                    LogOut.Write(e, LogOut.LogLevel.Normal);
                }
                finally
                {
                    // The multi-paint mode is always ended and the HUD shown again, including
                    // after a force-finish return inside the loop.
                    OpenTK_Body.EndMultyPaintBody();
                    HudDirectionControl.IsHide = false;
                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
            finally
            {
                // Restores the 3D tool panel values kept before capture, also on early returns.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                });
            }

            return true;
        }

        /// <summary>
        /// One polling step shared by every wait loop: sleeps 10 ms, lets pending messages be
        /// processed, then returns true when _controlTime_ForceFinish is set, which callers answer
        /// by returning true at once.
        /// </summary>
        bool WaitAndCheckFinalice()
        {
            System.Threading.Thread.Sleep(10);
            System.Windows.Forms.Application.DoEvents();
            if (_controlTime_ForceFinish)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends the step frames of the active walking measurement to _frameList without clearing
        /// it first.
        /// </summary>
        void Get_FrameList()
        {
            try
            {
                // Any exception, such as a measure control of another type, is swallowed, leaving
                // the frames added so far, so the multi-frame image can be made from fewer steps
                // or none.
                for (int index = 0; index < ((ADL運動機能計測_歩行計測)MeasureHelper.measureControlPlay1).stepsHelper.Count; index++)
                {
                    _frameList.Add(((ADL運動機能計測_歩行計測)MeasureHelper.measureControlPlay1).stepsHelper.Get(index).numFrame);
                }
            }
            catch { }
        }
    }
}
