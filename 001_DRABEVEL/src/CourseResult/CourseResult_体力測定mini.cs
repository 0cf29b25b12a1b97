/*
 * Builds the result sheet for a four-part course (normal walk, quick walk, right-leg and left-leg
 * standing), one exercise folder each in _folderCoursePath_Content. Window_Loaded fills the header
 * and QR code, then hands GenerateContent and PDF_AutoSave to the base class's
 * CommonGenerateContent. GenerateContent restores earlier values from CourseResult_Data.csv, then
 * handles each folder that has no SKIP file. It reloads cached PNGs when the folder's control
 * state is set; otherwise it drives the shared WorkSpace player to chosen frames, captures and
 * crops images, reads score.csv and marks the folder done. On closing, the header texts and
 * measurement values are written back to CourseResult_Data.csv.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using DRABEVEL.Lib;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Threading;
using DRABEVEL.Measure;
using DRABEVEL.CourseResult;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_体力測定mini.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_体力測定mini : CourseResult_Base
    {
        /// <summary>
        /// These four indices (0 to 3) pick the exercise folders from _folderCoursePath_Content;
        /// each section in GenerateContent runs only when the array is longer than its index and
        /// that folder has no SKIP file.
        /// </summary>
        Byte _exerciseNumber_Walk_Normal = 0;
        Byte _exerciseNumber_Walk_Quick = 1;
        Byte _exerciseNumber_OneLeg_Right = 2;
        Byte _exerciseNumber_OneLeg_Left = 3;

        /// <summary>
        /// The version is kept by the base class and written as the first data row by SaveIntoCsv.
        /// </summary>
        public CourseResult_体力測定mini(string folderCoursePath, byte version=1)
            : base(folderCoursePath, version)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded runs on the UI thread, so this Dispatcher.Invoke runs synchronously and the
        /// header is filled before CommonGenerateContent starts the content work.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string fileComment = "";
            this.Dispatcher.Invoke(
                new Action(() =>
                {
                    // GetComment comes from the base class; the result is cut down below before it
                    // is shown.
                    fileComment = GetComment();

                    string strTmpComment = "";
                    try
                    {
                        // Keeps only the text after the last ']': "[x]note" becomes "note". With
                        // no ']' LastIndexOf gives -1, so Remove(0, 0) keeps the whole string; a
                        // null comment throws and is caught as an empty comment.
                        strTmpComment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                        strTmpComment = strTmpComment.Replace("\\r\\n?|\\n", "");
                    }
                    catch
                    {
                        strTmpComment = "";
                    }
                    fileComment = strTmpComment;
                    txt_Comment.Text = fileComment;

                    txt_PatientCode.Text = "コードNo " + WorkSpace.myPatient.Code;

                    // Falls back to the fixed course name when the course XML can't be read or has
                    // no courseInfo.
                    MenuCourseXml tmp_MenuCourseXml = CourseResultHelper.Get_CourseXmlInfo(_folderCoursePath);
                    txt_CourseName.Text = (tmp_MenuCourseXml == null || tmp_MenuCourseXml.courseInfo == null) ? "体力測定Mini" : tmp_MenuCourseXml.courseInfo.CourseName;

                    string strTempName = "";
                    try
                    {
                        // The timestamp is taken from the first 14 characters of the course folder
                        // name; a shorter name makes Substring throw, which leaves the name empty
                        // and shows the dash placeholder.
                        strTempName = Path.GetFileName(_folderCoursePath).Substring(0, 14);
                    }
                    catch
                    {
                        strTempName = "";
                    }

                    if (strTempName != "")
                    {
                        // Reads characters 0–3, 4–5 and 6–7 as year, month and day, and 9–10 and
                        // 12–13 as hour and minute; the characters at 8 and 11 are skipped as
                        // separators.
                        txt_Date.Text = "計測日時　" + strTempName.Substring(0, 4) + "/" + strTempName.Substring(4, 2) + "/" + strTempName.Substring(6, 2) + " " + strTempName.Substring(9, 2) + ":" + strTempName.Substring(12, 2);
                    }
                    else
                    {
                        txt_Date.Text = "計測日時　ー/ー/ー";
                    }

                    // The QR payload is built from the patient code and the course folder name,
                    // then rendered as the image on the sheet.
                    string strInfo = QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(_folderCoursePath));
                    ImageSource tmp = QR_Reader_Helper.GenerateQRCode(strInfo);
                    img_QR.Source = tmp;
                }
                )
            );

            //↓ 共通の子スレッドで実行したい処理
            CommonGenerateContent(GenerateContent, PDF_AutoSave);
        }

        /// <summary>
        /// Saves the displayed values before the base close logic runs, so LoadFromCsv can restore
        /// them when this course is opened again, including exercises whose results come from
        /// cache.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            SaveIntoCsv(_folderCoursePath);
            base.OnClosing(e);
        }

        //下部
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Only the vertical sheet grid is printed; grid1 and the list go to the base
            // CommonPrint.
            List<Visual> tmp_gridToPrintList = new List<Visual>();
            tmp_gridToPrintList.Add((Visual)gridToPrint_Vertical);
            CommonPrint(grid1, tmp_gridToPrintList, true);
        }

        /// <summary>
        /// Every control update is sent through Dispatcher.Invoke while the Generate_* helpers
        /// block in polling loops. A section copies its texts only when its helper returns true; on
        /// false (cached folder) the values loaded from CourseResult_Data.csv stay on screen.
        /// Images are assigned in both cases, and a null image clears its control.
        /// </summary>
        private void GenerateContent()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Loading saved values first means skipped or cached exercises still show their
                // last results.
                LoadFromCsv(_folderCoursePath);
            }
            ));

            #region 歩行計測
            //歩行正常
            if (_folderCoursePath_Content.Length > _exerciseNumber_Walk_Normal && !File.Exists(_folderCoursePath_Content[_exerciseNumber_Walk_Normal] + "\\" + "SKIP"))
            {
                string time_Walk;
                string averageLeft_StrideLength_Walk;
                string averageRight_StrideLength_Walk;
                string average_Speed_Walk;
                List<long> frameList_Walk;

                ImageSource imageSource_Color1_Walk = null;
                ImageSource imageSource_Color2_Walk = null;
                ImageSource imageSource_3D1_Walk = null;
                ImageSource imageSource_3D2_Walk = null;

                // False here means the folder was processed before: the image outputs are the PNG
                // files saved then, or null where a file is missing, and the texts keep the values
                // loaded from CSV.
                if (Generate_WalkResult(_exerciseNumber_Walk_Normal,
                    out time_Walk, out averageLeft_StrideLength_Walk, out averageRight_StrideLength_Walk, out average_Speed_Walk, out frameList_Walk,
                    out imageSource_Color1_Walk, out imageSource_Color2_Walk, out imageSource_3D1_Walk, out imageSource_3D2_Walk))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        txt_WalkNormal_Time.Text = time_Walk;
                        txt_WalkNormal_StrideLength_Left.Text = averageLeft_StrideLength_Walk;
                        txt_WalkNormal_StrideLength_Right.Text = averageRight_StrideLength_Walk;
                        txt_WalkNormal_Speed.Text = average_Speed_Walk;
                        System.Windows.Forms.Application.DoEvents();
                    }
                    ));
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Tests the file on disk rather than the variable: the second color capture is
                    // shown when ImageColor2.png exists, which a fresh run writes only if it
                    // captured a second frame; otherwise the first capture is used.
                    if (File.Exists(_folderCoursePath_Content[_exerciseNumber_Walk_Normal] + "\\" + "ImageColor2.png"))
                    {
                        img_Walk_Color.Source = imageSource_Color2_Walk;
                    }
                    else
                    {
                        img_Walk_Color.Source = imageSource_Color1_Walk;
                    }
                    // Either 3D image can be null if its capture or file is missing, which clears
                    // that image control.
                    img_WalkNormal_1.Source = imageSource_3D1_Walk;
                    img_WalkNormal_2.Source = imageSource_3D2_Walk;
                    System.Windows.Forms.Application.DoEvents();
                }
                ));

            }

            //歩行最大速度
            if (_folderCoursePath_Content.Length > _exerciseNumber_Walk_Quick && !File.Exists(_folderCoursePath_Content[_exerciseNumber_Walk_Quick] + "\\" + "SKIP"))
            {
                string time_Walk;
                string averageLeft_StrideLength_Walk;
                string averageRight_StrideLength_Walk;
                string average_Speed_Walk;
                List<long> frameList_Walk;

                ImageSource imageSource_Color = null;
                ImageSource imageSource_Color1_Walk = null;
                ImageSource imageSource_3D1_Walk = null;
                ImageSource imageSource_3D2_Walk = null;

                // Same flow as the normal walk with the quick-walk folder index; the texts go to
                // the WalkQuick fields.
                if (Generate_WalkResult(_exerciseNumber_Walk_Quick,
                    out time_Walk, out averageLeft_StrideLength_Walk, out averageRight_StrideLength_Walk, out average_Speed_Walk, out frameList_Walk,
                    out imageSource_Color1_Walk, out imageSource_Color, out imageSource_3D1_Walk, out imageSource_3D2_Walk))
                {

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        txt_WalkQuick_Time.Text = time_Walk;
                        txt_WalkQuick_StrideLength_Left.Text = averageLeft_StrideLength_Walk;
                        txt_WalkQuick_StrideLength_Right.Text = averageRight_StrideLength_Walk;
                        txt_WalkQuick_Speed.Text = average_Speed_Walk;
                        System.Windows.Forms.Application.DoEvents();
                    }
                    ));
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Only the two 3D captures are placed for the quick walk.
                    img_WalkQuick_1.Source = imageSource_3D1_Walk;
                    img_WalkQuick_2.Source = imageSource_3D2_Walk;
                    System.Windows.Forms.Application.DoEvents();
                }
                ));
            }
            #endregion

            #region 片足立ちテスト

            //右足立ち
            if (_folderCoursePath_Content.Length > _exerciseNumber_OneLeg_Right && !File.Exists(_folderCoursePath_Content[_exerciseNumber_OneLeg_Right] + "\\" + "SKIP"))
            {
                string time_OneLegRight;
                string spineMaxR_OneLegRight;
                string spineMaxL_OneLegRight;
                ImageSource image_OneLegRight;
                // Both one-leg sections share Generate_OneLegResult and differ only in folder
                // index and target controls.
                if (Generate_OneLegResult((Byte)_exerciseNumber_OneLeg_Right,
                    out time_OneLegRight, out spineMaxR_OneLegRight, out spineMaxL_OneLegRight, out image_OneLegRight))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        txt_OnleLegRight_Time.Text = time_OneLegRight;
                        txt_OnleLegRight_SpineRight.Text = spineMaxR_OneLegRight;
                        txt_OnleLegRight_SpineLeft.Text = spineMaxL_OneLegRight;
                        System.Windows.Forms.Application.DoEvents();
                    }
                    ));
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The image is assigned even when the helper returned false, so the cached
                    // resultImage.png is shown.
                    img_OnleLegRight_Color.Source = image_OneLegRight;
                    System.Windows.Forms.Application.DoEvents();
                }
                ));
            }

            //左足立ち
            if (_folderCoursePath_Content.Length > _exerciseNumber_OneLeg_Left && !File.Exists(_folderCoursePath_Content[_exerciseNumber_OneLeg_Left] + "\\" + "SKIP"))
            {
                string time_OneLegLeft;
                string spineMaxR_OneLegLeft;
                string spineMaxL_OneLegLeft;
                ImageSource image_OneLegLeft;
                if (Generate_OneLegResult((Byte)_exerciseNumber_OneLeg_Left,
                    out time_OneLegLeft, out spineMaxR_OneLegLeft, out spineMaxL_OneLegLeft, out image_OneLegLeft))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        txt_OnleLegLeft_Time.Text = time_OneLegLeft;
                        txt_OnleLegLeft_SpineRight.Text = spineMaxR_OneLegLeft;
                        txt_OnleLegLeft_SpineLeft.Text = spineMaxL_OneLegLeft;
                        System.Windows.Forms.Application.DoEvents();
                    }
                    ));
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    img_OnleLegLeft_Color.Source = image_OneLegLeft;
                    System.Windows.Forms.Application.DoEvents();
                }
                ));
            }

            #endregion

            // Pumps pending messages and pauses 10 ms before handing control back to the caller.
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(10);
        }

        /// <summary>
        /// Builds the PDF only when Check_PdfOutputControlInfo allows it for these exercise
        /// folders. The PDF is built on the UI thread, then recorded with
        /// Save_PdfOutputControlInfo. The list holds the same vertical grid used for printing.
        /// </summary>
        private void PDF_AutoSave()
        {
            if (CourseResultHelper.Check_PdfOutputControlInfo(_folderCoursePath_Content))
            {
                List<Visual> tmp_gridToPrintList = new List<Visual>();
                tmp_gridToPrintList.Add((Visual)gridToPrint_Vertical);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    CourseResultHelper.CreateCoursePDF(tmp_gridToPrintList, isDispAni: false);
                }));

                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }

        /// <summary>
        /// Produces the time, stride and speed texts plus up to four images for one walk folder. It
        /// returns false when the folder's control state marks it as done; then only the saved PNGs
        /// are loaded. True covers both a completed live run and an early exit on
        /// _controlTime_ForceFinish, which leaves the placeholder texts set at the top.
        /// </summary>
        private bool Generate_WalkResult(int numExercise,
            out string time, out string averageLeft_StrideLength, out string averageRight_StrideLength, out string average_Speed, out List<long> frameList,
            out ImageSource imageSource_Color1, out ImageSource imageSource_Color2, out ImageSource imageSource_3D1, out ImageSource imageSource_3D2)
        {
            frameList = new List<long>();

            imageSource_3D1 = null;
            imageSource_3D2 = null;
            imageSource_Color1 = null;
            imageSource_Color2 = null;
            averageLeft_StrideLength = "__cm";
            averageRight_StrideLength = "__cm";
            // TryFindResource returns null for a missing key, and ?. keeps the placeholder as null
            // instead of throwing.
            average_Speed = System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SpeedDefault")?.ToString();

            time = System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SecondDefault")?.ToString();

            // A set control state means an earlier run already captured this folder, so the player
            // is never touched and the images come from its PNG files.
            if (Check_ControlFileState(_folderCoursePath_Content[numExercise]))
            {
                //カラー画像生成
                if (File.Exists(_folderCoursePath_Content[numExercise] + "\\" + "ImageColor1.png"))
                {
                    // Each image is loaded through System.Drawing and converted to a WPF source; a
                    // missing file leaves that output null.
                    imageSource_Color1 = new BitMapTransform().ToWpfBitmap((Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\" + "ImageColor1.png"));
                }

                if (File.Exists(_folderCoursePath_Content[numExercise] + "\\" + "ImageColor2.png"))
                {
                    imageSource_Color2 = new BitMapTransform().ToWpfBitmap((Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\" + "ImageColor2.png"));
                }

                //3D画像生成
                if (File.Exists(_folderCoursePath_Content[numExercise] + "\\" + "Image3D1.png"))
                {
                    imageSource_3D1 = new BitMapTransform().ToWpfBitmap((Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\" + "Image3D1.png"));
                }
                if (File.Exists(_folderCoursePath_Content[numExercise] + "\\" + "Image3D2.png"))
                {
                    imageSource_3D2 = new BitMapTransform().ToWpfBitmap((Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\" + "Image3D2.png"));
                }
                // False tells GenerateContent not to overwrite the texts restored from
                // CourseResult_Data.csv.
                return false;
            }

            // The force-finish flag is checked before and inside every wait; returning true makes
            // the caller show the current, still placeholder, texts.
            if (_controlTime_ForceFinish) { return true; }

            // Polls every 10 ms, pumping messages, until the shared player exists and reports a
            // loaded video.
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (_controlTime_ForceFinish) { return true; }
            }

            WorkSpace.myWorkSpace.Dispatcher.Invoke(new System.Action(() =>
            {
                // Clears the loaded flag, then asks the menu to load this folder only if another
                // exercise is selected or the current measure control isn't a 歩行計測. The next loop
                // waits for the flag to become true again.
                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                if (CourseResultHelper.SelectedItem != numExercise || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(歩行計測))
                {
                    CourseResultHelper.SelectedItem = numExercise;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                }
            }
            ));

            // Same wait as above, now for the video of this folder.
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (_controlTime_ForceFinish) { return true; }
            }

            // Waits for the walk control's analysis to finish, because its EndTime and StartTime
            // are read at the end of this method.
            while (MeasureHelper.measureControlPlay1 == null || !((歩行計測)MeasureHelper.measureControlPlay1).IsAnalized)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (_controlTime_ForceFinish) { return true; }
            }

            // Keeps a local reference so the capture loop steps the same player instance.
            WorkSapace_PlayerControl tmp_playerControl = WorkSpace.workSpace_playerControl1;

            // These shared WorkSpace link flags are set here and are not reset before the method
            // returns.
            WorkSpace.LinkModo = true;
            WorkSpace.numLinkModo = 1;

            // Reads stride lengths and the step frame list from score.csv. The speed string it
            // returns lands in distance_Walk_1_2; average_Speed is instead computed from the
            // elapsed time at the end.
            Get_ResultTable_Walk(numExercise, false, out averageLeft_StrideLength, out averageRight_StrideLength, out string distance_Walk_1_2, out frameList);

            WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                // Shows view 1 in color and view 2 in 3D; the 500 ms pause below comes before the
                // tool panel settings are changed.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
            }
            ));


            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(500);

            // Each view's tool panel settings are saved with ToolPanel_KeepValues before being
            // changed; the finally block restores them with ToolPanel_RestoreValues even when a
            // capture throws.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
            {
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_GuideLineSelect(false);

                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();

                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);

                //矢状面のみ
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);

            }
            ));

            {
                try
                {
                    int colorCount = 0;
                    int startPoint = 0;

                    // Picks at most two neighbouring entries near the end of frameList. With 7
                    // frames, maxPoint 6 drops by 2 to 4, so indices 3 and 4 are captured. With 4
                    // frames, maxPoint 3 becomes 2, giving indices 1 and 2. With 2 frames the
                    // range is 0 to 1, with 1 frame only index 0, and with none the loop doesn't
                    // run.
                    int maxPoint = frameList.Count - 1;
                    if (maxPoint > 1)
                    {
                        if (maxPoint > 7)
                        {
                            maxPoint -= 3;
                        }
                        else if (maxPoint > 5)
                        {
                            maxPoint -= 2;
                        }
                        else
                        {
                            maxPoint -= 1;
                        }

                        startPoint = maxPoint - 1;
                    }

                    for (int z = startPoint; z <= maxPoint; z++)
                    {
                        long tmp_frameNum = frameList[z];

                        string imageColor_filePath = "";
                        string image3D_filePath = "";

                        // The first captured frame goes to the *1.png files and the second to the
                        // *2.png files, the same names reloaded when the control state is set.
                        if (colorCount == 0)
                        {
                            imageColor_filePath = _folderCoursePath_Content[numExercise] + "\\ImageColor1.png";
                            image3D_filePath = _folderCoursePath_Content[numExercise] + "\\Image3D1.png";
                        }
                        else 
                        {
                            imageColor_filePath = _folderCoursePath_Content[numExercise] + "\\ImageColor2.png";
                            image3D_filePath = _folderCoursePath_Content[numExercise] + "\\Image3D2.png";
                        }

                        // Moves the player, then polls the static NumFrameVideo1 until it reports
                        // the requested frame; only a force-finish ends the wait if it never
                        // matches.
                        tmp_playerControl.GoToFrame(tmp_frameNum);
                        while (WorkSapace_PlayerControl.NumFrameVideo1 != tmp_frameNum)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (_controlTime_ForceFinish) { return true; }
                        }

                        Thread.Sleep(500);

                        //カラー
                        PrintDialog.GetImage_Flag = true;
                        // Setting GetImage_Flag and GetVideoImage_Flag1 requests a color frame
                        // grab; the loop waits until both are cleared, after which VideoImage
                        // holds the result.
                        PrintDialog.GetVideoImage_Flag1 = true;
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (_controlTime_ForceFinish) { return true; }
                        }

                        // Clones the shared VideoImage so later grabs don't change the image kept
                        // here.
                        ImageSource tmp_VideoImage = PrintDialog.VideoImage.Clone();

                        // Crops a quarter of the width from each side and keeps the middle half: a
                        // 1920-pixel-wide frame gives cutSize 480 and a 960-pixel-wide region
                        // starting at x = 480.
                        int cutSize = (int)(tmp_VideoImage.Width / 4);
                        tmp_VideoImage = new CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)tmp_VideoImage), new Int32Rect(cutSize, 0, (int)tmp_VideoImage.Width - (cutSize * 2), (int)tmp_VideoImage.Height));

                        if (colorCount == 0)
                        {
                            imageSource_Color1 = tmp_VideoImage;
                            // Freezing lets the image be used from another thread, such as the UI
                            // thread that displays it.
                            imageSource_Color1.Freeze();
                        }
                        else 
                        {
                            imageSource_Color2 = tmp_VideoImage;
                            imageSource_Color2.Freeze();
                        }

                        //3D

                        PrintDialog.GetImage_Flag = true;
                        // Requests a 3D view grab the same way; Current3DImage2 holds the result
                        // once both flags are cleared.
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (_controlTime_ForceFinish) { return true; }
                        }

                        // The 3D grab is requested a second time, and only the image present after
                        // this second round is kept.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (_controlTime_ForceFinish) { return true; }
                        }

                        // The 3D result is cast to BitmapImage for cropping, whereas the color
                        // result was a DrawingImage converted through ManageImage.ToBitmapSource.
                        ImageSource _3DImage = (ImageSource)PrintDialog.Current3DImage2.Clone();

                        cutSize = (int)(_3DImage.Width / 4);
                        _3DImage = new CroppedBitmap((BitmapImage)_3DImage, new Int32Rect(cutSize, 0, (int)_3DImage.Width - (cutSize * 2), (int)_3DImage.Height));

                        if (colorCount == 0)
                        {
                            imageSource_3D1 = _3DImage;
                            imageSource_3D1.Freeze();
                        }
                        else
                        {
                            imageSource_3D2 = _3DImage;
                            imageSource_3D2.Freeze();
                        }

                        // Both captures are saved on the UI thread to the *1 or *2 paths chosen
                        // above, so a later load with the control state set can reload them.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            ManageImage.SaveDrawingToFile(tmp_VideoImage, imageColor_filePath, 1, false);
                            ManageImage.SaveDrawingToFile(_3DImage, image3D_filePath, 1, false);

                        }));

                        colorCount += 1;

                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(100);

                    }

                }
                catch (Exception e)
                {
                    // A capture error is logged and ends the loop, leaving later image outputs
                    // null. The method still goes on to compute the time and mark the folder as
                    // done.
                    LogOut.Write(e, LogOut.LogLevel.Normal);
                }
                finally
                {
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    }));
                }
            }
            // Checked after the tool panels are restored, so an abort inside the loop still runs
            // the finally block first.
            if (_controlTime_ForceFinish) { return true; }

            // Elapsed time comes from the walk control's start and end; for 4.0 s the text is
            // "4.0" plus the seconds suffix resource.
            TimeSpan tmp_time = ((歩行計測)MeasureHelper.measureControlPlay1).EndTime - ((歩行計測)MeasureHelper.measureControlPlay1).StartTime;
            time = tmp_time.TotalSeconds.ToString("N1") + System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Second")?.ToString();

            // Treats the course as 5.0 m. For 4.0 s: 5.0 / 4.0 = 1.25 m/s, times 3.6 = 4.5 km/h,
            // shown as "4.5km/h (1.25m/s)".
            Double tmp_Speed = 5.0D / tmp_time.TotalSeconds;
            Double tmp_kmh = tmp_Speed * 3.6D;
            average_Speed = tmp_kmh.ToString("N1") + "km/h (" + tmp_Speed.ToString("N2") + "m/s)";

            // The folder is marked done only here, so an early force-finish return leaves it
            // unmarked and the next load repeats the capture.
            Save_ControlFileState(_folderCoursePath_Content[numExercise]);
            return true;
        }

        /// <summary>
        /// Scans the folder's score.csv for labelled average rows and for step frames. isTUG only
        /// changes the stride scale. On any error, such as a bad folder or a non-numeric frame
        /// cell, it logs and keeps whatever outputs were set before the exception.
        /// </summary>
        private void Get_ResultTable_Walk(int numExercise, bool isTUG, out string averageLeft_StrideLength, out string averageRight_StrideLength, out string average_Speed,out List<long> frameList)
        {
            string filePath_scoreCsv = null;

            // Stride values are multiplied by 1 when TAKCooperation.IsEnabled and not TUG,
            // otherwise by 100. For example, 0.55 × 100 gives "55cm", while 55 × 1 also gives
            // "55cm".
            int tmp_Offset = (TAKCooperation.IsEnabled && isTUG == false) ? 1 : 100;

            frameList = new List<long>();
            averageLeft_StrideLength = "__cm";
            averageRight_StrideLength = "__cm";
            average_Speed = "＿km/h (＿m/s)";

            try
            {
                frameList = new List<long>();

                #region scoreCsvを対象ファイルフォルダから探し取得
                if (_folderCoursePath_Content.Length >= 1 )
                {
                    // Takes the first file, in Directory.GetFiles order, whose path contains
                    // "score.csv" and not ".Bak"; with no match the placeholders stay.
                    string folderPath = _folderCoursePath_Content[numExercise];
                    string[] tmp_files = Directory.GetFiles(folderPath);
                    foreach (string tmp_file in tmp_files)
                    {
                        if (tmp_file.Contains("score.csv") && tmp_file.Contains(".Bak") == false)
                        {
                            filePath_scoreCsv = tmp_file;
                            break;
                        }
                    }
                }
                #endregion

                #region 歩幅及び歩数取得
                if (filePath_scoreCsv != null && File.Exists(filePath_scoreCsv))
                {
                    CsvFileReader reader = new CsvFileReader(filePath_scoreCsv);
                    CsvRow tmpRow = new CsvRow();
                    reader.ReadRow(tmpRow);                     //と置き
                    decimal tmpNum = 0;
                    int rowCount = 0;
                    double tmp_TrueSpeed;
                    // Each data row is tested twice: by its label in column 0 for the averages,
                    // and by its position for the frame list.
                    while (reader.ReadRow(tmpRow))
                    {
                        switch (tmpRow[0])
                        {
                            case "Left_Average":
                                // A cell that doesn't parse leaves the "__cm" placeholder in
                                // place.
                                if (double.TryParse(tmpRow[1], out double averageLeft))
                                {
                                    averageLeft_StrideLength = string.Format("{0:N0}cm", averageLeft * tmp_Offset);
                                }
                                break;
                            case "Right_Average":
                                if (double.TryParse(tmpRow[1], out double averageRight))
                                {
                                    averageRight_StrideLength = string.Format("{0:N0}cm", averageRight * tmp_Offset);
                                }
                                break;
                            case "Total_Average":
                                // The speed for the Total_Average row is read from column 3, not
                                // column 1.
                                if (double.TryParse(tmpRow[3], out double averageSpeed))
                                {
                                    // A zero speed keeps the placeholder text.
                                    if (averageSpeed != 0)
                                    {
                                        // Divides by 60 to get m/s: 72 becomes 1.2 m/s, times 3.6
                                        // gives 4.32 km/h, shown as "4.3km/h (1.20m/s)".
                                        tmp_TrueSpeed = averageSpeed / 60.0D;
                                        Double tmp_kmh = tmp_TrueSpeed * 3.6D;
                                        average_Speed = tmp_kmh.ToString("N1") + "km/h (" + tmp_TrueSpeed.ToString("N2") + "m/s)";
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        // Data rows with index 3 to 9 (the header is not counted) add column 4 to
                        // frameList when their first cell is non-empty, so the list holds at most
                        // seven frames. decimal.Parse accepts fractions, which the long cast
                        // truncates: 12.7 becomes 12.
                        switch (rowCount)
                        {
                            case 3:
                                if (tmpRow[0] != "")
                                {
                                    tmpNum = decimal.Parse(tmpRow[4]);
                                    frameList.Add((long)tmpNum);
                                }
                                break;
                            case 4:
                                if (tmpRow[0] != "")
                                {
                                    tmpNum = decimal.Parse(tmpRow[4]);
                                    frameList.Add((long)tmpNum);
                                }
                                break;
                            case 5:
                                if (tmpRow[0] != "")
                                {
                                    tmpNum = decimal.Parse(tmpRow[4]);
                                    frameList.Add((long)tmpNum);
                                }
                                break;
                            case 6:
                                if (tmpRow[0] != "")
                                {
                                    tmpNum = decimal.Parse(tmpRow[4]);
                                    frameList.Add((long)tmpNum);
                                }
                                break;
                            case 7:
                                if (tmpRow[0] != "")
                                {
                                    tmpNum = decimal.Parse(tmpRow[4]);
                                    frameList.Add((long)tmpNum);
                                }
                                break;
                            case 8:
                                if (tmpRow[0] != "")
                                {
                                    tmpNum = decimal.Parse(tmpRow[4]);
                                    frameList.Add((long)tmpNum);
                                }
                                break;
                            case 9:
                                if (tmpRow[0] != "")
                                {
                                    tmpNum = decimal.Parse(tmpRow[4]);
                                    frameList.Add((long)tmpNum);
                                }
                                break;
                            default:
                                break;
                        }
                        rowCount += 1;
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }

            return;
        }

        /// <summary>
        /// Produces the time, both trunk lean maxima and one color image for a one-leg folder, with
        /// the same return convention as Generate_WalkResult: false for a cached folder whose
        /// resultImage.png is reloaded, true otherwise. Errors in either branch are logged and
        /// return true, so the caller shows whatever texts were set before the failure.
        /// </summary>
        private bool Generate_OneLegResult(
            int numExercise,
            out string time, out string spineMaxR, out string spineMaxL, out ImageSource imageAux)
        {
            imageAux = null;
            time = System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SecondDefault")?.ToString();
            // These placeholders remain when score.csv lacks the matching labels.
            spineMaxR = "_.__°";
            spineMaxL = "_.__°";

            try
            {
                // Cached folder: only resultImage.png is reloaded, and false keeps the
                // CSV-restored texts.
                if (Check_ControlFileState(_folderCoursePath_Content[numExercise]))
                {
                    //画像イメージ作成
                    if (File.Exists(_folderCoursePath_Content[numExercise] + "\\" + "resultImage.png"))
                    {
                        imageAux = new BitMapTransform().ToWpfBitmap((Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\" + "resultImage.png"));
                    }
                    
                    return false;
                }

                // Same force-finish exit as the walk path; true makes the caller show the
                // placeholders.
                if (_controlTime_ForceFinish) { return true; }

                try
                {
                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish) { return true; }
                    }

                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // Same reload rule as the walk path, but it checks for a 片足立ち control.
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        if (CourseResultHelper.SelectedItem != numExercise || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(片足立ち))
                        {
                            CourseResultHelper.SelectedItem = numExercise;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                        }
                    }
                    ));

                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish) { return true; }
                    }

                    // Waits for the one-leg analysis, which supplies MaxAngleFrame here and the
                    // start and end times below.
                    while (MeasureHelper.measureControlPlay1 == null || !((片足立ち)MeasureHelper.measureControlPlay1).IsAnalized)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish) { return true; }
                    }

                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        // The frame of the largest angle is chosen for the image.
                        long targetFrame = ((片足立ち)MeasureHelper.measureControlPlay1).MaxAngleFrame;

                        // Clamped to the player's startFrame: a MaxAngleFrame of 10 with
                        // startFrame 30 goes to frame 30.
                        targetFrame = Math.Max(targetFrame, WorkSpace.workSpace_playerControl1.startFrame);

                        // GoToFrame runs on the player's own dispatcher; the loop below then polls
                        // NumFrame until it equals the target.
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(targetFrame);
                        }));

                        while (WorkSpace.workSpace_playerControl1.NumFrame != targetFrame)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (_controlTime_ForceFinish) { return true; }
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);

                    // Pauses after the tool panel changes before the grab is requested.
                    Thread.Sleep(500);

                    // GetImage_Flag is set here, while GetVideoImage_Flag1 is set on the workspace
                    // thread only after view 1 is switched to color, so the grab sees the color
                    // view.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                        Thread.Sleep(10);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }
                    ));

                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish) { return true; }
                    }

                    // Clones the shared VideoImage before cropping, as in the walk capture.
                    imageAux = PrintDialog.VideoImage.Clone();

                    // Same middle-half crop as the walk captures: a quarter of the width is
                    // removed on each side.
                    int cutSize = (int)(imageAux.Width / 4);
                    imageAux = new CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)imageAux), new Int32Rect(cutSize, 0, (int)imageAux.Width - (cutSize * 2), (int)imageAux.Height));
                    imageAux.Freeze();

                    //更新不要ファイル
                    if (imageAux != null)
                    {
                        // A local copy is handed to the dispatcher lambda.
                        ImageSource tmpImage = imageAux;

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Saved as resultImage.png, the file the cached branch reloads.
                            ManageImage.SaveDrawingToFile(tmpImage, _folderCoursePath_Content[numExercise] + "\\resultImage.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    // Checked after the tool panels are restored, so an abort here leaves the view
                    // settings as they were.
                    if (_controlTime_ForceFinish) { return true; }

                    string filePath_scoreCsv = null;
                    #region scoreCsvを対象ファイルフォルダから探し取得
                    if (_folderCoursePath_Content.Length >= 1 )
                    {
                        string[] tmp_files = Directory.GetFiles(_folderCoursePath_Content[numExercise]);
                        foreach (string tmp_file in tmp_files)
                        {
                            if (tmp_file.Contains("score.csv") && tmp_file.Contains(".Bak") == false)
                            {
                                filePath_scoreCsv = tmp_file;
                                break;
                            }
                        }
                    }
                    #endregion

                    #region 体幹最大右傾左傾最大取得
                    // Copies the raw cell text after the label with a degree sign added; the text
                    // isn't parsed, so any content is shown as it stands.
                    if (filePath_scoreCsv != null && File.Exists(filePath_scoreCsv))
                    {
                        CsvFileReader reader = new CsvFileReader(filePath_scoreCsv);
                        CsvRow tmpRow = new CsvRow();
                        reader.ReadRow(tmpRow);                     //と置き
                        while (reader.ReadRow(tmpRow))
                        {
                            switch (tmpRow[0])
                            {
                                case "体幹_前額面_最大右":
                                    spineMaxR = tmpRow[1] + "°";
                                    break;
                                case "体幹_前額面_最大左":
                                    spineMaxL = tmpRow[1] + "°";
                                    break;
                            }
                        }

                    }
                    #endregion

                }
                catch (Exception ex)
                {
                    LogOut.Write(ex, LogOut.LogLevel.Normal);
                    // Returns true after logging, so GenerateContent shows the texts as they
                    // stood, for example values read from score.csv with the default time.
                    return true;
                }


                // The time comes from the one-leg control's start and end, formatted like the walk
                // time.
                TimeSpan tmp_time = ((片足立ち)MeasureHelper.measureControlPlay1).EndTime - ((片足立ち)MeasureHelper.measureControlPlay1).StartTime;
                time = tmp_time.TotalSeconds.ToString("N1") + System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Second")?.ToString();

                // Marks the folder done only after a complete live run.
                Save_ControlFileState(_folderCoursePath_Content[numExercise]);

                return true;
            }
            catch (Exception e)
            {
                // Catches errors outside the inner try, such as a failing image load in the cached
                // branch; it then returns true, so placeholder texts replace the restored ones.
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }

            return true;
        }

        /// <summary>
        /// Rewrites CourseResult_Data.csv from scratch as a two-column Data/Value table. The first
        /// cell of each row is the key that LoadFromCsv matches, so renaming a key here needs the
        /// same change there.
        /// </summary>
        private void SaveIntoCsv(string folderPath)
        {
            CsvFileWriter writer = null;
            try
            {
                string filePath = folderPath + "\\" + "CourseResult_Data.csv";
                if (File.Exists(filePath))
                {
                    // Deleting first ensures no rows from an older file survive.
                    File.Delete(filePath);
                }
                // UTF8Encoding(true) writes a byte-order mark at the start of the file.
                writer = new CsvFileWriter(filePath, new System.Text.UTF8Encoding(true));

                CsvRow tmpRow = new CsvRow();

                tmpRow.Add("Data");
                tmpRow.Add("Value");

                writer.WriteRow(tmpRow);

                //各値Ver2
                tmpRow = new CsvRow();
                // The version row and the three header rows that follow are written but not read
                // back by LoadFromCsv; those texts are rebuilt in Window_Loaded.
                tmpRow.Add("Version");
                tmpRow.Add(this._version.ToString());
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_CourseName");
                tmpRow.Add(this.txt_CourseName.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_PatientCode");
                tmpRow.Add(this.txt_PatientCode.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_MeasurementDate");
                tmpRow.Add(this.txt_Date.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_WalkNormal_Time");
                tmpRow.Add(this.txt_WalkNormal_Time.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_WalkNormal_Speed");
                tmpRow.Add(this.txt_WalkNormal_Speed.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_WalkNormal_StrideLength_Left");
                tmpRow.Add(this.txt_WalkNormal_StrideLength_Left.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_WalkNormal_StrideLength_Right");
                tmpRow.Add(this.txt_WalkNormal_StrideLength_Right.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_WalkQuick_Time");
                tmpRow.Add(this.txt_WalkQuick_Time.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_WalkQuick_Speed");
                tmpRow.Add(this.txt_WalkQuick_Speed.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_WalkQuick_StrideLength_Left");
                tmpRow.Add(this.txt_WalkQuick_StrideLength_Left.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_WalkQuick_StrideLength_Right");
                tmpRow.Add(this.txt_WalkQuick_StrideLength_Right.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_OnleLegRight_Time");
                tmpRow.Add(this.txt_OnleLegRight_Time.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_OnleLegRight_SpineRight");
                tmpRow.Add(this.txt_OnleLegRight_SpineRight.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_OnleLegRight_SpineLeft");
                tmpRow.Add(this.txt_OnleLegRight_SpineLeft.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_OnleLegLeft_Time");
                tmpRow.Add(this.txt_OnleLegLeft_Time.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_OnleLegLeft_SpineRight");
                tmpRow.Add(this.txt_OnleLegLeft_SpineRight.Text);
                writer.WriteRow(tmpRow);

                tmpRow = new CsvRow();
                tmpRow.Add("txt_OnleLegLeft_SpineLeft");
                tmpRow.Add(this.txt_OnleLegLeft_SpineLeft.Text);
                writer.WriteRow(tmpRow);

                // On success the writer is closed here; the catch block closes it if a write
                // throws.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so closing the window goes on even if the file couldn't
                // be written.
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Normal);

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
        }
        /// <summary>
        /// Reads the file written by SaveIntoCsv back into the fourteen measurement text boxes.
        /// Rows are matched by their first cell; unknown keys such as Version fall through. It runs
        /// inside Dispatcher.Invoke at the start of GenerateContent, and nothing happens when the
        /// file is absent.
        /// </summary>
        private void LoadFromCsv(string folderPath)
        {
            if (System.IO.File.Exists(folderPath + "\\" + "CourseResult_Data.csv"))
            {
                CsvFileReader reader = new CsvFileReader(folderPath + "\\" + "CourseResult_Data.csv");
                try
                {
                    CsvRow tmpRow = new CsvRow();
                    // The first read skips the Data/Value header row.
                    reader.ReadRow(tmpRow);
                    while (reader.ReadRow(tmpRow))
                    {
                        switch (tmpRow[0])
                        {
                            case "txt_WalkNormal_Time":
                                // Each case guards with a column count so a row with no value cell
                                // is ignored rather than throwing.
                                if (tmpRow.Count > 1)
                                    this.txt_WalkNormal_Time.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_WalkNormal_Speed":
                                if (tmpRow.Count > 1)
                                    this.txt_WalkNormal_Speed.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_WalkNormal_StrideLength_Left":
                                if (tmpRow.Count > 1)
                                    this.txt_WalkNormal_StrideLength_Left.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_WalkNormal_StrideLength_Right":
                                if (tmpRow.Count > 1)
                                    this.txt_WalkNormal_StrideLength_Right.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_WalkQuick_Time":
                                if (tmpRow.Count > 1)
                                    this.txt_WalkQuick_Time.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_WalkQuick_Speed":
                                if (tmpRow.Count > 1)
                                    this.txt_WalkQuick_Speed.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_WalkQuick_StrideLength_Left":
                                if (tmpRow.Count > 1)
                                    this.txt_WalkQuick_StrideLength_Left.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_WalkQuick_StrideLength_Right":
                                if (tmpRow.Count > 1)
                                    this.txt_WalkQuick_StrideLength_Right.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_OnleLegRight_Time":
                                if (tmpRow.Count > 1)
                                    this.txt_OnleLegRight_Time.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_OnleLegRight_SpineRight":
                                if (tmpRow.Count > 1)
                                    this.txt_OnleLegRight_SpineRight.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_OnleLegRight_SpineLeft":
                                if (tmpRow.Count > 1)
                                    this.txt_OnleLegRight_SpineLeft.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_OnleLegLeft_Time":
                                if (tmpRow.Count > 1)
                                    this.txt_OnleLegLeft_Time.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_OnleLegLeft_SpineRight":
                                if (tmpRow.Count > 1)
                                    this.txt_OnleLegLeft_SpineRight.Text = tmpRow[1];  //数値取得
                                break;
                            case "txt_OnleLegLeft_SpineLeft":
                                if (tmpRow.Count > 1)
                                    this.txt_OnleLegLeft_SpineLeft.Text = tmpRow[1];  //数値取得
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    LogOut.Write(e, LogOut.LogLevel.Normal);
                }
                finally
                {
                    // The reader is closed even when a row fails, after the error has been logged.
                    reader.Close();
                    reader.Dispose();
                }
            }
        }
    }
}
