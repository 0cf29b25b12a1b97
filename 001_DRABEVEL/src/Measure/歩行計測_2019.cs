/*
 * Measures walking steps from tracked body joints. CalculateNewValues follows the depth difference
 * between the right and left foot spheres frame by frame. Each time the leading foot changes, it
 * registers a left or right step in stepsHelper and updates running per-side averages in
 * listDataInfo, which WriteInfo_Thread displays. Live windows (typeScreen 0) get frames through
 * UpdateInfo and Paint, which also start and stop recording by distance. Player windows (1 and 2)
 * replay the saved frame range in GetAllInfo, then write chart, spine-angle and score files
 * through RecordMaxScore, and Reset clears all detection state before replaying again.
 */
using Microsoft.Kinect;
using OpenTK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DRABEVEL;
using DRABEVEL.Chart;
using DRABEVEL.CourseResult;

namespace DRABEVEL.Measure
{
	/// <summary>
	/// 歩行計測_2019.xaml 的互動邏輯
	/// </summary>
	/// 
	public partial class 歩行計測_2019 : Window, MeasureControl
	{
		/// <summary>
		/// Time position of the first frame replayed by GetAllInfo; it stays at zero in live mode
		/// because GetAllInfo returns before reading anything there.
		/// </summary>
		private TimeSpan startTime = TimeSpan.Zero;
		public TimeSpan StartTime { get { return startTime; } }

		/// <summary>
		/// Time position of the last replayed frame, set only when that frame lies inside the file
		/// and differs from the first one, so a one-frame range leaves it unset.
		/// </summary>
		private TimeSpan endTime;
		public TimeSpan EndTime { get { return endTime; } }

		private MeasureControlType measureType;
		public MeasureControlType MeasureType { get { return measureType; } }

		//Is movable window
		public bool IsMovable { get; set; }

		/// <summary>
		/// Becomes true once a player window has replayed and scored its recording, both at
		/// construction and again after every Reset; live windows never set it.
		/// </summary>
		private bool isAnalized = false;
		public bool IsAnalized { get { return isAnalized; } }

		/// <summary>
		/// Data source selector used by every branch of this class: 0 is the live view, 1 and 2 are
		/// the first and second player.
		/// </summary>
		internal byte typeScreen = 0;

		/// <summary>
		/// Latch for the auto-stop test in UpdateInfo. Once a stop condition is met it stays set,
		/// so only one stop timer is ever created per recording; only Reset clears it.
		/// </summary>
		private bool AutoStop = false;

		private string windowsTitle;
		public string WindowsTitle
		{
			get { return windowsTitle; }
			set
			{
				windowsTitle = value;
				// Invoke is synchronous, so the setter returns only after the title box shows the
				// new text and can be used from a non-UI thread; the field is written first so the
				// getter already returns the new value.
				this.txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
				{
					this.txtTitle.Text = windowsTitle;
				}));
			}
		}

		/// <summary>
		/// Detection phase counter for CalculateNewValues: 0 before the first accepted frame, 1
		/// while waiting for the first clear change of the foot depth difference, 2 while steps are
		/// being tracked. Within this class it is never raised above 2, and Reset puts it back to
		/// 0.
		/// </summary>
		internal int initial;
		/// <summary>
		/// Set by WriteInfo_Thread to the very DataInfo objects held in listDataInfo[2] and [3];
		/// DataInfo is a class, so these follow every later update instead of keeping a snapshot.
		/// </summary>
		internal DataInfo averageLeft;
		internal DataInfo averageRight;

		/// <summary>
		/// Largest vertical distance seen from sphere 3 down to the stepping foot at step
		/// registration. Positions are in tenths of a metre (they are divided by 10 into metres
		/// elsewhere), so multiplying by 10 gives centimetres.
		/// </summary>
		private double ankleBaseToHead_cm = 0;
		public double AnkleToHead_cm { get { return ankleBaseToHead_cm; } }
		/// <summary>
		/// Detection rule set read by CalculateNewValues, with values 1, 2 or 3. The constructor
		/// maps its presets 4 and 5 onto 2.
		/// </summary>
		private byte version = 1;

		private DateTime frameTime = DateTime.MinValue;
		/// <summary>
		/// Side whose step is expected next. It is ND until the first clear change of the foot
		/// depth difference, and again after Reset.
		/// </summary>
		private SideType currentMove = SideType.ND;
		/// <summary>
		/// Handshake between Paint and UpdateInfo. Paint clears it, so the following UpdateInfo
		/// call skips its calculation once and only sets the flag back.
		/// </summary>
		internal bool updateInfo = true;
		/// <summary>
		/// Timestamp of the frame being processed, copied into every snapshot. Differences between
		/// two steps' timestamps give the speed, so player frames must carry real time positions.
		/// </summary>
		private DateTime frameTime_CurrentControl = DateTime.MinValue;

		/// <summary>
		/// Running extremes of the foot depth difference since the last registered step. The
		/// sentinels -1000 and 1000 guarantee that the next frame's value replaces them at once.
		/// </summary>
		private double difPiesMax = -1000;
		private double difPiesMin = 1000;
		/// <summary>
		/// Four slots in a fixed order: 0 current left, 1 current right, 2 average left, 3 average
		/// right. Every calculation, display and file writer addresses them by these indices.
		/// </summary>
		List<DataInfo> listDataInfo = new List<DataInfo>();
		/// <summary>
		/// Ordered list of registered steps. Drawing, the on-screen table, the clipboard, both CSV
		/// files, the charts and the frame marks all read from it.
		/// </summary>
		internal _3D_Steps stepsHelper = new _3D_Steps();
		/// <summary>
		/// numLeftStep and numRightStep count every registered step of a side. The _ToShow and
		/// _Speed counts cover only steps that had a previous step and so fed the averages.
		/// </summary>
		private long numRightStep, numLeftStep, numRightStep_ToShow, numLeftStep_ToShow, numStep;
		private long numRightStep_Speed, numLeftStep_Speed;
		/// <summary>
		/// Sums of the per-step values that fed each side's averages; dividing by the matching
		/// counter gives listDataInfo[2] and [3].
		/// </summary>
		private double leftSeparationSumaTotal;
		private double leftStrideLengthSumaTotal;
		private double leftSpeedSumaTotal;
		private double rightSeparationSumaTotal;
		private double rightStrideLengthSumaTotal;
		private double rightSpeedSumaTotal;
		#region Spine Angle Record
		/// <summary>
		/// Extremes of the two spine angles across accepted frames, each with the frame where it
		/// was reached. Index 1 of GetEulerAngle3 feeds Front and Back, index 0 feeds Left and
		/// Right. All four restart at the first accepted frame after a Reset.
		/// </summary>
		private double SpineBase_FrontMax_Angle = 0;
		private long SpineBase_FrontMax_Frame = 0;
		private double SpineBase_BackMax_Angle = 0;
		private long SpineBase_BackMax_Frame = 0;
		private double SpineBase_LeftMax_Angle = 0;
		private long SpineBase_LeftMax_Frame = 0;
		private double SpineBase_RightMax_Angle = 0;
		private long SpineBase_RightMax_Frame = 0;
		#endregion
		/// <summary>
		/// Snapshot of one frame: both foot positions, sphere 0 position, time, frame number and
		/// spine angles. It serves both as a live peak candidate and as the registered copy of a
		/// step.
		/// </summary>
		private class PicoInfo
		{
			public Vector3 positionR;
			public Vector3 positionL;
			public Vector3 positionCoccyx;
			public DateTime time = DateTime.MinValue;
			public long numFrame;
			public double spine_FrontAngle, spine_SideAngle;
			/// <summary>
			/// Copies every field of the given snapshot. OpenTK Vector3 is a struct, so the
			/// positions are copied by value and later changes to the source do not reach this one.
			/// </summary>
			public void Set(PicoInfo picoInfo)
			{
				this.positionR = picoInfo.positionR;
				this.positionL = picoInfo.positionL;
				this.positionCoccyx = picoInfo.positionCoccyx;
				this.time = picoInfo.time;
				this.numFrame = picoInfo.numFrame;
				this.spine_FrontAngle = picoInfo.spine_FrontAngle;
				this.spine_SideAngle = picoInfo.spine_SideAngle;
			}
		}
		/// <summary>
		/// Stride length and separation in metres and speed in metres per minute for one slot of
		/// listDataInfo; the name is a localised label built in InitializeClass.
		/// </summary>
		internal class DataInfo
		{
			public double StrideLength;
			public double Separation;
			public double Speed;
			private string name = "";
			public string Name { get { return name; } }
			public DataInfo(string name)
			{
				this.name = name;
			}
		}
		/// <summary>
		/// Provisório
		/// </summary>
		private double difPiesAnterior = 0;
		/// <summary>
		/// Depth difference captured at the start of the current rise or fall in
		/// CalculateNewValuesV2. Zero means not yet captured, and each direction clears the other
		/// side's value.
		/// </summary>
		private double difFoot_CheckR = 0;
		private double difFoot_CheckL = 0;
		/// <summary>
		/// Set when version 3 registers a candidate early in CalculateNewValues, and cleared again
		/// when the step itself is added.
		/// </summary>
		private bool picoMax_Registred_Flag = false;
		private bool picoMin_Registred_Flag = false;
		/// <summary>
		/// Live candidates for the next left step (picoMax, at the largest difference) and right
		/// step (picoMin, at the smallest). They are overwritten frame by frame until a step is
		/// registered.
		/// </summary>
		private PicoInfo picoMax = new PicoInfo();
		private PicoInfo picoMin = new PicoInfo();
		/// <summary>
		/// Copies of the candidates taken at registration. The opposite side's copy supplies the
		/// starting foot for the next stride and the starting point and time for the next speed.
		/// </summary>
		private PicoInfo picoMax_Registred = new PicoInfo();
		private PicoInfo picoMin_Registred = new PicoInfo();
		//Otros
		private enum SideType : int
		{
			LEFT = 0,
			RIGHT = 1,
			/// <summary>
			/// Neither side chosen yet.
			/// </summary>
			ND = 2
		}
		//Salvar los pisos
		private PicoInfo oPicoInfo_R_InitialContact = null;
		/// <summary>
		/// Pending snapshots for CalculateNewValuesV2. Each side holds up to three frames (initial
		/// contact, opposite toe-off, heel rise), which are attached to that side's next step and
		/// then set to null.
		/// </summary>
		private PicoInfo oPicoInfo_R_OppositeToeOff = null;
		private PicoInfo oPicoInfo_R_HeelRise = null;
		private PicoInfo oPicoInfo_L_InitialContact = null;
		private PicoInfo oPicoInfo_L_OppositeToeOff = null;
		private PicoInfo oPicoInfo_L_HeelRise = null;

		/// <summary>
		/// Counts every call to CalculateNewValues, rejected frames included; Reset sets it back to
		/// 0.
		/// </summary>
		private int numTimes = 0;
		//Comportamiento al arrancar
		private bool initialFromStop = false;
		/// <summary>
		/// Set in CalculateNewValuesV2 when the walk started from level feet and the first side
		/// switch happens. It lets that side register a first step although no opposite step exists
		/// yet.
		/// </summary>
		private bool initialFromStop_R = false;
		private bool initialFromStop_L = false;
		/// <summary>
		/// Set once the first step from a standstill is registered in phase 1 of
		/// CalculateNewValues; Reset clears it.
		/// </summary>
		private bool firstInitialFromStop = false;
		/// <summary>
		/// Caller's choice whether a live recording may stop itself; UpdateInfo checks it before
		/// any auto-stop test.
		/// </summary>
		private bool isAutoStop = true;
		/// <summary>
		/// Auto-stop rule. Version 1 stops when sphere 0 is within 15 units and both feet are
		/// untracked; version 2 stops as soon as sphere 1 is within 10 units.
		/// </summary>
		private byte autoStopVersion = 1;
		/// <summary>
		/// Sphere 0 position at the first accepted frame in CalculateNewValuesV2. Its depth is the
		/// reference for ending the warm-up.
		/// </summary>
		private Vector3 vector3_initialCoccyx;
		//Bone_Width temporal change
		private int boneWidth_backUp = 800;
		/// <summary>
		/// Global bone width settings saved by the version 5 constructor. Window_Closing puts them
		/// back only when isMeasureParameterChanged is set.
		/// </summary>
		private bool boneWidthActivated_backUp = true;
		/// <summary>
		/// When set, the live window starts recording by itself once sphere 0 reaches a depth of 30
		/// or more. It is cleared after firing, so it acts once.
		/// </summary>
		private bool isSpecialAutoStart = false;
		/// <summary>
		/// Marks that the constructor changed the global bone width for this live window and the
		/// backed-up values must be restored on closing.
		/// </summary>
		private bool isMeasureParameterChanged = false;
		//Paso recto al iniciar
		private long stepStright_R;
		/// <summary>
		/// Frame of the latest stretched-foot detection for each side in CalculateNewValues. The
		/// value current at registration is appended to stepStright_List.
		/// </summary>
		private long stepStright_L;
		//Paso recto del IsAnalized
		private List<long> stepStright_List = new List<long>();
		/// <summary>
		/// Sign of the foot depth difference (1 or -1) when a side first becomes active in
		/// CalculateNewValuesV2. It returns to 0 once the sign flips and the opposite heel-rise
		/// snapshot is taken.
		/// </summary>
		private int startSign = 0;
		/// <summary>
		/// Recording folder of the player, filled by GetAllInfo; it stays empty in live mode, which
		/// guards the file work in btnReset_Click.
		/// </summary>
		private string openFileName = "";
		/// <summary>
		/// First and last frame indices replayed by GetAllInfo. They come from FileState.info when
		/// both values are non-negative, otherwise from 0 to the file's frame count.
		/// GenerateChartInfo and the suggested CSV name reuse them.
		/// </summary>
		private long init_frame;
		private long end_Frame;
		//Corregir el giro Chart1
		private double CorrectRotationChart1_AngleRadian = 0;
		/// <summary>
		/// Set for constructor versions 4 and 5. Frames whose sphere 0 depth exceeds 40 are then
		/// ignored by CalculateNewValues and by GenerateChartInfo.
		/// </summary>
		private bool lessThan4m = false;
		/// <summary>
		/// Set for version 5. After an auto-start it arms BodyFile_SendNoBodyDetected, so losing
		/// the body stops the recording.
		/// </summary>
		private bool stopIfNoBodyDetected = false;
		/// <summary>
		/// No Guardar esta info
		/// </summary>
		private Series serieKneeLeft_Correction = new Series();
		/// <summary>
		/// Knee and step-position series kept in rotated and unrotated form; SaveChartInfo writes
		/// the first set and SaveChartInfo_NotRotate the second.
		/// </summary>
		private Series serieKneeRight_Correction = new Series();
		private Series serieKneeLeft_NotCorrection = new Series();
		private Series serieKneeRight_NotCorrection = new Series();
		private Series serieKneeLeftToSpineDistant = new Series();
		private Series serieKneeRightToSpineDistant = new Series();
		private Series serieLeft_Position_Correction = new Series();
		private Series serieRight_Position_Correction = new Series();
		private Series serieLeft_Position_NotCorrection = new Series();
		private Series serieRight_Position_NotCorrection = new Series();
		private Series serieKneeLeft_HipFootLine_Distant = new Series();
		private Series serieKneeRight_HipFootLine_Distant = new Series();
		/// <summary>
		/// El que guarda el grafico
		/// </summary>
		private Series serieCoxisMove = new Series();
		/// <summary>
		/// Spine base path, its rotated copy and its height; serie holds the foot depth difference
		/// per frame, and serieLeft and serieRight hold the step points.
		/// </summary>
		private Series serieCoxisMove_Correction = new Series();
		private Series serieCoxisMove2 = new Series();
		private Series serie = new Series();
		private Series serieLeft = new Series();
		private Series serieRight = new Series();
		private Series serieSpineFrontView = new Series();
		private Series serieSpineSideView = new Series();
		/// <summary>
		/// Depth differences between knee and hip and between knee and ankle per frame; they are
		/// saved in both chart files but not drawn by btnChart_Click.
		/// </summary>
		private Series serieHip_KneeZDiference_Rigt = new Series();
		private Series serieAnkle_KneeZDiference_Rigt = new Series();
		private Series serieHip_KneeZDiference_Left = new Series();
		private Series serieAnkle_KneeZDiference_Left = new Series();
		/// <summary>
		/// Frame index of each point added to the per-frame series, in the same order; it is saved
		/// last in both chart files.
		/// </summary>
		private List<long> chartFrameReference = new List<long>();
		/// <summary>
		/// Pending auto-stop timer, or null when none is scheduled.
		/// </summary>
		private DispatcherTimer automaticStop_Timer;

		/// <summary>
		/// Versions 4 and 5 are presets over the step rules of version 2. Version 4 adds auto-stop
		/// version 2 and the 40-unit depth limit. Version 5 adds the depth limit and the no-body
		/// stop, and for a live window a temporary bone width of 100 that Window_Closing restores.
		/// Any other value is used as given.
		/// </summary>
		public 歩行計測_2019(string title, byte typeScreen, bool isAutoStop, bool isSpecialAutoStart, byte version = 1)
		{
			if (version == 4)
			{
				this.version = 2;
				this.autoStopVersion = 2;
				this.lessThan4m = true;
			}
			else if (version == 5)
			{
				this.version = 2;
				// Back up the global values before anything changes them, so Window_Closing can
				// put them back.
				this.boneWidth_backUp = MainWindow.Bone_Widht;
				this.boneWidthActivated_backUp = MainWindow.Bone_Widht_Widht_Active;
				if (typeScreen == 0)
				{
					// Only the live window changes the global bone width; players keep the backup
					// but never restore it because the flag stays false.
					this.isMeasureParameterChanged = true;
					MainWindow.Bone_Widht = 100;
					MainWindow.Bone_Widht_Widht_Active = true;
				}
				this.lessThan4m = true;
				this.stopIfNoBodyDetected = true;
			}
			else
			{
				this.version = version;
			}

			// InitializeComponent must come before InitializeClass, which reads and writes the
			// named controls.
			InitializeComponent();

			this.isAutoStop = isAutoStop;
			this.isSpecialAutoStart = isSpecialAutoStart;
			// Players show every frame while this window is open; btnClose_Click turns it off
			// again.
			WorkSapace_PlayerControl.FullFramePlay = true;

			InitializeClass(title, typeScreen);
		}

		/// <summary>
		/// One-shot handler: it unsubscribes itself first, then cancels any pending auto-stop so
		/// the record button is not pressed a second time. It stops only a recording that is still
		/// running.
		/// </summary>
		private void BodyFile_SendNoBodyDetected()
		{
			BodyFile.SendNoBodyDetected -= BodyFile_SendNoBodyDetected;
			if (this.automaticStop_Timer != null)
			{
				this.automaticStop_Timer.Stop();
				this.automaticStop_Timer = null;
			}

			if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
			{
				WorkSpace.StopRecord_CaseFlag = true;
				WorkSpace.workSpace_RecordControl2.btRecPress();
			}
		}

		/// <summary>
		/// Inicialización de las clases o variables comunes en los todos los constructores
		/// </summary>
		/// <param name="title"></param>
		/// <param name="typeScreen"></param>
		private void InitializeClass(string title, byte typeScreen)
		{
			// The mark button toggles a frame mark at every step frame through
			// AddFrameMark_All_sendActivated.
			this.addFrameMark_All.sendActivated += new DRABEVEL.Component.MarkButton.Activated(AddFrameMark_All_sendActivated);
			//
			this.typeScreen = typeScreen;
			// Live mode hides the marks and disables CSV and chart, which both read a recorded
			// file; players take their title from the file being played.
			switch (typeScreen)
			{
				case 0:
					this.addFrameMark_All.Visibility = Visibility.Collapsed;
					this.txtTitle.Text = "LIVE " + title;
					this.btnCSV.IsEnabled = false;
					this.btnChart.IsEnabled = false;
					// SpineBase tracking goes to view 2 when player 1 exists, otherwise to view 1.
					if (WorkSpace.workSpace_playerControl1 != null)
					{
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
					}
					else
					{
						((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
					}
					break;
				case 1:
					this.txtTitle.Text = WorkSpace.playFileName1 + ' ' + title;
					break;
				case 2:
					this.txtTitle.Text = WorkSpace.playFileName2 + ' ' + title;
					break;
			}
			windowsTitle = this.txtTitle.Text;
			viewCurrentLeft.Active = true;
			viewCurrentRight.Active = true;
			//
			listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_Walking_Current").ToString() + "_" + Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString()));
			listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_Walking_Current").ToString() + "_" + Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString()));
			listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + "_" + Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString()));
			listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + "_" + Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString()));
			//
			if (typeScreen != 0)
			{
				// Replays the recording first. The course-result adjustment below needs the first
				// step's frame, and the table and files need the steps.
				GetAllInfo();

				var xmlWalkSettingReader = new XmlWalkSettingReader();
                // Course-result mode may move the start frame once: only while no start has been
                // saved and no course-result control file exists yet.
                if (CourseResultHelper.MODO_COURSE_RESULT && xmlWalkSettingReader.XmlInfo != null)
				{
					var fileStateSave = new FileStateSave(this.openFileName + @"\FileState.info");
					if ((fileStateSave.fileStateInfo.Start_Frame <= 0) && 
						(!File.Exists(Path.Combine(CourseResultHelper.GetMeasurementDataFolder(), "CourseResultControlInfo.info"))))
					{
						var controller = typeScreen == 1 ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;
						// New start is the player's start, or the first step's frame when the
						// first step is omitted, plus OmitFrames, clamped to 0..endFrame. For
						// example, start 0, first step at 45, OmitFrames 10 and endFrame 300 give
						// 55.
						double value = controller.startFrame;
						if (xmlWalkSettingReader.XmlInfo.OmitFirstStep && 1 <= this.stepsHelper.Count)
						{
							value = this.stepsHelper.Get(0).numFrame;
						}
						value = Math.Min(Math.Max(value + xmlWalkSettingReader.XmlInfo.OmitFrames, 0d), controller.endFrame);
						// Only when the start actually moved: persist the new range, then Reset,
						// which replays from the new start because GetAllInfo reads
						// FileState.info.
						if (value != controller.startFrame)
						{
							controller.startFrame = (long)value;

							fileStateSave.fileStateInfo.Start_Frame = (long)value;
							fileStateSave.fileStateInfo.End_Frame = (long)controller.endFrame;
							fileStateSave.Save();

							this.Reset();
						}
						// Optional marks at every step frame once the final steps are known.
						if (xmlWalkSettingReader.XmlInfo.StepFrameMark)
						{
							AddFrameMark_All_sendActivated(true);
						}
					}
				}

				// Fill the table, then write chart and score files into the recording folder.
				WriteInfo_Thread();

                RecordMaxScore(openFileName);
				// The mark button shows as active only if every step frame already carries a mark
				// on the player.
				if (FrameMark_Check())
				{
					this.addFrameMark_All.Active = true;
				}
				isAnalized = true;
			}
			else
            {
                // While a course is running, the live window cannot be closed with its button.
                if (CourseExecuteHelper.courseExecuteActive)
                {
                    this.btnClose.IsEnabled = false;
                }
            }
		}
		//Marque de la trame
		private void AddFrameMark_All_sendActivated(bool active)
		{
			// Only players have frame marks. Adds or removes one mark for each registered step
			// frame on the player this window belongs to.
			if (this.typeScreen == 0)
			{
				return;
			}
			WorkSapace_PlayerControl playerControl = typeScreen == 1 ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;
			if (active)
			{
				for (int i = 0; i < stepsHelper.Count; i++)
				{
					playerControl.FrameMark_Add(stepsHelper.Get(i).numFrame);
				}
			}
			else
			{
				for (int i = 0; i < stepsHelper.Count; i++)
				{
					playerControl.FrameMark_Delete(stepsHelper.Get(i).numFrame);
				}
			}
		}
		private bool FrameMark_Check()
		{
			// Returns true only when the player's mark list contains every step frame. It returns
			// false in live mode, with no steps, or when the player has no list.
			if (this.typeScreen == 0 || this.stepsHelper.Count == 0)
			{
				return false;
			}
			WorkSapace_PlayerControl playerControl = typeScreen == 1 ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;
			var listMarks = playerControl.FrameMark_GetList();
			if (listMarks == null)
			{
				return false;
			}
			for (int i = 0; i < stepsHelper.Count; i++)
			{
				if (!listMarks.Exists(x => x == stepsHelper.Get(i).numFrame))
				{
					return false;
				}
			}
			return true;
		}
		// Se activa de forma externa SOLO en ciertos casos
		public void ForceUpdateFlag()
		{
			// Re-arms UpdateInfo, so its next call calculates even if Paint has just run.
			updateInfo = true;
		}
		public void UpdateInfo(SpheresList sphereList)
		{
			// Per-frame entry for the live view. The calculation runs only for typeScreen 0 while
			// updateInfo is set, but the auto-start and auto-stop checks below run on every call.
			if (updateInfo)
			{
				if (typeScreen == 0)
				{
					if (CalculateNewValues(sphereList))
					{
						// Within this class initial never exceeds 2, so tracking is re-added on
						// every accepted frame.
						if (initial < 3)
						{
							switch (typeScreen)
							{
								case 1:
									((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
									break;
								case 2:
									((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
									break;
								case 0:
									if (WorkSpace.workSpace_playerControl1 != null)
									{
										((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
									}
									else
									{
										((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
									}
									break;
							}
						}
						// Pushes the current tracked points to the 3D view.
						OpenTK_Body.Charge_NewTrackingValues(typeScreen);
					}
					// The table is refreshed even when the frame was rejected.
					WriteInfo_Thread();
				}
			}
			else
			{
				updateInfo = true;
			}
			// Auto-start during a course or training, in live view: once sphere 0 is at depth 30
			// or more, recording starts and the flag is cleared so this fires once.
			if (isSpecialAutoStart && typeScreen == 0)
            {
                if ((CourseExecuteHelper.courseExecuteActive) || (WorkSpace.trainingMode))
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.LIVE)
                    {
                        if ((sphereList != null) && (sphereList.Count > 0))
                        {
                            // A frame without spheres never triggers the start.
                            if (sphereList.GetPositionSphere(0).Z >= 30f)
                            {
                                if (this.stopIfNoBodyDetected)
                                {
                                    // The no-body stop is armed only here, after the auto-start;
                                    // its handler removes itself when it runs.
                                    BodyFile.SendNoBodyDetected += BodyFile_SendNoBodyDetected;
                                }
                                isSpecialAutoStart = false;
                                WorkSpace.workSpace_RecordControl2.btRecPress();
                            }
                        }
                    }
                }
            }
            // Auto-stop during a course or training while recording. It latches AutoStop and
            // leaves the actual stop to a timer on the main window's dispatcher.
            if (!AutoStop && typeScreen == 0)
            {
                if (CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop)
                    {
                        if (autoStopVersion == 1)
                        {
                            // Version 1: sphere 0 within 15 units and both foot spheres untracked.
                            if (sphereList.GetPositionSphere(0).Z <= 15)
                            {
                                if (sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking &&
                                    sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking)
                                {
                                    AutoStop = true;
                                    // The null check keeps a second timer from being made.
                                    // AutomaticStop_Timer_Tick presses the record button on its
                                    // first tick, about 10 ms after creation.
                                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                   {
                                       if (this.automaticStop_Timer == null)
                                       {
                                           this.automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                                           this.automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(10);
                                           this.automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                           this.automaticStop_Timer.Start();
                                       }
                                   }));
                                }
                            }
                        }
                        else
                        {
                            // Version 2 needs only sphere 1 within 10 units; foot tracking is not
                            // checked.
                            if (sphereList.GetPositionSphere(1).Z <= 10)
                            {
                                AutoStop = true;
                                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                               {
                                   if (this.automaticStop_Timer == null)
                                   {
                                       this.automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                                       this.automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(10);
                                       this.automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                       this.automaticStop_Timer.Start();
                                   }
                               }));
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Funciones para displayar los datos en el control de la ventana para la traza en 3D
		/// </summary>
		/// <param name="angleX"></param>
		/// <param name="angleY"></param>
		/// <param name="resolution_w"></param>
		/// <param name="resolution_h"></param>
		public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
		{
			// In live mode Paint runs the same calculation as UpdateInfo before drawing, then
			// clears updateInfo so the next UpdateInfo call does not process the frame again. In
			// player mode it only draws the steps already found.
			if (typeScreen == 0)
			{
				if (CalculateNewValues(sphereList))
				{
					if (initial < 3)
					{
						switch (typeScreen)
						{
							case 1:
								((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
								break;
							case 2:
								((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
								break;
							case 0:
								if (WorkSpace.workSpace_playerControl1 != null)
								{
									((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
								}
								else
								{
									((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
								}
								break;
						}
					}
				}
				// Draws only the sides whose view toggles are active.
				stepsHelper.Draw(this.viewCurrentLeft.Active, this.viewCurrentRight.Active);
				WriteInfo_Thread();
			}
			else
			{
				stepsHelper.Draw(this.viewCurrentLeft.Active, this.viewCurrentRight.Active);
			}
			updateInfo = false;
		}
		/// <summary>
		/// Funciones para displayar los datos en el control de la ventana para la traza en 2D
		/// </summary>
		/// <param name="dc"></param>
		public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
		{

		}

		public long GetFrame_StepStright(int index)
		{
			// Returns the frame stored at index in stepStright_List, or 0 when the index is past
			// the end.
			if (stepStright_List.Count > index)
			{
				return stepStright_List[index];
			}
			return 0;
		}

		/// <summary>
		/// Alternative step detector driven by direction changes of the foot depth difference.
		/// After a warm-up, a fall of 0.5 from the start of the fall switches to RIGHT and a rise
		/// of 0.5 switches to LEFT. Each side then registers a step from its best pending snapshot
		/// and attaches all of them. It returns false when feet or knees are not tracked well
		/// enough.
		/// </summary>
		internal bool CalculateNewValuesV2(SpheresList sphereList, long numFrame = -1, DateTime? timeFrame = null)
		{
			// Without explicit values, time and frame come from the live clock or the player, as
			// GetTime and GetFrame choose.
			DateTime _timeFrame = timeFrame == null ? GetTime() : timeFrame.Value;
			long _numFrame = numFrame > -1 ? numFrame : GetFrame();
			this.frameTime_CurrentControl = _timeFrame;
			numFrame = _numFrame;

			// Rejects the frame if both feet are untracked, if either foot is untracked while
			// sphere 0 is closer than 15, or if a foot and its knee are both untracked. && binds
			// tighter than ||, so the last part reads as two separate pairs.
			if ((sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking &&
				sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking) ||
				((sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking ||
				sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking) && sphereList.GetPositionSphere(0).Z < 15) ||
				(sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking &&
				sphereList.GetJointTrakingState(13) != SpheresList.Sphere.JointTrackingState.Tracking ||
				sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking &&
				sphereList.GetJointTrakingState(17) != SpheresList.Sphere.JointTrackingState.Tracking))
			{
				//No è detectata la foot ou la colonna vertebrale, se va!
				return false;
			}
			//Muestra informaciones extras
			double difPies = sphereList.GetPositionSphere(18).Z - sphereList.GetPositionSphere(14).Z;
			// difPies (computed above) is sphere 18's depth minus sphere 14's, positive when the
			// right foot has the larger Z. Two of the spine angles are then tracked as extremes.
			double[] EulerAngle3 = sphereList.GetEulerAngle3(0, 20, 0, 0, 1280, 720, true, true, true, true, false, false, false, false);
			// Spine Angle Análisis
			if (initial < 1)
			{
				//Reinicia los valores
				this.SpineBase_BackMax_Angle = EulerAngle3[1];
				this.SpineBase_BackMax_Frame = numFrame;
				this.SpineBase_FrontMax_Angle = EulerAngle3[1];
				this.SpineBase_FrontMax_Frame = numFrame;
				this.SpineBase_LeftMax_Angle = EulerAngle3[0];
				this.SpineBase_LeftMax_Frame = numFrame;
				this.SpineBase_RightMax_Angle = EulerAngle3[0];
				this.SpineBase_RightMax_Frame = numFrame;
			}
			else
			{
				// Back keeps the smallest index-1 angle and Front the largest; Left keeps the
				// smallest index-0 angle and Right the largest, each with the frame where it
				// happened.
				if (this.SpineBase_BackMax_Angle > EulerAngle3[1])
				{
					this.SpineBase_BackMax_Angle = EulerAngle3[1];
					this.SpineBase_BackMax_Frame = numFrame;
				}
				if (this.SpineBase_FrontMax_Angle < EulerAngle3[1])
				{
					this.SpineBase_FrontMax_Angle = EulerAngle3[1];
					this.SpineBase_FrontMax_Frame = numFrame;
				}
				if (this.SpineBase_LeftMax_Angle > EulerAngle3[0])
				{
					this.SpineBase_LeftMax_Angle = EulerAngle3[0];
					this.SpineBase_LeftMax_Frame = numFrame;
				}
				if (this.SpineBase_RightMax_Angle < EulerAngle3[0])
				{
					this.SpineBase_RightMax_Angle = EulerAngle3[0];
					this.SpineBase_RightMax_Frame = numFrame;
				}
			}
			//Spine Angle Fin

			if (initial < 1)
			{
				// First accepted frame: remember sphere 0 and, if the feet are level within 0.4,
				// treat the walk as starting from a stop. In that case both heel-rise snapshots
				// are taken at this frame.
				initial++;
				vector3_initialCoccyx = sphereList.GetPositionSphere(0);
				if (difPies < 0.4 && difPies > -0.4)
				{
					//Al arrancar
					initialFromStop = true;
					//Registros as previous
					oPicoInfo_R_HeelRise = new PicoInfo();
					oPicoInfo_R_HeelRise.numFrame = numFrame;
					oPicoInfo_R_HeelRise.time = this.frameTime_CurrentControl;
					oPicoInfo_R_HeelRise.positionR = sphereList.GetPositionSphere(18);
					oPicoInfo_R_HeelRise.positionL = sphereList.GetPositionSphere(14);
					oPicoInfo_R_HeelRise.positionCoccyx = sphereList.GetPositionSphere(0);
					//
					oPicoInfo_L_HeelRise = new PicoInfo();
					oPicoInfo_L_HeelRise.numFrame = numFrame;
					oPicoInfo_L_HeelRise.time = this.frameTime_CurrentControl;
					oPicoInfo_L_HeelRise.positionR = sphereList.GetPositionSphere(18);
					oPicoInfo_L_HeelRise.positionL = sphereList.GetPositionSphere(14);
					oPicoInfo_L_HeelRise.positionCoccyx = sphereList.GetPositionSphere(0);

				}
				// Baseline for the direction checks from the next frame on.
				difPiesAnterior = difPies;
			}
			if (initial > 1)
			{
				// Falling difference: capture the value at the start of the fall unless RIGHT is
				// already active, and switch to RIGHT once it has dropped by 0.5 or more. Example:
				// captured 1.2, then a frame at 0.7 satisfies 1.2 - 0.5 >= 0.7.
				if (difPiesAnterior > difPies)
				{
					if (currentMove != SideType.RIGHT && difFoot_CheckL == 0)
					{
						difFoot_CheckL = difPies;
					}
					if (difFoot_CheckL - 0.5 >= difPies)
					{
						//Cambio de foot
						currentMove = SideType.RIGHT;
						if (initialFromStop)
						{
							initialFromStop_L = true;
						}
						// Restarts the maximum, so the right initial-contact search begins with
						// the next frame.
						difPiesMax = -1000;
					}
					difFoot_CheckR = 0;
				}
				// Rising difference, mirrored: capture at the start of the rise and switch to LEFT
				// after a gain of 0.5 or more.
				if (difPiesAnterior < difPies)
				{
					if (currentMove != SideType.LEFT && difFoot_CheckR == 0)
					{
						difFoot_CheckR = difPies;
					}
					if (difFoot_CheckR + 0.5 <= difPies)
					{
						//Cambio de foot
						currentMove = SideType.LEFT;
						if (initialFromStop)
						{
							initialFromStop_R = true;
						}
						difPiesMin = 1000;
					}
					difFoot_CheckL = 0;
				}
				// Here, unlike in CalculateNewValues, the previous value moves on every frame.
				difPiesAnterior = difPies;
			}
			else
			{
				// Warm-up: stays in phase 1 until sphere 0 has moved more than 0.5 in depth from
				// its first position. These frames are accepted but run no step logic.
				if (Math.Abs(vector3_initialCoccyx.Z - sphereList.GetPositionSphere(0).Z) > 0.5)
				{
					initial++;
				}
				return true;
			}

			if (currentMove == SideType.RIGHT)
			{
				// startSign records the sign of the difference the first time a side becomes
				// active.
				if (this.startSign == 0)
				{
					this.startSign = (difPies > 0) ? 1 : -1;
				}
				// If right is active first with no steps yet and a positive start sign, the left
				// side is allowed to register its first step later.
				if ((stepsHelper.Count == 0) && (!initialFromStop_R) && (this.startSign == 1))
				{
					//Bug cuando el que empieza el check es la foot right antes de la medida!
					initialFromStop_L = true;
				}
				// A right step needs the previous step to be left, or the start-from-stop flag,
				// plus at least one pending right snapshot. The snapshot is chosen in the order
				// heel rise, opposite toe-off, initial contact.
				if ((stepsHelper.Count > 0 && stepsHelper.Get(stepsHelper.Count - 1).side == _3D_Steps.Side.LEFT) || initialFromStop_R)
				{
					//Registros if right
					//Si es left tiene el R registrado
					//Si fue la primera vez!
					if (oPicoInfo_R_OppositeToeOff != null ||
						oPicoInfo_R_HeelRise != null ||
						oPicoInfo_R_InitialContact != null)
					{
						initialFromStop = false;
						initialFromStop_R = false;
						numRightStep++;
						PicoInfo picoInfo;
						if (oPicoInfo_R_HeelRise != null)
						{
							picoInfo = oPicoInfo_R_HeelRise;
						}
						else if (oPicoInfo_R_OppositeToeOff != null)
						{
							picoInfo = oPicoInfo_R_OppositeToeOff;
						}
						else
						{
							picoInfo = oPicoInfo_R_InitialContact;
						}
						// The first step of the walk has no previous step, so current and average
						// right values are zeroed.
						if (stepsHelper.Count == 0)
						{
							listDataInfo[1].StrideLength = 0;
							listDataInfo[1].Separation = 0;
							listDataInfo[1].Speed = 0;
							listDataInfo[3].StrideLength = 0;
							listDataInfo[3].Separation = 0;
							listDataInfo[3].Speed = 0;
						}
						else
						{
							// Stride is the depth from the previous step's foot to this right
							// foot; separation is this foot's X minus the previous X; both are
							// divided by 10 into metres.
							listDataInfo[1].StrideLength = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.Z - picoInfo.positionR.Z) / 10;
							listDataInfo[1].Separation = (float)(picoInfo.positionR.X - stepsHelper.Get(stepsHelper.Count - 1).position.X) / 10;
							double xx = _3D_geometric.CheckDistant(stepsHelper.Get(stepsHelper.Count - 1).positionCoccyx, picoInfo.positionCoccyx) / 10;
							// Speed is sphere 0's travel between the two steps over the minutes
							// between them. For example, 6 units in 0.5 s give 0.6 m / 0.00833 min
							// = 72 m/min.
							listDataInfo[1].Speed = xx / (picoInfo.time - stepsHelper.Get(stepsHelper.Count - 1).time).TotalMinutes;
							numRightStep_ToShow++;
							numRightStep_Speed++;
							rightStrideLengthSumaTotal += listDataInfo[1].StrideLength;
							// The right averages divide by numRightStep_ToShow, which counts only
							// steps that had a previous step.
							listDataInfo[3].StrideLength = rightStrideLengthSumaTotal / numRightStep_ToShow;
							rightSeparationSumaTotal += listDataInfo[1].Separation;
							listDataInfo[3].Separation = rightSeparationSumaTotal / numRightStep_ToShow;
							rightSpeedSumaTotal += listDataInfo[1].Speed;
							listDataInfo[3].Speed = rightSpeedSumaTotal / numRightStep_ToShow;
						}
						stepsHelper.Add(_3D_Steps.Side.RIGHT, picoInfo.time, picoInfo.positionR, listDataInfo[1].StrideLength,
							listDataInfo[1].Separation, listDataInfo[1].Speed, picoInfo.numFrame, picoInfo.positionCoccyx, picoInfo.spine_FrontAngle, picoInfo.spine_SideAngle);
						// Every pending right snapshot is attached to the new step through
						// Add_step_InitialContact, using its left position, and then cleared so it
						// cannot be attached twice.
						if (oPicoInfo_R_InitialContact != null)
						{
							stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
								new _3D_Steps.SubInfo()
								{
									time = oPicoInfo_R_InitialContact.time,
									numFrame = oPicoInfo_R_InitialContact.numFrame,
									position = oPicoInfo_R_InitialContact.positionL,
									positionCoccyx = oPicoInfo_R_InitialContact.positionCoccyx,
									spineBase_Front_Angle = oPicoInfo_R_InitialContact.spine_FrontAngle,
									spineBase_Side_Angle = oPicoInfo_R_InitialContact.spine_SideAngle
								});
							oPicoInfo_R_InitialContact = null;
						}
						if (oPicoInfo_R_OppositeToeOff != null)
						{
							stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
								new _3D_Steps.SubInfo()
								{
									time = oPicoInfo_R_OppositeToeOff.time,
									numFrame = oPicoInfo_R_OppositeToeOff.numFrame,
									position = oPicoInfo_R_OppositeToeOff.positionL,
									positionCoccyx = oPicoInfo_R_OppositeToeOff.positionCoccyx,
									spineBase_Front_Angle = oPicoInfo_R_OppositeToeOff.spine_FrontAngle,
									spineBase_Side_Angle = oPicoInfo_R_OppositeToeOff.spine_SideAngle
								});
							oPicoInfo_R_OppositeToeOff = null;
						}
						if (oPicoInfo_R_HeelRise != null)
						{
							stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
								new _3D_Steps.SubInfo()
								{
									time = oPicoInfo_R_HeelRise.time,
									numFrame = oPicoInfo_R_HeelRise.numFrame,
									position = oPicoInfo_R_HeelRise.positionL,
									positionCoccyx = oPicoInfo_R_HeelRise.positionCoccyx,
									spineBase_Front_Angle = oPicoInfo_R_HeelRise.spine_FrontAngle,
									spineBase_Side_Angle = oPicoInfo_R_HeelRise.spine_SideAngle
								});
							oPicoInfo_R_HeelRise = null;
						}
						//
						oPicoInfo_L_OppositeToeOff = new PicoInfo();
						oPicoInfo_L_OppositeToeOff.numFrame = numFrame;
						oPicoInfo_L_OppositeToeOff.time = this.frameTime_CurrentControl;
						oPicoInfo_L_OppositeToeOff.positionR = sphereList.GetPositionSphere(18);
						oPicoInfo_L_OppositeToeOff.positionL = sphereList.GetPositionSphere(14);
						oPicoInfo_L_OppositeToeOff.positionCoccyx = sphereList.GetPositionSphere(0);
					}
				}
				// When the difference turns negative after a positive start, take the left
				// heel-rise snapshot and clear startSign.
				if ((this.startSign == 1) && (difPies < 0))
				{
					this.startSign = 0;
					oPicoInfo_L_HeelRise = new PicoInfo();
					oPicoInfo_L_HeelRise.numFrame = numFrame;
					oPicoInfo_L_HeelRise.time = this.frameTime_CurrentControl;
					oPicoInfo_L_HeelRise.positionR = sphereList.GetPositionSphere(18);
					oPicoInfo_L_HeelRise.positionL = sphereList.GetPositionSphere(14);
					oPicoInfo_L_HeelRise.positionCoccyx = sphereList.GetPositionSphere(0);
				}
				//Registros if max
				if (difPiesMax < difPies)
				{
					difPiesMax = difPies;
					if (oPicoInfo_R_InitialContact == null)
					{
						//Se join al principio otra vez
						oPicoInfo_R_InitialContact = new PicoInfo();
					}
					oPicoInfo_R_InitialContact.numFrame = numFrame;
					oPicoInfo_R_InitialContact.time = this.frameTime_CurrentControl;
					oPicoInfo_R_InitialContact.positionR = sphereList.GetPositionSphere(18);
					oPicoInfo_R_InitialContact.positionL = sphereList.GetPositionSphere(14);
					oPicoInfo_R_InitialContact.positionCoccyx = sphereList.GetPositionSphere(0);
				}
			}
			if (currentMove == SideType.LEFT)
			{
				// Mirror of the right branch for the left side, with the start sign expected to be
				// negative.
				if (this.startSign == 0)
				{
					this.startSign = (difPies > 0) ? 1 : -1;
				}
				if ((stepsHelper.Count == 0) && (!initialFromStop_L) && (this.startSign == -1))
				{
					initialFromStop_R = true;
				}
				// A left step needs the previous step to be right, or the left start-from-stop
				// flag, plus a pending left snapshot.
				if ((stepsHelper.Count > 0 && stepsHelper.Get(stepsHelper.Count - 1).side == _3D_Steps.Side.RIGHT) || initialFromStop_L)
				{
					//Registros if left
					//Si era right tiene el left registrado
					//Si fue la primeiro volta!
					if (oPicoInfo_L_OppositeToeOff != null ||
						oPicoInfo_L_HeelRise != null ||
						oPicoInfo_L_InitialContact != null)
					{
						initialFromStop = false;
						initialFromStop_L = false;
						numLeftStep++;
						PicoInfo picoInfo;
						if (oPicoInfo_L_HeelRise != null)
						{
							picoInfo = oPicoInfo_L_HeelRise;
						}
						else if (oPicoInfo_L_OppositeToeOff != null)
						{
							picoInfo = oPicoInfo_L_OppositeToeOff;
						}
						else
						{
							picoInfo = oPicoInfo_L_InitialContact;
						}
						if (stepsHelper.Count == 0)
						{
							listDataInfo[0].StrideLength = 0;
							listDataInfo[0].Separation = 0;
							listDataInfo[0].Speed = 0;
							listDataInfo[2].StrideLength = 0;
							listDataInfo[2].Separation = 0;
							listDataInfo[2].Speed = 0;
						}
						else
						{
							listDataInfo[0].StrideLength = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.Z - picoInfo.positionL.Z) / 10;
							// Left separation is the previous X minus this X, the opposite order
							// from the right side.
							listDataInfo[0].Separation = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.X - picoInfo.positionL.X) / 10;
							double xx = _3D_geometric.CheckDistant(stepsHelper.Get(stepsHelper.Count - 1).positionCoccyx, picoInfo.positionCoccyx) / 10;
							listDataInfo[0].Speed = xx / (picoInfo.time - stepsHelper.Get(stepsHelper.Count - 1).time).TotalMinutes;
							numLeftStep_Speed++;
							numLeftStep_ToShow++;
							leftStrideLengthSumaTotal += listDataInfo[0].StrideLength;
							listDataInfo[2].StrideLength = leftStrideLengthSumaTotal / numLeftStep_ToShow;
							leftSeparationSumaTotal += listDataInfo[0].Separation;
							listDataInfo[2].Separation = leftSeparationSumaTotal / numLeftStep_ToShow;
							leftSpeedSumaTotal += listDataInfo[0].Speed;
							listDataInfo[2].Speed = leftSpeedSumaTotal / numLeftStep_ToShow;
						}
						stepsHelper.Add(_3D_Steps.Side.LEFT, picoInfo.time, picoInfo.positionL, listDataInfo[0].StrideLength,
							listDataInfo[0].Separation, listDataInfo[0].Speed, picoInfo.numFrame, picoInfo.positionCoccyx, picoInfo.spine_FrontAngle, picoInfo.spine_SideAngle);
						if (oPicoInfo_L_InitialContact != null)
						{
							stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
								new _3D_Steps.SubInfo()
								{
									time = oPicoInfo_L_InitialContact.time,
									numFrame = oPicoInfo_L_InitialContact.numFrame,
									position = oPicoInfo_L_InitialContact.positionL,
									positionCoccyx = oPicoInfo_L_InitialContact.positionCoccyx,
									spineBase_Front_Angle = oPicoInfo_L_InitialContact.spine_FrontAngle,
									spineBase_Side_Angle = oPicoInfo_L_InitialContact.spine_SideAngle
								});
							oPicoInfo_L_InitialContact = null;
						}
						if (oPicoInfo_L_OppositeToeOff != null)
						{
							stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
								new _3D_Steps.SubInfo()
								{
									time = oPicoInfo_L_OppositeToeOff.time,
									numFrame = oPicoInfo_L_OppositeToeOff.numFrame,
									position = oPicoInfo_L_OppositeToeOff.positionL,
									positionCoccyx = oPicoInfo_L_OppositeToeOff.positionCoccyx,
									spineBase_Front_Angle = oPicoInfo_L_OppositeToeOff.spine_FrontAngle,
									spineBase_Side_Angle = oPicoInfo_L_OppositeToeOff.spine_SideAngle
								});
							oPicoInfo_L_OppositeToeOff = null;
						}
						if (oPicoInfo_L_HeelRise != null)
						{
							stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
								new _3D_Steps.SubInfo()
								{
									time = oPicoInfo_L_HeelRise.time,
									numFrame = oPicoInfo_L_HeelRise.numFrame,
									position = oPicoInfo_L_HeelRise.positionL,
									positionCoccyx = oPicoInfo_L_HeelRise.positionCoccyx,
									spineBase_Front_Angle = oPicoInfo_L_HeelRise.spine_FrontAngle,
									spineBase_Side_Angle = oPicoInfo_L_HeelRise.spine_SideAngle
								});
							oPicoInfo_L_HeelRise = null;
						}
						//
						oPicoInfo_R_OppositeToeOff = new PicoInfo();
						oPicoInfo_R_OppositeToeOff.numFrame = numFrame;
						oPicoInfo_R_OppositeToeOff.time = this.frameTime_CurrentControl;
						oPicoInfo_R_OppositeToeOff.positionR = sphereList.GetPositionSphere(18);
						oPicoInfo_R_OppositeToeOff.positionL = sphereList.GetPositionSphere(14);
						oPicoInfo_R_OppositeToeOff.positionCoccyx = sphereList.GetPositionSphere(0);
					}
				}
				// When the difference turns positive after a negative start, take the right
				// heel-rise snapshot and clear startSign.
				if ((this.startSign == -1) && (difPies > 0))
				{
					this.startSign = 0;
					oPicoInfo_R_HeelRise = new PicoInfo();
					oPicoInfo_R_HeelRise.numFrame = numFrame;
					oPicoInfo_R_HeelRise.time = this.frameTime_CurrentControl;
					oPicoInfo_R_HeelRise.positionR = sphereList.GetPositionSphere(18);
					oPicoInfo_R_HeelRise.positionL = sphereList.GetPositionSphere(14);
					oPicoInfo_R_HeelRise.positionCoccyx = sphereList.GetPositionSphere(0);
				}
				//Registros if max
				if (difPiesMax < difPies)
				{
					difPiesMax = difPies;
					if (oPicoInfo_L_InitialContact == null)
					{
						//Se join al principio otra vez
						oPicoInfo_L_InitialContact = new PicoInfo();
					}
					oPicoInfo_L_InitialContact.numFrame = numFrame;
					oPicoInfo_L_InitialContact.time = this.frameTime_CurrentControl;
					oPicoInfo_L_InitialContact.positionR = sphereList.GetPositionSphere(18);
					oPicoInfo_L_InitialContact.positionL = sphereList.GetPositionSphere(14);
					oPicoInfo_L_InitialContact.positionCoccyx = sphereList.GetPositionSphere(0);
				}
			}
			return true;
		}

		/// <summary>
		/// Turns pending snapshots into one last step at the end of a walk. A right step is added
		/// if the last step was left and a right toe-off or heel-rise snapshot waits, then a left
		/// step under the mirrored test. Because the right block runs first, the left test can pass
		/// right after it in the same call.
		/// </summary>
		private void RegisterLastStep()
		{
			// Right
			if ((stepsHelper.Count > 0 && stepsHelper.Get(stepsHelper.Count - 1).side == _3D_Steps.Side.LEFT))
			{
				//Registros if right
				//Si es left tiene el R registrado
				//Si fue la primeiro volta!
				if (oPicoInfo_R_OppositeToeOff != null ||
					oPicoInfo_R_HeelRise != null)
				{
					// Heel rise wins over toe-off; a pending initial contact alone does not close
					// a step here.
					PicoInfo picoInfo;
					if (oPicoInfo_R_HeelRise != null)
					{
						picoInfo = oPicoInfo_R_HeelRise;
					}
					else
					{
						picoInfo = oPicoInfo_R_OppositeToeOff;
					}
					// Same formulas as in CalculateNewValuesV2. A previous step always exists
					// here, so there is no zero case.
					listDataInfo[1].StrideLength = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.Z - picoInfo.positionR.Z) / 10;
					listDataInfo[1].Separation = (float)(picoInfo.positionR.X - stepsHelper.Get(stepsHelper.Count - 1).position.X) / 10;
					double xx = _3D_geometric.CheckDistant(stepsHelper.Get(stepsHelper.Count - 1).positionCoccyx, picoInfo.positionCoccyx) / 10;
					listDataInfo[1].Speed = xx / (picoInfo.time - stepsHelper.Get(stepsHelper.Count - 1).time).TotalMinutes;
					numRightStep_ToShow++;
					numRightStep_Speed++;
					rightStrideLengthSumaTotal += listDataInfo[1].StrideLength;
					listDataInfo[3].StrideLength = rightStrideLengthSumaTotal / numRightStep_ToShow;
					rightSeparationSumaTotal += listDataInfo[1].Separation;
					listDataInfo[3].Separation = rightSeparationSumaTotal / numRightStep_ToShow;
					rightSpeedSumaTotal += listDataInfo[1].Speed;
					listDataInfo[3].Speed = rightSpeedSumaTotal / numRightStep_ToShow;
					stepsHelper.Add(_3D_Steps.Side.RIGHT, picoInfo.time, picoInfo.positionR, listDataInfo[1].StrideLength,
						listDataInfo[1].Separation, listDataInfo[1].Speed, picoInfo.numFrame,picoInfo.positionCoccyx, picoInfo.spine_FrontAngle, picoInfo.spine_SideAngle);
					if (oPicoInfo_R_InitialContact != null)
					{
						stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
							new _3D_Steps.SubInfo()
							{
								time = oPicoInfo_R_InitialContact.time,
								numFrame = oPicoInfo_R_InitialContact.numFrame,
								position = oPicoInfo_R_InitialContact.positionL,
								positionCoccyx = oPicoInfo_R_InitialContact.positionCoccyx,
								spineBase_Front_Angle = oPicoInfo_R_InitialContact.spine_FrontAngle,
								spineBase_Side_Angle = oPicoInfo_R_InitialContact.spine_SideAngle
							});
						oPicoInfo_R_InitialContact = null;
					}
					if (oPicoInfo_R_OppositeToeOff != null)
					{
						stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
							new _3D_Steps.SubInfo()
							{
								time = oPicoInfo_R_OppositeToeOff.time,
								numFrame = oPicoInfo_R_OppositeToeOff.numFrame,
								position = oPicoInfo_R_OppositeToeOff.positionL,
								positionCoccyx = oPicoInfo_R_OppositeToeOff.positionCoccyx,
								spineBase_Front_Angle = oPicoInfo_R_OppositeToeOff.spine_FrontAngle,
								spineBase_Side_Angle = oPicoInfo_R_OppositeToeOff.spine_SideAngle
							});
						oPicoInfo_R_OppositeToeOff = null;
					}
					if (oPicoInfo_R_HeelRise != null)
					{
						stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
							new _3D_Steps.SubInfo()
							{
								time = oPicoInfo_R_HeelRise.time,
								numFrame = oPicoInfo_R_HeelRise.numFrame,
								position = oPicoInfo_R_HeelRise.positionL,
								positionCoccyx = oPicoInfo_R_HeelRise.positionCoccyx,
								spineBase_Front_Angle = oPicoInfo_R_HeelRise.spine_FrontAngle,
								spineBase_Side_Angle = oPicoInfo_R_HeelRise.spine_SideAngle
							});
						oPicoInfo_R_HeelRise = null;
					}
				}
			}
			// Left
			if ((stepsHelper.Count > 0 && stepsHelper.Get(stepsHelper.Count - 1).side == _3D_Steps.Side.RIGHT))
			{
				//Registros if left
				//Si era right tiene el left registrado
				//Si fue la primeiro volta!
				if (oPicoInfo_L_OppositeToeOff != null ||
					oPicoInfo_L_HeelRise != null)
				{
					PicoInfo picoInfo;
					if (oPicoInfo_L_HeelRise != null)
					{
						picoInfo = oPicoInfo_L_HeelRise;
					}
					else
					{
						picoInfo = oPicoInfo_L_OppositeToeOff;
					}
					listDataInfo[0].StrideLength = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.Z - picoInfo.positionL.Z) / 10;
					listDataInfo[0].Separation = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.X - picoInfo.positionL.X) / 10;
					double xx = _3D_geometric.CheckDistant(stepsHelper.Get(stepsHelper.Count - 1).positionCoccyx, picoInfo.positionCoccyx) / 10;
					listDataInfo[0].Speed = xx / (picoInfo.time - stepsHelper.Get(stepsHelper.Count - 1).time).TotalMinutes;
					numLeftStep_Speed++;
					numLeftStep_ToShow++;
					leftStrideLengthSumaTotal += listDataInfo[0].StrideLength;
					listDataInfo[2].StrideLength = leftStrideLengthSumaTotal / numLeftStep_ToShow;
					leftSeparationSumaTotal += listDataInfo[0].Separation;
					listDataInfo[2].Separation = leftSeparationSumaTotal / numLeftStep_ToShow;
					leftSpeedSumaTotal += listDataInfo[0].Speed;
					listDataInfo[2].Speed = leftSpeedSumaTotal / numLeftStep_ToShow;
					stepsHelper.Add(_3D_Steps.Side.LEFT, picoInfo.time, picoInfo.positionL, listDataInfo[0].StrideLength,
						listDataInfo[0].Separation, listDataInfo[0].Speed, picoInfo.numFrame,picoInfo.positionCoccyx, picoInfo.spine_FrontAngle, picoInfo.spine_SideAngle);
					if (oPicoInfo_L_InitialContact != null)
					{
						stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
							new _3D_Steps.SubInfo()
							{
								time = oPicoInfo_L_InitialContact.time,
								numFrame = oPicoInfo_L_InitialContact.numFrame,
								position = oPicoInfo_L_InitialContact.positionL,
								positionCoccyx = oPicoInfo_L_InitialContact.positionCoccyx,
								spineBase_Front_Angle = oPicoInfo_L_InitialContact.spine_FrontAngle,
								spineBase_Side_Angle = oPicoInfo_L_InitialContact.spine_SideAngle
							});
						oPicoInfo_L_InitialContact = null;
					}
					if (oPicoInfo_L_OppositeToeOff != null)
					{
						stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
							new _3D_Steps.SubInfo()
							{
								time = oPicoInfo_L_OppositeToeOff.time,
								numFrame = oPicoInfo_L_OppositeToeOff.numFrame,
								position = oPicoInfo_L_OppositeToeOff.positionL,
								positionCoccyx = oPicoInfo_L_OppositeToeOff.positionCoccyx,
								spineBase_Front_Angle = oPicoInfo_L_OppositeToeOff.spine_FrontAngle,
								spineBase_Side_Angle = oPicoInfo_L_OppositeToeOff.spine_SideAngle
							});
						oPicoInfo_L_OppositeToeOff = null;
					}
					if (oPicoInfo_L_HeelRise != null)
					{
						stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1,
							new _3D_Steps.SubInfo()
							{
								time = oPicoInfo_L_HeelRise.time,
								numFrame = oPicoInfo_L_HeelRise.numFrame,
								position = oPicoInfo_L_HeelRise.positionL,
								positionCoccyx = oPicoInfo_L_HeelRise.positionCoccyx,
								spineBase_Front_Angle = oPicoInfo_L_HeelRise.spine_FrontAngle,
								spineBase_Side_Angle = oPicoInfo_L_HeelRise.spine_SideAngle
							});
						oPicoInfo_L_HeelRise = null;
					}
				}
			}
		}

		/// <summary>
		/// Main step detector for live and replayed frames. Phase 0 stores the first accepted
		/// frame. Phase 1 waits for the foot depth difference to move 0.5 from it and registers the
		/// first step if the feet started level. Phase 2 follows the extremes as left and right
		/// candidates and registers a step once the difference moves 2 back from a peak.
		/// </summary>
		internal bool CalculateNewValues(SpheresList sphereList, long numFrame = -1, DateTime? timeFrame = null)
		{
			DateTime _timeFrame = timeFrame == null ? GetTime() : timeFrame.Value;
			long _numFrame = numFrame > -1 ? numFrame : GetFrame();
			// Counted before any rejection.
			this.numTimes++;
			this.frameTime_CurrentControl = _timeFrame;
			numFrame = _numFrame;
			if (this.lessThan4m)
			{
				// Depth beyond 40, that is 4 m, is out of range. A rejected frame leaves detection
				// state unchanged apart from numTimes and the current frame time.
				if (sphereList.GetPositionSphere(0).Z > 40f)
				{
					return false;
				}
			}

			// Same tracking test as in CalculateNewValuesV2; GenerateChartInfo plots exactly the
			// frames that pass it.
			if ((sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking &&
				sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking) ||
				((sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking ||
				sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking) && sphereList.GetPositionSphere(0).Z < 15) ||
				(sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking &&
				sphereList.GetJointTrakingState(13) != SpheresList.Sphere.JointTrackingState.Tracking ||
				sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking &&
				sphereList.GetJointTrakingState(17) != SpheresList.Sphere.JointTrackingState.Tracking))
			{
				//No è detectata la foot ou la colonna vertebrale, se va!
				return false;
			}
			//Muestra informaciones extras
			double difPies = sphereList.GetPositionSphere(18).Z - sphereList.GetPositionSphere(14).Z;
			// The difference above is sphere 18's depth minus sphere 14's, so it is positive when
			// the right foot has the larger Z.
			double[] EulerAngle3 = sphereList.GetEulerAngle3(0, 20, 0, 0, 1280, 720, true, true, true, true, false, false, false, false);
			// Spine Angle Análisis
			if (initial < 1)
			{
				//Reinicia los valores
				this.SpineBase_BackMax_Angle = EulerAngle3[1];
				this.SpineBase_BackMax_Frame = numFrame;
				this.SpineBase_FrontMax_Angle = EulerAngle3[1];
				this.SpineBase_FrontMax_Frame = numFrame;
				this.SpineBase_LeftMax_Angle = EulerAngle3[0];
				this.SpineBase_LeftMax_Frame = numFrame;
				this.SpineBase_RightMax_Angle = EulerAngle3[0];
				this.SpineBase_RightMax_Frame = numFrame;
			}
			else
			{
				// Same extremes as in CalculateNewValuesV2; SaveSpineAngleRecord writes them.
				if (this.SpineBase_BackMax_Angle > EulerAngle3[1])
				{
					this.SpineBase_BackMax_Angle = EulerAngle3[1];
					this.SpineBase_BackMax_Frame = numFrame;
				}
				if (this.SpineBase_FrontMax_Angle < EulerAngle3[1])
				{
					this.SpineBase_FrontMax_Angle = EulerAngle3[1];
					this.SpineBase_FrontMax_Frame = numFrame;
				}
				if (this.SpineBase_LeftMax_Angle > EulerAngle3[0])
				{
					this.SpineBase_LeftMax_Angle = EulerAngle3[0];
					this.SpineBase_LeftMax_Frame = numFrame;
				}
				if (this.SpineBase_RightMax_Angle < EulerAngle3[0])
				{
					this.SpineBase_RightMax_Angle = EulerAngle3[0];
					this.SpineBase_RightMax_Frame = numFrame;
				}
			}
			//Spine Angle Fin

			if (initial < 1)
			{
				//Se inicia!!
				difPiesAnterior = difPies;
				// Phase 0 sets the baseline difference. Feet level within 0.1 mean a start from
				// standstill, and both candidates are seeded with this frame so the first step has
				// a position even if no peak follows.
				initial++;
				if (difPies < 0.1 && difPies > -0.1)
				{
					//Al arrancar
					initialFromStop = true;
					//Registros as previous
					picoMax.numFrame = numFrame;
					picoMax.time = this.frameTime_CurrentControl;
					picoMax.positionR = sphereList.GetPositionSphere(18);
					picoMax.positionL = sphereList.GetPositionSphere(14);
					picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
					// Snapshots store index 0 in spine_FrontAngle and index 1 in spine_SideAngle.
					// The empty catch leaves both unchanged if the angle array is shorter.
					try
					{
						picoMax.spine_FrontAngle = EulerAngle3[0];
						picoMax.spine_SideAngle = EulerAngle3[1];
					}
					catch
					{ }

					//
					picoMin.numFrame = numFrame;
					picoMin.time = this.frameTime_CurrentControl;
					picoMin.positionR = sphereList.GetPositionSphere(18);
					picoMin.positionL = sphereList.GetPositionSphere(14);
					picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
					try
					{
						picoMin.spine_FrontAngle = EulerAngle3[0];
						picoMin.spine_SideAngle = EulerAngle3[1];
					}
					catch
					{ }
				}
				// The first frame only sets the baseline.
				return true;
			}
			// Phase 1 never updates difPiesAnterior, so every frame is compared with the first
			// frame's value. Example: start 0.05, then 0.6 exceeds 0.55, so a right step is
			// registered and LEFT becomes active.
			if (initial < 2)
			{
				if (difPies > difPiesAnterior + 0.5)
				{
					currentMove = SideType.LEFT;
					initial++;
					if (initialFromStop)
					{
						// Only a standstill start registers this first step; otherwise phase 1
						// just picks the side.
						numRightStep++;
						numStep++;
						//Registros
						picoMin_Registred.Set(picoMin);
						// With a left step already registered, its foot is the stride start;
						// otherwise both values come from this snapshot's own two feet. The speed
						// passed on is whatever listDataInfo[1] holds, zero after Reset.
						if (picoMax_Registred.positionL.Z != 0)
						{
							listDataInfo[1].StrideLength = (float)(picoMax_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
							listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
						}
						else
						{
							listDataInfo[1].StrideLength = (float)(picoMin_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
							listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMin_Registred.positionL.X) / 10;
						}
						stepsHelper.Add(_3D_Steps.Side.RIGHT, picoMin_Registred.time, picoMin_Registred.positionR, listDataInfo[1].StrideLength,
							listDataInfo[1].Separation, listDataInfo[1].Speed, picoMin_Registred.numFrame, picoMin_Registred.spine_FrontAngle, picoMin_Registred.spine_SideAngle);
						// For this first step, the straight-step frame is the snapshot's own
						// frame.
						stepStright_List.Add(picoMin_Registred.numFrame);
						firstInitialFromStop = true;
						// Keeps the largest sphere-3-to-foot height seen so far.
						if (((sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(18).Y) * 10) > ankleBaseToHead_cm)
						{
							ankleBaseToHead_cm = (sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(18).Y) * 10;
						}
					}
				}
				else if (difPies < difPiesAnterior - 0.5)
				{
					currentMove = SideType.RIGHT;
					initial++;
					if (initialFromStop)
					{
						// Mirror: a fall of more than 0.5 registers the first left step from
						// picoMax and makes RIGHT active.
						numLeftStep++;
						numStep++;
						//Registros
						picoMax_Registred.Set(picoMax);
						// Same rule as above: stride starts at a registered right foot if one
						// exists, otherwise at this snapshot's right foot.
						if (picoMin_Registred.positionR.Z != 0)
						{
							listDataInfo[0].StrideLength = (float)(picoMin_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
							listDataInfo[0].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
						}
						else
						{
							listDataInfo[0].StrideLength = (float)(picoMax_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
							listDataInfo[0].Separation = (float)(picoMax_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
						}
						stepsHelper.Add(_3D_Steps.Side.LEFT, picoMax_Registred.time, picoMax_Registred.positionL, listDataInfo[0].StrideLength,
							listDataInfo[0].Separation, listDataInfo[0].Speed,picoMax_Registred.numFrame, picoMax_Registred.spine_FrontAngle, picoMax_Registred.spine_SideAngle);
						stepStright_List.Add(picoMax_Registred.numFrame);
						firstInitialFromStop = true;
						if (((sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(14).Y)) * 10 > ankleBaseToHead_cm)
						{
							ankleBaseToHead_cm = (sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(14).Y) * 10;
						}
					}
				}
				else if (initialFromStop && difPies < 0.1 && difPies > -0.1)
				{
					//Registros as previous
					picoMax.numFrame = numFrame;
					picoMax.time = this.frameTime_CurrentControl;
					picoMax.positionR = sphereList.GetPositionSphere(18);
					picoMax.positionL = sphereList.GetPositionSphere(14);
					picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
					try
					{
						picoMax.spine_FrontAngle = EulerAngle3[0];
						picoMax.spine_SideAngle = EulerAngle3[1];
					}
					catch
					{ }

					//
					picoMin.numFrame = numFrame;
					picoMin.time = this.frameTime_CurrentControl;
					picoMin.positionR = sphereList.GetPositionSphere(18);
					picoMin.positionL = sphereList.GetPositionSphere(14);
					picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
					try
					{
						picoMin.spine_FrontAngle = EulerAngle3[0];
						picoMin.spine_SideAngle = EulerAngle3[1];
					}
					catch
					{ }
				}
			}
			// Phase 2, also reached in the same call that finished phase 1. A new maximum updates
			// picoMax and a new minimum updates picoMin. Version 3 updates only the positions here
			// and leaves time, frame, sphere 0 and angles to the reversal code below.
			if (initial >= 2)
			{
				//Ok, da inicio a slider!!
				if (difPiesMax < difPies)
				{
					difPiesMax = difPies;
					if (version != 3)
					{
						picoMax.numFrame = numFrame;
						picoMax.time = this.frameTime_CurrentControl;
						picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
						try
						{
							picoMax.spine_FrontAngle = EulerAngle3[0];
							picoMax.spine_SideAngle = EulerAngle3[1];
						}
						catch
						{ }
					}
					picoMax.positionR = sphereList.GetPositionSphere(18);
					picoMax.positionL = sphereList.GetPositionSphere(14);
				}
				else if (((version == 1) && (difPiesMax < difPies + 2) && (picoMax.positionL.Z > sphereList.GetPositionSphere(14).Z)) ||
					((version == 2 || version == 3) && ((sphereList.GetPositionSphere(13).Z <= sphereList.GetPositionSphere(17).Z))))
				{
					//Piso estirado
					if (version != 3)
					{
						// Stretched-foot refresh of the left candidate, used when there is no new
						// maximum. Version 1 needs the difference within 2 of the maximum and a
						// smaller left foot Z than stored; versions 2 and 3 need sphere 13's Z not
						// above sphere 17's.
						picoMax.numFrame = numFrame;
						picoMax.time = this.frameTime_CurrentControl;
						picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
						try
						{
							picoMax.spine_FrontAngle = EulerAngle3[0];
							picoMax.spine_SideAngle = EulerAngle3[1];
						}
						catch
						{ }
					}
					picoMax.positionR = sphereList.GetPositionSphere(18);
					picoMax.positionL = sphereList.GetPositionSphere(14);
					// Only this branch updates stepStright_L.
					stepStright_L = numFrame;
				}
				if (difPiesMin > difPies)
				{
					// Mirror for the right candidate, using the minimum, sphere 18, and spheres 17
					// and 13 swapped.
					difPiesMin = difPies;
					if (version != 3)
					{
						picoMin.numFrame = numFrame;
						picoMin.time = this.frameTime_CurrentControl;
						picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
						try
						{
							picoMin.spine_FrontAngle = EulerAngle3[0];
							picoMin.spine_SideAngle = EulerAngle3[1];
						}
						catch
						{ }
					}
					picoMin.positionR = sphereList.GetPositionSphere(18);
					picoMin.positionL = sphereList.GetPositionSphere(14);
				}
				else if (((version == 1) && (difPiesMin > difPies - 2) && (picoMin.positionR.Z > sphereList.GetPositionSphere(18).Z)) ||
					((version == 2 || version == 3) && ((sphereList.GetPositionSphere(17).Z <= sphereList.GetPositionSphere(13).Z))))
				{
					//Piso estirado
					if (version != 3)
					{
						picoMin.numFrame = numFrame;
						picoMin.time = this.frameTime_CurrentControl;
						picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
						try
						{
							picoMin.spine_FrontAngle = EulerAngle3[0];
							picoMin.spine_SideAngle = EulerAngle3[1];
						}
						catch
						{ }
					}
					picoMin.positionR = sphereList.GetPositionSphere(18);
					picoMin.positionL = sphereList.GetPositionSphere(14);
					stepStright_R = numFrame;
				}


				// Reversal tests with a dead band of 0.3: difPiesAnterior moves only when the
				// difference changes by more than 0.3, so small jitter never counts as a reversal.
				if (difPies < (difPiesAnterior - 0.3))
				{
					// On a fall, version 3 marks the right candidate as unset and, if the left
					// candidate has no frame yet, stamps it with this frame.
					if (version == 3)
					{
						picoMin.numFrame = 0;
						if (picoMax.numFrame == 0)
						{
							picoMax.numFrame = numFrame;
							picoMax.time = this.frameTime_CurrentControl;
							picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
							try
							{
								picoMax.spine_FrontAngle = EulerAngle3[0];
								picoMax.spine_SideAngle = EulerAngle3[1];
							}
							catch
							{ }

						}
					}
					difPiesAnterior = difPies;
					if (currentMove == SideType.LEFT)
					{
						//Registros
						if (version == 3)
						{
							// Version 3 may store the left candidate as registered as soon as
							// sphere 13's Z is below sphere 17's, except right after the first
							// standstill step.
							if (sphereList.GetPositionSphere(13).Z < sphereList.GetPositionSphere(17).Z)
							{
								if (!(initialFromStop && stepsHelper.Count == 1))
								{
									picoMax_Registred_Flag = true;
									picoMax_Registred.Set(picoMax);
									//Además resita el order registrar!
									difPiesMin = 1000;
								}
							}
						}
						// A left step is registered once the difference has fallen more than 2
						// below its maximum; versions 2 and 3 also need sphere 13's Z at least
						// sphere 17's. Example: maximum 3.0 and current 0.5 give 1.0 > 0.5.
						if (((version == 1) && (difPiesMax - 2 > difPies)) ||
							((version == 2 || version == 3) && ((difPiesMax - 2 > difPies) && (sphereList.GetPositionSphere(13).Z >= sphereList.GetPositionSphere(17).Z))))
						{
							currentMove = SideType.RIGHT;
							numLeftStep++;
							numStep++;
							//Registros
							picoMax_Registred.Set(picoMax);


							// Stride runs from the last registered right foot to this left foot;
							// before any right step, it uses this snapshot's own right foot.
							if(picoMin_Registred.positionR.Z != 0)
							{
								listDataInfo[0].StrideLength = (float)(picoMin_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
								listDataInfo[0].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
							}
							else
							{
								listDataInfo[0].StrideLength = (float)(picoMax_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
								listDataInfo[0].Separation = (float)(picoMax_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
							}

							//Speed
							if (numRightStep > 0)
							{
								// Averages and speed need a registered right step at the other
								// end. Without one, the step is added with the speed already in
								// listDataInfo[0]. Here numLeftStep_Speed and numLeftStep_ToShow
								// rise together.
								numLeftStep_ToShow++;
								numLeftStep_Speed++;
								leftStrideLengthSumaTotal += listDataInfo[0].StrideLength;
								listDataInfo[2].StrideLength = leftStrideLengthSumaTotal / numLeftStep_Speed;
								leftSeparationSumaTotal += listDataInfo[0].Separation;
								listDataInfo[2].Separation = leftSeparationSumaTotal / numLeftStep_Speed;
								double xx = _3D_geometric.CheckDistant(picoMin_Registred.positionCoccyx,
									picoMax_Registred.positionCoccyx) / 10;
								// Minutes between the two registered snapshots; equal times would
								// make the double division give infinity or NaN.
								listDataInfo[0].Speed = xx / (picoMax_Registred.time - picoMin_Registred.time).TotalMinutes;
								leftSpeedSumaTotal += listDataInfo[0].Speed;
								listDataInfo[2].Speed = leftSpeedSumaTotal / numLeftStep_Speed;
							}
							stepsHelper.Add(_3D_Steps.Side.LEFT, picoMax_Registred.time, picoMax_Registred.positionL, listDataInfo[0].StrideLength,
								listDataInfo[0].Separation, listDataInfo[0].Speed, picoMax_Registred.numFrame, picoMax_Registred.spine_FrontAngle, picoMax_Registred.spine_SideAngle);

							picoMax_Registred_Flag = false;
							// Appends the frame of the latest stretched-foot detection, which is
							// from an earlier step if that branch did not fire during this one.
							stepStright_List.Add(this.stepStright_L);

							//Además resita el order registrar!
							difPiesMin = 1000;
							// Both extremes restart, so the next peak search begins with the next
							// frame.
							difPiesMax = -1000;
							if (((sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(14).Y) * 10) > ankleBaseToHead_cm)
							{
								ankleBaseToHead_cm = (sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(14).Y) * 10;
							}
						}
					}
				}
				else if (difPies > difPiesAnterior + 0.3)
				{
					// Mirror for a rising difference: version 3 marks the left candidate unset and
					// stamps the right one if it has no frame.
					if (version == 3)
					{
						picoMax.numFrame = 0;
						if (picoMin.numFrame == 0)
						{
							picoMin.numFrame = numFrame;
							picoMin.time = this.frameTime_CurrentControl;
							picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
							try
							{
								picoMin.spine_FrontAngle = EulerAngle3[0];
								picoMin.spine_SideAngle = EulerAngle3[1];
							}
							catch
							{ }
						}
					}
					difPiesAnterior = difPies;
					if (currentMove == SideType.RIGHT)
					{
						//Registros
						if (version == 3)
						{
							// Version 3 may store the right candidate early once sphere 17's Z is
							// below sphere 13's, except right after the first standstill step.
							if (sphereList.GetPositionSphere(17).Z < sphereList.GetPositionSphere(13).Z)
							{
								//Encaso extremo cambiar la foot igualmente (El harakiri)
								if (!(initialFromStop && stepsHelper.Count == 1))
								{
									picoMin_Registred_Flag = true;
									picoMin_Registred.Set(picoMin);
									//Además resita el order registrar!
									difPiesMax = -1000;
								}
							}
						}
						// A right step is registered once the difference has risen more than 2
						// above its minimum; versions 2 and 3 also need sphere 17's Z at least
						// sphere 13's.
						if (((version == 1) && (difPiesMin + 2 < difPies)) ||
							((version == 2 || version == 3) && ((difPiesMin + 2 < difPies) && (sphereList.GetPositionSphere(17).Z >= sphereList.GetPositionSphere(13).Z))))
						{
							currentMove = SideType.LEFT;
							numRightStep++;
							numStep++;
							//Registros
							picoMin_Registred.Set(picoMin);
							if (picoMax_Registred.positionL.Z != 0)
							{
								listDataInfo[1].StrideLength = (float)(picoMax_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
								listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
							}
							else
							{
								listDataInfo[1].StrideLength = (float)(picoMin_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
								listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMin_Registred.positionL.X) / 10;
							}
							//Speed
							if (numLeftStep > 0)
							{
								// Needs a registered left step at the other end of speed and
								// averages.
								numRightStep_Speed++;
								numRightStep_ToShow++;
								rightStrideLengthSumaTotal += listDataInfo[1].StrideLength;
								listDataInfo[3].StrideLength = rightStrideLengthSumaTotal / numRightStep_Speed;
								rightSeparationSumaTotal += listDataInfo[1].Separation;
								listDataInfo[3].Separation = rightSeparationSumaTotal / numRightStep_Speed;
								double xx = _3D_geometric.CheckDistant(picoMax_Registred.positionCoccyx,
									picoMin_Registred.positionCoccyx) / 10;
								listDataInfo[1].Speed = xx / (picoMin_Registred.time - picoMax_Registred.time).TotalMinutes;
								rightSpeedSumaTotal += listDataInfo[1].Speed;
								listDataInfo[3].Speed = rightSpeedSumaTotal / numRightStep_Speed;
							}
							stepsHelper.Add(_3D_Steps.Side.RIGHT, picoMin_Registred.time, picoMin_Registred.positionR, listDataInfo[1].StrideLength,
								listDataInfo[1].Separation, listDataInfo[1].Speed, picoMin_Registred.numFrame, picoMin_Registred.spine_FrontAngle, picoMin_Registred.spine_SideAngle);
							picoMin_Registred_Flag = false;
							//Además resita el order registrar!
							difPiesMin = 1000;
							difPiesMax = -1000;
							stepStright_List.Add(this.stepStright_R);

							if (((sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(18).Y) * 10) > ankleBaseToHead_cm)
							{
								ankleBaseToHead_cm = (sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(18).Y) * 10;
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Each call starts a new thread that at once hands the whole table update to this window's
		/// dispatcher and blocks until it finishes, so controls are only touched on the UI thread.
		/// Rows exist for the first 10 steps; later steps are not shown.
		/// </summary>
		internal void WriteInfo_Thread()
		{
			Thread thread = new Thread(new ThreadStart(delegate ()
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
				{
					for (int i = 0; i < stepsHelper.Count; i++)
					{
						switch (i)
						{
							case 0:
								// A step side equal to 0 gets the left label. Row 0 has no
								// previous step: stride and separation show a dash, and speed
								// shows a dash only when it is non-zero.
								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_1.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 0" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_1.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 0" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								Current_StrideLength_1.Text = "ー";
								Current_Separation_1.Text = "ー";
								if (stepsHelper.Get(i).speed != 0)
								{
									Current_Speed_1.Text = "ー";
								}
								Current_Frame_1.Text = stepsHelper.Get(i).numFrame.ToString();
								break;
							case 1:
								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_2.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 1" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_2.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 1" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								// From row 1 on, frame 0, which every live frame has, is shown as
								// a dash.
								Current_StrideLength_2.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
								Current_Separation_2.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
								Current_Speed_2.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
								Current_Frame_2.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
								break;
							case 2:

								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_3.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 2" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_3.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 2" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								Current_StrideLength_3.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
								Current_Separation_3.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
								Current_Speed_3.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
								Current_Frame_3.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
								break;
							case 3:
								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_4.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 3" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_4.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 3" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								Current_StrideLength_4.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
								Current_Separation_4.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
								Current_Speed_4.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
								Current_Frame_4.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
								break;
							case 4:
								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_5.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 4" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_5.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 4" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								Current_StrideLength_5.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
								Current_Separation_5.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
								Current_Speed_5.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
								Current_Frame_5.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
								break;
							case 5:
								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_6.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 5" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_6.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 5" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								Current_StrideLength_6.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
								Current_Separation_6.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
								Current_Speed_6.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
								Current_Frame_6.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
								break;
							case 6:
								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_7.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 6" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_7.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 6" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								Current_StrideLength_7.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
								Current_Separation_7.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
								Current_Speed_7.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
								Current_Frame_7.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
								break;
							case 7:
								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_8.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 7" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_8.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 7" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								Current_StrideLength_8.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
								Current_Separation_8.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
								Current_Speed_8.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
								Current_Frame_8.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
								break;
							case 8:
								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_9.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 8" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_9.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 8" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								Current_StrideLength_9.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
								Current_Separation_9.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
								Current_Speed_9.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
								Current_Frame_9.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
								break;
							case 9:
								if (stepsHelper.Get(i).side == 0)
								{
									Current_Name_10.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 9" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								else
								{
									Current_Name_10.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 9" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
								}
								Current_StrideLength_10.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
								Current_Separation_10.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
								Current_Speed_10.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
								Current_Frame_10.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
								break;
						}
					}
					AverageTitle.Text = Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString();
					// A side's average appears only once its average stride is non-zero.
					if (listDataInfo[2].StrideLength != 0)
					{
						AverageLeft_Name.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + numLeftStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString();
						AverageLeft_StrideLength.Text = listDataInfo[2].StrideLength.ToString("N2") + "m";
						AverageLeft_Separation.Text = listDataInfo[2].Separation.ToString("N2") + "m";
						AverageLeft_Speed.Text = listDataInfo[2].Speed.ToString("N2") + "m/min";
					}
					if (listDataInfo[3].StrideLength != 0)
					{
						AverageRight_Name.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + numRightStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString();
						AverageRight_StrideLength.Text = listDataInfo[3].StrideLength.ToString("N2") + "m";
						AverageRight_Separation.Text = listDataInfo[3].Separation.ToString("N2") + "m";
						AverageRight_Speed.Text = listDataInfo[3].Speed.ToString("N2") + "m/min";
					}
					// Overall figures use the side with a non-zero stride, or the mean of both
					// when both are set; left 0.60 m and right 0.64 m give 0.62 m.
					if (listDataInfo[2].StrideLength != 0 || listDataInfo[3].StrideLength != 0)
					{
						Average_Name.Text = Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + (numLeftStep_ToShow + numRightStep_ToShow).ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString();
						if (listDataInfo[2].StrideLength == 0)
						{
							Average_StrideLength.Text = listDataInfo[3].StrideLength.ToString("N2") + "m";
							Average_Separation.Text = listDataInfo[3].Separation.ToString("N2") + "m";
							Average_Speed.Text = listDataInfo[3].Speed.ToString("N2") + "m/min";
						}
						else if (listDataInfo[3].StrideLength == 0)
						{
							Average_StrideLength.Text = listDataInfo[2].StrideLength.ToString("N2") + "m";
							Average_Separation.Text = listDataInfo[2].Separation.ToString("N2") + "m";
							Average_Speed.Text = listDataInfo[2].Speed.ToString("N2") + "m/min";
						}
						else
						{
							Average_StrideLength.Text = ((listDataInfo[2].StrideLength + listDataInfo[3].StrideLength) / 2).ToString("N2") + "m";
							Average_Separation.Text = ((listDataInfo[2].Separation + listDataInfo[3].Separation) / 2).ToString("N2") + "m";
							Average_Speed.Text = ((listDataInfo[2].Speed + listDataInfo[3].Speed) / 2).ToString("N2") + "m/min";
						}
					}

					// Reference assignment: averageLeft and averageRight share their objects with
					// listDataInfo.
					averageLeft = listDataInfo[2];
					averageRight = listDataInfo[3];
				}));
			}));
			thread.Start();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// Turns off the full-frame playback the constructor enabled.
			WorkSapace_PlayerControl.FullFramePlay = false;
			this.Close();
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (IsMovable)
			{
				// DragMove is valid here because this handler runs while the left button is down.
				this.DragMove();
			}
		}

		private void btnClipBoard_Click(object sender, RoutedEventArgs e)
		{
			// Builds text blocks for the left, right and overall averages, then one for every
			// registered step, not just the ten in the table.
			_2DTextDisplay_ClipBoardManage manageClipboard = new _2DTextDisplay_ClipBoardManage();

			manageClipboard.Add(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + numLeftStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString() + "　：" + Environment.NewLine
				 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + listDataInfo[2].StrideLength.ToString("N2") + "m" + Environment.NewLine
				 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + listDataInfo[2].Separation.ToString("N2") + "m" + Environment.NewLine
				 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + listDataInfo[2].Speed.ToString("N2") + "m/min");
			manageClipboard.Add(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + numRightStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString() + "　：" + Environment.NewLine
				 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + listDataInfo[3].StrideLength.ToString("N2") + "m" + Environment.NewLine
				 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + listDataInfo[3].Separation.ToString("N2") + "m" + Environment.NewLine
				 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + listDataInfo[3].Speed.ToString("N2") + "m/min");
			// The overall block copies the texts already in the average boxes, so it reflects the
			// last WriteInfo_Thread update.
			manageClipboard.Add(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + (numLeftStep_ToShow + numRightStep_ToShow).ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString() + "　：" + Environment.NewLine
				 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + Average_StrideLength.Text + Environment.NewLine
				 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + Average_Separation.Text + Environment.NewLine
				 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + Average_Speed.Text);
			for (int i = 0; i < stepsHelper.Count; i++)
			{
				if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
				{
					manageClipboard.Add(Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString() + "　：" + Environment.NewLine
					 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + stepsHelper.Get(i).strideLength.ToString("N2") + "m" + Environment.NewLine
					 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + stepsHelper.Get(i).separation.ToString("N2") + "m" + Environment.NewLine
					 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + stepsHelper.Get(i).speed.ToString("N2") + "m/min" + Environment.NewLine
					 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString() + " " + stepsHelper.Get(i).numFrame.ToString("N0"));
				}
				else
				{
					manageClipboard.Add(Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString() + "　：" + Environment.NewLine
					 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + stepsHelper.Get(i).strideLength.ToString("N2") + "m" + Environment.NewLine
					 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + stepsHelper.Get(i).separation.ToString("N2") + "m" + Environment.NewLine
					 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + stepsHelper.Get(i).speed.ToString("N2") + "m/min" + Environment.NewLine
					 + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString() + " " + stepsHelper.Get(i).numFrame.ToString("N0"));
				}
			}

			manageClipboard.CopyToclipBoard = true;
			manageClipboard.Flush();

			// Activating the main window and toggling Topmost brings it to the front and returns
			// focus to it.
			MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}
		/// <summary>
		/// Resetea la configuración y los valores
		/// </summary>
		public void Reset()
		{
			// Runs the reset handler synchronously on this window's dispatcher, so callers on any
			// thread return after the reset is done.
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { btnReset_Click(null, null); }));
		}

		/// <summary>
		/// Resetea la configuración y los valores
		/// </summary>
		private void btnReset_Click(object sender, RoutedEventArgs e)
		{
			// Returns step detection to phase 0 and clears counters, sums, candidates and display.
			// For a player it then replays and rescores the recording.
			if (this.automaticStop_Timer != null)
			{
				this.automaticStop_Timer.Stop();
				this.automaticStop_Timer = null;
			}
			AutoStop = false;
			currentMove = SideType.ND;
			initialFromStop = false;
			firstInitialFromStop = false;
			initialFromStop_L = false;
			initialFromStop_R = false;
			startSign = 0;
			numTimes = 0;
			frameTime = DateTime.MinValue;
			numLeftStep_Speed = 0;
			numRightStep_Speed = 0;
			frameTime_CurrentControl = DateTime.MinValue;
			numRightStep = 0;
			numLeftStep = 0;
			numStep = 0;
			numRightStep_ToShow = 0;
			numLeftStep_ToShow = 0;
			leftSeparationSumaTotal = 0;
			leftStrideLengthSumaTotal = 0;
			leftSpeedSumaTotal = 0;
			rightSeparationSumaTotal = 0;
			rightStrideLengthSumaTotal = 0;
			rightSpeedSumaTotal = 0;
			foreach (var item in listDataInfo)
			{
				item.StrideLength = 0;
				item.Separation = 0;
				item.Speed = 0;
			}
			initial = 0;
			stepStright_List.Clear();
			ankleBaseToHead_cm = 0;
			if (typeScreen != 0)
			{
				// Marks must come off before stepsHelper.Reset, because removal walks the current
				// step frames.
				if (this.addFrameMark_All.Active)
				{
					AddFrameMark_All_sendActivated(false);
				}
			}
			this.stepsHelper.Reset();
			this.difPiesAnterior = 0;
			this.difPiesMax = -1000;
			this.difPiesMin = 1000;
			// Fresh snapshots have zero positions, which makes the positionL.Z and positionR.Z
			// tests in CalculateNewValues treat the other side as not yet registered.
			this.picoMax = new PicoInfo();
			this.picoMin = new PicoInfo();
			this.picoMax_Registred = new PicoInfo();
			this.picoMin_Registred = new PicoInfo();
			// Removes the SpineBase tracking added in InitializeClass.
			switch (typeScreen)
			{
				case 1:
					((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("");
					break;
				case 2:
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("");
					break;
				case 0:
					if (WorkSpace.workSpace_playerControl1 != null)
					{
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("");
					}
					else
					{
						((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("");
					}
					break;
			}
			// Puts the table back to blanks and dashes on the UI thread.
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
                //LEFT
                Current_Name_1.Text = "";
                Current_StrideLength_1.Text = "ー";
                Current_Separation_1.Text = "ー";
                Current_Speed_1.Text = "ー";
                Current_Frame_1.Text = "ー";
                //
                Current_Name_2.Text = "";
                Current_StrideLength_2.Text = "ー";
                Current_Separation_2.Text = "ー";
                Current_Speed_2.Text = "ー";
                Current_Frame_2.Text = "ー";
                //
                Current_Name_3.Text = "";
                Current_StrideLength_3.Text = "ー";
                Current_Separation_3.Text = "ー";
                Current_Speed_3.Text = "ー";
                Current_Frame_3.Text = "ー";
                //RIGHT
                Current_Name_4.Text = "";
                Current_StrideLength_4.Text = "ー";
                Current_Separation_4.Text = "ー";
                Current_Speed_4.Text = "ー";
                Current_Frame_4.Text = "ー";
                //
                Current_Name_5.Text = "";
                Current_StrideLength_5.Text = "ー";
                Current_Separation_5.Text = "ー";
                Current_Speed_5.Text = "ー";
                Current_Frame_5.Text = "ー";
                //
                Current_Name_6.Text = "";
                Current_StrideLength_6.Text = "ー";
                Current_Separation_6.Text = "ー";
                Current_Speed_6.Text = "ー";
                Current_Frame_6.Text = "ー";
                //
                Current_Name_7.Text = "";
                Current_StrideLength_7.Text = "ー";
                Current_Separation_7.Text = "ー";
                Current_Speed_7.Text = "ー";
                Current_Frame_7.Text = "ー";
                //
                Current_Name_8.Text = "";
                Current_StrideLength_8.Text = "ー";
                Current_Separation_8.Text = "ー";
                Current_Speed_8.Text = "ー";
                Current_Frame_8.Text = "ー";
                //
                Current_Name_9.Text = "";
                Current_StrideLength_9.Text = "ー";
                Current_Separation_9.Text = "ー";
                Current_Speed_9.Text = "ー";
                Current_Frame_9.Text = "ー";
                //
                Current_Name_10.Text = "";
                Current_StrideLength_10.Text = "ー";
                Current_Separation_10.Text = "ー";
                Current_Speed_10.Text = "ー";
                Current_Frame_10.Text = "ー";
				//AVERAGE
				AverageLeft_StrideLength.Text = "ー";
				AverageLeft_Separation.Text = "ー";
				AverageLeft_Speed.Text = "ー";
				//
				AverageRight_StrideLength.Text = "ー";
				AverageRight_Separation.Text = "ー";
				AverageRight_Speed.Text = "ー";
				//
				Average_StrideLength.Text = "ー";
				Average_Separation.Text = "ー";
				Average_Speed.Text = "ー";
            }));
			// The series are emptied here, and GenerateChartInfo refills them on the next scoring.
			serieKneeLeft_Correction.Points.Clear();
			serieKneeLeft_NotCorrection.Points.Clear();
			serieKneeRight_Correction.Points.Clear();
			serieKneeRight_NotCorrection.Points.Clear();
			serieKneeLeftToSpineDistant.Points.Clear();
			serieKneeRightToSpineDistant.Points.Clear();
			//
			serieLeft_Position_Correction.Points.Clear();
			serieLeft_Position_NotCorrection.Points.Clear();
			serieRight_Position_Correction.Points.Clear();
			serieRight_Position_NotCorrection.Points.Clear();
			//
			serieKneeLeft_HipFootLine_Distant.Points.Clear();
			serieKneeRight_HipFootLine_Distant.Points.Clear();
			//
			serieCoxisMove.Points.Clear();
			serieCoxisMove_Correction.Points.Clear();
			serieCoxisMove2.Points.Clear();
			serie.Points.Clear();
			serieLeft.Points.Clear();
			serieRight.Points.Clear();
			//


			if (typeScreen != 0)
			{
				// Replays the recording, refreshes the table and, when a folder is known, rewrites
				// the chart and score files.
				GetAllInfo();
				WriteInfo_Thread();

        if (openFileName != "")
        {
          RecordMaxScore(openFileName);
          // Every file whose path contains .png in the recording folder is deleted.
          string[] filesPaths = Directory.GetFiles(openFileName);
          foreach (var item in filesPaths)
          {
            if (item.Contains(".png"))
            {
              File.Delete(item);
            }
          }
        }
				// Marks removed above are re-added for the newly found steps.
				if (this.addFrameMark_All.Active)
				{
					AddFrameMark_All_sendActivated(true);
				}
				isAnalized = true;
			}
			MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}

		/// <summary>
		/// Gurdar los valores adquiridos en el formato CSV
		/// </summary>
		private void btnCSV_Click(object sender, RoutedEventArgs e)
		{
			// Exports every registered step to a CSV file chosen by the user.
			DRABEVEL.CsvFileWriter writer = null;
			string path = "";
			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			saveFileDialog.Filter = "CSV File|*.csv";
			saveFileDialog.Title = "Save a CSV File";
			// Opens in the last chosen location, or in the document folder the first time;
			// beforeSelectedFolder then receives the full chosen file path.
			if (MeasureHelper.beforeSelectedFolder == "")
			{
				saveFileDialog.InitialDirectory = HpgSettings.HpgDocFolder;
			}
			else
			{
				saveFileDialog.InitialDirectory = MeasureHelper.beforeSelectedFolder;
			}
			// Suggested name combines a prefix, the patient code, the window title and the
			// replayed frame range.
			saveFileDialog.FileName = "SOLDARIO-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + init_frame.ToString() + "-" + end_Frame.ToString() + ".csv";
			if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				if (saveFileDialog.FileName != "")
				{
					path = saveFileDialog.FileName;
					MeasureHelper.beforeSelectedFolder = path;
				}
			}
			else
			{
				// A cancelled dialog writes nothing.
				return;
			}
			//
			try
			{
				// UTF8Encoding(true) writes a byte order mark at the start of the file.
				writer = new DRABEVEL.CsvFileWriter(path, new System.Text.UTF8Encoding(true));
				CsvRow row = new DRABEVEL.CsvRow();
				row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString());
				row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + "/" + Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString());
				row.Add(Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + "(m)");
				row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + "(m)");
				row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + "(m/min)");
				row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString());
				writer.WriteRow(row);
				for (int i = 0; i < stepsHelper.Count; i++)
				{
					row.Clear();
					row.Add(i.ToString("N0"));
					row.Add(stepsHelper.Get(i).side == _3D_Steps.Side.LEFT ? Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() : Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString());
					// Step 0 has no previous step, so its values are dashes.
					if (i == 0)
					{
						row.Add("ー");
						row.Add("ー");
						row.Add("ー");
					}
					else
					{
						row.Add(stepsHelper.Get(i).strideLength.ToString("N2"));
						row.Add(stepsHelper.Get(i).separation.ToString("N2"));
						row.Add(stepsHelper.Get(i).speed.ToString("N2"));
					}
					row.Add(stepsHelper.Get(i).numFrame.ToString("N0"));
					writer.WriteRow(row);
				}
			}
			catch
			{ }
			finally
			{
				// Any exception while writing is swallowed; the writer is still closed and the
				// main window refocused.
				if (writer != null)
				{
					writer.Close();
					writer.Dispose();
					writer = null;
				}
				MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
				{
					MainWindow.myMainWindows.Activate();
					MainWindow.myMainWindows.Topmost = true;
					MainWindow.myMainWindows.Topmost = false;
					MainWindow.myMainWindows.Focus();
				}));
			}
		}
		//Get
		private void GetAllInfo()
		{
            // Replays the recording frame by frame through CalculateNewValues, with frame indices
            // and file time positions in place of live values. It returns at once in live mode.
            byte typeKinect = 3;
			FileStream fileStreamRx = null;
			List<long> listAllFrames_Bodyoffset = new List<long>();

			#region Recuperar numero de frames recuperados / Recuperar offsets de los frames
			short indexBody = 0;
			if (typeScreen == 1)
			{
				openFileName = WorkSpace.workSpace_playerControl1.FileName;
			}
			else if (typeScreen == 2)
			{
				openFileName = WorkSpace.workSpace_playerControl2.FileName;
			}
			else
			{
				return;
			}
			try
			{
				long numFrame = 0;
				long KinectRelativeTime = 0;
				TimeSpan timePos = TimeSpan.Zero;
				Microsoft.Kinect.Vector4 floorClipPlane = default(Microsoft.Kinect.Vector4);
				ushort numBodys = 0;
				List<IReadOnlyDictionary<JointType, Joint>> JointsBody = new List<IReadOnlyDictionary<JointType, Joint>>();
				List<HandState> HandStateR = new List<HandState>();
				List<HandState> HandStateL = new List<HandState>();
				List<IReadOnlyDictionary<JointType, JointOrientation>> JointsOrientationBody = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
				SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
				// The body file name is built from 21 characters after the last backslash. A
				// shorter folder name makes Substring throw, and only the finally block runs.
				string resultName = openFileName.Substring(openFileName.LastIndexOf('\\') + 1, 21);
				string alltracksFileName = "";
				alltracksFileName = Path.Combine(openFileName, "Kinect-Body-" + resultName + ".kb");
				// Opens the body file, fills the offset of each frame and the device type, and
				// returns the frame count.
				long totalFrame = BodyFile.PlayFileGeneric_Open(alltracksFileName, ref fileStreamRx, ref listAllFrames_Bodyoffset, ref typeKinect);
                var fileState = new FileStateSave(this.openFileName + @"\FileState.info");
                // A saved range with both ends non-negative overrides the whole file; the end
                // index is inclusive.
                if (fileState.fileStateInfo.Start_Frame >= 0 && fileState.fileStateInfo.End_Frame >= 0)
                {
                    this.init_frame = fileState.fileStateInfo.Start_Frame;
                    this.end_Frame = fileState.fileStateInfo.End_Frame;
                }
                else
                {
                    init_frame = 0;
                    end_Frame = totalFrame;
                }
                for (long i = init_frame; i <= end_Frame; i++)
				{
					// Indices outside the offset list are skipped.
					if (i < listAllFrames_Bodyoffset.Count && i >= 0)
					{
						fileStreamRx.Seek(listAllFrames_Bodyoffset[(int)i], SeekOrigin.Begin);
						BodyFile.PlayFileGeneric_GetFrame(typeKinect, fileStreamRx, ref numFrame, ref KinectRelativeTime, ref timePos, ref floorClipPlane, ref numBodys,
							JointsBody, HandStateR, HandStateL, JointsOrientationBody);
						// startTime and endTime come from the first and last replayed frames.
						if (i == init_frame)
						{
							startTime = timePos;
						}
						else if (i == end_Frame)
						{
							endTime = timePos;
						}
						if (JointsBody.Count >= 1)
						{
							// Picks which body in the frame is measured before its joints fill
							// sphereList.
							indexBody = KinectDrive.CalculateBodyID(typeScreen, JointsBody);
							MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, JointsBody, HandStateR, HandStateL, indexBody);
							if (numBodys > 0)
							{
								// Frame time is DateTime.MinValue plus the file's time position,
								// so step time differences are true elapsed time; the index i
								// becomes the step's frame number.
								DateTime date = DateTime.MinValue;
								if (CalculateNewValues(sphereList, i, date.AddMilliseconds(timePos.TotalMilliseconds)))
								{
									//Esto es para que muestre la sphere del adivino al desplayarse la barra final
									sphereList.changeTraking(0);
									// Accepted frames also send sphere 0's track points to the 3D
									// view.
									List<Vector3> Centers = new List<Vector3>();
									List<int> JointTypes = new List<int>();
									List<bool> nonZeroPos = new List<bool>();
									sphereList.GetTrakingPoints(Centers, JointTypes, nonZeroPos);
									OpenTK_Body.Charge_NewTrackingValues(typeScreen, Centers, JointTypes, nonZeroPos);

								}
							}
						}
					}
				}
			}
			finally
			{
				if (fileStreamRx != null)
				{
					fileStreamRx.Close();
				}
			}
			#endregion Recuperar numero de frames recuperados / Recuperar offsets de los frames
		}
        public void RecordMaxScore(string path)
        {
            // Writes the scored results into the recording folder: two chart files, the
            // spine-angle CSV and the score CSV. All steps share one catch, so an exception in
            // chart work skips the score CSV; it is logged at Debug level.
            DRABEVEL.CsvFileWriter writer = null;
            try
            {
                #region 1. Actualizar serie de Chart
                GenerateChartInfo();
                SaveChartInfo(path);
                SaveChartInfo_NotRotate(path);
                #endregion 1. Actualizar serie de Chart
                #region 2. Guardar los ángulos máximos de la columna y sus frames
                SaveSpineAngleRecord(path);
                #endregion 2. Guardar los ángulos máximos de la columna y sus frames
                #region 3. Escribir los datos en el archivo CSV
                // The score file name is built from localised resources; an existing file is
                // replaced.
                string path2 = path + @"\" + Application.Current.TryFindResource("MeasureControl_Walking").ToString() + "-" + Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + "_score.csv";
                if (File.Exists(path2))
                {
                    File.Delete(path2);
                }
                writer = new DRABEVEL.CsvFileWriter(path2);

                DRABEVEL.CsvRow rowOne = new DRABEVEL.CsvRow();
                rowOne.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                rowOne.Add(Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + "(m)");
                rowOne.Add(Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + "(m)");
                rowOne.Add(Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + "(m/min)");
                rowOne.Add(Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString());
                writer.WriteRow(rowOne);
                // Rows after the header are the left, right and total averages, then exactly 10
                // step rows, padded with a blank name and dashes when fewer steps exist.
                rowOne = new DRABEVEL.CsvRow();
                rowOne.Add("Left_Average");
                rowOne.Add(listDataInfo[2].StrideLength.ToString("N2"));
                rowOne.Add(listDataInfo[2].Separation.ToString("N2"));
                rowOne.Add(listDataInfo[2].Speed.ToString("N2"));
                rowOne.Add("ー");
                writer.WriteRow(rowOne);
                rowOne = new DRABEVEL.CsvRow();
                rowOne.Add("Right_Average");
                rowOne.Add(listDataInfo[3].StrideLength.ToString("N2"));
                rowOne.Add(listDataInfo[3].Separation.ToString("N2"));
                rowOne.Add(listDataInfo[3].Speed.ToString("N2"));
                rowOne.Add("ー");
                writer.WriteRow(rowOne);
                rowOne = new DRABEVEL.CsvRow();
                rowOne.Add("Total_Average");
                // Total uses the side with a non-zero stride, or the mean of both; left speed 80
                // and right 84 give 82.
                if (listDataInfo[2].StrideLength == 0)
                {
                    rowOne.Add(listDataInfo[3].StrideLength.ToString("N2"));
                    rowOne.Add(listDataInfo[3].Separation.ToString("N2"));
                    rowOne.Add(listDataInfo[3].Speed.ToString("N2"));
                }
                else if (listDataInfo[3].StrideLength == 0)
                {
                    rowOne.Add(listDataInfo[2].StrideLength.ToString("N2"));
                    rowOne.Add(listDataInfo[2].Separation.ToString("N2"));
                    rowOne.Add(listDataInfo[2].Speed.ToString("N2"));
                }
                else
                {
                    rowOne.Add(((listDataInfo[2].StrideLength + listDataInfo[3].StrideLength) / 2d).ToString("N2"));
                    rowOne.Add(((listDataInfo[2].Separation + listDataInfo[3].Separation) / 2d).ToString("N2"));
                    rowOne.Add(((listDataInfo[2].Speed + listDataInfo[3].Speed) / 2d).ToString("N2"));
                }
                rowOne.Add("ー");
                writer.WriteRow(rowOne);
                for (int i = 0; i < 10; i++)
                {
                    rowOne = new DRABEVEL.CsvRow();
                    if (i < stepsHelper.Count)
                    {
                        if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                        {
                            rowOne.Add(Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString());
                        }
                        else
                        {
                            rowOne.Add(Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString());
                        }
                        // Step 0 has no previous step and gets dashes.
                        if (i == 0)
                        {
                            rowOne.Add("ー");
                            rowOne.Add("ー");
                            rowOne.Add("ー");
                        }
                        else
                        {
                            rowOne.Add(stepsHelper.Get(i).strideLength.ToString("N2"));
                            rowOne.Add(stepsHelper.Get(i).separation.ToString("N2"));
                            rowOne.Add(stepsHelper.Get(i).speed.ToString("N2"));
                        }
                        rowOne.Add(stepsHelper.Get(i).numFrame.ToString("N0"));
                    }
                    else
                    {
                        rowOne.Add("");
                        rowOne.Add("ー");
                        rowOne.Add("ー");
                        rowOne.Add("ー");
                        rowOne.Add("ー");

                    }
                    writer.WriteRow(rowOne);
                }
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                #endregion 3. Escribir los datos en el archivo CSV
            }
            catch (Exception exc)
            {
                LogOut.WriteLine(exc.Message + Environment.NewLine + exc.StackTrace, LogOut.LogLevel.Debug);
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        private void SaveSpineAngleRecord(string path)
        {
            // Writes the four spine-angle extremes with their frames. Its own catch keeps a
            // failure here from stopping the score CSV.
            try
            {
                string path2 = path + @"\" + "SpineAngleRecord.csv";
                if (File.Exists(path2))
                {
                    File.Delete(path2);
                }
                using (var writer = new CsvFileWriter(path2))
                {
                    CsvRow rowTwo = new CsvRow();
                    rowTwo.Add("Value");
                    rowTwo.Add("Angle　(°)");
                    rowTwo.Add("Frame");
                    writer.WriteRow(rowTwo);
                    rowTwo = new CsvRow();
                    rowTwo.Add("Front_Max");
                    rowTwo.Add(SpineBase_FrontMax_Angle.ToString("N2"));
                    rowTwo.Add(SpineBase_FrontMax_Frame.ToString("N0"));
                    writer.WriteRow(rowTwo);

                    rowTwo = new CsvRow();
                    rowTwo.Add("Back_Max");
                    rowTwo.Add(SpineBase_BackMax_Angle.ToString("N2"));
                    rowTwo.Add(SpineBase_BackMax_Frame.ToString("N0"));
                    writer.WriteRow(rowTwo);
                    rowTwo = new CsvRow();

                    rowTwo.Add("Right_Max");
                    rowTwo.Add(SpineBase_RightMax_Angle.ToString("N2"));
                    rowTwo.Add(SpineBase_RightMax_Frame.ToString("N0"));
                    writer.WriteRow(rowTwo);
                    rowTwo = new CsvRow();

                    rowTwo.Add("Left_Max");
                    rowTwo.Add(SpineBase_LeftMax_Angle.ToString("N2"));
                    rowTwo.Add(SpineBase_LeftMax_Frame.ToString("N0"));
                    writer.WriteRow(rowTwo);
                }
            }
            catch (Exception exc)
            {
                LogOut.WriteLine(exc.Message + Environment.NewLine + exc.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        private DateTime GetTime()
		{
			// Live frames use the wall clock; players use the current video time.
			if (typeScreen == 0)
			{
				return DateTime.Now;
			}
			else if (typeScreen == 1)
			{
				return WorkSapace_PlayerControl.TimeFrameVideo1;
			}
			return WorkSapace_PlayerControl.TimeFrameVideo2;
		}

		private long GetFrame()
		{
			// Live frames have no frame number and get 0; players return the current video frame.
			if (typeScreen == 0)
			{
				return 0;
			}
			else if (typeScreen == 1)
			{
				return WorkSapace_PlayerControl.NumFrameVideo1;
			}
			return WorkSapace_PlayerControl.NumFrameVideo2;
		}

		#region Pasar a otra ventana los charts con la info

		private void GenerateChartInfo()
		{
			//Chart 1
			serieCoxisMove = new Series();
			// Rebuilds every chart series. Some are replaced by new objects and the rest cleared
			// and restyled, so each call starts them empty. The per-frame part replays
			// init_frame..end_Frame, so GetAllInfo must have set that range first.
			serieCoxisMove.ChartType = SeriesChartType.Line;
			serieCoxisMove.MarkerStyle = MarkerStyle.Circle;
			serieCoxisMove.XValueType = ChartValueType.Double;
			//Chart 1.1
			serieCoxisMove_Correction = new Series();
			serieCoxisMove_Correction.ChartType = SeriesChartType.Line;
			serieCoxisMove_Correction.MarkerStyle = MarkerStyle.Circle;
			serieCoxisMove_Correction.XValueType = ChartValueType.Double;
			//Chart 2
			serieCoxisMove2 = new Series();
			serieCoxisMove2.ChartType = SeriesChartType.Line;
			serieCoxisMove2.MarkerStyle = MarkerStyle.Circle;
			serieCoxisMove2.XValueType = ChartValueType.Double;
			//Chart 3
			serie = new Series();
			serie.ChartType = SeriesChartType.Line;
			serie.MarkerStyle = MarkerStyle.Circle;
			serie.XValueType = ChartValueType.Double;
			//Chart Left Point
			serieLeft = new Series();
			serieLeft.ChartType = SeriesChartType.Point;
			serieLeft.MarkerStyle = MarkerStyle.Circle;
			serieLeft.XValueType = ChartValueType.Double;
			serieLeft.Color = System.Drawing.Color.Red;
			serieLeft.MarkerSize = 10;
			serieLeft.Name = "LEFT STEP";
			//Chart Right Point
			serieRight = new Series();
			serieRight.ChartType = SeriesChartType.Point;
			serieRight.MarkerStyle = MarkerStyle.Circle;
			serieRight.XValueType = ChartValueType.Double;
			serieRight.Color = System.Drawing.Color.Blue;
			serieRight.MarkerSize = 10;
			serieRight.Name = "RIGHT STEP";
			//Chart 4L Correction
			serieKneeLeft_Correction.Points.Clear();
			serieKneeRight_Correction.Points.Clear();
			serieKneeLeft_NotCorrection.Points.Clear();
			serieKneeRight_NotCorrection.Points.Clear();
			serieKneeLeftToSpineDistant.Points.Clear();
			serieKneeRightToSpineDistant.Points.Clear();
			serieKneeLeft_HipFootLine_Distant.Points.Clear();
			serieKneeRight_HipFootLine_Distant.Points.Clear();
			serieSpineFrontView.Points.Clear();
			serieSpineSideView.Points.Clear();
			serieKneeLeft_Correction.ChartType = SeriesChartType.Line;
			serieKneeLeft_Correction.MarkerStyle = MarkerStyle.Circle;
			serieKneeLeft_Correction.XValueType = ChartValueType.Double;
			serieKneeLeft_Correction.Color = System.Drawing.Color.Red;
			//Chart 4R Correction
			serieKneeRight_Correction.ChartType = SeriesChartType.Line;
			serieKneeRight_Correction.MarkerStyle = MarkerStyle.Circle;
			serieKneeRight_Correction.XValueType = ChartValueType.Double;
			serieKneeRight_Correction.Color = System.Drawing.Color.Blue;
			//Chart 4L Not Correction
			serieKneeLeft_NotCorrection.ChartType = SeriesChartType.Line;
			serieKneeLeft_NotCorrection.MarkerStyle = MarkerStyle.Circle;
			serieKneeLeft_NotCorrection.XValueType = ChartValueType.Double;
			serieKneeLeft_NotCorrection.Color = System.Drawing.Color.Red;
			//Chart 4R Not Correction
			serieKneeRight_NotCorrection.ChartType = SeriesChartType.Line;
			serieKneeRight_NotCorrection.MarkerStyle = MarkerStyle.Circle;
			serieKneeRight_NotCorrection.XValueType = ChartValueType.Double;
			serieKneeRight_NotCorrection.Color = System.Drawing.Color.Blue;
			//
			serieKneeLeftToSpineDistant.ChartType = SeriesChartType.Line;
			serieKneeLeftToSpineDistant.MarkerStyle = MarkerStyle.Circle;
			serieKneeLeftToSpineDistant.XValueType = ChartValueType.Double;
			serieKneeLeftToSpineDistant.Color = System.Drawing.Color.Red;
			serieKneeRightToSpineDistant.ChartType = SeriesChartType.Line;
			serieKneeRightToSpineDistant.MarkerStyle = MarkerStyle.Circle;
			serieKneeRightToSpineDistant.XValueType = ChartValueType.Double;
			serieKneeRightToSpineDistant.Color = System.Drawing.Color.Blue;
			//Chart Left Point Correction
			serieLeft_Position_Correction = new Series();
			serieLeft_Position_Correction.ChartType = SeriesChartType.Point;
			serieLeft_Position_Correction.MarkerStyle = MarkerStyle.Circle;
			serieLeft_Position_Correction.XValueType = ChartValueType.Double;
			serieLeft_Position_Correction.Color = System.Drawing.Color.Red;
			serieLeft_Position_Correction.MarkerSize = 10;
			serieLeft_Position_Correction.Name = "LEFT STEP";
			//Chart Right Point Correction
			serieRight_Position_Correction = new Series();
			serieRight_Position_Correction.ChartType = SeriesChartType.Point;
			serieRight_Position_Correction.MarkerStyle = MarkerStyle.Circle;
			serieRight_Position_Correction.XValueType = ChartValueType.Double;
			serieRight_Position_Correction.Color = System.Drawing.Color.Blue;
			serieRight_Position_Correction.MarkerSize = 10;
			serieRight_Position_Correction.Name = "RIGHT STEP";
			//Chart Left Point Not Correction
			serieLeft_Position_NotCorrection = new Series();
			serieLeft_Position_NotCorrection.ChartType = SeriesChartType.Point;
			serieLeft_Position_NotCorrection.MarkerStyle = MarkerStyle.Circle;
			serieLeft_Position_NotCorrection.XValueType = ChartValueType.Double;
			serieLeft_Position_NotCorrection.Color = System.Drawing.Color.Red;
			serieLeft_Position_NotCorrection.MarkerSize = 10;
			serieLeft_Position_NotCorrection.Name = "LEFT STEP";
			//Chart Right Point Not Correction
			serieRight_Position_NotCorrection = new Series();
			serieRight_Position_NotCorrection.ChartType = SeriesChartType.Point;
			serieRight_Position_NotCorrection.MarkerStyle = MarkerStyle.Circle;
			serieRight_Position_NotCorrection.XValueType = ChartValueType.Double;
			serieRight_Position_NotCorrection.Color = System.Drawing.Color.Blue;
			serieRight_Position_NotCorrection.MarkerSize = 10;
			serieRight_Position_NotCorrection.Name = "RIGHT STEP";
			//
			serieKneeLeft_HipFootLine_Distant.ChartType = SeriesChartType.Line;
			serieKneeLeft_HipFootLine_Distant.MarkerStyle = MarkerStyle.Circle;
			serieKneeLeft_HipFootLine_Distant.XValueType = ChartValueType.Double;
			serieKneeLeft_HipFootLine_Distant.Color = System.Drawing.Color.Red;
			serieKneeRight_HipFootLine_Distant.ChartType = SeriesChartType.Line;
			serieKneeRight_HipFootLine_Distant.MarkerStyle = MarkerStyle.Circle;
			serieKneeRight_HipFootLine_Distant.XValueType = ChartValueType.Double;
			serieKneeRight_HipFootLine_Distant.Color = System.Drawing.Color.Blue;
			//
			serieSpineFrontView.ChartType = SeriesChartType.Line;
			serieSpineFrontView.MarkerStyle = MarkerStyle.Circle;
			serieSpineFrontView.XValueType = ChartValueType.Double;
			serieSpineFrontView.Color = System.Drawing.Color.Red;
			serieSpineSideView.ChartType = SeriesChartType.Line;
			serieSpineSideView.MarkerStyle = MarkerStyle.Circle;
			serieSpineSideView.XValueType = ChartValueType.Double;
			serieSpineSideView.Color = System.Drawing.Color.Blue;
			//Not Used
			serieHip_KneeZDiference_Rigt = new Series();
			// These four series are rebuilt per call and saved in both chart files.
			serieAnkle_KneeZDiference_Rigt = new Series();
			serieHip_KneeZDiference_Left = new Series();
			serieAnkle_KneeZDiference_Left = new Series();

			#region Plotar profundidad pies
			// Stays 0 until the first plotted frame sets the rotation angle and the floor
			// baseline.
			int resultVersion = 0;
			byte typeKinect = 3;
			string fileName = "";
			FileStream fileStreamRx = null;
			List<long> listAllFrames_Bodyoffset = new List<long>();
			//
			chartFrameReference.Clear();
			#region Recuperar numero de frames recuperados / Recuperar offsets de los frames
			if (typeScreen == 1)
			{
				fileName = WorkSpace.workSpace_playerControl1.FileName;
			}
			else if (typeScreen == 2)
			{
				fileName = WorkSpace.workSpace_playerControl2.FileName;
			}
			else
			{
				// Live mode has no recording, so it only refocuses the main window.
				MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
				{
					MainWindow.myMainWindows.Activate();
					MainWindow.myMainWindows.Topmost = true;
					MainWindow.myMainWindows.Topmost = false;
					MainWindow.myMainWindows.Focus();
				}));
				return;
			}

			try
			{
				long numFrame = 0;
				long KinectRelativeTime = 0;
				TimeSpan timePos = TimeSpan.Zero;
				Microsoft.Kinect.Vector4 floorClipPlane = default(Microsoft.Kinect.Vector4);
				ushort numBodys = 0;
				List<IReadOnlyDictionary<JointType, Joint>> JointsBody = new List<IReadOnlyDictionary<JointType, Joint>>();
				List<HandState> HandStateR = new List<HandState>();
				List<HandState> HandStateL = new List<HandState>();
				List<IReadOnlyDictionary<JointType, JointOrientation>> JointsOrientationBody = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
				SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
				short indexBody = 0;
				string resultName = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
				string alltracksFileName = "";
				alltracksFileName = Path.Combine(fileName, "Kinect-Body-" + resultName + ".kb");
				long totalFrame = BodyFile.PlayFileGeneric_Open(alltracksFileName, ref fileStreamRx, ref listAllFrames_Bodyoffset, ref typeKinect);
				//============================================================================
				double distantFloor = 0;
				// Step points start at index 1, since step 0 has no stride. Left strides are
				// negated so left steps plot on the negative side, with the frame as Y.
				for (int i = 1; i < stepsHelper.Count; i++)
				{
					if (stepsHelper.Get(i).side == 0)
					{
						serieLeft.Points.AddXY(-stepsHelper.Get(i).strideLength, stepsHelper.Get(i).numFrame);
						serieLeft.Points[serieLeft.Points.Count - 1].Label = Application.Current.TryFindResource("MeasureControl_Walking_Frame")?.ToString() + ": " + stepsHelper.Get(i).numFrame.ToString();
					}
					else
					{
						serieRight.Points.AddXY(stepsHelper.Get(i).strideLength, stepsHelper.Get(i).numFrame);
						serieRight.Points[serieRight.Points.Count - 1].Label = Application.Current.TryFindResource("MeasureControl_Walking_Frame")?.ToString() + ": " + stepsHelper.Get(i).numFrame.ToString();
					}
				}
				//====================================
				for (long i = init_frame; i <= end_Frame; i++)
				{
					if (i < listAllFrames_Bodyoffset.Count && i >= 0)
					{
						fileStreamRx.Seek(listAllFrames_Bodyoffset[(int)i], SeekOrigin.Begin);
						BodyFile.PlayFileGeneric_GetFrame(typeKinect, fileStreamRx, ref numFrame, ref KinectRelativeTime, ref timePos, ref floorClipPlane, ref numBodys,
							JointsBody, HandStateR, HandStateL, JointsOrientationBody);
						if (JointsBody.Count >= 1)
						{
							indexBody = KinectDrive.CalculateBodyID(typeScreen, JointsBody);
							MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, JointsBody, HandStateR, HandStateL, indexBody);
							if (numBodys > 0)
							{
								// Same 40-unit filter as CalculateNewValues.
								if (lessThan4m)
								{
									if (sphereList.GetPositionSphere(0).Z > 40f)
									{
										continue;
									}
								}
								// This is the exact negation of CalculateNewValues' rejection
								// test, so the same frames are plotted as are accepted there.
								if ((sphereList.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking ||
						sphereList.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking) &&
						((sphereList.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking &&
						sphereList.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking) || sphereList.GetPositionSphere(0).Z >= 15) &&
						(sphereList.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking ||
						sphereList.GetJointTrakingState(13) == SpheresList.Sphere.JointTrackingState.Tracking) &&
						(sphereList.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking ||
						sphereList.GetJointTrakingState(17) == SpheresList.Sphere.JointTrackingState.Tracking))
								{
									if (resultVersion < 1)
									{
										// The first plotted frame fixes the rotation angle and the
										// floor baseline: the distance to the floor plane when
										// CameraAngle_Correct is set, otherwise the raw camera Y.
										this.CorrectRotationChart1_CalculateAngle(new Point((double)(sphereList.GetPositionSphere(0).X / 10f), (double)(sphereList.GetPositionSphere(0).Z / 10f)));

                                        if(MainWindow.CameraAngle_Correct)
                                        {
                                            distantFloor = _3D_geometric.Distant_Floor(sphereList.Get_SphereKinectPosition(0), floorClipPlane);
                                        }
                                        else
                                        {
                                            distantFloor = sphereList.Get_SphereKinectPosition(0).Y;
                                        }

										resultVersion++;
									}
									// Foot difference chart: left minus right depth in metres
									// against the frame index.
									serie.Points.AddXY((float)(sphereList.GetPositionSphere(14).Z - sphereList.GetPositionSphere(18).Z) / 10, i);
									// Spine base path with depth on X and sideways position on Y;
									// the corrected copy is rotated before the axes are swapped.
									serieCoxisMove.Points.AddXY(sphereList.GetPositionSphere(0).Z / 10f, sphereList.GetPositionSphere(0).X / 10f);
									Point p = CorrectRotationChart1_RotatePoint(new Point((double)(sphereList.GetPositionSphere(0).X / 10f), (double)(sphereList.GetPositionSphere(0).Z / 10f)));
									serieCoxisMove_Correction.Points.AddXY(p.Y, p.X);
									double position_say_Cogemos = 0;
                                    if (MainWindow.CameraAngle_Correct)
                                    {
                                        position_say_Cogemos = _3D_geometric.Distant_Floor(sphereList.Get_SphereKinectPosition(0), floorClipPlane);
                                    }
                                    else
                                    {
                                        position_say_Cogemos = sphereList.Get_SphereKinectPosition(0).Y;
                                    }
									// Height of sphere 0 relative to the first plotted frame.
									serieCoxisMove2.Points.AddXY(sphereList.GetPositionSphere(0).Z / 10f, position_say_Cogemos - distantFloor);
									//Chart Rodillas
									serieKneeLeft_NotCorrection.Points.AddXY(sphereList.GetPositionSphere(13).Z / 10f, sphereList.GetPositionSphere(13).X / 10f);
									p = CorrectRotationChart1_RotatePoint(new Point((double)(sphereList.GetPositionSphere(13).X / 10f), (double)(sphereList.GetPositionSphere(13).Z / 10f)));
									serieKneeLeft_Correction.Points.AddXY(p.Y, p.X);
									serieKneeRight_NotCorrection.Points.AddXY(sphereList.GetPositionSphere(17).Z / 10f, sphereList.GetPositionSphere(17).X / 10f);
									p = CorrectRotationChart1_RotatePoint(new Point((double)(sphereList.GetPositionSphere(17).X / 10f), (double)(sphereList.GetPositionSphere(17).Z / 10f)));
									serieKneeRight_Correction.Points.AddXY(p.Y, p.X);
									// Sideways distance of each knee from sphere 0.
									serieKneeLeftToSpineDistant.Points.AddXY(sphereList.GetPositionSphere(13).Z / 10f, (sphereList.GetPositionSphere(13).X - sphereList.GetPositionSphere(0).X) / 10f);
									serieKneeRightToSpineDistant.Points.AddXY(sphereList.GetPositionSphere(17).Z / 10f, (sphereList.GetPositionSphere(17).X - sphereList.GetPositionSphere(0).X) / 10f);
									// Distance of sphere 13 from the line through spheres 12 and
									// 15 in the X-Y plane; the left value is negated before
									// plotting.
									Vector2 p1 = new Vector2(sphereList.GetPositionSphere(13).X, sphereList.GetPositionSphere(13).Y);
									Vector2 p2 = new Vector2(sphereList.GetPositionSphere(12).X, sphereList.GetPositionSphere(12).Y);
									Vector2 p3 = new Vector2(sphereList.GetPositionSphere(15).X, sphereList.GetPositionSphere(15).Y);
									serieKneeLeft_HipFootLine_Distant.Points.AddXY(sphereList.GetPositionSphere(13).Z / 10f, -_2D_geometric.Point_to_2PointLine_Distant(p1, p2, p3) / 10);
									p1 = new Vector2(sphereList.GetPositionSphere(17).X, sphereList.GetPositionSphere(17).Y);
									p2 = new Vector2(sphereList.GetPositionSphere(16).X, sphereList.GetPositionSphere(16).Y);
									p3 = new Vector2(sphereList.GetPositionSphere(19).X, sphereList.GetPositionSphere(19).Y);
									serieKneeRight_HipFootLine_Distant.Points.AddXY(sphereList.GetPositionSphere(17).Z / 10f, _2D_geometric.Point_to_2PointLine_Distant(p1, p2, p3) / 10);
									//

									//Chart Pies Diference
									double[] EulerAngle3 = sphereList.GetEulerAngle3(0, 20, 0, 0, 1280, 720, true, true, true, true, false, false, false, false);
									//
									serieSpineFrontView.Points.AddXY(i, EulerAngle3[0]);
									// Spine angles per frame: index 0 as front view, index 1 as
									// side view.
									serieSpineSideView.Points.AddXY(i, EulerAngle3[1]);
									//
									serieHip_KneeZDiference_Rigt.Points.AddXY(i, (sphereList.GetPositionSphere(17).Z - sphereList.GetPositionSphere(16).Z) / 10);
									serieAnkle_KneeZDiference_Rigt.Points.AddXY(i, (sphereList.GetPositionSphere(17).Z - sphereList.GetPositionSphere(18).Z) / 10);
									serieHip_KneeZDiference_Left.Points.AddXY(i, (sphereList.GetPositionSphere(13).Z - sphereList.GetPositionSphere(12).Z) / 10);
									serieAnkle_KneeZDiference_Left.Points.AddXY(i, (sphereList.GetPositionSphere(13).Z - sphereList.GetPositionSphere(14).Z) / 10);
									// One frame index per plotted frame keeps chartFrameReference
									// aligned with the per-frame series.
									chartFrameReference.Add(i);
								}
							}
						}
					}
				}
				// Every step, step 0 included, is plotted in rotated and unrotated form.
				for (int i = 0; i < stepsHelper.Count; i++)
				{
					Point p = CorrectRotationChart1_RotatePoint(new Point((double)(stepsHelper.Get(i).position.X / 10f), (double)(stepsHelper.Get(i).position.Z / 10f)));
					if (stepsHelper.Get(i).side == 0)
					{
						serieLeft_Position_NotCorrection.Points.AddXY(stepsHelper.Get(i).position.Z / 10f, stepsHelper.Get(i).position.X / 10f);
						serieLeft_Position_Correction.Points.AddXY(p.Y, p.X);
					}
					else
					{
						serieRight_Position_NotCorrection.Points.AddXY(stepsHelper.Get(i).position.Z / 10f, stepsHelper.Get(i).position.X / 10f);
						serieRight_Position_Correction.Points.AddXY(p.Y, p.X);
					}
				}
			}
			catch
			{ }
			finally
			{
				// Reading errors end plotting silently through the empty catch; the stream is
				// closed either way.
				if (fileStreamRx != null)
				{
					fileStreamRx.Close();
				}
			}
			#endregion Recuperar numero de frames recuperados / Recuperar offsets de los frames

			#endregion Plotar profundidad pies
		}

		private void btnChart_Click(object sender, RoutedEventArgs e)
		{
			//Seleccionar el chart
			List<string> strings = new List<string>();
			// Lets the user pick one of two charts, regenerates the series and shows the chosen
			// one modally; any other selection shows nothing.
			strings.Add(Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_Title").ToString());
			strings.Add(Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_Title").ToString());
			ChartSelect chartSelect = new ChartSelect(400, strings);
			chartSelect.Owner = this;
			chartSelect.ShowDialog();
			//Actualizar serie
			GenerateChartInfo();
			//Mostrar el chart
			if (chartSelect.SelectedOption == 0)
			{
				//Foot Diferences
				List<Series> list_serie = new List<Series>();
				list_serie.Add(serie);
				list_serie.Add(serieLeft);
				list_serie.Add(serieRight);
				// The Y axis starts at the first plotted frame rounded down to a multiple of 30:
				// frame 95 gives 90. The X axis spans -1.5 to 1.5 m in steps of 0.5.
				double iniPosition = serie.Points.Count > 0 ? ((int)(serie.Points[0].YValues[0] / 30)) * 30 : 0;
				Chart.Chart chart = new DRABEVEL.Chart.Chart(Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_Title").ToString(), list_serie,
					Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_AxisXTitle").ToString(), -1.5, 1.5, 0.5,
					Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_AxisYTitle").ToString(), iniPosition, null, 30);
				chart.Owner = this;
				chart.ShowDialog();
			}
			else if (chartSelect.SelectedOption == 1)
			{
				#region Chart Otra forma de informar el movimiento del cuerpo
				//Chart 1
				List<Series> list_serieCoxisMove = new List<Series>();
				list_serieCoxisMove.Add(serieCoxisMove);
				//Chart 1.1
				List<Series> list_serieCoxisMove_Correction = new List<Series>();
				list_serieCoxisMove_Correction.Add(serieCoxisMove_Correction);
				//Chart 2
				List<Series> list_serieCoxisMove2 = new List<Series>();
				list_serieCoxisMove2.Add(serieCoxisMove2);
				ChartX2 chart = new DRABEVEL.Chart.ChartX2(Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_Title").ToString(), Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_SubTitle1").ToString(),
					list_serieCoxisMove, Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisXTitle1").ToString(), 1.5, null, 0.5,
					true, Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisYTitle1").ToString(), -0.15, 0.15, 0.05,
					false, Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_SubTitle2").ToString(), list_serieCoxisMove2, Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisXTitle2").ToString(), 1.5, null, 0.5,
					true, Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisYTitle2").ToString(), -0.5, 0.5, 0.1,
					false);
				// The rotated spine base path is attached as an alternative view of the first
				// chart.
				chart.AddCorrectRotation_Chart1(list_serieCoxisMove_Correction);
				chart.Owner = this;
				chart.ShowDialog();
				#endregion Chart Otra forma de informar el movimiento del cuerpo
			}
			MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}
		private void SaveChartInfo(string folderPath)
		{
			// Serialises 21 objects one after another with BinaryFormatter: 20 point lists in
			// fixed order, then chartFrameReference. A reader must deserialise them in this order.
			// FileMode.Create replaces an existing file, and exceptions propagate after the stream
			// is closed.
			string file = folderPath + @"\" + "ChartSeries.Info";
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream(file, FileMode.Create);
				BinaryFormatter serializer = new BinaryFormatter();
				#region Chart
				serializer.Serialize(fileStream, DataPointCollection_To_List(serie.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieLeft.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieRight.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieCoxisMove.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieCoxisMove_Correction.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieCoxisMove2.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeLeft_Correction.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeRight_Correction.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeLeftToSpineDistant.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeRightToSpineDistant.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieLeft_Position_Correction.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieRight_Position_Correction.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeLeft_HipFootLine_Distant.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeRight_HipFootLine_Distant.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieSpineFrontView.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieSpineSideView.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieHip_KneeZDiference_Rigt.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieAnkle_KneeZDiference_Rigt.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieHip_KneeZDiference_Left.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieAnkle_KneeZDiference_Left.Points));
				serializer.Serialize(fileStream, this.chartFrameReference);
				#endregion Chart
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}
		private void SaveChartInfo_NotRotate(string folderPath)
		{
			// Same layout as SaveChartInfo with unrotated series in the rotated slots; the fifth
			// slot repeats the unrotated spine base path.
			string file = Path.Combine(folderPath, "ChartSeries_NotRotate.Info");
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream(file, FileMode.Create);
				BinaryFormatter serializer = new BinaryFormatter();
				#region Chart
				serializer.Serialize(fileStream, DataPointCollection_To_List(serie.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieLeft.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieRight.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieCoxisMove.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieCoxisMove.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieCoxisMove2.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeLeft_NotCorrection.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeRight_NotCorrection.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeLeftToSpineDistant.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeRightToSpineDistant.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieLeft_Position_NotCorrection.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieRight_Position_NotCorrection.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeLeft_HipFootLine_Distant.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieKneeRight_HipFootLine_Distant.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieSpineFrontView.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieSpineSideView.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieHip_KneeZDiference_Rigt.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieAnkle_KneeZDiference_Rigt.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieHip_KneeZDiference_Left.Points));
				serializer.Serialize(fileStream, DataPointCollection_To_List(serieAnkle_KneeZDiference_Left.Points));
				serializer.Serialize(fileStream, this.chartFrameReference);
				#endregion Chart
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		private List<Point> DataPointCollection_To_List(DataPointCollection dataPointCollection)
		{
			// Keeps X and the first Y value of each point; any other Y values are dropped.
			List<Point> points = new List<Point>();
			foreach (DataPoint item in dataPointCollection)
			{
				points.Add(new Point(item.XValue, item.YValues[0]));
			}
			return points;
		}
		#endregion Pasar a otra ventana los charts con la info

		#region Corregir rotación de los charts con vectores

		private void CorrectRotationChart1_CalculateAngle(Point coxiPosition_First)
		{
			// Angle between the first spine base position, as an (X, Z) direction, and the +Z
			// axis: acos of the dot product over the lengths, both 1 after normalising.
			Vector vectorRefer = new Vector(coxiPosition_First.X, coxiPosition_First.Y); vectorRefer.Normalize();
			Vector normalPos = new Vector(0, 1);
			double angleRadian = Math.Acos((normalPos.X * vectorRefer.X + normalPos.Y * vectorRefer.Y) / (Math.Sqrt(Math.Pow(normalPos.X, 2) + Math.Pow(normalPos.Y, 2)) * Math.Sqrt(Math.Pow(vectorRefer.X, 2) + Math.Pow(vectorRefer.Y, 2))));
			// A negative X gives a negative angle, so rotating by it brings that first point onto
			// the depth axis from either side.
			if (coxiPosition_First.X < 0)
			{
				CorrectRotationChart1_AngleRadian = -angleRadian;
			}
			else
			{
				CorrectRotationChart1_AngleRadian = angleRadian;
			}
		}

		private Point CorrectRotationChart1_RotatePoint(Point pointToRotate)
		{
			// Rotates counter-clockwise by the stored angle and rounds to 2 decimals. For a first
			// point (1, 1) the angle is π/4, and (1, 1) becomes (0, 1.41).
			return new Point()
			{
				X = Math.Round(pointToRotate.X * Math.Cos(CorrectRotationChart1_AngleRadian) - pointToRotate.Y * Math.Sin(CorrectRotationChart1_AngleRadian), 2),
				Y = Math.Round(pointToRotate.X * Math.Sin(CorrectRotationChart1_AngleRadian) + pointToRotate.Y * Math.Cos(CorrectRotationChart1_AngleRadian), 2)
			};
		}
		#endregion Corregir rotación de los charts con vectores

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Any mouse-up over this window hands focus back to the main window.
			MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			// A pending auto-stop is dropped when the window unloads.
			if (this.automaticStop_Timer != null)
			{
				this.automaticStop_Timer.Stop();
				this.automaticStop_Timer = null;
			}
		}

		/// <summary>
		/// Runs once: the timer is stopped and dropped before the record button is pressed, and the
		/// button is only pressed while still recording.
		/// </summary>
		private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
		{
			this.automaticStop_Timer.Stop();
			this.automaticStop_Timer = null;
			if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
			{
				WorkSpace.StopRecord_CaseFlag = true;
				WorkSpace.workSpace_RecordControl2.btRecPress();
			}
		}

		public void CancelAutoStopTime()
		{
			// Drops a pending auto-stop before it fires. AutoStop stays set, so no new timer is
			// made until Reset.
			if (this.automaticStop_Timer != null)
			{
				this.automaticStop_Timer.Stop();
				this.automaticStop_Timer = null;
			}
		}

		private void btnMinimize_Click(object sender, RoutedEventArgs e)
		{
			// Minimising is delegated per screen type.
			MeasureHelper.Window_Minimize(this.typeScreen);
		}

		public _3D_Steps.Step Get_2mStep_Frame()
		{
			// Finds the step nearest a depth of 20 (2 m): the first step at or below 20, or the
			// one before it if that is closer. Depths 23 then 18 compare 3 with 2, so 18 wins.
			// With none at or below 20 it returns step 0; any exception returns null.
			try
			{
				//Buscar el paso más cercano a los 2 metros
				int number = 0;
				for (int i = 0; i < this.stepsHelper.Count; i++)
				{
					if (this.stepsHelper.Get(i).position.Z <= 20)
					{
						number = i;
						break;
					}
				}
				if (number > 0)
				{
					if ((this.stepsHelper.Get(number - 1).position.Z - 20) < (20 - this.stepsHelper.Get(number).position.Z))
					{
						number = number - 1;
					}
				}
				return this.stepsHelper.Get(number);
			}
			catch
			{ }
			return null;
		}

		#region Closing
		// Limpia las referencias a esta ventana y el seguimiento 3D
		protected virtual void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            // Each mode clears its own slot in MeasureHelper and removes its tracking. The live
            // window also unsubscribes the no-body handler and restores the bone width values
            // changed by the version 5 constructor.
            switch (typeScreen)
			{
				case 0:
					MeasureHelper.measureControlLive = null;
					BodyFile.SendNoBodyDetected -= BodyFile_SendNoBodyDetected;
					if (WorkSpace.workSpace_playerControl2 != null)
					{
						((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("");
					}
					else
					{
						((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("");
					}
					if (this.isMeasureParameterChanged)
					{
						this.isMeasureParameterChanged = false;
						MainWindow.Bone_Widht = this.boneWidth_backUp;
						MainWindow.Bone_Widht_Widht_Active = this.boneWidthActivated_backUp;
					}
					break;
				case 1:
					MeasureHelper.measureControlPlay1 = null;
					((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("");
					break;
				case 2:
					MeasureHelper.measureControlPlay2 = null;
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("");
					break;
			}
			// Cleared for every mode.
			WorkSpace.liveComment = "";
		}

		#endregion Closing
	}
}
