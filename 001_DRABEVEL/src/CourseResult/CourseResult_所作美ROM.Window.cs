/*
 * Handles the lifecycle, printing and upload output of the ROM course result window. Loading fills
 * in the patient code and a measurement time parsed from the course folder name, then calls
 * GetAllImages. Closing re-enables tool panels and restores the saved screen types, and
 * Window_Closed lifts the refresh block that loading set. Printing sends the two page grids either
 * to out.xps behind a dialog or straight to the default queue. Upload helpers build the base name,
 * create the event folder, write JSON and a two-page PDF, capture three 3D images and write a mark
 * file, while a timeout tick sets controlTime_ForceFinish to stop the capture loops.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Newtonsoft.Json;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_所作美ROM の画面の開閉・印刷と、アップロード用データ（画像、JSON、PDF）の保存。
    /// </summary>
    public partial class CourseResult_所作美ROM : Window
    {
        /// <summary>
        /// アップロード用データを保存したことを示す、コースフォルダの目印ファイル。
        /// </summary>
        private const string MarkFileName_SavedForUpload = "SavedForUpload";

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Blocks sub-screen refresh for the life of the window; Window_Closed sets it back to
            // false.
            SubScreen_Helper.BlockRefresh = true;

            txt_patientCode.Text = txt_patientCode2.Text = "コードNo " + WorkSpace.myPatient.Code;

            // フォルダ名の先頭が計測日時（yyyyMMdd-HH-mm-...）。
            string name = Path.GetFileName(folderCoursePath);
            // At least 14 characters are needed for Substring(12, 2) to fit. Characters 0–3, 4–5
            // and 6–7 give year, month and day, 9–10 the hour and 12–13 the minute, skipping the
            // hyphens at 8 and 11. Shorter names show dashes instead.
            if (name.Length >= 14)
                txt_date.Text = txt_date2.Text = "計測日時　" + name.Substring(0, 4) + "/" + name.Substring(4, 2) + "/" + name.Substring(6, 2) + " " + name.Substring(9, 2) + ":" + name.Substring(12, 2);
            else
                txt_date.Text = txt_date2.Text = "計測日時　ー/ー/ー";

            // Comment.txt がないコースフォルダは種目フォルダが読めていない。
            if (folderCoursePath_Content != null) GetAllImages(refreshScore);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Tool panels are allowed again, then screens 1 and 2 go back to their saved types and
            // angles.
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            SubScreen_Helper.BlockRefresh = false;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ２ページを out.xps に書いて印刷ダイアログを開き、終わったら結果画面を閉じる。
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            string path = Path.Combine(folderCoursePath, "out.xps");
            // Deleted first so the new XpsDocument does not open an earlier print's file.
            if (File.Exists(path)) File.Delete(path);

            using (var xpsDocument = new XpsDocument(path, FileAccess.ReadWrite))
            {
                // One collator batch puts both grids into the same document as two pages, in this
                // order.
                SerializerWriterCollator collator = XpsDocument.CreateXpsDocumentWriter(xpsDocument).CreateVisualsCollator();
                collator.BeginBatchWrite();
                collator.Write(gridToPrint_Vertical);
                collator.Write(gridToPrint_Vertical2);
                collator.EndBatchWrite();

                // The dialog runs inside the using block because it reads the document, which is
                // disposed right after.
                new PrintDialog_ResultPage(xpsDocument).ShowDialog();
            }

            // Printing ends the result view: this window closes,
            // CourseResultHelper.Close_CourseResult is called and screen 1 switches to real time.
            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// イベントでコースを実行した直後は、ダイアログを出さずに既定のプリンターへ２ページを印刷する。
        /// </summary>
        private void AutomaticallyPrint()
        {
            try
            {
                // No dialog is shown: the local print server's default queue receives both pages.
                XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(LocalPrintServer.GetDefaultPrintQueue());
                SerializerWriterCollator collator = writer.CreateVisualsCollator();
                collator.BeginBatchWrite();
                collator.Write(gridToPrint_Vertical);
                collator.Write(gridToPrint_Vertical2);
                collator.EndBatchWrite();
            }
            catch (Exception ex)
            {
                // 印刷に失敗した場合
                string caption = Application.Current.TryFindResource("CriticalError_Title").ToString();
                string message = Application.Current.TryFindResource("Print_Error").ToString();
                // A failure is logged and shown in a modal alert; nothing is retried.
                LogOut.Write(ex);
                new AlertDialog(caption, message, AlertDialog.typeButton.OK, true).ShowDialog();
            }
        }

        /// <summary>
        /// 時間切れ：作成を止め、色とツールパネルを戻して画面を閉じ、エラーを表示する。
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Setting this first makes the waitWhile loops in Get_LookBackLeftImage_ForWeb return
            // false at their next check, which ends the capture.
            controlTime_ForceFinish = true;
            dispatcherTimer.Stop();

            // Bone colours go back to the values held in the *_OriginalValue fields, and the 3D
            // background goes back to black.
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;

            // Errors while restoring tool panels are ignored so the window still closes.
            try
            {
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
            }
            catch
            {
            }

            waitDialog.Close();
            this.IsEnabled = true;
            // The main window is re-enabled through its own dispatcher.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.IsEnabled = true;
            }));

            // Closing also runs Window_Closing, which restores the screen types.
            btnClose_Click(null, null);

            // Show rather than ShowDialog, so the alert does not hold up this handler.
            new AlertDialog(Application.Current.TryFindResource("CourseResult_Error_Title").ToString(),
                Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK, false).Show();
        }

        /// <summary>
        /// SaveOriginalValues で記録した表示形状と回転角度に、画面１・２を戻す。
        /// </summary>
        private void BackToOriginalScreenState()
        {
            // Runs on the workspace dispatcher. Only colour, depth and 3D types are restored; any
            // other saved type leaves that screen unchanged.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                //screen1
                if (originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR) WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                else if (originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR) WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                else if (originalScreenType == WorkSpace.ScreenType._3D) WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);

                //screen2
                if (originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR) WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                else if (originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR) WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                else if (originalScreenType2 == WorkSpace.ScreenType._3D) WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
            }));
        }

        #region アップロード用データ

        /// <summary>
        /// アップロード用のファイル名：患者コード-計測日時（yyyyMMddHHmm）
        /// </summary>
        private string UploadBaseName()
        {
            // For a folder named yyyyMMdd-HH-mm-ss-fff, parts 0, 1 and 2 join to yyyyMMddHHmm,
            // giving code-yyyyMMddHHmm. A name with fewer than two hyphens makes the indexing
            // throw.
            string[] folderBaseArray = Path.GetFileName(folderCoursePath).Split('-');
            return WorkSpace.myPatient.Code + "-" + folderBaseArray[0] + folderBaseArray[1] + folderBaseArray[2];
        }

        /// <summary>
        /// このコースのアップロード用データを保存済みなら true。
        /// </summary>
        private bool CheckWasSavedForUpload()
        {
            // Only the presence of the mark file counts; its contents are not read.
            return File.Exists(Path.Combine(folderCoursePath, MarkFileName_SavedForUpload));
        }

        private void WriteMark_SavedForUpload()
        {
            try
            {
                // The file holds the write time. A failed write is logged, and the course simply
                // stays unmarked.
                File.WriteAllText(Path.Combine(folderCoursePath, MarkFileName_SavedForUpload), DateTime.Now.ToString("yyyyMMdd-HH-mm-ss", CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// イベントのアップロード用フォルダ（EventData\{イベントID}_{日付}\ROM\{患者コード-計測日時}）を作る。
        /// イベントIDが未設定、または作れないときは null。
        /// </summary>
        private string CreateFolderForUpload()
        {
            // With no event ID there is no upload folder.
            if (string.IsNullOrEmpty(MainWindow.Event_ID)) return null;
            try
            {
                string eventRomDir = ShosabiFileUploadUtil.GetEventRomDirectory(ShosabiFileUploadUtil.GetEventDataDirectory(MainWindow.Event_ID, DateTime.Today));
                string path = Path.Combine(eventRomDir, UploadBaseName());
                // CreateDirectory also succeeds when the folder already exists, so repeated saves
                // reuse it.
                Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                return null;
            }
        }

        /// <summary>
        /// 計測値、評価スコア、コメント、おすすめの筋肉とエクササイズを JSON で保存する。
        /// </summary>
        private void WriteJoson(string saveFolderPath)
        {
            try
            {
                var data = new 所作美ROM_JsonData();
                data.shosabi_id = WorkSpace.myPatient.Code;
                // The first 21 characters of the folder name must match yyyyMMdd-HH-mm-ss-fff. A
                // shorter or differently shaped name throws, and the catch below then skips the
                // whole file.
                data.date = DateTime.ParseExact(Path.GetFileName(folderCoursePath).Substring(0, 21), "yyyyMMdd-HH-mm-ss-fff", CultureInfo.InvariantCulture).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);

                var maindatas = new List<Maindatas>();
                // Each measured item becomes one entry keyed motion_item, so motion key A with
                // item B gives A_B, with the value in invariant culture.
                foreach (var motion in CourseResult_所作美ROM_Helper.GetMeasureValueMap(folderCoursePath_Content))
                    foreach (var item in motion.Value)
                        maindatas.Add(new Maindatas(motion.Key + "_" + item.Key) { value = item.Value.ToString(CultureInfo.InvariantCulture) });
                data.maindatas = maindatas.ToArray();
                // Scores from scoreMap are added under their own keys.
                data.total_valuation = scoreMap.Select(score => new Maindatas(score.Key) { value = score.Value.ToString(CultureInfo.InvariantCulture) }).ToArray();

                double? tall = CourseResult_所作美ROM_Helper.GetPatientHeightInCentimeters(folderCoursePath);
                // Height stays null in the JSON when the helper finds none.
                data.tall = tall.HasValue ? tall.Value.ToString(CultureInfo.InvariantCulture) : null;
                data.result_comments = list_resultComments.ToArray();
                data.recommend_musculus = list_muscleCode.ToArray();
                // "・R-01 バックアーチ" -> "R-01"
                data.recommend_training_codes = this.Dispatcher.Invoke(() =>
                    new[] { txt_recomendedExercise_1, txt_recomendedExercise_2, txt_recomendedExercise_3 }
                    .Select(text => text.Text.TrimStart('・').Split(' ')[0]).ToArray());

                // The file name follows UploadBaseName, for example code-yyyyMMddHHmm.json, inside
                // the given folder.
                File.WriteAllText(Path.Combine(saveFolderPath, UploadBaseName() + ".json"), JsonConvert.SerializeObject(data, Formatting.Indented));
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// 帳票の２ページを画像にして１つのPDFに書く。
        /// </summary>
        private void SaveAsPdf(string path)
        {
            try
            {
                // Runs on the window's dispatcher since both grids are UI visuals; they become the
                // PDF's images in this order, and any failure is only logged.
                this.Dispatcher.Invoke(() => Lib.PDFOutput.WriteImagesPdf(path, new List<Visual> { gridToPrint_Vertical, gridToPrint_Vertical2 }));
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// 振り返り左（前方）の3D画像を 315・0・45 度で取得し、種目フォルダ[9] と Furikaeri\LeftSlide に保存する。
        /// </summary>
        private void Get_LookBackLeftImage_ForWeb(bool SaveForUpload, string pathUploadData)
        {
            // Upload copies go to Furikaeri\LeftSlide under the given folder, which is created
            // only when saving for upload.
            string pathUploadData_Subfolder = pathUploadData + @"\Furikaeri\LeftSlide";
            if (SaveForUpload && !Directory.Exists(pathUploadData_Subfolder)) Directory.CreateDirectory(pathUploadData_Subfolder);

            // 画像ができるまで待つ。強制終了なら false。
            Func<Func<bool>, bool> waitWhile = busy =>
            {
                // Polls every 10 ms and pumps Windows Forms messages between checks. It returns
                // false as soon as the timeout tick has set controlTime_ForceFinish.
                while (busy())
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish) return false;
                }
                return true;
            };

            // 3Dのセッティングをサムネイル用にして取得（振り返り右と同じ）
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_MarkerSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_PrivacyModoSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_GuideLineSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_MarkerSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(0);  // 棒人間無し
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_FusionSelect(false);
            // The tool-panel values kept above let the restore at the end, or the timeout tick,
            // put them back; a half-second pause follows before capturing.
            System.Threading.Thread.Sleep(500);

            // 正面で一度取得して、ツールパネルと人数がそろうのを待つ。
            PrintDialog.GetImage_Flag = true;
            // Warm-up capture at 270 degrees; its image is not used.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetRight3DImage_Flag2 = true;
            }));
            // Waits until the 3D tool panel is active and exactly one person is in view, then
            // until both capture flags have been cleared. A forced finish returns here without
            // restoring settings, which the timeout tick does itself.
            if (!waitWhile(() => !((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)) return;
            if (!waitWhile(() => PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)) return;

            // Three views, stored in this order as images 1, 2 and 3.
            ushort[] angles = { 315, 0, 45 };
            ImageSource[] images = new ImageSource[angles.Length];
            for (int i = 0; i < angles.Length; i++)
            {
                ushort angle = angles[i];
                PrintDialog.GetImage_Flag = true;
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // For each angle, screen 2's 3D view is rotated and after 100 ms a front image
                    // is requested.
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(angle, 0, true);
                    System.Threading.Thread.Sleep(100);
                    PrintDialog.GetFront3DImage_Flag2 = true;
                }));
                if (!waitWhile(() => PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)) return;
                // 余分にもう一回、余韻でずれることが稀にあるため、
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetFront3DImage_Flag2 = true;
                if (!waitWhile(() => PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)) return;

                // 表示するの中心に見えるよう、画像の1/4をカットしておく
                ImageSource image = PrintDialog.Front3DImage2;
                // Keeps the middle half of the image: for a width of 1920, cut is 480, so the crop
                // starts at x 480 and is 960 wide at full height. The source must be a BitmapImage
                // for this cast to work.
                int cut = (int)(image.Width / 4);
                image = new CroppedBitmap((BitmapImage)image, new Int32Rect(cut, 0, (int)(image.Width - cut * 2), (int)image.Height));
                // Frozen so the image can be used outside the thread that created it, as in the
                // dispatcher call below.
                image.Freeze();
                images[i] = image;

                string number = (i + 1).ToString();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    // Saved to course subfolder index 9 as ImageWeb_10_1.png through
                    // ImageWeb_10_3.png.
                    ManageImage.SaveDrawingToFile(image, folderCoursePath_Content[9] + @"\ImageWeb_10_" + number + ".png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // Upload copies are named 001.png to 003.png. Errors here are ignored, so
                        // the course-folder copy still stands.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(image, pathUploadData_Subfolder + @"\00" + number + ".png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }
            // Reached only when all three captures have finished.
            ImageWeb_10_1 = images[0];
            ImageWeb_10_2 = images[1];
            ImageWeb_10_3 = images[2];

            // 3Dのセッティングを戻す
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
        }

        #endregion
    }
}
