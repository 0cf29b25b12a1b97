/*
 * Renders the skeleton 3D view at fixed angles, crops each render and saves it as a PNG, for a
 * squat and for a right-side one-leg stand. Both methods follow the same steps. They record the
 * colour and 3D tool-panel settings, switch the panels to a fixed layout, and then, for each
 * angle, ask the workspace dispatcher to turn the view. They then poll static PrintDialog flags
 * until both clear, and take PrintDialog.Front3DImage2 as the result. Each image goes to a course
 * folder and, when SaveForUpload is true, also to a numbered file in an upload subfolder. Every
 * wait loop returns at once when controlTime_ForceFinish becomes true, so later images are then
 * never made.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using WinMessageBox = System.Windows.MessageBox;
using System.IO;
using System.Threading;
using System.Drawing.Imaging;
using System.Windows.Media.Animation;
using System.Media;

using System.Windows.Threading;

using Microsoft.Kinect;

namespace DRABEVEL.CourseResult
{
	/// <summary>
	/// CourseResult_所作美ROM.xaml の相互作用ロジック
	/// </summary>
	public partial class CourseResult_所作美ROM : Window
	{

		/// <summary>
		/// Makes three squat images at view angles 270, 0 and 90 and saves them as ImageWeb_05_1..3
		/// in folderCoursePath_Content[4]. When SaveForUpload is true, it also saves them as
		/// 001.png to 003.png in the upload subfolder. The calling thread is blocked in polling
		/// loops for the whole run, with only DoEvents letting messages through.
		/// </summary>
		private void Get_SquatImage_ForWeb(bool SaveForUpload, string pathUploadData)
        {
			// The subfolder is created even when SaveForUpload is false, because this check does
			// not look at the flag.
			var pathUploadData_Subfolder = pathUploadData + @"\SyagamiTachiagari";
			if (!(System.IO.Directory.Exists(pathUploadData_Subfolder)))
			{
				System.IO.Directory.CreateDirectory(pathUploadData_Subfolder);
			};

			((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

			//スキャナーの↓方向を向いて。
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
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(0);
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_FusionSelect(false);

			//cylinderBone
			System.Drawing.Color cylinderColorBackup = MainWindow.boneColor_Play1;
			// Colour and radius are static fields on MainWindow, so the override below is seen by
			// every user of them until the finally block writes these saved values back.
			float cylinderRadioBackup = MainWindow.cylinderBoneRadio;
			MainWindow.boneColor_Play1 = System.Drawing.Color.White;
			// White bones with radius 0.12 are in force for every capture in this method.
			MainWindow.cylinderBoneRadio = 0.12f;
			// This 500 ms pause happens on the calling thread after all panel and bone changes and
			// before the first capture request.
			System.Threading.Thread.Sleep(500);
			// Everything from here on is covered by the finally block, including the early returns
			// on a forced finish.
			try
			{


			// The capture handshake uses static PrintDialog flags. This method raises
			// GetImage_Flag and one view flag, then waits until both read false again before
			// reading the image. GetImage_Flag is raised before the dispatcher call, so it is
			// already set when the waits begin.
			PrintDialog.GetImage_Flag = true;
			// Invoke is synchronous. The view turn, the 100 ms pause and the flag write all finish
			// on the workspace dispatcher's thread before this thread reaches the wait loops, and
			// that thread is held for those 100 ms.
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
					System.Threading.Thread.Sleep(100);
					// This first request raises the Right flag, not the Front one, and no image
					// from it is read here. It is a pass that must finish before the front
					// captures start.
					PrintDialog.GetRight3DImage_Flag2 = true;
				}));

			// Waits until the 3D tool panel is active and Get_NumPlayer() returns exactly 1. With
			// zero or two or more bodies, the loop keeps spinning until controlTime_ForceFinish is
			// set.
			while (
				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false ||
				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1
				  )
			{
				System.Threading.Thread.Sleep(10);
				// Each 10 ms step pumps this thread's WinForms message queue, so its queued
				// messages still run while the loop waits.
				System.Windows.Forms.Application.DoEvents();

				// A forced finish returns at once; the tool panels and bone settings are still put
				// back in the finally block below.
				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			// Only when both the Right flag and GetImage_Flag have been cleared does the first
			// front request begin.
			while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			// This is the first front request at 270. Its image is not read; the one kept comes
			// from the repeat below.
			PrintDialog.GetImage_Flag = true;
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
					System.Threading.Thread.Sleep(100);
					PrintDialog.GetFront3DImage_Flag2 = true;
				}));

			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}

			// Both flags are raised directly on this thread, with no view turn. This second
			// request is made at an angle that was already applied, and only after it completes is
			// Front3DImage2 read.
			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;
			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			// Front3DImage2 is a shared static, so it is read right after the wait and before any
			// further request could replace it.
			ImageWeb_05_1 = PrintDialog.Front3DImage2;

			// Crops a sixth off the top and bottom and keeps the middle two thirds of the width.
			// For example, 1200x900 gives the rect (200,150,800,600). Integer division can make
			// the margins unequal: a width of 1000 gives x=166 and width 667, which leaves 167 on
			// the right.
			int cropHeight = (int)ImageWeb_05_1.Height / 6;
			ImageWeb_05_1 = new CroppedBitmap(
				(BitmapImage)ImageWeb_05_1,
				new System.Windows.Int32Rect(
					(int)ImageWeb_05_1.Width / 6,
					cropHeight,
					(int)ImageWeb_05_1.Width - (int)ImageWeb_05_1.Width / 3,
					(int)ImageWeb_05_1.Height - cropHeight * 2)
				);
			// Freezing makes the cropped bitmap read-only, so it can be handed to this window's
			// dispatcher for saving.
			ImageWeb_05_1.Freeze();


			if (ImageWeb_05_1 != null)
			{
				// The save runs synchronously on this window's dispatcher. The course-folder write
				// is outside the inner try, so an error there propagates out of Invoke and ends
				// the method, and the finally block still restores the settings.
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_05_1, folderCoursePath_Content[4] + "\\" + "ImageWeb_05_1.png", 1.0);

						// Errors from the upload copy are swallowed. A failed upload write leaves
						// only the course-folder file, and capturing goes on.
						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_05_1, pathUploadData_Subfolder + "\\001.png", 1.0);
							}
						}
						catch
						{

						}
					}));
			}





			// Same two-pass capture at angle 0 for the second image.
			PrintDialog.GetImage_Flag = true;
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
					System.Threading.Thread.Sleep(100);
					PrintDialog.GetFront3DImage_Flag2 = true;
				}));

			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;
			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			// The image is taken only after the repeated request at angle 0 has cleared both
			// flags.
			ImageWeb_05_2 = PrintDialog.Front3DImage2;

			// cropHeight is reused, so each image's crop is worked out from its own height, not
			// the first image's.
			cropHeight = (int)ImageWeb_05_2.Height / 6;
			ImageWeb_05_2 = new CroppedBitmap(
				(BitmapImage)ImageWeb_05_2,
				new System.Windows.Int32Rect(
					(int)ImageWeb_05_2.Width / 6,
					cropHeight,
					(int)ImageWeb_05_2.Width - (int)ImageWeb_05_2.Width / 3,
					(int)ImageWeb_05_2.Height - cropHeight * 2)
				);
			ImageWeb_05_2.Freeze();


			if (ImageWeb_05_2 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						System.Windows.Forms.Application.DoEvents();
						// The course-folder file name follows the image field name, while the
						// upload copy uses the sequence number 002.
						ManageImage.SaveDrawingToFile(ImageWeb_05_2, folderCoursePath_Content[4] + "\\" + "ImageWeb_05_2.png", 1.0);

						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_05_2, pathUploadData_Subfolder + "\\002.png", 1.0);
							}
						}
						catch
						{

						}
					}));
			}


			// Same two-pass capture at angle 90 for the third squat image, saved as 003.png for
			// upload.
			PrintDialog.GetImage_Flag = true;
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
					System.Threading.Thread.Sleep(100);
					PrintDialog.GetFront3DImage_Flag2 = true;
				}));

			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;
			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			// This is the last squat image. After it, the finally block puts back the panels,
			// colour and radius.
			ImageWeb_05_3 = PrintDialog.Front3DImage2;

			cropHeight = (int)ImageWeb_05_3.Height / 6;
			ImageWeb_05_3 = new CroppedBitmap(
				(BitmapImage)ImageWeb_05_3,
				new System.Windows.Int32Rect(
					(int)ImageWeb_05_3.Width / 6,
					cropHeight,
					(int)ImageWeb_05_3.Width - (int)ImageWeb_05_3.Width / 3,
					(int)ImageWeb_05_3.Height - cropHeight * 2)
				);
			ImageWeb_05_3.Freeze();


			if (ImageWeb_05_3 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_05_3, folderCoursePath_Content[4] + "\\" + "ImageWeb_05_3.png", 1.0);

						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_05_3, pathUploadData_Subfolder + "\\003.png", 1.0);
							}
						}
						catch
						{

						}
					}));
			}





			}
			finally
			{
			((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();


			//cylinderBone
			MainWindow.boneColor_Play1 = cylinderColorBackup;
			// Bone settings are restored whenever the method leaves, including a forced finish;
			// the tool panels are restored first.
			MainWindow.cylinderBoneRadio = cylinderRadioBackup;
			}
		}

		/// <summary>
		/// Makes five right-side one-leg images at view angles 270, 315, 0, 45 and 90 and saves
		/// them as ImageWeb_03_1..5 in folderCoursePath_Content[2]. When SaveForUpload is true, it
		/// also saves them as 001.png to 005.png in the nested RightSlide folder. Unlike the squat
		/// method, it does not change the bone colour or radius, and it sets depth3D to 2 rather
		/// than 0.
		/// </summary>
		private void Get_OneLegRightImage_ForWeb(bool SaveForUpload, string pathUploadData)
		{
			// The outer folder is made first. The same variable is then pointed at the nested
			// RightSlide folder.
			var pathUploadData_Subfolder = pathUploadData + @"\KataasiDachi";
			if (!(System.IO.Directory.Exists(pathUploadData_Subfolder)))
			{
				System.IO.Directory.CreateDirectory(pathUploadData_Subfolder);
			};
			// From here on, pathUploadData_Subfolder names the nested folder, and every upload
			// copy below is written there.
			pathUploadData_Subfolder = pathUploadData + @"\KataasiDachi\RightSlide";
			if (!(System.IO.Directory.Exists(pathUploadData_Subfolder)))
			{
				System.IO.Directory.CreateDirectory(pathUploadData_Subfolder);
			};


			((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

			//スキャナーの→方向を向いて。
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
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_FusionSelect(false);

			// There is no bone override in this method; the 500 ms pause still comes before the
			// first request.
			System.Threading.Thread.Sleep(500);


			// This is the first pass on the Right flag at 270. As in the squat method, no image
			// from it is read.
			PrintDialog.GetImage_Flag = true;
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
					System.Threading.Thread.Sleep(100);
					PrintDialog.GetRight3DImage_Flag2 = true;
				}));

			// Needs the same ready state as the squat method: an active panel and exactly one
			// tracked body.
			while (
				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false ||
				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1
				  )
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();

				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			// Both the Right flag and GetImage_Flag must clear before the front passes begin.
			while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			// This is the first front pass at 270. The kept image comes from the repeat that
			// follows.
			PrintDialog.GetImage_Flag = true;
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
					System.Threading.Thread.Sleep(100);
					PrintDialog.GetFront3DImage_Flag2 = true;
				}));

			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}

			// The repeat at 270 has no view turn, and its result becomes ImageWeb_03_1.
			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;
			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			ImageWeb_03_1 = PrintDialog.Front3DImage2;

			// Keeps the middle half of the width at full height. For example, 1280x720 gives the
			// rect (320,0,640,720). Odd widths leave the extra pixel in the kept part: a width of
			// 1002 gives x=250 and width 502.
			int cropWidth = (int)ImageWeb_03_1.Width / 4;
			ImageWeb_03_1 = new CroppedBitmap(
				(BitmapImage)ImageWeb_03_1,
				new System.Windows.Int32Rect(
					cropWidth,
					0,
					(int)ImageWeb_03_1.Width - cropWidth * 2,
					(int)ImageWeb_03_1.Height)
				);
			ImageWeb_03_1.Freeze();


			if (ImageWeb_03_1 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						System.Windows.Forms.Application.DoEvents();
						// One-leg images go to folderCoursePath_Content[2], while squat images go
						// to index 4.
						ManageImage.SaveDrawingToFile(ImageWeb_03_1, folderCoursePath_Content[2] + "\\" + "ImageWeb_03_1.png", 1.0);

						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_03_1, pathUploadData_Subfolder + "\\001.png", 1.0);
							}
						}
						catch
						{

						}
					}));
			}


			// Same two-pass capture at angle 315 for the second one-leg image.
			PrintDialog.GetImage_Flag = true;
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(315, 0, true);
					System.Threading.Thread.Sleep(100);
					PrintDialog.GetFront3DImage_Flag2 = true;
				}));

			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;
			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			// Read after the repeated request at 315 has finished.
			ImageWeb_03_2 = PrintDialog.Front3DImage2;

			cropWidth = (int)ImageWeb_03_2.Width / 4;
			ImageWeb_03_2 = new CroppedBitmap(
				(BitmapImage)ImageWeb_03_2,
				new System.Windows.Int32Rect(
					cropWidth,
					0,
					(int)ImageWeb_03_2.Width - cropWidth * 2,
					(int)ImageWeb_03_2.Height)
				);
			ImageWeb_03_2.Freeze();


			if (ImageWeb_03_2 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_03_2, folderCoursePath_Content[2] + "\\" + "ImageWeb_03_2.png", 1.0);

						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_03_2, pathUploadData_Subfolder + "\\002.png", 1.0);
							}
						}
						catch
						{

						}
					}));
			}





			// Same two-pass capture at angle 0 for the third one-leg image.
			PrintDialog.GetImage_Flag = true;
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
					System.Threading.Thread.Sleep(100);
					PrintDialog.GetFront3DImage_Flag2 = true;
				}));

			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;
			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			// Read after the repeated request at 0 has finished.
			ImageWeb_03_3 = PrintDialog.Front3DImage2;

			cropWidth = (int)ImageWeb_03_3.Width / 4;
			ImageWeb_03_3 = new CroppedBitmap(
				(BitmapImage)ImageWeb_03_3,
				new System.Windows.Int32Rect(
					cropWidth,
					0,
					(int)ImageWeb_03_3.Width - cropWidth * 2,
					(int)ImageWeb_03_3.Height)
				);
			ImageWeb_03_3.Freeze();


			if (ImageWeb_03_3 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_03_3, folderCoursePath_Content[2] + "\\" + "ImageWeb_03_3.png", 1.0);

						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_03_3, pathUploadData_Subfolder + "\\003.png", 1.0);
							}
						}
						catch
						{

						}
					}));
			}


			// Same two-pass capture at angle 45 for the fourth one-leg image, saved as 004.png for
			// upload.
			PrintDialog.GetImage_Flag = true;
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(45, 0, true);
					System.Threading.Thread.Sleep(100);
					PrintDialog.GetFront3DImage_Flag2 = true;
				}));

			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;
			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			// Read after the repeated request at 45 has finished.
			ImageWeb_03_4 = PrintDialog.Front3DImage2;

			cropWidth = (int)ImageWeb_03_4.Width / 4;
			ImageWeb_03_4 = new CroppedBitmap(
				(BitmapImage)ImageWeb_03_4,
				new System.Windows.Int32Rect(
					cropWidth,
					0,
					(int)ImageWeb_03_4.Width - cropWidth * 2,
					(int)ImageWeb_03_4.Height)
				);
			ImageWeb_03_4.Freeze();


			if (ImageWeb_03_4 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_03_4, folderCoursePath_Content[2] + "\\" + "ImageWeb_03_4.png", 1.0);

						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_03_4, pathUploadData_Subfolder + "\\004.png", 1.0);
							}
						}
						catch
						{

						}
					}));
			}





			// Same two-pass capture at angle 90 for the fifth and last one-leg image.
			PrintDialog.GetImage_Flag = true;
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
					System.Threading.Thread.Sleep(100);
					PrintDialog.GetFront3DImage_Flag2 = true;
				}));

			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;
			while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}
			// The last image is read here; the panel restore calls follow it.
			ImageWeb_03_5 = PrintDialog.Front3DImage2;

			cropWidth = (int)ImageWeb_03_5.Width / 4;
			ImageWeb_03_5 = new CroppedBitmap(
				(BitmapImage)ImageWeb_03_5,
				new System.Windows.Int32Rect(
					cropWidth,
					0,
					(int)ImageWeb_03_5.Width - cropWidth * 2,
					(int)ImageWeb_03_5.Height)
				);
			ImageWeb_03_5.Freeze();


			if (ImageWeb_03_5 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						System.Windows.Forms.Application.DoEvents();
						// The fifth course-folder file is written before the optional 005.png
						// upload copy.
						ManageImage.SaveDrawingToFile(ImageWeb_03_5, folderCoursePath_Content[2] + "\\" + "ImageWeb_03_5.png", 1.0);

						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_03_5, pathUploadData_Subfolder + "\\005.png", 1.0);
							}
						}
						catch
						{

						}
					}));
			}






			((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
		}

	}
}
