/*
 * Builds the result sheet for a posture course with front snap, banzai and squat exercises,
 * filling its texts from each exercise folder's score.csv and its pictures from captures of the
 * shared workspace viewers. The constructor records the viewers' screen types and 3D angles, reads
 * Comment.txt and lists the course's subfolders, which the exercise indices then address by
 * position. Window_Loaded fills the header and calls GetAllImages, which starts a worker thread
 * that loads each recording, poses the viewers, waits on PrintDialog flags for each capture, then
 * crops, shows and saves it as a PNG, or reloads PNGs saved earlier. A two-minute timer and the
 * wait dialog's cancel both set controlTime_ForceFinish, which the worker's wait loops check
 * before returning early. The end of the worker and Window_Closing both put the viewers back to
 * the recorded state.
 */
#pragma warning disable 1591
#pragma warning disable 0219

using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using LZ4;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using MathNet.Numerics.LinearAlgebra;
using ShosabiApiLibrary;
using DRABEVEL.Lib;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reactive.Concurrency;
using System.Collections.Concurrent;
using System.Drawing;

namespace DRABEVEL.CourseResult {
    /// <summary>
    /// CourseResult_姿勢計測Basicコース_スクワット.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_姿勢計測Basicコース_スクワット : System.Windows.Window
    {
        /// <summary>
        /// Root folder of the course run. Comment.txt, out.xps and the exercise subfolders are all
        /// looked up under it.
        /// </summary>
        private string folderCoursePath;
        /// <summary>
        /// Raw text of Comment.txt, or null when that file is missing or fails to read.
        /// Window_Loaded takes the course name from inside the first brackets and the comment from
        /// everything after the last ']'.
        /// </summary>
        private string fileComment;
        /// <summary>
        /// Paths of the score files found by GetResult_FrontSnap, GetResult_Banzai and
        /// GetResult_Squat; each stays null when its folder holds no matching file, and the reader
        /// then skips that exercise.
        /// </summary>
        private string scoreExercisePath_FrontSnap;
        private string scoreExercisePath_Banzai;
        private string scoreExercisePath_Squat;
        
        /// <summary>
        /// Positions in folderCoursePath_Content, not ids: index 1 is the second subfolder returned
        /// by Directory.GetDirectories, and each region of the worker checks Length &gt; index
        /// before it touches the folder.
        /// </summary>
        private byte exerciseNumber_FrontSnap = 1; // index numéro d'exercice Front Snap (Mesure dans la rame)
        private byte exerciseNumber_Banzai = 2; // index numéro d'exercice Bansai (Mesure riche)
        /// <summary>
        /// Has no initializer, so it starts at 0 and the first wait check in the worker tests the
        /// first subfolder for a SKIP file.
        /// </summary>
        private byte exerciseNumber_LateralSnap; // index numéro d'exercice Lateral Snap (Mesure dans la rame)
        private byte exerciseNumber_Squat = 3;     // index numéro d'exercice squad (mesure riche)

        /// <summary>
        /// Starts as an empty array rather than null, so every Length test below reads false and no
        /// exercise is processed when Comment.txt is missing or fails to load.
        /// </summary>
        private string[] folderCoursePath_Content = new string[0];

        /// <summary>
        /// Screen types and 3D angles captured by SaveOriginalValues and replayed by
        /// BackToOriginalScreenState; the X/Y pairs are only used when the matching type is _3D.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType;
        private ushort originalAngleX;
        private ushort originalAngleY;
        private WorkSpace.ScreenType originalScreenType2;
        private ushort originalAngleX2;
        private ushort originalAngleY2;

        // version de composant de conservation
        private byte version;

        /// <summary>
        /// Records what viewer 1 and viewer 2 show before this window starts switching them, so the
        /// result capture can later be undone. In link mode a screen can show the other player's
        /// recording, so the type is read from the slot that screen is really tied to.
        /// </summary>
        public void SaveOriginalValues()
        {
            // GetAnglesValues returns at least two values here, read as X at index 0 and Y at
            // index 1; when a 3D view is absent its angles keep their previous values (0 for a new
            // window).
            ushort[] tempValues = null;
            // 3D-1
            if (WorkSpace.workSpace_view1_3D != null)
            {
                tempValues = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                this.originalAngleX = tempValues[0];
                this.originalAngleY = tempValues[1];
            }
            // label-1
            if ((!WorkSpace.LinkModo) || (WorkSpace.numLinkModo != 2))
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    this.originalScreenType = WorkSpace.screen1_Player1_Type;
                }
                else
                {
                    this.originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }
            else
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    this.originalScreenType = WorkSpace.screen1_Player2_Type;
                }
                else
                {
                    this.originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }
            // 3D-2
            if (WorkSpace.workSpace_view2_3D != null)
            {
                tempValues = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                this.originalAngleX2 = tempValues[0];
                this.originalAngleY2 = tempValues[1];
            }
            // label-2
            if ((!WorkSpace.LinkModo) || (WorkSpace.numLinkModo != 1))
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    this.originalScreenType2 = WorkSpace.screen2_Player2_Type;
                }
                else
                {
                    this.originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
            else
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    this.originalScreenType2 = WorkSpace.screen2_Player1_Type;
                }
                else
                {
                    this.originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
        }

        // variables résultats du tir
        ImageSource _3DImageL_Banzai;
        /// <summary>
        /// The captures kept after cropping and Freeze; the fields keep them past the lambdas that
        /// build them. The Banzai pair is F at angle 0 and L at angle 90.
        /// </summary>
        ImageSource _3DImageF_Banzai;
        ImageSource ColorVideo_Banzai;

        ImageSource _3DImage_Lateral;

        ImageSource ColorVideo_Front;
        /// <summary>
        /// Front snap's angle-0 capture; _3DImage_Lateral above holds its angle-90 capture, both
        /// read from PrintDialog.Front3DImage2.
        /// </summary>
        ImageSource _3DImage_Front;

        /// <summary>
        /// Squat captures: the color frame at the deepest knee bend and the 3D views at angles 0
        /// (F) and 90 (L).
        /// </summary>
        ImageSource ColorVideo_Last;
        ImageSource _3DImage_Last_F;
        ImageSource _3DImage_Last_L;

        // La mesure de déclenchement sur le long de clics échoue à son sens de manière arbitraire
        bool controlTime_ForceFinish = false;

        // La couleur du lecteur
        System.Drawing.Color boneColor_Live_OriginalValue;
        /// <summary>
        /// Together with the Live copy above, these hold the bone colors from before GetAllImages
        /// swaps white for dark gray; the normal end of the worker, the cancel handler and the
        /// timer handler write all three back.
        /// </summary>
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;

        // Informations de résultat mesurées au bas
        DRABEVEL.Measure.姿勢計測Basicコース.スクワット.PartRecord recordInfo = new DRABEVEL.Measure.姿勢計測Basicコース.スクワット.PartRecord();

        // Timer minutaire
        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        // Control du dialogue d'attente
        WaitDialog waitDialog;

        /// <OBJ> コンストラクタ
        ///
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// 
        ///<param name = "version"> version de composant de conservation </param>
        public CourseResult_姿勢計測Basicコース_スクワット(string folderCoursePath, byte version = 1)
        {
            // Parce que la copie de la fenêtre supprimée les éléments de lien, initialisation avant le tir
            // これにより、印刷時はバックアップから値を取り出せることにする
            this.version = version;
            // Runs before InitializeComponent and before any viewer is switched, so the recorded
            // types and angles are those the user had when the result was opened.
            SaveOriginalValues();
            MainWindow.ChargeDataBinding(this);

            InitializeComponent();
            // Window_Closing sets this back to false, so the flag stays set for the whole life of
            // this window.
            WorkSpace.NotShow_ToolPanel = true; //ur Si cachez la barre d'outils dans le lecteur est mis en

            // Stored before Comment.txt is read because Window_Loaded, btPrint_Click and
            // btCompare_Click all build paths from it.
            this.folderCoursePath = folderCoursePath;

            // Lecture de la synthèse
            string labelTextFile = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
            // When Comment.txt is missing, fileComment stays null and folderCoursePath_Content
            // stays empty, so the window opens with fallback header texts and no exercise is
            // captured or scored.
            if (File.Exists(labelTextFile))
            {
                try
                {
                    // StreamReader detects a byte order mark and otherwise reads as UTF-8; the
                    // whole file goes into fileComment in one piece.
                    TextReader txtReader = new StreamReader(labelTextFile);
                    this.fileComment = txtReader.ReadToEnd();
                    txtReader.Close();

                    // The subfolder list is read only when Comment.txt exists and is read without
                    // error. Otherwise it stays empty.
                    this.folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);

                }
                catch (Exception e)
                {
                    // Any read or directory error is only logged; whatever was assigned before the
                    // failure is kept, and the rest falls back to the empty defaults.
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }

        #region Obtenir une image

        /// <DE_MEMBRE> GetAllImages
        ///
        /// <summary>
        /// 撮影を開始する
        /// </summary>
        private void GetAllImages()
        {
            // Creates the progress dialog owned by this window; its cancel event leads to
            // WaitDialog_sendCancelPressed, which stops the worker through
            // controlTime_ForceFinish.
            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += new WaitDialog.cancelPressed(WaitDialog_sendCancelPressed);
            waitDialog.Owner = this; // fenêtre mère Spécifier

            // Initialisation timer
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // A two-minute limit for the whole capture: the first Tick calls dispatcherTimer_Tick,
            // which forces the worker to stop and shows an error alert. The normal path stops the
            // timer before the worker ends.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0); // タイマーを実行(2分)

            // The timer is started on this window's dispatcher, so Tick runs on the UI thread and
            // needs that thread free to fire.
            dispatcherTimer.Start();

            // Disables this window and the main window so nothing can change the viewers while the
            // worker drives them; both are enabled again at the end of the worker or in the cancel
            // and timer handlers.
            this.IsEnabled = false;
            // The main window may belong to another dispatcher, so its IsEnabled is set through
            // that dispatcher's Invoke.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { MainWindow.myMainWindows.IsEnabled = false; });

            // Copier la couleur partie actuelle
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            // Saved before the swap below so the originals, not dark gray, are what gets restored.
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;
            // valeur par défaut
            if (MainWindow.boneColor_Live == System.Drawing.Color.White) MainWindow.boneColor_Live = System.Drawing.Color.DarkGray;
            if (MainWindow.boneColor_Play1 == System.Drawing.Color.White) MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            if (MainWindow.boneColor_Play2 == System.Drawing.Color.White) MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;

            // Changez la couleur d'arrière-plan pour l'image neutre
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

            // The capture sequence runs on its own thread so the UI thread stays free to render
            // the viewers and answer the Dispatcher.Invoke calls made from here; waitDialog.Show
            // below runs while it starts.
            new Thread(new ThreadStart(delegate
            {
                // Si un exercice n'est pas ignoré, attendre le chargement de la vidéo
                if (((folderCoursePath_Content.Length > this.exerciseNumber_LateralSnap) && !File.Exists(folderCoursePath_Content[this.exerciseNumber_LateralSnap] + "\\SKIP"))
                    || ((folderCoursePath_Content.Length > this.exerciseNumber_FrontSnap) && !File.Exists(folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\SKIP"))
                    || ((folderCoursePath_Content.Length > this.exerciseNumber_Banzai) && !File.Exists(folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\SKIP"))
                    || ((folderCoursePath_Content.Length > this.exerciseNumber_Squat) && !File.Exists(folderCoursePath_Content[this.exerciseNumber_Squat] + "\\SKIP")))
                {
                    // The waiting pattern used throughout the worker: sleep 10 ms, pump messages,
                    // and return at once when controlTime_ForceFinish is set. A forced return
                    // skips the restore steps at the end; the cancel and timer handlers do those
                    // instead.
                    while ((WorkSpace.workSpace_playerControl1 == null) || (WorkSpace.workSpace_playerControl1.IsVideoCharged == false))
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();

                        if (controlTime_ForceFinish) return;
                    }
                }

                #region Exercice extérieur Front Snap

                // Front snap is captured only when its folder exists and has no SKIP file. If any
                // one of its three result PNGs is missing, all three are captured again; if all
                // exist, they are only reloaded.
                if ((folderCoursePath_Content.Length > this.exerciseNumber_FrontSnap) && !File.Exists(folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\SKIP"))
                {
                    if (!File.Exists(folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\resultImage_1.png")
                        || !File.Exists(folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\resultImage_2_V3.png")
                        || !File.Exists(folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\resultImage_3_V2.png"))
                    {
                        // CLarifier le parrain par sous-correspondance et lire la vidéo
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            // IsVideoCharged is cleared before the new file is requested so the
                            // following wait sees this file's load and not the true left over from
                            // the previous video.
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            CourseResultHelper.SelectedItem = exerciseNumber_FrontSnap;
                            // Force_SendPlayFileSlected loads the exercise folder into player 1;
                            // CourseResultHelper.SelectedItem is set first so it refers to this
                            // exercise.
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[this.exerciseNumber_FrontSnap], CourseResultHelper.CourseResult_title);
                        });

                        // Blocks until player 1 exists and reports the new video as loaded, or
                        // until a forced finish.
                        while ((WorkSpace.workSpace_playerControl1 == null) || (WorkSpace.workSpace_playerControl1.IsVideoCharged == false))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // L'image (1) est sous l'image du corps.
                        // → Garde la valeur de l'outil de couleur
                        // → Cache le squelette, le miroir et enregistre
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();

                        // Garder la valeur³Las de l'outil D
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                        // L'angle est le mode frontal de l'image des photos
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);

                        // Ne reflète pas la couleur de l'outil de profondeur
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);

                        // Ne reflète pas la couleur de l'outil
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);

                        // Dessinez un squelette squelette sur l'outil de couleur
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);

                        // Half a second pause after the tool panels were saved and switched (depth
                        // mode 2, mirror off, bones drawn on the color view), before the first
                        // capture is requested.
                        Thread.Sleep(500);

                        // Capture handshake: GetImage_Flag is raised here, view 1 is switched to
                        // color on the workspace dispatcher and GetVideoImage_Flag1 is raised 100
                        // ms later. The loop below ends only once both flags read false again, and
                        // the picture is then taken from PrintDialog.VideoImage.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
    Thread.Sleep(100);
    PrintDialog.GetVideoImage_Flag1 = true;
});
                        while ((PrintDialog.GetVideoImage_Flag1 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }
                        // Cloned so the crop below works on a copy of PrintDialog.VideoImage
                        // rather than the shared instance.
                        ColorVideo_Front = PrintDialog.VideoImage.Clone();

                        // Couper l'image
                        var width_cut = (int)(ColorVideo_Front.Width) / 4;
                        // Keeps the centre half of the width and the full height. Example: a
                        // 640-wide image gives width_cut 160, so the rectangle starts at x 160 and
                        // is 640 − 320 = 320 wide. The cast to DrawingImage means VideoImage is
                        // expected to be a DrawingImage.
                        ColorVideo_Front = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Front), new Int32Rect(width_cut, 0, (int)(ColorVideo_Front.Width) - width_cut * 2, (int)(ColorVideo_Front.Height)));

                        // Frozen so the bitmap made on the worker thread can be used by the UI
                        // thread in the Invoke below.
                        ColorVideo_Front.Freeze();
                        if (ColorVideo_Front != null)
                        {
                            // Shows the crop and saves it as resultImage_1.png; that file is one
                            // of the three whose presence lets a later opening take the reload
                            // branch instead of capturing again.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    this.img_front_1.Source = ColorVideo_Front;
    System.Windows.Forms.Application.DoEvents();
    ManageImage.SaveDrawingToFile(ColorVideo_Front, folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\resultImage_1.png", 1, false);
});
                        }

                        // L'angle en 3D rotond 270 ° est l'angle œil-caméra pour l'image de l'exemple
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    // 角度変更
    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
    // The 100 ms pause runs on the workspace dispatcher after the turn to 270 degrees, before
    // control returns to the worker.
    Thread.Sleep(100);
});

                        // Waits until viewer 2's tool panel is active again and it reports player
                        // 1 after the angle change, so the capture flags below are raised on a
                        // settled 3D view.
                        while ((((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false) || (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }
                        // Same handshake as the color capture, with GetRight3DImage_Flag2 in place
                        // of GetVideoImage_Flag1; the loop ends once both flags read false.
                        PrintDialog.GetRight3DImage_Flag2 = true; // l'obtention d'une image
                        PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
                        while ((PrintDialog.GetRight3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // Retour à 3D avant frontal
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    // 角度変更
    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
    // Back to angle 0 with the 100 ms pause on the workspace dispatcher, before the front
    // captures.
    Thread.Sleep(100);
});

                        // The front capture is requested twice in a row; only
                        // PrintDialog.Front3DImage2 as it stands after the second round is read
                        // below.
                        PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
                        PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
                        PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // Read after the second front round, so this is the angle-0 view.
                        _3DImage_Front = PrintDialog.Front3DImage2;

                        // Couper l'image
                        var width_cut2 = (int)(_3DImage_Front.Width) / 4;
                        // 3D captures keep the centre half of the width and drop 28 pixels at top
                        // and bottom. Example: 640 × 480 gives a rectangle at x 160, y 28, 320
                        // wide and 480 − 56 = 424 high. The cast means Front3DImage2 is expected
                        // to be a BitmapImage.
                        _3DImage_Front = new CroppedBitmap((BitmapImage)_3DImage_Front, new Int32Rect(width_cut2, 28, (int)(_3DImage_Front.Width) - width_cut2 * 2, (int)(_3DImage_Front.Height) - 56));

                        _3DImage_Front.Freeze();
                        if (_3DImage_Front != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                            {
                                this.img_front_2.Source = _3DImage_Front;
                                System.Windows.Forms.Application.DoEvents();
                                // Saved as resultImage_2_V3.png, the name the existence check for
                                // this exercise looks for.
                                ManageImage.SaveDrawingToFile(_3DImage_Front, folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\resultImage_2_V3.png", 1, false);
                            });
                        }

                        // L'angle en 3D laisse notation 90 ° est l'angle œil-caméra pour l'image de l'exemple
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    // 角度変更
    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
    // Turns viewer 2 to 90 degrees, then pauses 100 ms on the workspace dispatcher; the two
    // capture rounds that follow are read at this angle.
    Thread.Sleep(100);
});

                        PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
                        PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
                        PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // The 90-degree view comes back through the same Front3DImage2 field as
                        // the angle-0 view; it is only the turn before the rounds that makes it
                        // the side view.
                        _3DImage_Lateral = PrintDialog.Front3DImage2;

                        // Couper l'image
                        var width_cut3 = (int)(_3DImage_Lateral.Width) / 4;
                        // Same centre-half, 28-pixel top and bottom crop as the angle-0 image.
                        _3DImage_Lateral = new CroppedBitmap((BitmapImage)_3DImage_Lateral, new Int32Rect(width_cut3, 28, (int)(_3DImage_Lateral.Width) - width_cut3 * 2, (int)(_3DImage_Lateral.Height) - 56));

                        _3DImage_Lateral.Freeze();

                        // Restaurer toutes les couleurs d'outils
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                        // The tool panels were already restored just above, before this image is
                        // shown and saved as resultImage_3_V2.png.
                        if (_3DImage_Lateral != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                            {
                                this.img_front_3.Source = _3DImage_Lateral;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_Lateral, folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\resultImage_3_V2.png", 1, false);
                            });
                        }
                    }
                    else
                    {
                        // Reload branch: all three PNGs exist, so they are read back with
                        // System.Drawing, turned into WPF bitmaps by BitMapTransform and cloned
                        // into the three front image controls.
                        System.Windows.Forms.Application.DoEvents();
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            this.img_front_1.Source = (new BitMapTransform()).ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\resultImage_1.png") as System.Drawing.Bitmap).Clone();
                            this.img_front_2.Source = (new BitMapTransform()).ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\resultImage_2_V3.png") as System.Drawing.Bitmap).Clone();
                            this.img_front_3.Source = (new BitMapTransform()).ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[this.exerciseNumber_FrontSnap] + "\\resultImage_3_V2.png") as System.Drawing.Bitmap).Clone();

                            while((this.img_front_1.ActualHeight != 0) || (this.img_front_2.ActualHeight != 0) || (this.img_front_3.ActualHeight != 0))
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        });
                    }
                }

                #endregion

                #region Exercice extérieur Banzai

                // Banzai follows the same capture-or-reload rule as front snap, with its own file
                // names resultImage_1.png, resultImage_2.png and resultImage_3.png.
                if ((folderCoursePath_Content.Length > this.exerciseNumber_Banzai) && !File.Exists(folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\SKIP"))
                {
                    if (!File.Exists(folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\resultImage_1.png")
                        || !File.Exists(folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\resultImage_2.png")
                        || !File.Exists(folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\resultImage_3.png"))
                    {
                        // CLarifier le parrain par sous-correspondance et lire la vidéo
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            CourseResultHelper.SelectedItem = 4;
                            // Loads the banzai folder into player 1 after clearing IsVideoCharged,
                            // so the wait below tracks this load.
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[this.exerciseNumber_Banzai], CourseResultHelper.CourseResult_title);
                        });

                        while ((WorkSpace.workSpace_playerControl1 == null) || (WorkSpace.workSpace_playerControl1.IsVideoCharged == false))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        //Récupérez l'image à placer. Déplacer là où se trouve la valeur la plus élevée pour le banzai.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            // Chooses the frame to show: BestFrame when it is set (not -1) and
                            // within the recording, else the last frame. Example: BestFrame 120
                            // with Max_NumFrame 300 gives 120; BestFrame -1 or 400 gives 300.
                            long setNumFrame = ((DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame != -1) && (DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame <= WorkSpace.workSpace_playerControl1.Max_NumFrame)) ? DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame : WorkSpace.workSpace_playerControl1.Max_NumFrame;

                            // GoToFrame runs on the player's own dispatcher; the loop then polls
                            // NumFrame until it equals the requested frame, or a forced finish.
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => WorkSpace.workSpace_playerControl1.GoToFrame(setNumFrame)));
                            while (WorkSpace.workSpace_playerControl1.NumFrame != setNumFrame)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();

                                if (controlTime_ForceFinish) return;
                            }
                        }

                        // L'image (1) est sous l'image du corps.
                        // → Garde la valeur de l'outil de couleur
                        // → Cache le squelette, le miroir et enregistre
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();

                        // Garder la valeur³Las de l'outil D
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                        // L'angle est le mode frontal de l'image des photos
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);

                        // Ne reflète pas la couleur de l'outil de profondeur
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);

                        // Ne reflète pas la couleur de l'outil
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);

                        // Dessinez un squelette squelette sur l'outil de couleur
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);

                        // Half a second pause after the same tool-panel setup as front snap,
                        // before the color capture.
                        Thread.Sleep(500);

                        // Same color handshake as front snap: GetImage_Flag here,
                        // GetVideoImage_Flag1 raised inside the Invoke after the switch to color.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
    Thread.Sleep(100);
    PrintDialog.GetVideoImage_Flag1 = true;
});
                        while ((PrintDialog.GetVideoImage_Flag1 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // Clone of the shared VideoImage, cropped to the centre half of its width
                        // below.
                        ColorVideo_Banzai = PrintDialog.VideoImage.Clone();

                        // Couper l'image
                        var width_cut4 = (int)(ColorVideo_Banzai.Width) / 4;
                        // Same centre-half crop as the front color image; for 640 wide it keeps x
                        // 160 to 480.
                        ColorVideo_Banzai = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Banzai), new Int32Rect(width_cut4, 0, (int)(ColorVideo_Banzai.Width) - width_cut4 * 2, (int)(ColorVideo_Banzai.Height)));

                        ColorVideo_Banzai.Freeze();
                        if (ColorVideo_Banzai != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
 {
     this.img_banzai_video.Source = ColorVideo_Banzai;
     System.Windows.Forms.Application.DoEvents();
     // Saved as resultImage_1.png in the banzai folder, which counts toward skipping this capture
     // next time.
     ManageImage.SaveDrawingToFile(ColorVideo_Banzai, folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\resultImage_1.png", 1, false);
 });
                        }
                        // Here GetImage_Flag is raised before the turn to 270 degrees and
                        // GetRight3DImage_Flag2 inside the Invoke after the turn, where front snap
                        // raised both after it.
                        PrintDialog.GetImage_Flag = true;

                        // L'angle en 3D rotond 270 ° est l'angle œil-caméra pour l'image de l'exemple
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    // 角度変更
    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
    Thread.Sleep(100);
    PrintDialog.GetRight3DImage_Flag2 = true;
});

                        // Waits for viewer 2's tool panel to be active and showing player 1 before
                        // waiting on the capture flags.
                        while ((((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false) || (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }
                        // Ends once both right-capture flags read false again, or on a forced
                        // finish.
                        while ((PrintDialog.GetRight3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // Retour à 3D avant frontal
                        PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
                        // Turns back to angle 0; GetFront3DImage_Flag2 is raised inside the Invoke
                        // after the 100 ms pause, while GetImage_Flag was raised before the call.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            // 角度変更
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
                        });
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        PrintDialog.GetImage_Flag = true; // Obtenez une image, mais en fait, c'est la partie de l'image, il semble qu'il faille encore attendre un peu plus longtemps qu'auparavant.
                        // Second angle-0 round; only the result after this round is kept.
                        PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // Angle-0 banzai view, read after the second round.
                        _3DImageF_Banzai = PrintDialog.Front3DImage2;

                        // Couper l'image
                        var width_cut5 = (int)(_3DImageF_Banzai.Width) / 4;
                        // Centre half of the width, 28 pixels trimmed at top and bottom.
                        _3DImageF_Banzai = new CroppedBitmap((BitmapImage)_3DImageF_Banzai, new Int32Rect(width_cut5, 28, (int)(_3DImageF_Banzai.Width) - width_cut5 * 2, (int)(_3DImageF_Banzai.Height) - 56));

                        _3DImageF_Banzai.Freeze();
                        if (_3DImageF_Banzai != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    this.img_banzai_1.Source = _3DImageF_Banzai;
    System.Windows.Forms.Application.DoEvents();
    // Saved as resultImage_2.png in the banzai folder.
    ManageImage.SaveDrawingToFile(_3DImageF_Banzai, folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\resultImage_2.png", 1, false);
});
                        }

                        // L'angle en 3D laisse notation 90 ° est l'angle œil-caméra pour l'image de l'exemple
                        PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
                        // Turns to 90 degrees with the front flag raised inside the Invoke, as for
                        // angle 0 above.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            // 角度変更
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
                        });
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        PrintDialog.GetImage_Flag = true; // Obtenez une image, mais en fait, c'est la partie de l'image, il semble qu'il faille encore attendre un peu plus longtemps qu'auparavant.
                        // Second 90-degree round; the first is not read.
                        PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image

                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // The 90-degree banzai view, also taken from Front3DImage2.
                        _3DImageL_Banzai = PrintDialog.Front3DImage2;

                        // Couper l'image
                        var width_cut6 = (int)(_3DImageL_Banzai.Width) / 4;
                        // Same centre-half crop, 28 pixels off top and bottom.
                        _3DImageL_Banzai = new CroppedBitmap((BitmapImage)_3DImageL_Banzai, new Int32Rect(width_cut6, 28, (int)(_3DImageL_Banzai.Width) - width_cut6 * 2, (int)(_3DImageL_Banzai.Height) - 56));

                        _3DImageL_Banzai.Freeze();
                        if (_3DImageL_Banzai != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
 {
     this.img_banzai_2.Source = _3DImageL_Banzai;
     System.Windows.Forms.Application.DoEvents();
     // Saved as resultImage_3.png; with the other two present, the next opening reloads instead of
     // capturing.
     ManageImage.SaveDrawingToFile(_3DImageL_Banzai, folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\resultImage_3.png", 1, false);
 });
                        }

                        // Restaurer toutes les couleurs d'outils
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        // Après avoir ouvert la fenêtre, la valeur était défectueuse et une temporisation￼￼ a été mise en place pour attendre.
                        System.Windows.Forms.Application.DoEvents();
                        // Reload branch for banzai: after a 10 ms pause the three saved PNGs are
                        // read and placed in the banzai image controls.
                        Thread.Sleep(10);

                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            // Each file goes through System.Drawing and BitMapTransform into a WPF
                            // bitmap, cloned before it is assigned.
                            this.img_banzai_video.Source = (new BitMapTransform()).ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\resultImage_1.png") as System.Drawing.Bitmap).Clone();
                            this.img_banzai_1.Source = (new BitMapTransform()).ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\resultImage_2.png") as System.Drawing.Bitmap).Clone();
                            this.img_banzai_2.Source = (new BitMapTransform()).ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[this.exerciseNumber_Banzai] + "\\resultImage_3.png") as System.Drawing.Bitmap).Clone();

                            while ((this.img_banzai_video.ActualHeight != 0) || (this.img_banzai_2.ActualHeight != 0) || (this.img_banzai_2.ActualHeight != 0))
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        });
                    }
                }

                #endregion

                #region Exercice extérieur Squat

                // The squat folder is always loaded into player 1, even when its PNGs exist,
                // because the measured angles shown below come from its score file and from the
                // analysis of this load.
                if ((folderCoursePath_Content.Length > this.exerciseNumber_Squat) && !File.Exists(folderCoursePath_Content[this.exerciseNumber_Squat] + "\\SKIP"))
                {
                    // CLarifier le parrain par sous-correspondance et lire la vidéo
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                    {
                        // Unlike the other exercises, player 1 may still be null here; the flag is
                        // cleared only when it exists.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        }
                        // Selects the squat entry by its folder index before asking the menu to
                        // load the folder.
                        CourseResultHelper.SelectedItem = exerciseNumber_Squat;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[this.exerciseNumber_Squat], CourseResultHelper.CourseResult_title);
                    });

                    // Also waits for the squat measurement control to report IsAnalized, so the
                    // score and frame data read next belong to a finished analysis.
                    while ((WorkSpace.workSpace_playerControl1 == null) || (WorkSpace.workSpace_playerControl1.IsVideoCharged == false) || (((DRABEVEL.Measure.姿勢計測Basicコース.スクワット)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized == false))
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();

                        if (controlTime_ForceFinish) return;
                    }

                    // Half a second pause after analysis before GetResult_Squat fills recordInfo
                    // on this worker thread; it touches no controls, and its values reach the text
                    // boxes later through this.Dispatcher.
                    Thread.Sleep(500);

                    // Résultats correspondants
                    GetResult_Squat();

                    // Image ￼Show cachée
                    if (!File.Exists(folderCoursePath_Content[this.exerciseNumber_Squat] + "\\ColorVideo_Last.png") || !File.Exists(folderCoursePath_Content[this.exerciseNumber_Squat] + "\\_3DImage_Last_F_V2.png") || !File.Exists(folderCoursePath_Content[this.exerciseNumber_Squat] + "\\_3DImage_Last_L_V2.png"))
                    {
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);

                        // Half a second pause after the tool-panel setup, before the player is
                        // moved to the deepest knee bend.
                        Thread.Sleep(500);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            // numéro de trame d'angle pliant minimum
                            long minAngle_numFrame = (recordInfo.kneeLeft_Min < recordInfo.kneeRight_Min) ? recordInfo.kneeLeft_Min_Frame : recordInfo.kneeRight_Min_Frame;
                            // Clamps to the last frame. Example: a recorded frame of 350 in a
                            // 300-frame video becomes 300.
                            if (minAngle_numFrame > WorkSpace.workSpace_playerControl1.Max_NumFrame) minAngle_numFrame = WorkSpace.workSpace_playerControl1.Max_NumFrame; //AntiIndexOutOfRange

                            // Jumps there on the player's dispatcher and polls NumFrame until it
                            // matches, or a forced finish.
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => WorkSpace.workSpace_playerControl1.GoToFrame(minAngle_numFrame)));
                            while (WorkSpace.workSpace_playerControl1.NumFrame != minAngle_numFrame)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();

                                if (controlTime_ForceFinish) return;
                            }
                        }

                        // Another half-second pause once the frame is reached, before the color
                        // capture.
                        Thread.Sleep(500);

                        // Same color handshake as the other exercises; VideoImage is read only
                        // after both flags read false.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
    Thread.Sleep(100);
    PrintDialog.GetVideoImage_Flag1 = true;
});
                        while ((PrintDialog.GetVideoImage_Flag1 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // Color frame at the deepest knee bend, cloned from the shared VideoImage.
                        ColorVideo_Last = PrintDialog.VideoImage.Clone();

                        // Couper l'image
                        var width_cut7 = (int)(ColorVideo_Last.Width) / 4;
                        // Centre half of the width, full height, as for the other color captures.
                        ColorVideo_Last = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Last), new Int32Rect(width_cut7, 0, (int)(ColorVideo_Last.Width) - width_cut7 * 2, (int)(ColorVideo_Last.Height)));

                        // Frozen before being handed to the UI thread.
                        ColorVideo_Last.Freeze();
                        if (ColorVideo_Last != null)
                        {
                            // Shows it in img_squat_1_2 and saves ColorVideo_Last.png, one of the
                            // three files checked before this branch.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    this.img_squat_1_2.Source = ColorVideo_Last;
    System.Windows.Forms.Application.DoEvents();
    ManageImage.SaveDrawingToFile(ColorVideo_Last, folderCoursePath_Content[this.exerciseNumber_Squat] + "\\ColorVideo_Last.png", 1, false);
});
                        }

                        ((DRABEVEL.Measure.姿勢計測Basicコース.スクワット)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).ViewActive_Modify(true, false, true, true, false, false, true); // Afficher la fenêtre de gauche uniquement. (image cachée)
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2); // 3Degré est avant
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false); // 摦Réversion Non”

                        // 3D Image côté droit
                        PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
                        // Turn to 270 degrees; GetImage_Flag was raised just before, and
                        // GetRight3DImage_Flag2 is raised inside the Invoke after the 100 ms
                        // pause.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    // 角度変更
    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
    Thread.Sleep(100);
    PrintDialog.GetRight3DImage_Flag2 = true; // l'obtention d'une image
});

                        // Waits for viewer 2's tool panel to be active and showing player 1 after
                        // the turn.
                        while ((((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false) || (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }
                        // Right-capture wait; ends once both flags read false, or on a forced
                        // finish.
                        while ((PrintDialog.GetRight3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // Retour à 3D avant frontal
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    // L'angle est à l'origine

    // 角度変更
    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
	// Unlike the other regions, both flags are raised inside the Invoke straight after the turn to
	// 0, with no 100 ms pause in between.
	PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
	PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
});
                        // First angle-0 round; its result is not read.
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // Second angle-0 round; Front3DImage2 is read once it ends.
                        PrintDialog.GetImage_Flag = true; // Obtenez une image, mais en fait, c'est la partie de l'image, il semble qu'il faille encore attendre un peu plus longtemps qu'auparavant.
                        PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // Angle-0 squat view, captured while the view settings chosen by
                        // ViewActive_Modify above apply.
                        _3DImage_Last_F = PrintDialog.Front3DImage2;

                        // Couper l'image
                        var width_cut8 = (int)(_3DImage_Last_F.Width) / 4;
                        // Centre half of the width, 28 pixels off top and bottom; for 640 × 480
                        // that is x 160, y 28, 320 × 424.
                        _3DImage_Last_F = new CroppedBitmap((BitmapImage)_3DImage_Last_F, new Int32Rect(width_cut8, 28, (int)(_3DImage_Last_F.Width) - width_cut8 * 2, (int)(_3DImage_Last_F.Height) - 56));

                        _3DImage_Last_F.Freeze();
                        if (_3DImage_Last_F != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    this.img_squat_2_1.Source = _3DImage_Last_F;
    System.Windows.Forms.Application.DoEvents();
    // Shown in img_squat_2_1 and saved as _3DImage_Last_F_V2.png.
    ManageImage.SaveDrawingToFile(_3DImage_Last_F, folderCoursePath_Content[this.exerciseNumber_Squat] + "\\_3DImage_Last_F_V2.png", 1, false);
});
                        }

                        ((DRABEVEL.Measure.姿勢計測Basicコース.スクワット)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).ViewActive_Modify(false, true, true, true, true, true, false); // Afficher la fenêtre avant pendant l'observation. (image cachée)
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2); // 3Degré est avant
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false); // 摦Réversion Non”

                        // L'angle en 3D laisse notation 90 ° est l'angle œil-caméra pour l'image de l'exemple
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    // L'angle de l'image Squat est défini sur 90 degrés

	// 角度変更
	WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
	// Turn to 90 degrees with both flags raised inside the Invoke, again with no pause in between.
	PrintDialog.GetImage_Flag = true; // l'obtention d'une image de la végétation
	PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
});

                        // First 90-degree round; not read.
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        PrintDialog.GetImage_Flag = true; // Obtenez une image, mais en fait, c'est la partie de l'image, il semble qu'il faille encore attendre un peu plus longtemps qu'auparavant.
                        // Second 90-degree round; the image read below comes from this one.
                        PrintDialog.GetFront3DImage_Flag2 = true; // l'obtention d'une image
                        while ((PrintDialog.GetFront3DImage_Flag2 == true) || (PrintDialog.GetImage_Flag == true))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (controlTime_ForceFinish) return;
                        }

                        // The 90-degree squat view from Front3DImage2.
                        _3DImage_Last_L = PrintDialog.Front3DImage2;

                        // Couper l'image
                        var width_cut9 = (int)(_3DImage_Last_L.Width) / 6;
                        // This crop uses sixths instead of quarters: it starts at two sixths and
                        // is W − 3 sixths wide. Example: 600 wide gives width_cut9 100, so x 200
                        // and width 300, keeping 200 to 500 and dropping one sixth on the right;
                        // 28 pixels still go from top and bottom.
                        _3DImage_Last_L = new CroppedBitmap((BitmapImage)_3DImage_Last_L, new Int32Rect(width_cut9 * 2, 28, (int)(_3DImage_Last_L.Width) - width_cut9 * 3, (int)(_3DImage_Last_L.Height) - 56));

                        _3DImage_Last_L.Freeze();
                        if (_3DImage_Last_L != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
{
    this.img_squat_2_2.Source = _3DImage_Last_L;
    System.Windows.Forms.Application.DoEvents();
    // Saved as _3DImage_Last_L_V2.png; afterwards the squat measurement's view settings are reset
    // and both tool panels restored.
    ManageImage.SaveDrawingToFile(_3DImage_Last_L, folderCoursePath_Content[this.exerciseNumber_Squat] + "\\_3DImage_Last_L_V2.png", 1, false);
});
                        }

                        ((DRABEVEL.Measure.姿勢計測Basicコース.スクワット)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).ViewActive_Reset();
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        // Après avoir ouvert la fenêtre, la valeur était défectueuse et une temporisation￼￼ a été mise en place pour attendre.
                        System.Windows.Forms.Application.DoEvents();
                        // Reload branch for squat: after a 10 ms pause the three saved PNGs are
                        // placed in the squat image controls instead of capturing.
                        Thread.Sleep(10);

                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            // Each file is read through System.Drawing, converted by
                            // BitMapTransform and cloned into its control.
                            this.img_squat_1_2.Source = (new BitMapTransform()).ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[this.exerciseNumber_Squat] + "\\ColorVideo_Last.png") as System.Drawing.Bitmap).Clone();
                            this.img_squat_2_1.Source = (new BitMapTransform()).ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[this.exerciseNumber_Squat] + "\\_3DImage_Last_F_V2.png") as System.Drawing.Bitmap).Clone();
                            this.img_squat_2_2.Source = (new BitMapTransform()).ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[this.exerciseNumber_Squat] + "\\_3DImage_Last_L_V2.png") as System.Drawing.Bitmap).Clone();

                            while ((this.img_squat_1_2.ActualHeight != 0) || (this.img_squat_2_1.ActualHeight != 0) || (this.img_squat_2_2.ActualHeight != 0))
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        });
                    }

                    // Résultats de l'ajustement de la description textuelle
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                   {
                       // Appends each minimum angle from recordInfo, with a degree sign, after the
                       // text the box already holds. These run for both the capture and the reload
                       // branch, since GetResult_Squat ran first either way.
                       this.txtSquat_SpineAngel_Front.Text += recordInfo.minAngle_spineFront.ToString() + "°";
                       this.txtSquat_SpineAngel_Lateral.Text += recordInfo.minAngle_spineSagittal.ToString() + "°";

                       this.txtSquat_KneeAngel_Left.Text += recordInfo.minAngle_kneeLeft.ToString() + "°";
                       this.txtSquat_KneeAngel_Right.Text += recordInfo.minAngle_kneeRight.ToString() + "°";

                       this.txtSquat_AnkleAngel_Left.Text += recordInfo.minAngle_ankleLeft.ToString() + "°";
                       this.txtSquat_AnkleAngel_Right.Text += recordInfo.minAngle_ankleRight.ToString() + "°";
                   });
                }

                #endregion

                // Ramenez l'exercice du premier orateur
                if (folderCoursePath_Content.Length > 0 && !File.Exists(folderCoursePath_Content[0] + "\\SKIP"))
                {
                    // CLarifier le parrain par sous-correspondance et lire la vidéo
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                    {
                        // After all exercises, the first subfolder (index 0), when present and not
                        // skipped, is loaded back into player 1 so the player leaves the result
                        // sequence on that recording.
                        CourseResultHelper.SelectedItem = 0;
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], CourseResultHelper.CourseResult_title);
                    });
                }

                // Revenir à la couleur initiale
                MainWindow.boneColor_Live = this.boneColor_Live_OriginalValue;
                // Bone colors go back to the values saved before the white-to-gray swap.
                MainWindow.boneColor_Play1 = this.boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = this.boneColor_Play2_OriginalValue;

                // Revenir à l'arrière-plan initial
                OpenTK_Body.Background = System.Drawing.Color.Black;

                // Stopping the timer here keeps dispatcherTimer_Tick from forcing a stop and
                // alerting after a capture that already finished.
                dispatcherTimer.Stop();

                // Switches both viewers back to the screen types and 3D angles recorded by
                // SaveOriginalValues.
                BackToOriginalScreenState();
                
                // The wait dialog is closed on its own dispatcher.
                waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { waitDialog.Close(); });

                // Both windows become usable again, each through its own dispatcher.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { this.IsEnabled = true; });
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { MainWindow.myMainWindows.IsEnabled = true; });
                try
                {
                    // Focus handling on the main window is wrapped in a try whose errors are
                    // dropped, so a failure there cannot stop the worker from reaching its end.
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                   {
                       // Ce traitement nécessite une explication détaillée.
                       // Composants d’outils de revêtement etc.​​Pendant le fonctionnement du travail, la fenêtre principale se met à jour et⤷
                       // Parce que la position et la taille de la fenêtre correspondante de la fenêtre principale peuvent changer,⤷
                       // Il faut simplement réinitialiser la position du composant de focalisation à ce moment-là.
                       Keyboard.Focus(MainWindow.myMainWindows);
                       // Setting Topmost to true and then false brings the main window to the
                       // front without leaving it pinned above other windows.
                       MainWindow.myMainWindows.Activate();
                       MainWindow.myMainWindows.Topmost = true;
                       MainWindow.myMainWindows.Topmost = false;
                       MainWindow.myMainWindows.Focus();
                   });
                }
                catch { }
                // CurrentDispatcher makes a dispatcher for this worker thread if it has none yet.
                System.Windows.Threading.Dispatcher thisdispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                // A shutdown is queued first, so the Dispatcher.Run below works through anything
                // queued on this thread, then returns and the thread ends.
                thisdispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                System.Windows.Threading.Dispatcher.Run();
            })).Start();

            // Show, not ShowDialog, so Window_Loaded goes on to the front snap and banzai scores
            // on the UI thread while the worker captures.
            waitDialog.Show();
        }

        // Stop L'appui longue durée a échoué et a été déclenché
        void WaitDialog_sendCancelPressed()
        {
            // Cancel path: setting the flag makes the worker return at its next check, then this
            // handler does the clean-up the worker would have done at its end.
            controlTime_ForceFinish = true;

            // Revenir à la couleur initiale
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            // Revenir à l'arrière-plan initial
            OpenTK_Body.Background = System.Drawing.Color.Black;

            // The rest runs on this window's dispatcher: it moves player 1 to frame 0, stops the
            // timer and closes the wait dialog.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
            {
                // Dans l'arrangement actuel, la partie suivante doit être interrompue à nouveau.
                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    // Frame 0 is requested on the player's own dispatcher, and only when player 1
                    // exists.
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => WorkSpace.workSpace_playerControl1.GoToFrame(0)));
                }
                // Stops the timer so the two-minute Tick does not fire after a cancel.
                dispatcherTimer.Stop();

                waitDialog.Close();

                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { this.IsEnabled = true; });

                // Tool panels are restored on the main window's dispatcher; errors there are
                // ignored so the main window is still enabled afterwards.
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                {
                    try
                    {
                        // Restaurer toutes les couleurs d'outils
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    catch { }
                    MainWindow.myMainWindows.IsEnabled = true;
                });
            });

            // Closes this window about 100 ms later through btnClose_Click; Window_Closing then
            // restores the viewers' screen state.
            btnClose_Click(null, null);
        }

        // Stop Déclencher l'appel de la minuterie
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Two-minute limit reached: same clean-up as the cancel path, plus an error alert at
            // the end.
            controlTime_ForceFinish = true;

            // Revenir à la couleur initiale
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            // Revenir à l'arrière-plan initial
            OpenTK_Body.Background = System.Drawing.Color.Black;

            // Same steps as in the cancel handler: frame 0 on player 1, timer stopped, wait dialog
            // closed, windows enabled.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
            {
                // Dans l'arrangement actuel, la partie suivante doit être interrompue à nouveau.
                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => WorkSpace.workSpace_playerControl1.GoToFrame(0)));
                }
                // Stops the timer so the Tick does not repeat every two minutes.
                dispatcherTimer.Stop();

                waitDialog.Close();

                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { this.IsEnabled = true; });
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                {
                    try
                    {
                        // Restaurer toutes les couleurs d'outils
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    catch { }
                    MainWindow.myMainWindows.IsEnabled = true;
                });
            });

            // Schedules the close before the alert is shown, so the result window goes away while
            // the alert stays.
            btnClose_Click(null, null);

            // Both texts come from application resources through TryFindResource, and ToString is
            // called on each result.
            new AlertDialog((Application.Current.TryFindResource("CourseResult_Error_Title")).ToString(), Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK, false).Show();
        }
        #endregion

        /// <summary>
        /// Opens the comparison dialog for this course folder as a modal child, sized 730 × 700 and
        /// centred on this window.
        /// </summary>
        private void btCompare_Click(object sender, RoutedEventArgs e)
        {
            // The course folder and the bracketed filter string are passed as given; the dialog
            // opens on this result's data.
            ComparativeReport.OpenDialog.OpenDialog_OneFile compareWindows = new ComparativeReport.OpenDialog.OpenDialog_OneFile(folderCoursePath, "比較帳票", new string[] { "[姿勢計測Basicコーススクワット]" });
            compareWindows.Height = 700;
            compareWindows.Width = 730;
            compareWindows.Owner = this;
            compareWindows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            compareWindows.ShowDialog();
        }


        #region Opérations affectant directement l’affichage
        /// <summary>
        /// Blocks SubScreen_Helper refreshes while this window is open (Window_Closed lifts it),
        /// fills the header, starts the captures and reads the front snap and banzai scores.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before anything else so the sub screen does not refresh during the captures.
            SubScreen_Helper.BlockRefresh = true;

            // Photographier et appliquer les valeurs
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
            {
                // Description de texte obligatoire dès le départ
                #region courseResult nom course
                string labelText;
                try
                {
                    // The course name is what lies between the first character and the first ']'.
                    // Example: "[Course A]note" gives IndexOf 9 and Substring(1, 8), "Course A".
                    // With no ']', or a null fileComment, the call throws and the name is left
                    // empty.
                    labelText = fileComment.Substring(1, fileComment.IndexOf(']') - 1);
                    this.txt_CourseName.Text = labelText;
                }
                catch
                {
                    this.txt_CourseName.Text = "";
                }
                #endregion

                #region Texte des commentaires du résultat du cours
                labelText = "";
                try
                {
                    // Drops everything up to and including the last ']'. Example: "[Course A]note"
                    // gives "note". With no ']' LastIndexOf is −1, nothing is removed and the
                    // whole text stays; the box is only written when the result is not empty.
                    labelText = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    labelText = labelText.Replace("\\r\\n?|\\n", "");
                    if (labelText != "")
                    {
                        this.txt_comment.Text = labelText;
                    }
                }
                catch
                {
                    labelText = "";
                }
                #endregion

                //courseResult Code du patient
                this.txt_patientCode.Text = "コードNo " + WorkSpace.myPatient.Code;

                #region Mesurer la date du résultat du cours
                labelText = "";
                try
                {
                    // The first 14 characters of the folder name carry the measurement time; a
                    // shorter name makes Substring throw and the placeholder text is used.
                    labelText = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    labelText = "";
                }
                if (labelText != "")
                {
                    // Reads characters 0–3, 4–5 and 6–7 as date parts and 9–10 and 12–13 as hour
                    // and minute, skipping positions 8 and 11. Example: a name starting
                    // "yyyyMMdd_HHxmm" is shown as yyyy/MM/dd HH:mm.
                    this.txt_date.Text = "計測日時　" + labelText.Substring(0, 4) + "/" + labelText.Substring(4, 2) + "/" + labelText.Substring(6, 2) + " " + labelText.Substring(9, 2) + ":" + labelText.Substring(12, 2);
                }
                else
                {
                    this.txt_date.Text = "計測日時　ー/ー/ー";
                }
                #endregion

                // The QR code is generated from the patient code and the course folder name.
                ImageSource _QRCode = DRABEVEL.Lib.QR_Reader_Helper.GenerateQRCode(DRABEVEL.Lib.QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, System.IO.Path.GetFileName(folderCoursePath)));
                this.img_QR.Source = _QRCode;

            });

            // Obtenez une image du résultat du cours
            GetAllImages(); //l'obtention d'une image


            // Côté obtention des résultats du tournage
            GetResult_FrontSnap(); // front snap
            // Like the front snap call above, this runs on the UI thread just after GetAllImages
            // started the worker, so these texts fill in while the captures go on.
            GetResult_Banzai(); // banzai




            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
            {
            });

        }

        /// <summary>
        /// Fills recordInfo from the squat score file: the first row is treated as a header, then
        /// each row's first cell picks which value its second (and for max and min, third) cell
        /// sets. Called from the worker before the squat frame is chosen.
        /// </summary>
        private void GetResult_Squat()
        {
            try
            {
                // At least four subfolders are needed for index 3 to exist; with fewer, no path is
                // found and recordInfo keeps its initial values.
                if (this.folderCoursePath_Content.Length >= 4)
                {
                    // Obtenir le chemin fichier du score de la mesure de l'exemple
                    String[] arrayOfStrings = System.IO.Directory.GetFiles(this.folderCoursePath_Content[this.exerciseNumber_Squat]);
                    foreach (string labelText in arrayOfStrings)
                    {
                        // The first file whose path contains "score.csv" and not ".Bak" wins.
                        // Example: "…\score.csv.Bak" is passed over and "…\abc_score.csv" is
                        // taken. The check is case-sensitive and runs on the full path.
                        if (labelText.Contains("score.csv") && !labelText.Contains(".Bak"))
                        {
                            this.scoreExercisePath_Squat = labelText;
                            break;
                        }
                    }

                }

                // Score Squat
                if ((this.scoreExercisePath_Squat != null) && File.Exists(this.scoreExercisePath_Squat))
                {
                    // Read only when a path was found and the file still exists.
                    var csvFileReader = new CsvFileReader(this.scoreExercisePath_Squat);

                    CsvRow csvRow = new CsvRow();
                    // The first row is read and thrown away as the header.
                    csvFileReader.ReadRow(csvRow); // Readertitre

                    // The same CsvRow is reused for each read; a key that matches no case is
                    // ignored.
                    while (csvFileReader.ReadRow(csvRow))
                    {
                        switch (csvRow[0])
                        {
                            case "SpineFront_Current":
                                // double.Parse follows the current culture, so the number format
                                // in the file must match it; any parse error ends the whole read
                                // through the outer catch, keeping the values set so far.
                                this.recordInfo.spineFront = double.Parse(csvRow[1]);
                                break;
                            case "SpineFront_Max":
                                this.recordInfo.spineFront_Max = double.Parse(csvRow[1]);
                                // Frame numbers are parsed as decimal and then cast to long, so
                                // "123.0" gives 123 and "12.7" gives 12, cut toward zero.
                                this.recordInfo.spineFront_Max_Frame = (long)decimal.Parse(csvRow[2]);
                                break;
                            case "SpineFront_Min":
                                this.recordInfo.spineFront_Min = double.Parse(csvRow[1]);
                                this.recordInfo.spineFront_Min_Frame = (long)decimal.Parse(csvRow[2]);
                                break;

                            case "SpineSagittal_Current":
                                this.recordInfo.spineSagittal = double.Parse(csvRow[1]);
                                break;
                            case "SpineSagittal_Max":
                                this.recordInfo.spineSagittal_Max = double.Parse(csvRow[1]);
                                this.recordInfo.spineSagittal_Max_Frame = (long)decimal.Parse(csvRow[2]);
                                break;
                            case "SpineSagittal_Min":
                                this.recordInfo.spineSagittal_Min = double.Parse(csvRow[1]);
                                this.recordInfo.spineSagittal_Min_Frame = (long)decimal.Parse(csvRow[2]);
                                break;

                            case "KneeLeft_Current":
                                this.recordInfo.kneeLeft = double.Parse(csvRow[1]);
                                break;
                            case "KneeLeft_Max":
                                this.recordInfo.kneeLeft_Max = double.Parse(csvRow[1]);
                                this.recordInfo.kneeLeft_Max_Frame = (long)decimal.Parse(csvRow[2]);
                                break;
                            case "KneeLeft_Min":
                                this.recordInfo.kneeLeft_Min = double.Parse(csvRow[1]);
                                this.recordInfo.kneeLeft_Min_Frame = (long)decimal.Parse(csvRow[2]);
                                break;

                            case "KneeRight_Current":
                                this.recordInfo.kneeRight = double.Parse(csvRow[1]);
                                break;
                            case "KneeRight_Max":
                                this.recordInfo.kneeRight_Max = double.Parse(csvRow[1]);
                                this.recordInfo.kneeRight_Max_Frame = (long)decimal.Parse(csvRow[2]);
                                break;
                            case "KneeRight_Min":
                                this.recordInfo.kneeRight_Min = double.Parse(csvRow[1]);
                                this.recordInfo.kneeRight_Min_Frame = (long)decimal.Parse(csvRow[2]);
                                break;

                            case "AnkleLeft_Current":
                                this.recordInfo.ankleLeft = double.Parse(csvRow[1]);
                                break;
                            case "AnkleLeft_Max":
                                this.recordInfo.ankleLeft_Max = double.Parse(csvRow[1]);
                                this.recordInfo.ankleLeft_Max_Frame = (long)decimal.Parse(csvRow[2]);
                                break;
                            case "AnkleLeft_Min":
                                this.recordInfo.ankleLeft_Min = double.Parse(csvRow[1]);
                                this.recordInfo.ankleLeft_Min_Frame = (long)decimal.Parse(csvRow[2]);
                                break;

                            case "AnkleRight_Current":
                                this.recordInfo.ankleRight = double.Parse(csvRow[1]);
                                break;
                            case "AnkleRight_Max":
                                this.recordInfo.ankleRight_Max = double.Parse(csvRow[1]);
                                this.recordInfo.ankleRight_Max_Frame = (long)decimal.Parse(csvRow[2]);
                                break;
                            case "AnkleRight_Min":
                                this.recordInfo.ankleRight_Min = double.Parse(csvRow[1]);
                                this.recordInfo.ankleRight_Min_Frame = (long)decimal.Parse(csvRow[2]);
                                break;

                            case "AngleBtwLegs_Current":
                                this.recordInfo.angleBtwLegs = double.Parse(csvRow[1]);
                                break;
                            case "AngleBtwLegs_Max":
                                this.recordInfo.angleBtwLegs_Max = double.Parse(csvRow[1]);
                                this.recordInfo.angleBtwLegs_Max_Frame = (long)decimal.Parse(csvRow[2]);
                                break;
                            case "AngleBtwLegs_Min":
                                this.recordInfo.angleBtwLegs_Min = double.Parse(csvRow[1]);
                                this.recordInfo.angleBtwLegs_Min_Frame = (long)decimal.Parse(csvRow[2]);
                                break;


                            // The MinAngle rows fill the values appended to the squat text boxes
                            // at the end of the squat capture.
                            case "MinAngle_spineFront":
                                this.recordInfo.minAngle_spineFront = double.Parse(csvRow[1]);
                                break;
                            case "MinAngle_spineSagittal":
                                this.recordInfo.minAngle_spineSagittal = double.Parse(csvRow[1]);
                                break;

                            case "MinAngle_kneeLeft":
                                this.recordInfo.minAngle_kneeLeft = double.Parse(csvRow[1]);
                                break;
                            case "MinAngle_kneeRight":
                                this.recordInfo.minAngle_kneeRight = double.Parse(csvRow[1]);
                                break;

                            case "MinAngle_ankleLeft":
                                this.recordInfo.minAngle_ankleLeft = double.Parse(csvRow[1]);
                                break;
                            case "MinAngle_ankleRight":
                                this.recordInfo.minAngle_ankleRight = double.Parse(csvRow[1]);
                                break;

                            case "MinAngle_angleBtwLegs":
                                this.recordInfo.minAngle_angleBtwLegs = double.Parse(csvRow[1]);
                                break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads the front snap score file in the second subfolder and writes the shoulder, hip and
        /// knee values into their left or right text boxes by sign.
        /// </summary>
        private void GetResult_FrontSnap()
        {
            try
            {
                // At least two subfolders are needed for index 1.
                if (this.folderCoursePath_Content.Length >= 2)
                {
                    // Obtenir le chemin fichier du score de la mesure de l'exemple
                    String[] arrayOfStrings = System.IO.Directory.GetFiles(this.folderCoursePath_Content[this.exerciseNumber_FrontSnap]);
                    foreach (string labelText in arrayOfStrings)
                    {
                        // Same file rule as for squat: first path containing "score.csv" but not
                        // ".Bak".
                        if (labelText.Contains("score.csv") && !labelText.Contains(".Bak"))
                        {
                            this.scoreExercisePath_FrontSnap = labelText;
                            break;
                        }
                    }

                }

                // Score front snap
                if ((this.scoreExercisePath_FrontSnap != null) && File.Exists(this.scoreExercisePath_FrontSnap))
                {
                    var csvFileReader = new CsvFileReader(this.scoreExercisePath_FrontSnap);

                    CsvRow csvRow = new CsvRow();
                    // Header row skipped.
                    csvFileReader.ReadRow(csvRow); // Readertitre

                    while (csvFileReader.ReadRow(csvRow))
                    {
                        switch (csvRow[0])
                        {
                            case "肩の全額面での角度":
                                try
                                {
                                    // Value must be a whole number. A negative value goes to the
                                    // left box as written, e.g. "-12" gives "-12mm"; a positive
                                    // value goes to the right box with a minus prefix, e.g. "12"
                                    // gives "-12mm"; zero fills both with "0 mm".
                                    int csvRow_1 = int.Parse(csvRow[1]);
                                    if (csvRow_1 < 0)
                                    {
                                        this.txtFrontSnap_Shoulder_R.Text = "";
                                        this.txtFrontSnap_Shoulder_L.Text = (csvRow[1]) + "mm";
                                    }
                                    else if (csvRow_1 > 0)
                                    {
                                        this.txtFrontSnap_Shoulder_R.Text = "-" + (csvRow[1]) + "mm";
                                        this.txtFrontSnap_Shoulder_L.Text = "";
                                    }
                                    else
                                    {
                                        this.txtFrontSnap_Shoulder_R.Text = "0 mm";
                                        this.txtFrontSnap_Shoulder_L.Text = "0 mm";
                                    }
                                }
                                catch
                                {
                                    // A non-integer such as "3.5" makes int.Parse throw, and both
                                    // boxes are cleared.
                                    this.txtFrontSnap_Shoulder_R.Text = "";
                                    this.txtFrontSnap_Shoulder_L.Text = "";
                                }
                                break;

                            case "腰の全額面での角度":
                                try
                                {
                                    // Same sign rule as for the shoulder: negative to the left
                                    // box, positive to the right box with a minus prefix, zero to
                                    // both.
                                    int csvRow_1 = int.Parse(csvRow[1]);
                                    if (csvRow_1 < 0)
                                    {
                                        this.txtFrontSnap_Hip_R.Text = "";
                                        this.txtFrontSnap_Hip_L.Text = (csvRow[1]) + "mm";
                                    }
                                    else if (csvRow_1 > 0)
                                    {
                                        this.txtFrontSnap_Hip_R.Text = "-" + (csvRow[1]) + "mm";
                                        this.txtFrontSnap_Hip_L.Text = "";
                                    }
                                    else
                                    {
                                        this.txtFrontSnap_Hip_R.Text = "0 mm";
                                        this.txtFrontSnap_Hip_L.Text = "0 mm";
                                    }
                                }
                                catch
                                {
                                    this.txtFrontSnap_Hip_R.Text = "";
                                    this.txtFrontSnap_Hip_L.Text = "";
                                }
                                break;

                            case "膝の全額面での角度":
                                try
                                {
                                    // Knee values follow the same sign rule and the same clearing
                                    // on a parse error.
                                    int csvRow_1 = int.Parse(csvRow[1]);
                                    if (csvRow_1 < 0)
                                    {
                                        this.txtFrontSnap_Knee_R.Text = "";
                                        this.txtFrontSnap_Knee_L.Text = (csvRow[1]) + "mm";
                                    }
                                    else if (csvRow_1 > 0)
                                    {
                                        this.txtFrontSnap_Knee_R.Text = "-" + (csvRow[1]) + "mm";
                                        this.txtFrontSnap_Knee_L.Text = "";
                                    }
                                    else
                                    {
                                        this.txtFrontSnap_Knee_R.Text = "0 mm";
                                        this.txtFrontSnap_Knee_L.Text = "0 mm";
                                    }
                                }
                                catch
                                {
                                    this.txtFrontSnap_Knee_R.Text = "";
                                    this.txtFrontSnap_Knee_L.Text = "";
                                }
                                break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads the banzai score file in the third subfolder and appends four arm angles to their
        /// text boxes.
        /// </summary>
        private void GetResult_Banzai()
        {
            try
            {
                // At least three subfolders are needed for index 2.
                if (this.folderCoursePath_Content.Length >= 3)
                {
                    // Obtenir le chemin fichier du score de la mesure de l'exemple
                    String[] arrayOfStrings = System.IO.Directory.GetFiles(this.folderCoursePath_Content[this.exerciseNumber_Banzai]);
                    foreach (string labelText in arrayOfStrings)
                    {
                        // Same file choice as the other score readers.
                        if (labelText.Contains("score.csv") && !labelText.Contains(".Bak"))
                        {
                            this.scoreExercisePath_Banzai = labelText;
                            break;
                        }
                    }

                }

                // Score banzai
                if ((this.scoreExercisePath_Banzai != null) && File.Exists(this.scoreExercisePath_Banzai))
                {
                    var csvFileReader = new CsvFileReader(this.scoreExercisePath_Banzai);

                    CsvRow csvRow = new CsvRow();
                    // Header row skipped.
                    csvFileReader.ReadRow(csvRow); // Readertitre

                    while (csvFileReader.ReadRow(csvRow))
                    {
                        switch (csvRow[0])
                        {
                            case "右_鎖骨上腕角度":
                                // Appends the raw cell with a degree sign after the text the box
                                // already holds; the value is not parsed, so any text is copied as
                                // it is.
                                this.txtBanzai_RightArmCoronalAngel.Text += csvRow[1] + "°";
                                break;
                            case "左_鎖骨上腕角度":
                                this.txtBanzai_LeftArmCoronalAngel.Text += csvRow[1] + "°";
                                break;

                            case "右_上腕矢状面角度":
                                this.txtBanzai_RightArmSagitalAngel.Text += csvRow[1] + "°";
                                break;
                            case "左_上腕矢状面角度":
                                this.txtBanzai_LeftArmSagitalAngel.Text += csvRow[1] + "°";
                                break;
                        }
                    }
                }
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Writes the vertical print grid into out.xps in the course folder, shows it in the print
        /// preview dialog, then closes this window and the course result and switches view 1 to
        /// real time.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Sortie grille web
            Grid GridToPrint = gridToPrint_Vertical;
            // An existing out.xps is deleted first so the new document starts empty.
            if (File.Exists(folderCoursePath + "\\out.xps")) File.Delete(folderCoursePath + "\\out.xps");
            // The XpsDocument stays open until the modal preview closes, so the dialog can read
            // it; it is disposed when the using block ends.
            using (XpsDocument xpsDoc = new XpsDocument(folderCoursePath + "\\out.xps", FileAccess.ReadWrite))
            {
                XpsDocumentWriter xpsDocWriter = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
                // A visuals collator lets the grid be written as one batch between BeginBatchWrite
                // and EndBatchWrite.
                System.Windows.Documents.Serialization.SerializerWriterCollator xpsContextWriter = xpsDocWriter.CreateVisualsCollator();
                xpsContextWriter.BeginBatchWrite();
                xpsContextWriter.Write(gridToPrint_Vertical);
                xpsContextWriter.EndBatchWrite();

                // ShowDialog blocks here until the preview closes, so the close steps below run
                // only afterwards.
                var printDialog = new PrintDialog_ResultPage(xpsDoc);
                printDialog.ShowDialog();
            }

            // Fermeture de l’écran actuel
            btnClose_Click(null, null);
            // Closes the course result through CourseResultHelper after this window's delayed
            // close has been scheduled.
            CourseResultHelper.Close_CourseResult(); // fermer le cours-result
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Closes this window from a short-lived thread: after 100 ms, Close is invoked on this
        /// window's dispatcher, so the handler that asked for the close can return first.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            new Thread(new ThreadStart(delegate
            {
                Thread.Sleep(100);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { Close(); });
            })).Start();
        }

        /// <summary>
        /// Shows the player tool panel again and restores the tool-panel values of the views that
        /// screen 1 and screen 2 show, then replays the recorded screen state.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WorkSpace.NotShow_ToolPanel = false; //ur réaffiche la barre d'outils du lecteur grâce à Stocker

            // Restores the color view or the 3D view of player 1 according to
            // screen1_Player1_Type; other types need no restore.
            switch (WorkSpace.screen1_Player1_Type)
            {
                case WorkSpace.ScreenType.VIDEO_COLOR:
                    // Restaurer toutes les couleurs d'outils
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    break;
                case WorkSpace.ScreenType._3D:
                    // Restaurer la valeur de l'outil 3D
                    ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).ToolPanel_RestoreValues();
                    break;
            }

            // The same check for player 2's slot, restoring viewer 2's color or 3D panel.
            switch (WorkSpace.screen1_Player2_Type)
            {
                case WorkSpace.ScreenType.VIDEO_COLOR:
                    // Restaurer toutes les couleurs d'outils
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).ToolPanel_RestoreValues();
                    break;
                case WorkSpace.ScreenType._3D:
                    // Restaurer la valeur de l'outil 3D
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    break;
            }

            // Also runs at the normal end of the worker; a forced stop reaches it only through
            // this close.
            BackToOriginalScreenState();
        }

        /// <summary>
        /// Lifts the refresh block set in Window_Loaded once the window has closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Veuillez utiliser une flotte (Pendant cette période, le réglage n’est pas mis à jour)
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Replays the screen types and angles recorded by SaveOriginalValues on both viewers, on
        /// the workspace dispatcher; any type other than color, depth or 3D leaves that viewer as
        /// it is.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            // Exécuter l'écran pour qu'il revienne à son état d'origine.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
            {
                switch (this.originalScreenType)
                {
                    case WorkSpace.ScreenType.VIDEO_COLOR:
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                        break;
                    case WorkSpace.ScreenType.DEPTH_COLOR:
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                        break;
                    case WorkSpace.ScreenType._3D:
                        // The 3D case turns viewer 1 back to the X and Y angles saved for it.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(this.originalAngleX, this.originalAngleY, true);
                        break;
                    default:
                        break;
                }
                
                // Viewer 2 follows the same rule with its own type and angles.
                switch (this.originalScreenType2)
                {
                	case WorkSpace.ScreenType.VIDEO_COLOR:
                		WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                		break;
                	case WorkSpace.ScreenType.DEPTH_COLOR:
                		WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                		break;
                	case WorkSpace.ScreenType._3D:
                		WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(this.originalAngleX2, this.originalAngleY2, true);
                		break;
                	default:
                		break;
                }
                
            });
        }
    }
}
