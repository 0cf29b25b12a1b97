/*
 * Sets up a WPF window that shows the results of one recorded course folder. The constructor first
 * calls SaveOriginalValues to record the current 3D-view angles and screen types of both workspace
 * screens. It then runs data binding and InitializeComponent, hides the tool panel, and loads the
 * folder's Comment.txt, its subdirectory list and CourseInfoSubject.xml. Read failures are logged
 * at debug level and leave the matching fields null, so the window is still built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace DRABEVEL.CourseResult
{
	public partial class CourseResult_所作美ROM : System.Windows.Window, System.Windows.Markup.IComponentConnector
	{
		private string folderCoursePath;

		private string fileComment;

		/// <summary>
		/// Subdirectories of the course folder; they are filled only when Comment.txt exists and
		/// reading it succeeds, otherwise this stays null.
		/// </summary>
		private string[] folderCoursePath_Content;

		/// <summary>
		/// Screen 1 type recorded at construction, chosen from the player or live type according to
		/// the link mode (see SaveOriginalValues).
		/// </summary>
		private WorkSpace.ScreenType originalScreenType;

		/// <summary>
		/// X angle of the first 3D view at construction; it stays 0 when that view does not exist.
		/// </summary>
		private ushort originalAngleX;

		private ushort originalAngleY;

		/// <summary>
		/// Screen 2 counterpart of originalScreenType, chosen by the mirrored link-mode rule.
		/// </summary>
		private WorkSpace.ScreenType originalScreenType2;

		private ushort originalAngleX2;

		private ushort originalAngleY2;

		/// <summary>
		/// Parsed CourseInfoSubject.xml; it is null when the file is absent, Comment.txt is absent,
		/// or deserialization throws.
		/// </summary>
		private InfoSubjectXml infoSubjectXml;

		private bool refreshScore;

		/// <summary>
		/// Set from the constructor argument, default false.
		/// </summary>
		private bool isJustAfterCourseExecution;

		private System.Windows.Media.ImageSource ColorVideo_FirstImage;

		private System.Windows.Media.ImageSource ColorVideo_Front;

		private System.Windows.Media.ImageSource _3DImage_Front;

		private System.Windows.Media.ImageSource ColorVideo_Squat;

		private System.Windows.Media.ImageSource _3DImage_Squat;

		private System.Windows.Media.ImageSource ColorVideo_OneLeg_Right;

		private System.Windows.Media.ImageSource _3DImage_OneLeg_Right;

		private System.Windows.Media.ImageSource ColorVideo_OneLeg_Left;

		private System.Windows.Media.ImageSource _3DImage_OneLeg_Left;

		private System.Windows.Media.ImageSource ColorVideo_Stride_Right;

		private System.Windows.Media.ImageSource _3DImageL_Stride_Right;

		private System.Windows.Media.ImageSource _3DImageT_Stride_Right;

		private System.Windows.Media.ImageSource ColorVideo_Stride_Left;

		private System.Windows.Media.ImageSource _3DImageL_Stride_Left;

		private System.Windows.Media.ImageSource _3DImageT_Stride_Left;

		private System.Windows.Media.ImageSource _3DImageL_Banzai;

		private System.Windows.Media.ImageSource _3DImageF_Banzai;

		private System.Windows.Media.ImageSource ColorVideo_LookBack_Right;

		private System.Windows.Media.ImageSource ColorVideo_LookBack_Left;

		private bool controlTime_ForceFinish;

		private System.Drawing.Color boneColor_Live_OriginalValue;

		private System.Drawing.Color boneColor_Play1_OriginalValue;

		private System.Drawing.Color boneColor_Play2_OriginalValue;

		private WaitDialog waitDialog;

		private System.Windows.Media.ImageSource ImageWeb_01_1;

		private System.Windows.Media.ImageSource ImageWeb_02_1;

		private System.Windows.Media.ImageSource ImageWeb_02_2;

		private System.Windows.Media.ImageSource ImageWeb_02_3;

		private System.Windows.Media.ImageSource ImageWeb_02_4;

		private System.Windows.Media.ImageSource ImageWeb_02_5;

		private System.Windows.Media.ImageSource ImageWeb_02_6;

		private System.Windows.Media.ImageSource ImageWeb_02_7;

		private System.Windows.Media.ImageSource ImageWeb_02_8;

		private System.Windows.Media.ImageSource ImageWeb_03_1;

		private System.Windows.Media.ImageSource ImageWeb_03_2;

		private System.Windows.Media.ImageSource ImageWeb_03_3;

		private System.Windows.Media.ImageSource ImageWeb_03_4;

		private System.Windows.Media.ImageSource ImageWeb_03_5;

		private System.Windows.Media.ImageSource ImageWeb_04_1;

		private System.Windows.Media.ImageSource ImageWeb_04_2;

		private System.Windows.Media.ImageSource ImageWeb_04_3;

		private System.Windows.Media.ImageSource ImageWeb_04_4;

		private System.Windows.Media.ImageSource ImageWeb_04_5;

		private System.Windows.Media.ImageSource ImageWeb_05_1;

		private System.Windows.Media.ImageSource ImageWeb_05_2;

		private System.Windows.Media.ImageSource ImageWeb_05_3;

		private System.Windows.Media.ImageSource ImageWeb_06_1;

		private System.Windows.Media.ImageSource ImageWeb_06_2;

		private System.Windows.Media.ImageSource ImageWeb_06_3;

		private System.Windows.Media.ImageSource ImageWeb_06_4;

		private System.Windows.Media.ImageSource ImageWeb_06_5;

		private System.Windows.Media.ImageSource ImageWeb_06_6;

		private System.Windows.Media.ImageSource ImageWeb_06_7;

		private System.Windows.Media.ImageSource ImageWeb_07_1;

		private System.Windows.Media.ImageSource ImageWeb_07_2;

		private System.Windows.Media.ImageSource ImageWeb_07_3;

		private System.Windows.Media.ImageSource ImageWeb_07_4;

		private System.Windows.Media.ImageSource ImageWeb_07_5;

		private System.Windows.Media.ImageSource ImageWeb_07_6;

		private System.Windows.Media.ImageSource ImageWeb_08_1;

		private System.Windows.Media.ImageSource ImageWeb_08_2;

		private System.Windows.Media.ImageSource ImageWeb_08_3;

		private System.Windows.Media.ImageSource ImageWeb_08_4;

		private System.Windows.Media.ImageSource ImageWeb_08_5;

		private System.Windows.Media.ImageSource ImageWeb_08_6;

		private System.Windows.Media.ImageSource ImageWeb_09_1;

		private System.Windows.Media.ImageSource ImageWeb_09_2;

		private System.Windows.Media.ImageSource ImageWeb_09_3;

		private System.Windows.Media.ImageSource ImageWeb_10_1;

		private System.Windows.Media.ImageSource ImageWeb_10_2;

		private System.Windows.Media.ImageSource ImageWeb_10_3;

		private int printIndex;

		/// <summary>
		/// A new timer is created for each window instance and is not started here.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

		private System.Windows.Forms.DataVisualization.Charting.Series serie = new System.Windows.Forms.DataVisualization.Charting.Series();

		private IDictionary<string, int> scoreMap = new Dictionary<string, int>();

		private List<string> list_resultComments = new List<string>();

		private List<SC_Item> list_SC = new List<SC_Item>();

		private List<string> list_muscleCode = new List<string>();

		/// <summary>
		/// Records, for each of the two screens, the 3D camera angles and the active screen type,
		/// reading only from WorkSpace static state.
		/// </summary>
		public void SaveOriginalValues()
		{
			ushort[] array = null;
			if (WorkSpace.workSpace_view1_3D != null)
			{
				// Only the first two entries of the returned array are read, as X then Y.
				array = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
				this.originalAngleX = array[0];
				this.originalAngleY = array[1];
			}
			// Screen 1 follows player 2 only when link mode is on and numLinkModo is 2. For
			// example, LinkModo true with numLinkModo 2 and player 2 open gives
			// screen1_Player2_Type, while LinkModo false with player 1 open gives
			// screen1_Player1_Type. With no matching player control, the live type is used.
			if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)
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
			else if (WorkSpace.workSpace_playerControl2 != null)
			{
				this.originalScreenType = WorkSpace.screen1_Player2_Type;
			}
			else
			{
				this.originalScreenType = WorkSpace.screen1_Live_Type;
			}
			if (WorkSpace.workSpace_view2_3D != null)
			{
				array = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
				this.originalAngleX2 = array[0];
				this.originalAngleY2 = array[1];
			}
			// Mirror of the screen 1 rule: screen 2 follows player 1 only when link mode is on and
			// numLinkModo is 1, and otherwise its own player 2. It falls back to the live type
			// when that player control is null.
			if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1)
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
			else if (WorkSpace.workSpace_playerControl1 != null)
			{
				this.originalScreenType2 = WorkSpace.screen2_Player1_Type;
			}
			else
			{
				this.originalScreenType2 = WorkSpace.screen2_Live_Type;
			}
		}

		/// <summary>
		/// refreshScore and isJustAfterCourseExecution default to false. SaveOriginalValues runs
		/// before data binding and InitializeComponent, so the values are recorded before any of
		/// this window's own setup.
		/// </summary>
		public CourseResult_所作美ROM(string folderCoursePath, bool refreshScore = false, bool isJustAfterCourseExecution = false)
		{
			this.refreshScore = refreshScore;
			this.isJustAfterCourseExecution = isJustAfterCourseExecution;
			SaveOriginalValues();
			MainWindow.ChargeDataBinding(this);
			InitializeComponent();
			WorkSpace.NotShow_ToolPanel = true;
			this.folderCoursePath = folderCoursePath;
			// All loading depends on Comment.txt existing. Without it, neither the subdirectory
			// list nor CourseInfoSubject.xml is read, even if present.
			string path = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
			if (System.IO.File.Exists(path))
			{
				string path2;
				// Reading the comment and listing the directories share one try block. If
				// ReadToEnd throws, GetDirectories is skipped and folderCoursePath_Content stays
				// null.
				try
				{
					TextReader textReader = new StreamReader(path);
					this.fileComment = textReader.ReadToEnd();
					textReader.Close();
					this.folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);
				}
				catch (Exception ex)
				{
					LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
				}
				// The XML is tried whether or not the comment read succeeded, as long as
				// Comment.txt exists.
				path2 = System.IO.Path.Combine(folderCoursePath, "CourseInfoSubject.xml");
				if (System.IO.File.Exists(path2))
				{
					try
					{
						// A deserialization failure is caught below, so a malformed file leaves
						// infoSubjectXml null instead of aborting construction.
						this.infoSubjectXml = InfoSubjectXml.Deserialize(path2);
					}
					catch (Exception ex2)
					{
						LogOut.WriteLine(ex2.Message + Environment.NewLine + ex2.StackTrace, LogOut.LogLevel.Debug);
					}
				}
			}
		}
	}
}
