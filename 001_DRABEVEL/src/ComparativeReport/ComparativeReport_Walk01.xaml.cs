/*
 * Builds a printable before/after comparison report for a walking exercise from two course result
 * folders, one earlier and one later. Date labels come from the first eight characters of each
 * folder name, and the comment text and logo come from the course folder. GenerateContent then
 * fills three bar charts from each folder's score CSV, captures left and right color video frames,
 * and renders lateral and top multi-frame 3D images. Images are cached as PNG files inside each
 * exercise subfolder and regenerated only when Check_ControlFileState fails or a file is missing.
 * Rendering drives the shared workspace player and 3D view by seeking frames, raising PrintDialog
 * capture flags and polling until they clear, stopping whenever _controlTime_ForceFinish is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DRABEVEL.CourseResult;
using DRABEVEL.Measure;
using Color = System.Drawing.Color;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;

namespace DRABEVEL.ComparativeReport
{
    /// <summary>
    /// Interação lógica para ComparativeReport_Walk01.xaml
    /// </summary>
    public partial class ComparativeReport_Walk01 : CourseResult.CourseResult_Base
    {
        /// <summary>
        /// Root folder of the later session. It is also the path handed to the base constructor.
        /// </summary>
        string _coursePath_Later;
        /// <summary>
        /// Root folder of the earlier session that the later one is compared against.
        /// </summary>
        string _coursePath_Before;
        /// <summary>
        /// Subfolders of the later session from Directory.GetDirectories, indexed by exercise
        /// number to reach one exercise's result folder.
        /// </summary>
        string[] _folderCoursePath_Content_Later;
        /// <summary>
        /// Subfolders of the earlier session, indexed the same way as the later array so both sides
        /// of the report use the same exercise slot.
        /// </summary>
        string[] _folderCoursePath_Content_Before;

        /// <summary>
        /// Index into both subfolder arrays, used for the cached images and the video load. Its
        /// default value of 0 selects the first subfolder. Generate_Charts reads index 0 directly
        /// instead.
        /// </summary>
        byte _exerciseNumber_Walk;

        /// <summary>
        /// Stores both session roots and lists their subfolders. If either directory cannot be
        /// read, the error is only logged and the arrays that were not yet filled stay null, so any
        /// later indexing into them throws inside the callers' try blocks.
        /// </summary>
        public ComparativeReport_Walk01(string currentPath, string beforePath) : base(currentPath, 1)
        {
            try
            {
                InitializeComponent();

                this._coursePath_Later = currentPath;
                this._coursePath_Before = beforePath;

                this._folderCoursePath_Content_Later = Directory.GetDirectories(_coursePath_Later);
                this._folderCoursePath_Content_Before = Directory.GetDirectories(_coursePath_Before);
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }


        /// <summary>
        /// Fills the header on the window's dispatcher, then hands GenerateContent and PDF_AutoSave
        /// to the base CommonGenerateContent. The header must be set first because Generate_Charts
        /// re-reads txt_Before_Date and txt_Later_Date to build its axis labels.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                txt_CourseName.Text = "歩行計測コース - 比較帳票";

                txt_patientCode.Text = "No：" + WorkSpace.myPatient.Code;
                txt_patientName.Text = WorkSpace.myPatient.Name;

                // Print time in the form yyyy/MM/dd HH:mm. The slashes are escaped so they stay
                // literal instead of becoming the culture's date separator. If formatting throws,
                // an underscore template is shown instead.
                DateTime date = DateTime.Now;
                try
                {
                    txt_date.Text = "印刷日時　" + date.ToString(@"yyyy\/MM\/dd HH:mm");
                }
                catch
                {
                    txt_date.Text = "印刷日時　____/__/__ __:__";
                }

                string courseName = CourseResultHelper.ShowCourseXml.courseInfo.CourseTitle;

                //Comment
                try
                {
                    // Loads DefaultComment.txt from the course folder into the comment box. If the
                    // file is missing or unreadable, the exception is logged and the box keeps its
                    // XAML content.
                    string defaultCommentFile = Path.Combine(WorkSpace_View_Menu.GetCuorsePath(courseName), "DefaultComment.txt");
                    txt_comment.Text = File.ReadAllText(defaultCommentFile);
                }
                catch (Exception ex)
                {
                    LogOut.Write(ex, LogOut.LogLevel.Normal);
                }

                //Get Date
                string folderNameBefore;
                // The folder name must have at least 14 characters or Substring throws. Only the
                // first eight are used, as four year digits, two month digits and two day digits
                // joined with slashes. There is no try block here.
                folderNameBefore = Path.GetFileName(_coursePath_Before).Substring(0, 14);
                this.txt_Before_Date.Text = folderNameBefore.Substring(0, 4) + "/" + folderNameBefore.Substring(4, 2) + "/" + folderNameBefore.Substring(6, 2);

                string folderNameLater;
                folderNameLater = Path.GetFileName(_coursePath_Later).Substring(0, 14);
                this.txt_Later_Date.Text = folderNameLater.Substring(0, 4) + "/" + folderNameLater.Substring(4, 2) + "/" + folderNameLater.Substring(6, 2);

                string path_logo_small;
                // Course logo. GetAndPut_Image does nothing when the file does not exist, so a
                // course without ReportLogo.png just shows an empty image control.
                path_logo_small = WorkSpace_View_Menu.GetCuorsePath(courseName) + @"\ReportLogo.png";
                GetAndPut_Image(path_logo_small, img_logo_small);
            });

            CommonGenerateContent(GenerateContent, PDF_AutoSave);
        }

        /// <summary>
        /// Raises the workspace NotShow_ToolPanel flag only when the close actually goes ahead,
        /// that is, when no handler cancelled it in the base OnClosing.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                WorkSpace.NotShow_ToolPanel = true;
            }
        }
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Prints through the base helper, passing the controls grid and a single printable
            // visual, the vertical page grid.
            CommonPrint(grid_controls, new System.Collections.Generic.List<Visual>() { gridToPrint_Vertical }, false);
        }
        private void PDF_AutoSave()
        {
        }

        /// <summary>
        /// Invalidates stale caches, then produces charts, color frames and 3D images in that
        /// order. Any exception stops the remaining steps and is only logged.
        /// </summary>
        private void GenerateContent()
        {
            // Deletes the four cached report PNGs in a folder when Check_ControlFileState fails.
            // The generators below then see missing files and rebuild them. File.Delete does not
            // throw for a file that does not exist.
            void CheckAndDelete(string folder_path)
            {
                if (!Check_ControlFileState(folder_path))
                {
                    File.Delete(Path.Combine(folder_path, "cr_colorImg_L.png"));
                    File.Delete(Path.Combine(folder_path, "cr_colorImg_R.png"));
                    File.Delete(Path.Combine(folder_path, "cr_3DLateralImg_MultyFrame.png"));
                    File.Delete(Path.Combine(folder_path, "cr_3DTopImg_MultyFrame.png"));
                }
            }

            try
            {
                //Pegar se precisar refazer charts
                CheckAndDelete(this._folderCoursePath_Content_Before[this._exerciseNumber_Walk]);
                CheckAndDelete(this._folderCoursePath_Content_Later[this._exerciseNumber_Walk]);

                Generate_Charts();
                Get_ColorImage();
                Get_3DTopLaterallMultyFrame();
                
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// Puts the left and right color frames and their step numbers for both sessions into the
        /// report, generating them first if needed.
        /// </summary>
        private void Get_ColorImage()
        {
            // Regenerates when the control state check fails or the left PNG is missing. It then
            // writes the chosen step indices to cr_numStepToPrint.info as "left,right". Otherwise
            // it reads that pair back. A missing or malformed info file leaves both at -1.
            void CheckAndGenerate(string folderPath, Image img_1, Image img_2, TextBlock tblock_1, TextBlock tblock_2)
            {
                int _stepToPrint_Left = -1;
                int _stepToPrint_Right = -1;
                string imageColor_filePath_L = Path.Combine(folderPath, "cr_colorImg_L.png");
                string imageColor_filePath_R = Path.Combine(folderPath, "cr_colorImg_R.png");
                string numStepsInfo_filePath = Path.Combine(folderPath, "cr_numStepToPrint.info");

                // Only the left image is tested here. A missing right image on its own does not
                // trigger regeneration; it simply isn't shown.
                if (!Check_ControlFileState(folderPath) || !File.Exists(imageColor_filePath_L))
                {
                    Generate_ColorImages(folderPath, out _stepToPrint_Left, out _stepToPrint_Right);
                    File.WriteAllText(numStepsInfo_filePath, _stepToPrint_Left.ToString("N0") + "," + _stepToPrint_Right.ToString("N0"));
                }
                else
                {
                    try
                    {
                        string info_read = File.ReadAllText(numStepsInfo_filePath);
                        string[] parts = info_read.Split(',');
                        _stepToPrint_Left = int.Parse(parts[0]);
                        _stepToPrint_Right = int.Parse(parts[1]);
                    }
                    catch (Exception e)
                    {
                        LogOut.Write(e, LogOut.LogLevel.Normal);
                    }
                }

                GetAndPut_Image(imageColor_filePath_L, img_1);
                GetAndPut_Image(imageColor_filePath_R, img_2);
                this.Dispatcher.Invoke(() =>
                {
                    // Step labels show "_" for any value of zero or below. This covers -1, meaning
                    // no step was found or the info file could not be read.
                    tblock_1.Text = _stepToPrint_Left > 0 ? _stepToPrint_Left.ToString("N0") : "_";
                    tblock_2.Text = _stepToPrint_Right > 0 ? _stepToPrint_Right.ToString("N0") : "_";
                });
            }
            try
            {
                CheckAndGenerate(this._folderCoursePath_Content_Before[this._exerciseNumber_Walk],
                        img_Before_Color_1, img_Before_Color_2, txt_Before_numStep_L, txt_Before_numStep_R); 
                CheckAndGenerate(this._folderCoursePath_Content_Later[this._exerciseNumber_Walk],
                        img_Later_Color_1, img_Later_Color_2, txt_Later_numStep_L, txt_Later_numStep_R);

            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Same cache-or-generate pattern as Get_ColorImage, for the top and lateral multi-frame 3D
        /// images. Either file missing triggers a rebuild. The info file is rewritten on rebuild
        /// but never read here.
        /// </summary>
        private void Get_3DTopLaterallMultyFrame()
        {
            void CheckAndGenerate(string folderPath, Image img_top, Image img_lateral)
            {
                int _stepToPrint_Left = -1;
                int _stepToPrint_Right = -1;
                string imageTop_filePath = Path.Combine(folderPath, "cr_3DTopImg_MultyFrame.png");
                string imageLateral_filePath = Path.Combine(folderPath, "cr_3DLateralImg_MultyFrame.png");
                string numStepsInfo_filePath = Path.Combine(folderPath, "cr_numStepToPrint.info");

                if (!Check_ControlFileState(folderPath) || !File.Exists(imageTop_filePath) || !File.Exists(imageLateral_filePath))
                {
                    Generate_3DMultyFrame_TopLateral(folderPath, out _stepToPrint_Left, out _stepToPrint_Right);
                    File.WriteAllText(numStepsInfo_filePath, _stepToPrint_Left.ToString("N0") + "," + _stepToPrint_Right.ToString("N0"));
                }

                GetAndPut_Image(imageTop_filePath, img_top);
                GetAndPut_Image(imageLateral_filePath, img_lateral);
            }
            try
            {
                CheckAndGenerate(this._folderCoursePath_Content_Before[this._exerciseNumber_Walk],
                        img_Before_3DTop_1, img_Before_3DLateral_1); 
                CheckAndGenerate(this._folderCoursePath_Content_Later[this._exerciseNumber_Walk],
                        img_Later_3DTop_1, img_Later_3DLateral_1);

            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// Loads a PNG through System.Drawing on the window's dispatcher and sets it as the WPF
        /// Image source. The using block disposes the GDI+ bitmap, which releases the file lock
        /// taken by Image.FromFile. A missing file is skipped silently, and load errors are logged.
        /// </summary>
        private void GetAndPut_Image(string img_path, Image imageControl)
        {
            try
            {
                if (File.Exists(img_path))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        using (Bitmap loadedBitmap = (Bitmap)System.Drawing.Image.FromFile(img_path))
                        {
                            imageControl.Source = (new BitMapTransform().ToWpfBitmap(loadedBitmap)).Clone();
                        }
                    });
                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Blocks, while pumping messages, until the workspace player exists and has a video
        /// loaded, then makes sure it is this exercise's file analysed by a 歩行計測_総合 measure
        /// control. Every wait returns early when _controlTime_ForceFinish is set, so callers must
        /// check that flag themselves.
        /// </summary>
        private void CheckAndLoadVideo(string path, int numExercise)
        {
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return;
                }
            }

            // A reload is needed when a different file is open or the current measure control is
            // missing or of another type. The request runs on the workspace dispatcher through
            // Force_SendPlayFileSlected with the exercise selected in CourseResultHelper.
            if (!(WorkSpace.workSpace_playerControl1.FileName == path)
                   || MeasureHelper.measureControlPlay1 == null
                   || MeasureHelper.measureControlPlay1.GetType() != typeof(歩行計測_総合))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // IsVideoCharged is cleared before the load is requested. Without this,
                        // the following wait could see the old file's true flag and go on before
                        // the new video is loaded.
                        if(WorkSpace.workSpace_playerControl1 != null) 
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = numExercise;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(path, CourseResultHelper.CourseResult_title);
                    })
                );

                while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();

                    if (_controlTime_ForceFinish)
                    {
                        return;
                    }
                }
            }

            // The cast assumes the measure control is 歩行計測_totally of type 歩行計測_総合 once non-null.
            // The loop waits until its analysis has finished, because step data is read right
            // after.
            while (MeasureHelper.measureControlPlay1 == null
                || !((歩行計測_総合)MeasureHelper.measureControlPlay1).IsAnalized)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (_controlTime_ForceFinish)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Picks one left and one right step index to illustrate, or -1 for a side without a pick.
        /// With 0 or 1 steps both stay -1. With 2 to 4 steps, steps 1 and 2 are assigned by their
        /// own side, and step 0 is never used. Above 4 steps, a step roughly three quarters of the
        /// way through is chosen.
        /// </summary>
        private void SearchStepToPrint(out int _stepToPrint_Left, out int _stepToPrint_Right)
        {
            _stepToPrint_Left = -1;
            _stepToPrint_Right = -1;

            _3D_Steps steps = ((歩行計測_総合)MeasureHelper.measureControlPlay1).stepsHelper;

            int count = steps.Count;
            if (count == 1)
            {
                return;
            }

            if (count <= 4)
            {
                if (count > 1)
                {
                    if (steps.Get(1).side == _3D_Steps.Side.RIGHT)
                    {
                        _stepToPrint_Right = 1;
                    }
                    else
                    {
                        _stepToPrint_Left = 1;
                    }
                }
                if (count > 2)
                {
                    if (steps.Get(2).side == _3D_Steps.Side.RIGHT)
                    {
                        _stepToPrint_Right = 2;
                    }
                    else
                    {
                        _stepToPrint_Left = 2;
                    }
                }
                return;
            }

            // xx backs off a quarter of the remaining steps from the end. For count 9 this is 8/4
            // = 2, so xx = 9-1-2 = 6. For count 6 it is ceil(5/4) = 2, so xx = 3.
            int xx = count - 1 - (int)Math.Ceiling((count - 1) / 4.0);

            // The right step is xx if step xx is a right step, otherwise the one before it. This
            // relies on left and right steps alternating.
            _stepToPrint_Right = steps.Get(xx).side == _3D_Steps.Side.RIGHT ? xx : xx - 1;
            //Considerar que direita sempre vem antes da esquerda

            if (count <= 8)
            {
                _stepToPrint_Left = _stepToPrint_Right - 1;
                return;
            }
            _stepToPrint_Left = _stepToPrint_Right - 3;
        }
        /// <summary>
        /// Captures color video frames at the chosen left and right steps into cr_colorImg_L.png
        /// and cr_colorImg_R.png. It returns the chosen step indices. The color view's tool panel
        /// values are saved before capture and restored in finally, even after an error or early
        /// return.
        /// </summary>
        private void Generate_ColorImages(string path, out int _stepToPrint_Left, out int _stepToPrint_Right)
        {
            _stepToPrint_Left = -1;
            _stepToPrint_Right = -1;

            try
            {
                CheckAndLoadVideo(path, _exerciseNumber_Walk);

                SearchStepToPrint(out _stepToPrint_Left, out _stepToPrint_Right);

                // Kept in a local so the GetImage lambda below can seek with it.
                WorkSapace_PlayerControl playerControl = WorkSpace.workSpace_playerControl1;


                WorkSpace.LinkModo = true;
                WorkSpace.numLinkModo = 1;
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                });
                // DoEvents plus a 500 ms pause give the switch to the color view time to take
                // effect before its tool panel is changed on the workspace dispatcher.
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(500);

                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
                    })
                );
                // Seeks the player to the step's frame and waits until NumFrameVideo1 reports that
                // frame. It then sets both capture flags and polls until both are false again
                // before reading PrintDialog.VideoImage.
                Action<int, string> GetImage = (int numStep, string file_name) =>
                {
                    _3D_Steps steps = ((歩行計測_総合)MeasureHelper.measureControlPlay1).stepsHelper;
                    long frame = steps.Get(numStep).numFrame;

                    string imageColor_filePath = "";

                    imageColor_filePath = Path.Combine(path, file_name);
                    playerControl.GoToFrame(frame);
                    while (WorkSapace_PlayerControl.NumFrameVideo1 != frame)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();

                        if (_controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // Extra half-second pause after the frame matches, before the capture is
                    // requested.
                    Thread.Sleep(500);

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetVideoImage_Flag1 = true;
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();

                        if (_controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // Keeps the middle half of the frame by cutting a quarter of the width from
                    // each side. A 1280-pixel-wide frame gives croppedZone 320 and a
                    // 640-pixel-wide result at full height.
                    int croppedZone = 0;
                    this.Dispatcher.Invoke(() =>
                    {
                        ImageSource img_source = PrintDialog.VideoImage.Clone();
                        croppedZone = (int)img_source.Width / 4;
                        img_source = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)img_source), new Int32Rect(croppedZone, 0, (int)img_source.Width - croppedZone * 2, (int)img_source.Height));
                        ManageImage.SaveDrawingToFile(img_source, imageColor_filePath, 1.0);
                    });
                };
                // A side with no chosen step gets its old PNG deleted, so a stale image from an
                // earlier run is not shown for it.
                if (_stepToPrint_Left != -1)
                    GetImage(_stepToPrint_Left, "cr_colorImg_L.png");
                else
                {
                    File.Delete(Path.Combine(path, "cr_colorImg_L.png"));
                }
                if (_stepToPrint_Right != -1)
                    GetImage(_stepToPrint_Right, "cr_colorImg_R.png");
                else
                {
                    File.Delete(Path.Combine(path, "cr_colorImg_R.png"));
                }

                // The control state is saved only when the run was not force-finished. An
                // interrupted run is therefore regenerated next time.
                if (_controlTime_ForceFinish)
                {
                    return;
                }
                Save_ControlFileState(path);
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
            finally
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
                {
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                }));
            }
        }
        /// <summary>
        /// Builds the lateral and top multi-frame 3D images. It switches the 3D view, saves and
        /// changes its tool panel, and captures per-step bodies between InitMultyPaintBody and
        /// EndMultyPaintBody. It then composes each image through DrawMultyPaintBody and
        /// GetMultyPaintBody_Image. Each EndMultyPaintBody sits in a finally block so a failed
        /// capture still ends that paint session.
        /// </summary>
        private void Generate_3DMultyFrame_TopLateral(string path, out int _stepToPrint_Left, out int _stepToPrint_Right)
        {
            _stepToPrint_Left = -1;
            _stepToPrint_Right = -1;

            try
            {
                CheckAndLoadVideo(path, _exerciseNumber_Walk);

                SearchStepToPrint(out _stepToPrint_Left, out _stepToPrint_Right);

                WorkSpace.LinkModo = true;
                WorkSpace.numLinkModo = 1;
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                });
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(500);


                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    })
                );


                try
                {
                    //Paint body
                    if (_stepToPrint_Left != -1)
                    {
                        // Per-step lateral captures are saved as cr_3DLateralImg_L.png and
                        // cr_3DLateralImg_R.png. A side with no chosen step has its old file
                        // deleted instead.
                        GetImage3D_ForMultyPaintBody(_stepToPrint_Left, Path.Combine(path, "cr_3DLateralImg_L.png"));
                    }
                    else
                    {
                        File.Delete(Path.Combine(path, "cr_3DLateralImg_L.png"));
                    }

                    if (_stepToPrint_Right != -1)
                    {
                        GetImage3D_ForMultyPaintBody(_stepToPrint_Right, Path.Combine(path, "cr_3DLateralImg_R.png"));
                    }
                    else
                    {
                        File.Delete(Path.Combine(path, "cr_3DLateralImg_R.png"));
                    }

                    if (_controlTime_ForceFinish)
                    {
                        return;
                    }

                    OpenTK_Body.DrawMultyPaintBody(20, null, 29, OpenTK_Body.Type_DrawMultyPaintBody_PlaneView.X_PLANE);
                    GetMultyPaintBody_Image(Path.Combine(path, "cr_3DLateralImg_MultyFrame.png"), GetMultyPaintBody_Image_Type.LATERAL);
                }
                finally
                {
                    OpenTK_Body.EndMultyPaintBody();
                }

                try
                {
                    //Paint top
                    int _stepToPrint_toEnd = ((歩行計測_総合)MeasureHelper.measureControlPlay1).stepsHelper.Count - 1;

                    if (_stepToPrint_toEnd != -1)
                    {
                        GetImage3D_ForMultyPaintBody(_stepToPrint_toEnd, Path.Combine(path, "cr_3DLastStep.png"));
                    }
                    else
                    {
                        File.Delete(Path.Combine(path, "cr_3DLastStep.png"));
                    }

                    if (_controlTime_ForceFinish)
                    {
                        return;
                    }

                    OpenTK_Body.DrawMultyPaintBody(null, null, 28, OpenTK_Body.Type_DrawMultyPaintBody_PlaneView.NO_USE);
                    GetMultyPaintBody_Image(Path.Combine(path, "cr_3DTopImg_MultyFrame.png"), GetMultyPaintBody_Image_Type.TOP);
                }
                finally
                {
                    OpenTK_Body.EndMultyPaintBody();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }
                // As with the color images, the control state is recorded only after both 3D
                // images finished without a forced stop.
                Save_ControlFileState(path);
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
            finally
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
                {
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                }));
            }
        }
        /// <summary>
        /// Seeks to a step's frame and waits for the player to reach it, then starts a multi-paint
        /// body session. It then requests a 3D capture twice, polling each time until
        /// GetCurrent3DImage_Flag2 and GetImage_Flag are both false. The image available after the
        /// second wait is the one saved. A forced stop returns before anything is written.
        /// </summary>
        private void GetImage3D_ForMultyPaintBody(int numStep, string pathToSave)
        {
            _3D_Steps steps = ((歩行計測_総合)MeasureHelper.measureControlPlay1).stepsHelper;
            long frame = steps.Get(numStep).numFrame;


            WorkSpace.workSpace_playerControl1.GoToFrame(frame);
            while (WorkSapace_PlayerControl.NumFrameVideo1 != frame)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return;
                }
            }
            OpenTK_Body.InitMultyPaintBody();

            Thread.Sleep(500);

            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetCurrent3DImage_Flag2 = true;
            while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return;
                }
            }

            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetCurrent3DImage_Flag2 = true;
            while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return;
                }
            }

            this.Dispatcher.Invoke(() =>
            {
                ImageSource img_source = PrintDialog.Current3DImage2.Clone();

                // The crop rectangle spans the whole image, so this only wraps the captured
                // BitmapImage in a CroppedBitmap that SaveDrawingToFile accepts. The cast throws
                // if the capture is not a BitmapImage.
                img_source = new CroppedBitmap((BitmapImage)img_source, new Int32Rect(0, 0, (int)img_source.Width, (int)img_source.Height));
                ManageImage.SaveDrawingToFile(img_source, pathToSave, 1.0);
            });
        }
        enum GetMultyPaintBody_Image_Type
        {
            TOP,
            LATERAL
        }
        /// <summary>
        /// Positions the 3D camera for the requested view, hides the direction HUD, captures twice
        /// like GetImage3D_ForMultyPaintBody, then crops and saves. HudDirectionControl.IsHide is
        /// reset in finally on the workspace dispatcher, so the HUD comes back even after an error
        /// or forced stop.
        /// </summary>
        private void GetMultyPaintBody_Image(string pathToSave, GetMultyPaintBody_Image_Type type)
        {
            try
            {
                // Lateral sequence: turn to (0,0), zoom out 15, turn back to (90,0), then zoom in
                // 4. Each step gets DoEvents and a 500 ms pause so the view updates before the
                // next command.
                if (type == GetMultyPaintBody_Image_Type.LATERAL)
                {
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                        })
                    );
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);

                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomOut(15);
                        })
                    );
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);

                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                        })
                    );
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomIn(4);
                        })
                    );
                }
                else
                {
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                            // Top sequence: turn to (0,270) and zoom out 14, with no later zoom
                            // in.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
                        })
                    );
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);

                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomOut(14);
                        })
                    );
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);

                }

                HudDirectionControl.IsHide = true;
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(500);

                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();

                    if (_controlTime_ForceFinish)
                    {
                        return;
                    }
                }

                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();

                    if (_controlTime_ForceFinish)
                    {
                        return;
                    }
                }

                if (type == GetMultyPaintBody_Image_Type.LATERAL)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        ImageSource img_source = PrintDialog.Current3DImage2.Clone();

                        int croppedZone;
                        // Vertical crop depends on the subject's ankle-to-head height. Below 175
                        // cm a quarter of the height is cut from top and bottom, otherwise a
                        // fifth. For a 1000-pixel-high image that leaves 500 or 600 pixels.
                        if (((歩行計測_総合)MeasureHelper.measureControlPlay1).AnkleToHead_cm < 175)
                        {
                            croppedZone = (int)img_source.Height / 4;
                        }
                        else
                        {
                            croppedZone = (int)img_source.Height / 5;
                        }

                        // Both horizontal margins are width × 1.05 / 11.5. A 1150-pixel-wide image
                        // loses 105 pixels on each side, leaving 940.
                        int croppedZone_x1 = (int)((int)img_source.Width * 1.05 / 11.5);
                        int croppedZone_x2 = (int)((int)img_source.Width * 1.05 / 11.5);

                        img_source = new CroppedBitmap((BitmapImage)img_source, new Int32Rect(croppedZone_x1, croppedZone, (int)img_source.Width - (croppedZone_x1 + croppedZone_x2), (int)img_source.Height - croppedZone * 2));
                        ManageImage.SaveDrawingToFile(img_source, pathToSave, 1.0);
                    });
                }
                else
                {
                    ImageSource img_source = PrintDialog.Current3DImage2.Clone();
                    // Top view keeps the middle third of the width. A 900-pixel-wide capture loses
                    // 300 on each side and keeps 300. The result is then rotated 270 degrees.
                    int croppedZone = (int)img_source.Width / 3;
                    img_source = new CroppedBitmap((BitmapImage)img_source, new Int32Rect(croppedZone, 0, (int)img_source.Width - croppedZone * 2, (int)img_source.Height));


                    TransformedBitmap tb = new TransformedBitmap(); // Create a TransformedBitmap based off of the BitmapSource
                    tb.BeginInit();
                    tb.Source = img_source as BitmapSource; // Specify the source

                    RotateTransform transform = new RotateTransform(270); // Create a rotation transform for 270 degrees

                    tb.Transform = transform; // Set the transform of the TransformedBitmap

                    tb.EndInit();
                    // Freezing the rotated bitmap makes it read-only, which lets it be passed to
                    // the window's dispatcher for saving.
                    tb.Freeze();

                    if (tb != null)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            ManageImage.SaveDrawingToFile(tb, pathToSave, 1.0);
                        }));
                    }
                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
            finally
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        HudDirectionControl.IsHide = false;
                    })
                );
            }
        }
        /// <summary>
        /// Reads each session's score CSV, always from subfolder index 0 of each root, and draws
        /// three before/after column charts: left step length, right step length and walking speed.
        /// Step lengths are multiplied by 100, turning metres into centimetres on a 0–80 axis in
        /// steps of 20. Speed goes on a 0–60 axis in steps of 10.
        /// </summary>
        private void Generate_Charts()
        {
            Get_ResultTable(_folderCoursePath_Content_Before[0], out double stepLengthM_R_Before, out double stepLengthM_L_Before, out double speed_mBymin_Before);
            Get_ResultTable(_folderCoursePath_Content_Later[0], out double stepLengthM_R_Later, out double stepLengthM_L_Later, out double speed_mByminin_Later);

            this.Dispatcher.Invoke(() =>
            {
                // Turns the header's yyyy/MM/dd text into a month/day axis label. Parsing the
                // month and formatting it with N0 drops its leading zero, so month 07 becomes 7.
                // The day keeps its two digits.
                string[] aa = txt_Before_Date.Text.Split('/');
                string folderNameBefore = decimal.Parse(aa[1]).ToString("N0") + "/" + aa[2];
                aa = txt_Later_Date.Text.Split('/');
                string folderNameLater = decimal.Parse(aa[1]).ToString("N0") + "/" + aa[2];

                //-----------
                Generate_Chart(chart_1,
                    folderNameBefore,    //Date_Before
                    folderNameLater, //Date_Laters
                    stepLengthM_L_Before * 100,     //Value_Before
                    stepLengthM_L_Later * 100,     //Value_Later
                    80,                //Ymax
                    0,                  //Ymin
                    20,                 //Yinterval
                    "cm", //Unity
                    System.Drawing.Color.FromArgb(255, 144, 144),
                    false,
                    img: chart_1_img);

                Generate_Chart(chart_2,
                    folderNameBefore,    //Date_Before
                    folderNameLater, //Date_Laters
                    stepLengthM_R_Before * 100,     //Value_Before
                    stepLengthM_R_Later * 100,     //Value_Later
                    80,                //Ymax
                    0,                  //Ymin
                    20,                 //Yinterval
                    "cm", //Unity
                    System.Drawing.Color.FromArgb(128, 192, 255),
                    false,
                    img: chart_2_img);

                Generate_Chart(chart_3,
                    folderNameBefore,    //Date_Before
                    folderNameLater, //Date_Laters
                    speed_mBymin_Before,     //Value_Before
                    speed_mByminin_Later,     //Value_Later
                    60,                //Ymax
                    0,                  //Ymin
                    10,                 //Yinterval
                    "m/分", //Unity
                    System.Drawing.Color.FromArgb(160, 192, 80),
                    true,
                    img: chart_3_img);
            });
        }
        /// <summary>
        /// Configures a WinForms chart with one column series of two points, before and after, then
        /// renders it into the given WPF Image. It adds to Titles, ChartAreas and Series without
        /// clearing them, and addresses the unit title as Titles[1] and the series as Series[0].
        /// Each chart therefore needs to start empty.
        /// </summary>
        private void Generate_Chart(System.Windows.Forms.DataVisualization.Charting.Chart chart, string dateBefore, string dateLater, double value_Before, double value_Later, double y_max, double y_min, double y_interval, string unity, System.Drawing.Color color, bool oneDecimal, Image img)
        {
            // A one-character blank title is added first, so the unit title added later is at
            // index 1.
            Title title = new Title("　");
            title.Font = new Font("Arial", 7f); ;
            chart.Titles.Add(title);
            chart.ChartAreas.Add("ChartArea1");

            chart.Width = 300;
            chart.Height = 222;
            chart.ChartAreas["ChartArea1"].AxisY.Maximum = y_max;
            chart.ChartAreas["ChartArea1"].AxisY.Minimum = y_min;

            chart.ChartAreas["ChartArea1"].AxisY.Interval = y_interval;
            chart.ChartAreas["ChartArea1"].AxisY.IsLabelAutoFit = true;
            chart.ChartAreas["ChartArea1"].AxisY.LabelAutoFitMaxFontSize = 12;
            chart.ChartAreas["ChartArea1"].AxisX.IsLabelAutoFit = true;
            chart.ChartAreas["ChartArea1"].AxisX.LabelAutoFitMaxFontSize = 11;
            chart.ChartAreas["ChartArea1"].AxisX.MajorGrid.Enabled = false;
            chart.ChartAreas["ChartArea1"].AxisX.LineColor = Color.FromArgb(192, 192, 192);
            chart.ChartAreas["ChartArea1"].AxisY.MajorGrid.LineColor = Color.FromArgb(192, 192, 192);
            chart.ChartAreas["ChartArea1"].AxisY.LineWidth = 0;

            System.Windows.Forms.DataVisualization.Charting.Series _series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            _series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column;
            _series1.Color = color;
            _series1.MarkerSize = 10;
            // With oneDecimal, values are added as floats and labelled with one decimal place.
            // Otherwise each value is added as text rounded by N0 to a whole number.
            if (oneDecimal)
            {
                _series1.Points.AddXY(dateBefore, ((float)value_Before));
                _series1.Points.AddXY(dateLater, ((float)value_Later));
                _series1.LabelFormat = "{0:0.0}";
            }
            else
            {
                _series1.Points.AddXY(dateBefore, value_Before.ToString("N0"));
                _series1.Points.AddXY(dateLater, value_Later.ToString("N0"));
            }
            _series1.IsValueShownAsLabel = true;
            _series1.LabelForeColor = Color.FromArgb(48, 48, 48);
            _series1.Font = new Font("Arial", 16, System.Drawing.FontStyle.Bold);
            chart.Titles.Add(unity);
            // Title position values are percentages of the chart, placing the unit near the
            // top-left corner.
            chart.Titles[1].Position.X = 7f;
            chart.Titles[1].Position.Y = 6f;
            chart.Titles[1].Font = new Font("Arial", 12f);

            chart.Series.Add(_series1);

            // Fixes the column width at 50 pixels.
            chart.Series[0]["PixelPointWidth"] = "50";
            img.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart);
        }
        /// <summary>
        /// Finds the first file in the folder whose path contains "score.csv" but not ".Bak". The
        /// header row is skipped. Column 1 of the Left_Average and Right_Average rows gives the
        /// step lengths, and column 3 of the Total_Average row gives the speed. Any missing file,
        /// missing row or parse error leaves the affected outputs at 0.0, and all exceptions are
        /// swallowed.
        /// </summary>
        private void Get_ResultTable(string folderPath, out double stepLenghtM_R, out double stepLenghtM_L, out double speed_mBys)
        {
            string pathFile = null;
            stepLenghtM_R = 0.0;
            stepLenghtM_L = 0.0;
            speed_mBys = 0.0;

            try
            {
                // An empty folder path skips the search, so pathFile stays null and all three
                // outputs remain zero.
                if (folderPath.Length >= 1)
                {
                    string[] files = Directory.GetFiles(folderPath);
                    foreach (string file in files)
                    {
                        if (file.Contains("score.csv"))
                        {
                            if (!file.Contains(".Bak"))
                            {
                                pathFile = file;
                                break;
                            }
                        }
                    }
                }

                if (pathFile != null && File.Exists(pathFile))
                {
                    CsvFileReader reader = new CsvFileReader(pathFile);
                    CsvRow r = new CsvRow();

                    // The first ReadRow consumes the header line before the loop scans the data
                    // rows.
                    reader.ReadRow(r);
                    while (reader.ReadRow(r))
                    {
                        if (r[0] == "Left_Average")
                        {
                            stepLenghtM_L = double.Parse(r[1]);
                        }
                        else if (r[0] == "Right_Average")
                        {
                            stepLenghtM_R = double.Parse(r[1]);
                        }
                        else if (r[0] == "Total_Average")
                        {
                            speed_mBys = double.Parse(r[3]);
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
