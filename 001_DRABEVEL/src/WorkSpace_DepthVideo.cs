using System.Windows;
using System.Windows.Media;
using Microsoft.Kinect;

namespace DRABEVEL
{
    /// <summary>Depth view of a work-space screen: the coloured depth image (live or played) with the skeletons over it.</summary>
    public class WorkSpace_DepthVideo : WorkSpace_2DView
    {
        public WorkSpace_DepthVideo(byte screen_number) : base(screen_number, true)
        {
        }

        protected override ImageSource SelectImage(ImageSource colorCameraImg, ImageSource DepthImg, ImageSource IrImg, KinectDrive.FrameDepth frameDepth)
        {
            // A played take hands on its depth frame only: its image is made here.
            if (DepthImg == null && frameDepth.data != null)
            {
                return KinectDrive.FrameDepthToColorBitmap(frameDepth);
            }
            return DepthImg;
        }

        protected override Point MapPoint(CoordinateMapper coordinateMapper, CameraSpacePoint position)
        {
            DepthSpacePoint point = coordinateMapper.MapCameraPointToDepthSpace(position);
            return new Point(point.X, point.Y);
        }
    }
}
