/*
 * Holds, as static fields, the display, drawing, marker, point cloud, recording and colour-scheme
 * settings that pages read and write directly, and is the program's navigation window. The static
 * constructor fills every group with its default before any instance exists. The instance
 * constructor then loads the stored values over those defaults, applies the stored colour scheme
 * and language, creates the camera object and navigates to Login. Each colour is kept twice, as
 * text and as a frozen brush, and the _HEX setters keep both in step. ChargeDataBinding copies the
 * brushes into an element's resources, and closing the window saves the settings and closes the
 * camera.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Kinect;

namespace DRABEVEL
{
    /// <summary>
    /// The main window: a navigation window that opens on the Login page and holds the display and
    /// recording settings that every page reads. HpgSettings.LoadSetting/SaveSetting store them.
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {
        /// <summary>
        /// Set by the instance constructor to the window it has just built, so it is null until
        /// then. It is set before Login is created, so pages built after that can already read it.
        /// </summary>
        public static MainWindow myMainWindows;

        /// <summary>
        /// The depth camera, made with the window; the Login page opens it.
        /// </summary>
        public static KinectDrive MyKinectDrive;

        #region - Types -
        /// <summary>
        /// Colouring of the 3D point cloud. REAL_COLOR (the camera colour) is NORMAL_COLOR by another name.
        /// </summary>
        public enum TypeOf_Color_3DDepth
        {
            /// <summary>
            /// NORMAL_COLOR and REAL_COLOR are both 0, so comparing with either gives the same
            /// result, and a switch can label only one of them. No member has the value 1, so a
            /// stored 1 casts to a value that matches no name.
            /// </summary>
            NORMAL_COLOR = 0, REAL_COLOR = NORMAL_COLOR, DEPTH_COLOR = 2, MONO_COLOR = 3
        }

        /// <summary>
        /// Screen numbers (typeScreen): 0 = live, 1 = Play1, 2 = Play2.
        /// </summary>
        public static class DT
        {
            /// <summary>
            /// These are const byte values, so code in another assembly that uses them keeps the
            /// old number until it is rebuilt.
            /// </summary>
            public const byte Kinect = 0;
            public const byte VideoPlay_Kinect_1 = 1;
            public const byte VideoPlay_Kinect_2 = 2;
        }

        public enum RecordedType
        {
            File, Course
        }
        #endregion

        #region - Locks -
        /// <summary>
        /// Both are readonly, so every lock statement on one of them uses the same object for the
        /// whole run.
        /// </summary>
        public static readonly object thisLock = new object();
        public static readonly object semGL = new object();
        #endregion

        #region - General -
        /// <summary>
        /// Left empty, this makes ChargeLanguage take its default case (the current culture) unless
        /// LoadSetting stores a two-letter name here.
        /// </summary>
        public static string language = "";
        public static string Event_ID = "";
        public static string Event_Name = "";
        public static bool QRCode_Used = false;
        public static bool isViewerMode = false;
        public static bool FingerPaint_IsEnable = false;
        public static bool Fusion_Modo = false;
        public static bool ForceRecordDepthInfo = false;
        /// <summary>
        /// Empty, and typed File, until a recording sets them.
        /// </summary>
        public static string LastRecordedPath = "";
        public static RecordedType LastRecordedType = RecordedType.File;
        #endregion

        #region - Bodies -
        /// <summary>
        /// Body indexes are short and body counts are ushort; all start at zero, and no default
        /// method here resets them.
        /// </summary>
        public static short ActiveBody1 = 0;
        public static short ActiveBody2 = 0;
        public static short ActiveBodyLive = 0;
        public static ushort maxNumBody1 = 0;
        public static ushort maxNumBody2 = 0;
        public static ushort maxNumBodyLive = 0;

        /// <summary>
        /// Set only by these initializers: none of the default methods below touch Bone_Widht, its
        /// flag or the Z limits. The Z limits start at the same numbers PointCloud_Default gives
        /// the point cloud.
        /// </summary>
        public static int Bone_Widht = 800;
        public static bool Bone_Widht_Widht_Active = false;
        public static int Bone_MinZ = 500;
        public static int Bone_MaxZ = 4500;

        public static bool CameraAngle_Correct = false;
        public static bool Special_CameraAngle_Correct = false;
        /// <summary>
        /// The floor plane used by the special camera-angle correction; (0, 1, 0, 0) is a level
        /// floor through the camera origin, which leaves points unchanged.
        /// </summary>
        public static Vector4 Special_FloorPlane = new Vector4 { X = 0, Y = 1, Z = 0, W = 0 };
        /// <summary>
        /// Starts true here and is set back to true by _3DDraw_Default.
        /// </summary>
        public static bool body_autoCentering = true;
        public static bool PaintTumb_Flag = false;
        #endregion

        #region - Bone and joint drawing -
        /// <summary>
        /// These have no initializer. BoneSize_Default, called by the static constructor and by
        /// _3DDraw_Default, gives them 0.15, 0.12 and 0.02.
        /// </summary>
        public static float sphereBoneRadio;
        public static float cylinderBoneRadio;
        public static float selectedSphereBoneRadio_Increment;
        /// <summary>
        /// 255 is the largest byte value; _3DDraw_Default sets all four transparency levels back to
        /// it.
        /// </summary>
        public static byte sphereJoint_transparency_level = 255;
        public static byte cylinderBone_transparency_level = 255;
        public static float axisLength = 1f;

        /// <summary>
        /// BoneAndJoinColorDefault sets these: Live and Play1 share white bones and green joints,
        /// while Play2 has pink bones and red joints, so the two played takes look different.
        /// </summary>
        public static System.Drawing.Color boneColor_Live;
        public static System.Drawing.Color boneColor_Play1;
        public static System.Drawing.Color boneColor_Play2;
        public static System.Drawing.Color joinColor_Live;
        public static System.Drawing.Color joinColor_Play1;
        public static System.Drawing.Color joinColor_Play2;

        /// <summary>
        /// _2DJoints_Default gives 5 and 20; nothing here checks that the minimum stays below the
        /// maximum.
        /// </summary>
        public static ushort _2DJoint_MinSize;
        public static ushort _2DJoint_MaxSize;
        public static bool handPose;
        public static bool flag_DistantIndicator_ColorJoint;
        #endregion

        #region - Markers -
        /// <summary>
        /// False by this initializer and by Reset_MarkerModo. The static constructor does not call
        /// Reset_MarkerModo.
        /// </summary>
        public static bool Marker_modo = false;
        /// <summary>
        /// MarkerDefault fills these with a distance window of 100 to 1500, a width of 800 that
        /// starts inactive, a minimum size of 15 and a rod length of 500.
        /// </summary>
        public static int markerMinimumDistance;
        public static int markerMaximumDistance;
        public static int markerMinimumSize;
        public static int markerWidth;
        public static bool markerWidthActivated;
        public static int rodLength;

        /// <summary>
        /// MarkerSize_Default sets these (0.1, 0.05, 0.02); _3DDraw_Default calls it too.
        /// </summary>
        public static float sphereMarkerRadio;
        public static float cylinderMarkerRadio;
        public static float selectedSphereMarkerRadio_Increment;
        public static byte sphereMarker_transparency_level = 255;
        public static byte cylinderMarker_transparency_level = 255;

        /// <summary>
        /// MarkerColorDefault sets these: green spheres for Live and Play1 and red for Play2, with
        /// yellow cylinders on every screen.
        /// </summary>
        public static System.Drawing.Color marker_sphereColor_Live;
        public static System.Drawing.Color marker_sphereColor_Play1;
        public static System.Drawing.Color marker_sphereColor_Play2;
        public static System.Drawing.Color marker_cylinderColor_Live;
        public static System.Drawing.Color marker_cylinderColor_Play1;
        public static System.Drawing.Color marker_cylinderColor_Play2;
        #endregion

        #region - Guide lines and grids -
        /// <summary>
        /// GuideLine_Default fills these: 21 white lines of width 1 at alpha 0.5.
        /// </summary>
        public static int num_guide_lines;
        public static float width_guide_lines;
        public static float alpha_guide_lines;
        public static System.Drawing.Color color_line;

        /// <summary>
        /// These three switches are set only by their initializers; none of the default methods
        /// reset them.
        /// </summary>
        public static bool Grid2DOnOff = false;
        public static bool Grid3DOnOff = false;
        public static bool MirrorModoOnOff = false;
        /// <summary>
        /// Grid3D_Default gives 21 lines, width 1, 100 between lines, alpha 0.5, one colour per
        /// plane (XY white, XZ red, YZ blue) and grid_Link_Body off.
        /// </summary>
        public static int num_grid3D;
        public static float width_line_grid3D;
        public static float width_interline_mm_grid3D;
        public static float alpha_grid3D;
        public static System.Drawing.Color color_XY_grid3D;
        public static System.Drawing.Color color_XZ_grid3D;
        public static System.Drawing.Color color_YZ_grid3D;
        public static bool grid_Link_Body;

        public static float Protractor_alpha;
        #endregion

        #region - 2D points -
        /// <summary>
        /// _2DPoint_Default gives radii 3 and 0.02 and a spacing of 10. Its two brushes are Brushes
        /// members, which Setting's comboboxes find by instance.
        /// </summary>
        public static int _2DPoint_2DPointSizeRadius;
        public static float _2DPoint_3DPointSizeRadius;
        public static int _2DPoint_LinePointSpace;
        public static Brush _2DPoint_Color_Mapping;
        public static Brush _2DPoint_Color_NoMapping;
        #endregion

        #region - Point cloud -
        /// <summary>
        /// PointCloud_Default sets the Z range to 500 to 4500 and turns the GPU options off. It
        /// does not touch pointCloud_Widht or its flag, which keep their initializers.
        /// </summary>
        public static int pointCloud_MinZ;
        public static int pointCloud_MaxZ;
        public static bool pointCloud_AutoBody;
        public static int pointCloud_Widht = 2000;
        public static bool pointCloud_Widht_Active = false;
        public static bool pointCloud_gpu;
        public static bool pointCloudGpuPolygonModo;

        /// <summary>
        /// Video and photo keep separate colours for each played take; PointCloud_Default gives
        /// white for Live, aqua for Play1 and pink for Play2.
        /// </summary>
        public static System.Drawing.Color Color_3DDepth_Live;
        public static System.Drawing.Color Color_3DDepth_Play1_Video;
        public static System.Drawing.Color Color_3DDepth_Play2_Video;
        public static System.Drawing.Color Color_3DDepth_Play1_Photo;
        public static System.Drawing.Color Color_3DDepth_Play2_Photo;
        /// <summary>
        /// Every screen starts at REAL_COLOR, which is the same value as NORMAL_COLOR.
        /// </summary>
        public static TypeOf_Color_3DDepth typeOf3DColor_Live;
        public static TypeOf_Color_3DDepth typeOf3DColor_Play1_Video;
        public static TypeOf_Color_3DDepth typeOf3DColor_Play2_Video;
        public static TypeOf_Color_3DDepth typeOf3DColor_Play1_Photo;
        public static TypeOf_Color_3DDepth typeOf3DColor_Play2_Photo;

        // The point cloud keeps hue and saturation of the chosen colour and sets the value by depth.
        public static HSVColor hsvColor_3DDepth_Live { get { return new HSVColor(Color_3DDepth_Live); } }
        /// <summary>
        /// Each read builds a new HSVColor from the current field, so a change to the colour shows
        /// on the next read. A loop that reads one of these many times can read it once and keep
        /// the result.
        /// </summary>
        public static HSVColor hsvColor_3DDepth_Play1_Video { get { return new HSVColor(Color_3DDepth_Play1_Video); } }
        public static HSVColor hsvColor_3DDepth_Play2_Video { get { return new HSVColor(Color_3DDepth_Play2_Video); } }
        public static HSVColor hsvColor_3DDepth_Play1_Photo { get { return new HSVColor(Color_3DDepth_Play1_Photo); } }
        public static HSVColor hsvColor_3DDepth_Play2_Photo { get { return new HSVColor(Color_3DDepth_Play2_Photo); } }
        #endregion

        #region - Recording -
        /// <summary>
        /// The static constructor sets only some of these. IrRecord_modo, IsMicOn, the privacy
        /// flags and IsKinectFpsShow keep false until recordDefault, KinectFps_Default or
        /// LoadSetting sets them.
        /// </summary>
        public static bool ColorRecord_modo;
        public static bool DepthRecord_modo;
        public static bool IrRecord_modo;
        public static bool VideoEncoding;
        /// <summary>
        /// The limit in seconds (300 by default) is applied only when its _State flag is true; the
        /// voice comment works the same way, with 60.
        /// </summary>
        public static int recordTimeLimit_Seconds;
        public static bool recordTimeLimit_State;
        public static bool IsMicOn;
        public static int CommentVoiceTimeLimit_Seconds;
        public static bool CommentVoiceTimeLimit_State;
        public static bool colorToDepth_AfterRecording;
        /// <summary>
        /// Both are bytes, so a stored value cannot go above 255; the defaults are 30.
        /// </summary>
        public static byte Number_depthTables_per_second;
        public static byte Frame_per_colorDepth;
        public static bool ForcePrivacyMode;
        public static bool PrivacyModeHide;
        public static bool IsKinectFpsShow;

        /// <summary>
        /// Colour camera resolutions offered in the settings; ResolutionTypeIndex picks one.
        /// </summary>
        public static readonly string[] ResolutionType = { "1920 x 1080", "1280 x 720", "960 x 540", "640 x 360" };
        /// <summary>
        /// Index 0 selects "1920 x 1080".
        /// </summary>
        public static byte ResolutionTypeIndex = 0;

        public static int GetResolutionWidth
        {
            // An index past the end falls back to entry 0, and a byte cannot be negative, so any
            // value reads one entry. Index 2 gives "960 x 540", Split('x')[0] gives "960 ", and
            // Trim plus int.Parse give 960; index 7 gives 1920.
            get { return int.Parse(ResolutionType[ResolutionTypeIndex < ResolutionType.Length ? ResolutionTypeIndex : 0].Split('x')[0].Trim()); }
        }

        public static int GetResolutionHeight
        {
            // Takes the part after the 'x': " 540" trims to 540 for index 2. The same fallback to
            // entry 0 applies.
            get { return int.Parse(ResolutionType[ResolutionTypeIndex < ResolutionType.Length ? ResolutionTypeIndex : 0].Split('x')[1].Trim()); }
        }
        #endregion

        #region - Colour scheme -
        /// <summary>
        /// The private setters mean these change only through the matching _HEX property, which
        /// parses the text into a new brush.
        /// </summary>
        public static Brush MainBackground { get; private set; }
        public static Brush PatientHeadTitle { get; private set; }
        public static Brush PatientTitleText { get; private set; }
        public static Brush PatientBotton { get; private set; }
        public static Brush PatientButtonText { get; private set; }
        public static Brush DefaultColorText { get; private set; }
        public static Brush DefaultWriteSpace { get; private set; }
        public static Brush DefaultBlueText { get; private set; }
        public static Brush DefaultDataGridColor { get; private set; }
        public static Brush AlternativeDataGridColor { get; private set; }
        public static Brush SelectedRowDataGridColor { get; private set; }
        public static Brush SubAlternativeCourseDataGridColor { get; private set; }
        public static Brush ExerciseNotDone { get; private set; }
        public static Brush ControlBottonColor { get; private set; }
        public static Brush WorkSpace_MainBackColor { get; private set; }
        public static Brush WorkSpace_FileTitleBackColor { get; private set; }
        public static Brush Guide_Background { get; private set; }
        public static Brush Header_Background { get; private set; }
        public static Brush SliderBar { get; private set; }
        public static Brush SliderBar_Border { get; private set; }

        /// <summary>
        /// Null until ColorScheme_Default runs in the static constructor.
        /// </summary>
        static string mainBackground_HEX, patientHeadTitle_HEX, patientTitleText_HEX, patientBotton_HEX, patientButtonText_HEX,
            defaultColorText_HEX, defaultWriteSpace_HEX, defaultBlueText_HEX, defaultDataGridColor_HEX, alternativeDataGridColor_HEX,
            selectedRowDataGridColor_HEX, subAlternativeCourseDataGridColor_HEX, exerciseNotDone_HEX, controlBottonColor_HEX,
            workSpace_MainBackColor_HEX, workSpace_FileTitleBackColor_HEX, guide_Background_HEX, header_Background_HEX,
            sliderBar_HEX, sliderBar_Border_HEX;

        /// <summary>
        /// Parses "#AARRGGBB" (or any colour text WPF accepts) into a frozen brush; throws on text
        /// that is not a colour, which ColorSetting shows as an invalid entry.
        /// </summary>
        static Brush HexToBrush(string hex)
        {
            // ConvertFromString returns an object, and the cast unboxes it to a WPF Color. Text
            // that is not a colour throws here, before anything is stored.
            SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
            // A frozen brush cannot be changed and can be used on any thread, so one instance can
            // be shared by every page that takes it from resources.
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// The brush is parsed before the text is stored, so a bad value throws with neither
        /// changed, and the text and brush never disagree. Each set makes a new brush: elements
        /// that took the old one through ChargeDataBinding keep it until ChargeDataBinding runs on
        /// them again.
        /// </summary>
        public static string MainBackground_HEX { get { return mainBackground_HEX; } set { MainBackground = HexToBrush(value); mainBackground_HEX = value; } }
        public static string PatientHeadTitle_HEX { get { return patientHeadTitle_HEX; } set { PatientHeadTitle = HexToBrush(value); patientHeadTitle_HEX = value; } }
        public static string PatientTitleText_HEX { get { return patientTitleText_HEX; } set { PatientTitleText = HexToBrush(value); patientTitleText_HEX = value; } }
        public static string PatientBotton_HEX { get { return patientBotton_HEX; } set { PatientBotton = HexToBrush(value); patientBotton_HEX = value; } }
        public static string PatientButtonText_HEX { get { return patientButtonText_HEX; } set { PatientButtonText = HexToBrush(value); patientButtonText_HEX = value; } }
        public static string DefaultColorText_HEX { get { return defaultColorText_HEX; } set { DefaultColorText = HexToBrush(value); defaultColorText_HEX = value; } }
        public static string DefaultWriteSpace_HEX { get { return defaultWriteSpace_HEX; } set { DefaultWriteSpace = HexToBrush(value); defaultWriteSpace_HEX = value; } }
        public static string DefaultBlueText_HEX { get { return defaultBlueText_HEX; } set { DefaultBlueText = HexToBrush(value); defaultBlueText_HEX = value; } }
        public static string DefaultDataGridColor_HEX { get { return defaultDataGridColor_HEX; } set { DefaultDataGridColor = HexToBrush(value); defaultDataGridColor_HEX = value; } }
        public static string AlternativeDataGridColor_HEX { get { return alternativeDataGridColor_HEX; } set { AlternativeDataGridColor = HexToBrush(value); alternativeDataGridColor_HEX = value; } }
        public static string SelectedRowDataGridColor_HEX { get { return selectedRowDataGridColor_HEX; } set { SelectedRowDataGridColor = HexToBrush(value); selectedRowDataGridColor_HEX = value; } }
        public static string SubAlternativeCourseDataGridColor_HEX { get { return subAlternativeCourseDataGridColor_HEX; } set { SubAlternativeCourseDataGridColor = HexToBrush(value); subAlternativeCourseDataGridColor_HEX = value; } }
        public static string ExerciseNotDone_HEX { get { return exerciseNotDone_HEX; } set { ExerciseNotDone = HexToBrush(value); exerciseNotDone_HEX = value; } }
        public static string ControlBottonColor_HEX { get { return controlBottonColor_HEX; } set { ControlBottonColor = HexToBrush(value); controlBottonColor_HEX = value; } }
        public static string WorkSpace_MainBackColor_HEX { get { return workSpace_MainBackColor_HEX; } set { WorkSpace_MainBackColor = HexToBrush(value); workSpace_MainBackColor_HEX = value; } }
        public static string WorkSpace_FileTitleBackColor_HEX { get { return workSpace_FileTitleBackColor_HEX; } set { WorkSpace_FileTitleBackColor = HexToBrush(value); workSpace_FileTitleBackColor_HEX = value; } }
        public static string Guide_Background_HEX { get { return guide_Background_HEX; } set { Guide_Background = HexToBrush(value); guide_Background_HEX = value; } }
        public static string Header_Background_HEX { get { return header_Background_HEX; } set { Header_Background = HexToBrush(value); header_Background_HEX = value; } }
        public static string SliderBar_HEX { get { return sliderBar_HEX; } set { SliderBar = HexToBrush(value); sliderBar_HEX = value; } }
        public static string SliderBar_Border_HEX { get { return sliderBar_Border_HEX; } set { SliderBar_Border = HexToBrush(value); sliderBar_Border_HEX = value; } }

        /// <summary>
        /// The built-in scheme, the same as ColorSetting's Default button.
        /// </summary>
        static void ColorScheme_Default()
        {
            // Each value is "#AARRGGBB" with alpha FF. MainBackground,
            // WorkSpace_FileTitleBackColor and Header_Background share one value, and
            // DefaultBlueText and SliderBar share another.
            MainBackground_HEX = "#FF181817";
            PatientHeadTitle_HEX = "#FF303030";
            PatientTitleText_HEX = "#FFFFFFFF";
            PatientBotton_HEX = "#FF444444";
            PatientButtonText_HEX = "#FFFFFFFF";
            DefaultColorText_HEX = "#FFFFFFFF";
            DefaultWriteSpace_HEX = "#FFACACAC";
            DefaultBlueText_HEX = "#FF59A1CF";
            DefaultDataGridColor_HEX = "#FF444444";
            AlternativeDataGridColor_HEX = "#FF959595";
            SelectedRowDataGridColor_HEX = "#FF000000";
            SubAlternativeCourseDataGridColor_HEX = "#FF303030";
            ExerciseNotDone_HEX = "#FF8B0000";
            ControlBottonColor_HEX = "#FF343433";
            WorkSpace_MainBackColor_HEX = "#FF303030";
            WorkSpace_FileTitleBackColor_HEX = "#FF181817";
            Guide_Background_HEX = "#FFD3D2D2";
            Header_Background_HEX = "#FF181817";
            SliderBar_HEX = "#FF59A1CF";
            SliderBar_Border_HEX = "#FF6F95AD";
        }

        /// <summary>
        /// Puts the colour scheme into the element's resources under the scheme's names, with "Brush"
        /// added, so its markup can use them as {DynamicResource MainBackgroundBrush} and so on.
        /// </summary>
        public static void ChargeDataBinding(FrameworkElement element)
        {
            // A null element is skipped, with no resources set.
            if (element == null) return;
            // Setting a resource key replaces that element's entry, and {DynamicResource}
            // references in the element and its children pick up the new brush. A key that does
            // not match the markup's name is not reported; the markup simply never receives the
            // brush.
            element.Resources["MainBackgroundBrush"] = MainBackground;
            element.Resources["PatientHeadTitleBrush"] = PatientHeadTitle;
            element.Resources["PatientTitleTextBrush"] = PatientTitleText;
            element.Resources["PatientBottonBrush"] = PatientBotton;
            element.Resources["PatientButtonTextBrush"] = PatientButtonText;
            element.Resources["DefaultColorTextBrush"] = DefaultColorText;
            element.Resources["DefaultWriteSpaceBrush"] = DefaultWriteSpace;
            element.Resources["DefaultBlueTextBrush"] = DefaultBlueText;
            element.Resources["DefaultDataGridColorBrush"] = DefaultDataGridColor;
            element.Resources["AlternativeDataGridColorBrush"] = AlternativeDataGridColor;
            element.Resources["SelectedRowDataGridColorBrush"] = SelectedRowDataGridColor;
            element.Resources["SubAlternativeCourseDataGridColorBrush"] = SubAlternativeCourseDataGridColor;
            element.Resources["ExerciseNotDoneBrush"] = ExerciseNotDone;
            element.Resources["ControlBottonColorBrush"] = ControlBottonColor;
            element.Resources["WorkSpace_MainBackColorBrush"] = WorkSpace_MainBackColor;
            element.Resources["WorkSpace_FileTitleBackColorBrush"] = WorkSpace_FileTitleBackColor;
            element.Resources["Guide_BackgroundBrush"] = Guide_Background;
            element.Resources["Header_BackgroundBrush"] = Header_Background;
            element.Resources["SliderBarBrush"] = SliderBar;
            element.Resources["SliderBar_BorderBrush"] = SliderBar_Border;
        }
        #endregion

        #region - Defaults -
        public static void BoneSize_Default()
        {
            // Also called by the static constructor, so these three are never left at zero.
            sphereBoneRadio = 0.15f;
            cylinderBoneRadio = 0.12f;
            selectedSphereBoneRadio_Increment = 0.02f;
        }

        public static void MarkerSize_Default()
        {
            sphereMarkerRadio = 0.1f;
            cylinderMarkerRadio = 0.05f;
            selectedSphereMarkerRadio_Increment = 0.02f;
        }

        public static void GuideLine_Default()
        {
            // 21 lines, the same count Grid3D_Default gives the 3D grid.
            num_guide_lines = 21;
            width_guide_lines = 1f;
            alpha_guide_lines = 0.5f;
            color_line = System.Drawing.Color.White;
        }

        public static void Grid3D_Default()
        {
            num_grid3D = 21;
            width_line_grid3D = 1f;
            width_interline_mm_grid3D = 100f;
            alpha_grid3D = 0.5f;
            color_XY_grid3D = System.Drawing.Color.White;
            color_XZ_grid3D = System.Drawing.Color.Red;
            color_YZ_grid3D = System.Drawing.Color.Blue;
            grid_Link_Body = false;
        }

        public static void MarkerDefault()
        {
            // The minimum distance (100) is below the maximum (1500); nothing here enforces that
            // order for stored values.
            markerMinimumDistance = 100;
            markerMaximumDistance = 1500;
            markerWidth = 800;
            markerWidthActivated = false;
            markerMinimumSize = 15;
            rodLength = 500;
        }

        /// <summary>
        /// Marker mode is off until a view turns it on.
        /// </summary>
        public static void Reset_MarkerModo()
        {
            Marker_modo = false;
        }

        public static void MarkerColorDefault()
        {
            marker_cylinderColor_Live = System.Drawing.Color.Yellow;
            marker_cylinderColor_Play1 = System.Drawing.Color.Yellow;
            marker_cylinderColor_Play2 = System.Drawing.Color.Yellow;
            marker_sphereColor_Live = System.Drawing.Color.Green;
            marker_sphereColor_Play1 = System.Drawing.Color.Green;
            // Play2's red spheres match its red joints in BoneAndJoinColorDefault.
            marker_sphereColor_Play2 = System.Drawing.Color.Red;
        }

        public static void BoneAndJoinColorDefault()
        {
            boneColor_Live = System.Drawing.Color.White;
            boneColor_Play1 = System.Drawing.Color.White;
            boneColor_Play2 = System.Drawing.Color.Pink;
            joinColor_Live = System.Drawing.Color.Green;
            joinColor_Play1 = System.Drawing.Color.Green;
            joinColor_Play2 = System.Drawing.Color.Red;
        }

        public static void Protractor_Default()
        {
            Protractor_alpha = 0.5f;
        }

        public static void PointCloud_Default()
        {
            // The same 500 to 4500 range that Bone_MinZ and Bone_MaxZ start with.
            pointCloud_MinZ = 500;
            pointCloud_MaxZ = 4500;
            pointCloud_AutoBody = false;
            pointCloud_gpu = false;
            pointCloudGpuPolygonModo = false;
            Color_3DDepth_Live = System.Drawing.Color.White;
            Color_3DDepth_Play1_Video = System.Drawing.Color.Aqua;
            Color_3DDepth_Play2_Video = System.Drawing.Color.Pink;
            Color_3DDepth_Play1_Photo = System.Drawing.Color.Aqua;
            Color_3DDepth_Play2_Photo = System.Drawing.Color.Pink;
            typeOf3DColor_Live = TypeOf_Color_3DDepth.REAL_COLOR;
            typeOf3DColor_Play1_Video = TypeOf_Color_3DDepth.REAL_COLOR;
            typeOf3DColor_Play2_Video = TypeOf_Color_3DDepth.REAL_COLOR;
            typeOf3DColor_Play1_Photo = TypeOf_Color_3DDepth.REAL_COLOR;
            typeOf3DColor_Play2_Photo = TypeOf_Color_3DDepth.REAL_COLOR;
        }

        public static void KinectFps_Default()
        {
            IsKinectFpsShow = false;
        }

        public static void _2DJoints_Default()
        {
            _2DJoint_MinSize = 5;
            _2DJoint_MaxSize = 20;
            handPose = false;
            flag_DistantIndicator_ColorJoint = false;
        }

        public static void _2DPoint_Default()
        {
            _2DPoint_2DPointSizeRadius = 3;
            _2DPoint_3DPointSizeRadius = 0.02f;
            _2DPoint_LinePointSpace = 10;
            // Brushes members are shared frozen instances, so Setting's comboboxes can match these
            // by reference.
            _2DPoint_Color_Mapping = Brushes.Yellow;
            _2DPoint_Color_NoMapping = Brushes.Red;
        }

        public static void _3DDraw_Default()
        {
            // Resets sizes, transparencies, axis length, centering and camera-angle correction.
            // Special_CameraAngle_Correct, Special_FloorPlane and the colours are not reset here.
            BoneSize_Default();
            MarkerSize_Default();
            sphereJoint_transparency_level = 255;
            cylinderBone_transparency_level = 255;
            sphereMarker_transparency_level = 255;
            cylinderMarker_transparency_level = 255;
            axisLength = 1f;
            body_autoCentering = true;
            CameraAngle_Correct = false;
            PaintTumb_Flag = false;
        }

        public static void recordDefault()
        {
            // Unlike the static constructor, this also sets IR recording, the resolution index,
            // the microphone choice and the privacy flags.
            ColorRecord_modo = true;
            DepthRecord_modo = true;
            IrRecord_modo = false;
            VideoEncoding = true;
            recordTimeLimit_Seconds = 300;
            recordTimeLimit_State = true;
            CommentVoiceTimeLimit_Seconds = 60;
            CommentVoiceTimeLimit_State = true;
            ResolutionTypeIndex = 0;
            colorToDepth_AfterRecording = true;
            Number_depthTables_per_second = 30;
            Frame_per_colorDepth = 30;
            // Asks Audio for the current device list each time, so the choice depends on the
            // devices present when it runs.
            cbxMicSelect_SearchDefault();
            IsMicOn = false;
            ForcePrivacyMode = false;
            PrivacyModeHide = false;
        }

        /// <summary>
        /// Selects the first input device, or none (-1) when there is no device.
        /// </summary>
        public static void cbxMicSelect_SearchDefault()
        {
            // With one or more devices the first (index 0) is chosen; with none, -1 marks that no
            // device is selected.
            Audio.SelectedMic = Audio.GetListOfMic().Count > 0 ? 0 : -1;
        }

        /// <summary>
        /// Setting's 2D point comboboxes look the brush up by instance, so a stored colour maps back
        /// to the matching member of Brushes when there is one.
        /// </summary>
        public static Brush _2DPoint_Color_DrawingColorToBrush(System.Drawing.Color color)
        {
            // Converts the System.Drawing colour into a WPF Color with the same alpha, red, green
            // and blue.
            Color c = Color.FromArgb(color.A, color.R, color.G, color.B);
            // Walks every public static property of Brushes and returns the first one whose colour
            // matches. Colours that two names share, such as Aqua and Cyan, return whichever the
            // reflection order reaches first.
            foreach (PropertyInfo p in typeof(Brushes).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                SolidColorBrush b = p.GetValue(null, null) as SolidColorBrush;
                if (b != null && b.Color == c) return b;
            }
            // No Brushes member matched, so a new brush is returned; it is not one of the
            // combobox's instances.
            return new SolidColorBrush(c);
        }

        public static System.Drawing.Color _2DPoint_Color_BrushToDrawingColor(Brush brush)
        {
            SolidColorBrush b = brush as SolidColorBrush;
            // A null brush or one that is not a SolidColorBrush gives Color.Empty.
            if (b == null) return System.Drawing.Color.Empty;
            // FromArgb builds a colour with no name, so the result of Brushes.Yellow does not
            // Equals System.Drawing.Color.Yellow even though the channels match; compare with
            // ToArgb instead.
            return System.Drawing.Color.FromArgb(b.Color.A, b.Color.R, b.Color.G, b.Color.B);
        }
        #endregion

        /// <summary>
        /// Runs once, before any static member is used and before the first instance is built, so
        /// every setting has a value even if LoadSetting finds no file. The recording lines repeat
        /// part of recordDefault but leave out the device query and the flags listed with those
        /// fields.
        /// </summary>
        static MainWindow()
        {
            BoneSize_Default();
            MarkerSize_Default();
            GuideLine_Default();
            Grid3D_Default();
            MarkerDefault();
            MarkerColorDefault();
            BoneAndJoinColorDefault();
            Protractor_Default();
            PointCloud_Default();
            KinectFps_Default();
            _2DJoints_Default();
            _2DPoint_Default();
            // Runs last so that every brush exists before any page calls ChargeDataBinding, which
            // would otherwise store nulls.
            ColorScheme_Default();
            ColorRecord_modo = true;
            DepthRecord_modo = true;
            VideoEncoding = true;
            recordTimeLimit_Seconds = 300;
            recordTimeLimit_State = true;
            CommentVoiceTimeLimit_Seconds = 60;
            CommentVoiceTimeLimit_State = true;
            colorToDepth_AfterRecording = true;
            Number_depthTables_per_second = 30;
            Frame_per_colorDepth = 30;
        }

        public MainWindow()
        {
            InitializeComponent();
            // Stored before the settings load and before Login is created.
            myMainWindows = this;

            // Stored settings: the data folder, the display and recording values (these replace the
            // defaults above), then the colour scheme, which keeps the defaults when no file exists.
            HpgSettings.LoadDocFolder();
            // Starts this run's log in the document folder, which also creates that folder. A
            // folder that cannot be made (an offline drive) is reported by Login.
            try { HpgMath.LogOut_(null); }
            catch (Exception ex) { LogOut.WriteLine(ex.Message, LogOut.LogLevel.Debug); }
            // Runs after LoadDocFolder and the log, and before the language and colour scheme are
            // applied, so those use the stored values.
            HpgSettings.LoadSetting();
            // ApplyColorSetting runs only when HpgColorSetting.LoadSetting returns true; otherwise
            // the defaults from the static constructor stay.
            if (HpgColorSetting.LoadSetting()) ApplyColorSetting(HpgColorSetting.akiraColorSetting);
            // Runs after LoadSetting so that the stored language, not the empty initial one, picks
            // the dictionary.
            ChargeLanguage(language);

            // Created before Login is shown, so the page finds the camera object ready.
            MyKinectDrive = new KinectDrive();

            // Each navigation drops the page left behind from the journal, as DisableFrameNavigation
            // does for frames: Backspace, Alt+Left and the mouse's back button have nothing to go
            // back to, and left pages are not kept alive.
            Navigated += (s, e) => RemoveBackEntry();
            // Navigate is asynchronous; Navigated fires once Login has loaded. At that point the
            // journal has no back entry, so RemoveBackEntry returns null and nothing is removed.
            NavigationService.Navigate(new Login());
        }

        /// <summary>
        /// Loads the dictionary of the stored language (a two-letter name such as "ja"); with none
        /// stored, the dictionary of the current culture.
        /// </summary>
        static void ChargeLanguage(string twoLetterName)
        {
            // Any other text, the empty default included, reaches the default case.
            switch (twoLetterName)
            {
                case "ja": App.LanguageJapanese(); break;
                case "en": App.LanguageEnglish(); break;
                case "es": App.LanguageSpanish(); break;
                case "de": App.LanguageGerman(); break;
                case "zh": App.LanguageChinese(); break;
                default: App.LanguageCharger(); break;
            }
        }

        /// <summary>
        /// Applies a stored colour scheme; an entry that is missing or not a colour keeps its current
        /// value.
        /// </summary>
        static void ApplyColorSetting(HpgColorSetting.AkiraColorSetting c)
        {
            // Empty or null text is skipped. A value that fails to parse throws in the _HEX setter
            // before anything is stored; the error is logged and the next colour is still applied.
            Action<string, Action<string>> apply = (hex, set) =>
            {
                try { if (!string.IsNullOrEmpty(hex)) set(hex); }
                catch (Exception ex) { LogOut.WriteLine(ex.Message, LogOut.LogLevel.Debug); }
            };
            apply(c.MainBackground, v => MainBackground_HEX = v);
            apply(c.PatientHeadTitle, v => PatientHeadTitle_HEX = v);
            apply(c.PatientTitleText, v => PatientTitleText_HEX = v);
            apply(c.PatientBotton, v => PatientBotton_HEX = v);
            apply(c.PatientButtonText, v => PatientButtonText_HEX = v);
            apply(c.DefaultColorText, v => DefaultColorText_HEX = v);
            apply(c.DefaultWriteSpace, v => DefaultWriteSpace_HEX = v);
            apply(c.DefaultBlueText, v => DefaultBlueText_HEX = v);
            apply(c.DefaultDataGridColor, v => DefaultDataGridColor_HEX = v);
            apply(c.AlternativeDataGridColor, v => AlternativeDataGridColor_HEX = v);
            apply(c.SelectedRowDataGridColor, v => SelectedRowDataGridColor_HEX = v);
            apply(c.SubAlternativeCourseDataGridColor, v => SubAlternativeCourseDataGridColor_HEX = v);
            apply(c.ExerciseNotDone, v => ExerciseNotDone_HEX = v);
            apply(c.ControlBottonColor, v => ControlBottonColor_HEX = v);
            apply(c.WorkSpace_MainBackColor, v => WorkSpace_MainBackColor_HEX = v);
            apply(c.WorkSpace_FileTitleBackColor, v => WorkSpace_FileTitleBackColor_HEX = v);
            apply(c.Guide_Background, v => Guide_Background_HEX = v);
            apply(c.Header_Background, v => Header_Background_HEX = v);
            apply(c.SliderBar, v => SliderBar_HEX = v);
            apply(c.SliderBar_Border, v => SliderBar_Border_HEX = v);
        }

        /// <summary>
        /// Brings the window to the front when a second copy of the program is started.
        /// </summary>
        public void BringToForeground()
        {
            // A minimized window comes back maximized, whatever its size was before it was
            // minimized.
            if (WindowState == WindowState.Minimized) WindowState = WindowState.Maximized;
            // Show makes a hidden window visible again before it is activated.
            Show();
            Activate();
            // Toggling Topmost raises the window above others even when Activate alone is refused.
            Topmost = true;
            Topmost = false;
            Focus();
        }

        /// <summary>
        /// Closing the window ends the program: the settings are stored and the camera released.
        /// </summary>
        private void NavigationWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A failed save is logged with its stack trace and does not cancel the closing, so the
            // camera is still closed below.
            try
            {
                HpgSettings.SaveSetting();
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            // The null-conditional call skips Close when no camera object was created.
            MyKinectDrive?.Close();
        }
    }
}
