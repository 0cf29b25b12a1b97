/*
 * Runs a course: an ordered list of evaluation and training items read from a Course.xml file,
 * started one item per call of CourseExecute_Next, with all state held in static fields.
 * CourseExecute(string) loads the file, blocks exit, may force the guide lines on, and starts at
 * item 0. That first call locks the menus and creates a time-stamped output folder; each later
 * call shows the next item in the guide title and opens its evaluation window or training film.
 * The list of recorded exercise folders is kept in step with the counter, so a step back can
 * delete the last recording. Once the counter passes the last item or courseExecuteFinalize is
 * set, the course either deletes its output folder on a background thread, or writes its info and
 * comment, restores the menus and guide lines, and may show the result or restart a repeat course.
 */
using System.Windows.Forms;
namespace DRABEVEL.CourseResult
{
    internal class CourseExecuteHelper
    {
        #region Guide-Line Registry
        /// <summary>
        /// Set when the course switched a view's guide line on; only views flagged here get their
        /// saved state written back when the course ends or is cancelled.
        /// </summary>
        private static bool guideLine_Changed1 = false;
        private static bool guideLine_Changed2 = false;
        /// <summary>
        /// Guide-line state of each color view as read when a Grid2D course started.
        /// </summary>
        private static bool currentGuideLine1;
        private static bool currentGuideLine2;
        #endregion

        /// <summary>
        /// Name the running course was started with; reused for the comment header, for Comment.txt
        /// and to restart a repeat course.
        /// </summary>
        private static string menuCourseNamePath = "";
        /// <summary>
        /// Evaluation window opened by the latest "Evaluation" item; closed when the course
        /// finalizes or is cancelled because the user folder is missing.
        /// </summary>
        private static Evaluation myEvaluationCourse = null;
        /// <summary>
        /// True while a course runs. With the counter at 0 it decides whether CourseExecute_Next
        /// starts a new course or only clears the path list.
        /// </summary>
        public static bool courseExecuteActive = false;
        /// <summary>
        /// Read when finalizing: when true the course ends at once, the recorded folder may be
        /// deleted, and the comment window's third argument becomes false. In this class it is only
        /// reset to false, at the start of a course.
        /// </summary>
        public static bool courseExecuteFinalize = false;
        /// <summary>
        /// Output folder created at course start under HpgSettings.HpgTestFolder; evaluations, the
        /// course info xml, the comment and the result view all use it.
        /// </summary>
        public static string course_out_folder;


        /// <summary>
        /// Index of the next course item to start. CourseExecute_Next raises it by one after
        /// starting an item, so it also equals the number of items started so far.
        /// </summary>
        private static int courseSteepCounter = 0;
        /// <summary>
        /// Parsed Course.xml of the running course; null until CourseExecute(string) first finds a
        /// file.
        /// </summary>
        private static MenuCourseXml menuCourseXmlList = null;
        #region 記録済みのエクササイズフォールダへのパスのText リスト
        /// <summary>
        /// One entry per finished step: either a recorded exercise folder or "" when there is
        /// nothing to delete. It is kept as long as the counter, so a step back can delete the
        /// latest recording.
        /// </summary>
        private static System.Collections.Generic.List<string> ExecutedRecordedExercise_Paths = new System.Collections.Generic.List<string>();
        #endregion

        #region Canvas設定のTool Panel復元 1
        /// <summary>
        /// Snapshot of the bone display of both color views, taken by SaveToolPanelBoneValues and
        /// applied once by RestoreToolPanelBoneValues at the next step.
        /// </summary>
        private static bool _toolPanelRestore_Bone = false;
        private static bool _toolPanelColor1_Bone = false;
        private static bool _toolPanelColor2_Bone = false;
        #endregion

        #region Canvas設定のTool Panel復元 2
        /// <summary>
        /// Snapshot of the marker display of the color, depth and 3D views, with its own restore
        /// flag, saved once and restored once like the bone values.
        /// </summary>
        private static bool _toolPanelRestore_Marker = false;
        private static bool _toolPanelColor1_Marker = false;
        private static bool _toolPanelColor2_Marker = false;
        private static bool _toolPanelDepth1_Marker = false;
        private static bool _toolPanelDepth2_Marker = false;
        private static bool _toolPanel3D1_Marker = false;
        private static bool _toolPanel3D2_Marker = false;
        #endregion

        #region Evaluation Training情報
        /// <summary>
        /// True only while the step just started is an Evaluation-Training or
        /// Evaluation-Vas-Training item; it is reset at every call of CourseExecute_Next.
        /// </summary>
        private static bool isEvaluationTraining = false;
        #endregion

        /// <summary>
        /// 1番目のコースを実行
        /// </summary>
        /// <param name="index">実行するコースを番号で指定 1スタート</param>
        /// <returns>成功はtrue,失敗はfalse</returns>
        public static bool CourseExecute(int index)
        {
            // Runs the course named by the first key copied out of the menu's course-path
            // collection. An empty collection makes strArray[0] throw; like any exception from
            // starting the named course, this is logged and false is returned.
            try
            {
                System.Collections.ICollection ht = WorkSpace_View_Menu.GetKeyOF_menuCoursePath_HashTable();

                string[] strArray = new string[ht.Count];
                ht.CopyTo(strArray, 0);

                CourseExecute(strArray[0]);

                return true;
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return false;
            }
        }

        /// <summary>
        /// コースを名前で実行
        /// </summary>
        /// <param name="nameCuorse">実行するコースの名前</param>
        public static void CourseExecute(string nameCuorse)
        {
            // The course folder must hold Course.xml. When it does not, the call returns with
            // nothing changed and no message.
            string path = WorkSpace_View_Menu.GetCuorsePath(nameCuorse) + "\\Course.xml";
            if (System.IO.File.Exists(path))
            {
                CourseExecuteHelper.menuCourseNamePath = nameCuorse;

                // Exit stays blocked for the whole course; the finalize and cancel paths release
                // it again with BlockExit(false).
                WorkSpace_Header.myWorkSpace_Header.BlockExit(true);

                menuCourseXmlList = new MenuCourseXml(path);
                // A Grid2D course turns the guide line on in both color views and remembers the
                // prior state so it can be written back at the end. A failure here is logged and
                // the course still starts.
                if (menuCourseXmlList.courseInfo.Grid2D)
                {
                    try
                    {
                        currentGuideLine1 = ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).GuideLine_live;
                        currentGuideLine2 = ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).GuideLine_live;

                        if (!currentGuideLine1)
                        {
                            // Only a view whose guide line was off is switched and flagged; a view
                            // that was already on is left as it is at the end.
                            guideLine_Changed1 = true;
                            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);
                        }
                        if (!currentGuideLine2)
                        {
                            guideLine_Changed2 = true;
                            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).ToolPanel_GuideLineSelect(true);
                        }

                    }
                    catch (System.Exception e)
                    {
                        LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    }
                }
                // A new course begins at item 0, so the following call takes the start branch
                // whenever no course is active.
                courseSteepCounter = 0;
                CourseExecute_Next();
            }
        }

        /// <summary>
        /// コースの現在位置を返す
        /// </summary>
        public static int CourseSteepCounter
        {
            get
            {
                // Number of items started so far, which is also the index of the next one.
                return courseSteepCounter;
            }
        }

        /// <summary>
        /// コース情報オブジェクトを返す
        /// </summary>
        public static MenuCourseXml CourseXmlInfo
        {
            get
            {
                // The parsed course, or null before any course has loaded.
                return menuCourseXmlList;
            }
        }

        /// <summary>
        /// 個別解析中ならTrue
        /// </summary>
        public static bool IsEvaluationTraining
        {
            get
            {
                // Tells other code whether the running step is one that ends with a normal
                // evaluation.
                return isEvaluationTraining;
            }
        }

        /// <summary>
        /// コースを進める
        /// </summary>
        /// <param name="modCounter">±進ませるコース情報IDのターゲット</param>
        public static void CourseExecute_Next(int modCounter = 0)
        {
            // Display settings saved for the previous item are put back before anything else, so a
            // change made for one item lasts only until the course moves on.
            RestoreToolPanelBoneValues();
            RestoreToolPanelMarkerValues();

            // A nonzero shift moves the counter only when the target index lies inside the item
            // list. With 5 items, counter 3 and shift -1 give 2; counter 0 and shift -1 would give
            // -1, so the counter stays at 0.
            if (modCounter != 0)
            {
                int modcou = courseSteepCounter + modCounter;
                if (modcou >= 0 && modcou < menuCourseXmlList.courseInfo.CourseItems.Count)
                {
                    courseSteepCounter = modcou;
                }
            }


            isEvaluationTraining = false;

            //Start Course
            if (courseSteepCounter == 0 && !courseExecuteActive)
            {

                // Start branch, reached only with the counter at 0 and no course active, as after
                // CourseExecute(string) or a repeat restart.
                courseExecuteFinalize = false;

                //Close all Evaluation Video Films
                try
                {
                    // Evaluation windows left open are closed one by one; a failure on one is
                    // logged and the rest are still closed.
                    foreach (Evaluation eva in WorkSpace_View_Menu.openedEvaluationList)
                    {
                        if (eva != null)
                        {
                            try
                            {
                                eva.Close();
                            }
                            catch (System.Exception e)
                            {
                                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                }

                // Dispatcher.Invoke waits for the delegate, so menus are disabled and
                // courseExecuteActive is true before the output folder is made below.
                WorkSpace.workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                  {
                      WorkSpace.workSpace_RecordControl1.Visibility = System.Windows.Visibility.Hidden;
                      WorkSpace.workSpace_RecordControl2.Visibility = System.Windows.Visibility.Hidden;

                      WorkSpace.workSpace_View_Menu2.menuFile.IsEnabled = false;
                      WorkSpace.workSpace_View_Menu2.Change_MenuMeasure_IsEnable(false);

                      WorkSpace.workSpace_View_Menu1.menuFile.IsEnabled = false;
                      WorkSpace.workSpace_View_Menu1.menuTraining.IsEnabled = false;
                      WorkSpace.workSpace_View_Menu1.menuEvaluation.IsEnabled = false;
                      WorkSpace.workSpace_View_Menu1.menuCourse.IsEnabled = false;

                      //コース名の表示
                      if (menuCourseXmlList.courseInfo.CourseName != null && menuCourseXmlList.courseInfo.CourseName != "")
                          WorkSpace.workSpace_Guide.TitleText = menuCourseXmlList.courseInfo.CourseName;
                      else
                          WorkSpace.workSpace_Guide.TitleText = menuCourseXmlList.courseInfo.CourseTitle;

                      courseExecuteActive = true;
                      WorkSpace.workSpace_Guide.btCloseCourse_ChangeVisibility(System.Windows.Visibility.Visible);
                  }));

                // The folder name is built from the date as yyyyMMdd, the time as HH-mm-ss-fff,
                // "V" plus the BodyFile version, and the ".RoMC" extension. The milliseconds keep
                // two starts within the same second apart.
                string time = System.DateTime.Now.ToString("HH-mm-ss-fff", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
                string date = System.DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);

                // A missing test folder is created only when its parent exists. Otherwise the user
                // is alerted, everything set above is undone, and the course stops with no output
                // folder.
                if (!System.IO.Directory.Exists(HpgSettings.HpgTestFolder))
                {
                    if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(HpgSettings.HpgTestFolder)))
                    {
                        AlertDialog alert = new AlertDialog("ERROR!", "Not exist the user on the hard-disk.", AlertDialog.typeButton.OK, true);
                        alert.ShowDialog();

                        // Same restore of menus, guide lines and title as the finalize paths, done
                        // here because the course stops before its first item.
                        MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            WorkSpace.workSpace_Guide.btCloseCourse_ChangeVisibility(System.Windows.Visibility.Hidden);

                            if (myEvaluationCourse != null)
                            {
                                if (myEvaluationCourse.IsVisible)
                                {
                                    myEvaluationCourse.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                                    {
                                        try
                                        {
                                            myEvaluationCourse.Close();
                                        }
                                        catch (System.Exception e)
                                        {
                                            LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                                        }
                                    }));
                                }
                            }

                            // A training still in progress is told to end.
                            if (WorkSpace.trainingMode)
                                WorkSpace.myWorkSpace.workSpace_TrainingPlayer_sendTrainingModeEnd();

                            WorkSpace_Header.myWorkSpace_Header.BlockExit(false);
                            WorkSpace.workSpace_RecordControl2.Visibility = System.Windows.Visibility.Hidden;

                            WorkSpace.workSpace_View_Menu2.menuFile.IsEnabled = true;
                            WorkSpace.workSpace_View_Menu2.Change_MenuMeasure_IsEnable(true);

                            // Each menu is enabled again only when it has items, and record
                            // control 1 is shown only when the drive's Active() returns true.
                            WorkSpace.workSpace_View_Menu1.IsEnabled = true;
                            WorkSpace.workSpace_View_Menu1.menuFile.IsEnabled = true;
                            if (WorkSpace.workSpace_View_Menu1.menuEvaluation.Items.Count != 0)
                                WorkSpace.workSpace_View_Menu1.menuEvaluation.IsEnabled = true;
                            if (WorkSpace.workSpace_View_Menu1.menuTraining.Items.Count != 0)
                                WorkSpace.workSpace_View_Menu1.menuTraining.IsEnabled = true;
                            if (MainWindow.MyKinectDrive.Active())
                                WorkSpace.workSpace_RecordControl1.Visibility = System.Windows.Visibility.Visible;
                            if (WorkSpace.workSpace_View_Menu1.menuCourse.Items.Count != 0)
                                WorkSpace.workSpace_View_Menu1.menuCourse.IsEnabled = true;

                            // Only the views the course changed get their earlier guide-line state
                            // back.
                            if (guideLine_Changed1)
                            {
                                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(currentGuideLine1);
                            }
                            if (guideLine_Changed2)
                            {
                                ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).ToolPanel_GuideLineSelect(currentGuideLine2);
                            }
                            WorkSpace.workSpace_Guide.TitleText = "";
                            courseExecuteActive = false;
                        }));
                        // The counter stays at 0 and courseExecuteActive is already false, so a
                        // later CourseExecute can start cleanly.
                        return;
                    }

                    // The parent exists here, so only the last folder level and then the course
                    // folder are created.
                    System.IO.Directory.CreateDirectory(HpgSettings.HpgTestFolder);

                    //コース用の記録フォルダの作成
                    course_out_folder = System.IO.Path.Combine(HpgSettings.HpgTestFolder, date + "-" + time + "V" + BodyFile.Version.ToString() + ".RoMC");
                    if (!System.IO.Directory.Exists(course_out_folder))
                        System.IO.Directory.CreateDirectory(course_out_folder);
                }
                else
                {
                    //コース用の記録フォルダの作成
                    course_out_folder = System.IO.Path.Combine(HpgSettings.HpgTestFolder, date + "-" + time + "V" + BodyFile.Version.ToString() + ".RoMC");
                    if (!System.IO.Directory.Exists(course_out_folder))
                        System.IO.Directory.CreateDirectory(course_out_folder);
                }
            }
            else if (courseSteepCounter != 0)
            {
                //もしも、実行されるべき記録済みのエクササイズフォルダへのパスのリストより、コース実行進度のほうが進んでいた場合
                if (ExecutedRecordedExercise_Paths.Count > courseSteepCounter)
                {
                    // After a step back the list is cut down to the counter; for example, 3
                    // entries with counter 1 leave 1 entry.
                    while (ExecutedRecordedExercise_Paths.Count > courseSteepCounter)
                        ExecutedRecordedExercise_Paths.RemoveAt(ExecutedRecordedExercise_Paths.Count - 1);
                }
                else if (ExecutedRecordedExercise_Paths.Count < courseSteepCounter) //もしも、実行されるべき記録済みのエクササイズフォルダへのパスのリストより、コース実行進度のほうが遅れていた場合
                {
                    //記録済みのエクササイズフォルダへのパスを追加する。
                    bool flag_test = (WorkSpace.trainingType == WorkSpace.TrainingType.SETTING_CHECK);

                    // When the counter is ahead, one entry is added for the step just finished: ""
                    // for a setting check, which has nothing to delete, otherwise the folder
                    // BodyFile last recorded. Each call adds at most one entry.
                    ExecutedRecordedExercise_Paths.Add((flag_test) ? "" : BodyFile.Record_PathFolder);
                }
            }
            else
            {
                // A counter of 0 while a course is active clears the list.
                ExecutedRecordedExercise_Paths.Clear();
            }

            //もしも、カウンタがリソースの限界を超えていた場合
            if (courseExecuteFinalize || courseSteepCounter >= menuCourseXmlList.courseInfo.CourseItems.Count)
            {
                // Declared outside the try so the finally block can tell a step back or a repeat
                // restart apart from the other exits.
                Comment commentWindow = null;
                bool restartedRepeat = false;
                try
                {
                    #region Finalize


                    #region finalize
                    // The course stays marked active while finalizing, and the close-course button
                    // is hidden.
                    courseExecuteActive = true;
                    WorkSpace.workSpace_Guide.btCloseCourse_ChangeVisibility(System.Windows.Visibility.Hidden);

                    if (myEvaluationCourse != null)
                    {
                        if (myEvaluationCourse.IsVisible)
                        {
                            myEvaluationCourse.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                            {
                                try
                                {
                                    myEvaluationCourse.Close();
                                }
                                catch (System.Exception e)
                                {
                                    LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                                }
                            }));
                        }
                    }

                    // In training mode the player is told that training has ended; otherwise only
                    // the close-training button is hidden.
                    if (WorkSpace.trainingMode)
                    {
                        WorkSpace.myWorkSpace.workSpace_TrainingPlayer_sendTrainingModeEnd();
                    }
                    else
                    {
                        WorkSpace.myWorkSpace.HideCloseTrainigButton();
                    }
                    #endregion


                    // By C# precedence this reads: (the counter is 1 and not a repeat with one
                    // recorded take) or (a QR code was used or the course repeats). Even then, the
                    // folder is deleted only when courseExecuteFinalize is also true.
                    if (courseSteepCounter == 1 &&
                        !(WorkSpace_TrainingVideo.IsTrainingRepeat &&
                        WorkSpace_TrainingVideo.IsTrainingRepeat_OneRecordedFlag) || (MainWindow.QRCode_Used || menuCourseXmlList.courseInfo.Repeat))
                    {
                        //記録したエクササイズの削除処理可 開始. (ここでコース動作は終了する。)
                        if (courseExecuteFinalize)
                        {
                            //もしも、Courseの記録を削除できそうだったら。
                            ExecutedRecordedExercise_Paths.Clear();


                            // The deletion runs on its own thread, so the UI is not held while
                            // recordings finish. RecordedFileWillBeDestroyed tells other code that
                            // the folder is going away.
                            System.Threading.Thread saveThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                            {
                                WorkSpace.RecordedFileWillBeDestroyed = true;
                                //まつ
                                while (BodyFile.convertingVideo || BodyFile.Closing_RecordFile || File_Mapping.AddCounting > 0)
                                {
                                    // Polls every 500 ms until video conversion, record-file
                                    // closing and pending file-mapping adds have all finished.
                                    System.Threading.Thread.Sleep(500);
                                }

                                //記録したエクササイズの削除処理
                                try
                                {
                                    System.Threading.Thread.Sleep(1000);

                                    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(course_out_folder);
                                    // The read-only attribute is cleared on the folder itself
                                    // before the recursive delete. If the delete throws,
                                    // RecordedFileWillBeDestroyed stays true and the result view
                                    // below is not opened for this folder.
                                    di.Attributes = di.Attributes & ~System.IO.FileAttributes.ReadOnly;
                                    di.Delete(true);

                                    WorkSpace.RecordedFileWillBeDestroyed = false;
                                }
                                catch (System.Exception e)
                                {
                                    LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                                }
                            }));
                            saveThread.Start();

                            // UI restored on the main window's dispatcher. The finally block still
                            // runs on the return below and releases live view and the exit block.
                            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                            {
                                WorkSpace_Header.myWorkSpace_Header.BlockExit(false);
                                WorkSpace.workSpace_RecordControl2.Visibility = System.Windows.Visibility.Hidden;

                                WorkSpace.workSpace_View_Menu2.menuFile.IsEnabled = true;
                                WorkSpace.workSpace_View_Menu2.Change_MenuMeasure_IsEnable(true);

                                WorkSpace.workSpace_View_Menu1.IsEnabled = true;
                                WorkSpace.workSpace_View_Menu1.menuFile.IsEnabled = true;
                                if (WorkSpace.workSpace_View_Menu1.menuEvaluation.Items.Count != 0)
                                    WorkSpace.workSpace_View_Menu1.menuEvaluation.IsEnabled = true;
                                if (WorkSpace.workSpace_View_Menu1.menuTraining.Items.Count != 0)
                                    WorkSpace.workSpace_View_Menu1.menuTraining.IsEnabled = true;
                                if (WorkSpace.workSpace_View_Menu1.menuCourse.Items.Count != 0)
                                    WorkSpace.workSpace_View_Menu1.menuCourse.IsEnabled = true;

                                if (guideLine_Changed1)
                                {
                                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(currentGuideLine1);
                                }
                                if (guideLine_Changed2)
                                {
                                    ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).ToolPanel_GuideLineSelect(currentGuideLine2);
                                }
                                WorkSpace.workSpace_Guide.TitleText = "";
                                courseExecuteActive = false;

                                if (MainWindow.MyKinectDrive.Active())
                                    WorkSpace.workSpace_RecordControl1.Visibility = System.Windows.Visibility.Visible;
                            }));
                            //ここでコース動作は終了する。
                            return;
                        }
                    }

                    //解析開始
                    bool showedCourseResult = false;
                    try
                    {
                        // Course ID, title and version go into the output folder only when the
                        // course has an ID; any failure is ignored so the course still finishes.
                        if (menuCourseXmlList != null &&
                            menuCourseXmlList.courseInfo.CourseID != "")
                        {
                            var newXml = new Lib.RecordedCourseInfoXml();

                            newXml.Write(course_out_folder,
                                menuCourseXmlList.courseInfo.CourseID,
                                menuCourseXmlList.courseInfo.CourseTitle,
                                menuCourseXmlList.courseInfo.Version);
                        }
                    }
                    catch
                    {

                    }
                    // Only non-repeat courses ask for a comment, and only they can step back from
                    // here.
                    if (!menuCourseXmlList.courseInfo.Repeat)
                    {
                        // The comment dialog is modal, so this call returns only after it closes.
                        // It is half the main window's size and offset by a quarter, which centers
                        // it: a main window 800 high at screen y 100 gives a 400-high dialog with
                        // its top at 300.
                        MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            // The third argument is true unless the course ended through
                            // courseExecuteFinalize.
                            commentWindow = new Comment("[" + menuCourseNamePath + "]"
                                                , course_out_folder
                                                , !courseExecuteFinalize);
                            var offset = new System.Windows.Point();
                            double height = 0;
                            double width = 0;
                            offset = MainWindow.myMainWindows.PointToScreen(new System.Windows.Point(0, 0));
                            height = MainWindow.myMainWindows.ActualHeight / 2;
                            width = MainWindow.myMainWindows.ActualWidth / 2;

                            commentWindow.Owner = MainWindow.myMainWindows;
                            commentWindow.Height = height;
                            commentWindow.Width = width;
                            commentWindow.Top = offset.Y + (commentWindow.Height / 2);
                            commentWindow.Left = offset.X + (commentWindow.Width / 2);
                            commentWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

                            commentWindow.ShowDialog();

                        }));


                        if (commentWindow != null)
                        {
                            // Going back deletes the latest recording and restarts the last item.
                            // courseExecuteActive is raised again, and the finally block leaves
                            // the exit block in place.
                            if (commentWindow.IsBack)
                            {
                                courseExecuteActive = true;
                                WorkSpace.workSpace_Guide.btCloseCourse_ChangeVisibility(System.Windows.Visibility.Visible);
                                //前のベストテイクへ移動 開始


                                DeleteLastExercise();
                                // With 5 items the counter is 5 here; -1 makes it 4, the list is
                                // cut to 4 entries if it holds more, and the fifth item starts
                                // again.
                                CourseExecute_Next(-1);
                                //前のベストテイクへ移動 終り
                                return;
                            }
                        }
                    }
                    else
                    {
                        //リピートモードの場合
                        //コメントダミー（フォルダに記録するため）
                        try
                        {
                            // Repeat courses skip the dialog and write only a Comment.txt holding
                            // the bracketed course name; a write failure is ignored.
                            string path = System.IO.Path.Combine(course_out_folder, "Comment.txt");
                            using (System.IO.TextWriter writer = new System.IO.StreamWriter(path))
                            {
                                writer.WriteLine("[" + menuCourseNamePath + "]");
                            }
                        }
                        catch { }
                    }

                    //解析済み、もしくは解析が不要なため、記録したエクササイズの削除処理は行わない。
                    ExecutedRecordedExercise_Paths.Clear();
                    // From here on the course is over and its recordings are kept.
                    courseExecuteActive = false;

                    WorkSpace.workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        WorkSpace_Header.myWorkSpace_Header.BlockExit(false);
                        WorkSpace.workSpace_RecordControl2.Visibility = System.Windows.Visibility.Hidden;

                        WorkSpace.workSpace_View_Menu2.menuFile.IsEnabled = true;
                        WorkSpace.workSpace_View_Menu2.Change_MenuMeasure_IsEnable(true);

                        WorkSpace.workSpace_View_Menu1.IsEnabled = true;
                        WorkSpace.workSpace_View_Menu1.menuFile.IsEnabled = true;
                        if (WorkSpace.workSpace_View_Menu1.menuEvaluation.Items.Count != 0)
                            WorkSpace.workSpace_View_Menu1.menuEvaluation.IsEnabled = true;
                        if (WorkSpace.workSpace_View_Menu1.menuTraining.Items.Count != 0)
                            WorkSpace.workSpace_View_Menu1.menuTraining.IsEnabled = true;
                        if (MainWindow.MyKinectDrive.Active())
                            WorkSpace.workSpace_RecordControl1.Visibility = System.Windows.Visibility.Visible;
                        if (WorkSpace.workSpace_View_Menu1.menuCourse.Items.Count != 0)
                            WorkSpace.workSpace_View_Menu1.menuCourse.IsEnabled = true;

                        if (guideLine_Changed1)
                        {
                            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(currentGuideLine1);
                        }
                        if (guideLine_Changed2)
                        {
                            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).ToolPanel_GuideLineSelect(currentGuideLine2);
                        }
                        WorkSpace.workSpace_Guide.TitleText = "";
                    }));

                    //リピート時間の記録
                    if (WorkSpace_TrainingVideo.IsTrainingRepeat)
                    {
                        // Repeat timing is saved whenever the training video is in repeat mode,
                        // whether or not the course itself repeats.
                        WorkSpace_TrainingVideo_TimeRepeat.Save_TrainingRepeatInfo();
                    }

                    //比較グラフの表示
                    if (menuCourseXmlList.courseInfo.AutoOpen && (!menuCourseXmlList.courseInfo.Repeat))
                    {
                        // The short sleep and DoEvents let pending UI work run before the result
                        // view opens.
                        System.Threading.Thread.Sleep(100);
                        System.Windows.Forms.Application.DoEvents();

                        MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            //コース結果の表示
                            if (System.IO.Directory.Exists(course_out_folder) && (!WorkSpace.RecordedFileWillBeDestroyed))
                            {
                                // The result opens only when the folder exists and the background
                                // deletion is not running.
                                CourseResultHelper.Show_CourseResult(course_out_folder, true);
                                showedCourseResult = true;
                            }
                        }));
                    }
                    #endregion

                    #region リピート処理
                    // A repeat course restarts at once with a new output folder: CourseExecute
                    // resets the counter to 0, and courseExecuteActive is false at this point, so
                    // the start branch runs.
                    if (menuCourseXmlList.courseInfo.Repeat)
                    {
                        //再生始めに移動
                        MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            CourseExecute(menuCourseNamePath);
                        }));
                        restartedRepeat = true;
                    }
                    #endregion

                }
                finally
                {
                    // Live view and the exit block are released on every way out of finalizing
                    // except stepping back or a repeat restart, where the course continues.
                    if (!restartedRepeat && (commentWindow == null || (!commentWindow.IsBack)))
                    {
                        WorkSpace.BlockLive = false;

                        WorkSpace_Header.myWorkSpace_Header.ResetBlockExit();
                    }
                }
            }
            else
            {
                //サブメニューのある場合は表示。
                if (menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].SubMenu != "")
                {
                    //コース名の表示
                    if (menuCourseXmlList.courseInfo.CourseName != null && menuCourseXmlList.courseInfo.CourseName != "")
                    {
                        // The title is the course name, submenu, a colon, the header and a
                        // one-based position. For example, name "Knee", submenu "A", header
                        // "Squat" and counter 1 of 5 items give "Knee A:Squat (2/5)". CourseTitle
                        // is used when CourseName is null or empty.
                        WorkSpace.workSpace_Guide.TitleText = menuCourseXmlList.courseInfo.CourseName + " "
                            + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].SubMenu + ":"
                            + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Header
                             + " (" + (courseSteepCounter + 1).ToString() + "/" + menuCourseXmlList.courseInfo.CourseItems.Count.ToString() + ")";
                    }
                    else
                    {
                        WorkSpace.workSpace_Guide.TitleText = menuCourseXmlList.courseInfo.CourseTitle + " "
                            + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].SubMenu + ":"
                            + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Header
                             + " (" + (courseSteepCounter + 1).ToString() + "/" + menuCourseXmlList.courseInfo.CourseItems.Count.ToString() + ")";
                    }
                }
                else
                {
                    //コース名の表示
                    if (menuCourseXmlList.courseInfo.CourseName != null && menuCourseXmlList.courseInfo.CourseName != "")
                    {

                        // Same title without the submenu part, for example "Knee Squat (2/5)".
                        WorkSpace.workSpace_Guide.TitleText = menuCourseXmlList.courseInfo.CourseName + " "
                            + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Header
                             + " (" + (courseSteepCounter + 1).ToString() + "/" + menuCourseXmlList.courseInfo.CourseItems.Count.ToString() + ")";
                    }
                    else
                    {
                        WorkSpace.workSpace_Guide.TitleText = menuCourseXmlList.courseInfo.CourseTitle + " "
                            + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Header
                             + " (" + (courseSteepCounter + 1).ToString() + "/" + menuCourseXmlList.courseInfo.CourseItems.Count.ToString() + ")";
                    }
                }

                //解析を表示
                if (menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Type == "Evaluation")
                {
                    // Evaluation items open an Evaluation window that writes into
                    // course_out_folder.
                    WorkSpace.workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            string xmlPath;
                            try
                            {
                                xmlPath = WorkSpace_View_Menu.GetEvaluationPath(menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Name);
                                // A missing evaluation is reported and skipped by running the next
                                // item right away. The nested call increments the counter again,
                                // so it is stepped back once here to offset the outer increment below.
                                if (xmlPath == null)
                                {
                                    System.Windows.MessageBox.Show(MainWindow.myMainWindows, "Evaluation.xml " + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Name + " not exist", "ERROR!");
                                    courseSteepCounter++;
                                    CourseExecute_Next();
                                    courseSteepCounter--;
                                    return;
                                }
                            }
                            catch
                            {
                                System.Windows.MessageBox.Show(MainWindow.myMainWindows, "Evaluation.xml " + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Name + " not exist", "ERROR!");
                                courseSteepCounter++;
                                CourseExecute_Next();
                                courseSteepCounter--;
                                return;
                            }

                            myEvaluationCourse =
                                new Evaluation(xmlPath, menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Name,
                                course_out_folder
                                );
                            myEvaluationCourse.Owner = MainWindow.myMainWindows;
                            // Placed directly under the second view menu, with that menu's width
                            // and the view zone's height.
                            myEvaluationCourse.Height = WorkSpace.ViewZone_HeightSize;
                            myEvaluationCourse.Width = WorkSpace.workSpace_View_Menu2.ActualWidth;
                            System.Windows.Point uri2 = WorkSpace.workSpace_View_Menu2.PointToScreen(new System.Windows.Point(0, 0));
                            myEvaluationCourse.Top = uri2.Y + WorkSpace.workSpace_View_Menu2.ActualHeight;
                            myEvaluationCourse.Left = uri2.X;
                            myEvaluationCourse.SetIsMovable(true, Evaluation.SettingPosition.Right);

                            myEvaluationCourse.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                            // Registering the window lets the next course start close it.
                            WorkSpace_View_Menu.openedEvaluationList.Add(myEvaluationCourse);

                            myEvaluationCourse.Show();
                            myEvaluationCourse.Visibility = System.Windows.Visibility.Hidden;
                            myEvaluationCourse.Visibility = System.Windows.Visibility.Visible;
                        }));
                }
                //トレーニング映像を表示
                else if (menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Type == "Training" ||
                    menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Type == "Evaluation-Training" ||
                    menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Type == "Evaluation-Vas-Training" ||
                    menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Type == "CheckBefore-Training")
                {
                    WorkSpace.workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            string trainingPath;
                            try
                            {
                                // Training items play a training film. An empty path or an
                                // exception counts as missing, and the item is skipped the same
                                // way as a missing evaluation.
                                trainingPath = WorkSpace_View_Menu.Get_TrainingPath(menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Name);
                                if (trainingPath == "")
                                {
                                    System.Windows.MessageBox.Show(MainWindow.myMainWindows, "Training " + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Name + " not exist", "ERROR!");
                                    courseSteepCounter++;
                                    CourseExecute_Next();
                                    courseSteepCounter--;
                                    return;
                                }
                            }
                            catch
                            {
                                System.Windows.MessageBox.Show(MainWindow.myMainWindows, "Training " + menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Name + " not exist", "ERROR!");
                                courseSteepCounter++;
                                CourseExecute_Next();
                                courseSteepCounter--;
                                return;
                            }

                            //Evaluation-Trainingの場合(通常解析で終了するとき)
                            if (menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Type == "Evaluation-Training" ||
                                menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Type == "Evaluation-Vas-Training")
                            {
                                // Raised only for the two evaluation-training types and cleared at
                                // the next call of CourseExecute_Next.
                                isEvaluationTraining = true;
                            }

                            WorkSpace.workSpace_View_Menu1.Force_SendTrainingFilmPlay(menuCourseXmlList.courseInfo.CourseItems[courseSteepCounter].Name, trainingPath);

                        }));
                }
                // Runs after every started item and after a skip. For a skip at counter 2: the
                // lambda raises the counter to 3, the nested call starts item 3 and raises it to
                // 4, the lambda lowers it to 3, and this line leaves it at 4. Items of any other
                // Type only update the title before the counter moves on.
                courseSteepCounter++;
            }
        }


        /// <summary>
        /// 最後に記録、もしくはエバリュエーション実行に成功したエクササイズを削除
        /// </summary>
        public static void DeleteLastExercise()
        {
            try
            {
                // Looks only at the last entry; an empty list or an entry of "" returns without
                // deleting anything. The entry itself stays in the list, and CourseExecute_Next
                // trims it once the counter moves back.
                int Id = ExecutedRecordedExercise_Paths.Count - 1;
                if (Id < 0 ||
                    ExecutedRecordedExercise_Paths[Id] == "")
                {
                    return;
                }

                if (System.IO.Directory.Exists(ExecutedRecordedExercise_Paths[Id]))
                {
                    System.IO.Directory.Delete(ExecutedRecordedExercise_Paths[Id], true);
                }
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// 記録済みのエクササイズフォルダへのパスのリストにフォルダを登録
        /// </summary>
        /// <param name="folderPath"></param>
        public static void RegisterSkipFolder(string folderPath)
        {
            try
            {
                // Appends a folder as a step's entry. CourseExecute_Next adds an entry only while
                // the list is shorter than the counter, so a folder registered before the next
                // step can take the slot a BodyFile folder would otherwise fill.
                ExecutedRecordedExercise_Paths.Add(folderPath);
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// [スケルトン表示：アバター/人形/ドット]の設定を保存
        /// </summary>
        public static void SaveToolPanelBoneValues()
        {
            // Sets the restore flag and records Bone_live of both color views. A second save
            // before a restore replaces the snapshot with the current values.
            _toolPanelRestore_Bone = true;

            _toolPanelColor1_Bone = ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).Bone_live;
            _toolPanelColor2_Bone = ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).Bone_live;
        }

        /// <summary>
        /// [スケルトン表示：アバター/人形/ドット]の設定を復元
        /// </summary>
        public static void RestoreToolPanelBoneValues()
        {
            // Applies the snapshot once and clears the flag, so further calls do nothing until the
            // next save.
            if (_toolPanelRestore_Bone)
            {
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(_toolPanelColor1_Bone);
                ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).ToolPanel_BoneSelect(_toolPanelColor2_Bone);
                _toolPanelRestore_Bone = false;
            }
        }

        /// <summary>
        /// [マーカー表示]の設定を保存
        /// </summary>
        public static void SaveToolPanelMarkerValues()
        {
            // Records Marker_live of the color, depth and 3D views for both sides and arms the
            // restore. A second save before a restore overwrites the snapshot.
            _toolPanelRestore_Marker = true;

            _toolPanelColor1_Marker = ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).Marker_live;
            _toolPanelColor2_Marker = ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).Marker_live;

            _toolPanelDepth1_Marker = WorkSpace.workSpace_DepthVideo1.Marker_live;
            _toolPanelDepth2_Marker = WorkSpace.workSpace_DepthVideo2.Marker_live;

            _toolPanel3D1_Marker = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Marker_live;
            _toolPanel3D2_Marker = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Marker_live;
        }

        /// <summary>
        /// [マーカー表示]の設定を復元
        /// </summary>
        public static void RestoreToolPanelMarkerValues()
        {
            // Puts all six marker settings back once, then clears the flag.
            if (_toolPanelRestore_Marker)
            {
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_MarkerSelect(_toolPanelColor1_Marker);
                ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).ToolPanel_MarkerSelect(_toolPanelColor2_Marker);

                WorkSpace.workSpace_DepthVideo1.ToolPanel_MarkerSelect(_toolPanelDepth1_Marker);
                WorkSpace.workSpace_DepthVideo2.ToolPanel_MarkerSelect(_toolPanelDepth2_Marker);

                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_MarkerSelect(_toolPanel3D1_Marker);
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_MarkerSelect(_toolPanel3D2_Marker);

                _toolPanelRestore_Marker = false;
            }
        }

        /// <summary>
        /// 現在のコースの実行目次の表題を取得
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentTrainingHeader()
        {
            try
            {
                // Reads the item at the counter. CourseExecute_Next raises the counter after
                // starting an item, so this is the item after the one last started; past the end
                // the index throws, which is logged and returns "".
                return CourseXmlInfo.courseInfo.CourseItems[CourseSteepCounter].Header;
            }
            catch (System.Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
                return "";
            }
        }
    }
}
