using System.Collections.Generic;
using System.Windows.Media;
using Microsoft.Kinect;
using OpenTK;

namespace DRABEVEL
{
    /// <summary>
    /// A view page of a work-space screen: the 3D view (WorkSpace_3DView), the colour view
    /// (WorkSpace_ColorView) or the depth view (WorkSpace_DepthVideo). The work space shows
    /// live or played frames through it (Paint).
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
        void ToolPanel_Hide();
        void ToolPanel_Show();
        double GetTopOfImageZone();
        void Paint(CoordinateMapper coordinateMapper, ushort numBody, FrameEdges clippedEdge,
                   ImageSource colorCameraImg, ImageSource DepthImg, ImageSource IrImg,
                   Microsoft.Kinect.Vector4 floorClipPlane, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
                   Vector2[,] covarianceMatrix, List<HandState> listHandLeftState,
                   List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations,
                   HpgHough myMarker = null, KinectDrive.FrameDepth myFrameDepth = default, _2D_CoordinatePoints _2D_Points = null);
    }
}
