/*
 * Builds the result window for one stored course session, whose data lives in a results folder on
 * disk. The constructor snapshots the current 3D view angles and screen types, reads the folder's
 * Comment.txt and lists its subfolders. When the window loads, it fills the header text on each
 * page, the patient code, the date parsed from the folder name and a QR code, and only then runs
 * GenerateReport. SaveOriginalValues must run before the window changes any workspace state, so
 * the snapshot reflects how the workspace was before this window opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using DRABEVEL.Lib;

namespace DRABEVEL.CourseResult
{
	/// <summary>
	/// CourseResult_TelmeVik_Parkinson.xaml 的互動邏輯
	/// </summary>
	public partial class CourseResult_TelmeVik_Parkinson : Window
	{
		//Valores originales
		public void SaveOriginalValues()
		{
			//Angulos
			UInt16[] vars = null;
			// Each 3D view is optional; when view 1 is absent its angle fields keep their default
			// of zero.
			if (WorkSpace.workSpace_view1_3D != null)
			{
				// GetAnglesValues is read as index 0 = X angle and index 1 = Y angle, so the
				// returned array must hold at least two values.
				vars = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
				originalAngleX = vars[0];
				originalAngleY = vars[1];
			}
			//Type
			if ((!WorkSpace.LinkModo) || (WorkSpace.numLinkModo != 2))
			{ //Si no estamos en el modo link o estamos en el modo link pero el numLink es 1
				// Outside link mode, or in link mode with numLinkModo other than 2, screen 1 takes
				// player 1's type if a player 1 control exists, otherwise the live type.
				if (WorkSpace.workSpace_playerControl1 != null)
					originalScreenType = WorkSpace.screen1_Player1_Type;
				else
					originalScreenType = WorkSpace.screen1_Live_Type;
			}
			else
			{ //Si estamos en el modo Link y es el 2
				// Link mode with numLinkModo 2 makes screen 1 follow player 2 instead of player 1.
				if (WorkSpace.workSpace_playerControl2 != null)
					originalScreenType = WorkSpace.screen1_Player2_Type;
				else
					originalScreenType = WorkSpace.screen1_Live_Type;
			}

			//Angulos
			if (WorkSpace.workSpace_view2_3D != null)
			{
				// Same capture as for view 1, stored in the second set of fields.
				vars = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
				originalAngleX2 = vars[0];
				originalAngleY2 = vars[1];
			}

			//Type
			if ((!WorkSpace.LinkModo) || (WorkSpace.numLinkModo != 1))
			{ //Si no estamos en el modo link o estamos en el modo link pero el numLink es 2
				// Mirror of the screen 1 logic. For example, with LinkModo true and numLinkModo 1,
				// screen 1 takes the first branch because 1 != 2, and screen 2 takes the else
				// branch below and reads screen2_Player1_Type.
				if (WorkSpace.workSpace_playerControl2 != null)
					originalScreenType2 = WorkSpace.screen2_Player2_Type;
				else
					originalScreenType2 = WorkSpace.screen2_Live_Type;
			}
			else
			{ //Si estamos en el modo Link y es el 1
				// In link mode 1, screen 2 follows player 1 when that player control exists.
				if (WorkSpace.workSpace_playerControl1 != null)
					originalScreenType2 = WorkSpace.screen2_Player1_Type;
				else
					originalScreenType2 = WorkSpace.screen2_Live_Type;
			}
		}
		#region Variables
		
		/// <summary>
		/// Results folder passed to the constructor; the date shown in the header is parsed from
		/// its name.
		/// </summary>
		string                  folderCoursePath;
		/// <summary>
		/// Raw text of Comment.txt; stays null when that file is missing or fails to read.
		/// </summary>
		string                  fileComment;
		/// <summary>
		/// Set from the constructor argument (default false).
		/// </summary>
		bool                    refreshScore = false;
		/// <summary>
		/// Set from the constructor argument (default 1).
		/// </summary>
		byte                    version = 1;

		//Datos a mostrar
		System.Windows.Forms.DataVisualization.Charting.Series serie_01_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		/// <summary>
		/// Every chart Series is created empty when the window is constructed; the number prefix in
		/// each name groups it with an exercise.
		/// </summary>
		System.Windows.Forms.DataVisualization.Charting.Series serie_01_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_02_ReachCm = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_02_ShoulderFlexion = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_02_TrunkSagittal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_03_PlanoFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_03_PlanoSagital = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_09_FlexionCodo = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_09_AbduccionHombro = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_10_FlexionCodo = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_10_AbduccionHombro = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_11_FlexionCodo = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_11_AbduccionHombro = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_12_FlexionCodo = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_12_AbduccionHombro = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_13_FlexionCadera = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_14_FlexionCadera = new System.Windows.Forms.DataVisualization.Charting.Series();

		/// <summary>
		/// The 90 and 180 variants each hold three angle series (frontal, horizontal, elbow) for
		/// groups 13 and 14.
		/// </summary>
		System.Windows.Forms.DataVisualization.Charting.Series serie_13_90_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_13_90_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_13_90_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_13_180_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_13_180_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_13_180_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_14_90_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_14_90_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_14_90_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_14_180_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_14_180_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.Series serie_14_180_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();

		/// <summary>
		/// Null unless Comment.txt exists and both the read and the directory listing succeed.
		/// </summary>
		string[]                folderCoursePath_Content; //Guarda el contenido de la carpeta de resultados (Lista de ejercicios)
		List<Int64> frameList = new List<Int64>();//Guarda la lista de frames del punto de control

		/// <summary>
		/// These six fields are filled only by SaveOriginalValues; the fields ending in 2 belong to
		/// view/screen 2.
		/// </summary>
		WorkSpace.ScreenType originalScreenType;
		UInt16 originalAngleX;
		UInt16 originalAngleY;
		WorkSpace.ScreenType originalScreenType2;
		UInt16 originalAngleX2;
		UInt16 originalAngleY2;

		/// <summary>
		/// Timer instance is created with the window; nothing in this code configures or starts it.
		/// </summary>
		DispatcherTimer         dispatcherTimer = new DispatcherTimer();
		bool                    controlTime_ForceFinish = false;
		/// <summary>
		/// The three bone colours start as default(Color) until something assigns them.
		/// </summary>
		System.Drawing.Color    boneColor_Live_OriginalValue = default(System.Drawing.Color);
		System.Drawing.Color    boneColor_Play1_OriginalValue = default(System.Drawing.Color);
		System.Drawing.Color    boneColor_Play2_OriginalValue = default(System.Drawing.Color);

		WaitDialog              waitDialog;

		//Path
		string                  csvExercisePath_Equilibrio_Bipedestación;
		/// <summary>
		/// All exercise path fields start null; nothing in this code assigns them.
		/// </summary>
		string                  csvExercisePath_Functional_Reach;
		string                  csvExercisePath_Marcha_Bipedestación;
		string                  csvExerciseNumber_Giro180_Marcha;
		string                  csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90;
		string                  csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180;
		string                  csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90;
		string                  csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180;
		string                  csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Der;
		string                  csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Izq;
		string                  csvExerciseNumber_Test_RodillaBoca_Der;
		string                  csvExerciseNumber_Test_RodillaBoca_Izq;
		string                  csvExerciseNumber_Flexión_Cadera_Sedentación_Der;
		string                  csvExerciseNumber_Flexión_Cadera_Sedentación_Izq;

		//Num tipos de ejercicios
		byte                    exerciseNumber_Equilibrio_Bipedestación = 0;
		/// <summary>
		/// Exercise indices run from 0 to 13, fourteen in total, with right (Der) and left (Izq)
		/// variants numbered as consecutive pairs.
		/// </summary>
		byte                    exerciseNumber_Functional_Reach = 1;
		byte                    exerciseNumber_Marcha_Bipedestación = 2;
		byte                    exerciseNumber_Giro180_Marcha = 3;
		byte                    exerciseNumber_FlexiónHombro_90_Der = 4;
		byte                    exerciseNumber_FlexiónHombro_90_Izq = 5;
		byte                    exerciseNumber_FlexiónHombro_180_Der = 6;
		byte                    exerciseNumber_FlexiónHombro_180_Izq = 7;
		byte                    exerciseNumber_FlexiónCodo_HombroEnAbdución_Der = 8;
		byte                    exerciseNumber_FlexiónCodo_HombroEnAbdución_Izq = 9;
		byte                    exerciseNumber_Test_RodillaBoca_Der = 10;
		byte                    exerciseNumber_Test_RodillaBoca_Izq = 11;
		byte                    exerciseNumber_Flexión_Cadera_Sedentación_Der = 12;
		byte                    exerciseNumber_Flexión_Cadera_Sedentación_Izq = 13;
		
		ImageSource             imageSource_MultyPaintBody;
		#endregion

		#region Constructor
		/// <summary>
		/// The order matters: the snapshot is taken first, before this constructor sets
		/// NotShow_ToolPanel or builds any controls.
		/// </summary>
		public CourseResult_TelmeVik_Parkinson(
			string folderCoursePath,
			bool refreshScore = false,
			byte version = 1)
			:base()
		{
			// Both optional settings are stored before any other work, so every later step in this
			// constructor sees them.
			this.version = version;
			this.refreshScore = refreshScore;

			// Captures angles and screen types before this window changes workspace state.
			SaveOriginalValues();

			//Cargamos datos del paciente
			MainWindow.ChargeDataBinding(this);

			// Builds the XAML controls; the text fields filled in Window_Loaded exist only after
			// this call.
			InitializeComponent();

			//Ocultamos la toolbar sin guardar el valor
			WorkSpace.NotShow_ToolPanel = true;

			//Guardamos la ruta de la carpeta de resultados
			this.folderCoursePath = folderCoursePath;

			// The comment file gates the folder listing, so a folder without Comment.txt also
			// leaves folderCoursePath_Content null.
			string commentPath = Path.Combine(folderCoursePath, "Comment.txt");
			if (File.Exists(commentPath))
			{
				try
				{
					// Reads the whole comment file as one string.
					TextReader textReader = new StreamReader(commentPath);
					fileComment = textReader.ReadToEnd();
					textReader.Close();
					//guardamos el listado del contenido.
					folderCoursePath_Content = System.IO.Directory.GetDirectories(folderCoursePath);
				}
				catch (Exception ex)
				{
					// Failures are only logged at Debug level; construction continues with
					// fileComment and the folder listing possibly still null.
					LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
				}
			}
		}
		#endregion

		/// <summary>
		/// Al haberse cargado los controles...
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Sets the SubScreen_Helper refresh block on loading; this method does not set it
			// back.
			SubScreen_Helper.BlockRefresh = true;

			// Dispatcher.Invoke blocks until the delegate has run, so the header is filled before
			// GenerateReport starts.
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { 
				//Cargo al header la información.
				string myComment = "";

				//Comentario
				try
				{
					// Keeps only the text after the last ']'. For "[tag] note", this gives " note"
					// with its leading space. If there is no ']', LastIndexOf returns -1, so +1
					// gives 0 and nothing is removed. A null fileComment throws here, the catch
					// handles it, and the comment box keeps its XAML default.
					myComment = fileComment.Remove(0, fileComment.LastIndexOf("]")+1);
					myComment = myComment.Replace(@"\r\n?|\n", "");
					// An empty result leaves txt_comment untouched.
					if (myComment != "")
					{
						//Si el archivo de texto existe y no esta vacio...
						//Cojo los datos
						txt_comment.Text = myComment;
					}
				}
				catch { myComment = ""; }

				//Nombre del curso
				txt_CourseName.Text = "Ictus";

				//Paciente
				txt_patientCode.Text = "Código: " + WorkSpace.myPatient.Code;
				// The same patient code is written to each of the five report pages.
				txt_patientCode2.Text = "Código: " + WorkSpace.myPatient.Code;
				txt_patientCode3.Text = "Código: " + WorkSpace.myPatient.Code;
				txt_patientCode4.Text = "Código: " + WorkSpace.myPatient.Code;
				txt_patientCode5.Text = "Código: " + WorkSpace.myPatient.Code;

				//Fecha (nombre de carpeta)
				string textFecha = "";
				//Guardo el año-mes-dia-hora-minutos
				try { textFecha = Path.GetFileName(folderCoursePath).Substring(0, 14); }
				catch { textFecha = ""; }

				// The folder name is read as a YYYYMMDD?hh?mm pattern: year at 0–3, month at 4–5,
				// day at 6–7, hour at 9–10, minutes at 12–13. The characters at 8 and 11 are
				// skipped, and the date is shown as day/month/year hour:minutes. A name shorter
				// than 14 characters makes Substring throw, and the catch above turns this into an
				// empty string.
				if (textFecha != "")
				{
					// Same formatted date on all five pages.
					txt_date.Text = "Fecha:　" + textFecha.Substring(6, 2) + "/" + textFecha.Substring(4, 2) + "/" + textFecha.Substring(0, 4) + "　" + textFecha.Substring(9, 2) + ":" + textFecha.Substring(12, 2);
					txt_date2.Text = "Fecha:　" + textFecha.Substring(6, 2) + "/" + textFecha.Substring(4, 2) + "/" + textFecha.Substring(0, 4) + "　" + textFecha.Substring(9, 2) + ":" + textFecha.Substring(12, 2);
					txt_date3.Text = "Fecha:　" + textFecha.Substring(6, 2) + "/" + textFecha.Substring(4, 2) + "/" + textFecha.Substring(0, 4) + "　" + textFecha.Substring(9, 2) + ":" + textFecha.Substring(12, 2);
					txt_date4.Text = "Fecha:　" + textFecha.Substring(6, 2) + "/" + textFecha.Substring(4, 2) + "/" + textFecha.Substring(0, 4) + "　" + textFecha.Substring(9, 2) + ":" + textFecha.Substring(12, 2);
					txt_date5.Text = "Fecha:　" + textFecha.Substring(6, 2) + "/" + textFecha.Substring(4, 2) + "/" + textFecha.Substring(0, 4) + "　" + textFecha.Substring(9, 2) + ":" + textFecha.Substring(12, 2);
				}
				else
				{
					// Fallback placeholder when the folder name could not be parsed.
					txt_date.Text  = "Fecha:　ー/ー/ー";
					txt_date2.Text = "Fecha:　ー/ー/ー";
					txt_date3.Text = "Fecha:　ー/ー/ー";
					txt_date4.Text = "Fecha:　ー/ー/ー";
					txt_date5.Text = "Fecha:　ー/ー/ー";
				}
				
				//QR
				var qrImage = QR_Reader_Helper.GenerateQRCode(
						QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(folderCoursePath))
					);
				// The QR code encodes the patient code and the folder name, the same two values
				// shown in the header.
				img_QR.Source = qrImage;
			}));

			//Generate report and put values into tables
			try
			{
				// Any exception from report generation is swallowed, so the window still opens
				// with its header filled but the tables possibly incomplete.
				GenerateReport();
			}
			catch {}
		}
	}
}
