/*
 * Builds a results sheet for four recorded exercises: normal-speed walk, quick walk, and one-leg
 * standing on the right and on the left. When the window loads, it fills in the header (comment,
 * patient code, course name, measurement time, QR image) and passes GenerateContent and
 * PDF_AutoSave to CommonGenerateContent. GenerateContent first restores the text boxes from
 * CourseResult_Data.csv. It then handles each exercise that is present and has no SKIP file. For
 * that exercise it either reloads saved PNGs, or drives the shared workspace player to analyse the
 * recording, capture frames and read score.csv. OnClosing writes the text boxes back to the same
 * CSV, so values survive for exercises that are reloaded rather than regenerated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Media;
using DRABEVEL.Lib;
using DRABEVEL.Measure;

namespace DRABEVEL.CourseResult
{
	public partial class CourseResult_体力測定mini診察室用 : CourseResult_Base
	{
		/// <summary>
		/// Indices into _folderCoursePath_Content, one per exercise. GenerateContent checks the
		/// array length against each index before using it, so a course folder with fewer entries
		/// simply leaves the later sections empty.
		/// </summary>
		byte _exerciseNumber_Walk_Normal = 0;
		byte _exerciseNumber_Walk_Quick = 1;
		byte _exerciseNumber_OneLeg_Right = 2;
		byte _exerciseNumber_OneLeg_Left = 3;

		#region 処理
		/// <summary>
		/// Passes the course folder and version to the base class; the version is later written as
		/// the "Version" row of CourseResult_Data.csv.
		/// </summary>
		public CourseResult_体力測定mini診察室用(string folderCoursePath, byte version = 1) : base(folderCoursePath, version)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs the header setup synchronously through Dispatcher.Invoke, then hands the
		/// per-exercise work and the PDF step to CommonGenerateContent.
		/// </summary>
		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			string fileComment = "";
			
			#region 診療情報書き込み
			Dispatcher.Invoke(new Action(() =>
			{
				//コメント取得
				fileComment = GetComment();

				string tempComment = "";
				try
				{
					// Keeps only the text after the last ']' and strips CR/LF sequences. For
					// example, "[x]abc\r\n" becomes "abc". With no ']', LastIndexOf gives -1, so
					// Remove(0, 0) keeps the whole string. A null comment throws and falls back to
					// "".
					tempComment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
					tempComment = System.Text.RegularExpressions.Regex.Replace(tempComment, "\\r\\n?|\\n", "");
				}
				catch
				{
					tempComment = "";
				}

				fileComment = tempComment;
				this.txt_Comment.Text = fileComment;

				//表1
				{
					this.txt_PatientCode.Text = "コードNo " + WorkSpace.myPatient.Code;
					MenuCourseXml menu = CourseResultHelper.Get_CourseXmlInfo(_folderCoursePath);
					// Falls back to the fixed name when the course XML cannot be read or has no
					// courseInfo.
					this.txt_CourseName.Text = (menu == null || menu.courseInfo == null) ? "体力測定Mini" : menu.courseInfo.CourseName;

					//計測日時
					string strDatetime = "";
					// The first 14 characters of the folder name carry the timestamp; a name
					// shorter than 14 makes Substring throw and selects the placeholder text
					// below.
					try { strDatetime = Path.GetFileName(_folderCoursePath).Substring(0, 14); }
					catch { strDatetime = ""; }
					// Uses characters 0-3, 4-5 and 6-7 as year/month/day and 9-10 and 12-13 as
					// hour and minute; characters 8 and 11 are skipped as separators.
					if (strDatetime != "") this.txt_Date.Text = "計測日時" + "　" + strDatetime.Substring(0, 4) + "/" + strDatetime.Substring(4, 2) + "/" + strDatetime.Substring(6, 2) + " " + strDatetime.Substring(9, 2) + ":" + strDatetime.Substring(12, 2);
					else this.txt_Date.Text = "計測日時" + "　" + "ー/ー/ー";

					//QRコードを表示する
					string strQR = QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(_folderCoursePath));
					// The QR payload combines the patient code with the course folder name, so
					// each course folder yields its own code.
					System.Windows.Media.ImageSource image = QR_Reader_Helper.GenerateQRCode(strQR);

					this.img_QR.Source = image;
				}
			}));
			#endregion

			// GenerateContent fills the result fields and PDF_AutoSave prints
			// gridToPrint_Vertical, so the PDF depends on the content that GenerateContent has
			// already placed on that grid.
			CommonGenerateContent(this.GenerateContent, this.PDF_AutoSave);
		}

		/// <summary>
		/// Saves the displayed values before the base close logic runs, so the next opening can
		/// restore them via LoadFromCsv.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			SaveIntoCsv(_folderCoursePath);
			base.OnClosing(e);
		}

		/// <summary>
		/// Prints gridToPrint_Vertical, the same visual that PDF_AutoSave writes to PDF.
		/// </summary>
		private void btPrint_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.CommonPrint(this.grid1, new List<System.Windows.Media.Visual> { this.gridToPrint_Vertical }, true);
		}

		/// <summary>
		/// Every UI access goes through Dispatcher.Invoke, while the result generators block in
		/// Sleep/DoEvents loops between those calls.
		/// </summary>
		private void GenerateContent()
		{
			#region ロード
			Dispatcher.Invoke(new Action(() =>
			{
				// Loading the saved CSV first matters: when a generator returns false (already
				// completed), its text boxes are not written again and keep these restored values.
				LoadFromCsv(_folderCoursePath);
			}));
			#endregion

			#region 通常速度歩行
			// An exercise is processed only if its folder entry exists and contains no SKIP marker
			// file; otherwise its fields keep their XAML or restored contents.
			if (_folderCoursePath_Content.Length > _exerciseNumber_Walk_Normal && !File.Exists(_folderCoursePath_Content[_exerciseNumber_Walk_Normal] + "\\SKIP"))
			{
				string time_Walk1;
				string averageLeft_StrideLength_Walk1;
				string averageRight_StrideLength_Walk1;
				string average_Speed_Walk1;
				ImageSource imageSource_Color1_Walk1;
				ImageSource imageSource_Color2_Walk1;
				ImageSource imageSource_3D1_Walk1;
				ImageSource imageSource_3D2_Walk1;
				List<long> frameList;

				#region 歩行結果作成
				// True means the exercise was analysed now (or aborted), so fresh text is written.
				// False means saved images were reloaded and the text from LoadFromCsv stays.
				if (Generate_WalkResult(_exerciseNumber_Walk_Normal, out time_Walk1, out averageLeft_StrideLength_Walk1, out averageRight_StrideLength_Walk1, out average_Speed_Walk1, out frameList, out imageSource_Color1_Walk1, out imageSource_Color2_Walk1, out imageSource_3D1_Walk1, out imageSource_3D2_Walk1))
				{
					#region テキスト出力
					Dispatcher.Invoke(new Action(() =>
					{
						this.txt_WalkNormal_Time.Text = time_Walk1;
						this.txt_WalkNormal_StrideLength_Left.Text = averageLeft_StrideLength_Walk1;
						this.txt_WalkNormal_StrideLength_Right.Text = averageRight_StrideLength_Walk1;
						this.txt_WalkNormal_Speed.Text = average_Speed_Walk1;
						System.Windows.Forms.Application.DoEvents();
					}));
					#endregion
				}
				#endregion
				#region 画像出力
				// Images are assigned regardless of the return value; when nothing was produced or
				// found they are null and the image controls end up empty.
				Dispatcher.Invoke(new Action(() =>
				{
					// Checked after generation, so a second colour frame saved just now is also
					// picked up; with only ImageColor1.png present the first capture is shown.
					if (File.Exists(_folderCoursePath_Content[_exerciseNumber_Walk_Normal] + "\\ImageColor2.png"))
					{
						this.img_Walk_Color.Source = imageSource_Color2_Walk1;
					}
					else
					{
						this.img_Walk_Color.Source = imageSource_Color1_Walk1;
					}

					this.img_WalkNormal_1.Source = imageSource_3D1_Walk1;
					this.img_WalkNormal_2.Source = imageSource_3D2_Walk1;

					System.Windows.Forms.Application.DoEvents();
				}));
				#endregion
			}
			#endregion
			#region 速い速度歩行
			if (_folderCoursePath_Content.Length > _exerciseNumber_Walk_Quick && !File.Exists(_folderCoursePath_Content[_exerciseNumber_Walk_Quick] + "\\SKIP"))
			{
				string time_Walk2;
				string averageLeft_StrideLength_Walk2;
				string averageRight_StrideLength_Walk2;
				string average_Speed_Walk2;
				ImageSource imageSource_3D1_Walk2;
				ImageSource imageSource_3D2_Walk2;
				List<long> frameList = new List<long>();

				#region 歩行結果作成
				// Only the 3D captures are used for the quick walk; its colour images are
				// discarded.
				if (Generate_WalkResult(_exerciseNumber_Walk_Quick, out time_Walk2, out averageLeft_StrideLength_Walk2, out averageRight_StrideLength_Walk2, out average_Speed_Walk2, out frameList, out _, out _, out imageSource_3D1_Walk2, out imageSource_3D2_Walk2))
				{
					#region テキスト出力
					Dispatcher.Invoke(new Action(() =>
					{
						this.txt_WalkQuick_Time.Text = time_Walk2;
						this.txt_WalkQuick_StrideLength_Left.Text = averageLeft_StrideLength_Walk2;
						this.txt_WalkQuick_StrideLength_Right.Text = averageRight_StrideLength_Walk2;
						this.txt_WalkQuick_Speed.Text = average_Speed_Walk2;
						System.Windows.Forms.Application.DoEvents();
					}));
					#endregion
				}
				#endregion
				#region 画像出力
				Dispatcher.Invoke(new Action(() =>
				{
					this.img_WalkQuick_1.Source = imageSource_3D1_Walk2;
					this.img_WalkQuick_2.Source = imageSource_3D2_Walk2;

					System.Windows.Forms.Application.DoEvents();
				}));
				#endregion
			}
			#endregion
			#region 片足立ち（右）
			// The one-leg sections follow the same pattern with a single colour image and two
			// spine-angle values from score.csv.
			if (_folderCoursePath_Content.Length > _exerciseNumber_OneLeg_Right && !File.Exists(_folderCoursePath_Content[_exerciseNumber_OneLeg_Right] + "\\SKIP"))
			{
				string time_OneLegRight;
				string spine_MaxR_OneLegRight;
				string spine_MaxL_OneLegRight;
				ImageSource image_OneLegRight;

				#region 片足立ち（右）結果作成
				if (Generate_OneLegResult(_exerciseNumber_OneLeg_Right, out time_OneLegRight, out spine_MaxR_OneLegRight, out spine_MaxL_OneLegRight, out image_OneLegRight))
				{
					#region テキスト出力
					Dispatcher.Invoke(new Action(() =>
					{
						this.txt_OnleLegRight_Time.Text = time_OneLegRight;
						this.txt_OnleLegRight_SpineRight.Text = spine_MaxR_OneLegRight;
						this.txt_OnleLegRight_SpineLeft.Text = spine_MaxL_OneLegRight;
						System.Windows.Forms.Application.DoEvents();
					}));
					#endregion
				}
				#endregion
				#region 画像出力
				Dispatcher.Invoke(new Action(() =>
				{
					this.img_OnleLegRight_Color.Source = image_OneLegRight;

					System.Windows.Forms.Application.DoEvents();
				}));
				#endregion
			}
			#endregion
			#region 片足立ち（左）
			if (_folderCoursePath_Content.Length > _exerciseNumber_OneLeg_Left && !File.Exists(_folderCoursePath_Content[_exerciseNumber_OneLeg_Left] + "\\SKIP"))
			{
				string time_OneLegLeft;
				string spine_MaxR_OneLegLeft;
				string spine_MaxL_OneLegLeft;
				ImageSource image_OneLegLeft;

				#region 片足立ち（左）結果作成
				if (Generate_OneLegResult(_exerciseNumber_OneLeg_Left, out time_OneLegLeft, out spine_MaxR_OneLegLeft, out spine_MaxL_OneLegLeft, out image_OneLegLeft))
				{
					#region テキスト出力
					Dispatcher.Invoke(new Action(() =>
					{
						this.txt_OnleLegLeft_Time.Text = time_OneLegLeft;
						this.txt_OnleLegLeft_SpineRight.Text = spine_MaxR_OneLegLeft;
						this.txt_OnleLegLeft_SpineLeft.Text = spine_MaxL_OneLegLeft;
						System.Windows.Forms.Application.DoEvents();
					}));
					#endregion
				}
				#endregion
				#region 画像出力
				Dispatcher.Invoke(new Action(() =>
				{
					this.img_OnleLegLeft_Color.Source = image_OneLegLeft;

					System.Windows.Forms.Application.DoEvents();
				}));
				#endregion
			}
			#endregion

			// Final pump of pending UI work before returning control to CommonGenerateContent.
			System.Windows.Forms.Application.DoEvents();

			Thread.Sleep(10);
		}

		/// <summary>
		/// Creates the PDF only when Check_PdfOutputControlInfo returns true for the exercise
		/// folders.
		/// </summary>
		private void PDF_AutoSave()
		{
			#region PDF自動保存
			if (CourseResultHelper.Check_PdfOutputControlInfo(_folderCoursePath_Content))
			{
				Dispatcher.Invoke(new Action(() =>
				{
					CourseResultHelper.CreateCoursePDF(new List<System.Windows.Media.Visual> { this.gridToPrint_Vertical }, false);
				}));
				// Recorded only after CreateCoursePDF has returned inside the Invoke, so the
				// record follows a completed PDF call.
				CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
			}
			#endregion
		}

		#region 歩行処理
		/// <summary>
		/// 結果作成
		/// </summary>
		private bool Generate_WalkResult(int numExercise, out string time, out string averageLeft_StrideLength, out string averageRight_StrideLength, out string average_Speed, out List<long> frameList,
			out ImageSource imageSource_Color1, out ImageSource imageSource_Color2, out ImageSource imageSource_3D1, out ImageSource imageSource_3D2)
		{
			// Outputs start as placeholders so every exit path leaves printable text. A previously
			// completed exercise reloads its PNGs and returns false. Otherwise the method loads
			// and analyses the video, reads score.csv, captures up to two frame pairs, computes
			// the duration, marks completion and returns true. Any force-finish check returns true
			// early with placeholder text and without marking completion.
			frameList = new List<long>();
			imageSource_3D1 = null;
			imageSource_3D2 = null;
			imageSource_Color1 = null;
			imageSource_Color2 = null;
			averageLeft_StrideLength = "__cm";
			averageRight_StrideLength = "__cm";
			average_Speed = "＿km / h(＿m / s)";
			// Default duration text comes from an application resource; if the key is missing this
			// becomes null.
			time = System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SecondDefault")?.ToString();
			// Completed state short-circuits all video work; each PNG is loaded only if present,
			// so missing files leave the matching output null.
			if (Check_ControlFileState(_folderCoursePath_Content[numExercise]))
			{
				#region 保存データから取得
				if (File.Exists(_folderCoursePath_Content[numExercise] + "\\ImageColor1.png"))
				{
					imageSource_Color1 = (new BitMapTransform()).ToWpfBitmap((Image.FromFile(_folderCoursePath_Content[numExercise] + "\\ImageColor1.png") as Bitmap));
				}
				if (File.Exists(_folderCoursePath_Content[numExercise] + "\\ImageColor2.png"))
				{
					imageSource_Color2 = (new BitMapTransform()).ToWpfBitmap((Image.FromFile(_folderCoursePath_Content[numExercise] + "\\ImageColor2.png") as Bitmap));
				}

				if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Image3D1.png"))
				{
					imageSource_3D1 = (new BitMapTransform()).ToWpfBitmap((Image.FromFile(_folderCoursePath_Content[numExercise] + "\\Image3D1.png") as Bitmap));
				}
				if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Image3D2.png"))
				{
					imageSource_3D2 = (new BitMapTransform()).ToWpfBitmap((Image.FromFile(_folderCoursePath_Content[numExercise] + "\\Image3D2.png") as Bitmap));
				}

				// False tells GenerateContent not to overwrite the text boxes restored from
				// CourseResult_Data.csv.
				return false;
				#endregion
			}

			// _controlTime_ForceFinish is polled before and inside every wait loop below, so an
			// abort request ends the method within about 10 ms of a poll.
			if (_controlTime_ForceFinish) return true;
			#region ビデオ表示を元に戻す
			// Waits until the workspace player exists and reports a loaded video before changing
			// what it plays.
			while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (_controlTime_ForceFinish) return true;
			}
			#endregion
			#region ビデオをロード
			WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
			{
				WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

				// The folder is re-sent only when another item is selected or the active measure
				// control is not a walk analysis; IsVideoCharged is cleared first so the next loop
				// waits for the new load.
				if (CourseResultHelper.SelectedItem != numExercise || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(歩行計測))
				{
					CourseResultHelper.SelectedItem = numExercise;
					WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
				}
			}));
			while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (_controlTime_ForceFinish) return true;
			}
			// The cast to 歩行計測 runs only after the null check; results are read only once
			// IsAnalized is set.
			while (MeasureHelper.measureControlPlay1 == null || !((歩行計測)(MeasureHelper.measureControlPlay1)).IsAnalized)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (_controlTime_ForceFinish) return true;
			}
			#endregion
			#region 再生コントロールを取り出し
			WorkSapace_PlayerControl playercontrol1 = WorkSpace.workSpace_playerControl1;
			#endregion
			#region リンクモードに変更
			WorkSpace.LinkModo = true;
			WorkSpace.numLinkModo = 1;
			#endregion

			#region 結果取得
			// Fills stride, speed and the candidate frame numbers from the exercise's score.csv.
			Get_ResultTable_Walk(numExercise, false, out averageLeft_StrideLength, out averageRight_StrideLength, out average_Speed, out frameList);
			#endregion

			#region 表示切替
			// The color view and the 270° 3D view are shown first, then after 500 ms the current
			// tool-panel settings are stored with KeepValues before the capture settings are
			// applied and the 3D view is turned to 90°.
			WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
			{
				WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
				WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
			}));
			System.Windows.Forms.Application.DoEvents();
			Thread.Sleep(500);
			WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
			{
				//一時記録
				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_GuideLineSelect(false);

				//カラー画面の調整
				((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
				((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
				((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
				((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);

				WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
			}));
			#endregion

			#region 画像取得
			// Capture failures are logged and the method continues, so duration and completion
			// state are still saved.
			try
			{
				int start = 0;
				// Picks two adjacent frames near the end of the list. For 7 frames, end = 6 − 2 =
				// 4 and start = 3, giving indices 3 and 4. For 3 frames: end = 1, start = 0. For 2
				// frames indices 0 and 1 are used; for 1 frame only index 0; for none the loop
				// does not run.
				int end = frameList.Count - 1;
				if (end > 1)
				{
					if (end > 7) end -= 3;
					else if (end > 5) end -= 2;
					else end -= 1;
					start = end - 1;
				}

				int num = 0;
				for (int i = start; i <= end; i++)
				{
					long numFrame = frameList[i];

					string imageColor_filePath = "";
					string image3D_filePath = "";
					// The first frame of the pair is written to the *1.png files and the second to
					// the *2.png files, matching the names the completed-state branch reloads.
					if (num == 0)
					{
						imageColor_filePath = _folderCoursePath_Content[numExercise] + "\\ImageColor1.png";
						image3D_filePath = _folderCoursePath_Content[numExercise] + "\\Image3D1.png";
					}
					else
					{
						imageColor_filePath = _folderCoursePath_Content[numExercise] + "\\ImageColor2.png";
						image3D_filePath = _folderCoursePath_Content[numExercise] + "\\Image3D2.png";
					}
					// Blocks until the player reports the requested frame as current before
					// anything is captured.
					playercontrol1.GoToFrame(numFrame);
					while (WorkSapace_PlayerControl.NumFrameVideo1 != numFrame)
					{
						Thread.Sleep(10);
						System.Windows.Forms.Application.DoEvents();
						if (_controlTime_ForceFinish) return true;
					}

					Thread.Sleep(500);
					#region カラー

					// Requests a video frame by raising both flags; the loop ends once both have
					// been cleared, after which PrintDialog.VideoImage holds the capture.
					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetVideoImage_Flag1 = true;
					while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
					{
						Thread.Sleep(10);
						System.Windows.Forms.Application.DoEvents();
						if (_controlTime_ForceFinish) return true;
					}
					ImageSource VideoImage = PrintDialog.VideoImage.Clone();
					// Crops away a quarter of the width on each side and keeps the full height.
					// For a 1920-pixel-wide frame, ex = 480 and the kept region is 960 pixels
					// starting at x = 480.
					int ex = (int)VideoImage.Width / 4;
					VideoImage = new System.Windows.Media.Imaging.CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)VideoImage),
						new System.Windows.Int32Rect(ex, 0, (int)VideoImage.Width - ex * 2, (int)VideoImage.Height));
					if (num == 0)
					{
						imageSource_Color1 = VideoImage;
						// Freezing lets the image created on this thread be set on controls inside
						// Dispatcher.Invoke later.
						imageSource_Color1.Freeze();
					}
					else
					{
						imageSource_Color2 = VideoImage;
						imageSource_Color2.Freeze();
					}
					#endregion

					#region 3D
					// The 3D capture is requested twice in succession; only the image left by the
					// second request is read below.
					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetCurrent3DImage_Flag2 = true;
					while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
					{
						Thread.Sleep(10);
						System.Windows.Forms.Application.DoEvents();
						if (_controlTime_ForceFinish) return true;
					}

					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetCurrent3DImage_Flag2 = true;
					while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
					{
						Thread.Sleep(10);
						System.Windows.Forms.Application.DoEvents();
						if (_controlTime_ForceFinish) return true;
					}

					System.Windows.Media.ImageSource _3DImage = PrintDialog.Current3DImage2.Clone();
					ex = (int)_3DImage.Width / 4;
					_3DImage = new System.Windows.Media.Imaging.CroppedBitmap(_3DImage as System.Windows.Media.Imaging.BitmapImage,
					new System.Windows.Int32Rect(ex, 0, (int)_3DImage.Width - ex * 2, (int)_3DImage.Height));
					if (num == 0)
					{
						imageSource_3D1 = _3DImage;
						imageSource_3D1.Freeze();
					}
					else
					{
						imageSource_3D2 = _3DImage;
						imageSource_3D2.Freeze();
					}

					// Files are written on the window's dispatcher; VideoImage and _3DImage are
					// already frozen, so they can be used there.
					Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
					{
						ManageImage.SaveDrawingToFile(VideoImage, imageColor_filePath, 1, false);
						ManageImage.SaveDrawingToFile(_3DImage, image3D_filePath, 1, false);
					}));
					#endregion

					num++;
					System.Windows.Forms.Application.DoEvents();
					Thread.Sleep(100);
				}
			}
			catch (Exception ex)
			{
				// Placeholder or partly filled image outputs are kept when a capture step throws.
				LogOut.Write(ex, LogOut.LogLevel.Normal);
			}
			finally
			{
				// Runs even on the early returns inside the try, so the stored tool-panel settings
				// are always restored after capturing starts.
				WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
				{
					//表示を保存しているものに戻す
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
					((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
				}));
			}
			// An abort during capture skips the duration and completion marker, so the exercise is
			// processed again next time.
			if (_controlTime_ForceFinish) return true;
			#endregion

			#region 時間結果作成
			// Duration comes from the analysed measurement span. For example, 12.34 s formats as
			// "12.3" plus the resource suffix.
			TimeSpan timeSpan = ((歩行計測)(MeasureHelper.measureControlPlay1)).EndTime - ((歩行計測)(MeasureHelper.measureControlPlay1)).StartTime;
			time = timeSpan.TotalSeconds.ToString("N1") + System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Second")?.ToString();
			#endregion

			#region 計測完了の保存
			// Marking completion makes the next opening take the saved-PNG branch instead of
			// re-analysing.
			Save_ControlFileState(_folderCoursePath_Content[numExercise]);
			#endregion

			return true;
		}

		/// <summary>
		/// 歩行結果テーブルから取得
		/// </summary>
		private void Get_ResultTable_Walk(int numExercise, bool isTUG, out string averageLeft_StrideLength, out string averageRight_StrideLength, out string average_Speed, out List<long> frameList)
		{
			// Reads the first score.csv in the exercise folder (skipping names containing ".Bak")
			// for the averages and up to seven frame numbers. On any exception the values set so
			// far are kept and the rest stay placeholders.
			string resultCsvFile = null;
			// Scales stride values: ×1 when TAKCooperation is enabled and isTUG is false,
			// otherwise ×100. In this file isTUG is always false.
			int multipleNumber = TAKCooperation.IsEnabled && !isTUG ? 1 : 100;

			frameList = new List<long>();
			averageLeft_StrideLength = "__cm";
			averageRight_StrideLength = "__cm";
			average_Speed = "＿km/h (＿m/s)";

			try
			{
				frameList = new List<long>();
				if (_folderCoursePath_Content.Length >= 1)
				{
					string[] files = Directory.GetFiles(_folderCoursePath_Content[numExercise]);

					foreach (string file in files)
					{
						// The first matching file in Directory.GetFiles order wins.
						if (file.Contains("score.csv") && !file.Contains(".Bak"))
						{
							resultCsvFile = file;
							break;
						}
					}
				}

				if (resultCsvFile != null && File.Exists(resultCsvFile))
				{
					CsvFileReader reader = new CsvFileReader(resultCsvFile);
					CsvRow row = new CsvRow();

					// Discards the header row; the counter i therefore numbers data rows from 0.
					reader.ReadRow(row);
					int i = 0;
					while (reader.ReadRow(row))
					{
						// Keys are matched on column 0 exactly; other rows are still counted for
						// the frame list below.
						switch (row[0])
						{
							#region 平均ストライド長＿左
							case "Left_Average":
								{
									double value;
									if (double.TryParse(row[1], out value) && value != 0)
									{
										// Zero or unparsable values keep "__cm". With ×100, a
										// value of 0.65 formats as "65cm"; N0 rounds to whole
										// centimetres.
										averageLeft_StrideLength = string.Format("{0:N0}cm", value * multipleNumber);
									}
								}
								break;
							#endregion
							#region 平均ストライド長＿右
							case "Right_Average":
								{
									double value;
									if (double.TryParse(row[1], out value) && value != 0)
									{
										averageRight_StrideLength = string.Format("{0:N0}cm", value * multipleNumber);
									}
								}
								break;
							#endregion
							#region 平均歩行速度
							case "Total_Average":
								{
									double value;
									// Column 3 is divided by 60 to give the m/s figure, then
									// multiplied by 3.6 for km/h. For example, 72 gives 1.20 m/s
									// and 4.3 km/h.
									if (double.TryParse(row[3], out value) && value != 0)
									{
										double metsPerSecondage = value / 60;
										//km/hに変換(×60 × 60 / 1000)
										double kmPerHourSpeed = metsPerSecondage * 3.6;
										average_Speed = kmPerHourSpeed.ToString("N1") + "km/h (" + metsPerSecondage.ToString("N2") + "m/s)";
									}
								}
								break;
							#endregion
						}
						// Data rows 3 to 9 supply frame numbers from column 4 when column 0 is
						// non-empty, so at most seven frames are collected. A non-numeric cell
						// throws into the catch below, and frames found so far remain.
						switch (i)
						{
							case 3:
								if (row[0] != "")
									frameList.Add((long)decimal.Parse(row[4]));
								break;
							case 4:
								if (row[0] != "")
									frameList.Add((long)decimal.Parse(row[4]));
								break;
							case 5:
								if (row[0] != "")
									frameList.Add((long)decimal.Parse(row[4]));
								break;
							case 6:
								if (row[0] != "")
									frameList.Add((long)decimal.Parse(row[4]));
								break;
							case 7:
								if (row[0] != "")
									frameList.Add((long)decimal.Parse(row[4]));
								break;
							case 8:
								if (row[0] != "")
									frameList.Add((long)decimal.Parse(row[4]));
								break;
							case 9:
								if (row[0] != "")
									frameList.Add((long)decimal.Parse(row[4]));
								break;
						}
						i++;
					}

				}
			}
			catch (Exception ex)
			{
				// Errors here are only logged; the caller still proceeds with whatever outputs
				// were set.
				LogOut.Write(ex, LogOut.LogLevel.Normal);
			}
		}
		#endregion

		/// <summary>
		/// Follows the walk routine's flow for one-leg standing. It waits for the analysed
		/// recording and moves to the maximum-angle frame. It then captures one cropped colour
		/// image, reads the two spine maxima from score.csv and marks completion. It returns false
		/// only for an already completed exercise; every abort or exception returns true.
		/// </summary>
		private bool Generate_OneLegResult(int numExercise, out string time, out string spineMaxR, out string spineMaxL, out ImageSource imageAux)
		{
			imageAux = null;
			time = System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SecondDefault")?.ToString();
			spineMaxR = "_.__°";
			spineMaxL = "_.__°";
			try
			{
				#region 計測完了済みかチェック
				// A completed exercise only reloads resultImage.png if present; the angle text
				// stays as restored from the CSV.
				if (Check_ControlFileState(_folderCoursePath_Content[numExercise]))
				{
					#region 保存データから取得
					if (File.Exists(_folderCoursePath_Content[numExercise] + "\\resultImage.png")){
						imageAux = (new BitMapTransform()).ToWpfBitmap((Image.FromFile(_folderCoursePath_Content[numExercise] + "\\resultImage.png") as Bitmap));
					}

					return false;
					#endregion
				}
				#endregion

				if (_controlTime_ForceFinish) return true;

				try
				{
					#region ビデオ表示を元に戻す
					while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
					{
						Thread.Sleep(10);
						System.Windows.Forms.Application.DoEvents();
						if (_controlTime_ForceFinish) return true;
					}
					#endregion
					#region ビデオをロード
					// Same reload rule as the walk routine, but the expected measure control type
					// is 片足立ち.
					Dispatcher.Invoke(new Action(() =>
					{
						WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

						if (CourseResultHelper.SelectedItem != numExercise || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(片足立ち))
						{
							CourseResultHelper.SelectedItem = numExercise;
							WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
						}
					}));

					while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
					{
						Thread.Sleep(10);
						System.Windows.Forms.Application.DoEvents();
						if (_controlTime_ForceFinish) return true;
					}

					while (MeasureHelper.measureControlPlay1 == null || !((片足立ち)MeasureHelper.measureControlPlay1).IsAnalized)
					{
						Thread.Sleep(10);
						System.Windows.Forms.Application.DoEvents();
						if (_controlTime_ForceFinish) return true;
					}

					if (WorkSpace.workSpace_playerControl1 != null)
					{
						// Clamped so the target is never before the player's start frame. For
						// example, a MaxAngleFrame of 10 with startFrame 30 moves to 30.
						long targetFrame = ((片足立ち)MeasureHelper.measureControlPlay1).MaxAngleFrame;
						targetFrame = Math.Max(targetFrame, (long)WorkSpace.workSpace_playerControl1.startFrame);

						WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
						{
							WorkSpace.workSpace_playerControl1.GoToFrame(targetFrame);
						}));
						// Waits on the player's NumFrame here, unlike the walk routine which polls
						// the static NumFrameVideo1.
						while (WorkSpace.workSpace_playerControl1.NumFrame != targetFrame)
						{
							Thread.Sleep(10);
							System.Windows.Forms.Application.DoEvents();
							if (_controlTime_ForceFinish) return true;
						}
					}
					#endregion

					#region 見栄え修正
					((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);

					((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
					((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);
					((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);

					Thread.Sleep(500);
					#endregion

					#region 結果画像取得

					// GetImage_Flag is raised before dispatching; the colour view is switched and
					// the video capture is requested on the workspace dispatcher, and the loop
					// waits until both flags are cleared.
					PrintDialog.GetImage_Flag = true;
					WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
					{
						WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
						Thread.Sleep(10);
						PrintDialog.GetVideoImage_Flag1 = true;

					}));
					while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
					{
						Thread.Sleep(10);
						System.Windows.Forms.Application.DoEvents();
						if (_controlTime_ForceFinish) return true;
					}
					imageAux = PrintDialog.VideoImage.Clone();
					// Same centre crop as the walk captures: the middle half of the width, full
					// height.
					int ex = (int)imageAux.Width / 4;
					imageAux = new System.Windows.Media.Imaging.CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)imageAux),
						new System.Windows.Int32Rect(ex, 0, (int)imageAux.Width - ex * 2, (int)imageAux.Height));
					imageAux.Freeze();
					#region 保存
					if (imageAux != null)
					{
						ImageSource saveImage = imageAux;
						// Saved to resultImage.png, the file the completed-state branch reloads.
						Dispatcher.Invoke(new Action(() =>
						{
							ManageImage.SaveDrawingToFile(saveImage, _folderCoursePath_Content[numExercise] + "\\resultImage.png", 1, false);
						}));
					}
					#endregion

					((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
					#endregion
					if (_controlTime_ForceFinish) return true;
					#region スコア取得
					// Same file choice as Get_ResultTable_Walk: the first path containing
					// "score.csv" and not ".Bak".
					string resultCsvFile = null;
					if (_folderCoursePath_Content.Length >= 1)
					{
						string[] files = Directory.GetFiles(_folderCoursePath_Content[numExercise]);

						foreach (string file in files)
						{
							if (file.Contains("score.csv") && !file.Contains(".Bak"))
							{
								resultCsvFile = file;
								break;
							}
						}

						if (resultCsvFile != null && File.Exists(resultCsvFile))
						{
							CsvFileReader reader = new CsvFileReader(resultCsvFile);
							CsvRow row = new CsvRow();
							reader.ReadRow(row);

							while (reader.ReadRow(row))
							{
								// The angle text is column 1 copied verbatim with "°" appended;
								// rows with other keys are ignored.
								switch (row[0])
								{
									case "体幹_前額面_最大右":
										spineMaxR = row[1] + "°";
										break;
									case "体幹_前額面_最大左":
										spineMaxL = row[1] + "°";
										break;
								}
							}
						}
					}
					#endregion
				}
				catch (Exception exc)
				{
					LogOut.Write(exc, LogOut.LogLevel.Normal);
					// A failure anywhere in capture or score reading returns before completion is
					// saved.
					return true;
				}

				#region 時間結果作成
				// Runs only when the inner block succeeded, so a failed capture or score read is
				// not marked complete and is retried on the next open.
				TimeSpan timeSpan = ((片足立ち)(MeasureHelper.measureControlPlay1)).EndTime - ((片足立ち)(MeasureHelper.measureControlPlay1)).StartTime;
				time = timeSpan.TotalSeconds.ToString("N1") + System.Windows.Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Second")?.ToString();
				#endregion

				#region 計測完了の保存
				Save_ControlFileState(_folderCoursePath_Content[numExercise]);
				#endregion
				return true;
			}
			catch (Exception ex)
			{
				// Failures in the completed-state check or file loading are logged and reported as
				// processed, so the caller writes the current outputs.
				LogOut.Write(ex, LogOut.LogLevel.Normal);
				return true;
			}
		}

		#region その他
		/// <summary>
		/// Rewrites CourseResult_Data.csv as Data/Value rows from the current text boxes. Errors
		/// are logged and the writer is closed; rows written before the failure remain in the file.
		/// </summary>
		private void SaveIntoCsv(string folderPath)
		{
			CsvFileWriter writer = null;
			try
			{
				string filepath = folderPath + "\\CourseResult_Data.csv";

				// The old file is deleted first, so the result never mixes old and new rows.
				if (File.Exists(filepath)) File.Delete(filepath);

				// UTF8Encoding(true) writes a byte-order mark at the start of the file.
				writer = new CsvFileWriter(filepath, new System.Text.UTF8Encoding(true));
				CsvRow row1 = new CsvRow();
				row1.Add("Data");
				row1.Add("Value");
				writer.WriteRow(row1);
				CsvRow row2 = new CsvRow();

				#region バージョン確認
				// Version and the three header rows are written for the record but are not read
				// back by LoadFromCsv; the header boxes are rebuilt in Window_Loaded.
				row2 = new CsvRow();
				row2.Add("Version");
				row2.Add(_version.ToString());
				writer.WriteRow(row2);
				#endregion
				#region 表1
				row2 = new CsvRow();
				row2.Add("txt_CourseName");
				row2.Add(this.txt_CourseName.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_PatientCode");
				row2.Add(this.txt_PatientCode.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_MeasurementDate");
				row2.Add(txt_Date.Text);
				writer.WriteRow(row2);
				#endregion
				#region 表2
				// Key names must match the cases in LoadFromCsv exactly, or a value is saved but
				// never restored.
				row2 = new CsvRow();
				row2.Add("txt_WalkNormal_Time");
				row2.Add(this.txt_WalkNormal_Time.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_WalkNormal_Speed");
				row2.Add(this.txt_WalkNormal_Speed.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_WalkNormal_StrideLength_Left");
				row2.Add(this.txt_WalkNormal_StrideLength_Left.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_WalkNormal_StrideLength_Right");
				row2.Add(this.txt_WalkNormal_StrideLength_Right.Text);
				writer.WriteRow(row2);

				row2 = new CsvRow();
				row2.Add("txt_WalkQuick_Time");
				row2.Add(this.txt_WalkQuick_Time.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_WalkQuick_Speed");
				row2.Add(this.txt_WalkQuick_Speed.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_WalkQuick_StrideLength_Left");
				row2.Add(this.txt_WalkQuick_StrideLength_Left.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_WalkQuick_StrideLength_Right");
				row2.Add(this.txt_WalkQuick_StrideLength_Right.Text);
				writer.WriteRow(row2);

				row2 = new CsvRow();
				row2.Add("txt_OnleLegRight_Time");
				row2.Add(this.txt_OnleLegRight_Time.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_OnleLegRight_SpineRight");
				row2.Add(this.txt_OnleLegRight_SpineRight.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_OnleLegRight_SpineLeft");
				row2.Add(this.txt_OnleLegRight_SpineLeft.Text);
				writer.WriteRow(row2);

				row2 = new CsvRow();
				row2.Add("txt_OnleLegLeft_Time");
				row2.Add(this.txt_OnleLegLeft_Time.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_OnleLegLeft_SpineRight");
				row2.Add(this.txt_OnleLegLeft_SpineRight.Text);
				writer.WriteRow(row2);
				row2 = new CsvRow();
				row2.Add("txt_OnleLegLeft_SpineLeft");
				row2.Add(this.txt_OnleLegLeft_SpineLeft.Text);
				writer.WriteRow(row2);

				#endregion

				// Closing here flushes the file on success; the catch below closes it on failure.
				if (writer != null) { writer.Close(); writer.Dispose(); writer = null; }
			}
			catch (Exception ext)
			{
				LogOut.WriteLine(ext.Message + Environment.NewLine + ext.StackTrace, LogOut.LogLevel.Normal);
				if (writer != null) { writer.Close(); writer.Dispose(); }
			}
		}

		/// <summary>
		/// Restores only the per-exercise text boxes. A missing file leaves the XAML defaults, and
		/// unknown keys are ignored.
		/// </summary>
		private void LoadFromCsv(string folderPath)
		{
			string filePath = folderPath + "\\CourseResult_Data.csv";
			if (File.Exists(filePath))
			{
				CsvFileReader reader = new CsvFileReader(filePath);
				try
				{
					CsvRow row = new CsvRow();
					// Skips the Data/Value header row.
					reader.ReadRow(row);

					while (reader.ReadRow(row))
					{
						switch (row[0])
						{
							case "txt_WalkNormal_Time":
								// A row with a key but no value leaves that text box unchanged
								// instead of indexing past the row.
								if (row.Count <= 1) break;
								this.txt_WalkNormal_Time.Text = row[1];
								break;
							case "txt_WalkNormal_Speed":
								if (row.Count <= 1) break;
								this.txt_WalkNormal_Speed.Text = row[1];
								break;
							case "txt_WalkNormal_StrideLength_Left":
								if (row.Count <= 1) break;
								this.txt_WalkNormal_StrideLength_Left.Text = row[1];
								break;
							case "txt_WalkNormal_StrideLength_Right":
								if (row.Count <= 1) break;
								this.txt_WalkNormal_StrideLength_Right.Text = row[1];
								break;
							case "txt_WalkQuick_Time":
								if (row.Count <= 1) break;
								this.txt_WalkQuick_Time.Text = row[1];
								break;
							case "txt_WalkQuick_Speed":
								if (row.Count <= 1) break;
								this.txt_WalkQuick_Speed.Text = row[1];
								break;
							case "txt_WalkQuick_StrideLength_Left":
								if (row.Count <= 1) break;
								this.txt_WalkQuick_StrideLength_Left.Text = row[1];
								break;
							case "txt_WalkQuick_StrideLength_Right":
								if (row.Count <= 1) break;
								this.txt_WalkQuick_StrideLength_Right.Text = row[1];
								break;
							case "txt_OnleLegRight_Time":
								if (row.Count <= 1) break;
								this.txt_OnleLegRight_Time.Text = row[1];
								break;
							case "txt_OnleLegRight_SpineRight":
								if (row.Count <= 1) break;
								this.txt_OnleLegRight_SpineRight.Text = row[1];
								break;
							case "txt_OnleLegRight_SpineLeft":
								if (row.Count <= 1) break;
								this.txt_OnleLegRight_SpineLeft.Text = row[1];
								break;
							case "txt_OnleLegLeft_Time":
								if (row.Count <= 1) break;
								this.txt_OnleLegLeft_Time.Text = row[1];
								break;
							case "txt_OnleLegLeft_SpineRight":
								if (row.Count <= 1) break;
								this.txt_OnleLegLeft_SpineRight.Text = row[1];
								break;
							case "txt_OnleLegLeft_SpineLeft":
								if (row.Count <= 1) break;
								this.txt_OnleLegLeft_SpineLeft.Text = row[1];
								break;
						}
					}

				}
				catch (Exception ext)
				{
					LogOut.Write(ext, LogOut.LogLevel.Normal);
				}
				finally
				{
					// The reader is closed even when a row fails to apply.
					reader.Close();
					reader.Dispose();
				}
				
			}
		}
		#endregion
		#endregion
	}
}
