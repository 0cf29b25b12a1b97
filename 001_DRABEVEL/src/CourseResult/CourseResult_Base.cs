/*
 * Base window for the course-result pages. The constructor saves the screen type and 3D angles of
 * both screens, hides the tool panel and blocks sub-screen refresh, and closing the window undoes
 * all of it. CommonGenerateContent runs the page's own generation step on a background thread
 * behind a wait dialog and a two-minute watchdog. Cancelling or a timeout sets flags that stop the
 * PDF auto-save. Printing and zooming serialise visuals to out.xps in the course folder, CSV
 * export writes into a folder the user picks, and the control-file helpers compare saved frame
 * ranges.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// Derived result pages inherit from this window, and its fields are shared by the constructor,
    /// the generation thread, the cancel and timeout handlers, and the close overrides.
    /// </summary>
    public class CourseResult_Base : Window
    {
        /// <summary>
        /// Only stored here; it defaults to 1 when the constructor is not given a value.
        /// </summary>
        protected byte _version;
        protected string _folderCoursePath;
        /// <summary>
        /// Read once in the constructor, while Check_IsAllSkip lists the directory again instead of
        /// using this array.
        /// </summary>
        protected string[] _folderCoursePath_Content;
        /// <summary>
        /// Replaced by each call to CommonGenerateContent (with a cancel button) and
        /// CommonOutputCsv (without one); BeforeSuddenClose closes whichever dialog was assigned
        /// last.
        /// </summary>
        protected WaitDialog _waitDialog;
        /// <summary>
        /// Started by CommonGenerateContent with a two-minute interval; if it fires before
        /// generation finishes, the page is force-closed.
        /// </summary>
        protected System.Windows.Threading.DispatcherTimer _dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Set by BeforeSuddenClose; it ends the player wait loop and blocks the PDF auto-save, and
        /// no shown code clears it again.
        /// </summary>
        protected bool _controlTime_ForceFinish;

        // “コース結果”ページの起動前の画面状態（画面１）を保存しておき、
        // 終了時に復元するための変数
        private WorkSpace.ScreenType _originalScreenType;
        /// <summary>
        /// Written only when the 3D view exists at save time, otherwise left at 0, and restored
        /// only when the saved type is 3D.
        /// </summary>
        private ushort _originalAngleX;
        private ushort _originalAngleY;

        // 「 コース結果」ページの起動前の画面状態（画面２）を保存しておき、
        // 終了時に復元するための変数
        private WorkSpace.ScreenType _originalScreenType2;
        private ushort _originalAngleX2;
        private ushort _originalAngleY2;

        // “コース結果”ページを作成する中止したとき立てるフラグ。
        // 保存をスキップするのに使う。
        private bool _wasReportCanceled = false;

        /// <summary>
        /// GetDirectories throws for a missing folder before any global state below is changed.
        /// </summary>
        public CourseResult_Base(string folderCoursePath, byte version = 1)
        {
            _version = version;

            _folderCoursePath = folderCoursePath;
            _folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);

            // 結果画面（ダイアログ）起動前の画面状態（表示形状や回転角度）を保存しておく
            SaveScreenState();

            // データバインディングする。
            MainWindow.ChargeDataBinding(this);

            // Cleared again only in OnClosing when the close is not cancelled.
            WorkSpace.NotShow_ToolPanel = true;//ツールパレットをクローズ。

            // Cleared only in OnClosed, so every constructed page must be closed to release the
            // refresh block.
            SubScreen_Helper.BlockRefresh = true;
        }

        /// <summary>
        /// base.OnClosing runs first so Closing handlers can set Cancel, and the tool panel and
        /// screen state come back only when the close goes ahead.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!e.Cancel)
            {
                WorkSpace.NotShow_ToolPanel = false;//ツールパレットを戻す。

                // “コース結果”ページの起動前の画面状態（表示形状、回転角度）に戻す。
                RestoreScreenState();
            }
        }

        /// <summary>
        /// Runs after the window is closed, however the close was started: button, print, cancel or
        /// timeout.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// The cancel flag is set before cleanup, so when the generation thread's finally block
        /// runs it skips the auto-save.
        /// </summary>
        protected void WaitDialog_sendCancelPressed()
        {
            // "作成中止"を押したら処理を中止する。

            _wasReportCanceled = true;

            // Rewinds the player, re-enables the windows and closes the wait dialog before this
            // window closes.
            BeforeSuddenClose();

            Close();
        }

        /// <summary>
        /// Watchdog tick: does the same cleanup as cancelling, then shows a modal error alert
        /// before closing, and the forced-finish flag suppresses the save.
        /// </summary>
        protected void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // 一定の時間が経ったら強制終了する。

            BeforeSuddenClose();

            // Both texts come from application resources looked up by key.
            string title = Application.Current.TryFindResource("CourseResult_Error_Title").ToString();
            string message = Application.Current.TryFindResource("CourseResult_Error_Message").ToString();
            new AlertDialog(title, message, AlertDialog.typeButton.OK, false).ShowDialog();

            Close();
        }

        /// <summary>
        /// Sets the forced-finish flag first so the background wait loop can exit, then on this
        /// window's dispatcher rewinds player 1 to its start frame, re-enables this window and the
        /// main window, and closes the wait dialog.
        /// </summary>
        protected virtual void BeforeSuddenClose()
        {
            _controlTime_ForceFinish = true;

            Dispatcher.Invoke(() =>
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(() =>
                    {
                        // The player control is invoked on its own dispatcher, nested inside this
                        // window's.
                        WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.startFrame);
                    });
                }

                this.IsEnabled = true;
                MainWindow.myMainWindows.Dispatcher.Invoke(() => { MainWindow.myMainWindows.IsEnabled = true; });

                _waitDialog.Close();
            });
        }

        /// <summary>
        /// “コース結果”ページの起動前の画面状態（表示形状、回転角度）を保存
        /// </summary>
        protected void SaveScreenState()
        {
            // 画面１の保存
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 2)
            {
                // With link mode on and numLinkModo 2, screen 1's type is read from its player-2
                // entry, otherwise from player-1; in both branches the live type is used when that
                // player control is null.
                _originalScreenType = WorkSpace.workSpace_playerControl2 != null ? WorkSpace.screen1_Player2_Type : WorkSpace.screen1_Live_Type;
            }
            else
            {
                _originalScreenType = WorkSpace.workSpace_playerControl1 != null ? WorkSpace.screen1_Player1_Type : WorkSpace.screen1_Live_Type;
            }
            if (WorkSpace.workSpace_view1_3D != null)
            {
                // Element 0 of the returned array is the X angle and element 1 the Y angle.
                ushort[] angles = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                _originalAngleX = angles[0];
                _originalAngleY = angles[1];
            }

            // 画面２の保存
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
            {
                // Mirror of screen 1: link mode 1 reads screen 2's player-1 entry, otherwise its
                // player-2 entry.
                _originalScreenType2 = WorkSpace.workSpace_playerControl1 != null ? WorkSpace.screen2_Player1_Type : WorkSpace.screen2_Live_Type;
            }
            else
            {
                _originalScreenType2 = WorkSpace.workSpace_playerControl2 != null ? WorkSpace.screen2_Player2_Type : WorkSpace.screen2_Live_Type;
            }
            if (WorkSpace.workSpace_view2_3D != null)
            {
                ushort[] angles = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                _originalAngleX2 = angles[0];
                _originalAngleY2 = angles[1];
            }
        }

        /// <summary>
        /// “コース結果”ページの起動前の画面状態（表示形状、回転角度）に戻す
        /// </summary>
        protected void RestoreScreenState()
        {
            // Each screen matches at most one of the three types, so at most one switch command is
            // sent per screen. Any other saved type leaves that screen as it is, and 3D is
            // restored with the saved angles.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
            {
                // ビデオ画像に切り替えるコマンド
                if (this._originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR) WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                // デプスフルカラーの画像に切り替えるコマンド
                if (this._originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR) WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();

                // 3D画像に切り替えるコマンド
                if (this._originalScreenType == WorkSpace.ScreenType._3D) WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(_originalAngleX, _originalAngleY, true);

                // ビデオ画像に切り替えるコマンド
                if (this._originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR) WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();

                // デプスフルカラーの画像に切り替えるコマンド
                if (this._originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR) WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();

                // 3D画像に切り替えるコマンド
                if (this._originalScreenType2 == WorkSpace.ScreenType._3D) WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(_originalAngleX2, _originalAngleY2, true);
            });
        }


        /// <summary>
        /// Reads Comment.txt from the course folder; any read failure, such as a missing file, is
        /// logged and an empty string is returned.
        /// </summary>
        protected string GetComment()
        {
            string displayString = "";
            string path = Path.Combine(_folderCoursePath, "Comment.txt");

            try
            {
                displayString = File.ReadAllText(path);

            }
            catch (Exception ex)
            {
                DRABEVEL.LogOut.Write(ex);
            }

            return displayString;
        }

        /// <summary>
        /// 複数名対応版。いずれかのプレイヤーのスケルトンラインが白の場合は、グレーに塗り替える。同時に他のプレイヤーのスケルトンラインの色も取得しておき最後に戻すのが便利。
        /// </summary>
        protected void CommonGenerateContent(Action fn_GenerateContent, Action fn_PDF_AutoSave)
        {

            // The original colours are captured first so the finally block can restore them on
            // every exit path.
            System.Drawing.Color boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            System.Drawing.Color boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            // Only white lines are changed; for example, player 1 White and player 2 Red become
            // DarkGray and Red during generation, then White and Red again afterwards.
            if (MainWindow.boneColor_Play1 == System.Drawing.Color.White) MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            if (MainWindow.boneColor_Play2 == System.Drawing.Color.White) MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;

            // 3Dビュワーの背景をグレーにする。
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

            // The cancel hook and the timer are wired before the thread starts, so either can end
            // the run.
            _waitDialog = new WaitDialog(true);
            _waitDialog.sendCancelPressed += WaitDialog_sendCancelPressed;
            _waitDialog.Owner = this;
            _dispatcherTimer.Tick += dispatcherTimer_Tick;
            // Hours, minutes, seconds: a two-minute limit.
            _dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            _dispatcherTimer.Start();

            // This window and the main window stay disabled until the finally block below or
            // BeforeSuddenClose re-enables them.
            this.IsEnabled = false;
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                //メインウィンドウを入力禁止にする。
                MainWindow.myMainWindows.IsEnabled = false;
            }));


            // The finally block runs on every exit: the all-skip return, the forced-finish return,
            // normal completion or an exception.
            new System.Threading.Thread(() =>
            {
                try
                {
                    // すべてのコースを結果出力スキップしている場合は何もしない
                    if (Check_IsAllSkip(_folderCoursePath)) return;

                    // プレイヤーが初期化されたときだけ実行する。
                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                    {
                        // Polls every 10 ms until player 1 exists and has its video loaded; the
                        // loop has no limit of its own and ends only through the watchdog or
                        // cancel flag.
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish) return;
                    }

                    // The page's own generation runs on this background thread.
                    fn_GenerateContent();

                }
                finally
                {
                    // Stopped first so the watchdog cannot fire after the work has ended.
                    _dispatcherTimer.Stop();

                    MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                    MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

                    // 3Dビュワーの背景を黒に戻す。
                    OpenTK_Body.Background = System.Drawing.Color.Black;

                    // “コース結果”ページの起動前の画面状態（表示形状、回転角度）に戻す。
                    RestoreScreenState();

                    // Marshalled to this window's dispatcher because this code runs on the worker
                    // thread.
                    this.Dispatcher.Invoke(() =>{ this.IsEnabled = true;});

                    // Auto-save happens only when the run was neither cancelled nor timed out,
                    // including the all-skip early return.
                    if (!_wasReportCanceled && !_controlTime_ForceFinish) fn_PDF_AutoSave();


                    // ダイアログ上でメソッドが呼び出されているので、ダイアログのスレッド命令で解除する必要がある。
                    // 出力が終了したら処理を戻す。
                    this._waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                   {
                       _waitDialog.Close();
                   }));

                    MainWindow.myMainWindows.Dispatcher.Invoke(() => { MainWindow.myMainWindows.IsEnabled = true; });

                    // メインパネルの「タブ」を使った操作を”グラフ用のダイアログ”の操作の為に”タブ”を取りたいから。
                    ThisFocus();
                }
            }).Start();

            // Reset for this run before the dialog appears, since cancel can only be pressed once
            // the dialog is visible.
            _wasReportCanceled = false;
            // Show is modeless, so this method returns while the worker thread continues.
            _waitDialog.Show();
        }

        protected void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Builds an XPS from the visuals, shows the print dialog, then closes this page; by
        /// default it also closes the course result and switches view 1 back to real time.
        /// </summary>
        protected void CommonPrint(Grid enabledGrid, System.Collections.Generic.List<Visual> list_GridToPrint, bool courseClose = true)
        {
            LogOut.WriteLine("印刷-印刷ボタン　－　PrintDialog.btPrint_Click()", LogOut.LogLevel.Debug);

            // Ｇｒｉｄ自身の登録数をエラーチェック扱いにしているのでSkipしていない場合でも「０」個になる。
            if (list_GridToPrint.Count <= 0) return;

            // The document is disposed as soon as the print dialog returns, so the dialog must
            // finish using it before then.
            using (XpsDocument xpsDoc = CreateXps(enabledGrid, list_GridToPrint))
            {
                PrintDialog_ResultPage dlg = new PrintDialog_ResultPage(xpsDoc);
                dlg.ShowDialog();
            }

            // The page closes whether or not anything was printed.
            this.Close();

            if (courseClose)
            {
                CourseResultHelper.Close_CourseResult();
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();//直ぐにアイコンを元に戻す。
            }
        }

        /// <summary>
        /// Same XPS build as printing, but the page stays open after the zoom dialog.
        /// </summary>
        protected void CommonZoom(Grid enabledGrid, System.Collections.Generic.List<Visual> list_GridToPrint)
        {
            // Ｇｒｉｄ自身の登録数をエラーチェック扱いにしているのでSkipしていない場合でも「０」個になる。
            if (list_GridToPrint.Count <= 0) return;

            using (XpsDocument xpsDoc = CreateXps(enabledGrid, list_GridToPrint))
            {
                ResultPage_ZoomView dlg = new ResultPage_ZoomView(xpsDoc);
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Deletes any earlier out.xps, writes the visuals in list order in one batch, and returns
        /// the open document for the caller to dispose. On any exception it logs and returns null,
        /// and the grid is disabled while writing and re-enabled in finally.
        /// </summary>
        protected XpsDocument CreateXps(Grid enabledGrid, System.Collections.Generic.List<Visual> list_GridToPrint)
        {
            enabledGrid.IsEnabled = false;

            try
            {
                string path = System.IO.Path.Combine(_folderCoursePath, "out.xps");
                // File.Delete does not throw when the file is absent, so a first run works.
                System.IO.File.Delete(path);

                XpsDocument xpsDoc = new XpsDocument(path, System.IO.FileAccess.ReadWrite);
                XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
                SerializerWriterCollator sc = xw.CreateVisualsCollator();
                sc.BeginBatchWrite();

                System.Collections.Generic.List<Visual>.Enumerator gridEnum = list_GridToPrint.GetEnumerator();
                while (gridEnum.MoveNext()) sc.Write(gridEnum.Current);

                sc.EndBatchWrite();
                return xpsDoc;
            }
            catch (Exception ex)
            {
                DRABEVEL.LogOut.Write(ex);
                return null;
            }
            finally
            {
                enabledGrid.IsEnabled = true;
            }
        }

        //CSVファイルを出力する
        protected void CommonOutputCsv(Action<string> createCsv)
        {
            try
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    //規定フォルダ
                    dialog.SelectedPath = HpgSettings.HpgDocumentFolder;

                    System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                    // Cancelling the picker or picking nothing ends the method without creating
                    // anything.
                    if (result != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(dialog.SelectedPath)) return;

                    // This wait dialog has no cancel button, and its modal ShowDialog below blocks
                    // until the worker's finally closes it.
                    this._waitDialog = new WaitDialog(false);
                    this._waitDialog.Owner = this;

                    //出力
                    new System.Threading.Thread(() =>
                    {
                        try
                        {
                            //出力先のフォルダ
                            string[] splitSaveFormat = this._folderCoursePath.Split('\\');
                            string[] folderPath_WithoutEx = splitSaveFormat[splitSaveFormat.Length - 1].Split('.');
                            string outputFolderPath = System.IO.Path.Combine(dialog.SelectedPath, folderPath_WithoutEx[0] + ".Results");

                            //作成
                            if (!System.IO.Directory.Exists(outputFolderPath)) System.IO.Directory.CreateDirectory(outputFolderPath);

                            //追加CSV出力
                            createCsv(outputFolderPath);
                        }
                        catch (Exception exc)
                        {
                            DRABEVEL.LogOut.Write(exc);
                        }
                        finally
                        {
                            // The close is marshalled to this window's dispatcher because it is
                            // called from the worker thread.
                            this.Dispatcher.Invoke(() => _waitDialog.Close());
                        }
                    }).Start();

                    this._waitDialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                DRABEVEL.LogOut.Write(ex);
            }
        }

        /// <summary>
        /// Gives keyboard focus to the main window and activates it; toggling Topmost raises it
        /// above other windows, and any exception is ignored.
        /// </summary>
        protected void ThisFocus()
        {
            try
            {
                MainWindow.myMainWindows.Dispatcher.Invoke
                (
                    new Action
                    (
                        delegate
                        {
                            System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                            MainWindow.myMainWindows.Activate();
                            MainWindow.myMainWindows.Topmost = true;//一瞬だけ、前面に表示する。
                            MainWindow.myMainWindows.Topmost = false;
                            MainWindow.myMainWindows.Focus();
                        }
                    )
                );
            }
            catch { }
        }

        /// <summary>
        /// Writes player 1's current start and end frames to CourseResultControlInfo.info in the
        /// given folder; failures, such as a null player, are logged.
        /// </summary>
        protected void Save_ControlFileState(string path)
        {
            try
            {
                FileStateSave fileState = new FileStateSave(path + "\\CourseResultControlInfo.info");
                fileState.fileStateInfo.Start_Frame = WorkSpace.workSpace_playerControl1.startFrame;
                fileState.fileStateInfo.End_Frame = WorkSpace.workSpace_playerControl1.endFrame;
                fileState.Save();
            }
            catch (Exception e)
            {
                LogOut.Write(e);
            }
        }

        /// <summary>
        /// Returns true only when FileState.info and CourseResultControlInfo.info both exist with
        /// equal start and end frames; for example, 100–500 in both gives true, while 100–500
        /// against 100–480 gives false.
        /// </summary>
        protected bool Check_ControlFileState(string path)
        {
            if (System.IO.File.Exists(path + "\\FileState.info"))
            {
                FileStateSave FileState = new FileStateSave(path + "\\FileState.info");

                long startFrame = FileState.fileStateInfo.Start_Frame;
                long endFrame = FileState.fileStateInfo.End_Frame;

                // 最新の操作フレーム情報ファイルが存在するか確認
                if (System.IO.File.Exists(path + "\\CourseResultControlInfo.info"))
                {
                    FileStateSave fileStateResult = new FileStateSave(path + "\\CourseResultControlInfo.info");

                    if ((startFrame == fileStateResult.fileStateInfo.Start_Frame) &&
                        (endFrame == fileStateResult.fileStateInfo.End_Frame))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when every subfolder contains a file named SKIP, and also when there are no
        /// subfolders at all.
        /// </summary>
        protected bool Check_IsAllSkip(string folderPath)
        {
            //全ての種目数分チェック
            string[] contents = Directory.GetDirectories(folderPath);
            for (int i = 0; i < contents.Length; i++)
            {
                // スキップがついていない場合はここでfalse
                if (!File.Exists(System.IO.Path.Combine(contents[i], "SKIP")))
                {
                    return false;
                }
            }
            //全てスキップの場合はtrue
            return true;
        }

    }
}
