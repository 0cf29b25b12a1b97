/*
 * Produces the walking and TUG results for one exercise of the course result window: elapsed time,
 * speed, stride texts, a 1 to 5 score with its evaluation text, and cropped color and 3D
 * snapshots. Each generator first compares the frame range in FileState.info with the one stored
 * in CourseResultControlInfo.info. If they match, it reloads the saved PNGs and returns false.
 * Otherwise it loads the exercise into the shared WorkSpace player and polls until the video is
 * loaded and analysed. It then captures and saves images, computes the time and score, and writes
 * the frame range back. Every polling loop returns true early when controlTime_ForceFinish is set.
 */
using DRABEVEL.Measure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static DRABEVEL.CourseResult.CourseResultHelper;
using Image = System.Drawing.Image;

namespace DRABEVEL.CourseResult.CourseResult_ADLアウトカム評価コース
{
    public partial class CourseResult_ADLアウトカム評価コース : Window
    {
        /// <summary>
        /// Fills all outputs for a walking exercise and returns false when cached images were
        /// reused, true otherwise. True is also returned when controlTime_ForceFinish stops the
        /// work part-way; the outputs then hold whatever had been set by that point. isQuick only
        /// chooses which score table is applied to the elapsed time. The method uses several shared
        /// statics in order: the player control, MeasureHelper.measureControlPlay1, PrintDialog's
        /// capture flags and the view tool panels. Running two generators at once would interleave
        /// their use of those statics.
        /// </summary>
        private bool Generate_WalkResult(int numExercise, out string time, out string averageLeft_StrideLength,
            out string averageRight_StrideLength, out string average_Speed, out List<long> frameList,
            out ImageSource imageSource_Color1, out ImageSource imageSource_Color2, out ImageSource imageSource_3D1,
            out ImageSource imageSource_3D2, out string score, out string textEval, bool isQuick)
        {
            // These defaults are what the caller receives on the cache path and on an early
            // force-finish return. On those paths time, speed and score are never computed. The
            // two resource lookups yield null if the key is not found.
            frameList = new List<long>();
            imageSource_3D1 = null;
            imageSource_3D2 = null;
            imageSource_Color1 = null;
            imageSource_Color2 = null;

            averageLeft_StrideLength = "__cm";
            averageRight_StrideLength = "__cm";
            average_Speed = Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SpeedDefault")?.ToString();
            score = "__";
            textEval = "__";
            time = Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SecondDefault")?.ToString();
            long startFrame = 0;
            long endFrame = 0;

            // Cache check: only when both state files exist and their Start_Frame and End_Frame
            // match is earlier work reused. A missing file or a changed range falls through to a
            // full regeneration.
            if(File.Exists(folderCoursePath_Content[numExercise] + @"\FileState.info") ){
                FileStateSave fileStateSave = new FileStateSave(folderCoursePath_Content[numExercise] + @"\FileState.info");
                startFrame = fileStateSave.fileStateInfo.Start_Frame;
                endFrame = fileStateSave.fileStateInfo.End_Frame;

                if (File.Exists(folderCoursePath_Content[numExercise] + @"\CourseResultControlInfo.info"))
                {
                    FileStateSave fileResultStateSave = new FileStateSave(folderCoursePath_Content[numExercise] + @"\CourseResultControlInfo.info");

                    // The pair written at the end of a successful run is compared with the current
                    // FileState.info range. Editing the range in FileState.info therefore
                    // invalidates the saved images.
                    if (startFrame == fileResultStateSave.fileStateInfo.Start_Frame && endFrame == fileResultStateSave.fileStateInfo.End_Frame){

                        if (File.Exists(folderCoursePath_Content[numExercise] + @"\ImageColor1.png"))
                        {
                            // The PNG is read fully into memory before it is decoded, so the
                            // decoded image does not keep the file open. That lets the same path
                            // be overwritten by a later regeneration. Each missing PNG simply
                            // leaves its output null.
                            imageSource_Color1 = new BitMapTransform().ToWpfBitmap(Image.FromStream(new MemoryStream(File.ReadAllBytes(folderCoursePath_Content[numExercise] + @"\ImageColor1.png"))) as System.Drawing.Bitmap);
                        }
                        if (File.Exists(folderCoursePath_Content[numExercise] + @"\ImageColor2.png"))
                        {
                            imageSource_Color2 = new BitMapTransform().ToWpfBitmap(Image.FromStream(new MemoryStream(File.ReadAllBytes(folderCoursePath_Content[numExercise] + @"\ImageColor2.png"))) as System.Drawing.Bitmap);
                        }
                        if (File.Exists(folderCoursePath_Content[numExercise] + @"\Image3D1.png"))
                        {
                            imageSource_3D1 = new BitMapTransform().ToWpfBitmap(Image.FromStream(new MemoryStream(File.ReadAllBytes(folderCoursePath_Content[numExercise] + @"\Image3D1.png"))) as System.Drawing.Bitmap);
                        }
                        if (File.Exists(folderCoursePath_Content[numExercise] + @"\Image3D2.png"))
                        {
                            imageSource_3D2 = new BitMapTransform().ToWpfBitmap(Image.FromStream(new MemoryStream(File.ReadAllBytes(folderCoursePath_Content[numExercise] + @"\Image3D2.png"))) as System.Drawing.Bitmap);
                        }

                        // False marks the cached path. The time, speed and score outputs keep
                        // their placeholder values here because they are not stored alongside the
                        // images.
                        return false;
                    }

                }

            }
            

            // Abort is checked before the first wait so a pending force-finish skips all player
            // work.
            if (controlTime_ForceFinish) { return true; }
            // Each polling loop sleeps 10 ms and pumps Windows Forms messages, so other work on
            // this thread can run while it waits. An abort is checked on every pass. This first
            // wait only requires that some video is loaded, not the one for this exercise.
            while (
                WorkSpace.workSpace_playerControl1 == null ||
                WorkSpace.workSpace_playerControl1.IsVideoCharged == false
            ) {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return true; }
            }


            // Dispatcher.Invoke runs the selection step synchronously on the workspace's
            // dispatcher. It therefore completes before the next wait loop starts.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {
                int numDataFile = numExercise;
                MenuCourseXml course_XmlInfo = Get_CourseXmlInfo(folderCoursePath);
                // Maps the exercise index to the item number used for SelectedItem when the course
                // XML version and the current version differ. Example: numExercise 2 with XML
                // version 1 and version 2 gives 8. numExercise 8 with XML version 2 and version 1
                // gives 2. When both versions are 1, or neither is 1, the index is used unchanged.
                if (course_XmlInfo.courseInfo.Version == 1) {if (version != 1) {numDataFile = numExercise + 6;} } else {if (version == 1) { numDataFile = numExercise - 6;} }
                 
                // The play file is reloaded only when a different item is selected or a
                // non-walking measurement is loaded. IsVideoCharged is cleared before the reload,
                // so the following wait blocks until the newly selected video is loaded.
                if(CourseResultHelper.SelectedItem != numDataFile || MeasureHelper.measureControlPlay1 == null ||MeasureHelper.measureControlPlay1.GetType() !=typeof(歩行計測))
                {
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    CourseResultHelper.SelectedItem = numDataFile;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                }
            });

            // Because IsVideoCharged may have just been cleared, this wait covers the reload that
            // was triggered. If nothing was reloaded, the flag is already true and the loop exits
            // at once.
            while (
                WorkSpace.workSpace_playerControl1 == null ||
                WorkSpace.workSpace_playerControl1.IsVideoCharged == false
            )
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return true; }
            }

            // Analysis must finish before the result table and the start and end times are read.
            // Otherwise those values would come from an incomplete measurement.
            while (
                MeasureHelper.measureControlPlay1 == null ||
                (MeasureHelper.measureControlPlay1 as 歩行計測).IsAnalized == false
            )
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return true; }
            }


            // The player is captured once after loading. GoToFrame below always targets this
            // instance even if the static field is later replaced.
            var playerControl = WorkSpace.workSpace_playerControl1;
            WorkSpace.LinkModo = true;
            WorkSpace.numLinkModo = 1;

            //情報取得
            string eachStepResult;
            // Supplies the two stride-length strings and frameList. The entries of frameList
            // chosen below are the frame numbers whose images are captured.
            Get_ResultTable_Walk(numExercise, false, out averageLeft_StrideLength, out averageRight_StrideLength, out eachStepResult, out frameList);

            // Color goes to the first view and 3D to the second at angle 270. The DoEvents call
            // and the 500 ms pause below give the views time to switch before their tool panels
            // are changed.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
            });
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            // KeepValues is called before any panel setting changes so that the finally block can
            // put the user's settings back. Both panels are kept, and both are restored.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {
                WorkSpace.workSpace_view2_3D.ToolPanel_KeepValues();
                WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(false);
                WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(2);
                WorkSpace.workSpace_view2_3D.ToolPanel_BoneSelect(1);
                WorkSpace.workSpace_view2_3D.ToolPanel_GuideLineSelect(false);
                WorkSpace.workSpace_view1_color.ToolPanel_KeepValues();
                WorkSpace.workSpace_view1_color.ToolPanel_KagamiSelect(false);
                WorkSpace.workSpace_view1_color.ToolPanel_BoneSelect(false);
                WorkSpace.workSpace_view1_color.ToolPanel_GuideLineSelect(true);
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
            });
            try
            {
                // Picks two consecutive entries near the end of frameList: endG is stepped back by
                // 3, 2 or 1 depending on length, and startG sits one before it. With 10 entries
                // endG is 9, becomes 6, and startG is 5. With 7 entries it is 6, becomes 4, and
                // startG is 3. With 4 entries it is 3, becomes 2, and startG is 1. With 2 entries
                // the pair is 0 and 1. With 1 entry only index 0 is captured. With 0 entries endG
                // is -1 and the loop does not run.
                int startG = 0;
                int endG = frameList.Count -1;

                //おしまい足を含む
                if (endG > 1)
                {
                    if (endG > 7)
                    {
                        endG -= 3;

                    }else if (endG > 5)
                    {
                        endG -= 2;
                    }
                    else
                    {
                        endG -= 1;
                    }

    
                    startG = endG-1;
                }
                


                int count = 0;
                // count, not i, selects the output slot. The first captured frame always fills
                // Color1 and 3D1 and the second fills Color2 and 3D2. At most two iterations
                // occur, so a third slot is never needed.
                for (int i = startG; i <= endG; i++)
                {
                    var num = frameList[i];

                    String imageColor_filePath = "";
                    String image3D_filePath = "";   
                    
                    if (count == 0)
                    {
                        imageColor_filePath = folderCoursePath_Content[numExercise] + @"\ImageColor1.png";
                        image3D_filePath = folderCoursePath_Content[numExercise] + @"\Image3D1.png";
                    }
                    else
                    {
                        imageColor_filePath = folderCoursePath_Content[numExercise] + @"\ImageColor2.png";
                        image3D_filePath = folderCoursePath_Content[numExercise] + @"\Image3D2.png";
                    }

                    // GoToFrame is followed by polling until the displayed frame number equals the
                    // target. The extra 500 ms afterwards lets the views redraw before they are
                    // grabbed.
                    playerControl.GoToFrame(num);
                    while (WorkSapace_PlayerControl.NumFrameVideo1 != num)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return true; }
                    }

                    System.Threading.Thread.Sleep(500);

                    //色付きのViewを取得
                    PrintDialog.GetImage_Flag = true;
                    // A capture is requested by setting both flags. The loop exits only once both
                    // read false again, after which PrintDialog.VideoImage is read as the result
                    // of this request.
                    PrintDialog.GetVideoImage_Flag1 = true;
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return true; }
                    }

                    // Crops away a quarter of the width from each side, keeping the middle half at
                    // full height. For a 1920-wide image, width is 480 and the rect starts at x
                    // 480 with width 960. For 1001 the quarter rounds down to 250, leaving 501.
                    // The cast to DrawingImage assumes VideoImage holds a drawing. Any exception
                    // from here falls into the empty catch below.
                    ImageSource image = PrintDialog.VideoImage.Clone();
                    int width = (int)image.Width / 4;
                    image = new CroppedBitmap(ManageImage.ToBitmapSource(image as DrawingImage), new System.Windows.Int32Rect(width, 0, (int)image.Width - (width * 2), (int)image.Height));
                    //左足,右独自
                    if (count == 0)
                    {
                        imageSource_Color1 = image;
                        // Freezing makes the cropped image immutable, which lets WPF objects on
                        // other threads use it. It must happen before the image is handed out
                        // through the out parameter.
                        imageSource_Color1.Freeze();
                    }
                    else
                    {
                        imageSource_Color2 = image;
                        imageSource_Color2.Freeze();
                    }

                    //3dImage
                    PrintDialog.GetImage_Flag = true;
                    // The same flag handshake is used for the 3D view through
                    // GetCurrent3DImage_Flag2.
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return true; }
                    }


                    PrintDialog.GetImage_Flag = true;
                    // The 3D capture request is issued a second time. Only the Current3DImage2
                    // left after this second round is read below.
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return true; }
                    }


                    // The 3D image gets the same middle-half crop as the color image. It is cast
                    // to BitmapSource directly, with no conversion from a drawing.
                    ImageSource image3D = PrintDialog.Current3DImage2.Clone();
                    width = (int)image3D.Width / 4;
                    image3D = new CroppedBitmap(image3D as BitmapSource, new System.Windows.Int32Rect(width, 0, (int)image3D.Width - (width * 2), (int)image3D.Height));

                    if (count == 0)
                    {
                        imageSource_3D1 = image3D;
                        imageSource_3D1.Freeze();
                    }
                    else
                    {
                        imageSource_3D2 = image3D;
                        imageSource_3D2.Freeze();
                    }

                    // Saving runs on this window's dispatcher. These are the same paths the cache
                    // check at the top loads from, so they are what a later call with an unchanged
                    // frame range will return.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
                    {
                        ManageImage.SaveDrawingToFile(image, imageColor_filePath);

                        ManageImage.SaveDrawingToFile(image3D, image3D_filePath);
                    });

                    // The slot counter advances only after both images for this frame are stored
                    // and saved. A failure mid-iteration therefore leaves the later slots null.
                    count++;
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(100);

                }
            }
            catch 
            {
            }
            finally
            {
                // Runs even when capture throws or an abort returns from inside the loop. The
                // panels therefore always get back the settings saved by KeepValues.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
                {
                    WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                    WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
                });
            }

            // An abort during capture still returns true here, before the time and score are
            // filled and before the state file is written.
            if (controlTime_ForceFinish) { return true; }



            //時間
            TimeSpan total = (MeasureHelper.measureControlPlay1 as 歩行計測).EndTime - (MeasureHelper.measureControlPlay1 as 歩行計測).StartTime;
            // N1 gives one decimal with group separators, for example 12.345 seconds becomes
            // "12.3", followed by the unit text from resources.
            time = total.TotalSeconds.ToString("N1") + Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Second")?.ToString();
            // The speed is 300 divided by the elapsed seconds. For 6 seconds that is "50.0", and
            // for 7.5 seconds "40.0". This is double arithmetic, so zero seconds yields infinity
            // instead of throwing.
            average_Speed = string.Format("{0:#0.0}{1}", 300 / total.TotalSeconds, Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Speed")?.ToString());

            //Score
            score = "__";
            textEval = "__";


            // Only the table differs between the two branches. Both take the same elapsed seconds
            // and return "__" when sex_val matches neither resource.
            if (!isQuick)
            {
                CalculateScore_WalkNormal(total.TotalSeconds, out score, out textEval);
            }
            else
            {
                CalculateScore_WalkQuick(total.TotalSeconds, out score, out textEval);
            }
            


            //ステート更新
            try
            {
                // Writing the player's current start and end frames makes the next call with an
                // unchanged range take the cached path. A failed write is ignored, and the next
                // check then compares against whatever the file held before.
                FileStateSave fileState = new FileStateSave(folderCoursePath_Content[numExercise] + @"\CourseResultControlInfo.info");
                fileState.fileStateInfo.Start_Frame = WorkSpace.workSpace_playerControl1.startFrame;
                fileState.fileStateInfo.End_Frame = WorkSpace.workSpace_playerControl1.endFrame;
                fileState.Save();
            }
            catch { }



            return true;
        }


      

        /// <summary>
        /// Same structure as the walk generator for a TUG exercise, with two snapshots (top and
        /// lateral) instead of four. It returns false on the cached path and true otherwise,
        /// including on force-finish. It waits on a TUGテスト計測 measurement instead of 歩行計測, and no
        /// walking speed is computed here.
        /// </summary>
        private bool Generate_TUGResult(int numExercise, out string  time, out string averageLeft_StrideLength, 
            out string averageRight_StrideLength, out string average_Speed, out ImageSource imageSource_Top,
            out ImageSource imageSource_Lateral, out string score, out string textEval)
        {
       
            imageSource_Top = null;
            imageSource_Lateral = null;

            averageLeft_StrideLength = "__cm";
            averageRight_StrideLength = "__cm";
            average_Speed = Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SpeedDefault")?.ToString();
            score = "__";
            textEval = "__";
            time = Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SecondDefault")?.ToString();
            long startFrame = 0;
            long endFrame = 0;

            if (File.Exists(folderCoursePath_Content[numExercise] + @"\FileState.info"))
            {
                FileStateSave fileStateSave = new FileStateSave(folderCoursePath_Content[numExercise] + @"\FileState.info");
                startFrame = fileStateSave.fileStateInfo.Start_Frame;
                endFrame = fileStateSave.fileStateInfo.End_Frame;

                if (File.Exists(folderCoursePath_Content[numExercise] + @"\CourseResultControlInfo.info"))
                {
                    FileStateSave fileResultStateSave = new FileStateSave(folderCoursePath_Content[numExercise] + @"\CourseResultControlInfo.info");

                    if (startFrame == fileResultStateSave.fileStateInfo.Start_Frame && endFrame == fileResultStateSave.fileStateInfo.End_Frame)
                    {

                        if (File.Exists(folderCoursePath_Content[numExercise] + @"\resultImage_Top.png"))
                        {
                            imageSource_Top = new BitMapTransform().ToWpfBitmap(Image.FromStream(new MemoryStream(File.ReadAllBytes(folderCoursePath_Content[numExercise] + @"\resultImage_Top.png"))) as System.Drawing.Bitmap);
                        }
                        if (File.Exists(folderCoursePath_Content[numExercise] + @"\resultImage_Lateral.png"))
                        {
                            imageSource_Lateral = new BitMapTransform().ToWpfBitmap(Image.FromStream(new MemoryStream(File.ReadAllBytes(folderCoursePath_Content[numExercise] + @"\resultImage_Lateral.png"))) as System.Drawing.Bitmap);
                        }

                        return false;
                    }

                }

            }

            if (controlTime_ForceFinish) { return true; }
            while (
                WorkSpace.workSpace_playerControl1 == null ||
                WorkSpace.workSpace_playerControl1.IsVideoCharged == false
            )
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return true; }
            }

            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {

                int numDataFile = numExercise;
                MenuCourseXml course_XmlInfo = Get_CourseXmlInfo(folderCoursePath);
                // The offset between XML versions is 2 here instead of 6. For example, numExercise
                // 1 with XML version 1 and version 2 maps to 3.
                if (course_XmlInfo.courseInfo.Version == 1) { if (version != 1) { numDataFile = numExercise + 2; } } else { if (version == 1) { numDataFile = numExercise - 2; } }

                // A reload is forced when the selected item differs or the loaded measurement is
                // not a TUGテスト計測. This mirrors the rule described in the walk generator.
                if (CourseResultHelper.SelectedItem != numDataFile || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(TUGテスト計測))
                {
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    CourseResultHelper.SelectedItem = numDataFile;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                }
            });

            while (
                WorkSpace.workSpace_playerControl1 == null ||
                WorkSpace.workSpace_playerControl1.IsVideoCharged == false
            )
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return true; }
            }

            while (
                MeasureHelper.measureControlPlay1 == null ||
                (MeasureHelper.measureControlPlay1 as TUGテスト計測).IsAnalized == false
            )
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return true; }
            }


            var playerControl = WorkSpace.workSpace_playerControl1;
            WorkSpace.LinkModo = true;
            WorkSpace.numLinkModo = 1;

            //情報取得
            List<long> frameList;
            // The same result-table routine is called with true. Its fifth output is written into
            // average_Speed, replacing the default speed text set above, and frameList is not used
            // afterwards in this method.
            Get_ResultTable_Walk(numExercise, true, out averageLeft_StrideLength, out averageRight_StrideLength, out average_Speed, out frameList);
            
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                // Only the 3D view is turned, to angle 90. Unlike the walk flow, the color view
                // panel is neither kept nor changed.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
            });
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {
                // Only the 3D panel's settings are saved here, matching the single RestoreValues
                // call in the finally block.
                WorkSpace.workSpace_view2_3D.ToolPanel_KeepValues();
                WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(2);
                WorkSpace.workSpace_view2_3D.ToolPanel_BoneSelect(1);
                WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(false);
                WorkSpace.workSpace_view2_3D.ToolPanel_GuideLineSelect(false);
            });
            try
            {
                ImageSource saveImage;

                // The top image is saved only when GetImage_FromTop produced one. A null leaves
                // the output null and the previous resultImage_Top.png untouched on disk.
                GetImage_FromTop(out imageSource_Top);
                if (imageSource_Top != null)
                {
                    saveImage = imageSource_Top;

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
                    {
                        ManageImage.SaveDrawingToFile(saveImage, folderCoursePath_Content[numExercise] + @"\resultImage_Top.png");
                    });
                }

                // The lateral image follows the same rule: it is saved only when non-null, so an
                // older PNG may remain beside a new state file.
                GetImage_LastFrame(out imageSource_Lateral);
                if (imageSource_Lateral != null) {

                    saveImage = imageSource_Lateral;

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
                    {
                        ManageImage.SaveDrawingToFile(saveImage, folderCoursePath_Content[numExercise] + @"\resultImage_Lateral.png");
                    });
                } 



            }
            catch
            {
            }
            finally
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
                {
                    // Restores the 3D panel whether capture succeeded, threw into the empty catch,
                    // or was interrupted.
                    WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                });
            }

            if (controlTime_ForceFinish) { return true; }



            //時間
            TimeSpan total = (MeasureHelper.measureControlPlay1 as TUGテスト計測).EndTime - (MeasureHelper.measureControlPlay1 as TUGテスト計測).StartTime;

            // The time is formatted as in the walk result, from the TUGテスト計測 start and end times.
            time = total.TotalSeconds.ToString("N1") + Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Second")?.ToString();

            //Score
            score = "__";
            textEval = "__";
            // Only the time is scored. average_Speed keeps whatever the result table gave it.
            CalculateScore_TUG(total.TotalSeconds, out score, out textEval);


            //ステート更新
            try
            {
                // The frame range is recorded just as in the walk generator, so the next call can
                // reuse the two PNGs.
                FileStateSave fileState = new FileStateSave(folderCoursePath_Content[numExercise] + @"\CourseResultControlInfo.info");
                fileState.fileStateInfo.Start_Frame = WorkSpace.workSpace_playerControl1.startFrame;
                fileState.fileStateInfo.End_Frame = WorkSpace.workSpace_playerControl1.endFrame;
                fileState.Save();
            }
            catch { }

            return true;
        }

        /// <summary>
        /// Scores a duration where longer is better, using ascending thresholds: below level 1
        /// scores "1" and at or above level 4 scores "5". With illustrative thresholds 5, 10, 20
        /// and 30, a time of 12 lands in the range from 10 up to 20 and scores "3".
        /// </summary>
        private void CalculateScore_OneLeg(double totalSeconds, out String score, out String textEval)
        {
            score = "__";
            textEval = "__";

            // sex_val is compared by string value with localized resources. If a resource is
            // missing the lookup yields null, so a null sex_val would then match that branch.
            if (sex_val == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString())
            {
                if (totalSeconds < scoreLevels_OneLeg_M1)
                {
                    score = "1";
                    textEval = scoreLevels_OneLeg_M1_Text;
                }
                else if (totalSeconds >= scoreLevels_OneLeg_M1 && totalSeconds < scoreLevels_OneLeg_M2)
                {
                    score = "2";
                    textEval = scoreLevels_OneLeg_M2_Text;
                }
                else if (totalSeconds >= scoreLevels_OneLeg_M2 && totalSeconds < scoreLevels_OneLeg_M3)
                {
                    score = "3";
                    textEval = scoreLevels_OneLeg_M3_Text;
                }
                else if (totalSeconds >= scoreLevels_OneLeg_M3 && totalSeconds < scoreLevels_OneLeg_M4)
                {
                    score = "4";
                    textEval = scoreLevels_OneLeg_M4_Text;
                }
                else
                {
                    // The final else catches everything at or above level 4. It also catches any
                    // time the earlier ranges miss if the thresholds are not ascending.
                    score = "5";
                    textEval = scoreLevels_OneLeg_M5_Text;
                }
            }
            else if (sex_val == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString())
            {
                if (totalSeconds < scoreLevels_OneLeg_F1)
                {
                    score = "1";
                    textEval = scoreLevels_OneLeg_F1_Text;
                }
                else if (totalSeconds >= scoreLevels_OneLeg_F1 && totalSeconds < scoreLevels_OneLeg_F2)
                {
                    score = "2";
                    textEval = scoreLevels_OneLeg_F2_Text;
                }
                else if (totalSeconds >= scoreLevels_OneLeg_F2 && totalSeconds < scoreLevels_OneLeg_F3)
                {
                    score = "3";
                    textEval = scoreLevels_OneLeg_F3_Text;
                }
                else if (totalSeconds >= scoreLevels_OneLeg_F3 && totalSeconds < scoreLevels_OneLeg_F4)
                {
                    score = "4";
                    textEval = scoreLevels_OneLeg_F4_Text;
                }
                else
                {
                    score = "5";
                    textEval = scoreLevels_OneLeg_F5_Text;
                }
            }
        }

        /// <summary>
        /// Scores a duration where shorter is better, using descending thresholds. A time at or
        /// above level 1 scores "1", and anything below level 4 falls to "5". With illustrative
        /// thresholds 10, 8, 6 and 4, a time of 7 is at least 6 and below 8, so it scores "3". The
        /// chain assumes level 1 &gt; level 2 &gt; level 3 &gt; level 4.
        /// </summary>
        private void CalculateScore_WalkNormal(double totalSeconds, out String score, out String textEval)
        {
            score = "__";
            textEval = "__";

            // As with the other score tables, a sex_val matching neither resource leaves both
            // outputs as "__".
            if (sex_val == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString())
            {
                if (totalSeconds >= scoreLevels_WalkNormal_M1)
                {
                    score = "1";
                    textEval = scoreLevels_WalkNormal_M1_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkNormal_M2 && totalSeconds < scoreLevels_WalkNormal_M1)
                {
                    score = "2";
                    textEval = scoreLevels_WalkNormal_M2_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkNormal_M3 && totalSeconds < scoreLevels_WalkNormal_M2)
                {
                    score = "3";
                    textEval = scoreLevels_WalkNormal_M3_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkNormal_M4 && totalSeconds < scoreLevels_WalkNormal_M3)
                {
                    score = "4";
                    textEval = scoreLevels_WalkNormal_M4_Text;
                }
                else
                {
                    score = "5";
                    textEval = scoreLevels_WalkNormal_M5_Text;
                }
            }
            else if (sex_val == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString())
            {
                if (totalSeconds >= scoreLevels_WalkNormal_F1)
                {
                    score = "1";
                    textEval = scoreLevels_WalkNormal_F1_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkNormal_F2 && totalSeconds < scoreLevels_WalkNormal_F1)
                {
                    score = "2";
                    textEval = scoreLevels_WalkNormal_F2_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkNormal_F3 && totalSeconds < scoreLevels_WalkNormal_F2)
                {
                    score = "3";
                    textEval = scoreLevels_WalkNormal_F3_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkNormal_F4 && totalSeconds < scoreLevels_WalkNormal_F3)
                {
                    score = "4";
                    textEval = scoreLevels_WalkNormal_F4_Text;
                }
                else
                {
                    score = "5";
                    textEval = scoreLevels_WalkNormal_F5_Text;
                }
            }
        }

        /// <summary>
        /// Same descending scheme as the normal walk, with its own threshold and text tables. It is
        /// chosen by isQuick in the walk generator. Shorter times score higher, and times below
        /// level 4 score "5".
        /// </summary>
        private void CalculateScore_WalkQuick(double totalSeconds, out String score, out String textEval)
        {
            score = "__";
            textEval = "__";

            if (sex_val == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString())
            {
                if (totalSeconds >= scoreLevels_WalkQuick_M1)
                {
                    score = "1";
                    textEval = scoreLevels_WalkQuick_M1_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkQuick_M2 && totalSeconds < scoreLevels_WalkQuick_M1)
                {
                    score = "2";
                    textEval = scoreLevels_WalkQuick_M2_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkQuick_M3 && totalSeconds < scoreLevels_WalkQuick_M2)
                {
                    score = "3";
                    textEval = scoreLevels_WalkQuick_M3_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkQuick_M4 && totalSeconds < scoreLevels_WalkQuick_M3)
                {
                    score = "4";
                    textEval = scoreLevels_WalkQuick_M4_Text;
                }
                else
                {
                    score = "5";
                    textEval = scoreLevels_WalkQuick_M5_Text;
                }
            }
            else if (sex_val == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString())
            {
                if (totalSeconds >= scoreLevels_WalkQuick_F1)
                {
                    score = "1";
                    textEval = scoreLevels_WalkQuick_F1_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkQuick_F2 && totalSeconds < scoreLevels_WalkQuick_F1)
                {
                    score = "2";
                    textEval = scoreLevels_WalkQuick_F2_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkQuick_F3 && totalSeconds < scoreLevels_WalkQuick_F2)
                {
                    score = "3";
                    textEval = scoreLevels_WalkQuick_F3_Text;
                }
                else if (totalSeconds >= scoreLevels_WalkQuick_F4 && totalSeconds < scoreLevels_WalkQuick_F3)
                {
                    score = "4";
                    textEval = scoreLevels_WalkQuick_F4_Text;
                }
                else
                {
                    score = "5";
                    textEval = scoreLevels_WalkQuick_F5_Text;
                }
            }
        }

        /// <summary>
        /// Same descending scheme applied to the TUG elapsed time. At or above level 1 scores "1",
        /// each lower band scores one more, and below level 4 scores "5". An unmatched sex_val
        /// leaves "__".
        /// </summary>
        private void CalculateScore_TUG(double totalSeconds, out String score, out String textEval)
        {
            score = "__";
            textEval = "__";

            if (sex_val == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString())
            {
                if (totalSeconds >= scoreLevels_TUG_M1)
                {
                    score = "1";
                    textEval = scoreLevels_TUG_M1_Text;
                }
                else if (totalSeconds >= scoreLevels_TUG_M2 && totalSeconds < scoreLevels_TUG_M1)
                {
                    score = "2";
                    textEval = scoreLevels_TUG_M2_Text;
                }
                else if (totalSeconds >= scoreLevels_TUG_M3 && totalSeconds < scoreLevels_TUG_M2)
                {
                    score = "3";
                    textEval = scoreLevels_TUG_M3_Text;
                }
                else if (totalSeconds >= scoreLevels_TUG_M4 && totalSeconds < scoreLevels_TUG_M3)
                {
                    score = "4";
                    textEval = scoreLevels_TUG_M4_Text;
                }
                else
                {
                    score = "5";
                    textEval = scoreLevels_TUG_M5_Text;
                }
            }
            else if (sex_val == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString())
            {
                if (totalSeconds >= scoreLevels_TUG_F1)
                {
                    score = "1";
                    textEval = scoreLevels_TUG_F1_Text;
                }
                else if (totalSeconds >= scoreLevels_TUG_F2 && totalSeconds < scoreLevels_TUG_F1)
                {
                    score = "2";
                    textEval = scoreLevels_TUG_F2_Text;
                }
                else if (totalSeconds >= scoreLevels_TUG_F3 && totalSeconds < scoreLevels_TUG_F2)
                {
                    score = "3";
                    textEval = scoreLevels_TUG_F3_Text;
                }
                else if (totalSeconds >= scoreLevels_TUG_F4 && totalSeconds < scoreLevels_TUG_F3)
                {
                    score = "4";
                    textEval = scoreLevels_TUG_F4_Text;
                }
                else
                {
                    score = "5";
                    textEval = scoreLevels_TUG_F5_Text;
                }
            }
        }

    }
}
