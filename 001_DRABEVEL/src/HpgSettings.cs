/*
 * Holds the application's shared folder paths and its persisted settings. The static path
 * properties rebuild their strings on every read from three base folders and the current subject
 * code, so changing those fields redirects every later path at once. LoadSetting reads a
 * BinaryFormatter file in the JalraLor folder under local application data and copies each stored
 * value into static members of MainWindow, Audio, LogOut and Lib.KeyboardHook. SaveSetting gathers
 * the same members and writes them back, but only after LoadSetting has run once. The document
 * base folder is kept apart: it lives in an XML file handled by LoadDocFolder and SaveDocFolder,
 * and the SetDocFolder methods change it in memory. Instances carry per-exercise settings whose
 * brushes travel as eight-digit hex strings.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using System.Xml.Serialization;

namespace DRABEVEL
{
    /// <summary>
    /// アプリケーション全体で共有したい定数を設定するクラス
    /// </summary>
    public class HpgSettings
    {
        /// <summary>
        /// Used as it stands in the subject path properties, which are rebuilt on every read.
        /// Changing this or the document folder redirects them at once. With base D:\data and code
        /// "0", the evaluation folder is D:\data\DRABEVEL\Subject\0\Evaluation.
        /// </summary>
        public static string myCurrentPatientCode = "0";
        /// <summary>
        /// Both setting files, AkiraSettings.xml and DRABEVEL.xml, live in the JalraLor folder below
        /// this one.
        /// </summary>
        public static string m_HpgAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Base folder for user data, starting as My Documents. SetDocFolder, SetDocFolderWithUser
        /// and LoadDocFolder replace it together with m_HpgDocumentFolder. SaveDocFolder writes
        /// only this value, and HpgDocFolder returns it.
        /// </summary>
        static string m_HpgMyDocFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Folder that holds the running assembly. The TrainingData, EvaluationData, CourseData and
        /// MeasureData paths hang off it, and GetPluginFiles scans it. No method here reassigns it
        /// after the static initialiser.
        /// </summary>
        static string m_HpgExecuteFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Relies on m_HpgMyDocFolder being initialised first. Static initialisers run in textual
        /// order, so moving this line above it would give just "\DRABEVEL".
        /// </summary>
        static string m_HpgDocumentFolder = m_HpgMyDocFolder + @"\DRABEVEL";
        /// <summary>
        /// Set at the start of LoadSetting, before the file is even opened, so a missing or
        /// unreadable file still counts as loaded. Until then SaveSetting returns at once, and a
        /// save issued before any load writes nothing over the file.
        /// </summary>
        static bool SettigLoaded = false;

        //各テーマの設定クラス
        public HpgSettings.ExUpperLimb06 ExUL06;
        public HpgSettings.ExUpperLimb08 ExUL08;
        public HpgSettings.ExUpperLimb09 ExUL09;
        public HpgSettings.ExUpperLimb11 ExUL11;
        public HpgSettings.ExUpperLimb12 ExUL12;
        //各テーマの設定クラス 終

        //AKIRAが開く初期フォルダ
        public static string HpgDocFolder
        { get { return m_HpgMyDocFolder; } }

        //AKIRA専用フォルダ
        public static string HpgDocumentFolder
        { get { return m_HpgDocumentFolder; } }

        //AKIRAの実行場所
        public static string HpgExecuteFolder
        { get { return m_HpgExecuteFolder; } }

        //専門家専用フォルダ
        public static string HpgDoctorFolder
        { get { return m_HpgDocumentFolder + @"\Doctor"; } }

        //被験者フォルダ
        public static string HpgPatientFolder
        { get { return m_HpgDocumentFolder + @"\Subject"; } }

        //現在の被験者のフォルダ
        public static string HpgCurrentPatientFolder
        { get { return HpgPatientFolder + @"\" + myCurrentPatientCode; } }

        //現在被験者の測定結果保存先
        public static string HpgPatientEvaluationFolder
        { get { return HpgPatientFolder + @"\" + myCurrentPatientCode + @"\Evaluation"; } }

        //現在被験者のテスト結果保存先
        public static string HpgTestFolder
        { get { return HpgPatientFolder + @"\" + myCurrentPatientCode + @"\Test"; } }

        //測定値データ保存先 
        public static string HpgTrainingFolder
        { get { return m_HpgExecuteFolder + @"\TrainingData"; } }

        //専門家の測定値保存先
        public static string HpgEvaluationFolder
        { get { return m_HpgExecuteFolder + @"\EvaluationData"; } }

        //コース情報保存先
        public static string HpgCourseFolder
        { get { return m_HpgExecuteFolder + @"\CourseData"; } }

        //測定値保存先
        public static string HpgMeasureFolder
        { get { return m_HpgExecuteFolder + @"\MeasureData"; } }
       
        /// <summary>
        /// Instance value with no link to the static folder fields. It starts empty, and the setter
        /// stores any value given, null included.
        /// </summary>
        string m_folder = "";
        public string Folder
        {
            get { return m_folder; }
            set { m_folder = value; }
        }

        /// <summary>
        /// Starts at 10000. The setter takes any int without a range check, so zero or negative
        /// values pass through unchanged.
        /// </summary>
        int m_max = 10000;
        public int MaxRecord
        {
            get { return m_max; }
            set { m_max = value; }
        }

        /// <summary>
        /// Starts at 50. As with MaxRecord, nothing here clamps the value to any range.
        /// </summary>
        int m_jpeg = 50;
        public int JpegQuality
        {
            get { return m_jpeg; }
            set { m_jpeg = value; }
        }

        //初期化
        public HpgSettings()
        {
            // Gives every exercise slot a fresh object holding that class's field defaults, so
            // ExUL06 through ExUL12 are not null right after construction. No file is read here,
            // and this instance state is independent of the static settings that LoadSetting and
            // SaveSetting handle.
            ExUL06 = new ExUpperLimb06();
            ExUL08 = new ExUpperLimb08();
            ExUL09 = new ExUpperLimb09();
            ExUL11 = new ExUpperLimb11();
            ExUL12 = new ExUpperLimb12();
        }

        //設定ロード
        public static void LoadSetting()
        {
            // Flagged before the try block, so SaveSetting is enabled even when the read below
            // fails. With no file present, the first save then writes the current in-memory values
            // as a fresh version 26 file.
            SettigLoaded = true;
            FileStream fs = null;
            try
            {
                AkiraSetting config;

                BinaryFormatter bf = new BinaryFormatter();
                // The binder admits only AkiraSetting, System.Drawing.Color and
                // MainWindow.TypeOf_Color_3DDepth by full type name. Any other type named in the
                // stream makes Deserialize throw, and the catch below handles it.
                bf.Binder = new AkiraSettingBinder();

                // The binary settings file and DRABEVEL.xml both sit in this folder. LoadSetting,
                // SaveSetting, LoadDocFolder and SaveDocFolder each rebuild the path the same way
                // rather than reading it from a shared field.
                string akiraConfigDir = m_HpgAppDataFolder + @"\JalraLor";
                // CreateDirectory returns the existing folder without error when it is already
                // there, so it only makes a folder on first run. The settings file itself is not
                // created here.
                System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(akiraConfigDir);

                string settingFileFullPath = "";
                // Despite the .xml name, this file holds BinaryFormatter output. DRABEVEL.xml in the
                // same folder is real XML written by XmlSerializer.
                settingFileFullPath = akiraConfigDir + @"\AkiraSettings.xml";

                // FileMode.Open throws when the file is missing, which is the normal first-run
                // path. In that case the catch turns on logging, and every MainWindow value keeps
                // whatever it held before this call.
                fs = new FileStream(settingFileFullPath, FileMode.Open);

                config = (AkiraSetting)bf.Deserialize(fs);
                // The stream is closed right after reading and before any value is applied. An
                // exception thrown later by one of the assignments therefore leaves no open
                // handle.
                fs.Close();

                //とりあえず、上から順番にロードしていく
                //あんまりカッコいい作りかたじゃないけど、if文を入れ子にしないように。
                MainWindow.language = config.language;
                // Fields present in every file layout are copied with no check. The blocks that
                // follow add either a zero test or a setting_version test.
                MainWindow.ColorRecord_modo = config.colorRecord_modo;
                MainWindow.DepthRecord_modo = config.depthRecord_modo;
                MainWindow.IrRecord_modo = config.irRecord_modo;
                MainWindow.markerMinimumDistance = config.markerMinimumDistance;
                // markerMinimumSize is applied only for files of version 21 or later. Older files
                // leave the current MainWindow value in place.
                if (config.setting_version >= 21)
                {
                    MainWindow.markerMinimumSize = config.markerMinimumSize;
                }
                MainWindow.VideoEncoding = config.videoEncoding;
                MainWindow.ResolutionTypeIndex = config.ResolutionTypeIndex;
                // A zero size is read as "not stored" rather than as a real size. A zero in any of
                // the three bone sizes calls BoneSize_Default, and a zero in any marker size calls
                // MarkerSize_Default. The same default routine can therefore run up to three times
                // in one load, interleaved with the non-zero assignments around it.
                if (config.sphereBoneRadio != 0) MainWindow.sphereBoneRadio = config.sphereBoneRadio;
                else MainWindow.BoneSize_Default();
                if (config.cylinderBoneRadio != 0) MainWindow.cylinderBoneRadio = config.cylinderBoneRadio;
                else MainWindow.BoneSize_Default();
                if (config.selectedSphereBoneRadio_Increment != 0) MainWindow.selectedSphereBoneRadio_Increment = config.selectedSphereBoneRadio_Increment;
                else MainWindow.BoneSize_Default();
                if (config.sphereMarkerRadio != 0) MainWindow.sphereMarkerRadio = config.sphereMarkerRadio;
                else MainWindow.MarkerSize_Default();
                if (config.cylinderMarkerRadio != 0) MainWindow.cylinderMarkerRadio = config.cylinderMarkerRadio;
                else MainWindow.MarkerSize_Default();
                if (config.selectedSphereMarkerRadio_Increment != 0) MainWindow.selectedSphereMarkerRadio_Increment = config.selectedSphereMarkerRadio_Increment;
                else MainWindow.MarkerSize_Default();
                // The guide-line count controls all four guide-line values. When num_guide_lines
                // is 0, the stored width, alpha and color are ignored even if set, and
                // GuideLine_Default runs instead.
                if (config.num_guide_lines != 0)
                {
                    MainWindow.num_guide_lines = config.num_guide_lines;
                    MainWindow.width_guide_lines = config.width_guide_lines;
                    MainWindow.alpha_guide_lines = config.alpha_guide_lines;
                    MainWindow.color_line = config.color_guide_lines;
                }
                else MainWindow.GuideLine_Default();
                // Only a positive length is taken. Zero or a negative value keeps MainWindow's
                // current axis length, and no default routine is called.
                if (config.axisLength > 0) MainWindow.axisLength = config.axisLength;
                // The whole 3D grid group depends on num_grid3D being non-zero. Unlike the guide
                // lines there is no else branch, so a zero count keeps every current grid value,
                // grid_Link_Body included.
                if (config.num_grid3D != 0)
                {
                    MainWindow.num_grid3D = config.num_grid3D;
                    MainWindow.width_line_grid3D = config.width_line_grid3D;
                    MainWindow.width_interline_mm_grid3D = config.width_interline_mm_grid3D;
                    MainWindow.alpha_grid3D = config.alpha_grid3D;
                    MainWindow.color_XY_grid3D = config.color_XY_grid3D;
                    MainWindow.color_XZ_grid3D = config.color_XZ_grid3D;
                    MainWindow.color_YZ_grid3D = config.color_YZ_grid3D;
                    MainWindow.grid_Link_Body = config.grid_Link_Body;
                }
                // The 2D point radius controls the 3D radius and the line spacing too. A zero 2D
                // radius leaves all three unchanged.
                if (config._2DPoint_2DPointSizeRadius != 0)
                {
                    MainWindow._2DPoint_2DPointSizeRadius = config._2DPoint_2DPointSizeRadius;
                    MainWindow._2DPoint_3DPointSizeRadius = config._2DPoint_3DPointSizeRadius;
                    MainWindow._2DPoint_LinePointSpace = config._2DPoint_LinePointSpace;
                }
                // A pointCloud_MinZ of zero skips MaxZ and AutoBody as well. A file with MinZ 0
                // and a non-zero MaxZ therefore keeps the current MaxZ.
                if (config.pointCloud_MinZ != 0)
                {
                    MainWindow.pointCloud_MinZ = config.pointCloud_MinZ;
                    MainWindow.pointCloud_MaxZ = config.pointCloud_MaxZ;
                    MainWindow.pointCloud_AutoBody = config.pointCloud_AutoBody;
                }
                // A color counts as stored only if at least one of its four channels is non-zero.
                // For example, A=0, R=0, G=0, B=0 is skipped and the current MainWindow color
                // stays, while A=255, R=0, G=0, B=0 is applied. Each of the nine colors below is
                // tested the same way on its own.
                if (config.boneColor_Live.A != 0 || config.boneColor_Live.R != 0 || config.boneColor_Live.G != 0 || config.boneColor_Live.B != 0) MainWindow.boneColor_Live = config.boneColor_Live;
                if (config.boneColor_Play1.A != 0 || config.boneColor_Play1.R != 0 || config.boneColor_Play1.G != 0 || config.boneColor_Play1.B != 0) MainWindow.boneColor_Play1 = config.boneColor_Play1;
                if (config.boneColor_Play2.A != 0 || config.boneColor_Play2.R != 0 || config.boneColor_Play2.G != 0 || config.boneColor_Play2.B != 0) MainWindow.boneColor_Play2 = config.boneColor_Play2;
                // MainWindow's joint color members are spelled joinColor_*, while the file fields
                // are spelled jointColor_*. SaveSetting uses the same pairing.
                if (config.jointColor_Live.A != 0 || config.jointColor_Live.R != 0 || config.jointColor_Live.G != 0 || config.jointColor_Live.B != 0) MainWindow.joinColor_Live = config.jointColor_Live;
                if (config.jointColor_Play1.A != 0 || config.jointColor_Play1.R != 0 || config.jointColor_Play1.G != 0 || config.jointColor_Play1.B != 0) MainWindow.joinColor_Play1 = config.jointColor_Play1;
                if (config.jointColor_Play2.A != 0 || config.jointColor_Play2.R != 0 || config.jointColor_Play2.G != 0 || config.jointColor_Play2.B != 0) MainWindow.joinColor_Play2 = config.jointColor_Play2;
                if (config.pointCloud_ColorLive.A != 0 || config.pointCloud_ColorLive.R != 0 || config.pointCloud_ColorLive.G != 0 || config.pointCloud_ColorLive.B != 0) MainWindow.Color_3DDepth_Live = config.pointCloud_ColorLive;
                if (config.pointCloud_ColorPlay1.A != 0 || config.pointCloud_ColorPlay1.R != 0 || config.pointCloud_ColorPlay1.G != 0 || config.pointCloud_ColorPlay1.B != 0) MainWindow.Color_3DDepth_Play1_Video = config.pointCloud_ColorPlay1;
                if (config.pointCloud_ColorPlay2.A != 0 || config.pointCloud_ColorPlay2.R != 0 || config.pointCloud_ColorPlay2.G != 0 || config.pointCloud_ColorPlay2.B != 0) MainWindow.Color_3DDepth_Play2_Video = config.pointCloud_ColorPlay2;
                // From here on, each block under a setting_version test is applied only when the
                // file's number reaches the number in the test. SaveSetting always writes 26, so a
                // file it produced passes every test, and a file with a lower number leaves the
                // later values at their current state. The tests are independent of each other,
                // which is why 18 can sit between 2 and 3.
                if (config.setting_version >= 2) MainWindow.body_autoCentering = config.autoCenterCamera;
                if (config.setting_version >= 18) MainWindow.CameraAngle_Correct = config.correct_CameraAngel;
                if (config.setting_version >= 3)
                {
                    // The record limit's seconds and its on/off state are loaded together for
                    // version 3 or later.
                    MainWindow.recordTimeLimit_Seconds = config.recordTimeLimit_Seconds;
                    MainWindow.recordTimeLimit_State = config.recordTimeLimit_State;
                }
                if (config.setting_version >= 4)
                {
                    MainWindow.colorToDepth_AfterRecording = config.colorToDepth_AfterRecording;
                    // Number_depthTables_per_second and Frame_per_colorDepth both take the same
                    // stored byte.
                    MainWindow.Number_depthTables_per_second = config.colorToDepth_FramePerMapping;
                    MainWindow.Frame_per_colorDepth = config.colorToDepth_FramePerMapping;
                }
                if (config.setting_version >= 5)
                {
                    MainWindow.marker_cylinderColor_Live = config.marker_CylinderColor_Live;
                    MainWindow.marker_cylinderColor_Play1 = config.marker_CylinderColor_Play1;
                    MainWindow.marker_cylinderColor_Play2 = config.marker_CylinderColor_Play2;
                    MainWindow.marker_sphereColor_Live = config.marker_SphereColor_Live;
                    MainWindow.marker_sphereColor_Play1 = config.marker_SphereColor_Play1;
                    MainWindow.marker_sphereColor_Play2 = config.marker_SphereColor_Play2;
                }
                if (config.setting_version >= 6)
                {
                    MainWindow.sphereJoint_transparency_level = config.sphereJoint_transparency_level;
                    MainWindow.cylinderBone_transparency_level = config.cylinderBone_transparency_level;
                    MainWindow.sphereMarker_transparency_level = config.sphereMarker_transparency_level;
                    MainWindow.cylinderMarker_transparency_level = config.cylinderMarker_transparency_level;
                }
                if (config.setting_version >= 7)
                {
                    // The photo colors and the five color-type enums load only for version 7 or
                    // later. They have no zero test, so an all-zero photo color is applied as
                    // stored.
                    MainWindow.Color_3DDepth_Play1_Photo = config.color_3DDepth_Play1_Photo;
                    MainWindow.Color_3DDepth_Play2_Photo = config.color_3DDepth_Play2_Photo;
                    MainWindow.typeOf3DColor_Live = config.typeOf3DColor_Live;
                    MainWindow.typeOf3DColor_Play1_Video = config.typeOf3DColor_Play1_Video;
                    MainWindow.typeOf3DColor_Play2_Video = config.typeOf3DColor_Play2_Video;
                    MainWindow.typeOf3DColor_Play1_Photo = config.typeOf3DColor_Play1_Photo;
                    MainWindow.typeOf3DColor_Play2_Photo = config.typeOf3DColor_Play2_Photo;
                }
                if (config.setting_version >= 8)
                {
                    MainWindow.PaintTumb_Flag = config.paint_thumb;
                }
                if (config.setting_version >= 9)
                {
                    // In a remote desktop session, SystemInformation.TerminalServerSession is
                    // true, and GPU point clouds are switched off whatever the file says. The file
                    // is not touched here, but the next SaveSetting writes the forced false from
                    // MainWindow unless it is changed in between.
                    if (Forms.SystemInformation.TerminalServerSession == false)
                    {
                        MainWindow.pointCloud_gpu = config.pointCloud_gpu;
                    }
                    else
                    {
                        MainWindow.pointCloud_gpu = false;
                    }
                }
                if (config.setting_version >= 10)
                {
                    MainWindow.pointCloudGpuPolygonModo = config.pointCloudGpuPolygonModo;
                }
                if (config.setting_version >= 11)
                {
                    MainWindow.Protractor_alpha = config.protractor_alpha;
                }
                if (config.setting_version >= 12)
                {
                    // A stored index is kept only while it still fits the devices present now.
                    // Example: index 2 was saved and two devices are found now; 2 is not below 2,
                    // so the default search runs. With no devices at all, SelectedMic becomes -1
                    // and no search runs. A negative stored index also leads to the default
                    // search.
                    if (config.micSelectedIndex >= 0)
                    {
                        int numberOfInputDevices = Audio.GetListOfMic().Count;
                        if (numberOfInputDevices == 0) Audio.SelectedMic = -1;
                        else if (config.micSelectedIndex < numberOfInputDevices) Audio.SelectedMic = config.micSelectedIndex;
                        else MainWindow.cbxMicSelect_SearchDefault();
                    }
                    else
                    {
                        MainWindow.cbxMicSelect_SearchDefault();
                    }
                    // IsMicOn is restored whichever branch chose the device above.
                    MainWindow.IsMicOn = config.isMicOn;
                }
                else
                {
                    // Files below version 12 hold no microphone choice. The default search runs,
                    // and IsMicOn keeps its current value.
                    MainWindow.cbxMicSelect_SearchDefault();
                }
              
                if (config.setting_version >= 13)
                {
                    MainWindow.CommentVoiceTimeLimit_Seconds = config.commentVoiceTimeLimit_Seconds;
                    MainWindow.CommentVoiceTimeLimit_State = config.commentVoiceTimeLimit_State;
                }
                if (config.setting_version >= 14)
                {
                    // The file holds System.Drawing.Color values. MainWindow's helper turns each
                    // one into the brush MainWindow uses, and SaveSetting applies the reverse
                    // helper before writing.
                    MainWindow._2DPoint_Color_Mapping = MainWindow._2DPoint_Color_DrawingColorToBrush(config._2DPoint_Color_Mapping);
                    MainWindow._2DPoint_Color_NoMapping = MainWindow._2DPoint_Color_DrawingColorToBrush(config._2DPoint_Color_NoMapping);
                }
                if (config.setting_version >= 15)
                {
                    // ログ記録モードを設定
                    LogOut.Activate = config.logOn;
                }
                if (config.setting_version >= 16)
                {
                    // The byte is cast straight to the enum. C# does not check such a cast, so a
                    // byte matching no LogLevel member still becomes that numeric value.
                    LogOut.Level = (LogOut.LogLevel)config.logLevel;
                }

                if (config.setting_version >= 17)
                {
                    MainWindow.Grid2DOnOff = config.Grid2DOnOff;
                    MainWindow.Grid3DOnOff = config.Grid3DOnOff;
                    MainWindow.MirrorModoOnOff = config.MirrorModoOnOff;
                }

                if (config.setting_version >= 19)
                {
                    MainWindow._2DJoint_MaxSize = config._2DJoints_MaxSize;
                    MainWindow._2DJoint_MinSize = config._2DJoints_MinSize;
                    MainWindow.handPose = config._2DJoints_HandPose;
                    MainWindow.flag_DistantIndicator_ColorJoint = config.flag_DistantIndicator_ColorJoint;
                }
                if (config.setting_version >= 20)
                {
                    MainWindow.rodLength = config.rodLength;
                }
                if (config.setting_version >= 22)
                {
                    // Version 22 carries the Rc and Kb flags and version 23 adds the Rf flag, so a
                    // version 22 file leaves Rf_button_active unchanged.
                    Lib.KeyboardHook.Rc_button_active = config.rcControlRecord;
                    Lib.KeyboardHook.Kb_button_active = config.kbControlRecord;
                }
                if (config.setting_version >= 23)
                {
                    Lib.KeyboardHook.Rf_button_active = config.rfControlRecord;
                }
                if (config.setting_version >= 24)
                {
                    MainWindow.ForcePrivacyMode = config.forcePrivacyMode;
                    MainWindow.PrivacyModeHide = config.forcePrivacyMode;
                }
                if (config.setting_version >= 26)
                {
                    // Version 26 is the highest test and matches the number SaveSetting writes. A
                    // new field needs a new test here, with the number raised in both places.
                    MainWindow.IsKinectFpsShow = config.kinectFpsShow;
                }
            }
            catch (Exception er)
            {
                //セッティングファイルがないので、ログ記録モードを有効に
                LogOut.Activate = true;
                // Any failure ends up here: a missing file, a type the binder rejects, or an
                // assignment that throws. Values applied before the failure stay in effect,
                // because nothing is rolled back.
                LogOut.WriteLine(er.Message + Environment.NewLine + er.StackTrace, LogOut.LogLevel.Debug);
                // fs is null when the open failed, and already closed when the failure came after
                // the read. Calling Close on a closed FileStream does nothing.
                if (fs != null) fs.Close();
            }
        }

        /// <summary>
        /// セーブする
        /// </summary>
        public static void SaveSetting()
        {
            // Nothing is written unless LoadSetting has run during this process, whether it
            // succeeded or not.
            if (SettigLoaded == false) return;
            string akiraConfigDir = m_HpgAppDataFolder + @"\JalraLor";
            // The folder is created again here, as in LoadSetting, so saving works even if the
            // folder was deleted after loading.
            System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(akiraConfigDir);

            string settingFileFullPath = "";
            settingFileFullPath = akiraConfigDir + @"\AkiraSettings.xml";

            FileStream fs = null;
            // FileMode.Create replaces any existing file. No try block surrounds this method, so
            // an I/O or serialization error reaches the caller instead of being logged.
            fs = new FileStream(settingFileFullPath, FileMode.Create, FileAccess.ReadWrite);

            // No binder is set for writing, because AkiraSettingBinder matters only when reading.
            BinaryFormatter bf = new BinaryFormatter();

            // config is a struct declared without initialisation. C# accepts passing it to
            // Serialize below only because every field is assigned first, so adding a field to
            // AkiraSetting without assigning it here stops the build.
            AkiraSetting config;

            //順番に記録
            config.language = MainWindow.language;
            config.colorRecord_modo = MainWindow.ColorRecord_modo;
            config.depthRecord_modo = MainWindow.DepthRecord_modo;
            config.irRecord_modo = MainWindow.IrRecord_modo;
            config.markerMinimumDistance = MainWindow.markerMinimumDistance;
            config.markerMinimumSize = MainWindow.markerMinimumSize;
            config.videoEncoding = MainWindow.VideoEncoding;
            config.ResolutionTypeIndex = MainWindow.ResolutionTypeIndex;
            config.sphereBoneRadio = MainWindow.sphereBoneRadio;
            config.cylinderBoneRadio = MainWindow.cylinderBoneRadio;
            config.selectedSphereBoneRadio_Increment = MainWindow.selectedSphereBoneRadio_Increment;
            config.sphereMarkerRadio = MainWindow.sphereMarkerRadio;
            config.cylinderMarkerRadio = MainWindow.cylinderMarkerRadio;
            config.selectedSphereMarkerRadio_Increment = MainWindow.selectedSphereMarkerRadio_Increment;
            config.sphereJoint_transparency_level = MainWindow.sphereJoint_transparency_level;
            config.cylinderBone_transparency_level = MainWindow.cylinderBone_transparency_level;
            config.sphereMarker_transparency_level = MainWindow.sphereMarker_transparency_level;
            config.cylinderMarker_transparency_level = MainWindow.cylinderMarker_transparency_level;
            config.axisLength = MainWindow.axisLength;
            config.num_guide_lines = MainWindow.num_guide_lines;
            config.width_guide_lines = MainWindow.width_guide_lines;
            config.alpha_guide_lines = MainWindow.alpha_guide_lines;
            config.color_guide_lines = MainWindow.color_line;
            config.num_grid3D = MainWindow.num_grid3D;
            config.width_line_grid3D = MainWindow.width_line_grid3D;
            config.width_interline_mm_grid3D = MainWindow.width_interline_mm_grid3D;
            config.alpha_grid3D = MainWindow.alpha_grid3D;
            config.color_XY_grid3D = MainWindow.color_XY_grid3D;
            config.color_XZ_grid3D = MainWindow.color_XZ_grid3D;
            config.color_YZ_grid3D = MainWindow.color_YZ_grid3D;
            config.grid_Link_Body = MainWindow.grid_Link_Body;
            config._2DPoint_2DPointSizeRadius = MainWindow._2DPoint_2DPointSizeRadius;
            config._2DPoint_3DPointSizeRadius = MainWindow._2DPoint_3DPointSizeRadius;
            config._2DPoint_LinePointSpace = MainWindow._2DPoint_LinePointSpace;
            // The brushes are converted back into System.Drawing.Color, the inverse of the
            // conversion in LoadSetting.
            config._2DPoint_Color_Mapping = MainWindow._2DPoint_Color_BrushToDrawingColor(MainWindow._2DPoint_Color_Mapping);
            config._2DPoint_Color_NoMapping = MainWindow._2DPoint_Color_BrushToDrawingColor(MainWindow._2DPoint_Color_NoMapping); ;
            config.pointCloud_MinZ = MainWindow.pointCloud_MinZ;
            config.pointCloud_MaxZ = MainWindow.pointCloud_MaxZ;
            config.pointCloud_AutoBody = MainWindow.pointCloud_AutoBody;
            config.boneColor_Live = MainWindow.boneColor_Live;
            config.boneColor_Play1 = MainWindow.boneColor_Play1;
            config.boneColor_Play2 = MainWindow.boneColor_Play2;
            config.jointColor_Live = MainWindow.joinColor_Live;
            config.jointColor_Play1 = MainWindow.joinColor_Play1;
            config.jointColor_Play2 = MainWindow.joinColor_Play2;
            config.pointCloud_ColorLive = MainWindow.Color_3DDepth_Live;
            config.pointCloud_ColorPlay1 = MainWindow.Color_3DDepth_Play1_Video;
            config.pointCloud_ColorPlay2 = MainWindow.Color_3DDepth_Play2_Video;
            config.color_3DDepth_Play1_Photo = MainWindow.Color_3DDepth_Play1_Photo;
            config.color_3DDepth_Play2_Photo = MainWindow.Color_3DDepth_Play2_Photo;
            config.typeOf3DColor_Live = MainWindow.typeOf3DColor_Live;
            config.typeOf3DColor_Play1_Video = MainWindow.typeOf3DColor_Play1_Video;
            config.typeOf3DColor_Play2_Video = MainWindow.typeOf3DColor_Play2_Video;
            config.typeOf3DColor_Play1_Photo = MainWindow.typeOf3DColor_Play1_Photo;
            config.typeOf3DColor_Play2_Photo = MainWindow.typeOf3DColor_Play2_Photo;
            config.autoCenterCamera = MainWindow.body_autoCentering;
            config.correct_CameraAngel = MainWindow.CameraAngle_Correct;
            config.recordTimeLimit_Seconds = MainWindow.recordTimeLimit_Seconds;
            config.recordTimeLimit_State = MainWindow.recordTimeLimit_State;
            config.colorToDepth_AfterRecording = MainWindow.colorToDepth_AfterRecording;
            // Only Number_depthTables_per_second goes into the file. A Frame_per_colorDepth value
            // that differs from it is not kept across a save and a load.
            config.colorToDepth_FramePerMapping = MainWindow.Number_depthTables_per_second;
            config.marker_CylinderColor_Live = MainWindow.marker_cylinderColor_Live;
            config.marker_CylinderColor_Play1 = MainWindow.marker_cylinderColor_Play1;
            config.marker_CylinderColor_Play2 = MainWindow.marker_cylinderColor_Play2;
            config.marker_SphereColor_Live = MainWindow.marker_sphereColor_Live;
            config.marker_SphereColor_Play1 = MainWindow.marker_sphereColor_Play1;
            config.marker_SphereColor_Play2 = MainWindow.marker_sphereColor_Play2;
            config.paint_thumb = MainWindow.PaintTumb_Flag;
            config.pointCloud_gpu = MainWindow.pointCloud_gpu;
            config.pointCloudGpuPolygonModo = MainWindow.pointCloudGpuPolygonModo;
            config.protractor_alpha = MainWindow.Protractor_alpha;
            config.micSelectedIndex = Audio.SelectedMic;
            config.isMicOn = MainWindow.IsMicOn;
            config.commentVoiceTimeLimit_Seconds = MainWindow.CommentVoiceTimeLimit_Seconds;
            config.commentVoiceTimeLimit_State = MainWindow.CommentVoiceTimeLimit_State;
            config.logOn = LogOut.Activate;
            // Stored as a byte and cast back to LogOut.LogLevel on load.
            config.logLevel = (byte)LogOut.Level;
            config.Grid2DOnOff = MainWindow.Grid2DOnOff;
            config.Grid3DOnOff = MainWindow.Grid3DOnOff;
            config.MirrorModoOnOff = MainWindow.MirrorModoOnOff;
            config._2DJoints_MaxSize = MainWindow._2DJoint_MaxSize;
            config._2DJoints_MinSize = MainWindow._2DJoint_MinSize;
            config._2DJoints_HandPose = MainWindow.handPose;
            config.flag_DistantIndicator_ColorJoint = MainWindow.flag_DistantIndicator_ColorJoint;
            config.rodLength = MainWindow.rodLength;
            config.kbControlRecord = Lib.KeyboardHook.Kb_button_active;
            config.rcControlRecord = Lib.KeyboardHook.Rc_button_active;
            config.rfControlRecord = Lib.KeyboardHook.Rf_button_active;
            config.forcePrivacyMode = MainWindow.ForcePrivacyMode;
            config.privacyModeHide = MainWindow.PrivacyModeHide;
            config.kinectFpsShow = MainWindow.IsKinectFpsShow;
            // This number must equal the highest setting_version test in LoadSetting. To add a
            // field, assign it above, raise this number, and wrap its load in a test with the new
            // number so that files with lower numbers skip it.
            config.setting_version = 26;

            // Writes the whole struct, including fields that LoadSetting reads only above certain
            // versions. The binder on the read side must admit every non-primitive type that
            // appears in these fields.
            bf.Serialize(fs, config);

            fs.Close();
        }

        /// <summary>
        /// Returns false when the DRABEVEL document folder does not exist, without creating it. Only
        /// the Subject folder below it is created. Any I/O error is logged and also gives false.
        /// </summary>
        public static bool setAkiraSubjectFolder()
        {
            try
            {
                // Without the DRABEVEL folder the method stops here and returns false, and it
                // never creates that folder. Setting a base folder through SetDocFolder(string)
                // alone therefore still gives false until DRABEVEL exists.
                if (!System.IO.Directory.Exists(HpgSettings.HpgDocumentFolder))
                {
                    return false;
                }

                // Only the Subject folder is created. The Doctor folder and the per-subject
                // Evaluation and Test folders are not made here.
                if (!System.IO.Directory.Exists(HpgSettings.HpgPatientFolder))
                {
                    //専門家と被験者専用フォルダがないので、
                    System.IO.DirectoryInfo DirPatFld = System.IO.Directory.CreateDirectory(HpgSettings.HpgPatientFolder);
                }
            }
            catch (Exception er)
            {
                LogOut.WriteLine(er.Message + Environment.NewLine + er.StackTrace, LogOut.LogLevel.Debug);
                return false;
            }
            // True means DRABEVEL exists and Subject either exists or was just created.
            return true;
        }

        /// <summary>
        /// The chosen folder must already contain an DRABEVEL subfolder. Otherwise an error is shown
        /// and both document folders stay unchanged. On success they change in memory only;
        /// SaveDocFolder stores them.
        /// </summary>
        public static void SetDocFolder(Forms.FolderBrowserDialog folderBrowserDialog)
        {
            // FindResource throws if the DataFolderDialog key is absent from the application
            // resources.
            folderBrowserDialog.Description = Application.Current.FindResource("DataFolderDialog").ToString();
            // The dialog opens at the current base folder, not at the DRABEVEL folder below it.
            folderBrowserDialog.SelectedPath = HpgSettings.HpgDocFolder;
            folderBrowserDialog.ShowNewFolderButton = true;
            // Cancelling or closing the dialog leaves both folders unchanged.
            if (folderBrowserDialog.ShowDialog() == Forms.DialogResult.OK)
            {
                // The user picks the parent folder, and the DRABEVEL folder must already be inside
                // it. Example: picking D:\data checks for D:\data\DRABEVEL.
                string path = Path.Combine(folderBrowserDialog.SelectedPath, @"DRABEVEL");
                if (!Directory.Exists(path))
                {
                    string areaName = Application.Current.TryFindResource("GenericError_Title").ToString();
                    string fileCouldNotBeLoadedMessage = Application.Current.TryFindResource("DataFolderSetting_Error").ToString();
                    LogOut.WriteLine(areaName + ": " + fileCouldNotBeLoadedMessage, LogOut.LogLevel.Normal);
                    // The alert is modal. After it closes, the method returns with the old folders
                    // kept.
                    new AlertDialog(areaName, fileCouldNotBeLoadedMessage, AlertDialog.typeButton.OK, true).ShowDialog();
                }
                else
                {
                    // Every setter in this class keeps m_HpgDocumentFolder equal to
                    // m_HpgMyDocFolder plus DRABEVEL. LoadDocFolder relies on this, since it stores
                    // only the base folder and rebuilds the other.
                    HpgSettings.m_HpgDocumentFolder = path;
                    HpgSettings.m_HpgMyDocFolder = folderBrowserDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Sets both folders from a given base path without a dialog or a check for DRABEVEL.
        /// Nothing is saved until SaveDocFolder runs.
        /// </summary>
        public static void SetDocFolder(string folderPath)
        {
            // Combining with a dummy name and taking the directory back strips a trailing
            // separator, so the suffix below gets exactly one backslash. "D:\data\" and "D:\data"
            // both become "D:\data", giving "D:\data\DRABEVEL".
            folderPath = Path.GetDirectoryName(Path.Combine(folderPath, "dummy"));
            // Only the base folder is created here; the DRABEVEL folder under it is not.
            if (Directory.Exists(folderPath) == false) Directory.CreateDirectory(folderPath);
            // Plain concatenation is used here, while LoadDocFolder uses Path.Combine. Because the
            // trailing separator was removed above, both give the same string.
            HpgSettings.m_HpgDocumentFolder = folderPath + @"\DRABEVEL";
            HpgSettings.m_HpgMyDocFolder = folderPath;
        }

        public static void SetDocFolderWithUser(string folderPath, string user)
        {
            // A missing base folder leaves everything unchanged, with no report. The user
            // subfolder is created, but DRABEVEL under it is not. If user is an absolute path,
            // Path.Combine returns it alone and folderPath is dropped.
            if (!System.IO.Directory.Exists(folderPath)) return;
            string newFolderPath = Path.Combine(folderPath, user);
            // CreateDirectory does nothing if the user folder already exists.
            Directory.CreateDirectory(newFolderPath);
            HpgSettings.m_HpgDocumentFolder = newFolderPath + @"\DRABEVEL";
            HpgSettings.m_HpgMyDocFolder = newFolderPath;
        }

        /// <summary>
        /// DRABEVEL.xml holds only the base folder, as one XML string, and the document folder is
        /// rebuilt from it. Any failure, including a missing file, resets both to My Documents and
        /// returns false.
        /// </summary>
        public static bool LoadDocFolder()
        {
            FileStream fs = null;
            try
            {
                string akiraConfigDir = m_HpgAppDataFolder + @"\JalraLor";
                System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(akiraConfigDir);

                string settingFileFullPath = "";
                settingFileFullPath = akiraConfigDir + @"\DRABEVEL.xml";

                // A missing DRABEVEL.xml throws here and falls to the catch, which is the usual
                // result on first run.
                fs = new FileStream(settingFileFullPath, FileMode.Open);

                // The serializer is built for a bare string, so the file must hold a single string
                // root element, as SaveDocFolder writes it.
                XmlSerializer serializer = new XmlSerializer(typeof(string));

                // The stored path is used as read, with no check that it still exists.
                // setAkiraSubjectFolder is where a missing folder shows up as false.
                m_HpgMyDocFolder = (string)serializer.Deserialize(fs);

                // Path.Combine adds a separator only when the base lacks one, so D:\data and
                // D:\data\ both give D:\data\DRABEVEL.
                HpgSettings.m_HpgDocumentFolder = System.IO.Path.Combine(m_HpgMyDocFolder, @"DRABEVEL");

                fs.Close();
                return true;
            }
            catch
            {
                // fs is null if the open failed. Otherwise the stream is closed before the reset.
                if (fs != null) fs.Close();
                // The folders reset to My Documents even when the file existed but could not be
                // parsed. A damaged file therefore loses its stored folder until the next
                // SaveDocFolder.
                m_HpgMyDocFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                HpgSettings.m_HpgDocumentFolder = System.IO.Path.Combine(m_HpgMyDocFolder, @"DRABEVEL");
                return false;
            }
        }

        /// <summary>
        /// Writes only m_HpgMyDocFolder, since the document folder is rebuilt from it on load.
        /// There is no try block, so failures reach the caller.
        /// </summary>
        public static void SaveDocFolder()
        {
            string akiraConfigDir = m_HpgAppDataFolder + @"\JalraLor";
            System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(akiraConfigDir);

            string settingFileFullPath = "";
            settingFileFullPath = akiraConfigDir + @"\DRABEVEL.xml";

            FileStream fs = null;
            // FileMode.Create overwrites any previous file.
            fs = new FileStream(settingFileFullPath, FileMode.Create, FileAccess.ReadWrite);


            XmlSerializer serializer = new XmlSerializer(typeof(string));

            serializer.Serialize(fs, m_HpgMyDocFolder);
            fs.Close();
        }

         //プラグインがある場所を取得
        public static string[] GetPluginFiles()
        {
            // Returns the full paths of every .dll file directly in the execution folder, without
            // looking in subfolders. No other filtering happens here, and an empty array comes
            // back when there are none.
            string[] forderPath_Plugin = System.IO.Directory.GetFiles(m_HpgExecuteFolder, "*.dll");
            return forderPath_Plugin;
        }

        /// <summary>
        /// Settings for one exercise, with a copy constructor and XML-friendly color properties.
        /// Each color exists twice: an XmlIgnore brush field used in code, and a string property
        /// that XmlSerializer writes as eight hex digits. Reading the property formats the brush,
        /// and writing it parses the text and replaces the brush.
        /// </summary>
        public class ExUpperLimb06
        {
            public bool showAngle = false;

            [System.Xml.Serialization.XmlElement("discus")]
            public string Discus
            {
                // Example: the default Brushes.Green has A=FF, R=00, G=80, B=00, so this returns
                // FF008000.
                get { return HpgSettings.SolidColorBrushToString(this.discus); }
                // A string of the wrong length or with non-hex characters gives Green, the same as
                // the field default. A damaged element therefore falls back to the default instead
                // of failing the whole read.
                set { this.discus = HpgSettings.SolidColorBrushToColor(value, Brushes.Green); }
            }

            [System.Xml.Serialization.XmlElement("angle")]
            public string Angle
            {
                get { return HpgSettings.SolidColorBrushToString(this.angle); }
                set { this.angle = HpgSettings.SolidColorBrushToColor(value, Brushes.Gold); }
            }

            [System.Xml.Serialization.XmlElement("maximum")]
            public string Maximum
            {
                get { return HpgSettings.SolidColorBrushToString(this.maximum); }
                set { this.maximum = HpgSettings.SolidColorBrushToColor(value, Brushes.Red); }
            }

            [System.Xml.Serialization.XmlElement("attention")]
            public string Attention
            {
                get { return HpgSettings.SolidColorBrushToString(this.attention); }
                set { this.attention = HpgSettings.SolidColorBrushToColor(value, Brushes.Orange); }
            }

            [System.Xml.Serialization.XmlElement("warning")]
            public string Warning
            {
                get { return HpgSettings.SolidColorBrushToString(this.warning); }
                set { this.warning = HpgSettings.SolidColorBrushToColor(value, Brushes.Magenta); }
            }

            [System.Xml.Serialization.XmlElement("joint")]
            public string Joint
            {
                get { return HpgSettings.SolidColorBrushToString(this.joint); }
                set { this.joint = HpgSettings.SolidColorBrushToColor(value, Brushes.Cyan); }
            }

            /// <summary>
            /// These public fields carry no XML attributes, so XmlSerializer would write them under
            /// their field names. The initialisers here apply whenever an element is missing from
            /// the file.
            /// </summary>
            public double dPassing = 130;
            public double dUnhold = 30;
            public double dElbow = 20;
            public double dMaxAngle = 10;
            public int timeup = 60;
            public int alphaL = 20;
            public int alphaR = 50;

            /// <summary>
            /// XmlIgnore keeps diskDivideSpace out of XML, so it is 50 after any XML read.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public int diskDivideSpace = 50;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush discus = Brushes.Green;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush angle = Brushes.Gold;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush maximum = Brushes.Red;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush attention = Brushes.Orange;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush warning = Brushes.Magenta;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush joint = Brushes.Cyan;

            /// <summary>
            /// XmlSerializer needs a public parameterless constructor. Declaring the copy
            /// constructor removes the implicit one, so this empty one has to stay.
            /// </summary>
            public ExUpperLimb06()
            {
            }

            /// <summary>
            /// Copies the values from another instance. Brush fields are shared by reference, not
            /// cloned.
            /// </summary>
            public ExUpperLimb06(ExUpperLimb06 _ExUL06)
            {
                this.dPassing = _ExUL06.dPassing;
                this.dUnhold = _ExUL06.dUnhold;
                this.dElbow = _ExUL06.dElbow;
                this.dMaxAngle = _ExUL06.dMaxAngle;
                this.timeup = _ExUL06.timeup;
                this.alphaL = _ExUL06.alphaL;
                this.alphaR = _ExUL06.alphaR;

                this.discus = _ExUL06.discus;
                this.angle = _ExUL06.angle;
                this.maximum = _ExUL06.maximum;
                this.attention = _ExUL06.attention;
                this.warning = _ExUL06.warning;
                this.joint = _ExUL06.joint;

                this.showAngle = _ExUL06.showAngle;

            }
        }

        /// <summary>
        /// Has the same members, defaults and XML names as ExUpperLimb06, but is a separate type. A
        /// change to one of these classes does not carry over to the others.
        /// </summary>
        public class ExUpperLimb08
        {
            public bool showAngle = false;

            [System.Xml.Serialization.XmlElement("discus")]
            public string Discus
            {
                get { return HpgSettings.SolidColorBrushToString(this.discus); }
                set { this.discus = HpgSettings.SolidColorBrushToColor(value, Brushes.Green); }
            }

            [System.Xml.Serialization.XmlElement("angle")]
            public string Angle
            {
                get { return HpgSettings.SolidColorBrushToString(this.angle); }
                set { this.angle = HpgSettings.SolidColorBrushToColor(value, Brushes.Gold); }
            }

            [System.Xml.Serialization.XmlElement("maximum")]
            public string Maximum
            {
                get { return HpgSettings.SolidColorBrushToString(this.maximum); }
                set { this.maximum = HpgSettings.SolidColorBrushToColor(value, Brushes.Red); }
            }

            [System.Xml.Serialization.XmlElement("attention")]
            public string Attention
            {
                get { return HpgSettings.SolidColorBrushToString(this.attention); }
                set { this.attention = HpgSettings.SolidColorBrushToColor(value, Brushes.Orange); }
            }

            [System.Xml.Serialization.XmlElement("warning")]
            public string Warning
            {
                get { return HpgSettings.SolidColorBrushToString(this.warning); }
                set { this.warning = HpgSettings.SolidColorBrushToColor(value, Brushes.Magenta); }
            }

            [System.Xml.Serialization.XmlElement("joint")]
            public string Joint
            {
                get { return HpgSettings.SolidColorBrushToString(this.joint); }
                // Cyan is both the field default and the fallback here, so a bad joint string and
                // a missing one end the same way.
                set { this.joint = HpgSettings.SolidColorBrushToColor(value, Brushes.Cyan); }
            }

            public double dPassing = 130;
            public double dUnhold = 30;
            public double dElbow = 20;
            public double dMaxAngle = 10;
            public int timeup = 60;
            public int alphaL = 20;
            public int alphaR = 50;

            /// <summary>
            /// Not written to XML, so it stays 50 after deserialization.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public int diskDivideSpace = 50;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush discus = Brushes.Green;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush angle = Brushes.Gold;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush maximum = Brushes.Red;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush attention = Brushes.Orange;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush warning = Brushes.Magenta;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush joint = Brushes.Cyan;

            /// <summary>
            /// Kept for XmlSerializer, which needs a public parameterless constructor alongside the
            /// copy constructor.
            /// </summary>
            public ExUpperLimb08()
            {
            }

            /// <summary>
            /// Brush references are shared with the source, as in ExUpperLimb06.
            /// </summary>
            public ExUpperLimb08(ExUpperLimb08 _ExUL08)
            {
                this.dPassing = _ExUL08.dPassing;
                this.dUnhold = _ExUL08.dUnhold;
                this.dElbow = _ExUL08.dElbow;
                this.dMaxAngle = _ExUL08.dMaxAngle;
                this.timeup = _ExUL08.timeup;
                this.alphaL = _ExUL08.alphaL;
                this.alphaR = _ExUL08.alphaR;

                this.discus = _ExUL08.discus;
                this.angle = _ExUL08.angle;
                this.maximum = _ExUL08.maximum;
                this.attention = _ExUL08.attention;
                this.warning = _ExUL08.warning;
                this.joint = _ExUL08.joint;

                this.showAngle = _ExUL08.showAngle;
            }
        }

        /// <summary>
        /// A third class with the ExUpperLimb06 layout and defaults. ExUL09 holds its own instance.
        /// </summary>
        public class ExUpperLimb09
        {
            public bool showAngle = false;

            [System.Xml.Serialization.XmlElement("discus")]
            public string Discus
            {
                get { return HpgSettings.SolidColorBrushToString(this.discus); }
                set { this.discus = HpgSettings.SolidColorBrushToColor(value, Brushes.Green); }
            }

            [System.Xml.Serialization.XmlElement("angle")]
            public string Angle
            {
                get { return HpgSettings.SolidColorBrushToString(this.angle); }
                set { this.angle = HpgSettings.SolidColorBrushToColor(value, Brushes.Gold); }
            }

            [System.Xml.Serialization.XmlElement("maximum")]
            public string Maximum
            {
                get { return HpgSettings.SolidColorBrushToString(this.maximum); }
                set { this.maximum = HpgSettings.SolidColorBrushToColor(value, Brushes.Red); }
            }

            [System.Xml.Serialization.XmlElement("attention")]
            public string Attention
            {
                get { return HpgSettings.SolidColorBrushToString(this.attention); }
                set { this.attention = HpgSettings.SolidColorBrushToColor(value, Brushes.Orange); }
            }

            [System.Xml.Serialization.XmlElement("warning")]
            public string Warning
            {
                get { return HpgSettings.SolidColorBrushToString(this.warning); }
                set { this.warning = HpgSettings.SolidColorBrushToColor(value, Brushes.Magenta); }
            }

            [System.Xml.Serialization.XmlElement("joint")]
            public string Joint
            {
                get { return HpgSettings.SolidColorBrushToString(this.joint); }
                set { this.joint = HpgSettings.SolidColorBrushToColor(value, Brushes.Cyan); }
            }

            public double dPassing = 130;
            public double dUnhold = 30;
            public double dElbow = 20;
            public double dMaxAngle = 10;
            public int timeup = 60;
            public int alphaL = 20;
            public int alphaR = 50;

            [System.Xml.Serialization.XmlIgnore]
            public int diskDivideSpace = 50;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush discus = Brushes.Green;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush angle = Brushes.Gold;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush maximum = Brushes.Red;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush attention = Brushes.Orange;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush warning = Brushes.Magenta;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush joint = Brushes.Cyan;

            /// <summary>
            /// Parameterless constructor needed by XmlSerializer next to the copy constructor.
            /// </summary>
            public ExUpperLimb09()
            {
            }

            /// <summary>
            /// Field-by-field copy, with brushes shared by reference.
            /// </summary>
            public ExUpperLimb09(ExUpperLimb09 _ExUL09)
            {
                this.dPassing = _ExUL09.dPassing;
                this.dUnhold = _ExUL09.dUnhold;
                this.dElbow = _ExUL09.dElbow;
                this.dMaxAngle = _ExUL09.dMaxAngle;
                this.timeup = _ExUL09.timeup;
                this.alphaL = _ExUL09.alphaL;
                this.alphaR = _ExUL09.alphaR;

                this.discus = _ExUL09.discus;
                this.angle = _ExUL09.angle;
                this.maximum = _ExUL09.maximum;
                this.attention = _ExUL09.attention;
                this.warning = _ExUL09.warning;
                this.joint = _ExUL09.joint;

                this.showAngle = _ExUL09.showAngle;
            }
        }

        /// <summary>
        /// Settings with two sets of values, top and bottom, each made of a humerus number and an
        /// elbow number, plus three colors. Unlike the three classes above, it has no discus,
        /// angle, maximum, attention or warning colors and no diskDivideSpace.
        /// </summary>
        public class ExUpperLimb11
        {
            //角度を表示するか
            public bool showAngle = false;

            [System.Xml.Serialization.XmlElement("topOk")]
            public string TopOk
            {
                get { return HpgSettings.SolidColorBrushToString(this.topOk); }
                // Red is the default and fallback for topOk, while bottomOk uses Green.
                set { this.topOk = HpgSettings.SolidColorBrushToColor(value, Brushes.Red); }
            }

            [System.Xml.Serialization.XmlElement("bottomOk")]
            public string BottomOk
            {
                get { return HpgSettings.SolidColorBrushToString(this.bottomOk); }
                set { this.bottomOk = HpgSettings.SolidColorBrushToColor(value, Brushes.Green); }
            }

            [System.Xml.Serialization.XmlElement("joint")]
            public string Joint
            {
                get { return HpgSettings.SolidColorBrushToString(this.joint); }
                set { this.joint = HpgSettings.SolidColorBrushToColor(value, Brushes.Cyan); }
            }

            //高さOKな下肢での計測
            public double topHumerus = 130;
            public double topElbow = 20;

            //高さOKな下肢での計測
            public double bottomHumerus = 20;
            /// <summary>
            /// Top and bottom swap the 130 and 20 defaults: top has humerus 130 and elbow 20, and
            /// bottom has humerus 20 and elbow 130.
            /// </summary>
            public double bottomElbow = 130;

            //成功判定をするカウント数
            public int count = 10;

            //体がその角度でキープしていないといけない時間(1/1000秒)
            public int timeup = 60;

            /// <summary>
            /// The brush fields are XmlIgnore, so only the TopOk, BottomOk and Joint strings reach
            /// XML.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush joint = Brushes.Cyan;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush topOk = Brushes.Red;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush bottomOk = Brushes.Green;

            /// <summary>
            /// Public parameterless constructor for XmlSerializer.
            /// </summary>
            public ExUpperLimb11()
            {
            }

            /// <summary>
            /// Copies every value, with brushes shared by reference.
            /// </summary>
            public ExUpperLimb11(ExUpperLimb11 _ExUL11)
            {
                this.topHumerus = _ExUL11.topHumerus;
                this.topElbow = _ExUL11.topElbow;

                this.bottomHumerus = _ExUL11.bottomHumerus;
                this.bottomElbow = _ExUL11.bottomElbow;

                this.count = _ExUL11.count;
                this.timeup = _ExUL11.timeup;


                this.showAngle = _ExUL11.showAngle;

                this.joint = _ExUL11.joint;
                this.topOk = _ExUL11.topOk;
                this.bottomOk = _ExUL11.bottomOk;
            }
        }

        /// <summary>
        /// Same layout as ExUpperLimb11 plus an XML-ignored diskDivideSpace. The defaults differ:
        /// topHumerus is 70, and topElbow, bottomHumerus and bottomElbow are all 20.
        /// </summary>
        public class ExUpperLimb12
        {
            //角度を表示するか
            public bool showAngle = false;

            [System.Xml.Serialization.XmlElement("topOk")]
            public string TopOk
            {
                get { return HpgSettings.SolidColorBrushToString(this.topOk); }
                set { this.topOk = HpgSettings.SolidColorBrushToColor(value, Brushes.Red); }
            }

            [System.Xml.Serialization.XmlElement("bottomOk")]
            public string BottomOk
            {
                get { return HpgSettings.SolidColorBrushToString(this.bottomOk); }
                set { this.bottomOk = HpgSettings.SolidColorBrushToColor(value, Brushes.Green); }
            }

            [System.Xml.Serialization.XmlElement("joint")]
            public string Joint
            {
                get { return HpgSettings.SolidColorBrushToString(this.joint); }
                set { this.joint = HpgSettings.SolidColorBrushToColor(value, Brushes.Cyan); }
            }

            //高さOKな下肢での計測
            public double topHumerus = 70; //初期値：胸骨の長さ
            public double topElbow = 20;

            //高さOKでない下肢での計測
            public double bottomHumerus = 20;
            /// <summary>
            /// Here bottomElbow defaults to 20, where ExUpperLimb11 uses 130.
            /// </summary>
            public double bottomElbow = 20;

            //成功判定をするカウント数
            public int count = 10;

            //体がその角度でキープしていないといけない時間(1/1000秒)
            public int timeup = 60;

            /// <summary>
            /// Not written to XML, so it holds 50 after an XML read.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public int diskDivideSpace = 50;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush joint = Brushes.Cyan;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush topOk = Brushes.Red;
            [System.Xml.Serialization.XmlIgnore]
            public SolidColorBrush bottomOk = Brushes.Green;

            /// <summary>
            /// Parameterless constructor for XmlSerializer.
            /// </summary>
            public ExUpperLimb12()
            {
            }

            /// <summary>
            /// Copies the angle, count and color values, with brushes shared by reference.
            /// </summary>
            public ExUpperLimb12(ExUpperLimb12 _ExUL12)
            {
                this.topHumerus = _ExUL12.topHumerus;
                this.topElbow = _ExUL12.topElbow;

                this.bottomHumerus = _ExUL12.bottomHumerus;
                this.bottomElbow = _ExUL12.bottomElbow;

                this.count = _ExUL12.count;
                this.timeup = _ExUL12.timeup;


                this.showAngle = _ExUL12.showAngle;

                this.joint = _ExUL12.joint;
                this.topOk = _ExUL12.topOk;
                this.bottomOk = _ExUL12.bottomOk;
            }
        }

        /// <summary>
        /// Formats each channel as two uppercase hex digits in A, R, G, B order, giving eight
        /// characters that SolidColorBrushToColor parses back. Example: A=255, R=255, G=215, B=0
        /// gives FFFFD700.
        /// </summary>
        static string SolidColorBrushToString(SolidColorBrush brush)
        {
            return string.Format("{0:X2}", brush.Color.A) + string.Format("{0:X2}", brush.Color.R) + string.Format("{0:X2}", brush.Color.G) + string.Format("{0:X2}", brush.Color.B);
        }
        static SolidColorBrush SolidColorBrushToColor(string value, SolidColorBrush defaultBrush)
        {
            // Only an eight-character string is parsed. Anything shorter or longer, such as a
            // six-digit RRGGBB value, returns the default without logging.
            if (value.Length == 8)
            {
                try
                {
                    // Base-16 ToInt32 accepts all eight digits and returns a negative int when the
                    // top digit is 8 or above, so FF008000 does not overflow. Non-hex characters
                    // throw FormatException, which is caught below.
                    int argb = System.Convert.ToInt32(value, 16);
                    // GetBytes uses the machine's byte order. On a little-endian machine, FF008000
                    // gives the bytes 00, 80, 00, FF, so in the next line bytes[3] is alpha and
                    // bytes[0] is blue.
                    Byte[] bytes = System.BitConverter.GetBytes(argb);
                    Color c = System.Windows.Media.Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
                    return new SolidColorBrush(c);
                }
                catch (Exception er)
                {
                    // A parse failure is logged at Debug level, and the default brush is returned.
                    LogOut.WriteLine(er.Message+ Environment.NewLine + er.StackTrace, LogOut.LogLevel.Debug);
                }
            }
            // The default is returned as the same object that was passed in, so callers receive a
            // shared brush such as Brushes.Green rather than a new one.
            return defaultBrush;
        }

        //設定ファイルから読み込む型を限定する
        sealed class AkiraSettingBinder : SerializationBinder
        {
            /// <summary>
            /// Only the type name is compared, and assemblyName is ignored, so the listed types
            /// resolve to the current assembly's types. An unlisted name throws
            /// SerializationException, which LoadSetting's catch handles the same way as a missing
            /// file. Any new non-primitive field type in AkiraSetting must be added here, or every
            /// file containing it will fail to load.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(AkiraSetting).FullName) return typeof(AkiraSetting);
                if (typeName == typeof(System.Drawing.Color).FullName) return typeof(System.Drawing.Color);
                if (typeName == typeof(MainWindow.TypeOf_Color_3DDepth).FullName) return typeof(MainWindow.TypeOf_Color_3DDepth);
                throw new SerializationException("Unexpected type in settings file: " + typeName);
            }
        }

        /// <summary>
        /// The binary file format. BinaryFormatter writes these fields by name, and the binder
        /// matches the struct by its full nested name DRABEVEL.HpgSettings+AkiraSetting. Renaming
        /// or moving the struct, or renaming a field, therefore changes what existing files must
        /// contain. Fields beyond the basic set are guarded in LoadSetting by setting_version.
        /// </summary>
        [Serializable]
        struct AkiraSetting
        {
            //言語設定
            public string language;

            //ジェスチャを認識するマーカーの距離
            public int markerMinimumDistance;

            //マーカー自動作成の手の大きさの判定
            public int markerMinimumSize;

            //終了ボタンの結果保存場所
            public bool irRecord_modo;
            public bool depthRecord_modo;
            public bool colorRecord_modo;
            public bool videoEncoding;
            /// <summary>
            /// Stored as a byte and copied to MainWindow.ResolutionTypeIndex with no range check.
            /// </summary>
            public byte ResolutionTypeIndex;

            //記録時間
            public int recordTimeLimit_Seconds;
            public bool recordTimeLimit_State;

            //ログ
            public bool logOn;
            /// <summary>
            /// Holds LogOut.Level narrowed to a byte. LoadSetting casts it back for files of
            /// version 16 or later.
            /// </summary>
            public byte logLevel;

            //音声
            public int micSelectedIndex;
            /// <summary>
            /// Loaded only for version 12 or later, together with the microphone index.
            /// </summary>
            public bool isMicOn;

            //音声記録限界　（setting_version 13から追加）
            public int commentVoiceTimeLimit_Seconds; //秒数
            public bool commentVoiceTimeLimit_State; //状態

            //骨格球体のサイズ
            public float sphereBoneRadio;

            //骨格円柱のサイズ
            public float cylinderBoneRadio;

            //現在選択中の関節を大きくする値
            public float selectedSphereBoneRadio_Increment;

            //マーカー球体のサイズ
            public float sphereMarkerRadio;

            //マーカー円柱のサイズ
            public float cylinderMarkerRadio;

            //現在選択中のマーカーを大きくする値
            public float selectedSphereMarkerRadio_Increment;

            //球体関節のみの透明度
            public byte sphereJoint_transparency_level;

            //円柱骨格のみの透明度
            public byte cylinderBone_transparency_level;

            //球体マーカーのみの透明度
            public byte sphereMarker_transparency_level;

            //円柱マーカーのみの透明度
            public byte cylinderMarker_transparency_level;

            //座標軸の長さ
            public float axisLength;

            //背景画像を白くする
            public bool paint_thumb;

            //a20130119
            //右画面を切り替えたときのガイドラインの本数
            public int num_guide_lines;

            //ガイドラインの線の太さ
            public float width_guide_lines;

            //ガイドラインの透明度
            public float alpha_guide_lines;

            //ガイドラインの色
            public System.Drawing.Color color_guide_lines;

            //a20130119
            //3D表示のグリッドの本数
            public int num_grid3D;

            //グリッド線の幅
            public float width_line_grid3D;

            //グリッド線の幅
            public float width_interline_mm_grid3D;

            //グリッドの透明度
            public float alpha_grid3D;

            //グリッドの色
            public System.Drawing.Color color_XY_grid3D;

            //グリッドの色
            public System.Drawing.Color color_XZ_grid3D;

            //グリッドの色
            public System.Drawing.Color color_YZ_grid3D;

            /// <summary>
            /// Restored only when num_grid3D in the same file is non-zero.
            /// </summary>
            public bool grid_Link_Body;

            //2Dの点表示
            //円のサイズ
            public int _2DPoint_2DPointSizeRadius;
            //円のサイズ
            public float _2DPoint_3DPointSizeRadius;
            //点と点の間隔
            public int _2DPoint_LinePointSpace;
            //点数色と色の組み合わせの色
            public System.Drawing.Color _2DPoint_Color_Mapping;
            //点数色と色の組み合わせの色（対応していないカメラ用）
            public System.Drawing.Color _2DPoint_Color_NoMapping;

            //近くからの距離
            public int pointCloud_MinZ;

            //遠くの距離
            public int pointCloud_MaxZ;


            //距離调整
            public bool pointCloud_AutoBody;

            /// <summary>
            /// Applied only for version 9 or later, and ignored on load in a remote desktop
            /// session.
            /// </summary>
            public bool pointCloud_gpu;

            /// <summary>
            /// Loaded for version 10 or later.
            /// </summary>
            public bool pointCloudGpuPolygonModo;

            //骨格の線の色
            public System.Drawing.Color boneColor_Live;
            /// <summary>
            /// Each color here is applied on load only when its four channels are not all zero.
            /// </summary>
            public System.Drawing.Color boneColor_Play1;
            public System.Drawing.Color boneColor_Play2;

            public System.Drawing.Color jointColor_Live;
            public System.Drawing.Color jointColor_Play1;
            public System.Drawing.Color jointColor_Play2;

            //ポイントクラウドの骨格の色
            public System.Drawing.Color pointCloud_ColorLive;
            public System.Drawing.Color pointCloud_ColorPlay1;
            public System.Drawing.Color pointCloud_ColorPlay2;

            //静止画のポイドクラウドの骨格の色
            public System.Drawing.Color color_3DDepth_Play1_Photo;
            public System.Drawing.Color color_3DDepth_Play2_Photo;

            /// <summary>
            /// MainWindow.TypeOf_Color_3DDepth is one of the three types the binder admits. These
            /// enum fields load only for version 7 or later.
            /// </summary>
            public MainWindow.TypeOf_Color_3DDepth typeOf3DColor_Live;
            public MainWindow.TypeOf_Color_3DDepth typeOf3DColor_Play1_Video;
            public MainWindow.TypeOf_Color_3DDepth typeOf3DColor_Play2_Video;
            public MainWindow.TypeOf_Color_3DDepth typeOf3DColor_Play1_Photo;
            public MainWindow.TypeOf_Color_3DDepth typeOf3DColor_Play2_Photo;

            //角度調整
            public bool correct_CameraAngel;

            //骨格の中心を自動で指定するか
            public bool autoCenterCamera;

            //設定ファイルのバージョン（プラグインからパラメータを追加すると、バージョンが変わるため)
            public int setting_version;

            //記録終了後に色距離テーブルを作成する
            public byte colorToDepth_FramePerMapping;

            //記録終了後に色距離テーブルを作成する
            public bool colorToDepth_AfterRecording;

            //マーカーの色
            public System.Drawing.Color marker_SphereColor_Live;
            public System.Drawing.Color marker_SphereColor_Play1;
            public System.Drawing.Color marker_SphereColor_Play2;

            /// <summary>
            /// Marker colors load for version 5 or later, without the zero-channel test that the
            /// bone and joint colors get.
            /// </summary>
            public System.Drawing.Color marker_CylinderColor_Live;
            public System.Drawing.Color marker_CylinderColor_Play1;
            public System.Drawing.Color marker_CylinderColor_Play2;

            //分析円グラフアルフ
            public float protractor_alpha;

            //新設定　（念のため)
            public bool Grid3DOnOff;
            /// <summary>
            /// These three on/off flags load together for version 17 or later.
            /// </summary>
            public bool Grid2DOnOff;
            public bool MirrorModoOnOff;
            /// <summary>
            /// The 2D joint sizes are ushort, so negative sizes cannot be stored. They load for
            /// version 19 or later.
            /// </summary>
            public ushort _2DJoints_MinSize;
            public ushort _2DJoints_MaxSize;
            public bool _2DJoints_HandPose;
            public bool flag_DistantIndicator_ColorJoint;

            //遠隔指示棒のサイズ
            public int rodLength;

            //ショートカット設定
            public bool kbControlRecord;
            /// <summary>
            /// rcControlRecord and kbControlRecord load for version 22 or later, and
            /// rfControlRecord for version 23 or later.
            /// </summary>
            public bool rcControlRecord;
            public bool rfControlRecord;

            //プライバシーモードの設定
            public bool forcePrivacyMode;
            public bool privacyModeHide;

            //KinectのFPSを表示する
            public bool kinectFpsShow;
        }
    }
}
