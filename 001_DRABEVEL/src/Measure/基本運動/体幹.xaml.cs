/*
 * Floating WPF window that shows the trunk's front, sagittal and horizontal plane angles as
 * current, maximum and minimum values. Values arrive either live through Paint and UpdateInfo or,
 * for a loaded recording, are recomputed frame by frame from the body file by CreateCSV. Readings
 * go into listDataInfo, and WriteInfo_Thread folds each reading into the running extremes and
 * pushes the text to the window. typeScreen (0 live, 1 first player, 2 second player) decides the
 * title, whether CSV export is possible, which player supplies frames and which MeasureHelper slot
 * is cleared on close. Most handlers end by bringing the main window back to the front.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Kinect;
using OpenTK;
using DRABEVEL.CourseResult;

namespace DRABEVEL.Measure.基本運動
{
	/// <summary>
	/// 体幹.xaml の相互作用ロジック
	/// </summary>
	public partial class 体幹 : Window, MeasureControl
	{
		/// <summary>
		/// Read through MeasureType and compared with MARKER in CreateCSV; only the default value
		/// is ever present, because no shown code assigns it.
		/// </summary>
		private MeasureControlType measureType;
		public MeasureControlType MeasureType
		{
			get { return this.measureType; }
		}
		/// <summary>
		/// When true, a left-button press anywhere on the window starts DragMove.
		/// </summary>
		public bool IsMovable { get; set; }

		/// <summary>
		/// 0 means the live view, and 1 or 2 mean the first or second playback player. Values other
		/// than these leave the title unset, and they make the CSV handlers return without writing.
		/// </summary>
		protected byte typeScreen;
        /// <summary>
        /// The setter marshals the text onto txtTitle's dispatcher, so it can be called from a
        /// non-UI thread. When it is already on the UI thread, as in the constructor, Invoke runs
        /// the delegate straight away.
        /// </summary>
        public string WindowsTitle
        {
            get { return this.windowsTitle; }
            set
            {
                this.windowsTitle = value;
                this.txtTitle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    this.txtTitle.Text = windowsTitle;
                }
                ));
            }
        }
        private string windowsTitle;
        /// <summary>
        /// Only ever stopped and released, by CancelAutoStopTime.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer automaticStop_Timer;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public 体幹(byte typeScreen)
		{
			InitializeComponent();

			this.typeScreen = typeScreen;
			// Live titles start with "LIVE", and playback titles start with the file name of their
			// player. The title is later embedded in the default CSV file name.
			switch (typeScreen)
			{
				case 0:
                    WindowsTitle = ("LIVE " + Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + "2");
                    // The live view has no recorded frame range, so CSV export is turned off for
                    // it; btnCSV_Click also returns early when typeScreen is 0.
                    btnCSV.IsEnabled = false;
					// The close button is locked while a course is running, so this window stays
					// open until the course ends.
					if (CourseExecuteHelper.courseExecuteActive == true)
						btnClose.IsEnabled = false;
					break;
				case 1:
                    WindowsTitle = (WorkSpace.playFileName1 + " " + Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + "2");
					break;
				case 2:
                    WindowsTitle = (WorkSpace.playFileName2 + " " + Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + "2");
					break;
			}
			// The three Active flags are passed to GetEulerAngle3 in Paint, one per plane.
			this.viewData1.Active = true;
			this.viewData2.Active = true;
			this.viewData3.Active = true;
			// The order matters: index 0 is the front plane, 1 is sagittal and 2 is horizontal.
			// Every indexed access below, the display fields and the CSV columns all assume this
			// order.
			this.listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Front").ToString()));
			this.listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Sagittal").ToString()));
			this.listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Horizontal").ToString()));

		}

		/// <summary>
		/// Shared by the UI thread and the worker threads that WriteInfo_Thread starts, which
		/// update Min and Max.
		/// </summary>
		protected List<DataInfo> listDataInfo = new List<DataInfo>();

		/// <summary>
		/// One plane's latest angle plus its running extremes since the last reset; Name is the
		/// localized label used in CSV headers and clipboard text.
		/// </summary>
		protected class DataInfo
		{
			public DataInfo(string name)
			{
				this.name = name;
			}

			public double Now = 0;
			private string name = "";
			public string Name
			{
				get { return name; }
			}
			/// <summary>
			/// The sentinels make the first reading replace both values: a first Now of 5 gives 5
			/// &lt; 1000, so Min becomes 5, and 5 &gt; -1000, so Max becomes 5.
			/// </summary>
			public double Max = -1000;
			public double Min = 1000;
		}


		private bool initial = true;

		/// <summary>
		/// Cleared by Paint so that the next UpdateInfo call does only a re-arm. This keeps one
		/// frame from being measured by both paths.
		/// </summary>
		private bool updateInfo = true;
		/// <summary>
		/// Forces the next UpdateInfo call to compute, even if Paint ran just before it.
		/// </summary>
		public void ForceUpdateFlag()
		{
			this.updateInfo = true;
		}

		/// <summary>
		/// When the flag is set, this computes the three angles with mode 0, a zero viewport and no
		/// mirroring, then refreshes the display. When the flag is clear, it only sets it again, so
		/// after each Paint exactly one UpdateInfo call is skipped.
		/// </summary>
		public void UpdateInfo(SpheresList sphereList)
		{
			if (updateInfo)
			{
				float angleX = 0;
				float angleY = 0;
				int resolution_w = 0;
				int resolution_h = 0;
				bool initialize = true;
				bool kagami = false;
				double[] eulerAngle3 = sphereList.GetEulerAngle3(0, 20, angleX, angleY, resolution_w, resolution_h, true, true, true, initialize, false, kagami, kagami, kagami);
				listDataInfo[0].Now = eulerAngle3[0];
				listDataInfo[1].Now = eulerAngle3[1];
				listDataInfo[2].Now = eulerAngle3[2];
				WriteInfo_Thread();
			}
			else
			{
				updateInfo = true;
			}
		}

		/// <summary>
		/// Computes the angles with mode 1 against the real viewport and mirroring, drawing the
		/// planes whose viewData is active. It then refreshes the display and clears updateInfo so
		/// the following UpdateInfo call does not recompute.
		/// </summary>
		public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
		{


			double[] eulerAngle3 = sphereList.GetEulerAngle3(1, 20, angleX, angleY, resolution_w, resolution_h, true, true, true, kagami, false, viewData1.Active, viewData2.Active, viewData3.Active);
			listDataInfo[0].Now = eulerAngle3[0];
			listDataInfo[1].Now = eulerAngle3[1];
			listDataInfo[2].Now = eulerAngle3[2];
			WriteInfo_Thread();
			updateInfo = false;
		}
        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// Each call starts a new thread, which folds the current Now values into Min and Max and
        /// then posts the text update to this window's dispatcher. Calling it several times in
        /// quick succession gives that many threads.
        /// </summary>
        private void WriteInfo_Thread()
		{
			System.Threading.Thread thr = new System.Threading.Thread(
				new System.Threading.ThreadStart(delegate
				{
					if (this.initial)
						this.initial = false;
					// Extremes are compared against raw doubles, while the display rounds them, so
					// a Max shown as 13° can come from 12.6.
					foreach (DataInfo item in listDataInfo)
					{
						if (item.Now < item.Min)
							item.Min = item.Now;
						if (item.Now > item.Max)
							item.Max = item.Now;
					}

					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
							new Action(delegate()
								{
									// "N0" rounds to whole degrees with group separators, so 12.6
									// is shown as "13°".
									txtData1_Now.Text = listDataInfo[0].Now.ToString("N0") + "°";
									txtData2_Now.Text = listDataInfo[1].Now.ToString("N0") + "°";
									txtData3_Now.Text = listDataInfo[2].Now.ToString("N0") + "°";

									txtData1_Max.Text = listDataInfo[0].Max.ToString("N0") + "°";
									txtData2_Max.Text = listDataInfo[1].Max.ToString("N0") + "°";
									txtData3_Max.Text = listDataInfo[2].Max.ToString("N0") + "°";

									txtData1_Min.Text = listDataInfo[0].Min.ToString("N0") + "°";
									txtData2_Min.Text = listDataInfo[1].Min.ToString("N0") + "°";
									txtData3_Min.Text = listDataInfo[2].Min.ToString("N0") + "°";
								}
							));

				}));
			thr.Start();

		}

		/// <summary>
		/// Frees the MeasureHelper slot that matches this window's screen type, so a new measure
		/// window can be opened there. It also clears the shared live comment.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			switch (typeScreen)
			{
				case 0:
					MeasureHelper.measureControlLive = null;
					break;
				case 1:
					MeasureHelper.measureControlPlay1 = null;
					break;
				case 2:
					MeasureHelper.measureControlPlay2 = null;
					break;
			}
			WorkSpace.liveComment = "";

		}

		private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// DragMove is only valid while the left button is down, which is why it sits in this
		/// handler.
		/// </summary>
		private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (this.IsMovable == true)
			{
				this.DragMove();
			}
		}

		/// <summary>
		/// Puts three blocks on the clipboard, one each for current, maximum and minimum. Each
		/// block lists the three planes with their name and whole-degree value on an indented line.
		/// </summary>
		private void btnClipBoard_Click(object sender, RoutedEventArgs e)
		{
            _2DTextDisplay_ClipBoardManage manager = new _2DTextDisplay_ClipBoardManage();
            manager.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine + "    " + listDataInfo[0].Name + " " + listDataInfo[0].Now.ToString("N0") + "°" + Environment.NewLine + "    " + listDataInfo[1].Name + " " + listDataInfo[1].Now.ToString("N0") + "°" + Environment.NewLine + "    " + listDataInfo[2].Name + " " + listDataInfo[2].Now.ToString("N0") + "°");
            manager.Add(Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "　：" + Environment.NewLine + "    " + listDataInfo[0].Name + " " + listDataInfo[0].Max.ToString("N0") + "°" + Environment.NewLine + "    " + listDataInfo[1].Name + " " + listDataInfo[1].Max.ToString("N0") + "°" + Environment.NewLine + "    " + listDataInfo[2].Name + " " + listDataInfo[2].Max.ToString("N0") + "°");
            manager.Add(Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "　：" + Environment.NewLine + "    " + listDataInfo[0].Name + " " + listDataInfo[0].Min.ToString("N0") + "°" + Environment.NewLine + "    " + listDataInfo[1].Name + " " + listDataInfo[1].Min.ToString("N0") + "°" + Environment.NewLine + "    " + listDataInfo[2].Name + " " + listDataInfo[2].Min.ToString("N0") + "°");
            manager.CopyToclipBoard = true;
            manager.Flush();
			// Setting Topmost to true and then straight back to false raises the main window above
			// other windows without leaving it pinned on top.
			MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}

        /// <summary>
        /// Runs the reset handler on this window's dispatcher, because it writes to text blocks and
        /// may be called from another thread.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate ()
            {
                this.btnReset_Click(null, null);
            }));
        }

        /// <summary>
        /// Restores the sentinels so the next reading sets both extremes again, and shows "ー"
        /// placeholders until new values arrive.
        /// </summary>
        private void btnReset_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			foreach (DataInfo item in listDataInfo)
			{
				item.Max = -1000;
				item.Min = 1000;
				item.Now = 0;
			}
			this.initial = true;


			txtData1_Min.Text = "ー";
			txtData1_Max.Text = "ー";
			txtData1_Now.Text = "ー";

			txtData2_Min.Text = "ー";
			txtData2_Max.Text = "ー";
			txtData2_Now.Text = "ー";
			
			txtData3_Min.Text = "ー";
			txtData3_Max.Text = "ー";
			txtData3_Now.Text = "ー";

			MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}

		/// <summary>
		/// Works only for playback windows. It proposes a file name built from the patient code,
		/// the window title and the player's frame range, writes the CSV, and logs any failure at
		/// Debug level without telling the user.
		/// </summary>
		private void btnCSV_Click(object sender, RoutedEventArgs e)
		{
			string path_csvFile = "";
			System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
			dialog.Filter = "CSV File|*.csv";
			dialog.Title = "Save a CSV File";
			// An empty remembered location falls back to the documents folder from the settings.
			if (MeasureHelper.beforeSelectedFolder == "")
				dialog.InitialDirectory = HpgSettings.HpgDocFolder;
			else
				dialog.InitialDirectory = MeasureHelper.beforeSelectedFolder;

			string playFolderName = "";
			long frameMin = 0;
			long frameMax = 0;
			if (typeScreen == 1)
			{
				frameMin = WorkSpace.workSpace_playerControl1.startFrame;
				frameMax = WorkSpace.workSpace_playerControl1.endFrame;
				playFolderName = WorkSpace.workSpace_playerControl1.FileName;
			}
			else if (typeScreen == 2)
			{
				frameMin = WorkSpace.workSpace_playerControl2.startFrame;
				frameMax = WorkSpace.workSpace_playerControl2.endFrame;
				playFolderName = WorkSpace.workSpace_playerControl2.FileName;
			}
			else
			{
				return;
			}
			
			// For example, frames 10 to 250 give a name ending in "-10-250.csv".
			dialog.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + frameMin.ToString()+"-" + frameMax.ToString() + ".csv";
			if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			if (dialog.FileName != "")
			{
				path_csvFile = dialog.FileName;
				// What is stored here is the full chosen file path, and the next dialog uses it as
				// its InitialDirectory.
				MeasureHelper.beforeSelectedFolder = path_csvFile;
			}

			try
			{
				CreateCSV(path_csvFile);
			}
			catch (Exception ex)
			{
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
			}

			MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}

		/// <summary>
		/// Writes one row per frame in the player's inclusive start-to-end range. Each row holds
		/// the frame number and three angles to two decimals, worked out from the recorded skeleton
		/// rather than from the values on screen.
		/// </summary>
		public virtual void CreateCSV(string path_cvs)
		{
			byte kinect_bodyFileVersion = 3;
			System.IO.FileStream body_fs = null;
			System.IO.FileStream color_fs = null;
			List<long> index = new List<long>();
			List<long> color_index = new List<long>();
			CsvFileWriter writer = null;
			
			short activeBodyID = 0;
            SpheresList sl = null;
			
			string playFolderName = "";
			long frameMin = 0;
			long frameMax = 0;
			if (typeScreen == 1)
			{
				frameMin = WorkSpace.workSpace_playerControl1.startFrame;
				frameMax = WorkSpace.workSpace_playerControl1.endFrame;
				playFolderName = WorkSpace.workSpace_playerControl1.FileName;
				activeBodyID = MainWindow.ActiveBody1;
				if (this.measureType == MeasureControlType.MARKER)
				{
					sl = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
				}
			}
			else if (typeScreen == 2)
			{
				frameMin = WorkSpace.workSpace_playerControl2.startFrame;
				frameMax = WorkSpace.workSpace_playerControl2.endFrame;
				playFolderName = WorkSpace.workSpace_playerControl2.FileName;
				activeBodyID = MainWindow.ActiveBody2;
				if (this.measureType == MeasureControlType.MARKER)
				{
					sl = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
				}
			}
			else
			{
				return;
			}
			try
			{
				long initial = 0;
				long ExecuteTime = 0;
				TimeSpan marker = TimeSpan.Zero;
				Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
				ushort index_dummy = 0;

				List<IReadOnlyDictionary<JointType, Joint>> m_listOrSkeleton = new List<IReadOnlyDictionary<JointType, Joint>>();
				List<HandState> temp_leftHandState_ListOrSkeleton = new List<HandState>();
				List<HandState> temp_rightHandState_ListOrSkeleton = new List<HandState>();
				List<IReadOnlyDictionary<JointType, JointOrientation>> temp_JointOrientation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

				HpgHough hpgHough = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList mySpheresList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

				// Takes exactly 21 characters after the last backslash of the player's folder
				// path. A shorter final segment throws, and btnCSV_Click then only logs it.
				string fileName = playFolderName.Substring(playFolderName.LastIndexOf('\\') + 1, 21);
                string bodyFileName = "";
                // UTF8Encoding(true) writes a byte order mark at the start of the file.
                writer = new CsvFileWriter(path_cvs, new System.Text.UTF8Encoding(true));
				CsvRow header = new CsvRow();
				header.Add(Application.Current.TryFindResource("Frame").ToString());
				header.Add(listDataInfo[0].Name);
				header.Add(listDataInfo[1].Name);
				header.Add(listDataInfo[2].Name);
				writer.WriteRow(header);

				double eulerAngle3_front = 0;
				double eulerAngle3_sagittal = 0;
				double eulerAngle3_sirontal = 0;

				bodyFileName = System.IO.Path.Combine(playFolderName, "Kinect-Body-" + fileName + ".kb");
				// Fills index with each frame's byte offset in the body file and sets the file
				// format version used to read frames.
				long numFrames = BodyFile.PlayFileGeneric_Open(bodyFileName, ref body_fs, ref index, ref kinect_bodyFileVersion);
				// Frames outside the indexed range, including negative ones, are skipped without
				// writing a row, so the CSV can have fewer rows than the player range.
				for (long i = frameMin; i <= frameMax; i++)
				{
					if (i < index.Count && i >= 0)
					{
						body_fs.Seek(index[(int)i], System.IO.SeekOrigin.Begin);
						BodyFile.PlayFileGeneric_GetFrame(kinect_bodyFileVersion, body_fs, ref initial, ref ExecuteTime, ref marker, ref floorClipPlane, ref index_dummy, m_listOrSkeleton, temp_leftHandState_ListOrSkeleton, temp_rightHandState_ListOrSkeleton, temp_JointOrientation);


						CsvRow line = new CsvRow();
						line.Add(i.ToString());
						if (m_listOrSkeleton.Count >= 1)
						{
							try
							{
								// The body to measure is chosen again for each frame from the
								// skeletons found in it, instead of using the player's active
								// body.
								activeBodyID = DRABEVEL.KinectDrive.CalculateBodyID(typeScreen, m_listOrSkeleton);


								DRABEVEL.Measure.MeasureHelper.Charge_NewJointsValues(ref mySpheresList, floorClipPlane, m_listOrSkeleton, temp_leftHandState_ListOrSkeleton, temp_rightHandState_ListOrSkeleton, activeBodyID);


								// Fixed 1280x720 viewport with no mirroring or plane drawing, so
								// every export gives the same numbers whatever the current view
								// is.
								double[] eulerAngle3 = mySpheresList.GetEulerAngle3(1, 20, 0, 0, 1280, 720, true, true, true, true, false, false, false, false);
								eulerAngle3_front = eulerAngle3[0];
								eulerAngle3_sagittal = eulerAngle3[1];
								eulerAngle3_sirontal = eulerAngle3[2];
							
								line.Add(eulerAngle3_front.ToString("N2"));
								line.Add(eulerAngle3_sagittal.ToString("N2"));
								line.Add(eulerAngle3_sirontal.ToString("N2"));
							}
							catch
							{
								// A failure on one frame leaves placeholders in that row, and the
								// export goes on with the next frame.
								line.Add("ー");
								line.Add("ー");
								line.Add("ー");
							}
						}
						else
						{
							// A frame with no tracked skeleton still gets a row, with "ー" in all
							// three angle columns.
							line.Add("ー");
							line.Add("ー");
							line.Add("ー");
						}

						if (line.Count > 0)
							writer.WriteRow(line);
					}
				}
			}
			finally
			{
				#region
				// Runs even when reading or writing fails, so the CSV and body file handles are
				// released before the exception reaches the caller.
				if (writer != null)
				{
					writer.Close(); writer.Dispose(); writer = null;
				}
				if (body_fs != null)
					body_fs.Close();
				if (color_fs != null)
					color_fs.Close();
				#endregion
			}
		}

        /// <summary>
        /// Writes a score CSV into the given folder, named after the localized trunk label. After a
        /// header of score, raw and point, it writes nine rows: current, maximum and minimum for
        /// each of the three planes, with "-" as the raw value and the number to two decimals.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;

            try
            {
                writer = new CsvFileWriter(path + "\\" + Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + "_score.csv");
                CsvRow header = new CsvRow();
                header.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                writer.WriteRow(header);

                header = new CsvRow();
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + " " + Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Front").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Current").ToString());
                header.Add("-");
                // Before any reading, or after a reset, Max and Min still hold the sentinels, so
                // this file would contain -1000 and 1000.
                header.Add(listDataInfo[0].Now.ToString("N2"));
                writer.WriteRow(header);
                header = new CsvRow();
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + " " + Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Front").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Maximum").ToString());
                header.Add("-");
                header.Add(listDataInfo[0].Max.ToString("N2"));
                writer.WriteRow(header);
                header = new CsvRow();
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + " " + Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Front").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Minimum").ToString());
                header.Add("-");
                header.Add(listDataInfo[0].Min.ToString("N2"));
                writer.WriteRow(header);
                header = new CsvRow();
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + " " + Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Sagittal").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Current").ToString());
                header.Add("-");
                header.Add(listDataInfo[1].Now.ToString("N2"));
                writer.WriteRow(header);
                header = new CsvRow();
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + " " + Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Sagittal").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Maximum").ToString());
                header.Add("-");
                header.Add(listDataInfo[1].Max.ToString("N2"));
                writer.WriteRow(header);
                header = new CsvRow();
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + " " + Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Sagittal").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Minimum").ToString());
                header.Add("-");
                header.Add(listDataInfo[1].Min.ToString("N2"));
                writer.WriteRow(header);
                header = new CsvRow();
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + " " + Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Horizontal").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Current").ToString());
                header.Add("-");
                header.Add(listDataInfo[2].Now.ToString("N2"));
                writer.WriteRow(header);
                header = new CsvRow();
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + " " + Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Horizontal").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Maximum").ToString());
                header.Add("-");
                header.Add(listDataInfo[2].Max.ToString("N2"));
                writer.WriteRow(header);
                header = new CsvRow();
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString() + " " + Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Horizontal").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Minimum").ToString());
                header.Add("-");
                header.Add(listDataInfo[2].Min.ToString("N2"));
                writer.WriteRow(header);

                // Closing here flushes the writer on success, and the catch block below closes it
                // on failure. Errors are logged only and are not passed to the caller.
                if (writer != null)
                {
                    writer.Close(); writer.Dispose(); writer = null;
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                if (writer != null)
                {
                    writer.Close(); writer.Dispose(); writer = null;
                }
            }

        }

        /// <summary>
        /// Gives focus back to the main window as soon as this window opens, so keyboard input
        /// stays there.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}

		/// <summary>
		/// Any click release on this window returns focus to the main window in the same way.
		/// </summary>
		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}

        /// <summary>
        /// Stops the timer if one is set and drops the reference, so calling this again does
        /// nothing.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// Leaves minimizing to MeasureHelper and passes the screen type, so it knows which window
        /// slot to act on.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(typeScreen);
        }

    }
}
