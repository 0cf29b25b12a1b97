using System.Collections.Generic;
using System.Windows.Media;
using Microsoft.Kinect;
using OpenTK;

namespace DRABEVEL
{
    /// <summary>
    /// A view page of a work-space screen: the 3D view (WorkSpace_3DView), the colour view
    /// (WorkSpace_ColorView) or the depth view (WorkSpace_DepthVideo). The work space shows
    /// live or played frames through it (Paint) and keeps its tool panel and tracking.
    /// </summary>
    public interface WorkSpace_View
    {
        int Get_NumPlayer();
        void Change_NumPlayer(int new_num_player);
        void Change_FileName(string newName);
        void Change_FileComment(string newName);
        void Change_MicPlayIsVisible(bool isVisible);
        void Change_ActiveBodyID(short numActiveBody, ushort maxNumBody, BodyIDSelect_ContextMenu.SelectType selectedType);
        void ClearScreen();
        void Paint(CoordinateMapper coordinateMapper, ushort numBody, FrameEdges clippedEdge,
                   ImageSource colorCameraImg, ImageSource DepthImg, ImageSource IrImg,
                   Microsoft.Kinect.Vector4 floorClipPlane, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
                   Vector2[,] covarianceMatrix, List<HandState> listHandLeftState,
                   List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations,
                   HpgHough myMarker = null, KinectDrive.FrameDepth myFrameDepth = default, _2D_CoordinatePoints _2D_Points = null);

        bool Marker_live { get; }
        bool Marker_play1 { get; }
        bool Marker_play2 { get; }
        bool GuideLine_live { get; }
        bool GuideLine_play1 { get; }
        bool GuideLine_play2 { get; }
        bool Kagami_live { get; }
        bool Kagami_play1 { get; }
        bool Kagami_play2 { get; }
        bool Protractor_live { get; }
        bool Protractor_play1 { get; }
        bool Protractor_play2 { get; }
        byte Depth3D_Live { get; }
        byte Depth3D_Play1 { get; }
        byte Depth3D_Play2 { get; }
        bool IsToolPanelActive { get; }

        void Reset_ToolPanel(int numPlayerVar, ToolBarStateXml tool_bar_stateXml = null);
        void ToolPanel_Hide();
        void ToolPanel_Show();
        void ToolPanel_KeepValues();
        void ToolPanel_RestoreValues();
        void ToolPanel_BoneSelect(byte isSelected);
        void ToolPanel_BoneSelect(bool isSelected);
        void ToolPanel_KagamiSelect(bool isSelected);
        void ToolPanel_GuideLineSelect(bool isSelected);
        void ToolPanel_MarkerSelect(bool isSelected);
        void ToolPanel_ProtractorSelect(bool isSelected);
        void ToolPanel_FusionSelect(bool isSelected);
        void ToolPanel_depth3DSelect(byte value);
        void ModoTraining(bool activate);
        void ButtonClose_Enable(bool isEnable);
        double GetTopOfImageZone();

        ushort[] GetAnglesValues();
        void Change3DPointView(HudDirectionControl.Camera camera);
        void Change3DZoomIn(int times = 1);
        void Change3DZoomOut(int times = 1);
        void Move3DScene(WorkSpace_3DView.Direction direction, int times = 1);
        void Set_FusionPoint(JointType joint);
        void AddTraking(string joint);
        void AddMarkerTraking(int index);
        void TrakingDesactivate(string joint);
        void TrakingSpeedTraking_Change(string joint, bool state);
        void TrakingAreaTraking_Change(string joint, bool state);
    }
}
