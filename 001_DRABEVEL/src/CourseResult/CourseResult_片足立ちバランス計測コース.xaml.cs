/*
 * Shows the one-leg-standing balance course result for a course folder whose subfolders hold each
 * exercise's recording. The constructor records the workspace's screen types and 3D angles, reads
 * Comment.txt and lists the subfolders. Window_Loaded fills in the patient code, date, comment and
 * QR code, starts image capture and reads each side's score.csv into the table. GetAllImages runs
 * a worker thread that either loads three saved PNGs per side or drives the shared player and
 * views to capture them, handshaking with PrintDialog through static flags. Cancel and a
 * two-minute timer set controlTime_ForceFinish, which every worker wait loop polls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Text;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace DRABEVEL.CourseResult
{
	/// <summary>
	/// CourseResult_片足立ちバランス計測コース.xaml の相互作用ロジック
	/// </summary>
	public partial class CourseResult_片足立ちバランス計測コース : Window
	{
		#region 入力値
		/// <summary>
		/// Course folder passed to the constructor. Comment.txt, out.xps and the exercise
		/// subfolders are all looked up under it, and its own name supplies the date text and the
		/// QR content.
		/// </summary>
		string					 folderCoursePath;
		#endregion

		#region 中間値
		/// <summary>
		/// Full text of Comment.txt. It stays null when the file is missing or unreadable, and
		/// Window_Loaded then leaves txt_comment unchanged.
		/// </summary>
		string                                       fileComment;
		string                                       scoreExercisePath_Squat;
		string                                       scoreExercisePath_OneLegRight;
		string                                       scoreExercisePath_OneLegLeft;
		/// <summary>
		/// Indexes into folderCoursePath_Content. Subfolder 0 is treated as the right-leg exercise
		/// and subfolder 1 as the left-leg one, both for image capture and for the score.csv
		/// lookup.
		/// </summary>
		byte                                         exerciseNumber_OneLegRight = 0;
		byte                                         exerciseNumber_OneLegLeft  = 1;
		/// <summary>
		/// Subdirectories of the course folder. This is set only when Comment.txt exists and
		/// reading it succeeds. While it is null, GetAllImages returns at once, and both GetResult
		/// methods fail inside their try blocks and show nothing.
		/// </summary>
		string[]                                     folderCoursePath_Content;
		/// <summary>
		/// Screen types and 3D angles of workspace screens 1 and 2 as they were when this window
		/// was built. BackToOriginalScreenState returns the screens to these after capture has
		/// switched them around.
		/// </summary>
		WorkSpace.ScreenType                         originalScreenType;
		ushort                                       originalAngleX;
		ushort                                       originalAngleY;
		WorkSpace.ScreenType                         originalScreenType2;
		ushort                                       originalAngleX2;
		ushort                                       originalAngleY2;
		InfoSubjectXml                               infoSubjectXml;
		byte                                         version;
		ImageSource                                  ColorVideo_OneLeg_Right   = null; //判定に使用した動画の正面画像
		ImageSource                                  _3DImage_OneLeg_Right     = null; //判定部分の３D画像（正面）
		ImageSource                                  _3DImageT_OneLeg_Right    = null; //判定部分の３D画像（Top）
		ImageSource                                  ColorVideo_OneLeg_Left    = null; //判定に使用した動画の正面画像
		ImageSource                                  _3DImage_OneLeg_Left      = null; //判定部分の３D画像（正面）
		ImageSource                                  _3DImageT_OneLeg_Left     = null; //判定部分の３D画像（Top）
		/// <summary>
		/// Created when the window is constructed, so its Tick runs on this window's dispatcher.
		/// GetAllImages sets its interval to two minutes and uses it as the capture timeout.
		/// </summary>
		DispatcherTimer                              dispatcherTimer           = new System.Windows.Threading.DispatcherTimer();
		/// <summary>
		/// Set to true by the cancel handler or the timeout tick, and polled by every wait loop in
		/// the worker thread. The worker then returns and skips its own cleanup, so whichever
		/// handler set the flag does that cleanup instead.
		/// </summary>
		bool                                         controlTime_ForceFinish   = false;
		/// <summary>
		/// Bone colors of the main window before capture replaces white with dark gray. They are
		/// written back after capture, on cancel and on timeout.
		/// </summary>
		System.Drawing.Color                         boneColor_Live_OriginalValue;
		System.Drawing.Color                         boneColor_Play1_OriginalValue;
		System.Drawing.Color                         boneColor_Play2_OriginalValue;
		/// <summary>
		/// Progress dialog shown while GetAllImages works. Its cancel calls
		/// WaitDialog_sendCancelPressed. It is closed by the worker when the work is done, or by
		/// the cancel or timeout path.
		/// </summary>
		WaitDialog                                   waitDialog                = null;
		#endregion

		#region コンストラクター
		/// <summary>
		/// The version parameter defaults to 1 when callers omit it. The constructor builds the
		/// window and reads the course folder; images and scores are loaded later, in
		/// Window_Loaded.
		/// </summary>
		public CourseResult_片足立ちバランス計測コース(string folderCoursePath, byte version = 1)
		{
			this.version = version;
			// Must run before anything here or in GetAllImages changes the workspace screens,
			// because these recorded values are what gets restored when the window closes.
			SaveOriginalValues();
			MainWindow.ChargeDataBinding(this);
			InitializeComponent();
			// Hides the workspace tool panels while this window is open; Window_Closing sets the
			// flag back to false.
			WorkSpace.NotShow_ToolPanel = true;

			this.folderCoursePath = folderCoursePath;

			//判定結果をテキストファイルから読み込む
			string pathComment = Path.Combine(folderCoursePath, "Comment.txt");
			// Both the comment and the subfolder list depend on this file. Without Comment.txt,
			// folderCoursePath_Content stays null and no images or scores are shown.
			if (System.IO.File.Exists(pathComment) == true)
			{
				try
				{
					TextReader textReader = new StreamReader(pathComment);

					fileComment = textReader.ReadToEnd();
					textReader.Close();

					// An exception from reading the comment also skips this line, so the subfolder
					// list stays null.
					folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);
				}
				catch (Exception ex)
				{
					LogOut.WriteLine               (ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
				}
			}

			// The course name comes from the course XML. If that lookup throws for any reason, the
			// fixed course name in the catch is shown instead.
			try
			{
				txt_CourseName.Text = CourseResultHelper.Get_CourseXmlInfo(folderCoursePath).courseInfo.CourseName;
			}
			catch
			{
				txt_CourseName.Text = "片足立ちバランス計測コース";
			}
		}
		#endregion
		#region ページ読み込み時
		/// <summary>
		/// Runs once the window has loaded. It fills the header texts synchronously, then
		/// GetAllImages starts the background capture. The two score readers then fill the result
		/// table on the UI thread right away, without waiting for the capture to finish.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Blocks sub-screen refreshes for as long as this window lives; Window_Closed clears
			// the flag.
			SubScreen_Helper.BlockRefresh = true;

			// Invoke on the window's own dispatcher, called from the UI thread, completes before
			// it returns. The header is therefore filled before GetAllImages starts.
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
			{
				#region 結果をテキストファイルに反映
				string comment = "";
				try
				{
					// Keeps only the text after the last ']' in Comment.txt. With no ']',
					// LastIndexOf gives -1, so Remove(0, 0) keeps the whole text. A null
					// fileComment throws here, the exception is caught, and txt_comment is left
					// untouched.
					comment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
					comment = comment.Replace(@"\r\n?|\n", "");
					if (comment != "")
					{
						txt_comment.Text = comment;
					}
				}
				catch
				{
					comment = "";
				}

				// Label text from the application resources, followed by the patient code. If the
				// resource is missing, the ?. yields null, which concatenates as empty, so only a
				// space and the code are shown.
				txt_patientCode.Text = Application.Current.TryFindResource("MeasureControl_Walking_CodeNo")
					?.ToString() + " " + WorkSpace.myPatient.Code;

				string                                       dateTime = "";
				try
				{
					// Date and time come from the first 14 characters of the course folder's name.
					// A shorter name makes Substring throw, and the catch leaves the empty string
					// so that the placeholder date is shown.
					dateTime = Path.GetFileName             (folderCoursePath).Substring(0, 14);
				}
				catch
				{
					dateTime = "";
				}

				// Characters 0–3, 4–5 and 6–7 become year, month and day, and characters 9–10 and
				// 12–13 become hour and minute. Characters 8 and 11 are skipped as separators, so
				// a name in that pattern is shown as year/month/day hour:minute.
				if (dateTime != "")
				{
					txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")
						?.ToString() + "　" + dateTime.Substring(0, 4) + "/" + dateTime.Substring(4, 2) + "/" + dateTime.Substring(6, 2)
						+ " " + dateTime.Substring(9, 2) + ":" + dateTime.Substring(12, 2);
				}
				else
				{
					txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")
						?.ToString() + "　ー/ー/ー";
				}

				//QRコードの作成とセット
				ImageSource                                  qrImage;
				string                                       courseName =
					Path.GetFileName                        (folderCoursePath);

				// The QR code encodes the patient code and the course folder name in the helper's
				// version-1 format.
				qrImage = Lib.QR_Reader_Helper.GenerateQRCode(Lib.QR_Reader_Helper
					.GenerateQRCodeInfo_Version1            (WorkSpace.myPatient.Code, courseName));
				img_QR.Source = qrImage;
				#endregion
			}));

			// Returns as soon as it has started its worker thread and shown the wait dialog. The
			// capture then continues in the background while both windows stay disabled.
			GetAllImages();

			// Reads each side's score.csv independently of the image capture. The right side uses
			// subfolder 0 and the left side uses subfolder 1.
			GetResult_OneLegRight();
			GetResult_OneLegLeft();
		}

		/// <summary>
		/// Records what each workspace screen shows so that BackToOriginalScreenState can restore
		/// it. Screen 1 normally takes player 1's type, but in link mode 2 it takes player 2's.
		/// Screen 2 normally takes player 2's type, but in link mode 1 it takes player 1's. In
		/// every branch the live type is used when that player control is null.
		/// </summary>
		public void SaveOriginalValues()
		{
			ushort[] anglesValues =                              null;

			// Element 0 is stored as the X angle and element 1 as the Y angle. When no 3D view
			// exists, both fields keep their default of 0.
			if (WorkSpace.workSpace_view1_3D != null)
			{
				anglesValues = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
				originalAngleX = anglesValues[0];
				originalAngleY = anglesValues[1];
			}

			if (WorkSpace.LinkModo == false || WorkSpace.numLinkModo != 2)
			{
				if (WorkSpace.workSpace_playerControl1 != null)
				{
					originalScreenType = WorkSpace.screen1_Player1_Type;
				}
				else
				{
					originalScreenType = WorkSpace.screen1_Live_Type;
				}
			}
			else
			{
				if (WorkSpace.workSpace_playerControl2 != null)
				{
					originalScreenType = WorkSpace.screen1_Player2_Type;
				}
				else
				{
					originalScreenType = WorkSpace.screen1_Live_Type;
				}
			}

			if (WorkSpace.workSpace_view2_3D != null)
			{
				anglesValues = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
				originalAngleX2 = anglesValues[0];
				originalAngleY2 = anglesValues[1];
			}

			if (WorkSpace.LinkModo == false || WorkSpace.numLinkModo != 1)
			{
				if (WorkSpace.workSpace_playerControl2 != null)
				{
					originalScreenType2 = WorkSpace.screen2_Player2_Type;
				}
				else
				{
					originalScreenType2 = WorkSpace.screen2_Live_Type;
				}
			}
			else
			{
				if (WorkSpace.workSpace_playerControl1 != null)
				{
					originalScreenType2 = WorkSpace.screen2_Player1_Type;
				}
				else
				{
					originalScreenType2 = WorkSpace.screen2_Live_Type;
				}
			}
		}
		#endregion
		#region 測定時の動画の判定結果の確認
		/// <summary>
		/// Produces three pictures per side: a color frame, a 3D front view and a 3D top view. Each
		/// is saved as resultImage_1 to resultImage_3.png in that side's subfolder. Setup runs on
		/// the UI thread; a worker thread then handles the right side, the left side and the shared
		/// cleanup, in that order. A side whose subfolder holds a SKIP file is passed over.
		/// </summary>
		private void GetAllImages()
		{
			// At least two subfolders are required because indexes 0 and 1 are both used. With
			// fewer, no wait dialog, timer or capture is started.
			if (folderCoursePath_Content == null || folderCoursePath_Content.Length < 2)
			{
				return;
			}
			waitDialog                                           = new WaitDialog(true);
			waitDialog.sendCancelPressed                        +=                            new WaitDialog.cancelPressed(WaitDialog_sendCancelPressed);
			waitDialog.Owner                                     = this;

			// The timer fires after 2 minutes. Its Tick stops the worker through
			// controlTime_ForceFinish and closes this window with an error alert. The worker stops
			// the timer itself when it finishes normally.
			dispatcherTimer.Tick                                += new                        EventHandler(dispatcherTimer_Tick);
			dispatcherTimer.Interval                             = new                         TimeSpan(0, 2, 0);       // 2分タイムアウト
			dispatcherTimer.Start                               ();

			// Both this window and the main window stay disabled until the worker, or the cancel
			// or timeout path, enables them again.
			this.IsEnabled                                       = false;
			MainWindow.myMainWindows.Dispatcher.Invoke
				(DispatcherPriority.Normal,
					new Action(delegate ()
					{
					MainWindow.myMainWindows.IsEnabled = false;
					}));

			// The original colors are saved first so that every exit path can write them back.
			// White bones are drawn dark gray, and the 3D body background is set to WhiteSmoke
			// during the captures.
			boneColor_Live_OriginalValue                              = MainWindow.boneColor_Live;
			boneColor_Play1_OriginalValue                             = MainWindow.boneColor_Play1;
			boneColor_Play2_OriginalValue                             = MainWindow.boneColor_Play2;
			if (MainWindow.boneColor_Live                             == System.Drawing.Color.White) MainWindow.boneColor_Live     = System.Drawing.Color.DarkGray;
			if (MainWindow.boneColor_Play1                            == System.Drawing.Color.White) MainWindow.boneColor_Play1    = System.Drawing.Color.DarkGray;
			if (MainWindow.boneColor_Play2                            == System.Drawing.Color.White) MainWindow.boneColor_Play2    = System.Drawing.Color.DarkGray;
			OpenTK_Body.Background                                    = System.Drawing.Color.WhiteSmoke;

			// Worker thread. It blocks only itself: each wait loop sleeps 10 ms and calls
			// DoEvents. All UI work is passed over with Dispatcher.Invoke, which waits until the
			// owning thread has run the delegate.
			new                                                         Thread(delegate ()
			{ //<--
				//①判定に使用された場面に移動する
				if ((folderCoursePath_Content.Length > exerciseNumber_OneLegRight && !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\SKIP")) ||
					(folderCoursePath_Content.Length > exerciseNumber_OneLegLeft  && !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft]  + "\\SKIP")))
				{  
					//動画が開かれるまで待機
					while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
					{
						// Before either side is touched, waits for player 1 to exist and report a
						// loaded video. This wait happens only when at least one side is not
						// skipped.
						Thread.Sleep(10);
						System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
						if (controlTime_ForceFinish == true)
						{
							return;
						}
					}
				}

				#region 右片足立ち結果
				//右片足立ち計測
				if (folderCoursePath_Content.Length > exerciseNumber_OneLegRight
						&& !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\SKIP"))
				{
					// Capture runs when any of the three PNGs is missing, so a partial set is
					// regenerated in full. When all three exist, the else branch loads the saved
					// files instead.
					if (File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\resultImage_1.png") == false
						|| File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\resultImage_2.png") == false
						|| File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\resultImage_3.png") == false)
					{
						// Loads the right-leg video only if a different item is selected.
						// IsVideoCharged is cleared before the load request so that the wait loop
						// below cannot see the previous video's flag and continue too early.
						if (CourseResultHelper.SelectedItem != exerciseNumber_OneLegRight)
						{
							//指定番号の動画を最初から表示し、ダイアログの表示を非表示状態にしない
							((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
									(DispatcherPriority.Normal,
									new Action(delegate ()
									{
										WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
										CourseResultHelper.SelectedItem = exerciseNumber_OneLegRight;
										WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_OneLegRight], CourseResultHelper.CourseResult_title);
									}));

							//動画が開かれるまで待機
							while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
							{
								Thread.Sleep(10);
								System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
								if (controlTime_ForceFinish == true)
								{
									return;
								}
							}
						}

						//動画終了際まで早送り
						if (WorkSpace.workSpace_playerControl1 != null)
						{
							((WorkSapace_PlayerControl)WorkSpace.workSpace_playerControl1).Dispatcher.Invoke
									(DispatcherPriority.Normal,
									new Action(delegate ()
									{
										// Seeks to the last frame. The loop below polls NumFrame
										// until it equals Max_NumFrame, so the captures show the
										// end of the recording.
										WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
									}));

							while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
							{
								Thread.Sleep(10);
								System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
								if (controlTime_ForceFinish == true)
								{
									return;
								}
							}
						}

						//カラー描画画面ツールパネル内の値を格納する（ボーン、鏡像など）
						((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
						//3D描画画面ツールパネル内の値を格納する（ボーン、鏡像など）
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
						//3D描画画面を正面及びトップの画像表示用に設定
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
						//カラー描画画面の鏡像をOFFにして非表示にする
						((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
						//カラー描画画面のボーンを非表示にする
						((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

						// The panels' bone and mirror settings were stored just above so that
						// ToolPanel_RestoreValues can put them back after the three captures. This
						// pause of 500 ms comes after those settings change and before the first
						// capture request.
						Thread.Sleep(500);


						//動画の正面画像を取得
						PrintDialog.GetImage_Flag = true;
						((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
									(DispatcherPriority.Normal,
									new Action(delegate ()
									{
										WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
										Thread.Sleep(100);
										PrintDialog.GetVideoImage_Flag1 = true;
									}));
						// Capture handshake. GetImage_Flag is raised before view 1 is switched to
						// color, and GetVideoImage_Flag1 after the switch. This loop spins until
						// both flags are false again, and only then is PrintDialog.VideoImage
						// read.
						while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}
						ColorVideo_OneLeg_Right = PrintDialog.VideoImage.Clone();
						// The frame is turned into a bitmap and cropped to the middle half of its
						// width: cutWide is a quarter of the width and is taken off each side. For
						// a 1280-wide frame, cutWide is 320, and the kept region starts at x 320
						// and is 640 wide, at full height.
						int cutWide = (int)(ColorVideo_OneLeg_Right.Width / 4);
						ColorVideo_OneLeg_Right = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_OneLeg_Right),
							new Int32Rect(cutWide, 0, (int)ColorVideo_OneLeg_Right.Width - cutWide * 2, (int)ColorVideo_OneLeg_Right.Height));
						// Freezing lets a bitmap created on this worker thread be read on the UI
						// thread, where it is shown and saved.
						ColorVideo_OneLeg_Right.Freeze();

						if (ColorVideo_OneLeg_Right != null)
						{
							this.Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
										//解析に使用したパターン画像表示
										img_walk_1_1.Source = ColorVideo_OneLeg_Right;
										System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため

									//動画の正面を画像として保存
									ManageImage.SaveDrawingToFile(ColorVideo_OneLeg_Right, folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\resultImage_1.png");
								}));
						}

						//判定部分の３Dの正面図を取得
						PrintDialog.GetImage_Flag = true;
						((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									// View 2 is switched to 3D at angles 270, 0, with
									// GetRight3DImage_Flag2 raised as the request. The first loop
									// below waits until the 3D view's tool panel is active and it
									// reports exactly one player. The second loop waits until both
									// request flags are false.
									WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
									Thread.Sleep(100);
									PrintDialog.GetRight3DImage_Flag2 = true;
								}));
						//３D描画画面の３Dデータが描画されるまで待機
						while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}
						while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}

						// Same handshake with GetFront3DImage_Flag2, after switching view 2 to
						// angles 90, 0. This result is not read; a second front request without a
						// view change follows, and only its Front3DImage2 is used.
						PrintDialog.GetImage_Flag = true;
						((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
									Thread.Sleep(100);
									PrintDialog.GetFront3DImage_Flag2 = true;
								}));
						while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}

						//正面から見た判定時の様子を取得
						PrintDialog.GetImage_Flag = true;
						PrintDialog.GetFront3DImage_Flag2 = true;
						while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}
						_3DImage_OneLeg_Right = PrintDialog.Front3DImage2;
						// 3D images are cropped to the middle half of the width, like the color
						// frame, and also lose 28 pixels at the top and bottom. For 1280 by 720,
						// the region starts at 320, 28 and is 640 by 664. The cast expects
						// Front3DImage2 to be a BitmapImage.
						cutWide = (int)(_3DImage_OneLeg_Right.Width / 4);
						_3DImage_OneLeg_Right = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImage_OneLeg_Right,
							new Int32Rect(cutWide, 28, (int)_3DImage_OneLeg_Right.Width - cutWide * 2, (int)_3DImage_OneLeg_Right.Height - 56));
						_3DImage_OneLeg_Right.Freeze();

						if (_3DImage_OneLeg_Right != null)
						{
							this.Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
										//解析に使用したパターン画像表示
										img_walk_1_2.Source = _3DImage_OneLeg_Right;
										System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため

									ManageImage.SaveDrawingToFile(_3DImage_OneLeg_Right, folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\resultImage_2.png");
								}));
						}

						//判定部分の３Dの上面図を取得
						PrintDialog.GetImage_Flag = true;
						((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									// The top picture repeats the front sequence with view 2 at
									// angles 0, 270. One request follows the switch, then a second
									// request's Front3DImage2 becomes the third picture.
									WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
									Thread.Sleep(100);
									PrintDialog.GetFront3DImage_Flag2 = true;
								}));
						while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}

						//上から見た判定時の様子を取得
						PrintDialog.GetImage_Flag = true;
						PrintDialog.GetFront3DImage_Flag2 = true;
						while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}
						_3DImageT_OneLeg_Right = PrintDialog.Front3DImage2;
						cutWide = (int)(_3DImageT_OneLeg_Right.Width / 4);
						_3DImageT_OneLeg_Right = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImageT_OneLeg_Right,
							new Int32Rect(cutWide, 28, (int)_3DImageT_OneLeg_Right.Width - cutWide * 2, (int)_3DImageT_OneLeg_Right.Height - 56));
						_3DImageT_OneLeg_Right.Freeze();

						if (_3DImageT_OneLeg_Right != null)
						{
							this.Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
										//解析に使用したパターン画像表示
										img_walk_1_3.Source = _3DImageT_OneLeg_Right;
										System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため

									ManageImage.SaveDrawingToFile(_3DImageT_OneLeg_Right, folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\resultImage_3.png");
								}));
						}

						//カラー描画画面・３D描画画面ツールパネル内の値を復元する（ボーン、鏡像など）
						((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
					}
					else
					{
						// Saved-file path: all three PNGs exist, so they are read from disk,
						// converted to WPF bitmaps and cloned, with no video work.
						System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
						this.Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									//解析及びトレーニング判定に使用したパターン画像表示
									img_walk_1_1.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\resultImage_1.png")).Clone();
									img_walk_1_2.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\resultImage_2.png")).Clone();
									img_walk_1_3.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegRight] + "\\resultImage_3.png")).Clone();

									// Runs on the UI thread and keeps pumping messages until all
									// three images have a laid-out height above zero. Because
									// Invoke waits for this delegate, the worker continues only
									// after the pictures are displayed.
									while (img_walk_1_1.ActualHeight == 0 || img_walk_1_2.ActualHeight == 0 || img_walk_1_3.ActualHeight == 0)
									{
										System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
										Thread.Sleep(10);
									}
								})
								);
					}
				}
				#endregion

				#region 左片足立ち結果
				//左片足立ち計測
				if (folderCoursePath_Content.Length > exerciseNumber_OneLegLeft
						&& !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\SKIP"))
				{
					// The left side follows the same steps as the right, using subfolder 1 and the
					// img_walk_2_* controls.
					if (File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\resultImage_1.png") == false
						|| File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\resultImage_2.png") == false
						|| File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\resultImage_3.png") == false)
					{
						if (CourseResultHelper.SelectedItem != exerciseNumber_OneLegLeft)
						{
							//指定番号の動画を最初から表示し、ダイアログの表示を非表示状態にしない
							((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
									(DispatcherPriority.Normal,
									new Action(delegate ()
									{
										WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
										CourseResultHelper.SelectedItem = exerciseNumber_OneLegLeft;
										WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_OneLegLeft], CourseResultHelper.CourseResult_title);
									}));

							//動画が開かれるまで待機
							while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
							{
								Thread.Sleep(10);
								System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
								if (controlTime_ForceFinish == true)
								{
									return;
								}
							}
						}

						//動画終了際まで早送り
						if (WorkSpace.workSpace_playerControl1 != null)
						{
							((WorkSapace_PlayerControl)WorkSpace.workSpace_playerControl1).Dispatcher.Invoke
									(DispatcherPriority.Normal,
									new Action(delegate ()
									{
										WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
									}));

							while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
							{
								Thread.Sleep(10);
								System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
								if (controlTime_ForceFinish == true)
								{
									return;
								}
							}
						}

						//カラー描画画面ツールパネル内の値を格納する（ボーン、鏡像など）
						((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
						//３D描画画面ツールパネル内の値を格納する（ボーン、鏡像など）
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
						//３D描画画面を正面及びトップの画像表示用に設定
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
						//カラー描画画面の鏡像をOFFにして非表示にする
						((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
						//カラー描画画面のボーンを非表示にする
						((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

						Thread.Sleep(500);


						//動画の正面画像を取得
						PrintDialog.GetImage_Flag = true;
						((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
									(DispatcherPriority.Normal,
									new Action(delegate ()
									{
										WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
										Thread.Sleep(100);
										PrintDialog.GetVideoImage_Flag1 = true;
									}));
						while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}
						ColorVideo_OneLeg_Left = PrintDialog.VideoImage.Clone();
						int cutWide = (int)(ColorVideo_OneLeg_Left.Width / 4);
						ColorVideo_OneLeg_Left = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_OneLeg_Left),
							new Int32Rect(cutWide, 0, (int)ColorVideo_OneLeg_Left.Width - cutWide * 2, (int)ColorVideo_OneLeg_Left.Height));
						ColorVideo_OneLeg_Left.Freeze();

						if (ColorVideo_OneLeg_Left != null)
						{
							this.Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
										//解析に使用したパターン画像表示
										img_walk_2_1.Source = ColorVideo_OneLeg_Left;
										System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため

									//動画の正面を画像として保存
									ManageImage.SaveDrawingToFile(ColorVideo_OneLeg_Left, folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\resultImage_1.png");
								}));
						}

						//判定部分の３Dの正面図を取得
						PrintDialog.GetImage_Flag = true;
						((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
									Thread.Sleep(100);
									PrintDialog.GetRight3DImage_Flag2 = true;
								}));
						//３D描画画面の３Dデータが描画されるまで待機
						while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}
						while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}

						PrintDialog.GetImage_Flag = true;
						((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
									Thread.Sleep(100);
									PrintDialog.GetFront3DImage_Flag2 = true;
								}));
						while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}

						//正面から見た判定時の様子を取得
						PrintDialog.GetImage_Flag = true;
						PrintDialog.GetFront3DImage_Flag2 = true;
						while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}
						_3DImage_OneLeg_Left = PrintDialog.Front3DImage2;
						cutWide = (int)(_3DImage_OneLeg_Left.Width / 4);
						_3DImage_OneLeg_Left = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImage_OneLeg_Left,
							new Int32Rect(cutWide, 28, (int)_3DImage_OneLeg_Left.Width - cutWide * 2, (int)_3DImage_OneLeg_Left.Height - 56));
						_3DImage_OneLeg_Left.Freeze();

						if (_3DImage_OneLeg_Left != null)
						{
							this.Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
										//解析に使用したパターン画像表示
										img_walk_2_2.Source = _3DImage_OneLeg_Left;
										System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため

									ManageImage.SaveDrawingToFile(_3DImage_OneLeg_Left, folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\resultImage_2.png");
								}));
						}

						//判定部分の３Dの上面図を取得
						PrintDialog.GetImage_Flag = true;
						((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
									Thread.Sleep(100);
									PrintDialog.GetFront3DImage_Flag2 = true;
								}));
						while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}

						//上から見た判定時の様子を取得
						PrintDialog.GetImage_Flag = true;
						PrintDialog.GetFront3DImage_Flag2 = true;
						while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
							if (controlTime_ForceFinish == true)
							{
								return;
							}
						}
						_3DImageT_OneLeg_Left = PrintDialog.Front3DImage2;
						cutWide = (int)(_3DImageT_OneLeg_Left.Width / 4);
						_3DImageT_OneLeg_Left = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImageT_OneLeg_Left,
							new Int32Rect(cutWide, 28, (int)_3DImageT_OneLeg_Left.Width - cutWide * 2, (int)_3DImageT_OneLeg_Left.Height - 56));
						_3DImageT_OneLeg_Left.Freeze();

						if (_3DImageT_OneLeg_Left != null)
						{
							this.Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
										//解析に使用したパターン画像表示
										img_walk_2_3.Source = _3DImageT_OneLeg_Left;
										System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため

									ManageImage.SaveDrawingToFile(_3DImageT_OneLeg_Left, folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\resultImage_3.png");
								}));
						}

						//カラー描画画面・３D描画画面ツールパネル内の値を復元する（ボーン、鏡像など）
						((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
					}
					else
					{
						System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
						this.Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									//解析及びトレーニング判定に使用したパターン画像表示
									img_walk_2_1.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\resultImage_1.png")).Clone();
									img_walk_2_2.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\resultImage_2.png")).Clone();
									img_walk_2_3.Source = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegLeft] + "\\resultImage_3.png")).Clone();

									while (img_walk_2_1.ActualHeight == 0 || img_walk_2_2.ActualHeight == 0 || img_walk_2_3.ActualHeight == 0)
									{
										System.Windows.Forms.Application.DoEvents();    // 処理中もダイアログ操作可能とするため
										Thread.Sleep(10);
									}
								})
								);
					}
				}
				#endregion

				// With both sides done, subfolder 0's video is reloaded unless that subfolder is
				// skipped, and SelectedItem is set back to 0 to match. Index 0 is also
				// exerciseNumber_OneLegRight.
				if (!File.Exists(folderCoursePath_Content[0] + "\\SKIP"))
				{
					((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
								(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									CourseResultHelper.SelectedItem = 0;
									WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
									WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], CourseResultHelper.CourseResult_title);
								}));
				}
				// Cleanup for normal completion. An early return skips everything from here on,
				// and the cancel and timeout handlers do the equivalent work instead.
				MainWindow.boneColor_Live  = boneColor_Live_OriginalValue;
				MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
				MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
				OpenTK_Body.Background                               = System.Drawing.Color.Black;

				// Stopping the timer here keeps the two-minute Tick from ending a run that has
				// already finished. BackToOriginalScreenState invokes onto the workspace
				// dispatcher itself.
				dispatcherTimer.Stop();
				BackToOriginalScreenState();

				//印刷出力制御情報チェック
				this.Dispatcher.Invoke(new Action(delegate ()
				{
					// On the UI thread, the PDF output control info for the subfolders decides
					// whether a PDF of gridToPrint_Vertical is created. The info is saved
					// afterwards whether or not a PDF was made.
					if (CourseResultHelper.Check_PdfOutputControlInfo(folderCoursePath_Content) == true)
					{
						CourseResultHelper.CreateCoursePDF(new List<Visual>() { this.gridToPrint_Vertical }, true);
					}
					CourseResultHelper.Save_PdfOutputControlInfo(folderCoursePath_Content);
				}));

				// The dialog is closed on its own dispatcher, and then both windows are enabled
				// again.
				waitDialog.Dispatcher.Invoke
					(DispatcherPriority.Normal,
						new Action(delegate ()
						{
							waitDialog.Close();
						}));

				this.Dispatcher.Invoke
					(DispatcherPriority.Normal,
						new Action(delegate ()
						{
							this.IsEnabled = true;
						}));

				MainWindow.myMainWindows.Dispatcher.Invoke
					(DispatcherPriority.Normal,
						new Action(delegate ()
						{
							MainWindow.myMainWindows.IsEnabled = true;
						}));
				try
				{
					MainWindow.myMainWindows.Dispatcher.Invoke
										(DispatcherPriority.Normal,
											new Action(delegate ()
											{
												System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
												MainWindow.myMainWindows.Activate();
												// Setting Topmost to true and back to false brings
												// the main window to the front without leaving it
												// topmost. Any exception in this focus step is
												// ignored.
												MainWindow.myMainWindows.Topmost = true;
												MainWindow.myMainWindows.Topmost = false;
												MainWindow.myMainWindows.Focus();
											}));
				}
				catch { }

				// CurrentDispatcher creates a dispatcher for this worker thread. The shutdown is
				// queued before Run, so Run processes it and returns, and the thread then ends.
				System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
				dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
				System.Windows.Threading.Dispatcher.Run();
			}).Start(); //-->
			// Shown after the worker starts. Show does not block, so GetAllImages returns while
			// the worker is still running.
			waitDialog.Show();
		}

		/// <summary>
		/// ユーザーの操作による処理中断
		/// </summary>
		private void WaitDialog_sendCancelPressed()
		{
			// Called when the wait dialog's cancel is pressed. The flag makes the worker's next
			// wait loop return. Bone colors and the 3D background are restored here because the
			// worker skips its own cleanup.
			controlTime_ForceFinish = true;
			MainWindow.boneColor_Live  = boneColor_Live_OriginalValue;
			MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
			MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
			OpenTK_Body.Background                               = System.Drawing.Color.Black;
			this.Dispatcher.Invoke
				(DispatcherPriority.Normal,
				new Action(delegate ()
				{
					this.IsEnabled = true;
					if (WorkSpace.workSpace_playerControl1 != null)
					{
						((WorkSapace_PlayerControl)WorkSpace.workSpace_playerControl1).Dispatcher.Invoke
												(DispatcherPriority.Normal,
												new Action(delegate ()
												{
													// Player 1 is sent back to frame 0.
													WorkSpace.workSpace_playerControl1.GoToFrame(0);
												}));
					}
					// The timer is stopped so that the timeout cannot fire after a cancel. The
					// dialog is then closed and both windows are enabled, and errors from
					// restoring the tool panels are swallowed.
					dispatcherTimer.Stop();
					waitDialog.Close();

					this.Dispatcher.Invoke
						(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									this.IsEnabled = true;
								}));

					#region カラー映像描画画面・３ｄ映像描画画面に設定していた表示状態を元に戻す
					MainWindow.myMainWindows.Dispatcher.Invoke
							(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									//カラー描画画面・３D描画画面ツールパネル内の値を復元する（ボーン、鏡像など）
									try
									{
										((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
										((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
									}
									catch
									{ }

									MainWindow.myMainWindows.IsEnabled = true;
								}));
					#endregion

				}));
			// Closing the window runs Window_Closing, which returns the workspace screens to their
			// recorded types.
			btnClose_Click(null, null);
		}

		/// <summary>
		/// タイマーによる処理中の動画結果閲覧タイムアウト
		/// ２分を過ぎたら動画再生を強制終了
		/// </summary>
		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			//動画再生を強制終了
			controlTime_ForceFinish                              = true;
			// Timeout tick. It does the same cleanup as a cancel and then shows an error alert
			// built from resource strings. Because it stops the timer itself, it fires only once.
			MainWindow.boneColor_Live  = boneColor_Live_OriginalValue;
			MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
			MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
			OpenTK_Body.Background                               = System.Drawing.Color.Black;
			this.Dispatcher.Invoke
				(DispatcherPriority.Normal,
				new Action(delegate ()
				{
					this.IsEnabled = true;
					if (WorkSpace.workSpace_playerControl1 != null)
					{
						((WorkSapace_PlayerControl)WorkSpace.workSpace_playerControl1).Dispatcher.Invoke
												(DispatcherPriority.Normal,
												new Action(delegate ()
												{
													WorkSpace.workSpace_playerControl1.GoToFrame(0);
												}));
					}
					dispatcherTimer.Stop();
					waitDialog.Close();

					this.Dispatcher.Invoke
						(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									this.IsEnabled = true;
								}));

					#region カラー映像描画画面・３ｄ映像描画画面に設定していた表示状態を元に戻す
					MainWindow.myMainWindows.Dispatcher.Invoke
							(DispatcherPriority.Normal,
								new Action(delegate ()
								{
									//カラー描画画面・３D描画画面ツールパネル内の値を復元する（ボーン、鏡像など）
									try
									{
								((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
								((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
									}
									catch
									{ }

									MainWindow.myMainWindows.IsEnabled = true;
								}));
					#endregion

				}));
			// Close is requested through btnClose_Click, which closes the window about 100 ms
			// later from another thread.
			btnClose_Click(null, null);
			new AlertDialog(Application.Current.TryFindResource("CourseResult_Error_Title")
					.ToString(), Application.Current.TryFindResource("CourseResult_Error_Message")
					.ToString(), AlertDialog.typeButton.OK, false).Show();
		}

		/// <summary>
		/// Fills the right-leg columns from the first file in subfolder 0 whose path contains
		/// "score.csv" but not ".Bak". Any exception, including a null folder list or a missing
		/// folder, is swallowed and leaves the columns as they were.
		/// </summary>
		private void GetResult_OneLegRight()
		{
			try
			{
				//①指定したフォルダを検索して片足立ち判定の結果を探す
				if (folderCoursePath_Content.Length >= 1)
				{
					string[] fileContent                                 = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_OneLegRight]);

					foreach (string filePath in fileContent)
					{
						if (filePath.Contains("score.csv") == true && filePath.Contains(".Bak") == false)
						{
							scoreExercisePath_OneLegRight = filePath;
							break;
						}
					}
				}

				//②片足立ち判定の結果を結果表に反映
				if (scoreExercisePath_OneLegRight != null && File.Exists(scoreExercisePath_OneLegRight) == true)
				{
					// The first row is a header and is skipped. Each later row holds a measure
					// name in column 0 and its value in column 1.
					CsvFileReader                                reader = new CsvFileReader(scoreExercisePath_OneLegRight);
					CsvRow                                       row    = new CsvRow();

					#region ヘッダを飛ばす
					reader.ReadRow(row);
					#endregion

					while (reader.ReadRow(row))
					{
						#region 結果を横並びで表２に挿入
						// Values are appended to the text already in the control, with ° for trunk
						// angles and mm for shoulder movement. For example, a row "体幹_前額面_最大右,3.5"
						// appends "3.5°" to txtRight_bodyTrunk_RightMax. Names not listed here are
						// ignored, and a repeated name appends a second value.
						switch (row[0])
						{
							case "体幹_前額面_最大右":

								txtRight_bodyTrunk_RightMax      .Text                += row[1] + "°";
								break;
							case "体幹_前額面_最大左":

								txtRight_bodyTrunk_LeftMax       .Text                += row[1] + "°";
								break;
							case "体幹_矢状面_最大前":

								txtRight_bodyTrunk_FrontMax       .Text               += row[1] + "°";
								break;
							case "体幹_矢状面_最大後":

								txtRight_bodyTrunk_BackMax        .Text               += row[1] + "°";
								break;
							case "右肩_前後_移動":

								txtRight_ShoulderRightMove        .Text               += row[1] + "mm";
								break;
							case "左肩_前後_移動":

								txtRight_ShoulderLeftMove        .Text                += row[1] + "mm";
								break;
						}
						#endregion
					}
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Same as GetResult_OneLegRight, but for subfolder 1 and the txtLeft_* controls; it needs
		/// at least two subfolders.
		/// </summary>
		private void GetResult_OneLegLeft()
		{
			try
			{
				//①指定したフォルダを検索して片足立ち判定の結果を探す
				if (folderCoursePath_Content.Length >= 2)
				{
					string[] fileContent                                 = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_OneLegLeft]);

					foreach (string filePath in fileContent)
					{
						if (filePath.Contains("score.csv") == true && filePath.Contains(".Bak") == false)
						{
							scoreExercisePath_OneLegLeft = filePath;
							break;
						}
					}
				}

				//②片足立ち判定の結果を結果表に反映
				if (scoreExercisePath_OneLegLeft != null && File.Exists(scoreExercisePath_OneLegLeft) == true)
				{
					CsvFileReader                                reader = new CsvFileReader(scoreExercisePath_OneLegLeft);
					CsvRow                                       row    = new CsvRow();

					#region ヘッダを飛ばす
					reader.ReadRow(row);
					#endregion

					while (reader.ReadRow(row))
					{
						#region 結果を横並びで表２に挿入
						switch (row[0])
						{
							case "体幹_前額面_最大右":

								txtLeft_bodyTrunk_RightMax       .Text                += row[1] + "°";
								break;
							case "体幹_前額面_最大左":

								txtLeft_bodyTrunk_LeftMax        .Text                += row[1] + "°";
								break;
							case "体幹_矢状面_最大前":

								txtLeft_bodyTrunk_FrontMax        .Text               += row[1] + "°";
								break;
							case "体幹_矢状面_最大後":

								txtLeft_bodyTrunk_BackMax        .Text                += row[1] + "°";
								break;
							case "右肩_前後_移動":

								txtLeft_ShoulderRightMove        .Text                += row[1] + "mm";
								break;
							case "左肩_前後_移動":

								txtLeft_ShoulderLeftMove        .Text                 += row[1] + "mm";
								break;
						}
						#endregion
					}
				}
			}
			catch
			{ }
		}
		#endregion

		#region 印刷
		/// <summary>
		/// Writes the vertical print grid into out.xps in the course folder, replacing any earlier
		/// file. It then shows the file in the result-page print dialog while the XPS document is
		/// still open. After the dialog closes, the window closes, the course result is closed and
		/// view 1 returns to real time.
		/// </summary>
		private void btPrint_Click(object sender, RoutedEventArgs e)
		{
			Grid content                                         = gridToPrint_Vertical;

			//既に存在している場合は削除
			if (File.Exists(folderCoursePath + @"\out.xps"))
			{
				File.Delete(folderCoursePath + @"\out.xps");
			}
			//XPSファイルを開く
			using (XpsDocument doc = new XpsDocument(folderCoursePath + @"\out.xps", System.IO.FileAccess.ReadWrite))
			{
				//ドキュメント作成
				XpsDocumentWriter xdw = XpsDocument.CreateXpsDocumentWriter(doc);
				// The visual is written as a single batch between BeginBatchWrite and
				// EndBatchWrite.
				SerializerWriterCollator collator = xdw.CreateVisualsCollator();

				collator.BeginBatchWrite();
				collator.Write(gridToPrint_Vertical);
				collator.EndBatchWrite();

				// Shown modally inside the using block, because the dialog receives the open
				// XpsDocument, which is disposed when the block ends.
				PrintDialog_ResultPage printDialog = new PrintDialog_ResultPage(doc);
				printDialog.ShowDialog();
			}
			btnClose_Click(null, null);
			CourseResultHelper.Close_CourseResult();
			WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
		}
		#endregion

		/// <summary>
		/// Closes the window from a short-lived thread: Close is invoked on this window's
		/// dispatcher about 100 ms later rather than within the caller. Null sender and args are
		/// accepted because neither is used.
		/// </summary>
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			new                                                      Thread(delegate ()
			{
				Thread.Sleep                                        (100);
				this.Dispatcher.Invoke                              (DispatcherPriority.Normal, new Action(delegate ()
				{
					Close                                           ();
				}));
			}).Start();
		}

		#region 結果画面終了処理
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Reverses the constructor's settings: NotShow_ToolPanel is cleared, and both
			// workspace screens get their recorded types back.
			WorkSpace.NotShow_ToolPanel = false;

			BackToOriginalScreenState();
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			// Clears the refresh block set in Window_Loaded.
			SubScreen_Helper.BlockRefresh = false;
		}

		/// <summary>
		/// Restores screens 1 and 2 to the types recorded by SaveOriginalValues, and a 3D type also
		/// gets back its recorded angles. Any other recorded type leaves that screen as it is. It
		/// runs through the workspace dispatcher, so it can be called from the worker thread.
		/// </summary>
		private void BackToOriginalScreenState()
		{
			((WorkSpace)WorkSpace.myWorkSpace).Dispatcher.Invoke
					(DispatcherPriority.Normal,
									new Action(delegate ()
									{
										//カラー描画画面・3D描画画面の表示状態を元に戻す
										if (originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR)
										{
											WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
										}
										else if (originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR)
										{
											WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
										}
										else if (originalScreenType == WorkSpace.ScreenType._3D)
										{
											WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);
										}


										//カラー描画画面・3D描画画面の表示状態を元に戻す
										if (originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR)
										{
											WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
										}
										else if (originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR)
										{
											WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
										}
										else if (originalScreenType2 == WorkSpace.ScreenType._3D)
										{
											WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
										}
									}));
		}
		#endregion
	}
}
