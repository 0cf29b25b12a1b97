/*
 * Drives one 3D body view page: it owns an OpenTK_Body renderer, a floating ToolPanel and three
 * sets of display settings, one each for LIVE (num_player 0) and the two playback sources (1 and
 * 2). Toolbar clicks and the ToolPanel_*Select methods write into the set chosen by num_player.
 * Paint copies that set into the working fields, builds or refreshes the static point clouds, and
 * renders on the main window's dispatcher. It then hands any requested screenshot to PrintDialog
 * or WorkSpace. The remaining methods forward camera, template, tracking and comment actions to
 * the renderer or to dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Microsoft.Kinect;
using OpenTK;
using System.Windows.Threading;
using DRABEVEL.CourseResult;
using DRABEVEL.Measure;
using Jalralor.Bravaza;

namespace DRABEVEL {
  public partial class WorkSpace_3DView : Page, WorkSpace_View, INotifyPropertyChanged {

    #region Variable Declaration
    /// <summary>
    /// Brushes are read once from MainWindow statics when the page is built; later changes go
    /// through the notifying properties below so XAML bindings refresh.
    /// </summary>
    private System.Windows.Media.Brush dcWorkSpace_MainBackColor = MainWindow.WorkSpace_MainBackColor;
    private System.Windows.Media.Brush dcWorkSpace_FileTitleBackColor = MainWindow.WorkSpace_FileTitleBackColor;
    private System.Windows.Media.Brush DcDefaultBlueText = MainWindow.DefaultBlueText;
    /// <summary>
    /// Text shown in txtActiveBodyID; Change_ActiveBodyID fills it from resource strings plus a
    /// 1-based body number.
    /// </summary>
    private string activeBodyID = "";
    /// <summary>
    /// Starts as "LIVE"; EditButton_Click compares against this literal to tell live capture from
    /// an opened file.
    /// </summary>
    private string _fileName = "LIVE";
    /// <summary>
    /// Holds the value last given to FileComment's setter; the getter never returns it, but
    /// EditButton_Click passes it to CommentEdit.
    /// </summary>
    private string _fileComment = "";

    private ToolPanel toolPanel;
    /// <summary>
    /// Selects which settings set is active: 0 is LIVE, 1 and 2 are the two players. Values outside
    /// 0..2 leave every per-player switch below without effect.
    /// </summary>
    private int num_player = 1;
    /// <summary>
    /// Which of the two screens this page is (1 or 2); it picks the PrintDialog and WorkSpace
    /// screenshot flags and is passed to the renderer, the ToolPanel and the body selector.
    /// </summary>
    private byte screen_number = 1;

    private BodyIDSelect_ContextMenu cm_bodyIDSelect;
    private OpenTK_Body openTK_Body;

    /// <summary>
    /// Working copies read by Paint. UpdateInternalFlag overwrites them from the *_live, *_play1 or
    /// *_play2 fields at the start of every Paint, so writing only these is lost on the next frame.
    /// </summary>
    private bool guideLine = false;
    private bool kagami = true;
    private bool marker = false;
    private bool tMarker = false;
    /// <summary>
    /// bone cycles through 1, 2 and 3 in ToolPanel_BoneSelect_Switch.
    /// </summary>
    private byte bone = 1;

    /// <summary>
    /// depth3D cycles through 0, 1 and 2. In Paint 0 draws no point cloud, and 2 trims the cloud to
    /// the box around the active body's tracked joints.
    /// </summary>
    private byte depth3D = 0;
    private bool fusion = false;
    private bool protractor = false;

    // 角度保持
    private ushort angleX_Live = 0;
    /// <summary>
    /// Camera angles reported back by the renderer, stored per source so each of LIVE, player 1 and
    /// player 2 keeps its own view when num_player changes.
    /// </summary>
    private ushort angleY_Live = 0;
    private ushort angleX_Play1 = 0;
    private ushort angleY_Play1 = 0;
    private ushort angleX_Play2 = 0;
    private ushort angleY_Play2 = 0;

    // PointCloud
    private static PointCloud pointCloud_Live;
    /// <summary>
    /// Static, so both screen pages share these point clouds; a page for screen 1 and one for
    /// screen 2 showing the same source reuse one object. PointCloud_Play1_Clear and
    /// PointCloud_Play2_Clear null them from outside.
    /// </summary>
    private static PointCloud pointCloud_Play1;
    private static PointCloud pointCloud_Play2;

    /// <summary>
    /// Body count from the latest Paint call, narrowed to a byte.
    /// </summary>
    private byte numMaxBody = 0;

    // LIVEかPlayerか
    private bool guideLine_live = MainWindow.Grid3DOnOff;
    /// <summary>
    /// Per-source settings. The guide line and kagami values are seeded from MainWindow's grid and
    /// kagami defaults at construction; Reset_ToolPanel reseeds them from the same defaults or from
    /// a saved ToolBarStateXml.
    /// </summary>
    private bool guideLine_play1 = MainWindow.Grid3DOnOff;
    private bool guideLine_play2 = MainWindow.Grid3DOnOff;

    private bool kagami_live = MainWindow.MirrorModoOnOff;
    private bool kagami_play1 = MainWindow.MirrorModoOnOff;
    private bool kagami_play2 = MainWindow.MirrorModoOnOff;

    private bool marker_live = false;
    private bool marker_play1 = false;
    private bool marker_play2 = false;

    private byte bone_live = 1;
    private byte bone_play1 = 1;
    private byte bone_play2 = 1;

    private byte depth3D_live = 0;
    private byte depth3D_play1 = 0;
    private byte depth3D_play2 = 0;

    private bool fusion_live = false;
    private bool fusion_play1 = false;
    private bool fusion_play2 = false;

    private bool protractor_live = false;
    private bool protractor_play1 = false;
    private bool protractor_play2 = false;

    /// <summary>
    /// Non-null only while a comment recording is playing; every stop path nulls it and restores
    /// the white play icon.
    /// </summary>
    private Audio audioComment;
    #endregion

    #region Evento
    /// <summary>
    /// Raised after a comment dialog accepts a new text; the file name argument is null for a LIVE
    /// comment and the current file name for a played file.
    /// </summary>
    public delegate void UpdateCommentFile(string newComment, string fileName);
    public event UpdateCommentFile sendUpdateCommentFile;
    #endregion

    #region Propriedade

    /// <summary>
    /// Bound from XAML through DataContext = this; the setter raises PropertyChanged so the bound
    /// brush updates.
    /// </summary>
    public System.Windows.Media.Brush DcWorkSpace_MainBackColor {
      get { return dcWorkSpace_MainBackColor; }
      set {
        dcWorkSpace_MainBackColor = value;
        OnPropertyChanged("DcWorkSpace_MainBackColor");
      }
    }

    public System.Windows.Media.Brush DcWorkSpace_FileTitleBackColor {
      get { return dcWorkSpace_FileTitleBackColor; }
      set {
        dcWorkSpace_FileTitleBackColor = value;
        OnPropertyChanged("DcWorkSpace_FileTitleBackColor");
      }
    }

    public System.Windows.Media.Brush dcDefaultBlueText {
      get { return DcDefaultBlueText; }
      set {
        DcDefaultBlueText = value;
        OnPropertyChanged("dcDefaultBlueText");
      }
    }

    /// <summary>
    /// Setting this raises PropertyChanged, which refreshes txtActiveBodyID through its binding.
    /// </summary>
    public string ActiveBodyID {
      get { return activeBodyID; }
      set {
        activeBodyID = value;
        OnPropertyChanged("ActiveBodyID");
      }
    }

    /// <summary>
    /// Changing to a different name first stops any playing comment audio, because that audio
    /// belongs to the previous file. Setting the same name only re-raises PropertyChanged.
    /// </summary>
    public string FileName {
      get { return _fileName; }
      set {
        if (_fileName != value) {
          try {
            if( audioComment != null ) {
              audioComment.Play_Stop();
              audioComment = null;
              // The icon swap runs through the image's dispatcher so the setter may be called from
              // a non-UI thread; a failure is logged and the name is still updated.
              img_micPlay.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => {
                img_micPlay.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_White_.GetHbitmap(),
                           IntPtr.Zero,
                           Int32Rect.Empty,
                           BitmapSizeOptions.FromEmptyOptions());
              }));
            }
          } catch( Exception ex ) {
            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
          }

        }
        _fileName = value;
        OnPropertyChanged("FileName");
      }
    }

    /// <summary>
    /// The getter ignores the stored comment: in course-result mode with a player selected it
    /// returns that player's training header, otherwise an empty string. For example, with
    /// num_player 2 it returns TrainingHeader2, or "" if that header is null or empty.
    /// </summary>
    public string FileComment {
      get {
        if( DRABEVEL.CourseResult.CourseResultHelper.MODO_COURSE_RESULT && num_player != 0 ) {
          string header = num_player == 1 ? WorkSapace_PlayerControl.TrainingHeader1 : WorkSapace_PlayerControl.TrainingHeader2;
          if( !string.IsNullOrEmpty( header ) ) {
            return header;
          } else {
            return "";
          }
        } else {
          return "";
        }
      }
      // Stores the text and raises PropertyChanged so bindings re-read the getter above.
      set {
        _fileComment = value;
        OnPropertyChanged( "FileComment" );
      }
    }

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged(string PropertyName) {
      if (PropertyChanged != null) {
        //触发事件
        PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
      }
    }

    /// <summary>
    /// Pass-through to the renderer's tracking flag; it requires openTK_Body, which the constructor
    /// always creates.
    /// </summary>
    public bool Traking {
      set { openTK_Body.TrakingFlag = value; }
      get { return openTK_Body.TrakingFlag; }
    }
    /// <summary>
    /// Write-only. Turning the universal camera off also calls the static
    /// OpenTK_Body.ResetUniversal, so it reaches state beyond this instance's renderer.
    /// </summary>
    public bool Universal {
      set { 
        openTK_Body.UniversalCamera = value;
        if (!value)
          OpenTK_Body.ResetUniversal();
      }
    }

    public bool Get_UniversalCamera() {
      return openTK_Body.UniversalCamera;
    }

    public int Get_NumPlayer() {
      return num_player;
    }

    /// <summary>
    /// The ToolPanel is loaded with the new source's settings before num_player changes, and
    /// comment audio is stopped. Calling with the current value only reassigns num_player.
    /// </summary>
    public void Change_NumPlayer(int new_num_player) {
      if (num_player != new_num_player) {
        Update_ToolPanel(new_num_player);
        try {
          if (audioComment != null) {
            audioComment.Play_Stop();
            audioComment = null;
            img_micPlay.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => {
              img_micPlay.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_White_.GetHbitmap(),
                         IntPtr.Zero,
                         Int32Rect.Empty,
                         BitmapSizeOptions.FromEmptyOptions());
            }));
          }
        } catch (Exception ex) {
          LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
        }
      }
      num_player = new_num_player;
    }

    public void Charge_universal_SphereList() {
      openTK_Body.Charge_universal_SpahereList();
    }

    public void Charge_private_SphereList() {
      openTK_Body.Charge_private_SpahereList();
    }

    public void ResetPrivateValue() {
      openTK_Body.ResetPrivate();
    }

    /// <summary>
    /// Ignored until the ToolPanel exists.
    /// </summary>
    public void Update_ProtractorTransparency(float value) {
      if(toolPanel!=null) {
        toolPanel.SetProtractorTransparency(value);
      }
    }

    /// <summary>
    /// Construtor: cria uma nova worpace para o modo selecionado para o player
    /// </summary>
    public WorkSpace_3DView(byte screen_number) {
      // The renderer is created before InitializeComponent so it can be hosted in glControl right
      // after the XAML tree exists.
      this.screen_number = screen_number;
      openTK_Body = new OpenTK_Body(screen_number, true, 0f, 0f);
      openTK_Body.infoCompare = true;
      openTK_Body.infoDisplay = true;
      // Angle changes made in the renderer are reported back and stored per source by
      // openTK_Body_sendChangeAngleValues.
      openTK_Body.sendChangeAngleValues += new OpenTK_Body.ChangeAngleValues(openTK_Body_sendChangeAngleValues);
      openTK_Body.sendUpdate_GLControl += OpenTK_Body_sendUpdate_GLControl;


      InitializeComponent();
      // With TAKCooperation enabled the second header column is given zero width and the button
      // row is collapsed.
      if( TAKCooperation.IsEnabled ) {
        grdHeader2.ColumnDefinitions[1].Width = new GridLength( 0 );
        grdButton.Visibility = Visibility.Collapsed;
      }
      glControl.Child = openTK_Body.glc;
      // DataContext is this page, so XAML bindings resolve against the notifying properties above.
      this.DataContext = this;
      // Goes through the FileName setter; audioComment is still null, so only PropertyChanged
      // fires.
      FileName = "LIVE";
      cm_bodyIDSelect = new BodyIDSelect_ContextMenu(screen_number, txtActiveBodyID);

      // The ToolPanel may be built here or in Page_Loaded, whichever comes first; the null check
      // keeps the event handlers from being attached twice.
      if (toolPanel == null) {
        toolPanel = new ToolPanel(MainWindow.myMainWindows, ToolPanel.ToolPanel_Type._3D, screen_number);
        toolPanel.sendBone_3DClick += toolPanel_sendBoneClick;
        toolPanel.sendGuideLineClick += toolPanel_sendGuideLineClick;
        toolPanel.sendKagamiClick += toolPanel_sendKagamiClick;
        toolPanel.sendMarkerClick += toolPanel_sendMarkerClick;
        toolPanel.sendDepth3DClick += toolPanel_sendDepth3DClick;
        toolPanel.sendFusionClick += toolPanel_sendFusionClick;
        toolPanel.sendProtractorClick += toolPanel_sendProtractorClick;
      }
    }

    /// <summary>
    /// Runs when the renderer asks for its control to be rehosted, for example after it replaces
    /// glc. Dispatcher.Invoke is synchronous, so the caller waits until the child is swapped.
    /// </summary>
    private void OpenTK_Body_sendUpdate_GLControl() {
      glControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
        glControl.Child = openTK_Body.glc;
      }));
    }

    /// <summary>
    /// Stores the angles in the slot for the current num_player; any other value drops them.
    /// </summary>
    private void openTK_Body_sendChangeAngleValues(ushort angleX, ushort angleY) {
      switch (num_player) {
        case 0:
          angleX_Live = angleX;
          angleY_Live = angleY;
          break;
        case 1:
          angleX_Play1 = angleX;
          angleY_Play1 = angleY;
          break;
        case 2:
          angleX_Play2 = angleX;
          angleY_Play2 = angleY;
          break;
      }
    }

    /// <summary>
    /// Returns {X, Y} for the current source, or {0, 0} when num_player is not 0, 1 or 2.
    /// </summary>
    public ushort[] GetAnglesValues() {
      ushort[] angles = new ushort[2] { 0, 0 };
      switch (num_player) {
        case 0:
          angles[0] = angleX_Live; angles[1] = angleY_Live;
          break;
        case 1:
          angles[0] = angleX_Play1; angles[1] = angleY_Play1;
          break;
        case 2:
          angles[0] = angleX_Play2; angles[1] = angleY_Play2;
          break;
      }
      return angles;
    }

    // Changement de visibilite du bouton PLAY audio du commmentaire
    public void Change_MicPlayIsVisible(bool isVisible) {
      // Hidden rather than Collapsed keeps the button's layout space. The visibility is only
      // written when it differs, so repeated calls from the frame loop are cheap.
      bt_micPlay.Dispatcher.Invoke(new Action(() => {
        Visibility visibleVar = isVisible ? Visibility.Visible : Visibility.Hidden;
        if (bt_micPlay.Visibility != visibleVar) {
          bt_micPlay.Visibility = visibleVar;
        }
      }));
    }

    // Changement de visibilite du bouton EDIT
    public void Change_EditIsVisible(bool isVisible) {
      // The null-conditional skips the call when the button does not exist yet.
      btEditComment?.Dispatcher.Invoke(new Action(() => {
        Visibility visibleVar = isVisible ? Visibility.Visible : Visibility.Hidden;
        if (btEditComment.Visibility != visibleVar) {
          btEditComment.Visibility = visibleVar;
        }
      }));
    }

    // Changement du nom du fichier
    public void Change_FileName(string newName) {
      FileName = newName;
    }

    // Iniciar o traking no frame atual
    public void JumpFrameTraking() {
      openTK_Body.JumpFrameTraking();
    }

    // Changement du commentaire
    public void Change_FileComment(string newName) {
      FileComment = newName;
    }

    // Changement du centre de reference
    public void Change3DDefaultCenter(OpenTK.Vector3 centerPoint, Microsoft.Kinect.Vector4 floorClipPlane) {
      // Rescales by 10 and replaces Y with the value from OpenTK_Body.Distant_Floor for the floor
      // plane. For example, a center of (0.2, 0.9, 2.0) becomes (2, f * 10, 20), where f is what
      // Distant_Floor returns.
      openTK_Body.currectReference_Point = new OpenTK.Vector3(centerPoint.X * 10, OpenTK_Body.Distant_Floor(centerPoint.X, centerPoint.Y, centerPoint.Z, floorClipPlane) * 10, centerPoint.Z * 10);
    }

    //被写体鏡処理
    public void Change_ActiveBodyID(short numActiveBody, ushort maxNumBody, BodyIDSelect_ContextMenu.SelectType selectedType) {
      // The bone toolbar button is enabled or disabled only when the selection changes and bodies
      // exist: -1 disables it, any other index enables it.
      if (openTK_Body.activeBody != numActiveBody && maxNumBody != 0) {
        if (numActiveBody == -1)
          toolPanel.ChangeEnabled_Bone(false);
        else
          toolPanel.ChangeEnabled_Bone(true);
      }
      // A negative index means no body is chosen. The label then shows the automatic-selection
      // wording for Distance or Center mode, or the no-selection resource text, in white.
      if (numActiveBody < 0) {//被写体鏡未選択
        if (selectedType == BodyIDSelect_ContextMenu.SelectType.Distance) {
          ActiveBodyID = "(" + Application.Current.TryFindResource("MenuDisplay_Bone_Auto_ID").ToString() + ")";
        } else if (selectedType == BodyIDSelect_ContextMenu.SelectType.Center) {
          ActiveBodyID = "(" + Application.Current.TryFindResource( "MenuDisplay_Bone_Auto_ID_Center" ).ToString()+ ")";
        } else {
          ActiveBodyID = Application.Current.TryFindResource("MenuDisplay_Bone_NoSelect").ToString();
        }
        
        txtActiveBodyID.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => {
          txtActiveBodyID.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        }));
        //プロパティ3Dソフトの左下の被写体鏡印
      } else {
        // For index 2 in Distance mode the label becomes "(<auto text>)ID3", since the index is
        // 0-based and shown 1-based. The text colour comes from PaintBody.BodyColors at that
        // index, so the index must be inside that array.
        if (selectedType == BodyIDSelect_ContextMenu.SelectType.Distance) {
          ActiveBodyID = "(" + Application.Current.TryFindResource("MenuDisplay_Bone_Auto_ID").ToString() + ")ID" + (numActiveBody + 1).ToString();
        } else if(selectedType == BodyIDSelect_ContextMenu.SelectType.Center) {
          ActiveBodyID = "(" + Application.Current.TryFindResource( "MenuDisplay_Bone_Auto_ID_Center" ).ToString() + ")ID" + (numActiveBody + 1).ToString();
        } else {
          ActiveBodyID = "ID" + (numActiveBody + 1).ToString();
        }
        
        txtActiveBodyID.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => {
          txtActiveBodyID.Foreground = new System.Windows.Media.SolidColorBrush(PaintBody.BodyColors[numActiveBody]);
        }));
        //プロパティ3Dソフトの左下の被写体鏡印
      }

      // The renderer's active body is set last; the check at the top compares against its previous
      // value.
      openTK_Body.activeBody = numActiveBody;
    }

    //3Dの内部フラッグの更新
    private void UpdateInternalFlag() {
      switch (num_player) {
        case 0:
          marker = marker_live;
          guideLine = guideLine_live;
          kagami = kagami_live;
          bone = bone_live;
          depth3D = depth3D_live;
          fusion = fusion_live;
          protractor = protractor_live;
          break;
        case 1:
          marker = marker_play1;
          guideLine = guideLine_play1;
          kagami = kagami_play1;
          bone = bone_play1;
          depth3D = depth3D_play1;
          fusion = fusion_play1;
          protractor = protractor_play1;
          break;
        case 2:
          marker = marker_play2;
          guideLine = guideLine_play2;
          kagami = kagami_play2;
          bone = bone_play2;
          depth3D = depth3D_play2;
          fusion = fusion_play2;
          protractor = protractor_play2;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Read-only views of each source's settings for outside code; only the LIVE guide line and
    /// kagami values can also be set from outside.
    /// </summary>
    public bool Marker_live { get { return marker_live; } }
    public bool Marker_play1 { get { return marker_play1; } }
    public bool Marker_play2 { get { return marker_play2; } }

    public byte Bone_live { get { return bone_live; } }
    public byte Bone_play1 { get { return bone_play1; } }
    public byte Bone_play2 { get { return bone_play2; } }

    public bool GuideLine_live { 
      get {
        return guideLine_live;
      }
      set {
        guideLine_live = value;
      }
    }
    public bool GuideLine_play1 { get { return guideLine_play1; } }
    public bool GuideLine_play2 { get { return guideLine_play2; } }

    public bool Kagami_live {
      get {
        return kagami_live;
      }
      set {
        kagami_live = value;
      }
    }
    public bool Kagami_play1 { get { return kagami_play1; } }
    public bool Kagami_play2 { get { return kagami_play2; } }

    public bool Protractor_live { get { return protractor_live; } }
    public bool Protractor_play1 { get { return protractor_play1; } }
    public bool Protractor_play2 { get { return protractor_play2; } }

    //MarkerFlagの変更
    public bool MarkerFlag_Live { get { return marker_live; } }
    public bool MarkerFlag_play1 { get { return marker_play1; } }
    public bool MarkerFlag_play2 { get { return marker_play2; } }


    public byte Depth3D_Live { get { return depth3D_live; } }
    public byte Depth3D_Play1 { get { return depth3D_play1; } }
    public byte Depth3D_Play2 { get { return depth3D_play2; } }

    public bool Fusion_Live { get { return fusion_live; } }

    public bool Fusion_Play1 { get { return fusion_play1; } }

    public bool Fusion_Play2 { get { return fusion_play2; } }

    /// <summary>
    /// Dropping a cached cloud makes the next Paint for that player build a new PointCloud, picking
    /// up current tables and bounds.
    /// </summary>
    public static void PointCloud_Play1_Clear() {
      pointCloud_Play1 = null;
    }

    public static void PointCloud_Play2_Clear() {
      pointCloud_Play2 = null;
    }

    // Affichage du 3D surface
    public void Paint(CoordinateMapper coordinateMapper, ushort numBody, FrameEdges clippedEdge,
               ImageSource colorCameraImg, ImageSource DepthImg, ImageSource IrImg,
               Microsoft.Kinect.Vector4 floorClipPlane, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
               Vector2[,] covarianceMatrix, List<HandState> listHandLeftState,
               List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations, HpgHough myMarker = null, KinectDrive.FrameDepth myFrameDepth = default, _2D_CoordinatePoints _2D_Points = null) {

      //情報じゃなくて画像処理の方法
      long numFrame = 0;
      // Stored as a byte, so a count above 255 would wrap.
      numMaxBody = (byte)numBody;

      PointCloud pointCloud_var = null;

      //default value
      int zMin = MainWindow.pointCloud_MinZ;
      int zMax = MainWindow.pointCloud_MaxZ;
      float delta = MainWindow.pointCloud_Widht / 2f / 1000f;
      float xMin = (MainWindow.pointCloud_Widht_Active) ? (-delta) : (-2000);
      float xMax = (MainWindow.pointCloud_Widht_Active) ? (delta) : (2000);
      float yMin = -2000;
      float yMax = 2000;
      // Update 3D surface flag
      UpdateInternalFlag();


      /* フラグ管理 */
      ushort angleX_var = 0;
      ushort angleY_var = 0;
      bool isDepthMappingError_Win1 = false;
      bool isDepthMappingError_Win2 = false;
      // Player sources get their frame number from the player control; LIVE uses -1.
      if (num_player == 1) {
        numFrame = WorkSapace_PlayerControl.NumFrameVideo1;

        //マッピングファイルが見つからなかったり、エラーで壊れていたりしていたら描画はしない
        if ((!DRABEVEL.File_Mapping.Check_ColorToDepthTableOpened(1) && !MainWindow.MyKinectDrive.Active())
        || (DRABEVEL.BodyFile.Check_DepthFile_Opened(1) == false)) {
          // If the depth file is not open, or the color-to-depth table is missing while no Kinect
          // is active, depth display is forced off and its button disabled. The error flag makes
          // the switch below drop this player's cloud.
          toolPanel.Depth3D = 0;
          depth3D = 0;
          depth3D_play1 = 0;
          toolPanel.ChangeEnabled_Depth3D(false);
          isDepthMappingError_Win1 = true;
        } else {
          toolPanel.ChangeEnabled_Depth3D(true);
        }
      } else if (num_player == 2) {
        numFrame = WorkSapace_PlayerControl.NumFrameVideo2;

        //マッピングファイルが見つからなかったり、エラーで壊れていたりしていたら描画はしない
        if ((!DRABEVEL.File_Mapping.Check_ColorToDepthTableOpened(2) && !MainWindow.MyKinectDrive.Active())
        || (DRABEVEL.BodyFile.Check_DepthFile_Opened(2) == false)) {
          toolPanel.Depth3D = 0;
          depth3D = 0;
          depth3D_play2 = 0;
          toolPanel.ChangeEnabled_Depth3D(false);
          isDepthMappingError_Win2 = true;
        } else {
          toolPanel.ChangeEnabled_Depth3D(true);
        }
      } else if (num_player == 0) { // LIVE
        numFrame = -1;
        toolPanel.ChangeEnabled_Depth3D(true);
      }

      // Trimming (depth3D 2) needs at least one body and a selected one. If the selected index is
      // not below numBody, the first body's joints are used instead.
      if (depth3D == 2 && numBody > 0 && openTK_Body.activeBody >= 0) {  // Trimming Area
        // The start values are outside any expected joint range so the first tracked joint
        // replaces them. If no joint is Tracked, they stay as they are and the box is inverted.
        float refDistanceMin = 1000;
        float refDistanceMax = 0;

        float refXMin = 2000;
        float refXMax = -2000;
        float refYMin = 2000;
        float refYMax = -2000;

        IReadOnlyDictionary<JointType, Joint> listOfjoints_byID;
        if ( openTK_Body.activeBody < numBody) {
          listOfjoints_byID = listOfjoints[openTK_Body.activeBody];
        } else {
          listOfjoints_byID = listOfjoints[0];
        }
        for (int i = 0; i < listOfjoints_byID.Count; i++) {
          // Only fully tracked joints widen the box; inferred or untracked joints are ignored.
          if (listOfjoints_byID.ElementAt(i).Value.TrackingState == TrackingState.Tracked) {
            if (listOfjoints_byID.ElementAt(i).Value.Position.Z < refDistanceMin) {
              refDistanceMin = listOfjoints_byID.ElementAt(i).Value.Position.Z;
            }
            if (listOfjoints_byID.ElementAt(i).Value.Position.Z > refDistanceMax) {
              refDistanceMax = listOfjoints_byID.ElementAt(i).Value.Position.Z;
            }
            if (listOfjoints_byID.ElementAt(i).Value.Position.X < refXMin) {
              refXMin = listOfjoints_byID.ElementAt(i).Value.Position.X;
            }
            if (listOfjoints_byID.ElementAt(i).Value.Position.X > refXMax) {
              refXMax = listOfjoints_byID.ElementAt(i).Value.Position.X;
            }

            if (listOfjoints_byID.ElementAt(i).Value.Position.Y < refYMin) {
              refYMin = listOfjoints_byID.ElementAt(i).Value.Position.Y;
            }
            if (listOfjoints_byID.ElementAt(i).Value.Position.Y > refYMax) {
              refYMax = listOfjoints_byID.ElementAt(i).Value.Position.Y;
            }
          }
        }

        // Converts metres to thousandths and pads the depth range by 170 in front and 50 behind.
        // For example, joints from Z 1.5 to 2.2 give zMin 1330 and zMax 2250.
        zMin = (int)(refDistanceMin / 0.001f) - 170;
        zMax = (int)(refDistanceMax / 0.001f) + 50;

        // X is padded by 0.1 and Y by 0.3 in metres. For example, X from -0.3 to 0.4 becomes -0.4
        // to 0.5.
        xMin = refXMin - 0.1f;
        xMax = refXMax + 0.1f;

        yMin = refYMin - 0.3f;
        yMax = refYMax + 0.3f;

      } 

      // Each source keeps its own cached cloud. It is created on first need, refreshed with the
      // frame, bounds and color image when depth display or PLY export for that source is on, and
      // discarded otherwise so it is rebuilt later.
      switch (num_player) {
        case 0:
          if( pointCloud_Live == null ) {
            // LIVE always uses the connected Kinect's depth-to-camera table and depth point array.
            pointCloud_Live = new PointCloud( PointCloud.SourceType.LIVE, myFrameDepth, MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable(),
              zMin, zMax, xMin, xMax, yMin, yMax );
          }
          if( depth3D != 0
            || WorkSpace_View_Menu.PLYExport_Live ) {
            pointCloud_Live.refresh( myFrameDepth, zMin, zMax, xMin, xMax, yMin, yMax, colorCameraImg, MainWindow.MyKinectDrive.depthPointArray );
          } else {
            pointCloud_Live = null;
          }
          pointCloud_var = pointCloud_Live;
          angleX_var = angleX_Live;
          angleY_var = angleY_Live;
          break;
        case 1:
          if (isDepthMappingError_Win1) {
            pointCloud_Play1 = null;
          } else {
            if (pointCloud_Play1 == null) {
              // Playback prefers the tables loaded from the player's mapping file and falls back
              // to the live Kinect mapper when none is loaded.
              if (DRABEVEL.File_Mapping.depthFrameToCameraSpaceTable1_play1 != null)
                pointCloud_Play1 = new PointCloud(PointCloud.SourceType.VIDEO1, myFrameDepth, DRABEVEL.File_Mapping.depthFrameToCameraSpaceTable1_play1,
                  zMin, zMax, xMin, xMax, yMin, yMax);
              else
                pointCloud_Play1 = new PointCloud( PointCloud.SourceType.VIDEO1, myFrameDepth, MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable(),
                  zMin, zMax, xMin, xMax, yMin, yMax );
            }
            if (depth3D != 0
              || WorkSpace_View_Menu.PLYExport_Play1) {
              if (DRABEVEL.File_Mapping.colorToDepthMappingArray_play1 != null)
                pointCloud_Play1.refresh(myFrameDepth, zMin, zMax, xMin, xMax, yMin, yMax, colorCameraImg, DRABEVEL.File_Mapping.colorToDepthMappingArray_play1);
              else
                pointCloud_Play1.refresh( myFrameDepth, zMin, zMax, xMin, xMax, yMin, yMax, colorCameraImg, MainWindow.MyKinectDrive.depthPointArray );
            } else {
              pointCloud_Play1 = null;
            }
          }
          pointCloud_var = pointCloud_Play1;
          angleX_var = angleX_Play1;
          angleY_var = angleY_Play1;
          break;
        case 2:
          if( isDepthMappingError_Win2 ) {
            pointCloud_Play2 = null;
          } else {
            if( pointCloud_Play2 == null ) {
              if( DRABEVEL.File_Mapping.depthFrameToCameraSpaceTable1_play2 != null )
                pointCloud_Play2 = new PointCloud( PointCloud.SourceType.VIDEO2, myFrameDepth, DRABEVEL.File_Mapping.depthFrameToCameraSpaceTable1_play2,
                  zMin, zMax, xMin, xMax, yMin, yMax );
              else
                pointCloud_Play2 = new PointCloud( PointCloud.SourceType.VIDEO2, myFrameDepth,
                  MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable(),
                  zMin, zMax, xMin, xMax, yMin, yMax );
            }
            if( depth3D != 0
            || WorkSpace_View_Menu.PLYExport_Play2 ) {
              if( DRABEVEL.File_Mapping.colorToDepthMappingArray_play2 != null )
                pointCloud_Play2.refresh( myFrameDepth, zMin, zMax, xMin, xMax, yMin, yMax, colorCameraImg, DRABEVEL.File_Mapping.colorToDepthMappingArray_play2 );
              else
                pointCloud_Play2.refresh( myFrameDepth, zMin, zMax, xMin, xMax, yMin, yMax, colorCameraImg, MainWindow.MyKinectDrive.depthPointArray );
            } else {
              pointCloud_Play2 = null;
            }
          }
          pointCloud_var = pointCloud_Play2;
          angleX_var = angleX_Play2;
          angleY_var = angleY_Play2;
          break;
      }
      // A cloud refreshed only for PLY export is still not drawn when depth is off, or when
      // trimming has no body to frame.
      if ((depth3D == 2 && (numBody == 0 || openTK_Body.activeBody < 0)) || depth3D == 0) {
        pointCloud_var = null;
      }

      // A selected set of 2D points moves the 3D reference center to their selected center on
      // every frame.
      if (_2D_Points != null) {
        if (_2D_Points.getNumberOf2DPoint() > 0) {
          Change3DDefaultCenter(_2D_Points.SelectedCenter, floorClipPlane);
        }
      }

      // && binds tighter than ||, so fusion is offered when either both players play and this view
      // shows a player, or any view plays while the Kinect is active. In training mode either case
      // also needs workSpace_playerControl1.
      if ((num_player == 1 || num_player == 2)
         && (WorkSpace.state_view1 == WorkSpace.State.PLAY && WorkSpace.state_view2 == WorkSpace.State.PLAY)
         && (WorkSpace.trainingMode == false || WorkSpace.workSpace_playerControl1 != null)
         || (WorkSpace.state_view1 == WorkSpace.State.PLAY || WorkSpace.state_view2 == WorkSpace.State.PLAY) && MainWindow.MyKinectDrive.Active()
         && (WorkSpace.trainingMode == false || WorkSpace.workSpace_playerControl1 != null)) { //融合表示
        // A playing file flagged as a 3D photo recording blocks fusion. In that case and when the
        // condition above fails, every fusion flag is cleared and the button collapsed, so fusion
        // cannot stay on.
        if (!(WorkSpace.state_view1 == WorkSpace.State.PLAY && WorkSpace.is3DPhotoRecordedFile_play1 == true)
          && !(WorkSpace.state_view2 == WorkSpace.State.PLAY && WorkSpace.is3DPhotoRecordedFile_play2 == true)) {
          toolPanel.ChangeVisibility_Fusion(Visibility.Visible);
        } else {
          fusion = false;
          fusion_live = false;
          fusion_play1 = false;
          fusion_play2 = false;
          toolPanel.Fusion = fusion;
          toolPanel.ChangeVisibility_Fusion(Visibility.Collapsed);
        }
      } else {
        fusion = false;
        fusion_live = false;
        fusion_play1 = false;
        fusion_play2 = false;
        toolPanel.Fusion = fusion;
        toolPanel.ChangeVisibility_Fusion(Visibility.Collapsed);
      }

      // Any pending print or sub-screen image request for this screen asks the renderer to capture
      // during the Paint below.
      if (screen_number == 1) {
        if (PrintDialog.GetCurrent3DImage_Flag1 || PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetBack3DImage_Flag1 ||
          PrintDialog.GetRight3DImage_Flag1 || PrintDialog.GetLeft3DImage_Flag1 || PrintDialog.GetTop3DImage_Flag1 ||
          PrintDialog.GetBottom3DImage_Flag1 || WorkSpace.FlagGetImage_SubScreen1) {
          openTK_Body.screenshot_flag = true;
        }
      } else {
        if (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetBack3DImage_Flag2 ||
          PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetLeft3DImage_Flag2 || PrintDialog.GetTop3DImage_Flag2 ||
          PrintDialog.GetBottom3DImage_Flag2 || WorkSpace.FlagGetImage_SubScreen2) {
          openTK_Body.screenshot_flag = true;
        }
      }

      // Rendering runs synchronously on the main window's dispatcher; because Invoke waits,
      // screenshot_image is ready when the saving code below runs.
      MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => {
        openTK_Body.Paint(numBody, floorClipPlane, listOfjoints, covarianceMatrix, listHandLeftState,
                          listHandRightState, listJointOrientations, angleX_var, angleY_var, guideLine,
                          marker, kagami, bone, depth3D, fusion, numFrame, myMarker, _2D_Points, pointCloud_var);
      }));
      //保存

      try {
        // Each pending request gets a frozen clone of the capture, so the image can be read from
        // other threads and later renders do not change it. The request flag is then cleared so it
        // is served once. Any exception in this block is logged at debug level and the remaining
        // requests stay pending.
        if (screen_number == 1) {
          //サビ画像保存
          if (WorkSpace.FlagGetImage_SubScreen1) {
            if (openTK_Body.screenshot_image != null) {
              WorkSpace.image_SubScreen1 = openTK_Body.screenshot_image.Clone();
              WorkSpace.image_SubScreen1.Freeze();
            } else {
              WorkSpace.image_SubScreen1 = null;
            }
            WorkSpace.FlagGetImage_SubScreen1 = false;
          }
          //プリンタ画像保存
          if (PrintDialog.GetCurrent3DImage_Flag1) { PrintDialog.Current3DImage = openTK_Body.screenshot_image.Clone(); PrintDialog.Current3DImage.Freeze(); PrintDialog.GetCurrent3DImage_Flag1 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetFront3DImage_Flag1) { PrintDialog.Front3DImage = openTK_Body.screenshot_image.Clone(); PrintDialog.Front3DImage.Freeze(); PrintDialog.GetFront3DImage_Flag1 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetBack3DImage_Flag1) { PrintDialog.Back3DImage = openTK_Body.screenshot_image.Clone(); PrintDialog.Back3DImage.Freeze(); PrintDialog.GetBack3DImage_Flag1 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetRight3DImage_Flag1) { PrintDialog.Right3DImage = openTK_Body.screenshot_image.Clone(); PrintDialog.Right3DImage.Freeze(); PrintDialog.GetRight3DImage_Flag1 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetLeft3DImage_Flag1) { PrintDialog.Left3DImage = openTK_Body.screenshot_image.Clone(); PrintDialog.Left3DImage.Freeze(); PrintDialog.GetLeft3DImage_Flag1 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetTop3DImage_Flag1) { PrintDialog.Top3DImage = openTK_Body.screenshot_image.Clone(); PrintDialog.Top3DImage.Freeze(); PrintDialog.GetTop3DImage_Flag1 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetBottom3DImage_Flag1) { PrintDialog.Bottom3DImage = openTK_Body.screenshot_image.Clone(); PrintDialog.Bottom3DImage.Freeze(); PrintDialog.GetBottom3DImage_Flag1 = false; PrintDialog.GetImage_Flag = false; }
        } else {
          //サビ画像保存
          if (WorkSpace.FlagGetImage_SubScreen2) {
            if (openTK_Body.screenshot_image != null) {
              WorkSpace.image_SubScreen2 = openTK_Body.screenshot_image.Clone();
              WorkSpace.image_SubScreen2.Freeze();
            } else {
              WorkSpace.image_SubScreen2 = null;
            }
            WorkSpace.FlagGetImage_SubScreen2 = false;
          }
          //プリンタ画像保存
          if (PrintDialog.GetCurrent3DImage_Flag2) { PrintDialog.Current3DImage2 = openTK_Body.screenshot_image.Clone(); PrintDialog.Current3DImage2.Freeze(); PrintDialog.GetCurrent3DImage_Flag2 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetFront3DImage_Flag2) { PrintDialog.Front3DImage2 = openTK_Body.screenshot_image.Clone(); PrintDialog.Front3DImage2.Freeze(); PrintDialog.GetFront3DImage_Flag2 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetBack3DImage_Flag2) { PrintDialog.Back3DImage2 = openTK_Body.screenshot_image.Clone(); PrintDialog.Back3DImage2.Freeze(); PrintDialog.GetBack3DImage_Flag2 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetRight3DImage_Flag2) { PrintDialog.Right3DImage2 = openTK_Body.screenshot_image.Clone(); PrintDialog.Right3DImage2.Freeze(); PrintDialog.GetRight3DImage_Flag2 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetLeft3DImage_Flag2) { PrintDialog.Left3DImage2 = openTK_Body.screenshot_image.Clone(); PrintDialog.Left3DImage2.Freeze(); PrintDialog.GetLeft3DImage_Flag2 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetTop3DImage_Flag2) { PrintDialog.Top3DImage2 = openTK_Body.screenshot_image.Clone(); PrintDialog.Top3DImage2.Freeze(); PrintDialog.GetTop3DImage_Flag2 = false; PrintDialog.GetImage_Flag = false; }
          if (PrintDialog.GetBottom3DImage_Flag2) { PrintDialog.Bottom3DImage2 = openTK_Body.screenshot_image.Clone(); PrintDialog.Bottom3DImage2.Freeze(); PrintDialog.GetBottom3DImage_Flag2 = false; PrintDialog.GetImage_Flag = false; }
        }
      } catch( Exception ex ) {
        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
      }
    }

    // Effacer le 3D surface
    public void ClearScreen() {
      // Clears both the 3D view and the sub-screen image for this screen number.
      openTK_Body.ClearScreen();
      SubScreen_Helper.ClearImage(screen_number);
    }

    // Changer d'angle 
    public void ChangeAngle(ushort angleX, ushort angleY) {
      // Sets the renderer's angles, records them for the current source as if the renderer had
      // reported them, and refreshes the direction display.
      openTK_Body.AngleX = angleX;
      openTK_Body.AngleY = angleY;
      openTK_Body_sendChangeAngleValues(angleX, angleY);
      openTK_Body.ForceUpdateHud(angleX, angleY);
    }

    /// <summary>
    /// The ToolPanel is a separate window, so leaving the page hides it and its protractor instead
    /// of closing it; comment audio is stopped too.
    /// </summary>
    private void Page_Unloaded(object sender, RoutedEventArgs e) {
      try {
        if (toolPanel != null) {
          toolPanel.Protrator_Hide();
          toolPanel.Visibility = Visibility.Hidden;
        }
        if (audioComment != null) {
          audioComment.Play_Stop();
          audioComment = null;
          img_micPlay.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => {
            img_micPlay.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_White_.GetHbitmap(),
                       IntPtr.Zero,
                       Int32Rect.Empty,
                       BitmapSizeOptions.FromEmptyOptions());
          }));
        }
      } catch( Exception ex ) {
        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
      }
    }

    /// <summary>
    /// WorkSpace keeps one shared comment drop-down, so any open one is closed before a new one
    /// opens. The new one is placed at the comment box's screen position. Its height is the window
    /// height minus 4/7 of it, for example 300 for a 700-pixel window.
    /// </summary>
    private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
      if (WorkSpace.commentPullDawn != null) {
        WorkSpace.commentPullDawn.Close();
      }
      WorkSpace.commentPullDawn = new CommentPullDawn(FileComment);
      WorkSpace.commentPullDawn.Owner = MainWindow.myMainWindows;
      WorkSpace.commentPullDawn.Height = MainWindow.myMainWindows.ActualHeight - MainWindow.myMainWindows.ActualHeight / 7 * 4;
      WorkSpace.commentPullDawn.Width = middleGrid.ActualWidth;
      Point location = vbFileComment.PointToScreen(new Point(0, 0));
      WorkSpace.commentPullDawn.Top = location.Y;
      WorkSpace.commentPullDawn.Left = location.X;
      WorkSpace.commentPullDawn.WindowStartupLocation = WindowStartupLocation.Manual;
      WorkSpace.commentPullDawn.Closed += new EventHandler(CommentPullDawn_Closed);
      WorkSpace.commentPullDawn.Show();
    }

    /// <summary>
    /// Clearing the shared reference on close lets the next click create a fresh drop-down.
    /// </summary>
    private void CommentPullDawn_Closed(object sender, EventArgs e) {
      WorkSpace.commentPullDawn = null;
    }

    /// <summary>
    /// Closes the drop-down and stops comment audio first. While a view plays and this page shows a
    /// file, a modal CommentEdit opens unless one is already open for this screen. Otherwise a
    /// modal CommentLive opens.
    /// </summary>
    private void EditButton_Click(object sender, RoutedEventArgs e) {
      if (WorkSpace.commentPullDawn != null) {
        WorkSpace.commentPullDawn.Close();
      }
      if (audioComment != null) {
        audioComment.Play_Stop();
        audioComment = null;
        img_micPlay.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => {
          img_micPlay.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_White_.GetHbitmap(),
                     IntPtr.Zero,
                     Int32Rect.Empty,
                     BitmapSizeOptions.FromEmptyOptions());
        }));
      }
      if ((WorkSpace.state_view1 == WorkSpace.State.PLAY) || (WorkSpace.state_view2 == WorkSpace.State.PLAY)) {
        if (FileName != "LIVE") {//再生時
          if ((screen_number == 1 && CommentEdit.IsOpen_Win1) || (screen_number == 2 && CommentEdit.IsOpen_Win2)) {
            return;
          }

          CommentEdit newWindow;
          //コメント変更権限の無効
          if (num_player == 1) {
            // Player 1 edits the file opened in menu 1; any other num_player uses menu 2.
            newWindow = new CommentEdit(_fileComment, WorkSpace.workSpace_View_Menu1.fileOpenName, screen_number);
          } else {
            newWindow = new CommentEdit( _fileComment, WorkSpace.workSpace_View_Menu2.fileOpenName, screen_number);
          }

          // Height is the window height minus 2/7 of it, for example 500 for a 700-pixel window,
          // anchored at the comment box.
          newWindow.Height = MainWindow.myMainWindows.ActualHeight - MainWindow.myMainWindows.ActualHeight / 7 * 2;
          newWindow.Width = middleGrid.ActualWidth;
          Point location = vbFileComment.PointToScreen(new Point(0, 0));
          newWindow.Top = location.Y;
          newWindow.Left = location.X;
          newWindow.WindowStartupLocation = WindowStartupLocation.Manual;
          //イベント接続
          newWindow.sendUpdateComment += new CommentEdit.UpdateComment(commentEdit_Window_sendUpdateComment);
          //モーダルで開く
          newWindow.Owner = MainWindow.myMainWindows;
          newWindow.ShowDialog();
          // Returning here keeps the LIVE dialog below from also opening after the file dialog
          // closes.
          return;
        }
      }
      //LIVE時
      if (!CommentLive.IsOpen) {
        CommentLive newWindow = new CommentLive(FileComment);
        newWindow.Height = MainWindow.myMainWindows.ActualHeight / 2;
        newWindow.Width = MainWindow.myMainWindows.ActualWidth / 2;
        Point location = MainWindow.myMainWindows.PointToScreen(new Point(0, 0));
        newWindow.Top = location.Y + newWindow.Height / 2;
        newWindow.Left = location.X + newWindow.Width / 2;
        newWindow.WindowStartupLocation = WindowStartupLocation.Manual;
        //イベント接続
        newWindow.sendUpdateComment += new CommentLive.UpdateComment(commentWindow_sendUpdateComment);
        //モーダルで開く
        newWindow.Owner = MainWindow.myMainWindows;
        newWindow.ShowDialog();
      }
    }
    /// <summary>
    /// Live comments raise the event with a null file name; file comments below pass the current
    /// file name.
    /// </summary>
    private void commentWindow_sendUpdateComment(string newComment) {
      FileComment = newComment;
      //イベントContent_WorkSpace用
      sendUpdateCommentFile(newComment, null);
    }
    private void commentEdit_Window_sendUpdateComment(string newComment) {
      FileComment = newComment;
      //イベントContent_WorkSpace用
      sendUpdateCommentFile(newComment, _fileName);
    }
    //DTW関連の実行文
    //引数なしの場合・・・Clear
    public void CompareTemplate(string joint1 = null, string joint2 = null) {
      openTK_Body.ChargeCorrectValue();
      openTK_Body.MenuClearCompare();
      if (joint1 != null) {
        openTK_Body.MenuCompare(joint1);
      }
      if (joint2 != null) {
        openTK_Body.MenuCompare(joint2);
      }
    }

    //軸処理の実行文
    //引数なしの場合・・・Clear
    public void SelectTemplate(List<string> selectJoints) {
      openTK_Body.ChargeCorrectValue();
      openTK_Body.MenuClearSelect();
      for (int i = 0; i < selectJoints.Count && i < 3; i++) {
        openTK_Body.MenuSelect(selectJoints[i]);
      }
    }

    //トラッキングの実行文
    //引数なしの場合・・・Clear
    public void TrakingTemplate(List<string> trakingJoints) {
      openTK_Body.ChargeCorrectValue();

      openTK_Body.MenuClearTraking();
      for (int i = 0; i < trakingJoints.Count; i++) {
        openTK_Body.MenuTraking(trakingJoints[i]);
      }
    }

    /// <summary>
    /// An empty string clears every tracked joint instead of removing one.
    /// </summary>
    public void DelTraking(string joint) {
      if (joint == "") {
        openTK_Body.ChargeCorrectValue();
        openTK_Body.MenuClearTraking();
      } else {
        openTK_Body.ChargeCorrectValue();
        openTK_Body.MenuUntraking(joint);
      }
    }

    /// <summary>
    /// As in DelTraking, an empty string clears all tracking rather than adding a joint.
    /// </summary>
    public void AddTraking(string joint) {
      if (joint == "") {
        openTK_Body.ChargeCorrectValue();
        openTK_Body.MenuClearTraking();
      } else {
        openTK_Body.ChargeCorrectValue();
        openTK_Body.MenuTraking(joint);
      }
    }

    /// <summary>
    /// An empty joint name does nothing, not even the correction reload.
    /// </summary>
    public void TrakingSpeedTraking_Change(string joint, bool state) {
      if (joint != "") {
        openTK_Body.ChargeCorrectValue();
        openTK_Body.TrakingSpeedTraking_Change(joint, state);
      }
    }
    public void TrakingDesactivate(string joint) {
      if (joint != "") {
        openTK_Body.ChargeCorrectValue();
        openTK_Body.TrakingDesactivate(joint);
      }
    }

    public void TrakingAreaTraking_Change(string joint, bool state) {
      if (joint != "") {
        openTK_Body.ChargeCorrectValue();
        openTK_Body.TrakingAreaTraking_Change(joint, state);
      }
    }

    /// <summary>
    /// Index -1 clears all tracking; any other index is passed on as a marker index.
    /// </summary>
    public void AddMarkerTraking(int index) {
      if (index == -1) {
        openTK_Body.ChargeCorrectValue();
        openTK_Body.MenuClearTraking();
      } else {
        openTK_Body.ChargeCorrectValue();
        openTK_Body.MenuMarkerTraking(index);
      }
    }

    //基本面の角度モードの実行文
    //引数なしの場合・・・Clear
    public void BasicFrontPlaneAngleTemplate(List<string> listJoints) {
      openTK_Body.ChargeCorrectValue();
      openTK_Body.MenuClearAxis();
      for (int i = 0; i < listJoints.Count; i++) {
        openTK_Body.Bone_MenuBasicPlaneAngle_Front(listJoints[i]);
      }
    }

    //基本面の角度モードの実行文
    public void BasicHorizontalPlaneAngleTemplate(List<string> listJoints) {
      openTK_Body.ChargeCorrectValue();
      for (int i = 0; i < listJoints.Count; i++) {
        openTK_Body.Bone_MenuBasicPlaneAngle_Horizontal(listJoints[i]);
      }
    }

    //基本面の角度モードの実行文
    public void BasicSagitalPlaneAngleTemplate(List<string> listJoints) {
      openTK_Body.ChargeCorrectValue();
      for (int i = 0; i < listJoints.Count; i++) {
        openTK_Body.Bone_MenuBasicPlaneAngle_Sagittal(listJoints[i]);
      }
    }

    /// <summary>
    /// Opens the body-selection menu created in the constructor for this screen.
    /// </summary>
    private void txtActiveBodyID_MouseDown(object sender, MouseButtonEventArgs e) {
      cm_bodyIDSelect.Show();
    }

    /// <summary>
    /// Builds the ToolPanel if the constructor did not, places it at the bottom-left corner of
    /// video_grid and loads the current source's settings. It is shown unless WorkSpace suppresses
    /// it; an already activated panel is only made visible again when no QR code is in use.
    /// </summary>
    private void Page_Loaded(object sender, RoutedEventArgs e) {
      if (toolPanel == null) {
        toolPanel = new ToolPanel(MainWindow.myMainWindows, ToolPanel.ToolPanel_Type._3D, screen_number);
        toolPanel.sendBone_3DClick += toolPanel_sendBoneClick;
        toolPanel.sendGuideLineClick += toolPanel_sendGuideLineClick;
        toolPanel.sendKagamiClick += toolPanel_sendKagamiClick;
        toolPanel.sendMarkerClick += toolPanel_sendMarkerClick;
        toolPanel.sendDepth3DClick += toolPanel_sendDepth3DClick;
        toolPanel.sendFusionClick += toolPanel_sendFusionClick;
        toolPanel.sendProtractorClick += toolPanel_sendProtractorClick;
      }

      Point location = video_grid.PointToScreen(new Point(0, 0));
      toolPanel.Top = location.Y + video_grid.ActualHeight - toolPanel.Height;
      toolPanel.Left = location.X;
      Update_ToolPanel(num_player);
      if( !WorkSpace.NotShow_ToolPanel ) {
        if( !toolPanel.ShowActivated ) {
          toolPanel.Show();
        } else {
          if( !MainWindow.QRCode_Used ) {
            toolPanel.Visibility = Visibility.Visible;
          }
        }
      }
    }

    /// <summary>
    /// Pushes one source's stored settings into the ToolPanel without changing num_player;
    /// Change_NumPlayer calls it with the new number before switching.
    /// </summary>
    private void Update_ToolPanel(int numPlayer) {
      switch (numPlayer) {
        case 0:
          if (toolPanel != null) {
            toolPanel.Bone_3D = bone_live;
            toolPanel.Guide_Line = guideLine_live;
            toolPanel.Marker = marker_live;
            toolPanel.Kagami = kagami_live;
            toolPanel.Depth3D = depth3D_live;
            toolPanel.Fusion = fusion_live;
            toolPanel.Protractor = protractor_live;
          }
          break;

        case 1:
          if (toolPanel != null) {
            toolPanel.Bone_3D = bone_play1;
            toolPanel.Guide_Line = guideLine_play1;
            toolPanel.Marker = marker_play1;
            toolPanel.Kagami = kagami_play1;
            toolPanel.Depth3D = depth3D_play1;
            toolPanel.Fusion = fusion_play1;
            toolPanel.Protractor = protractor_play1;
          }
          break;

        case 2:
          if (toolPanel != null) {
            toolPanel.Bone_3D = bone_play2;
            toolPanel.Guide_Line = guideLine_play2;
            toolPanel.Marker = marker_play2;
            toolPanel.Kagami = kagami_play2;
            toolPanel.Depth3D = depth3D_play2;
            toolPanel.Fusion = fusion_play2;
            toolPanel.Protractor = protractor_play2;
          }
          break;
      }
    }

    /// <summary>
    /// Reloads a source's settings from a saved ToolBarStateXml, or from defaults when it is null.
    /// Fusion always starts off, and the ToolPanel is updated only if that source is currently
    /// shown.
    /// </summary>
    public void Reset_ToolPanel(int numPlayerVar, ToolBarStateXml tool_bar_stateXml = null) {
      switch (numPlayerVar) {
        case 0:
          guideLine_live = (tool_bar_stateXml == null) ? MainWindow.Grid3DOnOff : tool_bar_stateXml.P3D_Guide_line;
          marker_live = (tool_bar_stateXml == null) ? false : tool_bar_stateXml.P3D_Marker;
          // Turning on the LIVE marker also sets the global marker mode; it is never turned off
          // here.
          if (marker_live)
            MainWindow.Marker_modo = true;
          kagami_live = (tool_bar_stateXml == null) ? MainWindow.MirrorModoOnOff : tool_bar_stateXml.P3D_Kagami;
          depth3D_live = (tool_bar_stateXml == null) ? Convert.ToByte(0) : tool_bar_stateXml.P3DDepth3D;
          bone_live = (tool_bar_stateXml == null) ? Convert.ToByte(1) : tool_bar_stateXml.P3D_Bone;
          protractor_live = (tool_bar_stateXml == null) ? false : tool_bar_stateXml.P3D_Protractor;
          fusion_live = false;

          if (num_player == numPlayerVar)
            Update_ToolPanel(0);
          break;

        case 1:
          guideLine_play1 = (tool_bar_stateXml == null) ? MainWindow.Grid3DOnOff : tool_bar_stateXml.P3D_Guide_line;
          marker_play1 = (tool_bar_stateXml == null) ? false : tool_bar_stateXml.P3D_Marker;
          bone_play1 = (tool_bar_stateXml == null) ? Convert.ToByte(1) : tool_bar_stateXml.P3D_Bone;
          kagami_play1 = (tool_bar_stateXml == null) ? MainWindow.MirrorModoOnOff : tool_bar_stateXml.P3D_Kagami;
          //保存データ
          if (WorkSpace.playFileComment1.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0) {
            depth3D_play1 = 2;
          } else {
            depth3D_play1 = (tool_bar_stateXml == null) ? Convert.ToByte(0) : tool_bar_stateXml.P3DDepth3D;
          }
          protractor_play1 = (tool_bar_stateXml == null) ? false : tool_bar_stateXml.P3D_Protractor;
          fusion_play1 = false;

          if (num_player == numPlayerVar)
            Update_ToolPanel(1);
          break;

        case 2:
          guideLine_play2 = (tool_bar_stateXml == null) ? MainWindow.Grid3DOnOff : tool_bar_stateXml.P3D_Guide_line;
          marker_play2 = (tool_bar_stateXml == null) ? false : tool_bar_stateXml.P3D_Marker;
          kagami_play2 = (tool_bar_stateXml == null) ? MainWindow.MirrorModoOnOff : tool_bar_stateXml.P3D_Kagami;
          bone_play2 = (tool_bar_stateXml == null) ? Convert.ToByte(1) : tool_bar_stateXml.P3D_Bone;
          //保存データ
          if (WorkSpace.playFileComment2.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0) {
            depth3D_play2 = 2;
          } else {
            depth3D_play2 = (tool_bar_stateXml == null) ? Convert.ToByte(0) : tool_bar_stateXml.P3DDepth3D;
          }
          protractor_play2 = (tool_bar_stateXml == null) ? false : tool_bar_stateXml.P3D_Protractor;
          fusion_play2 = false;

          if (num_player == numPlayerVar)
            Update_ToolPanel(2);
          break;
      }
    }

    /// <summary>
    /// ToolPanel callbacks: each writes the clicked value into the current source's set. Paint's
    /// UpdateInternalFlag picks it up on the next frame.
    /// </summary>
    private void toolPanel_sendDepth3DClick(byte value) {
      switch (num_player) {
        case 0:
          depth3D_live = value;
          break;

        case 1:
          depth3D_play1 = value;
          break;
        case 2:
          depth3D_play2 = value;
          break;
        default:
          break;
      }
    }

    private void toolPanel_sendBoneClick(byte value) {
      switch (num_player) {
        case 0:
          bone_live = value;
          break;

        case 1:
          bone_play1 = value;
          break;
        case 2:
          bone_play2 = value;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Only the LIVE marker also drives the global MainWindow.Marker_modo.
    /// </summary>
    private void toolPanel_sendMarkerClick(bool value) {
      switch (num_player) {
        case 0:
          marker_live = value;
          MainWindow.Marker_modo = value;
          break;

        case 1:
          marker_play1 = value;
          break;
        case 2:
          marker_play2 = value;
          break;
        default:
          break;
      }
    }

    private void toolPanel_sendKagamiClick(bool value) {
      switch (num_player) {
        case 0:
          kagami_live = value;
          break;

        case 1:
          kagami_play1 = value;
          break;
        case 2:
          kagami_play2 = value;
          break;
        default:
          break;
      }
    }

    private void toolPanel_sendProtractorClick(bool value) {
      switch (num_player) {
        case 0:
          protractor_live = value;
          break;

        case 1:
          protractor_play1 = value;
          break;

        case 2:
          protractor_play2 = value;
          break;

        default:
          break;
      }
    }

    private void toolPanel_sendGuideLineClick(bool value) {
      switch (num_player) {
        case 0:
          guideLine_live = value;
          break;

        case 1:
          guideLine_play1 = value;
          break;
        case 2:
          guideLine_play2 = value;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// The global fusion mode is set before the switch, so it changes even when num_player is not
    /// 0, 1 or 2.
    /// </summary>
    private void toolPanel_sendFusionClick(bool value) {
      MainWindow.Fusion_Modo = value;
      switch (num_player) {
        case 0:
          fusion_live = value;
          break;

        case 1:
          fusion_play1 = value;
          break;

        case 2:
          fusion_play2 = value;
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// True once the ToolPanel exists, whether or not it is visible.
    /// </summary>
    public bool IsToolPanelActive {
      get {
        if(toolPanel!=null) {
          return true;
        } else {
          return false;
        }
      }
    }

    /// <summary>
    /// Programmatic selection: updates the source's copy and the working field together, so the
    /// change shows before the next UpdateInternalFlag, then mirrors it on the ToolPanel. Nothing
    /// happens while the ToolPanel is missing.
    /// </summary>
    public void ToolPanel_depth3DSelect(byte value) {
      if (toolPanel == null)
        return;
      if (num_player == 0) {
        depth3D_live = depth3D = value;
      } else if (num_player == 1) {
        depth3D_play1 = depth3D = value;
      } else if (num_player == 2) {
        depth3D_play2 = depth3D = value;
      }

      toolPanel.Depth3D = value;
    }

    /// <summary>
    /// Steps depth3D through 0, 1, 2 and back to 0 for the current source. The stored value is
    /// changed here even if the ToolPanel is missing and the select call returns early.
    /// </summary>
    public void ToolPanel_depth3DSelect_Switch() {
      if (num_player == 0) {
        if (depth3D_live < 2) {
          depth3D_live++;
        } else {
          depth3D_live = 0;
        }
        ToolPanel_depth3DSelect(depth3D_live);
      } else if (num_player == 1) {
        if (depth3D_play1 < 2) {
          depth3D_play1++;
        } else {
          depth3D_play1 = 0;
        }
        ToolPanel_depth3DSelect(depth3D_play1);
      } else if (num_player == 2) {
        if (depth3D_play2 < 2) {
          depth3D_play2++;
        } else {
          depth3D_play2 = 0;
        }
        ToolPanel_depth3DSelect(depth3D_play2);
      }
    }

    public void ToolPanel_KagamiSelect(bool isSelected) {
      if (toolPanel == null)
        return;
      if (num_player == 0) {
        kagami_live = kagami = isSelected;
      } else if (num_player == 1) {
        kagami_play1 = kagami = isSelected;
      } else if (num_player == 2) {
        kagami_play2 = kagami = isSelected;
      }

      toolPanel.Kagami = isSelected;
    }

    /// <summary>
    /// The toggle methods invert the current source's value and apply it through the matching
    /// select method.
    /// </summary>
    public void ToolPanel_KagamiSelect_Switch() {
      if (num_player == 0) {
        ToolPanel_KagamiSelect(!kagami_live);
      } else if (num_player == 1) {
        ToolPanel_KagamiSelect(!kagami_play1);
      } else if (num_player == 2) {
        ToolPanel_KagamiSelect(!kagami_play2);
      }
    }

    public void ToolPanel_GuideLineSelect(bool isSelected) {
      if (toolPanel == null)
        return;
      if (num_player == 0) {
        guideLine_live = guideLine = isSelected;
      } else if (num_player == 1) {
        guideLine_play1 = guideLine = isSelected;
      } else if (num_player == 2) {
        guideLine_play2 = guideLine = isSelected;
      }

      toolPanel.Guide_Line = isSelected;
    }

    public void ToolPanel_GuideLineSelect_Switch() {
      if (num_player == 0) {
        ToolPanel_GuideLineSelect(!guideLine_live);
      } else if (num_player == 1) {
        ToolPanel_GuideLineSelect(!guideLine_play1);
      } else if (num_player == 2) {
        ToolPanel_GuideLineSelect(!guideLine_play2);
      }
    }

    public void ToolPanel_ProtractorSelect(bool isSelected) {
      if (toolPanel == null)
        return;
      if (num_player == 0) {
        protractor_live = protractor = isSelected;
      } else if (num_player == 1) {
        protractor_play1 = protractor = isSelected;
      } else if (num_player == 2) {
        protractor_play2 = protractor = isSelected;
      }

      toolPanel.Protractor = isSelected;
    }

    public void ToolPanel_ProtractorSelect_Switch() {
      if (num_player == 0) {
        ToolPanel_ProtractorSelect(!protractor_live);
      } else if (num_player == 1) {
        ToolPanel_ProtractorSelect(!protractor_play1);
      } else if( num_player == 2 ) {
        ToolPanel_ProtractorSelect( !protractor_play2 );
      }
    }

    public void ToolPanel_MarkerSelect(bool isSelected) {
      if (toolPanel == null)
        return;
      if (num_player == 0) {
        marker_live = marker = isSelected;
      } else if (num_player == 1) {
        marker_play1 = marker = isSelected;
      } else if (num_player == 2) {
        marker_play2 = marker = isSelected;
      }

      toolPanel.Marker = isSelected;
    }

    public void ToolPanel_MarkerSelect_Switch() {
      if (num_player == 0) {
        ToolPanel_MarkerSelect(!marker_live);
      } else if (num_player == 1) {
        ToolPanel_MarkerSelect(!marker_play1);
      } else if (num_player == 2) {
        ToolPanel_MarkerSelect(!marker_play2);
      }
    }

    public void ToolPanel_BoneSelect(byte isSelected) {
      if (toolPanel == null)
        return;
      if (num_player == 0) {
        bone_live = bone = isSelected;
      } else if (num_player == 1) {
        bone_play1 = bone = isSelected;
      } else if( num_player == 2 ) {
        bone_play2 = bone = isSelected;
      }

      toolPanel.Bone_3D = isSelected;
    }

    /// <summary>
    /// Steps bone through 1, 2, 3 and back to 1 for the current source.
    /// </summary>
    public void ToolPanel_BoneSelect_Switch() {
      if (num_player == 0) {
        if (bone_live < 3) {
          bone_live++;
        } else {
          bone_live = 1;
        }
        ToolPanel_BoneSelect(bone_live);
      } else if (num_player == 1) {
        if (bone_play1 < 3) {
          bone_play1++;
        } else {
          bone_play1 = 1;
        }
        ToolPanel_BoneSelect(bone_play1);
      } else if( num_player == 2 ) {
        if( bone_play2 < 3 ) {
          bone_play2++;
        } else {
          bone_play2 = 1;
        }
        ToolPanel_BoneSelect( bone_play2 );
      }
    }

    public void ToolPanel_FusionSelect(bool isSelected) {
      if (toolPanel == null)
        return;
      if (num_player == 0) {
        fusion_live = fusion = isSelected;
      } else if (num_player == 1) {
        fusion_play1 = fusion = isSelected;
      } else if (num_player == 2) {
        fusion_play2 = fusion = isSelected;
      }

      toolPanel.Fusion = isSelected;
      // Keeps the global fusion mode in step with the selection, writing it only when it differs.
      if(MainWindow.Fusion_Modo != isSelected) {
        MainWindow.Fusion_Modo = isSelected;
      }
    }

    public void ToolPanel_FusionSelect_Switch() {
      if (num_player == 0) {
        ToolPanel_FusionSelect(!fusion_live);
      } else if (num_player == 1) {
        ToolPanel_FusionSelect(!fusion_play1);
      } else if (num_player == 2) {
        ToolPanel_FusionSelect(!fusion_play2);
      }
    }

    //3D Point View切り替え
    public void Change3DPointView_Switch() {
      // Hands the renderer the angles that Change3DPointView gives the next view in the order
      // FRONT, BACK, LEFT, RIGHT, TOP, BOTTOM, then FRONT again. For example, from FRONT it
      // applies (180, 0), which is BACK's pair. UNDEFINED goes to FRONT's (0, 0).
      switch (openTK_Body.CameraPointView) {
        case HudDirectionControl.Camera.UNDEFINED:
          openTK_Body.ForceUpdateHud(0, 0);
          break;
        case HudDirectionControl.Camera.FRONT:
          openTK_Body.ForceUpdateHud(180, 0);
          break;
        case HudDirectionControl.Camera.BACK:
          openTK_Body.ForceUpdateHud(270, 0);
          break;
        case HudDirectionControl.Camera.LEFT:
          openTK_Body.ForceUpdateHud(90, 0);
          break;
        case HudDirectionControl.Camera.RIGHT:
          openTK_Body.ForceUpdateHud(0, 270);
          break;
        case HudDirectionControl.Camera.TOP:
          openTK_Body.ForceUpdateHud(0, 90);
          break;
        case HudDirectionControl.Camera.BOTTOM:
          openTK_Body.ForceUpdateHud(0, 0);
          break;
      }

    }

    //3D Point Viewの変更処理
    public void Change3DPointView(HudDirectionControl.Camera camera) {
      // Fixed (X, Y) angle pairs per view: FRONT (0,0), BACK (180,0), LEFT (270,0), RIGHT (90,0),
      // TOP (0,270), BOTTOM (0,90). UNDEFINED uses (0,0).
      switch (camera) {
        case HudDirectionControl.Camera.UNDEFINED:
          openTK_Body.ForceUpdateHud(0, 0);
          break;
        case HudDirectionControl.Camera.FRONT:
          openTK_Body.ForceUpdateHud(0, 0);
          break;
        case HudDirectionControl.Camera.BACK:
          openTK_Body.ForceUpdateHud(180, 0);
          break;
        case HudDirectionControl.Camera.LEFT:
          openTK_Body.ForceUpdateHud(270, 0);
          break;
        case HudDirectionControl.Camera.RIGHT:
          openTK_Body.ForceUpdateHud(90, 0);
          break;
        case HudDirectionControl.Camera.TOP:
          openTK_Body.ForceUpdateHud(0, 270);
          break;
        case HudDirectionControl.Camera.BOTTOM:
          openTK_Body.ForceUpdateHud(0, 90);
          break;
      }
    }

    //3D Zoom In切り替え
    public void Change3DZoomIn(int times = 1) {
      // Each step calls the renderer once, so a times value of 0 or less does nothing.
      for (int i = 0; i < times; i++) {
        openTK_Body.ZoomIN();
      }
    }

    //3D Zoom Out切り替え
    public void Change3DZoomOut(int times = 1) {
      for (int i = 0; i < times; i++) {
        openTK_Body.ZoomOUT();
      }
    }

    /// <summary>
    /// Cast by numeric value to OpenTK_Body.Direction, so the member order must match that enum.
    /// </summary>
    public enum Direction {
      UP,
      DOWN,
      LEFT,
      RIGT
    }
    public void Rotate3DScene(Direction direction) {
      openTK_Body.Rotate3DScene((OpenTK_Body.Direction)direction);
    }

    public void Move3DScene(Direction direction, int times = 1) {
      for (int i = 0; i < times; i++) {
        openTK_Body.Move3DScene((OpenTK_Body.Direction)direction);
      }
    }

    ///ダーク・ライト（training）モードのときの処理
    public void ModoTraining(bool activate) {
      // Shows the close button only while training mode is active; it is collapsed otherwise.
      vbCloseButton.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => {
        if (activate) {
          vbCloseButton.Visibility = System.Windows.Visibility.Visible;
        } else {
          vbCloseButton.Visibility = System.Windows.Visibility.Collapsed;
        }
      }));
    }

    public void ButtonClose_Enable( bool isEnable ) {
      vbCloseButton.Dispatcher.Invoke( DispatcherPriority.Normal, (Action)(() => {
        vbCloseButton.IsEnabled = isEnable;
      }));
    }


    /// <summary>
    /// Closing from this page ends training mode through the shared WorkSpace instance.
    /// </summary>
    private void btnClose_Click(object sender, RoutedEventArgs e) {
      WorkSpace.myWorkSpace.workSpace_TrainingPlayer_sendTrainingModeEnd();
    }

    /// <summary>
    /// Passes this view's screen type and current file name to the measure tab.
    /// </summary>
    public void Charge_MeasureControl(string name) {
      byte type = OpenTK_Body.Get_TypeScreen(screen_number);
      //計測タブとの連携部分
      MeasureHelper.Charge_MeasureControl(name, FileName, type, "", true, false);
    }

    /// <summary>
    /// Toggles comment playback. It starts the comment.wav inside the opened file's folder, player
    /// 1's for num_player 1 and menu 2's otherwise, and shows the blue icon. A second click stops
    /// it and restores the white icon.
    /// </summary>
    private void bt_micPlay_Click(object sender, RoutedEventArgs e) {
      if (audioComment == null) {
        string fileName = "";
        if (num_player == 1){
          fileName = WorkSpace.workSpace_View_Menu1.fileOpenName + "\\comment.wav";
        }else {
          fileName = WorkSpace.workSpace_View_Menu2.fileOpenName + "\\comment.wav";
        }
        audioComment = new Audio();
        // When playback ends by itself, this handler clears the player so the next click starts
        // again.
        audioComment.Event_PlayFinished += new Audio.SendPlayFinished(AudioComment_Event_PlayFinished);
        audioComment.Play_Start(fileName, false);
        
        img_micPlay.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => {
          img_micPlay.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_Blue_.GetHbitmap(),
                     IntPtr.Zero,
                     Int32Rect.Empty,
                     BitmapSizeOptions.FromEmptyOptions());
        }));
          
      }else{
        audioComment.Play_Stop();
        audioComment = null;
        img_micPlay.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => {
          img_micPlay.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_White_.GetHbitmap(),
                     IntPtr.Zero,
                     Int32Rect.Empty,
                     BitmapSizeOptions.FromEmptyOptions());
        }));
      }
    }
    private void AudioComment_Event_PlayFinished() {
      audioComment.Play_Stop();
      audioComment = null;
      img_micPlay.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => {
        img_micPlay.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_White_.GetHbitmap(),
                   IntPtr.Zero,
                   Int32Rect.Empty,
                   BitmapSizeOptions.FromEmptyOptions());
      }));
    }

    /// <summary>
    /// Both methods require the ToolPanel to exist.
    /// </summary>
    public void ToolPanel_Hide() {
      toolPanel.Visibility = Visibility.Hidden;
    }
    public void ToolPanel_Show() {
      toolPanel.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Snapshot of the ToolPanel's state taken by ToolPanel_KeepValues; keep_on marks that a
    /// snapshot is waiting to be restored.
    /// </summary>
    private bool keep_on = false;
    private byte keep_Bone_3D;
    private bool keep_Guide_Line;
    private bool keep_Marker;
    private bool keep_Kagami;
    private byte keep_Depth3D;
    private bool keep_Fusion;
    private bool keep_Protractor;

    /// <summary>
    /// Reads the values from the ToolPanel rather than from the per-source fields, so the snapshot
    /// is what is currently displayed.
    /// </summary>
    public void ToolPanel_KeepValues() {
      keep_Bone_3D = toolPanel.Bone_3D;
      keep_Guide_Line = toolPanel.Guide_Line;
      keep_Marker = toolPanel.Marker;
      keep_Kagami = toolPanel.Kagami;
      keep_Depth3D = toolPanel.Depth3D;
      keep_Fusion = toolPanel.Fusion;
      keep_Protractor = toolPanel.Protractor;
      keep_on = true;
    }

    /// <summary>
    /// Shows the ToolPanel again unless WorkSpace suppresses it. A pending snapshot is re-applied
    /// through the select methods, which write it into the current source's set, and the snapshot
    /// is consumed so a second call restores nothing.
    /// </summary>
    public void ToolPanel_RestoreValues() {
      // ツールパネルが非表示だった場合は表示する
      toolPanel.Dispatcher.Invoke(new Action(() => {
        if (toolPanel != null && toolPanel.Visibility != Visibility.Visible && !WorkSpace.NotShow_ToolPanel) {
          toolPanel.Visibility = Visibility.Visible;
        }
      }));

      // 触る前のキープデータに戻す
      if (keep_on) {
        ToolPanel_BoneSelect(keep_Bone_3D);
        ToolPanel_GuideLineSelect(keep_Guide_Line);
        ToolPanel_MarkerSelect(keep_Marker);
        ToolPanel_KagamiSelect(keep_Kagami);
        ToolPanel_depth3DSelect(keep_Depth3D);
        ToolPanel_FusionSelect(keep_Fusion);
        ToolPanel_ProtractorSelect(keep_Protractor);
        keep_on = false;
      }
    }

    /// <summary>
    /// Screen Y of video_grid's top-left corner; the ToolPanel is placed against the same grid in
    /// Page_Loaded.
    /// </summary>
    public double GetTopOfImageZone() {
      Point location = video_grid.PointToScreen(new Point(0, 0));
      return location.Y;
    }

    /// <summary>
    /// フュージョン重畳補助用の基準点を設定（自動計測から）
    /// </summary>
    /// <param name="joint"></param>
    public void Set_FusionPoint(JointType joint) {
      // Passes the chosen joint to the renderer as the reference point for fusion overlay.
      openTK_Body.Set_FusionPoint(joint);
    }
  }
}
