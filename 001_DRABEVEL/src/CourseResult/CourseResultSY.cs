/*
 * Captures a series of 3D workspace views at fixed camera settings and saves each one as a PNG,
 * both to the course folder and, optionally, to an upload folder. Get_FrontImage_ForWeb first
 * stores the tool panel settings of the color and 3D workspaces and forces a fixed overlay setup.
 * For each view, it asks the main workspace to turn the 3D view, raises the shared PrintDialog
 * flags, and polls until both flags are cleared before reading PrintDialog.Front3DImage2. Each
 * image it reads is cropped to its middle half, frozen, and written through this window's
 * dispatcher. The stored panel settings are restored only when all eight views complete; a set
 * controlTime_ForceFinish returns from any wait before that point.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Media.Animation;

using System.IO;

using Microsoft.Kinect;
using System.Threading;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;




namespace DRABEVEL.CourseResult
{
	/// <summary>
	/// CourseResult_所作美ROM.xaml の相互作用ロジック
	/// </summary>
	public partial class CourseResult_所作美ROM : Window
	{

		/// <summary>
		/// Produces eight images from these first and second arguments of sendChangeTo3D, in this
		/// order: (0,0), (90,0), (270,0), (300,345), (330,330), (0,330), (30,330) and (60,345).
		/// Their upload names are 008, 007, 001, 002, 003, 004, 005 and 006. Each view is requested
		/// twice, and only the result of the second request is used.
		/// </summary>
		private void Get_FrontImage_ForWeb(bool SaveForUpload, string pathUploadData)
		{
			// The subfolder is created whether or not SaveForUpload is true, so pathUploadData
			// must be a usable directory path even when nothing is uploaded.
			string pathUploadData_Subfolder = pathUploadData + @"\RitsuiSiseiSlide";
			if (!System.IO.Directory.Exists(pathUploadData_Subfolder))
			{
				System.IO.Directory.CreateDirectory(pathUploadData_Subfolder);
			}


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
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(2);
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_FusionSelect(false);





			// Pauses 500 ms after the tool panel settings above change, before the first capture
			// is requested.
			Thread.Sleep(500);

			// This flag is raised here, outside the dispatcher call, before the view is turned to
			// 270; the wait loops below only end after something else clears it.
			PrintDialog.GetImage_Flag = true;

			// Dispatcher.Invoke blocks this method until the lambda has run on the main
			// workspace's dispatcher, so the turn and the right-image request are both issued
			// before polling starts.
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
				new Action(() =>
				{

			WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
					Thread.Sleep(100);
					// The right-image request is raised 100 ms after the turn; its image is never
					// read in this method, and its wait only serves to let that capture cycle
					// finish.
					PrintDialog.GetRight3DImage_Flag2 = true;
				}
				));


			// Polls until the 3D tool panel is active and Get_NumPlayer returns exactly 1; if
			// either never happens, only controlTime_ForceFinish ends the loop.
			while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive ||
				((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1
				)
			{
				Thread.Sleep(10);
				// Each poll sleeps 10 ms and then pumps the Windows Forms message queue before
				// checking the flags again.
				System.Windows.Forms.Application.DoEvents();

				// Returning here, or at any later wait, skips the RestoreValues calls at the end,
				// so the panels keep the settings forced above.
				if (controlTime_ForceFinish)
				{
					return;
				}
			}

			///////Right

			while (PrintDialog.GetRight3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				// Both flags must be false before the loop ends; nothing in this method clears
				// them, so the capture side has to reset both.
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}




		WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
			new Action(() =>
			{
				// Turns the view to (0,0) and requests a front capture in the same dispatcher
				// call, so the request follows the turn.
				WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
				PrintDialog.GetImage_Flag = true;
				PrintDialog.GetFront3DImage_Flag2 = true;
			}
			));


		while (PrintDialog.GetFront3DImage_Flag2 ||
			PrintDialog.GetImage_Flag
			)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			////////2:Front
			PrintDialog.GetImage_Flag = true;
			// A second front request at the same view; Front3DImage2 is read only after this
			// second cycle finishes.
			PrintDialog.GetFront3DImage_Flag2 = true;

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			// ImageWeb_02_8 takes whatever Front3DImage2 holds once both flags have dropped.
			ImageWeb_02_8 = PrintDialog.Front3DImage2;

			// The crop drops a quarter of the width from each side; for a 1200-pixel width,
			// shapenCropsize is 300 and the rectangle is x=300 with width 600. For 1001 pixels, it
			// is 250 and width 501. The cast to BitmapImage throws if Front3DImage2 holds another
			// bitmap type.
			int shapenCropsize = (int)ImageWeb_02_8.Width / 4;
			ImageWeb_02_8 = new CroppedBitmap((BitmapImage)ImageWeb_02_8,
			   new Int32Rect(shapenCropsize, 0, (int)ImageWeb_02_8.Width - shapenCropsize * 2, (int)ImageWeb_02_8.Height)); ImageWeb_02_8.Freeze();

			if (ImageWeb_02_8 != null)
			{
				// The save runs synchronously on this window's dispatcher; Freeze above lets the
				// bitmap be used from that thread.
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
					new Action(() =>
					{
						System.Windows.Forms.Application.DoEvents();
						// The course copy sits outside the try, so a failure there is not
						// swallowed; only the upload copy below is guarded.
						ManageImage.SaveDrawingToFile(ImageWeb_02_8, folderCoursePath_Content[1] + @"\ImageWeb_02_8.png", 1.0);

						///////////Upload
						try
						{
							if (SaveForUpload)
							{
								// Upload names follow view order rather than capture order, so
								// this first capture becomes 008.
								ManageImage.SaveDrawingToFile(ImageWeb_02_8, pathUploadData_Subfolder + @"\008.png", 1.0);
							}

						}
						catch
						{

						}



					}

					));
			}



			///////////////90////////
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
			// Switches the bone display to mode 1 for the 90 and 270 views, then pauses 500 ms
			// before turning.
			Thread.Sleep(500);


			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
				new Action(() =>
				{
			// Same pattern as the front view: one turn-plus-request call, one wait, then a second
			// request and wait before reading.
			WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);

					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetFront3DImage_Flag2 = true;
				}
				));

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			////////2:Front
			PrintDialog.GetImage_Flag = true;
			// The second request at the 90 view; ImageWeb_02_7 comes from this cycle.
			PrintDialog.GetFront3DImage_Flag2 = true;

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			ImageWeb_02_7 = PrintDialog.Front3DImage2;

			// shapenCropsize is recomputed from this image's own width, so views with different
			// sizes are each cropped to their own middle half.
			shapenCropsize = (int)ImageWeb_02_7.Width / 4;
			ImageWeb_02_7 = new CroppedBitmap((BitmapImage)ImageWeb_02_7,
			   new Int32Rect(shapenCropsize, 0, (int)ImageWeb_02_7.Width - shapenCropsize * 2, (int)ImageWeb_02_7.Height)); ImageWeb_02_7.Freeze();

			if (ImageWeb_02_7 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
					new Action(() =>
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_02_7, folderCoursePath_Content[1] + @"\ImageWeb_02_7.png", 1.0);


						///////////Upload
						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_02_7, pathUploadData_Subfolder + @"\007.png", 1.0);
							}

						}
						catch
						{

						}

					}

			));
			}


			///////////////270////////
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
				new Action(() =>
				{
			// Returns to the 270 view first used for the right-image request, this time capturing
			// through the front-image flags.
			WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetFront3DImage_Flag2 = true;
				}
				));

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			////////2:Front
			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			// ImageWeb_02_1 becomes upload file 001, the first in the upload sequence.
			ImageWeb_02_1 = PrintDialog.Front3DImage2;

			shapenCropsize = (int)ImageWeb_02_1.Width / 4;
			ImageWeb_02_1 = new CroppedBitmap((BitmapImage)ImageWeb_02_1,
			   new Int32Rect(shapenCropsize, 0, (int)ImageWeb_02_1.Width - shapenCropsize * 2, (int)ImageWeb_02_1.Height)); ImageWeb_02_1.Freeze();

			if (ImageWeb_02_1 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
					new Action(() =>
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_02_1, folderCoursePath_Content[1] + @"\ImageWeb_02_1.png", 1.0);


						///////////Upload
						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_02_1, pathUploadData_Subfolder + @"\001.png", 1.0);
							}

						}
						catch
						{

						}


					}

			));
			}


			///////////////300////////
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(0);
			// Bone display mode 0 applies to every remaining view, from 300 onward; the 500 ms
			// pause comes before the next turn.
			Thread.Sleep(500);



			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
				new Action(() =>
				{
			// The first view whose second argument is nonzero (345); each later view also sets a
			// nonzero second argument.
			WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(300, 345, true);

					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetFront3DImage_Flag2 = true;
				}
				));

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			////////2:Front
			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			// Saved as ImageWeb_02_2 and, when SaveForUpload is true, as 002.
			ImageWeb_02_2 = PrintDialog.Front3DImage2;

			shapenCropsize = (int)ImageWeb_02_2.Width / 4;
			ImageWeb_02_2 = new CroppedBitmap((BitmapImage)ImageWeb_02_2,
			   new Int32Rect(shapenCropsize, 0, (int)ImageWeb_02_2.Width - shapenCropsize * 2, (int)ImageWeb_02_2.Height)); ImageWeb_02_2.Freeze();

			if (ImageWeb_02_2 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
					new Action(() =>
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_02_2, folderCoursePath_Content[1] + @"\ImageWeb_02_2.png", 1.0);


						///////////Upload
						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_02_2, pathUploadData_Subfolder + @"\002.png", 1.0);
							}

						}
						catch
						{

						}




					}

					));
			}


			///////////////330////////
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
				new Action(() =>
				{
			// Both arguments are 330 for this view.
			WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(330, 330, true);

					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetFront3DImage_Flag2 = true;
				}
				));

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			////////2:Front
			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			// Saved as ImageWeb_02_3 and upload file 003.
			ImageWeb_02_3 = PrintDialog.Front3DImage2;

			shapenCropsize = (int)ImageWeb_02_3.Width / 4;
			ImageWeb_02_3 = new CroppedBitmap((BitmapImage)ImageWeb_02_3,
			   new Int32Rect(shapenCropsize, 0, (int)ImageWeb_02_3.Width - shapenCropsize * 2, (int)ImageWeb_02_3.Height)); ImageWeb_02_3.Freeze();

			if (ImageWeb_02_3 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
					new Action(() =>
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_02_3, folderCoursePath_Content[1] + @"\ImageWeb_02_3.png", 1.0);

						///////////Upload
						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_02_3, pathUploadData_Subfolder + @"\003.png", 1.0);
							}

						}
						catch
						{

						}



					}

			));
			}

			///////////////0////////
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
				new Action(() =>
				{
			// The first argument 0 with second argument 330 differs from the earlier (0,0) view,
			// so this produces a separate image, 004.
			WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 330, true);

					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetFront3DImage_Flag2 = true;
				}
				));

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			////////2:Front
			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			// Crop example for this image: a width of 800 gives shapenCropsize 200 and a kept
			// strip 400 pixels wide starting at x=200.
			ImageWeb_02_4 = PrintDialog.Front3DImage2;

			shapenCropsize = (int)ImageWeb_02_4.Width / 4;
			ImageWeb_02_4 = new CroppedBitmap((BitmapImage)ImageWeb_02_4,
			   new Int32Rect(shapenCropsize, 0, (int)ImageWeb_02_4.Width - shapenCropsize * 2, (int)ImageWeb_02_4.Height)); ImageWeb_02_4.Freeze();

			if (ImageWeb_02_4 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
					new Action(() =>
					{	System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_02_4, folderCoursePath_Content[1] + @"\ImageWeb_02_4.png", 1.0);


						///////////Upload
						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_02_4, pathUploadData_Subfolder + @"\004.png", 1.0);
							}

						}
						catch
						{

						}



					}

					));
			}

			///////////////30////////
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
				new Action(() =>
				{
			// The (30,330) view, saved as 005.
			WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(30, 330, true);

					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetFront3DImage_Flag2 = true;
				}
				));

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			////////2:Front
			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			// ImageWeb_02_5 is overwritten by its cropped, frozen copy on the next line, just like
			// the other fields.
			ImageWeb_02_5 = PrintDialog.Front3DImage2;

			shapenCropsize = (int)ImageWeb_02_5.Width / 4;
			ImageWeb_02_5 = new CroppedBitmap((BitmapImage)ImageWeb_02_5,
			   new Int32Rect(shapenCropsize, 0, (int)ImageWeb_02_5.Width - shapenCropsize * 2, (int)ImageWeb_02_5.Height)); ImageWeb_02_5.Freeze();

			if (ImageWeb_02_5 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
					new Action(() =>
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_02_5, folderCoursePath_Content[1] + @"\ImageWeb_02_5.png", 1.0);

						///////////Upload
						try
						{
							if (SaveForUpload)
							{
								ManageImage.SaveDrawingToFile(ImageWeb_02_5, pathUploadData_Subfolder + @"\005.png", 1.0);
							}

						}
						catch
						{

						}



					}

					));
			}

			///////////////60////////
			WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
				new Action(() =>
				{
			// The last view, (60,345), saved as 006; after it the panels are restored.
			WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(60, 345, true);

					PrintDialog.GetImage_Flag = true;
					PrintDialog.GetFront3DImage_Flag2 = true;
				}
				));

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			////////2:Front
			PrintDialog.GetImage_Flag = true;
			PrintDialog.GetFront3DImage_Flag2 = true;

			while (PrintDialog.GetFront3DImage_Flag2 ||
				PrintDialog.GetImage_Flag
				)
			{
				Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
				if (controlTime_ForceFinish)
				{
					return;
				}
			}


			// ImageWeb_02_6 is the last image taken before the tool panel settings stored at the
			// start are restored.
			ImageWeb_02_6 = PrintDialog.Front3DImage2;

			shapenCropsize = (int)ImageWeb_02_6.Width / 4;
			ImageWeb_02_6 = new CroppedBitmap((BitmapImage)ImageWeb_02_6,
			   new Int32Rect(shapenCropsize, 0, (int)ImageWeb_02_6.Width - shapenCropsize * 2, (int)ImageWeb_02_6.Height)); ImageWeb_02_6.Freeze();

			if (ImageWeb_02_6 != null)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
					new Action(() =>
					{
						System.Windows.Forms.Application.DoEvents();
						ManageImage.SaveDrawingToFile(ImageWeb_02_6, folderCoursePath_Content[1] + @"\ImageWeb_02_6.png", 1.0);

						///////////Upload
						try
						{
							if (SaveForUpload)
							{
								// Once this last save returns, the RestoreValues calls below bring
								// back the settings stored by ToolPanel_KeepValues on both
								// workspaces.
								ManageImage.SaveDrawingToFile(ImageWeb_02_6, pathUploadData_Subfolder + @"\006.png", 1.0);
							}

						}
						catch
						{

						}



					}

					));
			}



			((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
			((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

		}



		}
}
