/*
 * Handles the numeric entry boxes for height, weight and grip strength, and builds the
 * one-leg-stance result for one course item. Each TextChanged handler checks the box with
 * IsValidNumberInput, trims a rejected last character with the handler detached, and then derives
 * BMI or a 1–5 grip score. Generate_OneLegResult either reuses a saved result image, when the
 * frame range in FileState.info matches the one last written to CourseResultControlInfo.info, or
 * drives the shared WorkSpace player. In that second case it loads the recording, waits for the
 * video and the analysis, seeks to the maximum-angle frame, captures and crops a frame, and saves
 * it. It then reads trunk angles from the score CSV, computes the stance time and score, and
 * writes the frame range back. Every wait loop polls controlTime_ForceFinish so the caller can
 * abort it. Image capture is a handshake through static PrintDialog flags.
 */
using DRABEVEL.CourseResult;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.IO;
using System.Windows.Media.Imaging;
using DRABEVEL.Measure;
using System.Windows.Forms;
using Microsoft.Kinect;
using System.Drawing.Printing;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Media.Animation;

namespace DRABEVEL.CourseResult.CourseResult_ADLアウトカム評価コース
{
    /// <summary>
    /// CourseResult_ADLアウトカム評価コース.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADLアウトカム評価コース : Window
    {
        /// <summary>
        /// Recomputes BMI only when the weight box is also filled. For example, weight 60 and
        /// height 170 give 60 / 1.7² ≈ 20.76, which the "N1" format shows as "20.8".
        /// </summary>
        private void txt_Height_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsValidNumberInput(txt_Height.Text))
                {
                    if (txt_Weight.Text != "")
                    {
                        txt_BMI.Text = Calculate_BMI(float.Parse(txt_Weight.Text), float.Parse(txt_Height.Text)).ToString("N1");
                    }
                }
                else
                {
                    // Setting Text raises TextChanged again, so the handler is detached first.
                    // Without this, the trim would re-enter this method and validate the shortened
                    // text recursively.
                    txt_Height.TextChanged -= txt_Height_TextChanged;
                    // IsValidNumberInput reports an empty string as invalid, because TryParse
                    // fails on it. Clearing the box therefore lands here, and this guard keeps
                    // Remove from throwing on an empty string.
                    if (txt_Height.Text.Length > 0)
                    {
                        // Only the single newest character is dropped, so "170a" becomes "170".
                        // The shortened text is not validated again because the handler is still
                        // detached.
                        txt_Height.Text = txt_Height.Text.Remove(txt_Height.Text.Length - 1, 1); //余分な文字を削除する               
                    }
                    // Assigning Text resets the caret, so it is put back at the end to let typing
                    // continue where it left off.
                    txt_Height.CaretIndex = txt_Height.Text.Length; //カーソルを文末に移動させる             
                    txt_Height.TextChanged += txt_Height_TextChanged;
                }
            }
            catch
            {
                // Any exception in the try, such as float.Parse failing on the weight box, wipes
                // this box completely instead of trimming it.
                txt_Height.TextChanged -= txt_Height_TextChanged;
                txt_Height.Text = "";
                txt_Height.CaretIndex = txt_Height.Text.Length; //カーソルを文末に移動させる   
                txt_Height.TextChanged += txt_Height_TextChanged;
            }

            // This runs after either branch, so an empty height or weight always replaces any BMI
            // shown with the "__" placeholder.
            if (txt_Height.Text.Length == 0 || txt_Weight.Text.Length == 0)
            {
                txt_BMI.Text = "__";

            }
        }

        /// <summary>
        /// Mirrors the height handler with the roles swapped. Both handlers write to the same
        /// txt_BMI box, so whichever box changed last recomputes the value.
        /// </summary>
        private void txt_Weight_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Invalid input goes to the trim branch below. A valid entry recomputes BMI only
                // when height is present.
                if (IsValidNumberInput(txt_Weight.Text))
                {
                    if (txt_Height.Text != "")
                    {
                        txt_BMI.Text = Calculate_BMI(float.Parse(txt_Weight.Text), float.Parse(txt_Height.Text)).ToString("N1");
                    }
                }
                else
                {
                    txt_Weight.TextChanged -= txt_Weight_TextChanged;
                    if (txt_Weight.Text.Length > 0)
                    {
                        txt_Weight.Text = txt_Weight.Text.Remove(txt_Weight.Text.Length - 1, 1); //余分な文字を削除する               
                    }
                    txt_Weight.CaretIndex = txt_Weight.Text.Length; //カーソルを文末に移動させる             
                    txt_Weight.TextChanged += txt_Weight_TextChanged;
                }
            }
            catch
            {
                // An exception here, for instance from parsing the height box, clears the weight
                // box and not the box that failed to parse.
                txt_Weight.TextChanged -= txt_Weight_TextChanged;
                txt_Weight.Text = "";
                txt_Weight.CaretIndex = txt_Weight.Text.Length; //カーソルを文末に移動させる   
                txt_Weight.TextChanged += txt_Weight_TextChanged;
            }


            // Resets BMI to the placeholder whenever either input is empty, overriding the value
            // computed above.
            if (txt_Height.Text.Length == 0 || txt_Weight.Text.Length == 0)
            {
                txt_BMI.Text = "__";
            }
        }

        /// <summary>
        /// Input is accepted in two stages. The last character must be a digit, '.', ',' or a
        /// control character, and then the whole string must parse as a float with the current
        /// culture. So "12a" fails the first stage, "1.2.3" passes the first but fails TryParse,
        /// and a lone "-" fails, which means a negative value cannot be started. An empty string
        /// skips the character test but fails TryParse, so it returns false.
        /// </summary>
        private bool IsValidNumberInput(string str)
        {
            try
            {
                if (str.Length > 0)
                {
                    // Only the final character is inspected, because the handlers call this after
                    // every edit and trim just that one character on rejection.
                    char text = str.Substring(str.Length - 1).ToCharArray()[0];

                    if (!(char.IsDigit(text)) && text != '.' && text != ',' && !(char.IsControl(text)))
                    {
                        return false;
                    }
                }

                float number;
                // The parsed value is thrown away. Callers parse the text again with float.Parse
                // when they need the number.
                if (float.TryParse(str, out number))
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Height arrives in centimetres and is divided by 100 to get metres before squaring. A
        /// height of 0 gives positive infinity rather than an exception, because float division
        /// does not throw.
        /// </summary>
        private float Calculate_BMI(float weight_kg, float height_cm)
        {
            float bmiScore = 0;

            // Math.Pow works in double, so the squared height is cast back to float before the
            // division.
            bmiScore = weight_kg / (float)(Math.Pow((height_cm / 100), 2));

            return bmiScore;
        }

        //握力
        private void txt_StrongRight_Kg_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Uses the same filter-and-trim pattern as the height box. A valid value goes to
            // GetStrongKg_Evaluation, which returns a score of 1–5 and that band's text.
            try
            {
                if (IsValidNumberInput(txt_StrongRight_Kg.Text))
                {
                    if (txt_StrongRight_Kg.Text != "")
                    {
                        int score = 0;
                        string textEval = "";
                        GetStrongKg_Evaluation(float.Parse(txt_StrongRight_Kg.Text), out score, out textEval);

                        // A score of 0 means sex_val matched neither sex resource string, so no
                        // band applies and placeholders are shown.
                        if (score != 0)
                        {
                            txt_StrongRight_Score.Text = score.ToString();
                            txt_StrongRight_Next.Text = textEval;
                        }
                        else
                        {
                            txt_StrongRight_Score.Text = "__";
                            txt_StrongRight_Next.Text = "__";
                        }

                    }
                }
                else
                {
                    // The handler is detached while the rejected character is removed, for the
                    // same re-entry reason as in the height handler.
                    txt_StrongRight_Kg.TextChanged -= txt_StrongRight_Kg_TextChanged;
                    if (txt_StrongRight_Kg.Text.Length > 0)
                    {
                        txt_StrongRight_Kg.Text = txt_StrongRight_Kg.Text.Remove(txt_StrongRight_Kg.Text.Length - 1, 1); //余分な文字を削除する               
                    }
                    txt_StrongRight_Kg.CaretIndex = txt_StrongRight_Kg.Text.Length; //カーソルを文末に移動させる             
                    txt_StrongRight_Kg.TextChanged += txt_StrongRight_Kg_TextChanged;
                }
            }
            catch
            {
                // Any exception, including one from GetStrongKg_Evaluation, clears the right-hand
                // kilogram box.
                txt_StrongRight_Kg.TextChanged -= txt_StrongRight_Kg_TextChanged;
                txt_StrongRight_Kg.Text = "";
                txt_StrongRight_Kg.CaretIndex = txt_StrongRight_Kg.Text.Length; //カーソルを文末に移動させる   
                txt_StrongRight_Kg.TextChanged += txt_StrongRight_Kg_TextChanged;
            }

            // An empty box, whether cleared by the user or by the catch, resets both the score and
            // the band text.
            if (txt_StrongRight_Kg.Text.Length == 0)
            {
                txt_StrongRight_Score.Text = "__";
                txt_StrongRight_Next.Text = "__";
            }
        }

        /// <summary>
        /// Left-hand copy of the right grip handler. It feeds the same evaluation method and writes
        /// to the left score and text boxes.
        /// </summary>
        private void txt_StrongLeft_Kg_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsValidNumberInput(txt_StrongLeft_Kg.Text))
                {
                    if (txt_StrongLeft_Kg.Text != "")
                    {
                        int score = 0;
                        string textEval = "";
                        // Both hands share one set of sex-specific thresholds, so equal kilogram
                        // values always get equal scores.
                        GetStrongKg_Evaluation(float.Parse(txt_StrongLeft_Kg.Text), out score, out textEval);

                        if (score != 0)
                        {
                            txt_StrongLeft_Score.Text = score.ToString();
                            txt_StrongLeft_Next.Text = textEval;
                        }
                        else
                        {
                            txt_StrongLeft_Score.Text = "__";
                            txt_StrongLeft_Next.Text = "__";
                        }

                    }
                }
                else
                {
                    txt_StrongLeft_Kg.TextChanged -= txt_StrongLeft_Kg_TextChanged;
                    if (txt_StrongLeft_Kg.Text.Length > 0)
                    {
                        txt_StrongLeft_Kg.Text = txt_StrongLeft_Kg.Text.Remove(txt_StrongLeft_Kg.Text.Length - 1, 1); //余分な文字を削除する               
                    }
                    txt_StrongLeft_Kg.CaretIndex = txt_StrongLeft_Kg.Text.Length; //カーソルを文末に移動させる             
                    txt_StrongLeft_Kg.TextChanged += txt_StrongLeft_Kg_TextChanged;
                }
            }
            catch
            {
                txt_StrongLeft_Kg.TextChanged -= txt_StrongLeft_Kg_TextChanged;
                txt_StrongLeft_Kg.Text = "";
                txt_StrongLeft_Kg.CaretIndex = txt_StrongLeft_Kg.Text.Length; //カーソルを文末に移動させる   
                txt_StrongLeft_Kg.TextChanged += txt_StrongLeft_Kg_TextChanged;
            }


            // Resets the left score and text whenever the kilogram box is empty.
            if (txt_StrongLeft_Kg.Text.Length == 0)
            {
                txt_StrongLeft_Score.Text = "__";
                txt_StrongLeft_Next.Text = "__";

            }
        }

        /// <summary>
        /// Maps kilograms to five bands chosen by sex. Each band includes its lower threshold and
        /// excludes its upper one, so a kg exactly equal to M2 falls in score 3, not 2, and
        /// anything at or above M4 (or F4) gets 5. The thresholds must be ascending for the bands
        /// to be meaningful. If sex_val matches neither resource, the outputs stay at score 0 and
        /// empty text.
        /// </summary>
        private void GetStrongKg_Evaluation(float kg, out Int32 score, out string textEval)
        {
            score = 0;
            textEval = "";

            // sex_val is compared with the localized display string from the application
            // resources, so it must hold exactly that resource text for a match.
            if (sex_val == System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString())
            {
                if (kg < scoreLevels_StrongKg_M1)
                {
                    score = 1;
                    textEval = scoreLevels_StrongKg_M1_Text;

                }
                else if (kg >= scoreLevels_StrongKg_M1 && kg < scoreLevels_StrongKg_M2)
                {
                    score = 2;
                    textEval = scoreLevels_StrongKg_M2_Text;
                }
                else if (kg >= scoreLevels_StrongKg_M2 && kg < scoreLevels_StrongKg_M3)
                {
                    score = 3;
                    textEval = scoreLevels_StrongKg_M3_Text;
                }
                else if (kg >= scoreLevels_StrongKg_M3 && kg < scoreLevels_StrongKg_M4)
                {
                    score = 4;
                    textEval = scoreLevels_StrongKg_M4_Text;
                }
                else
                {
                    score = 5;
                    textEval = scoreLevels_StrongKg_M5_Text;
                }
            }
            else if (sex_val == System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString())
            {
                if (kg < scoreLevels_StrongKg_F1)
                {
                    score = 1;
                    textEval = scoreLevels_StrongKg_F1_Text;

                }
                else if (kg >= scoreLevels_StrongKg_F1 && kg < scoreLevels_StrongKg_F2)
                {
                    score = 2;
                    textEval = scoreLevels_StrongKg_F2_Text;
                }
                else if (kg >= scoreLevels_StrongKg_F2 && kg < scoreLevels_StrongKg_F3)
                {
                    score = 3;
                    textEval = scoreLevels_StrongKg_F3_Text;
                }
                else if (kg >= scoreLevels_StrongKg_F3 && kg < scoreLevels_StrongKg_F4)
                {
                    score = 4;
                    textEval = scoreLevels_StrongKg_F4_Text;
                }
                else
                {
                    score = 5;
                    textEval = scoreLevels_StrongKg_F5_Text;
                }
            }
        }
        /// <summary>
        /// 各項目のページを生成する
        /// </summary>
        /// <param name="numExercise">指定した項目</param>
        private bool Generate_OneLegResult(int numExercise, out string time, out string spineMaxR, out string spineMaxL, out string score, out string textEval, out ImageSource imageAux)
        {
            // These placeholders are what the caller gets back on an abort or on any swallowed
            // exception.
            imageAux = null;
            score = "__";
            textEval = "__";

            // The default time comes from a resource string. It is replaced only after the stance
            // duration has been computed below.
            time = System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SecondDefault")?.ToString();
            spineMaxR = "_.__°";
            spineMaxL = "_.__°";

            try
            {
                { ///ＣｏｕｒｓｅＲｅｓｕｌｔＨｅｌｐｅｒのＰｌａｙ処理の結果から再生操作を加えずに, 結果の取得処理を開始したか判定する

                    // The cache test compares two frame ranges. FileState.info holds the
                    // recording's current start and end frames, and CourseResultControlInfo.info
                    // holds the range written at the end of the last successful run.
                    long myStartFrame = 0;
                    long myEndFrame = 0;

                    if (File.Exists(folderCoursePath_Content[numExercise] + "\\FileState.info"))
                    {
                        var fileState = new FileStateSave(folderCoursePath_Content[numExercise] + "\\FileState.info");
                        myStartFrame = fileState.fileStateInfo.Start_Frame;
                        myEndFrame = fileState.fileStateInfo.End_Frame;

                        if (File.Exists(folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info"))
                        {
                            var fileState2 = new FileStateSave(folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info");
                            // When both ranges match, only the saved image is loaded and the
                            // method returns false. Time, angles and score stay as placeholders,
                            // so the false result tells the caller it is on the cached path.
                            if (myStartFrame == fileState2.fileStateInfo.Start_Frame && myEndFrame == fileState2.fileStateInfo.End_Frame)
                            {
                                //結果画像の読み込み
                                if (File.Exists(folderCoursePath_Content[numExercise] + "\\resultImage.png"))
                                {
                                    // All bytes are read before decoding, so the bitmap is built
                                    // from a memory stream and does not keep resultImage.png open.
                                    var BitmapSource = new BitMapTransform().ToWpfBitmap(System.Drawing.Bitmap.FromStream(new MemoryStream(File.ReadAllBytes(folderCoursePath_Content[numExercise] + "\\resultImage.png"))) as System.Drawing.Bitmap);
                                    imageAux = BitmapSource;
                                }
                                return false;
                            }
                        }
                    }
                }


                // The abort flag is checked before each blocking step. An abort returns true with
                // whatever defaults are set so far.
                if (controlTime_ForceFinish)
                    return true;

                try
                {
                    // Polls every 10 ms, calling DoEvents so pending messages keep being processed
                    // while waiting for the player and its video.
                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                            return true;
                    }
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // Item numbers are offset by 4 between course XML version 1 and other
                        // versions. For example, XML version 1 with this.version 2 turns
                        // numExercise 6 into item 2.
                        int correctItem_num = numExercise;
                        if(CourseResultHelper.Get_CourseXmlInfo(folderCoursePath).courseInfo.Version == 1)
                        {
                            if(this.version != 1)
                            {
                                correctItem_num = numExercise - 4;
                            }
                        }
                        else
                        {
                            if(this.version == 1)
                            {
                                correctItem_num = numExercise + 4;
                            }
                        }    

                        // The recording is reloaded only when the selected item or the loaded
                        // measurement type differs. The flag is cleared before the reload, so the
                        // wait loop that follows blocks until the new video is charged; without a
                        // reload it stays set and the loop passes.
                        if (CourseResultHelper.SelectedItem != correctItem_num || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(片足立ち))
                        {
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            CourseResultHelper.SelectedItem = correctItem_num;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                        }
                    }));

                    // Waits again because the block above may have cleared IsVideoCharged to force
                    // a reload.
                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                            return true;
                    }

                    // The cast assumes the loaded measure control is a 片足立ち. Any other type
                    // throws, and the empty inner catch below absorbs it.
                    while (MeasureHelper.measureControlPlay1 == null || !((片足立ち)MeasureHelper.measureControlPlay1).IsAnalized)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                            return true;
                    }

                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        // Seeks to the frame of maximum angle, clamped to be no earlier than the
                        // player's start frame.
                        long targetFrame = ((片足立ち)(MeasureHelper.measureControlPlay1)).MaxAngleFrame;
                        //必要なら開始位置にまで再生ヘッドをもっていく
                        targetFrame = Math.Max(targetFrame, WorkSpace.workSpace_playerControl1.startFrame);
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() => { WorkSpace.workSpace_playerControl1.GoToFrame(targetFrame); }));

                        // GoToFrame is asynchronous from this thread's view, so the code spins
                        // until the player reports that exact frame.
                        while (WorkSpace.workSpace_playerControl1.NumFrame != targetFrame)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish)
                                return true;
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

                    // KeepValues above saved the tool panel settings before the capture settings
                    // were applied. This pause gives the views time to redraw before the frame is
                    // grabbed, and RestoreValues below puts the saved settings back.
                    System.Threading.Thread.Sleep(500); //表示を変更するのを待つ         

                    // Starts the capture handshake. Both flags are set true here and are expected
                    // to be cleared by the capturing code once PrintDialog.VideoImage holds the
                    // frame.
                    PrintDialog.GetImage_Flag = true;

                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                        // This sleep runs inside the dispatcher call, so it blocks that
                        // dispatcher's thread for 10 ms.
                        System.Threading.Thread.Sleep(10); //表示を変更するのを待つ             

                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));

                    // Capture is complete only when both flags are false again, and only then is
                    // VideoImage read.
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                            return true;
                    }

                    // Cloning copies the image so later writes to PrintDialog.VideoImage do not
                    // change this result.
                    imageAux = PrintDialog.VideoImage.Clone();

                    // Crops a quarter off each side to keep the middle half. A width of 1920 gives
                    // an offset of 480 and a kept width of 960.
                    int calculatedValue = (int)(imageAux.Width / 4);

                    imageAux = new CroppedBitmap(ManageImage.ToBitmapSource(imageAux as DrawingImage), new System.Windows.Int32Rect(calculatedValue, 0, (int)imageAux.Width - calculatedValue * 2, (int)imageAux.Height));
                    // A frozen image can be used from other threads, which lets it be handed to
                    // this window's dispatcher for saving.
                    imageAux.Freeze();

                    if (imageAux != null)
                    {
                        var imageSource = imageAux;
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            // Saves the image as resultImage.png, the file the cached path loads
                            // on the next call with an unchanged frame range.
                            ManageImage.SaveDrawingToFile(imageSource, folderCoursePath_Content[numExercise] + "\\resultImage.png", 1.0, false);
                        }));
                    }


                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    // Checked after the restore so an abort still leaves the panel settings
                    // restored.
                    if (controlTime_ForceFinish)
                        return true;

                    #region CSVファイルを読み込んで各項目に反映さていく

                    //　Scoreファイルから必要な情報を取り出す

                    string csvPath = null;

                    // Takes the first file in the item folder whose name contains "score.csv" and
                    // does not contain ".Bak".
                    if (folderCoursePath_Content.Length >= 1)
                    {
                        var files = Directory.GetFiles(folderCoursePath_Content[numExercise]);

                        foreach (var file in files)
                        {
                            if (file.Contains("score.csv") && !file.Contains(".Bak"))
                            {
                                csvPath = file;
                                break;
                            }
                        }
                    }

                    if (csvPath != null && File.Exists(csvPath))
                    {
                        using (CsvFileReader reader = new CsvFileReader(csvPath))
                        {
                        CsvRow record = new CsvRow();

                        // The first row is read and discarded as the header.
                        reader.ReadRow(record);

                        while (reader.ReadRow(record))
                        {
                            // Column 0 is the key and column 1 the value. Unknown keys are
                            // ignored, and if a key repeats, the last row wins.
                            switch (record[0])
                            {
                                case "体幹_前額面_最大右":
                                    spineMaxR = record[1] + "°";
                                    break;
                                case "体幹_前額面_最大左":
                                    spineMaxL = record[1] + "°";
                                    break;
                            }
                        }
                        }
                    }

                    #endregion
                }
                catch
                {
                }

                if (controlTime_ForceFinish)
                    return true;

                // Duration comes from the analysis start and end times. If the measure control is
                // missing or of another type, the exception goes to the outer catch, which returns
                // true with the default time.
                TimeSpan ts = ((片足立ち)(MeasureHelper.measureControlPlay1)).EndTime - ((片足立ち)(MeasureHelper.measureControlPlay1)).StartTime;

                // For example, 12.34 seconds becomes "12.3" followed by the localized seconds
                // suffix.
                time = ts.TotalSeconds.ToString("N1") + System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Second")?.ToString();

                score = "__";
                textEval = "__";
                // The placeholders are reset just before the call so they still hold the defaults
                // if the call assigns no other value.
                CalculateScore_OneLeg(ts.TotalSeconds, out score, out textEval);

                try
                {
                    // Records the player's current frame range, so the next call hits the cache at
                    // the range check while FileState.info stays the same. If this write fails,
                    // the next call simply regenerates the result.
                    var fileState3 = new FileStateSave(folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info");
                    fileState3.fileStateInfo.Start_Frame = WorkSpace.workSpace_playerControl1.startFrame;
                    fileState3.fileStateInfo.End_Frame = WorkSpace.workSpace_playerControl1.endFrame;
                    fileState3.Save();
                }
                catch
                {
                }

                // A full regeneration returns true, the same as an abort, so callers cannot tell
                // the two apart by the return value.
                return true;

            }
            catch
            {
            }

            // Reached only through the outer catch. The outputs keep whatever values they had when
            // the exception occurred.
            return true;
        }
    }
}
