/*
 * Builds one printable report page of joint angles for a recorded walk. The constructor fills the
 * patient and date fields, and GenerateContent then fills the score table, reads the saved chart
 * series, replays the recorded body file to plot hip, knee, foot and trunk angles against
 * distance, and captures or reloads snapshot images from the shared workspace views, sending each
 * UI update through Dispatcher.Invoke. LoadChartInfo must run before the angle charts are built,
 * because its footstep series supply the marker positions, and GenerateCSV reads series filled by
 * both. Image capture works by raising static PrintDialog flags and polling until they clear,
 * pumping UI events meanwhile, and every polling loop returns early once ControlTime_ForceFinish
 * is set. Captured images are cached as PNG files in the first content folder and reused while
 * CourseResultControlInfo.info records the same start and end frames as FileState.info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using DRABEVEL.Measure;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType;
using ChartValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType;
using MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle;
using Microsoft.Kinect;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    /// JointsAngle_Main.xaml の相互作用ロジック
    /// </summary>
    public partial class JointsAngle_Main : UserControl, 歩行計測総合PAGES
    {
        /* *********************************
         * public variáveis               *
         ********************************* */
        /// <summary>
        /// Flag que indica que o processo de rendering das imagens deve ser forçado terminar (true para finalizar)
        /// </summary>
        public bool ControlTime_ForceFinish { get { return controlTime_ForceFinish; } set { controlTime_ForceFinish = value; } }
        /// <summary>
        /// Flag que indica se o conteúdo foi gerado.
        /// </summary>
        public bool IsGenerated { get; private set; }

        /// <summary>
        /// Backing field for ControlTime_ForceFinish. Every polling loop in the image-capture
        /// methods reads it and returns as soon as it is true, so setting it from outside stops
        /// rendering at the next 10 ms check.
        /// </summary>
        bool controlTime_ForceFinish;
        /// <summary>
        /// Set by GenerateContent when the active measure control is a 歩行計測_総合 or derives from it.
        /// It selects which type the shared control is cast to when reading steps, the analysis
        /// state and the ankle-to-head height.
        /// </summary>
        bool is_generic;
        /// <summary>
        /// Read in the constructor, where its final path segment gives the measurement date shown
        /// on the page.
        /// </summary>
        string folderCoursePath;
        string fileComment;
        /// <summary>
        /// Entries of the course folder. Only index 0 is used: that folder holds score.csv,
        /// ChartSeries.Info, both state files and every cached or newly captured image.
        /// </summary>
        string[] folderCoursePath_Content;

        /// <summary>
        /// Chart Serie de Angulo Quadril/Coxa Esquerda
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieHip_L = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// Chart Serie de Angulo Quadril/Coxa Direita
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieHip_R = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// Chart Serie de Angulo Joelho Esquerda
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieKnee_L = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// Chart Serie de Angulo Joelho Direita
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieKnee_R = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// Chart Serie de Angulo de Propendencia dos pés Esquerda
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieFoot_L = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// Chart Serie de Angulo de Propendencia dos pés Direita
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieFoot_R = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// Chart Serie de Angulo da Espinha - Plano Frontal (Transversal)
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieSpineAngleFront = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// Chart Serie de Angulo da Espinha - Plano Lateral
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieSpineAngleSide = new System.Windows.Forms.DataVisualization.Charting.Series();

        /// <summary>
        /// These three coxis series are filled from ChartSeries.Info by LoadChartInfo.
        /// serieCoxisMove2 also supplies the rows of ChartInfo.csv in Save_chartInfo.
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieCoxisMove = new System.Windows.Forms.DataVisualization.Charting.Series();            //Série de movimentos dos Coxis
        System.Windows.Forms.DataVisualization.Charting.Series serieCoxisMove_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();//Série de movimentos dos Coxis onde é realizada uma correção de valor
        System.Windows.Forms.DataVisualization.Charting.Series serieCoxisMove2 = new System.Windows.Forms.DataVisualization.Charting.Series();            //Série de movimentos dos Coxis da altura da espinha dorsal média (desnecessário)
        System.Windows.Forms.DataVisualization.Charting.Series serie = new System.Windows.Forms.DataVisualization.Charting.Series();                     //Série de movimentos dos Pés da altura da espinha dorsal média (desnecessário)

        /// <summary>
        /// Loaded from ChartSeries.Info, with each point labelled by its own Y value as text.
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieLeft = new System.Windows.Forms.DataVisualization.Charting.Series();                 //Série de movimentos do pé esquerdo (do joint) no eixo Y (relativo ao plano vertial) em relação ao SpineBase no eixo Z (relativo ao plano frontal)
        System.Windows.Forms.DataVisualization.Charting.Series serieRight = new System.Windows.Forms.DataVisualization.Charting.Series();                //Série de movimentos do pé direito (do joint) no eixo Y (relativo ao plano vertial) em relação ao SpineBase no eixo Z (relativo ao plano frontal)

        /// <summary>
        /// Filled only by the last two reads in LoadChartInfo. Their X values become the footstep
        /// markers along the bottom edge of every angle chart, so an older file without these lists
        /// gives charts without markers.
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serieLeft_Position = new System.Windows.Forms.DataVisualization.Charting.Series();            //Série de movimentos do pé esquerdo na posição no momento das pisadas
        System.Windows.Forms.DataVisualization.Charting.Series serieRight_Position = new System.Windows.Forms.DataVisualization.Charting.Series();           //Série de movimentos do pé direito na posição no momento das pisadas

        /// <summary>
        /// Lista que armazena os valores dos frames.
        /// </summary>
        List<long> frameList = new List<long>();
        /// <summary>
        /// Lista que armazena as imagens 3D.
        /// </summary>
        List<ImageSource> list_ImageSource_3D = new List<ImageSource>();

        /// <summary>
        /// Colour snapshot at the 2 m step, shown in img_2mFrame_Color. Get_2mFrameImages either
        /// loads it from the cached PNG or captures it fresh.
        /// </summary>
        ImageSource imageSource_2m_Color;
        /// <summary>
        /// 3D front view of the same frame. It is captured, saved and reloaded together with the
        /// colour image, and both PNGs must exist for the cache to be used.
        /// </summary>
        ImageSource imageSource_2m_3D_Front;
        /// <summary>
        /// Composite body-paint image. CheckMultyPaintBody_Image sets it from the cache, or
        /// GetMultyPaintBody_Image sets it from a capture; if neither succeeds it stays null and
        /// img_MultyBodyPaint is left empty.
        /// </summary>
        ImageSource imageSource_MultyPaintBody;

        /// <summary>
        /// Construtor da classe (Lista de Paginas: Parte 1).
        /// </summary>
        /// <param name="folderCoursePath">Caminho do diretório da página</param>
        /// <param name="fileComment">Comentário a ser inserido na página</param>
        /// <param name="folderCoursePath_Content">Conteúdo do diretório (Lista de arquivos)</param>
        public JointsAngle_Main(string folderCoursePath, string fileComment, string[] folderCoursePath_Content)
        {
            // InitializeComponent has to run first, so that the named text blocks filled below
            // exist.
            InitializeComponent();
            this.folderCoursePath = folderCoursePath;
            this.fileComment = fileComment;
            this.folderCoursePath_Content = folderCoursePath_Content;
            #region Get from file the saved information
            // Dispatcher.Invoke runs this block synchronously on the control's dispatcher, so the
            // constructor returns with all header fields already set.
            string dateAux = "";
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                //Page1
                txt_patientCode.Text = Application.Current.TryFindResource("walking_report_JointsAngleMain_Code")?.ToString() + " " + WorkSpace.myPatient.Code;
                txt_patientName.Text = WorkSpace.myPatient.Name;
                // The age is computed for the time of recording, not the current date.
                int age = CourseResultHelper.GetPatientYearsAtRecordedTime();
                // A negative age is shown as a blank mark. Any other age is printed by N0 without
                // decimals.
                txt_patientAge.Text = (age < 0) ? "＿" : age.ToString("N0");
                // The course folder name is expected to start with a 14-character timestamp. A
                // shorter name makes Substring throw, and the catch leaves dateAux empty so the
                // placeholder date is shown.
                try { dateAux = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14); }
                catch { dateAux = ""; }
                // Characters 0–3, 4–5 and 6–7 become the year/month/day parts and characters 9–10
                // and 12–13 the hour and minute; characters 8 and 11 are skipped. A resource that
                // is missing adds nothing to the label, because ?. yields null and null
                // concatenates as empty.
                if (dateAux != "") txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + "　" + dateAux.Substring(0, 4) + "/" + dateAux.Substring(4, 2) + "/" + dateAux.Substring(6, 2) + "　" + dateAux.Substring(9, 2) + ":" + dateAux.Substring(12, 2);
                else txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + "　ー/ー/ー";
                //標準歩行総合の場合はタイトルを変える
                if (CourseResultHelper.ShowCourseXml.courseInfo.CourseID == "WALK009")
                {
                    // Course WALK009 gets the walking report title; every other course ID gets the
                    // gait analysis title.
                    txt_CourseName.Text = Application.Current.TryFindResource("walking_report_title").ToString();
                }
                else
                {
                    // Unlike the date label, this line calls ToString directly on the looked-up
                    // resource.
                    txt_CourseName.Text = Application.Current.TryFindResource("CourseResult_GaitAnalysis_Title").ToString();
                }
            }));
            #endregion
        }

        /// <summary>
        /// Chamado para definir o número da página.
        /// </summary>
        /// <param name="numPage">Número da página atual</param>
        /// <returns>O próximo número de página a ser usado</returns>
        public int SetNumPage(int numPage)
        {
            // This page always takes exactly one printed page, so the next page number is one
            // higher.
            return numPage + 1;
        }
        /// <summary>
        /// Chamado para definir os dados da página serem impressos.
        /// </summary>
        /// <returns>Retorna uma lista contendo os dados a serem impressos</returns>
        public List<System.Windows.Media.Visual> GetGridToPrint()
        {
            var visuals = new List<System.Windows.Media.Visual>();
            // The whole gridToPrint element is returned as the single visual to print.
            System.Windows.Media.Visual contArea = gridToPrint;
            visuals.Add(contArea);
            return visuals;
        }

        /// <summary>
        /// Salva as informações das tabelas e graficos em um csv de segurança.
        /// </summary>
        /// <param name="saveDirectoryPath">Caminho de destino</param>
        public void GenerateCSV(string saveDirectoryPath)
        {
            // Both writers read the score text blocks and the chart series that GenerateContent
            // fills. If called earlier, they write whatever those hold at the time. Each returns a
            // success flag, and neither flag is checked here.
            Save_TabletInformation(saveDirectoryPath);
            Save_chartInfo(saveDirectoryPath);
        }

        /// <summary>
        /// Processo de renderização da página.
        /// </summary>
        public void GenerateContent()
        {
            //Garante que o measurecontrol usado é o de andar
            try
            {
                //Caso não esteja sendo usado o measure control Andar, inicializa o measure control correto
                if (MeasureHelper.measureControlPlay1 == null || (MeasureHelper.measureControlPlay1.GetType() != typeof(歩行計測_関節角度) && MeasureHelper.measureControlPlay1.GetType() != typeof(歩行計測_総合) && MeasureHelper.measureControlPlay1.GetType().BaseType != typeof(歩行計測_総合)))
                {
                    //Inicializa o CharMeasureControl
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // The control is reloaded unless it is exactly 歩行計測_関節角度, exactly 歩行計測_総合,
                        // or a direct subclass of 歩行計測_総合. The load runs on the UI dispatcher, and
                        // any exception is only logged, so generation continues with whatever
                        // control is present.
                        MeasureHelper.Charge_MeasureControl("歩行計測_関節角度", WorkSpace.playFileName1, 1, "", true);
                    }));
                }
            }
            catch (Exception exc) { LogOut.WriteLine(exc.Message + Environment.NewLine + exc.StackTrace); }

            // Uses `is`, so any subclass of 歩行計測_総合 counts. The flag must be set before
            // Get_FrameList and the image methods, which cast the shared control according to it.
            is_generic = (MeasureHelper.measureControlPlay1 is 歩行計測_総合);

            // The step frames are collected before any image work, because Get_MultiFrame captures
            // one image per collected frame.
            Get_FrameList();

            //Allows the viewing of two tabs at the same time
            WorkSpace.LinkModo = true;
            // Link mode is set here, and again inside the two image-rendering methods, before the
            // workspace views are switched.
            WorkSpace.numLinkModo = 1;

            //Loads the result table
            MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
            {

                // Runs on the main window's dispatcher because it writes the table's text blocks
                // directly.
                Get_ResultTable();

            }));

            // Must come before Generate_new_chart_info: the footstep position series it loads give
            // the X positions of the step markers drawn on every angle chart.
            LoadChartInfo();

            // Replays the body file, fills the angle series and renders the hip, knee and trunk
            // charts together with their peak texts.
            Generate_new_chart_info();

            //Image of the patient at 2m
            Get_2mFrameImages();
            // The image is assigned on the main window's dispatcher because the Image element
            // belongs to the UI. A null source, left by a cancelled or failed capture, shows
            // nothing.
            MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
            {
                img_2mFrame_Color.Source = imageSource_2m_Color;
            }));

            //Imagem da pintura do paciente
            Get_MultiFrame();

            //Flag que indica que o conteúdo foi gerado
            IsGenerated = true;
        }

        /// <summary>
        /// Carrega a tabela de resultados
        /// </summary>
        void Get_ResultTable()
        {
            //Path do arquivo score.csv
            string path_score = null;
            //Obtém a lista de arquivos
            try
            {
                // Only the first content folder is searched. The first file whose full path
                // contains score.csv and not .Bak is taken, so a backup copy is passed over.
                if (folderCoursePath_Content.Length >= 1)
                {
                    // GetFiles throws if the folder does not exist; the outer catch absorbs that
                    // and the table keeps its current texts.
                    string[] pathFile = System.IO.Directory.GetFiles(folderCoursePath_Content[0]);
                    foreach (var item in pathFile)
                    {
                        // The match is a substring test on the whole path, so the file name only
                        // needs to contain score.csv somewhere.
                        if (item.Contains("score.csv") && !item.Contains(".Bak"))
                        {
                            path_score = item;
                            break;
                        }
                    }
                }

                //Select sentences
                if (path_score != null)
                {
                    // The existence check covers the case where the file was removed between
                    // listing the folder and opening it.
                    if (System.IO.File.Exists(path_score))
                    {
                        //Open sentences file
                        var csvFileReader = new CsvFileReader(path_score);
                        // One CsvRow instance is reused for every read; ReadRow refills it each
                        // time.
                        CsvRow csvRow = new CsvRow();
                        //Header
                        csvFileReader.ReadRow(csvRow);
                        //Body
                        int i = 0;
                        // The header row was already consumed. Each remaining row is matched on
                        // its first cell, and rows with other labels are ignored. Cells 1–3 get m,
                        // m and m/min appended; for example, the row Left_Average,0.62,0.10,55
                        // shows 0.62m, 0.10m and 55m/min.
                        while (csvFileReader.ReadRow(csvRow))
                        {
                            switch (csvRow[0])
                            {
                                case "Left_Average":
                                    AverageLeft_StrideLength.Text = csvRow[1] + "m";
                                    AverageLeft_Separation.Text = csvRow[2] + "m";
                                    AverageLeft_Speed.Text = csvRow[3] + "m/min";
                                    break;
                                case "Right_Average":
                                    AverageRight_StrideLength.Text = csvRow[1] + "m";
                                    AverageRight_Separation.Text = csvRow[2] + "m";
                                    AverageRight_Speed.Text = csvRow[3] + "m/min";
                                    break;
                                case "Total_Average":
                                    Average_StrideLength.Text = csvRow[1] + "m";
                                    Average_Separation.Text = csvRow[2] + "m";
                                    Average_Speed.Text = csvRow[3] + "m/min";
                                    break;
                            }

                            i++;
                        }
                    }
                }
            }
            catch { }

            // Reached both after a full read and after a swallowed error. Rows handled before the
            // error keep their texts, and later ones stay at their previous values.
            return;
        }

        /// <summary>
        /// Criar as series de Chart (Gráficos).
        /// </summary>
        private void Generate_new_chart_info()
        {
            #region Create new Series
            // Fresh series replace the field instances each time. Left sides are red and right
            // sides blue, matching the step marker colours. The two trunk series are blue and
            // green and are drawn on separate charts.
            serieHip_L = new System.Windows.Forms.DataVisualization.Charting.Series();
            serieHip_L.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serieHip_L.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            serieHip_L.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serieHip_L.BorderWidth = 2;
            serieHip_L.Color = System.Drawing.Color.Red;
            serieHip_R = new System.Windows.Forms.DataVisualization.Charting.Series();
            serieHip_R.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serieHip_R.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            serieHip_R.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serieHip_R.BorderWidth = 2;
            serieHip_R.Color = System.Drawing.Color.Blue;
            serieKnee_L = new System.Windows.Forms.DataVisualization.Charting.Series();
            serieKnee_L.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serieKnee_L.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            serieKnee_L.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serieKnee_L.BorderWidth = 2;
            serieKnee_L.Color = System.Drawing.Color.Red;
            serieKnee_R = new System.Windows.Forms.DataVisualization.Charting.Series();
            serieKnee_R.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serieKnee_R.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            serieKnee_R.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serieKnee_R.BorderWidth = 2;
            serieKnee_R.Color = System.Drawing.Color.Blue;
            serieFoot_L = new System.Windows.Forms.DataVisualization.Charting.Series();
            serieFoot_L.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serieFoot_L.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            serieFoot_L.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serieFoot_L.BorderWidth = 2;
            serieFoot_L.Color = System.Drawing.Color.Red;
            serieFoot_R = new System.Windows.Forms.DataVisualization.Charting.Series();
            serieFoot_R.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serieFoot_R.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            serieFoot_R.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serieFoot_R.BorderWidth = 2;
            serieFoot_R.Color = System.Drawing.Color.Blue;
            serieSpineAngleFront = new System.Windows.Forms.DataVisualization.Charting.Series();
            serieSpineAngleFront.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serieSpineAngleFront.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            serieSpineAngleFront.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serieSpineAngleFront.BorderWidth = 2;
            serieSpineAngleFront.Color = System.Drawing.Color.Blue;
            serieSpineAngleSide = new System.Windows.Forms.DataVisualization.Charting.Series();
            serieSpineAngleSide.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serieSpineAngleSide.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            serieSpineAngleSide.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serieSpineAngleSide.BorderWidth = 2;
            serieSpineAngleSide.Color = System.Drawing.Color.Green;
            #endregion

            // Only frames whose body distance falls between 1.5 and 4.5 are plotted. The same
            // bounds limit the X axis of every chart below.
            double chartMinDistance = 1.5;
            double chartMaxDistance = 4.5;

            #region Variables of Charge_MeasureResult
            // onde iniciamos no arquivo
            int iniFrame = 0;
            // registros por leitura
            byte reg = 3;
            // caminho do arquivo 
            string path = "";
            // Opened by BodyFile.PlayFileGeneric_Open through the ref parameter, and then moved by
            // Seek to each frame's offset.
            System.IO.FileStream fs = null;
            // marcador de frame
            List<long> list_arrayFrame = new List<long>();
            List<long> list_arrayFrame2 = new List<long>();
            // nos herdamos uma variavel
            short countPries;
            #endregion
            // The player's FileName is used as a directory: both the .kb body file and
            // FileState.info are looked up inside it.
            path = WorkSpace.workSpace_playerControl1.FileName;

            #region Read Data from file (KBill)
            try
            {
                // onde iremos iniciar e terminar no arquivo
                long ini = 0;
                long fin = 0;

                long cgPosition = 0;
                long stepPosition = 0;

                TimeSpan lastTime = TimeSpan.Zero;
                Vector4 floorClipPlane = new Vector4();
                ushort numBody = 0;

                List<IReadOnlyDictionary<JointType, Joint>> jointPos_List = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> handStateLeft_List = new List<HandState>();
                List<HandState> handStateRight_List = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientation_List = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                //Automatically Calculates the bones
                SpheresList body = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                //Obtém o Nome do Arquivo do vídeo a ser carregado
                string fileName_Video = path.Substring(path.LastIndexOf('\\') + 1, 21);

                //Obtém o diretório do arquivo de reprodução do kbill
                string pathFileKBill = "";
                // The video name is the 21 characters after the last backslash, and the body file
                // is Kinect-Body-<name>.kb inside that directory. A shorter name makes Substring
                // throw; the outer catch absorbs it and no angle points are plotted.
                pathFileKBill = System.IO.Path.Combine(path, "Kinect-Body-" + fileName_Video + ".kb");
                // Fills list_arrayFrame with one stream offset per frame and returns the maximum
                // frame. reg is passed by reference and is then given unchanged to every frame
                // read.
                long maxFrame = BodyFile.PlayFileGeneric_Open(pathFileKBill, ref fs, ref list_arrayFrame, ref reg);

                //Obtém os frames inicial e final do vídeo
                FileStateSave fileStateSave1 = new FileStateSave(path + "\\FileState.info");
                // The saved trim range is used only when both bounds are non-negative. Otherwise
                // the whole file, from frame 0 to the returned maximum, is replayed.
                if (fileStateSave1.fileStateInfo.Start_Frame >= 0 && fileStateSave1.fileStateInfo.End_Frame >= 0)
                {
                    ini = fileStateSave1.fileStateInfo.Start_Frame;
                    fin = fileStateSave1.fileStateInfo.End_Frame;
                }
                else
                {
                    ini = 0;
                    fin = maxFrame;
                }

                // The loop includes fin. Any index outside list_arrayFrame is skipped by the range
                // test, so bounds past the last offset produce no reads.
                for (long i = ini; i <= fin; i++)
                {
                    // Se tiver leitura na no range
                    if (i < list_arrayFrame.Count && i >= 0)
                    {
                        // Vamos para o frame escolhido
                        fs.Seek(list_arrayFrame[(int)i], System.IO.SeekOrigin.Begin);

                        // Recebemos o frame
                        BodyFile.PlayFileGeneric_GetFrame(reg, fs, ref cgPosition, ref stepPosition, ref lastTime, ref floorClipPlane, ref numBody, jointPos_List, handStateLeft_List, handStateRight_List, jointOrientation_List);

                        // Se tiver algum corpo no frame
                        if (jointPos_List.Count >= 1)
                        {
                            // CalculateBodyID chooses among the decoded bodies. Its result tells
                            // Charge_NewJointsValues which body's joints to load into the sphere
                            // list used by all the angle calls below.
                            countPries = KinectDrive.CalculateBodyID(1, jointPos_List);

                            // Regurgitamos as posições das articulações em novas "Spheres" (as Spheres dão a chance de calcular) 
                            MeasureHelper.Charge_NewJointsValues(ref body, floorClipPlane, jointPos_List, handStateLeft_List, handStateRight_List, countPries);

                            #region Obter o ângulo da perna e a distancia
                            // A frame with no body counted adds no points, even though the sphere
                            // list holds values from the call above.
                            if (numBody > 0)
                            {

                                // Tracking tests on spheres 14, 18, 13 and 17. At least one of 14
                                // or 18 must be tracked; both must be, unless sphere 0's Z is 15
                                // or more; and 14 or 13, plus 18 or 17, must be tracked. For
                                // example, with only 14 and 17 tracked, a frame at Z = 12 is
                                // skipped but one at Z = 20 passes.
                                if (body.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking ||
                                    body.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking)
                                {
                                    if ((body.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking && body.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking) || !(body.GetPositionSphere(0).Z < 15))
                                    {
                                        if (body.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking ||
                                            body.GetJointTrakingState(13) == SpheresList.Sphere.JointTrackingState.Tracking)
                                        {
                                            if (body.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking ||
                                            body.GetJointTrakingState(17) == SpheresList.Sphere.JointTrackingState.Tracking)
                                            {
                                                //Distância em relação à câmera (em metros)
                                                float dist_m = body.GetPositionSphere(0).Z / 10.0f;
                                                // Z is divided by 10 to get the plotted distance. Z
                                                // = 32 gives 3.2, inside the window; Z = 12 gives
                                                // 1.2 and is dropped. Every angle series gets one
                                                // point per accepted frame, and all of them share
                                                // that X value.
                                                if (dist_m >= chartMinDistance && dist_m <= chartMaxDistance)
                                                {
                                                    // Hip angles compare the bone 2–20–0 with 12–13 on
                                                    // the left and 16–17 on the right. The call uses a
                                                    // 1280×720 view and TypeOfAngleDivision._180, and
                                                    // these sphere indexes are passed straight to
                                                    // SpheresList.
                                                    double angleHip_L = body.DrawCompareBonesOnPlane(2,20,0, 12, 13, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);
                                                    double angleHip_R = body.DrawCompareBonesOnPlane(2, 20, 0, 16, 17, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);

                                                    serieHip_L.Points.AddXY(dist_m, angleHip_L);
                                                    serieHip_R.Points.AddXY(dist_m, angleHip_R);

                                                    // The knee angle comes from the static
                                                    // CheckAngle_Knee of 歩行計測_関節角度 only when the active
                                                    // control is exactly that type. Every other control,
                                                    // subclasses included, uses the version in 歩行計測_総合.
                                                    double angleKnee_L = (MeasureHelper.measureControlPlay1.GetType() == typeof(歩行計測_関節角度) ? 歩行計測_関節角度.CheckAngle_Knee(body, Side.Left, false, 0, 0, 0, 0) : 歩行計測_総合.CheckAngle_Knee(body, Side.Left, false, 0, 0, 0, 0));
                                                    double angleKnee_R = (MeasureHelper.measureControlPlay1.GetType() == typeof(歩行計測_関節角度) ? 歩行計測_関節角度.CheckAngle_Knee(body, Side.Right, false, 0, 0, 0, 0) : 歩行計測_総合.CheckAngle_Knee(body, Side.Right, false, 0, 0, 0, 0));

                                                    serieKnee_L.Points.AddXY(dist_m, angleKnee_L);
                                                    serieKnee_R.Points.AddXY(dist_m, angleKnee_R);

                                                    //关节，足部順
                                                    double angleFoot_L = body.CheckAngle_Spheres(14, 13, 15);
                                                    // The foot angle uses three spheres in the order
                                                    // named above: 14, 13, 15 on the left and 18, 17, 19
                                                    // on the right.
                                                    double angleFoot_R = body.CheckAngle_Spheres(18, 17, 19);

                                                    serieFoot_L.Points.AddXY(dist_m, angleFoot_L);
                                                    serieFoot_R.Points.AddXY(dist_m, angleFoot_R);

                                                    // GetEulerAngle3 between spheres 0 and 20 returns an
                                                    // array. Element 0 feeds the frontal trunk series
                                                    // and element 1 the lateral one.
                                                    var spineEuler = body.GetEulerAngle3(0, 20, 0, 0, 1280, 720, true, true, true, true, false, false, false, false);
                                                    serieSpineAngleFront.Points.AddXY(dist_m, spineEuler[0]);
                                                    serieSpineAngleSide.Points.AddXY(dist_m, spineEuler[1]);

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion

                        }
                    }
                }


            }
            catch { }
            #endregion

            #region Update Chart
            // If reading the body file throws, the replay stops early, but every point already
            // added is kept and the charts below are still drawn. All chart and text work runs on
            // this control's dispatcher because these are members of the UI.
            Dispatcher.Invoke(new Action(() =>
            {
                // Both trunk charts use an axis from -15 to 15, and their step markers sit on its
                // bottom edge at -15.
                int dotLevelBottom = -15;
                //平面角度 +Y 右
                chart2.ChartAreas.Add("ChartArea1");
                // Each chart is drawn at 706×134 and converted to a bitmap for its Image element.
                // The reversed X axis puts 4.5 at the left edge and 1.5 at the right.
                chart2.Width = 706;
                chart2.Height = 134;
                chart2.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Trebuchet MS", 6, System.Drawing.FontStyle.Regular);
                chart2.ChartAreas[0].AxisY.Title = "左 ← 角度 → 右";
                chart2.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart2.ChartAreas[0].AxisY.Interval = 5;
                chart2.ChartAreas[0].AxisY.Minimum = dotLevelBottom;//相当低
                chart2.ChartAreas[0].AxisY.Maximum = 15;// 相当高;
                // Custom format with positive;negative;zero sections: a positive value is labelled
                // with a leading minus and a negative value without a sign, so +5 reads "-5" and
                // -5 reads "5". Combined with the negated series below, each label shows the
                // original angle while the line is drawn mirrored.
                chart2.ChartAreas[0].AxisY.LabelStyle.Format = "-##;##;0";
                chart2.ChartAreas[0].AxisY.IsLabelAutoFit = false;
                chart2.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart2.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart2.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart2.ChartAreas[0].AxisX.Minimum = chartMinDistance;
                chart2.ChartAreas[0].AxisX.Maximum = chartMaxDistance;
                chart2.ChartAreas[0].AxisX.Interval = 0.5;
                chart2.ChartAreas[0].AxisX.IsReversed = true;
                chart2.ChartAreas[0].AxisX.IsLabelAutoFit = false;

                // A copy of the frontal trunk series, with every Y multiplied by -1, is plotted
                // instead of the original. serieSpineAngleFront itself keeps the unmirrored values
                // that Save_chartInfo writes.
                System.Windows.Forms.DataVisualization.Charting.Series specialSpineAngleFront = new System.Windows.Forms.DataVisualization.Charting.Series();
                specialSpineAngleFront.ChartType = serieSpineAngleFront.ChartType;
                specialSpineAngleFront.MarkerStyle = serieSpineAngleFront.MarkerStyle;
                specialSpineAngleFront.XValueType = serieSpineAngleFront.XValueType;
                specialSpineAngleFront.BorderWidth = serieSpineAngleFront.BorderWidth;
                specialSpineAngleFront.Color = serieSpineAngleFront.Color;
                foreach (var item in serieSpineAngleFront.Points)
                {
                    specialSpineAngleFront.Points.AddXY(item.XValue, item.YValues[0] * -1);
                }
                chart2.Series.Add(specialSpineAngleFront);

                System.Windows.Forms.DataVisualization.Charting.Series serieSteps1 = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieSteps1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieSteps1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieSteps1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieSteps1.Color = System.Drawing.Color.Red;
                serieSteps1.MarkerSize = 10;
                serieSteps1.Name = "FootstepLeft";
                //返還時の距離を読み込む
                foreach (var item in serieLeft_Position.Points)
                {
                    // Only each footstep's distance (X) is kept; Y is pinned to the axis bottom.
                    // If no footstep positions were loaded, these marker series stay empty.
                    serieSteps1.Points.AddXY(item.XValue, dotLevelBottom);
                }
                System.Windows.Forms.DataVisualization.Charting.Series serieSteps3 = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieSteps3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieSteps3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieSteps3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieSteps3.Color = System.Drawing.Color.Blue;
                serieSteps3.MarkerSize = 10;
                serieSteps3.Name = "FootstepRight";
                //返還時の距離を読み込む
                foreach (var item in serieRight_Position.Points)
                {
                    serieSteps3.Points.AddXY(item.XValue, dotLevelBottom);
                }
                // The same two marker series objects are added to chart2 here and to chart2b
                // below.
                chart2.Series.Add(serieSteps1);
                chart2.Series.Add(serieSteps3);

                // Converted to a bitmap for imgChart2 once all its series are in place.
                imgChart2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2);


                //平面角度 +Z 前
                chart2b.ChartAreas.Add("ChartArea1");
                chart2b.Width = 706;
                chart2b.Height = 134;
                chart2b.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Trebuchet MS", 6, System.Drawing.FontStyle.Regular);
                // The lateral trunk chart uses the same axis ranges as chart2, but with default
                // labels and the unmirrored serieSpineAngleSide.
                chart2b.ChartAreas[0].AxisY.Title = "前 ← 角度 → 後";
                chart2b.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart2b.ChartAreas[0].AxisY.Interval = 5;
                chart2b.ChartAreas[0].AxisY.Minimum = dotLevelBottom;//相当低
                chart2b.ChartAreas[0].AxisY.Maximum = 15;// 相当高;
                chart2b.ChartAreas[0].AxisY.IsLabelAutoFit = false;
                chart2b.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart2b.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart2b.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart2b.ChartAreas[0].AxisX.Minimum = chartMinDistance;
                chart2b.ChartAreas[0].AxisX.Maximum = chartMaxDistance;
                chart2b.ChartAreas[0].AxisX.Interval = 0.5;
                chart2b.ChartAreas[0].AxisX.IsReversed = true;
                chart2b.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                chart2b.Series.Add(serieSpineAngleSide);
                chart2b.Series.Add(serieSteps1);
                chart2b.Series.Add(serieSteps3);

                imgChart2b.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2b);





                #region 股関節グラフ

                //股関節屈伸角

                int dotLevelBottom_hipFlexExt = -20;
                // The hip chart's Y axis runs from -20 to 40 in steps of 10, and its own step
                // markers are drawn at -20.
                chart3.ChartAreas.Add("ChartArea1");
                chart3.Width = 706;
                chart3.Height = 134;
                chart3.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Trebuchet MS", 6, System.Drawing.FontStyle.Regular);
                chart3.ChartAreas[0].AxisY.Title = "屈曲←角度→伸展";
                chart3.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart3.ChartAreas[0].AxisY.Interval = 10;
                chart3.ChartAreas[0].AxisY.Minimum = dotLevelBottom_hipFlexExt;//相当低
                chart3.ChartAreas[0].AxisY.Maximum = 40;// 相当高;
                chart3.ChartAreas[0].AxisY.IsLabelAutoFit = false;
                chart3.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart3.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart3.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart3.ChartAreas[0].AxisX.Minimum = chartMinDistance;
                chart3.ChartAreas[0].AxisX.Maximum = chartMaxDistance;
                chart3.ChartAreas[0].AxisX.Interval = 0.5;
                chart3.ChartAreas[0].AxisX.IsReversed = true;
                chart3.ChartAreas[0].AxisX.IsLabelAutoFit = false;

                chart3.Series.Add(serieHip_L);
                chart3.Series.Add(serieHip_R);
                //Step LEFT.
                System.Windows.Forms.DataVisualization.Charting.Series serieSteps_Hip_L = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieSteps_Hip_L.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieSteps_Hip_L.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieSteps_Hip_L.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieSteps_Hip_L.Color = System.Drawing.Color.Red;
                serieSteps_Hip_L.MarkerSize = 10;
                serieSteps_Hip_L.Name = "FootstepLeft";
                //返還時の距離を読み込む
                foreach (var item in serieLeft_Position.Points)
                {
                    serieSteps_Hip_L.Points.AddXY(item.XValue, dotLevelBottom_hipFlexExt);
                }
                //Step RIGTH.
                System.Windows.Forms.DataVisualization.Charting.Series serieSteps_Hip_R = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieSteps_Hip_R.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieSteps_Hip_R.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieSteps_Hip_R.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieSteps_Hip_R.Color = System.Drawing.Color.Blue;
                serieSteps_Hip_R.MarkerSize = 10;
                serieSteps_Hip_R.Name = "FootstepRight";
                //返還時の距離を読み込む
                foreach (var item in serieRight_Position.Points)
                {
                    serieSteps_Hip_R.Points.AddXY(item.XValue, dotLevelBottom_hipFlexExt);
                }

                chart3.Series.Add(serieSteps_Hip_L);
                chart3.Series.Add(serieSteps_Hip_R);

                imgChart3.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart3);



                // The peak texts are filled only when the series has points. FindMaxByValue gives
                // the point with the largest Y, shown as flexion; FindMinByValue gives the
                // smallest, shown as extension; each is shown with its distance. For example,
                // points (3.1, 24.6) and (2.4, -8.2) give 25° at 3.10m and -8° at 2.40m.
                if (serieHip_L.Points.Count > 0)
                {
                    var pickValue = serieHip_L.Points.FindMaxByValue();
                    HipFlexion_L_pick_value.Text = pickValue.YValues[0].ToString("N0") + "°";
                    HipFlexion_L_pick_distant.Text = pickValue.XValue.ToString("N2") + "m";

                    var pickValue2 = serieHip_L.Points.FindMinByValue();
                    HipExtension_L_pick_value.Text = pickValue2.YValues[0].ToString("N0") + "°";
                    HipExtension_L_pick_distant.Text = pickValue2.XValue.ToString("N2") + "m";
                }

                if (serieHip_R.Points.Count > 0)
                {
                    var pickValue = serieHip_R.Points.FindMaxByValue();
                    HipFlexion_R_pick_value.Text = pickValue.YValues[0].ToString("N0") + "°";
                    HipFlexion_R_pick_distant.Text = pickValue.XValue.ToString("N2") + "m";

                    var pickValue2 = serieHip_R.Points.FindMinByValue();
                    HipExtension_R_pick_value.Text = pickValue2.YValues[0].ToString("N0") + "°";
                    HipExtension_R_pick_distant.Text = pickValue2.XValue.ToString("N2") + "m";
                }

                #endregion

                #region 膝関節グラフ

                // The knee chart's range is -10 to 60, with markers at -10. The peak extraction
                // below follows the same rule as the hip chart.
                int dotLevelBottom_kneeFlexExt = -10;
                chart4.ChartAreas.Add("ChartArea1");
                chart4.Width = 706;
                chart4.Height = 134;
                chart4.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Trebuchet MS", 6, System.Drawing.FontStyle.Regular);
                chart4.ChartAreas[0].AxisY.Title = "屈曲←角度→伸展";
                chart4.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart4.ChartAreas[0].AxisY.Interval = 10;
                chart4.ChartAreas[0].AxisY.Minimum = dotLevelBottom_kneeFlexExt;//相当低
                chart4.ChartAreas[0].AxisY.Maximum = 60;// 相当高;
                chart4.ChartAreas[0].AxisY.IsLabelAutoFit = false;
                chart4.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart4.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart4.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                chart4.ChartAreas[0].AxisX.Minimum = chartMinDistance;
                chart4.ChartAreas[0].AxisX.Maximum = chartMaxDistance;
                chart4.ChartAreas[0].AxisX.Interval = 0.5;
                chart4.ChartAreas[0].AxisX.IsReversed = true;
                chart4.ChartAreas[0].AxisX.IsLabelAutoFit = false;

                chart4.Series.Add(serieKnee_L);
                chart4.Series.Add(serieKnee_R);
                //Step LEFT.
                System.Windows.Forms.DataVisualization.Charting.Series serieSteps_Knee_L = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieSteps_Knee_L.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieSteps_Knee_L.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieSteps_Knee_L.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieSteps_Knee_L.Color = System.Drawing.Color.Red;
                serieSteps_Knee_L.MarkerSize = 10;
                serieSteps_Knee_L.Name = "FootstepLeft";
                //返還時の距離を読み込む
                foreach (var item in serieLeft_Position.Points)
                {
                    serieSteps_Knee_L.Points.AddXY(item.XValue, dotLevelBottom_kneeFlexExt);
                }
                //Step RIGHT.
                System.Windows.Forms.DataVisualization.Charting.Series serieSteps_Knee_R = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieSteps_Knee_R.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieSteps_Knee_R.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieSteps_Knee_R.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieSteps_Knee_R.Color = System.Drawing.Color.Blue;
                serieSteps_Knee_R.MarkerSize = 10;
                serieSteps_Knee_R.Name = "FootstepRight";
                //返還時の距離を読み込む
                foreach (var item in serieRight_Position.Points)
                {
                    serieSteps_Knee_R.Points.AddXY(item.XValue, dotLevelBottom_kneeFlexExt);
                }

                chart4.Series.Add(serieSteps_Knee_L);
                chart4.Series.Add(serieSteps_Knee_R);

                imgChart4.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart4);

                // An empty knee series leaves that side's peak text blocks unchanged.
                if (serieKnee_L.Points.Count > 0)
                {
                    var pickValue = serieKnee_L.Points.FindMaxByValue();
                    KneeFlexion_L_pick_value.Text = pickValue.YValues[0].ToString("N0") + "°";
                    KneeFlexion_L_pick_distant.Text = pickValue.XValue.ToString("N2") + "m";

                    var pickValue2 = serieKnee_L.Points.FindMinByValue();
                    KneeExtension_L_pick_value.Text = pickValue2.YValues[0].ToString("N0") + "°";
                    KneeExtension_L_pick_distant.Text = pickValue2.XValue.ToString("N2") + "m";
                }

                if (serieKnee_R.Points.Count > 0)
                {
                    var pickValue = serieKnee_R.Points.FindMaxByValue();
                    KneeFlexion_R_pick_value.Text = pickValue.YValues[0].ToString("N0") + "°";
                    KneeFlexion_R_pick_distant.Text = pickValue.XValue.ToString("N2") + "m";

                    var pickValue2 = serieKnee_R.Points.FindMinByValue();
                    KneeExtension_R_pick_value.Text = pickValue2.YValues[0].ToString("N0") + "°";
                    KneeExtension_R_pick_distant.Text = pickValue2.XValue.ToString("N2") + "m";
                }
                #endregion
            }));
            #endregion
        }

        /// <summary>
        /// Restringe a desserialização do arquivo de séries às listas de pontos.
        /// </summary>
        sealed class PointListBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Resolves the name with Type.GetType in assembly-qualified form, and returns it only
            /// for List&lt;System.Windows.Point&gt;, System.Windows.Point or
            /// System.Windows.Point[]. Any other type, or a name that does not resolve, raises
            /// SerializationException and aborts that Deserialize call.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == typeof(List<System.Windows.Point>) || type == typeof(System.Windows.Point) || type == typeof(System.Windows.Point[]))
                {
                    return type;
                }
                throw new System.Runtime.Serialization.SerializationException("Tipo não permitido: " + typeName);
            }
        }

        /// <summary>
        /// Carrega as informações dos gráficos obtidos a partir do arquivo salvo anteriormente.
        /// </summary>
        private void LoadChartInfo()
        {
            #region Variables
            //Variável que armazena o caminho para o diretório do arquivo
            string thumbnailDir = "";
            // Objeto do arquivo que será aberto
            System.IO.FileStream fs = null;
            #endregion

            // The first file in the first content folder whose path contains ChartSeries.Info is
            // read. If there is none, the method returns with the series left as they were, so no
            // step markers are drawn and ChartInfo.csv gets only its header.
            try
            {
                #region Obtain the path of the file and e open it
                //Obtém a lista de arquivos
                if (folderCoursePath_Content.Length >= 1)
                {
                    string[] pathFile = System.IO.Directory.GetFiles(folderCoursePath_Content[0]);
                    foreach (var item in pathFile)
                    {
                        if (item.Contains("ChartSeries.Info"))
                        {
                            thumbnailDir = item;
                            break;
                        }
                    }
                }
                //Caso o arquivo não seja encontrado na lista, finaliza a execução da função
                if (thumbnailDir == "") return;
                #endregion
                #region Chart Serie Initialize
                //Initialize the object series with its respectives parameters
                serieCoxisMove = new System.Windows.Forms.DataVisualization.Charting.Series();
                // The series are recreated before the file is read, so a repeated call starts from
                // empty series instead of appending to old points.
                serieCoxisMove.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                serieCoxisMove.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieCoxisMove.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                serieCoxisMove_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieCoxisMove_Correction.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                serieCoxisMove_Correction.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieCoxisMove_Correction.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                serieCoxisMove2 = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieCoxisMove2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                serieCoxisMove2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieCoxisMove2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                serie = new System.Windows.Forms.DataVisualization.Charting.Series();
                serie.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                serie.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serie.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                serieLeft = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieLeft.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieLeft.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieLeft.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieLeft.Color = System.Drawing.Color.Red;
                serieLeft.MarkerSize = 10;
                serieLeft.Name = "LEFT STEP";

                serieRight = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieRight.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieRight.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieRight.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieRight.Color = System.Drawing.Color.Blue;
                serieRight.MarkerSize = 10;
                serieRight.Name = "RIGHT STEP";

                serieLeft_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieLeft_Position.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieLeft_Position.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieLeft_Position.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieLeft_Position.Color = System.Drawing.Color.Red;
                serieLeft_Position.MarkerSize = 10;
                serieLeft_Position.Name = "FootstepLeft";

                serieRight_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
                serieRight_Position.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                serieRight_Position.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                serieRight_Position.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                serieRight_Position.Color = System.Drawing.Color.Blue;
                serieRight_Position.MarkerSize = 10;
                serieRight_Position.Name = "FootstepRight";
                #endregion

                // The file holds a sequence of serialized point lists, read back in a fixed order;
                // the binder limits each Deserialize call to point types.
                fs = new System.IO.FileStream(thumbnailDir, System.IO.FileMode.Open);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                f.Binder = new PointListBinder();

                #region Descompacta os valores do arquivo, adicionando nas Series
                // Order matters: serie, left steps, right steps, the three coxis series, four
                // further objects read and discarded, then the two footstep position lists.
                // Reading out of order would put points into the wrong series.
                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serie);

                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieLeft);
                foreach (System.Windows.Forms.DataVisualization.Charting.DataPoint item in serieLeft.Points)
                {
                    // Each step point gets its Y value as a visible label.
                    item.Label = item.YValues[0].ToString();
                }
                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieRight);
                foreach (System.Windows.Forms.DataVisualization.Charting.DataPoint item in serieRight.Points)
                {
                    item.Label = item.YValues[0].ToString();
                }
                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieCoxisMove);
                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieCoxisMove_Correction);
                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieCoxisMove2);
                
                //Essas series não eram utilizadas (foi removido dos códigos)
                for (int i = 0; i < 4; i++)
                {
                    // These four reads only move the stream forward to the footstep position
                    // lists.
                    f.Deserialize(fs);
                }

                //Adicionado posteriormente (o arquivo validado antes não contém esses valores)
                try
                {
                    // A file that ends before these two lists makes Deserialize throw here, and
                    // the inner catch leaves the footstep position series empty. Failures in the
                    // earlier reads are not caught in this method; the finally block closes the
                    // stream and the exception reaches the caller.
                    ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieLeft_Position);
                    ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieRight_Position);
                }
                catch { }
                #endregion
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Obtém as informações dos pontos e adiciona na Serie.
        /// </summary>
        /// <param name="list">Lista contendo os pontos</param>
        /// <param name="serie">Serie que receberá os pontos</param>
        void ChargeListPointInSerie(List<System.Windows.Point> list, System.Windows.Forms.DataVisualization.Charting.Series serie)
        {
            // Each Point becomes one data point with its X and Y copied as given. An empty list
            // adds nothing.
            foreach (var item in list)
            {
                serie.Points.AddXY(item.X, item.Y);
            }
        }

        /// <summary>
        /// Obtém a lista de frames do momento da pisada
        /// </summary>
        void Get_FrameList()
        {
            //Inclui os frames dos passos
            try
            {
                // Fills frameList with the frame number of each step from the shared control's
                // step helper, cast according to is_generic. A null control or a failed cast is
                // swallowed and leaves the list without those frames, so Get_MultiFrame captures
                // no per-step images.
                _3D_Steps _3DStep = (is_generic ? ((歩行計測_総合)MeasureHelper.measureControlPlay1).stepsHelper : ((歩行計測)MeasureHelper.measureControlPlay1).stepsHelper);
                for (int i = 0; i < _3DStep.Count; i++)
                {
                    frameList.Add(_3DStep.Get(i).numFrame);
                }
            }
            catch { }
        }

        /// <summary>
        /// Processo que obtém as imagens em 3D.
        /// </summary>
        void Get_MultiFrame()
        {
            //Pega o WorkSpace_PlayerControl
            WorkSapace_PlayerControl workSpace_playerControl1 = WorkSpace.workSpace_playerControl1;
            //Alterando para a visão correta
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // The colour and 3D views are switched on the workspace dispatcher, with the 3D
                // view set to (90, 0). Events are then pumped, followed by a half-second pause,
                // before any frame is moved or captured.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0);
            }));
            System.Windows.Forms.Application.DoEvents();//UI update
            System.Threading.Thread.Sleep(500);

            #region Image of the patient with the body paint
            //Get the image if not already exists
            if (!CheckMultyPaintBody_Image())
            {
                // When the cache check found a matching composite, all rendering below is skipped
                // and only the image assignment at the end runs.
                try
                {
                    //Argumentos da imagem
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        // KeepValues stores the 3D tool panel state before the depth selection
                        // changes. The finally block restores it whether the loop completes,
                        // throws or returns early on cancellation.
                        WorkSpace.workSpace_view2_3D.ToolPanel_KeepValues();
                        WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(2);
                    }));
                    //Obtém os frames das imagens
                    for (int i = 0; i < frameList.Count; i++)
                    {
                        long numberFrame3DImage = frameList[i];
                        // Each per-step file name is built from the player's start and end frames,
                        // formatted with N0, and the raw step frame. For example, start 1200, end
                        // 1850 and step 1500 give Image3D_1,200_1,850_1500.png under a culture
                        // that groups digits with commas.
                        string image3D_filePath = folderCoursePath_Content[0] + "\\Image3D_" + WorkSpace.workSpace_playerControl1.startFrame.ToString("N0") + "_" + WorkSpace.workSpace_playerControl1.endFrame.ToString("N0") + "_" + numberFrame3DImage.ToString() + ".png";
                        //Go to frame
                        workSpace_playerControl1.GoToFrame(numberFrame3DImage);
                        // GoToFrame is followed by polling until the player reports that frame.
                        // DoEvents pumps messages between 10 ms sleeps, so the player can advance
                        // while this thread waits.
                        while (WorkSapace_PlayerControl.NumFrameVideo1 != numberFrame3DImage)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();//UI update

                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        System.Threading.Thread.Sleep(500);
                        // InitMultyPaintBody is called for each step frame before that frame is
                        // captured. After the loop, DrawMultyPaintBody and GetMultyPaintBody_Image
                        // produce the composite, and EndMultyPaintBody runs in the finally block.
                        OpenTK_Body.InitMultyPaintBody();
                        //Chargin image
                        PrintDialog.GetImage_Flag = true;
                        // A capture is requested by raising both PrintDialog flags and waiting
                        // until both clear. The request is made twice, and Current3DImage2 is read
                        // only after the second one finishes.
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();//UI update

                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }

                        //Chargin image
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();//UI update

                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }

                        //Store the image taken and add in a list
                        ImageSource Current3DImage = PrintDialog.Current3DImage2.Clone();
                        // The clone is wrapped in a full-size CroppedBitmap, so no pixels are
                        // removed, and is then frozen so it can be read on the dispatcher thread
                        // while saving. If the image is not a BitmapSource, the cast throws and
                        // the catch logs it.
                        Current3DImage = new CroppedBitmap((BitmapSource)Current3DImage, new System.Windows.Int32Rect(0, 0, (int)Current3DImage.Width, (int)Current3DImage.Height));
                        list_ImageSource_3D.Add(Current3DImage);
                        // Index i refers to the image just added, as long as the list started
                        // empty for this run.
                        list_ImageSource_3D[i].Freeze();

                        //Save new image file
                        Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            System.Windows.Forms.Application.DoEvents();
                            // Dispatcher.Invoke is synchronous, so the lambda sees the current i
                            // and the file is written before the next step frame is sought.
                            ManageImage.SaveDrawingToFile(list_ImageSource_3D[i], image3D_filePath, 1);
                        }));
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                    // Draws the accumulated paint frames into the 3D view; GetMultyPaintBody_Image
                    // then captures and crops that composite.
                    OpenTK_Body.DrawMultyPaintBody(20, null, 30);
                    //載入
                    GetMultyPaintBody_Image();
                }
                catch (Exception ex)
                {
                    // Exceptions are logged, and the finally block still ends the paint sequence
                    // and restores the 3D tool panel settings.
                    LogOut.Write(ex);
                }
                finally
                {
                    OpenTK_Body.EndMultyPaintBody();
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(new Action(() =>
                    {
                        WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                    }));
                }
            }
            #endregion
            // Reached only when no cancellation return happened inside the try. A null composite
            // leaves the image element empty.
            Dispatcher.Invoke(new Action(() =>
            {
                img_MultyBodyPaint.Source = imageSource_MultyPaintBody;
            }));
        }

        /// <summary>
        /// Getting the image && saving it
        /// </summary>
        /// <returns>Indica se acabou de processar.</returns>
        bool Get_2mFrameImages()
        {
            // numCouse selects the first content folder for both the cache check and the
            // control-info update.
            int numCouse = 0;
            long startFrame = 0;
            long endFrame = 0;

            #region Verifica se o arquivo já está salvo (para não gerar novamente)
            // The saved 2 m images are reused only when FileState.info and
            // CourseResultControlInfo.info hold the same start and end frames and both PNGs exist.
            // In that case they are loaded and the method returns false; any mismatch or missing
            // file leads to a fresh capture.
            if (System.IO.File.Exists(folderCoursePath_Content[numCouse] + "\\FileState.info"))
            {
                FileStateSave fileStateSave2 = new FileStateSave(folderCoursePath_Content[numCouse] + "\\FileState.info");
                startFrame = fileStateSave2.fileStateInfo.Start_Frame;
                endFrame = fileStateSave2.fileStateInfo.End_Frame;

                //Atualiza os dados de controle
                if (System.IO.File.Exists(folderCoursePath_Content[numCouse] + "\\CourseResultControlInfo.info"))
                {
                    FileStateSave courseResultControlInfo = new FileStateSave(folderCoursePath_Content[numCouse] + "\\CourseResultControlInfo.info");
                    if (startFrame == courseResultControlInfo.fileStateInfo.Start_Frame
                        && endFrame == courseResultControlInfo.fileStateInfo.End_Frame
                        && System.IO.File.Exists(folderCoursePath_Content[numCouse] + "\\Image_2m_Color1.png")
                        && System.IO.File.Exists(folderCoursePath_Content[numCouse] + "\\Image_2m_3DF1.png"))
                    {
                        //Load Image 2m of the patient
                        imageSource_2m_Color = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[numCouse] + "\\Image_2m_Color1.png"));
                        imageSource_2m_3D_Front = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[numCouse] + "\\Image_2m_3DF1.png"));

                        return false;
                    }
                }

            }
            #endregion

            //Sabendo que é necessário renderizar novamente
            startFrame = Math.Max(0, startFrame);
            //Espera os serviços iniciarem
            if (controlTime_ForceFinish)
            {
                return true;
            }
            // startFrame, clamped to 0 just above, is the fallback frame when there is no 2 m
            // step. The waits below poll every 10 ms until the player has loaded its video and the
            // measure control reports IsAnalized, and they return true at once on cancellation.
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();//UI update
                if (controlTime_ForceFinish)
                {
                    return true;
                }
            }
            //Espera a análise realizar o processo
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();//UI update
                if (controlTime_ForceFinish)
                {
                    return true;
                }
            }
            while (MeasureHelper.measureControlPlay1 == null || !(is_generic ? ((歩行計測_総合)MeasureHelper.measureControlPlay1).IsAnalized : ((歩行計測)MeasureHelper.measureControlPlay1).IsAnalized))
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();//UI update
                if (controlTime_ForceFinish)
                {
                    return true;
                }
            }
            //Pega o WorkSpace_PlayerControl
            WorkSapace_PlayerControl workSpace_playerControl1 = WorkSpace.workSpace_playerControl1;
            //Permite a visualização de duas telas ao mesmo tempo
            WorkSpace.LinkModo = true;
            WorkSpace.numLinkModo = 1;
            //Centraliza o video com a pintura
            _3D_Steps.Step _2mStepU = (is_generic ? ((歩行計測_総合)MeasureHelper.measureControlPlay1).Get_2mStep_Frame() : ((歩行計測)MeasureHelper.measureControlPlay1).Get_2mStep_Frame());
            // When the control finds no 2 m step, the capture uses startFrame instead.
            long _2mStepU_Frame = (_2mStepU == null) ? startFrame : _2mStepU.numFrame;

            #region Centraliza as telas para o início
            //Alterando para telas com o tamanho correto para obter as imagens
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // Here the 3D view is set to (0, 0), unlike the (90, 0) used for the body-paint
                // images.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0);
            }));
            System.Windows.Forms.Application.DoEvents();//UI update
            System.Threading.Thread.Sleep(500);
            //Keep Values 3D
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // The tool panel settings of both views are saved with KeepValues before the
                // Kagami and bone options are switched off. The finally block restores both,
                // including after the early returns inside the try.
                WorkSpace.workSpace_view2_3D.ToolPanel_KeepValues();
                WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(false);
                WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(2);

                //Keep Values Color
                WorkSpace.workSpace_view1_color.ToolPanel_KeepValues();
                WorkSpace.workSpace_view1_color.ToolPanel_KagamiSelect(false);
                WorkSpace.workSpace_view1_color.ToolPanel_BoneSelect(false);
            }));
            #endregion

            try
            {
                #region Generate new Image 2m and save.
                int numCouse2 = 0;
                long numFrame2mImage = _2mStepU_Frame;
                string imageColor_filePath = "";
                string image3DF_filePath = "";
                imageColor_filePath = folderCoursePath_Content[numCouse2] + "\\Image_2m_Color1.png";
                image3DF_filePath = folderCoursePath_Content[numCouse2] + "\\Image_2m_3DF1.png";
                //Go to frame
                workSpace_playerControl1.GoToFrame(numFrame2mImage);
                // Same seek-and-poll wait as in Get_MultiFrame, followed by a half-second pause
                // before capturing.
                while (WorkSapace_PlayerControl.NumFrameVideo1 != numFrame2mImage)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();//UI update

                    if (controlTime_ForceFinish)
                    {
                        return true;
                    }
                }
                System.Threading.Thread.Sleep(500);
                //Chargin images

                //Colored image
                PrintDialog.GetImage_Flag = true;
                // The colour snapshot uses GetVideoImage_Flag1 and is read from
                // PrintDialog.VideoImage once both flags have cleared.
                PrintDialog.GetVideoImage_Flag1 = true;
                while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();//UI update

                    if (controlTime_ForceFinish)
                    {
                        return true;
                    }
                }
                //Clone image and save (Drawing Image=DrawingImage/TransformedBitmap, BitmapSource=BitmapImage)
                ImageSource VideoImage = PrintDialog.VideoImage.Clone();
                // The central half is kept: a quarter of the width is cut from each side. For a
                // 1280-wide image, factor is 320 and the crop starts at x = 320 with width 640 and
                // full height. The colour image is converted from a DrawingImage to a BitmapSource
                // before cropping.
                int factor = (int)(VideoImage.Width / 4);
                VideoImage = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)VideoImage), new System.Windows.Int32Rect(factor, 0, (int)VideoImage.Width - (factor * 2), (int)VideoImage.Height));
                imageSource_2m_Color = VideoImage;
                // Frozen so that GenerateContent can assign it to the Image element on the UI
                // thread.
                imageSource_2m_Color.Freeze();
                //Chargin images
                //3D image
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();//UI update

                    if (controlTime_ForceFinish)
                    {
                        return true;
                    }
                }
                //Chargin images
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();//UI update

                    if (controlTime_ForceFinish)
                    {
                        return true;
                    }
                }
                //Clone image and save (DrawingImage)
                ImageSource _3DImage = PrintDialog.Current3DImage2.Clone();
                // The 3D snapshot, captured with the same double request, is cropped by the same
                // quarter-width rule.
                factor = (int)(_3DImage.Width / 4);
                _3DImage = new CroppedBitmap((BitmapSource)_3DImage, new System.Windows.Int32Rect(factor, 0, (int)_3DImage.Width - (factor * 2), (int)_3DImage.Height));
                imageSource_2m_3D_Front = _3DImage;
                imageSource_2m_3D_Front.Freeze();
                //Save new image file
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    // Both files are written synchronously on this control's dispatcher after both
                    // captures. An exception anywhere in the try is swallowed, and any image
                    // already captured stays in its field.
                    ManageImage.SaveDrawingToFile(VideoImage, imageColor_filePath, 1);
                    ManageImage.SaveDrawingToFile(_3DImage, image3DF_filePath, 1);
                }));
#endregion

            }
            catch
            {
            }
            finally
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                    WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
                }));
            }

            // On cancellation the control-info update is skipped, so the next run does not treat a
            // partial capture as cached.
            if (controlTime_ForceFinish)
            {
                return true;
            }

            #region Atualiza os dados de controle
            try
            {
                // The player's current start and end frames are recorded, so the cache check at
                // the top matches on the next run when FileState.info holds the same values. A
                // write error is ignored.
                FileStateSave courseResultControlInfo = new FileStateSave(folderCoursePath_Content[numCouse] + "\\CourseResultControlInfo.info");
                courseResultControlInfo.fileStateInfo.Start_Frame = WorkSpace.workSpace_playerControl1.startFrame;
                courseResultControlInfo.fileStateInfo.End_Frame = WorkSpace.workSpace_playerControl1.endFrame;
                courseResultControlInfo.Save();

            }
            catch { }

            #endregion

            // True is returned on every path except a cache hit, cancellation included;
            // GenerateContent does not read the value.
            return true;
        }
        /// <summary>
        /// Verifica se a imagem já está salva.
        /// </summary>
        bool CheckMultyPaintBody_Image()
        {
            int numCouse = 0;
            long startFrame = 0;
            long endFrame = 0;

            #region Verifica se o arquivo já está salvo (para não gerar novamente)
            // Same cache rule as Get_2mFrameImages, applied to Image_MultyPaintBody.png. True
            // means the composite was loaded from disk and no rendering is needed.
            if (System.IO.File.Exists(folderCoursePath_Content[numCouse] + "\\FileState.info"))
            {
                FileStateSave fileStateSave2 = new FileStateSave(folderCoursePath_Content[numCouse] + "\\FileState.info");
                startFrame = fileStateSave2.fileStateInfo.Start_Frame;
                endFrame = fileStateSave2.fileStateInfo.End_Frame;

                //Atualiza os dados de controle
                if (System.IO.File.Exists(folderCoursePath_Content[numCouse] + "\\CourseResultControlInfo.info"))
                {
                    FileStateSave courseResultControlInfo = new FileStateSave(folderCoursePath_Content[numCouse] + "\\CourseResultControlInfo.info");
                    if (startFrame == courseResultControlInfo.fileStateInfo.Start_Frame
                        && endFrame == courseResultControlInfo.fileStateInfo.End_Frame
                        && System.IO.File.Exists(folderCoursePath_Content[numCouse] + "\\Image_MultyPaintBody.png"))
                    {
                        //Load Image of the patient with the body paint
                        imageSource_MultyPaintBody = new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[numCouse] + "\\Image_MultyPaintBody.png"));
                        return true;
                    }
                }

            }
            #endregion

            return false;
        }
        /// <summary>
        /// Renderização da imagem.
        /// </summary>
        bool GetMultyPaintBody_Image()
        {
            int numCouse = 0;
            //Enquanto espera 
            if (controlTime_ForceFinish)
            {
                return true;
            }
            // Same waits as in Get_2mFrameImages: the video must be loaded and the analysis
            // finished before the composite is captured.
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();//UI update
                if (controlTime_ForceFinish)
                {
                    return true;
                }
            }
            //Espera a análise realizar o processo
            while (MeasureHelper.measureControlPlay1 == null || !(is_generic ? ((歩行計測_総合)MeasureHelper.measureControlPlay1).IsAnalized : ((歩行計測)MeasureHelper.measureControlPlay1).IsAnalized))
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();//UI update
                if (controlTime_ForceFinish)
                {
                    return true;
                }
            }
            //Pega o WorkSpace_PlayerControl
            WorkSapace_PlayerControl workSpace_playerControl1 = WorkSpace.workSpace_playerControl1;
            //Permite a visualização de duas telas ao mesmo tempo
            WorkSpace.LinkModo = true;
            WorkSpace.numLinkModo = 1;
            //Alterando para a visão correta
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // The 3D view is zoomed out by 15 before the switch to (90, 0) and zoomed in by 4
                // afterwards, with a half-second pause in between.
                WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(false);
                WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(2);
                WorkSpace.workSpace_view2_3D.Change3DZoomOut(15);
            }));

            //Alterando para a visão correta
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0);
            }));
            System.Windows.Forms.Application.DoEvents();//UI update
            System.Threading.Thread.Sleep(500);

            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.workSpace_view2_3D.Change3DZoomIn(4);
            }));
            try
            {
                #region Generate new MultyPaintBody Image 
                // The HUD is hidden during the capture and shown again in the finally block, which
                // also runs on the early cancellation returns.
                HudDirectionControl.IsHide = true;

                int numCouse2 = 0;
                string imageMultyPaintBodyPath = "";
                string image3DimagePath = "";
                imageMultyPaintBodyPath = folderCoursePath_Content[numCouse2] + "\\Image_MultyPaintBody.png";

                System.Threading.Thread.Sleep(500);
                //Envia para captura da imagem
                PrintDialog.GetImage_Flag = true;

                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();//UI update

                    if (controlTime_ForceFinish)
                    {
                        return true;
                    }
                }
                //Envia para captura da imagem
                PrintDialog.GetImage_Flag = true;

                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();//UI update

                    if (controlTime_ForceFinish)
                    {
                        return true;
                    }
                }
                //Clone image and save (DrawingImage)
                ImageSource _3DImage = PrintDialog.Current3DImage2.Clone();
                int factor;
                double _AnkleToHead_cm = (is_generic ? ((歩行計測_総合)MeasureHelper.measureControlPlay1).AnkleToHead_cm : ((歩行計測)MeasureHelper.measureControlPlay1).AnkleToHead_cm);
                // The body height from the measure control sets the vertical margin: below 160 a
                // quarter of the height is cut from the top and from the bottom, otherwise a
                // fifth.
                if (_AnkleToHead_cm < 160)
                {
                    factor = (int)(_3DImage.Height / 4);
                }
                else//Person too big
                {
                    factor = (int)(_3DImage.Height / 5);
                }
                // Each side margin is width × 1.05 / 11.5. For a 1150×800 capture the sides are
                // 105; a height margin of 200 gives a 940×400 crop at (105, 200), and a margin of
                // 160 gives 940×480 at (105, 160).
                int factor2 = (int)(((int)(_3DImage.Width) * 1.05) / 11.5);
                int factor3 = (int)(((int)(_3DImage.Width) * 1.05) / 11.5);
                _3DImage = new CroppedBitmap((BitmapSource)_3DImage, new System.Windows.Int32Rect(factor2, factor, (int)_3DImage.Width - (factor2 + factor3), (int)_3DImage.Height - (factor * 2)));
                imageSource_MultyPaintBody = _3DImage;
                imageSource_MultyPaintBody.Freeze();
                //Save new image file
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    // Saved synchronously on this control's dispatcher. Any exception in the try
                    // is swallowed, and imageSource_MultyPaintBody keeps whatever it held.
                    ManageImage.SaveDrawingToFile(_3DImage, imageMultyPaintBodyPath, 1);
                }));
#endregion
            }
            catch
            {
            }
            finally
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    HudDirectionControl.IsHide = false;
                }));
            }

            if (controlTime_ForceFinish)
            {
                return true;
            }

            #region Atualiza os dados de controle
            try
            {
                // Records the player's frame range, just as Get_2mFrameImages does, so
                // CheckMultyPaintBody_Image can match on the next run.
                FileStateSave courseResultControlInfo = new FileStateSave(folderCoursePath_Content[numCouse] + "\\CourseResultControlInfo.info");
                courseResultControlInfo.fileStateInfo.Start_Frame = WorkSpace.workSpace_playerControl1.startFrame;
                courseResultControlInfo.fileStateInfo.End_Frame = WorkSpace.workSpace_playerControl1.endFrame;
                courseResultControlInfo.Save();

            }
            catch { }

            #endregion

            return true;
        }

        /// <summary>
        /// Salva as informações dos gráficos.
        /// </summary>
        /// <param name="saveDirectoryPath">Caminho onde as informações serão salvas</param>
        private bool Save_chartInfo(string saveDirectoryPath)
        {
            try
            {
                // The header has eight columns, and every data row below fills all eight: the
                // distance and Y of serieCoxisMove2 with three decimals, then six angle cells.
                using (CsvFileWriter writer = new CsvFileWriter(saveDirectoryPath + "\\ChartInfo.csv"))
                {
                    //1行目を書き込むCsvRowを用意
                    CsvRow row = new CsvRow();
                    row.Add("距離（ｍ）");
                    row.Add("SpineBase上下Ｙ（ｍ）");
                    row.Add("体幹の傾き（前額面の角度）");
                    row.Add("体幹の傾き（矢状面の角度）");
                    row.Add("股関節　屈伸角度 (左)");
                    row.Add("股関節　屈伸角度（右）");
                    row.Add("膝関節　屈伸角度 (左)");
                    row.Add("膝関節　屈伸角度（右）");
                        
                    writer.WriteRow(row);
                    //Serie
                    int i = 0;
                    // Rows are driven by the point count of serieCoxisMove2. Each angle series
                    // is read at its point nearest in distance to the row; a row outside the
                    // series' distance range, or an empty series, leaves its cell blank.
                    foreach (System.Windows.Forms.DataVisualization.Charting.DataPoint item in serieCoxisMove2.Points)
                    {
                        //serienの書き込むCsvRowを用意
                        row = new CsvRow();
                        // Distance and Y come from serieCoxisMove2, which LoadChartInfo fills; if
                        // ChartSeries.Info was absent, only the header row is written.
                        row.Add(item.XValue.ToString("N3"));
                        row.Add(item.YValues[0].ToString("N3"));
                        row.Add(NearestAngleText(this.serieSpineAngleFront, item.XValue));
                        row.Add(NearestAngleText(this.serieSpineAngleSide, item.XValue));
                        row.Add(NearestAngleText(this.serieHip_L, item.XValue));
                        row.Add(NearestAngleText(this.serieHip_R, item.XValue));
                        row.Add(NearestAngleText(this.serieKnee_L, item.XValue));
                        row.Add(NearestAngleText(this.serieKnee_R, item.XValue));
                        writer.WriteRow(row);
                        i++;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any write error is logged and reported as false, which GenerateCSV does not
                // check.
                LogOut.WriteLine(exc.Message + Environment.NewLine + exc.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Obtém o ângulo do ponto da serie mais próximo da distância informada.
        /// </summary>
        internal static string NearestAngleText(System.Windows.Forms.DataVisualization.Charting.Series angleSerie, double distance)
        {
            // An index of -1 gives an empty cell. Otherwise the angle is rounded to a whole number
            // by N0, so 12.6 becomes 13.
            int n = NearestPointIndex(angleSerie, distance);
            return n < 0 ? "" : angleSerie.Points[n].YValues[0].ToString("N0");
        }

        /// <summary>
        /// Index of the point nearest in distance, or -1 for an empty series or a distance outside
        /// the series' range.
        /// </summary>
        internal static int NearestPointIndex(System.Windows.Forms.DataVisualization.Charting.Series serie, double distance)
        {
            // Min and Max set the accepted range. With points at 2.0, 2.5 and 3.0, a distance of
            // 2.6 selects index 1, while 1.8 or 3.2 return -1. OrderBy is stable, so on a tie such
            // as 2.25 the earlier point, index 0, is chosen; IndexOf then maps it back to its
            // position.
            if (serie.Points.Count == 0) return -1;
            if (distance < serie.Points.Min(p => p.XValue) || distance > serie.Points.Max(p => p.XValue)) return -1;
            return serie.Points.IndexOf(serie.Points.OrderBy(p => Math.Abs(p.XValue - distance)).First());
        }

        /// <summary>
        /// Salva as informações das tabelas.
        /// </summary>
        /// <param name="saveDirectoryPath">Caminho onde as informações serão salvas</param>
        private bool Save_TabletInformation(string saveDirectoryPath)
        {
            CsvRow rowHeader;
            #region 表情報保存
            try
            {
                // Writes InfoTable.csv: a header, then one row each for the left, right and
                // overall averages. Each row holds the three text blocks that Get_ResultTable
                // filled, with their units included.
                using (CsvFileWriter writer = new CsvFileWriter(saveDirectoryPath + "\\InfoTable.csv"))
                {
                    rowHeader = new CsvRow();
                    rowHeader.Add("値名");
                    rowHeader.Add("歩幅");
                    rowHeader.Add("歩隔");
                    rowHeader.Add("速度");
                    writer.WriteRow(rowHeader);


                    //平均-左
                    rowHeader = new CsvRow();
                    rowHeader.Add("平均-左");
                    // The text blocks are UI elements, so their values are read synchronously
                    // through Dispatcher.Invoke before each row is written.
                    Dispatcher.Invoke((Action)(() =>
                    {
                        rowHeader.Add(AverageLeft_StrideLength.Text);
                        rowHeader.Add(AverageLeft_Separation.Text);
                        rowHeader.Add(AverageLeft_Speed.Text);
                    }));
                    writer.WriteRow(rowHeader);

                    //平均-右
                    rowHeader = new CsvRow();
                    rowHeader.Add("平均-右");
                    Dispatcher.Invoke((Action)(() =>
                    {
                        rowHeader.Add(AverageRight_StrideLength.Text);
                        rowHeader.Add(AverageRight_Separation.Text);
                        rowHeader.Add(AverageRight_Speed.Text);
                    }));
                    writer.WriteRow(rowHeader);

                    //平均
                    rowHeader = new CsvRow();
                    rowHeader.Add("平均");
                    Dispatcher.Invoke((Action)(() =>
                    {
                        rowHeader.Add(Average_StrideLength.Text);
                        rowHeader.Add(Average_Separation.Text);
                        rowHeader.Add(Average_Speed.Text);
                    }));
                    writer.WriteRow(rowHeader);
                }
            }
            catch (Exception exc)
            {
                // As in Save_chartInfo, a failure is logged and returned as false, and rows
                // written before the failure stay in the file.
                LogOut.WriteLine(exc.Message + Environment.NewLine + exc.StackTrace);
                return false;
            }
            #endregion
            return true;
        }
    }
}
