/*
 * Fills the ADL outcome course result window when it opens, then computes the measured exercise
 * results in the background. On the UI thread it loads the client header lines, the score tables,
 * the saved CSV inputs, the recorded date, the QR code, the patient's name, birth date and sex,
 * and the overall comment. It then disables this window and the main window, shows a wait dialog
 * and starts a worker thread. The worker generates the walk, TUG and one-leg results and images
 * and pushes them to the controls through the dispatcher. When the worker finishes, or when the
 * two-minute timer or the cancel button ends it early, the saved bone colors and the 3D background
 * are put back and both windows are re-enabled. Changing the sex combo recomputes every score from
 * the times and grip values currently shown.
 */
namespace DRABEVEL.CourseResult.CourseResult_ADLアウトカム評価コース {
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using System.IO;
    using DRABEVEL;
    using DRABEVEL.Lib;

    public partial class CourseResult_ADLアウトカム評価コース : Window {

        /// <summary>
        /// Puts the two workspace views back into the screen types saved in originalScreenType and
        /// originalScreenType2. For 3D it passes the saved X/Y angles. A saved type that matches
        /// none of the three branches leaves that view unchanged. The work runs on the workspace
        /// window's dispatcher, so it can be called from any thread.
        /// </summary>
        private void BackToOriginalScreenState() {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                if (originalScreenType == WorkSpace.ScreenType.COLOR) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                } else if (originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                } else if (originalScreenType == WorkSpace.ScreenType._3D) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);
                }

                if (originalScreenType2 == WorkSpace.ScreenType.COLOR) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                } else if (originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                } else if (originalScreenType2 == WorkSpace.ScreenType._3D) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
                }
            }));
        }

        /// <summary>
        /// Undoes the BlockRefresh = true set at the start of Window_Loaded, so the helper's bone
        /// refresh is no longer held off once this window is gone.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) {
            //ボーンの表示/非表示解除
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// The UI-thread part runs in a fixed order: client info and score tables first, then the
        /// CSV values, then the fields derived from the patient and folder. After that the screen
        /// is locked and the worker thread is started. waitDialog.Show is the last step, so the
        /// dialog is up while the worker runs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {

            //
            //表示させないボーンを設定
            //
            SubScreen_Helper.BlockRefresh = true;

            //
            //ファイルから自分が顧客情報を読み込む
            //
            LoadClientInfo_EndOfDocument();

            //
            //ファイルからスコアレベルを読み込む
            //
            try {
                // Can be null when the course cannot be resolved; the loaders then receive null.
                // All five loaders share one try block, so an exception in one is logged and every
                // loader after it is skipped.
                var folderCourseName = GetCourseFolderPath();

                //筋力テスト：握力のスコアテーブル
                LoadScoreLevels_StrongKg(folderCourseName);

                //片脚立位
                LoadScoreLevels_OneLeg(folderCourseName);

                //歩行
                LoadScoreLevels_WalkNormal(folderCourseName);

                //歩行（急ぎ足）
                LoadScoreLevels_WalkQuick(folderCourseName);

                //TUG機能的活動テスト
                LoadScoreLevels_TUG(folderCourseName);


            } catch (Exception ex) {
                // Failures here are only logged; the window keeps loading with whatever score
                // tables were read before the exception.
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }

            //
            //ファイルから画面に入力した値を読み込む（Excelデータで取った値を初期値で入れて、その上から保存されたcsvを読み込む）
            //
            this.LoadFromCsv(folderCoursePath);

            //
            //収集日
            //
            string recordedDate = "";
            // The first 14 characters of the recording folder's name are taken as the recorded
            // date stamp. A name shorter than 14 characters makes Substring throw, which the catch
            // turns into an empty string.
            try {
                recordedDate = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
            } catch {
                recordedDate = "";
            }
            // Only the first 8 of the 14 characters are shown, split 4-2-2 and joined with
            // slashes; the remaining six are not displayed.
            if (recordedDate != "") {
                // The same formatted text goes into the recorded-date, second recorded-date and
                // registered-date fields.
                txt_RecordedDate.Text = txt_RecordedDate2.Text = txt_RegistredDate.Text = recordedDate.Substring(0, 4) + "/" + recordedDate.Substring(4, 2) + "/" + recordedDate.Substring(6, 2);
            } else {
                // An unreadable folder name shows a dash placeholder in all three date fields
                // instead of leaving them blank.
                txt_RecordedDate.Text = txt_RecordedDate2.Text = txt_RegistredDate.Text = "ー/ー/ー";
            }

            //
            //QR
            //
            var image = QR_Reader_Helper.GenerateQRCode(QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, System.IO.Path.GetFileName(folderCoursePath)));
            // The QR code encodes the patient code together with the recording folder's name, so
            // it identifies this particular recording.
            img_QR.Source = image;


            //
            //氏名、生年月日※計測日のものとする
            //
            txt_Name.Text = WorkSpace.myPatient.Name;
            // Any exception while working out the age or formatting the birth date falls through
            // to the same blank placeholder used for an unknown birth date.
            try {
                // A return of -1 is treated as "age unknown": the birth date is still shown, but
                // with nothing after the space.
                int ages = CourseResultHelper.GetPatientYearsAtRecordedTime();
                // DateTime.MinValue is treated as "birth date not registered" and shows the
                // underscore placeholder.
                if (WorkSpace.myPatient.Birth == DateTime.MinValue) {
                    txt_Birth.Text = "____/__/__ __";
                } else {
                    txt_Birth.Text = WorkSpace.myPatient.Birth.ToShortDateString() + " " + (ages == -1 ? "" : ages.ToString());
                }
            } catch {
                txt_Birth.Text = "____/__/__ __";
            }

            //
            //性別
            //
            if (WorkSpace.myPatient.Sex == HpgSex.Male) {
                // Index 1 is the man label and index 2 is the woman label, matching
                // comb_Sex_SelectionChanged. For a male patient the combo normally becomes index
                // 1, but if the text loaded from the CSV already reads as woman, that saved choice
                // wins.
                if (comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString()) {
                    comb_Sex.SelectedIndex = 2;
                } else {
                    comb_Sex.SelectedIndex = 1;
                }
            } else if (WorkSpace.myPatient.Sex == HpgSex.Female) {
                // Mirror of the male case: a saved man label overrides the registered female sex;
                // otherwise the combo is set to woman.
                if (comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString()) {
                    comb_Sex.SelectedIndex = 1;
                } else {
                    comb_Sex.SelectedIndex = 2;
                }
            } else {
                // With no registered sex, a saved man or woman label is re-selected. Otherwise the
                // text is set to the not-specified resource string without changing SelectedIndex,
                // so the selection handler does not set a label.
                if (comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString()) {
                    comb_Sex.SelectedIndex = 1;
                }else if (comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString()) {
                    comb_Sex.SelectedIndex = 2;
                } else {
                    // Setting SelectedIndex in the branches above raises
                    // comb_Sex_SelectionChanged. If firstLoad is still true at that moment, the
                    // handler clears it and returns without recomputing scores.
                    comb_Sex.Text = Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_NS")?.ToString();
                }
            }

            //
            //全体のコメント
            //
            string nm = "";
            try {
                // Everything up to and including the last ']' is kept in courseComentInfo, and the
                // rest becomes the visible comment. For "[a][b]note", courseComentInfo is "[a][b]"
                // and nm is "note". With no ']', LastIndexOf gives -1, so +1 gives 0:
                // courseComentInfo is empty and the whole string is the comment. A null
                // fileComment throws and lands in the catch, which blanks the field.
                courseComentInfo = fileComment.Substring(0, fileComment.LastIndexOf("]") + 1);
                nm = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                nm = nm.Replace(@"\r\n?|\n", "");
                txt_Comment.Text = "";
                if (nm != "") {
                    txt_Comment.Text += nm;
                }
            } catch {
                txt_Comment.Text = "";
            }

            //
            //計算中です待機画面
            //
            waitDialog = new WaitDialog(true);
            // Cancel in the wait dialog routes to WaitDialog_sendCancelPressed, which ends the run
            // the same way the timeout does but shows no error alert.
            waitDialog.sendCancelPressed += new WaitDialog.cancelPressed(WaitDialog_sendCancelPressed);
            waitDialog.Owner = this;

            //
            //スレッド監視開始
            //
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // If the worker has not stopped the timer within two minutes, dispatcherTimer_Tick
            // fires and forces the window closed with an error.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);   //2分でタイムアウト
            dispatcherTimer.Start();


            //
            //報告書作成中です操作不可
            //
            this.IsEnabled = false;
            // The main window is disabled through its own dispatcher so nothing can be operated
            // there while the report is being built. The end of the worker, the timeout handler
            // and the cancel handler each re-enable it.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                MainWindow.myMainWindows.IsEnabled = false;
            }));


            //
            //スロー再生画面でスケルトンを表示する場合の色の調整
            //　※もし異なる色が選ばれていたら、DarkGrayに調整する
            //
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;
            // Only White is replaced, with DarkGray, because the background is about to become
            // WhiteSmoke. Any other chosen color is kept as is.
            if (MainWindow.boneColor_Live == System.Drawing.Color.White) {
                MainWindow.boneColor_Live = System.Drawing.Color.DarkGray;
            }
            if (MainWindow.boneColor_Play1 == System.Drawing.Color.White) {
                MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            }
            if (MainWindow.boneColor_Play2 == System.Drawing.Color.White) {
                MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;
            }
            // The worker's end, the timeout handler and the cancel handler each set this
            // background back to Black, not to a saved value.
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;


            // The exercises are processed in a fixed order: normal walk, quick walk, TUG 1, TUG 2,
            // then one-leg left 1, left 2, right 2 and right 1. Each one runs only if its index
            // lies within folderCoursePath_Content and its folder has no SKIP file. Text fields
            // are filled only when the generator returns true, but the images are assigned either
            // way, from whatever the generator left in its out parameters.
            new System.Threading.Thread(delegate () {


                //
                //歩行（3M歩行テスト）
                //
                if (folderCoursePath_Content.Length > exerciseNumber_Walk_Normal) {
                    // A SKIP file in the exercise folder marks the exercise as skipped even though
                    // a folder exists for it; the exercise is then left out entirely.
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_Walk_Normal] + "\\SKIP")) {

                        // The final argument is false here and true for the quick walk; otherwise
                        // both walks go through the same generator.
                        if (Generate_WalkResult(exerciseNumber_Walk_Normal, out time_Walk1, out averageLeft_StrideLength_Walk1, out averageRight_StrideLength_Walk1, out average_Speed_Walk1, out frameList_Walk1, out imageSource_Color1_Walk1, out imageSource_Color2_Walk1, out imageSource_3D1_Walk1, out imageSource_3D2_Walk1, out score_Walk1, out textEval_walk1, false)) {

                            // Control properties can only be set on the UI thread, so each update
                            // is marshalled there. DoEvents inside the delegate pumps pending
                            // messages so the new values are drawn while the worker continues.
                            waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                txt_WalkNormal_Time.Text = time_Walk1;
                                txt_WalkNormal_StrideLength_Left.Text = averageLeft_StrideLength_Walk1;
                                txt_WalkNormal_StrideLength_Right.Text = averageRight_StrideLength_Walk1;
                                txt_WalkNormal_Speed.Text = average_Speed_Walk1;
                                txt_WalkNormal_Score.Text = score_Walk1;
                                txt_WalkNormal_Next.Text = textEval_walk1;
                                System.Windows.Forms.Application.DoEvents();
                            }));
                        }
                        waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                            // If the exercise folder contains ImageColor2.png, the second color
                            // image is shown; otherwise the first one is used.
                            if (File.Exists(folderCoursePath_Content[exerciseNumber_Walk_Normal] + "\\ImageColor2.png")) {
                                img_Walk_Color.Source = imageSource_Color2_Walk1;
                            } else {
                                img_Walk_Color.Source = imageSource_Color1_Walk1;
                            }
                            img_WalkNormal_1.Source = imageSource_3D1_Walk1;
                            img_WalkNormal_2.Source = imageSource_3D2_Walk1;
                            System.Windows.Forms.Application.DoEvents();
                        }));
                    }
                }

                //
                //歩行（急ぎ足）
                //
                if (folderCoursePath_Content.Length > exerciseNumber_Walk_Quick) {
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_Walk_Quick] + "\\SKIP")) {


                        if (Generate_WalkResult(exerciseNumber_Walk_Quick, out time_Walk2, out averageLeft_StrideLength_Walk2, out averageRight_StrideLength_Walk2, out average_Speed_Walk2, out frameList_Walk2, out imageSource_Color1_Walk2, out imageSource_Color2_Walk2, out imageSource_3D1_Walk2, out imageSource_3D2_Walk2, out score_Walk2, out textEval_walk2, true)) {

                            waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                txt_WalkQuick_Time.Text = time_Walk2;
                                txt_WalkQuick_StrideLength_Left.Text = averageLeft_StrideLength_Walk2;
                                txt_WalkQuick_StrideLength_Right.Text = averageRight_StrideLength_Walk2;
                                txt_WalkQuick_Speed.Text = average_Speed_Walk2;
                                txt_WalkQuick_Score.Text = score_Walk2;
                                txt_WalkQuick_Next.Text = textEval_walk2;
                                System.Windows.Forms.Application.DoEvents();
                            }));
                        }
                        // The quick walk shows only its two 3D images; its color image outputs are
                        // not shown anywhere in this window.
                        waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                            img_WalkQuick_1.Source = imageSource_3D1_Walk2;
                            img_WalkQuick_2.Source = imageSource_3D2_Walk2;
                            System.Windows.Forms.Application.DoEvents();
                        }));
                    }
                }

                //
                //TUG（スタートが□なので、TUGを信用して良い）
                //
                if (folderCoursePath_Content.Length > exerciseNumber_TUG_1) {

                    //
                    //測定したのに、記録者がスキップしているかもしれないので
                    //
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_TUG_1] + "\\SKIP")) {

                        //
                        //TUG1
                        //
                        if (Generate_TUGResult(exerciseNumber_TUG_1, out time_TUG1, out averageLeft_StrideLength_TUG1, out averageRight_StrideLength_TUG1, out average_Speed_TUG1, out imageSource_Top_TUG1, out imageSource_Lateral_TUG1, out score_TUG1, out textEval_TUG1)) {
                            // As with the walks, the TUG text fields are filled only when
                            // Generate_TUGResult reports success.
                            waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                txt_TUG1_Time.Text = time_TUG1;
                                txt_TUG1_StrideLength_Left.Text = averageLeft_StrideLength_TUG1;
                                txt_TUG1_StrideLength_Right.Text = averageRight_StrideLength_TUG1;
                                txt_TUG1_Speed.Text = average_Speed_TUG1;
                                txt_TUG1_Score.Text = score_TUG1;
                                txt_TUG1_Next.Text = textEval_TUG1;
                                System.Windows.Forms.Application.DoEvents();
                            }));
                        }
                        // The top and lateral images are assigned even after a failed generation,
                        // so they show whatever the out parameters hold.
                        waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                            img_TUG1_1.Source = imageSource_Top_TUG1;
                            img_TUG1_2.Source = imageSource_Lateral_TUG1;
                            System.Windows.Forms.Application.DoEvents();
                        }));
                    }
                }
                // TUG 2 is checked independently of TUG 1, so a skipped or missing first trial
                // does not stop the second.
                if (folderCoursePath_Content.Length > exerciseNumber_TUG_2) {

                    //
                    //測定したのに、記録者がスキップしているかもしれないので
                    //
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_TUG_2] + "\\SKIP")) {

                        //
                        //TUG2
                        //
                        if (Generate_TUGResult(exerciseNumber_TUG_2, out time_TUG2, out averageLeft_StrideLength_TUG2, out averageRight_StrideLength_TUG2, out average_Speed_TUG2, out imageSource_Top_TUG2, out imageSource_Lateral_TUG2, out score_TUG2, out textEval_TUG2)) {
                            waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                txt_TUG2_Time.Text = time_TUG2;
                                txt_TUG2_StrideLength_Left.Text = averageLeft_StrideLength_TUG2;
                                txt_TUG2_StrideLength_Right.Text = averageRight_StrideLength_TUG2;
                                txt_TUG2_Speed.Text = average_Speed_TUG2;
                                txt_TUG2_Score.Text = score_TUG2;
                                txt_TUG2_Next.Text = textEval_TUG2;
                                System.Windows.Forms.Application.DoEvents();
                            }));
                        }
                        waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                            img_TUG2_1.Source = imageSource_Top_TUG2;
                            img_TUG2_2.Source = imageSource_Lateral_TUG2;
                            System.Windows.Forms.Application.DoEvents();
                        }));
                    }
                }

                //
                //片脚立位左の1
                //
                if (folderCoursePath_Content.Length > exerciseNumber_OneLeg_Left_1) {
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_OneLeg_Left_1] + "\\SKIP")) {
                        // Each one-leg trial fills its time, score, next-level text and the two
                        // maximum spine values, and its color image is set separately below.
                        if (Generate_OneLegResult(exerciseNumber_OneLeg_Left_1, out time_OneLegLeft_1, out spineMaxR_OneLegLeft_1, out spineMaxL_OneLegLeft_1, out score_OneLegLeft_1, out textEval_OneLegLeft_1, out image_OneLegLeft_1)) {
                            waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                txt_OnleLegLeft1_Time.Text = time_OneLegLeft_1;
                                txt_OnleLegLeft1_Score.Text = score_OneLegLeft_1;
                                txt_OnleLegLeft1_Next.Text = textEval_OneLegLeft_1;
                                txt_OnleLegLeft1_SpineRight.Text = spineMaxR_OneLegLeft_1;
                                txt_OnleLegLeft1_SpineLeft.Text = spineMaxL_OneLegLeft_1;
                                System.Windows.Forms.Application.DoEvents();
                            }));
                        }
                        waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                            img_OnleLegLeft1_Color.Source = image_OneLegLeft_1;
                            System.Windows.Forms.Application.DoEvents();
                        }));
                    }
                }
                //
                //片脚立位左の2
                //
                if (folderCoursePath_Content.Length > exerciseNumber_OneLeg_Left_2) {
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_OneLeg_Left_2] + "\\SKIP")) {
                        if (Generate_OneLegResult(exerciseNumber_OneLeg_Left_2, out time_OneLegLeft_2, out spineMaxR_OneLegLeft_2, out spineMaxL_OneLegLeft_2, out score_OneLegLeft_2, out textEval_OneLegLeft_2, out image_OneLegLeft_2)) {
                            waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                txt_OnleLegLeft2_Time.Text = time_OneLegLeft_2;
                                txt_OnleLegLeft2_Score.Text = score_OneLegLeft_2;
                                txt_OnleLegLeft2_Next.Text = textEval_OneLegLeft_2;
                                txt_OnleLegLeft2_SpineRight.Text = spineMaxR_OneLegLeft_2;
                                txt_OnleLegLeft2_SpineLeft.Text = spineMaxL_OneLegLeft_2;
                                System.Windows.Forms.Application.DoEvents();
                            }));
                        }
                        waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                            img_OnleLegLeft2_Color.Source = image_OneLegLeft_2;
                            System.Windows.Forms.Application.DoEvents();
                        }));
                    }
                }
                //
                //片脚立位右の２
                //
                if (folderCoursePath_Content.Length > exerciseNumber_OneLeg_Right_2) {
                    // The right side runs trial 2 before trial 1. Each trial writes only its own
                    // fields, so this order does not change the results.
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_OneLeg_Right_2] + "\\SKIP")) {
                        if (Generate_OneLegResult(exerciseNumber_OneLeg_Right_2, out time_OneLegRight_2, out spineMaxR_OneLegRight_2, out spineMaxL_OneLegRight_2, out score_OneLegRight_2, out textEval_OneLegRight_2, out image_OneLegRight_2)) {
                            waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                txt_OnleLegRight2_Time.Text = time_OneLegRight_2;
                                txt_OnleLegRight2_Score.Text = score_OneLegRight_2;
                                txt_OnleLegRight2_Next.Text = textEval_OneLegRight_2;
                                txt_OnleLegRight2_SpineRight.Text = spineMaxR_OneLegRight_2;
                                txt_OnleLegRight2_SpineLeft.Text = spineMaxL_OneLegRight_2;
                                System.Windows.Forms.Application.DoEvents();
                            }));
                        }
                        waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                            img_OnleLegRight2_Color.Source = image_OneLegRight_2;
                            System.Windows.Forms.Application.DoEvents();
                        }));
                    }
                }
                //
                //片脚立位右の１
                //
                if (folderCoursePath_Content.Length > exerciseNumber_OneLeg_Right_1) {
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_OneLeg_Right_1] + "\\SKIP")) {
                        if (Generate_OneLegResult(exerciseNumber_OneLeg_Right_1, out time_OneLegRight_1, out spineMaxR_OneLegRight_1, out spineMaxL_OneLegRight_1, out score_OneLegRight_1, out textEval_OneLegRight_1, out image_OneLegRight_1)) {
                            waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                txt_OnleLegRight1_Time.Text = time_OneLegRight_1;
                                txt_OnleLegRight1_Score.Text = score_OneLegRight_1;
                                txt_OnleLegRight1_Next.Text = textEval_OneLegRight_1;
                                txt_OnleLegRight1_SpineRight.Text = spineMaxR_OneLegRight_1;
                                txt_OnleLegRight1_SpineLeft.Text = spineMaxL_OneLegRight_1;
                                System.Windows.Forms.Application.DoEvents();
                            }));
                        }
                        waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                            img_OnleLegRight1_Color.Source = image_OneLegRight_1;
                            System.Windows.Forms.Application.DoEvents();
                        }));
                    }
                }


                //画像生成ここまで


                //
                //スレッド監視停止
                //
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                OpenTK_Body.Background = System.Drawing.Color.Black;

                // Stopping the timer here keeps the two-minute timeout from firing after a normal
                // finish and closing the window with an error.
                dispatcherTimer.Stop();
                // When TAK cooperation is on, this window is re-enabled and InitTAKCooperation
                // runs on the UI thread after a 50 ms pause, before the wait dialog is closed.
                if (TAKCooperation.IsEnabled == true) {
                    System.Threading.Thread.Sleep(50);
                    System.Windows.Forms.Application.DoEvents();
                    this.Dispatcher.Invoke(new Action(delegate {
                        this.IsEnabled = true;
                        InitTAKCooperation();
                    }));
                }
                // The dialog is closed on its own dispatcher, and the two windows are re-enabled
                // after it.
                waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                    waitDialog.Close();
                }));
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
                
                //
                //処理が終わったら呼べば良いのかも？
                //
                try {
                    // Setting Topmost to true and then straight back to false brings the main
                    // window to the front without leaving it always on top. Any exception in this
                    // step is ignored.
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                        Keyboard.Focus(MainWindow.myMainWindows);
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }));
                } catch {

                }
            }).Start();

            //
            //ウインドウの表示
            //
            waitDialog.Show();
        }

        /// <summary>
        /// The DispatcherTimer raises Tick on the UI thread, so the nested Invoke calls run inline.
        /// The handler sets controlTime_ForceFinish, restores the colors and background, rewinds
        /// the first player to its start frame and closes the wait dialog. The
        /// ToolPanel_RestoreValues calls sit in an empty catch, so a failed cast or a null view
        /// does not stop the main window from being re-enabled. It then closes this window through
        /// btnClose_Click and shows the course-result error alert.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e) {
            controlTime_ForceFinish = true;
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null) {

                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                        WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.startFrame);
                    }));
                }
                dispatcherTimer.Stop();
                waitDialog.Close();

                //スレッド監視停止
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                    try {
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    } catch {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            btnClose_Click(null, null);
            new AlertDialog(Application.Current.TryFindResource("CourseResult_Error_Title").ToString(),  Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK, false).Show();
        }

        /// <summary>
        /// Same shutdown as the timeout handler, except that the timer is stopped before the dialog
        /// closes and no error alert is shown. Going through this.Dispatcher.Invoke lets the dialog
        /// raise the event from any thread.
        /// </summary>
        private void WaitDialog_sendCancelPressed() {
            controlTime_ForceFinish = true;
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                dispatcherTimer.Stop();
                waitDialog.Close();

                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null) {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                        WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.startFrame);
                    }));
                }

                //スレッド監視停止
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                    try {
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    } catch {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            btnClose_Click(null, null);
        }

        /// <summary>
        /// Only indexes 1 and 2 set a label and sex_val; any other index leaves both unchanged.
        /// sex_val is updated before the scores are recomputed below.
        /// </summary>
        private void comb_Sex_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (comb_Sex.SelectedIndex == 1) {
                comb_Sex.FontWeight = FontWeights.Normal;
                comb_Sex.Foreground = Brushes.Black;
                comb_Sex.Text = Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString();
                sex_val = comb_Sex.Text;
            } else if (comb_Sex.SelectedIndex == 2) {
                comb_Sex.FontWeight = FontWeights.Normal;
                comb_Sex.Foreground = Brushes.Black;
                comb_Sex.Text = Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString();
                sex_val = comb_Sex.Text;
            }

            // The first call while firstLoad is true only updates the label, clears the flag and
            // returns; every later change recomputes all scores.
            if (firstLoad) {
                firstLoad = false;
                return;
            }

            //
            //片脚立位左１
            //
            string time = this.txt_OnleLegLeft1_Time.Text;
            // The last character of the displayed time is dropped before parsing, as a unit
            // suffix. For example, "12.5" followed by one character parses as 12.5. If parsing
            // fails, t1 stays 0 and 0 is what the calculator receives.
            time = time.Remove(time.Length - 1);
            double t1 = 0;
            double.TryParse(time, out t1);
            // The "__" placeholders are only starting values; CalculateScore_OneLeg assigns both
            // out parameters before they are written to the fields.
            string score = "__";
            string next = "__";
            CalculateScore_OneLeg(t1, out score, out next);
            txt_OnleLegLeft1_Score.Text = score;
            txt_OnleLegLeft1_Next.Text = next;

            //
            //片脚立位左２
            //
            time = this.txt_OnleLegLeft2_Time.Text;
            time = time.Remove(time.Length - 1);
            t1 = 0;
            double.TryParse(time, out t1);
            score = "__";
            next = "__";
            CalculateScore_OneLeg(t1, out score, out next);
            txt_OnleLegLeft2_Score.Text = score;
            txt_OnleLegLeft2_Next.Text = next;

            //
            //片脚立位右１
            //
            time = this.txt_OnleLegRight1_Time.Text;
            time = time.Remove(time.Length - 1);
            t1 = 0;
            double.TryParse(time, out t1);
            score = "__";
            next = "__";
            CalculateScore_OneLeg(t1, out score, out next);
            txt_OnleLegRight1_Score.Text = score;
            txt_OnleLegRight1_Next.Text = next;

            //
            //片脚立位右２
            //
            time = this.txt_OnleLegRight2_Time.Text;
            time = time.Remove(time.Length - 1);
            t1 = 0;
            double.TryParse(time, out t1);
            score = "__";
            next = "__";
            CalculateScore_OneLeg(t1, out score, out next);
            txt_OnleLegRight2_Score.Text = score;
            txt_OnleLegRight2_Next.Text = next;


            //
            //歩行試験
            //
            time = this.txt_WalkNormal_Time.Text;
            time = time.Remove(time.Length - 1);
            t1 = 0;
            double.TryParse(time, out t1);
            score = "__";
            next = "__";
            CalculateScore_WalkNormal(t1, out score, out next);
            txt_WalkNormal_Score.Text = score;
            txt_WalkNormal_Next.Text = next;

            //
            //歩行試験（急ぎ足）
            //
            time = this.txt_WalkQuick_Time.Text;
            time = time.Remove(time.Length - 1);
            t1 = 0;
            double.TryParse(time, out t1);
            score = "__";
            next = "__";
            CalculateScore_WalkQuick(t1, out score, out next);
            txt_WalkQuick_Score.Text = score;
            txt_WalkQuick_Next.Text = next;

            //
            //TUG１
            //
            time = this.txt_TUG1_Time.Text;
            time = time.Remove(time.Length - 1);
            t1 = 0;
            double.TryParse(time, out t1);
            score = "__";
            next = "__";
            CalculateScore_TUG(t1, out score, out next);
            txt_TUG1_Score.Text = score;
            txt_TUG1_Next.Text = next;

            //
            //TUG２
            //
            time = this.txt_TUG2_Time.Text;
            time = time.Remove(time.Length - 1);
            t1 = 0;
            double.TryParse(time, out t1);
            score = "__";
            next = "__";
            CalculateScore_TUG(t1, out score, out next);
            txt_TUG2_Score.Text = score;
            txt_TUG2_Next.Text = next;

            //
            //筋力テスト
            //
            score = "__";
            next = "__";
            if (txt_StrongRight_Kg.Text != "" && IsValidNumberInput(txt_StrongRight_Kg.Text)) {
                float kg = 0;
                float.TryParse(txt_StrongRight_Kg.Text, out kg);
                int scoreInt = 0;
                // The integer score from GetStrongKg_Evaluation is turned into text for display;
                // next is filled directly by the same call.
                GetStrongKg_Evaluation(kg, out scoreInt, out next);
                score = scoreInt.ToString();
            }
            this.txt_StrongRight_Score.Text = score;
            this.txt_StrongRight_Next.Text = next;

            //
            //筋力テスト
            //
            score = "__";
            next = "__";
            if (txt_StrongLeft_Kg.Text != "" && IsValidNumberInput(txt_StrongLeft_Kg.Text)) {
                float kg = 0;
                float.TryParse(txt_StrongLeft_Kg.Text, out kg);
                int scoreInt = 0;
                GetStrongKg_Evaluation(kg, out scoreInt, out next);
                score = scoreInt.ToString();
            }
            this.txt_StrongLeft_Score.Text = score;
            this.txt_StrongLeft_Next.Text = next;


        }

        //
        //コース名を返す
        //※コースの探索のために２回探索するのはもったいないので
        //　一度探し出したらキャッシュしておくように調整している
        //
        private string GetCourseFolderPath() {
            // A null field means "not resolved yet". A successful lookup is cached, so later calls
            // return it without reading the XML again. A failed lookup caches nothing and returns
            // null, so the next call retries. Three things must all succeed: the course info XML
            // in folderCoursePath is read, its CourseID is non-empty, and GetCuorsePath_FromID
            // returns a folder.
            if (courseFolderPath == null) {
                RecordedCourseInfoXml course = new RecordedCourseInfoXml();
                if (course.Read(folderCoursePath)) {
                    if (course.InfoXml.CourseID != "") {
                        string courseFolder = WorkSpace_View_Menu.GetCuorsePath_FromID(course.InfoXml.CourseID);
                        if (courseFolder != null) {
                            courseFolderPath = courseFolder;
                            return courseFolderPath;
                        }
                    }
                }
                return null;
            } else {
                return courseFolderPath;
            }
        }

        //
        //最後に読み込むやつ
        //
        private void LoadClientInfo_EndOfDocument() {
            try {
                //
                //コースフォルダ
                //
                string courseFolderPath = null;
                // This local variable hides the courseFolderPath field; the field itself is set
                // only inside GetCourseFolderPath.
                courseFolderPath = GetCourseFolderPath();

                if (courseFolderPath != null && File.Exists(courseFolderPath + "\\ClientInfo.info")) {
                    // File.ReadLines reads lazily, so the file is opened and read while the loop
                    // runs, and read errors surface there into the empty catch.
                    var lines = File.ReadLines(courseFolderPath + "\\ClientInfo.info");   // 遅延評価で取得
                    int lineCount = 0;
                    foreach (string line in lines) {
                        if (lineCount == 0) {
                            this.txt_ClientInfo_line1.Text = line;
                        }
                        if (lineCount == 1) {
                            this.txt_ClientInfo_line2.Text = line;
                        }
                        lineCount++;
                    }
                }
            } catch {
            }
        }
    }
}
