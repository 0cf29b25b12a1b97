// Stand-in for the depth camera SDK's CoordinateMapper (Microsoft.Kinect): with no device to read its
// calibration from, it maps between camera space (metres) and the depth (512x424) and colour (1920x1080)
// images by a pinhole projection with the camera's nominal intrinsics.
using System;

namespace Microsoft.Kinect
{
    public sealed class CoordinateMapper
    {
        internal const int DepthWidth = 512, DepthHeight = 424;
        internal const int ColorWidth = 1920, ColorHeight = 1080;

        // Nominal intrinsics: focal lengths and principal points in pixels.
        const float DepthFx = 365.5f, DepthFy = 365.5f, DepthCx = 256f, DepthCy = 212f;
        const float ColorFx = 1081.4f, ColorFy = 1081.4f, ColorCx = 960f, ColorCy = 540f;

        internal CoordinateMapper() { }

        public DepthSpacePoint MapCameraPointToDepthSpace(CameraSpacePoint cameraPoint)
        {
            if (!(cameraPoint.Z > 0))
                return new DepthSpacePoint { X = float.NegativeInfinity, Y = float.NegativeInfinity };
            return new DepthSpacePoint
            {
                X = DepthCx + DepthFx * cameraPoint.X / cameraPoint.Z,
                Y = DepthCy - DepthFy * cameraPoint.Y / cameraPoint.Z,
            };
        }

        public ColorSpacePoint MapCameraPointToColorSpace(CameraSpacePoint cameraPoint)
        {
            if (!(cameraPoint.Z > 0))
                return new ColorSpacePoint { X = float.NegativeInfinity, Y = float.NegativeInfinity };
            return new ColorSpacePoint
            {
                X = ColorCx + ColorFx * cameraPoint.X / cameraPoint.Z,
                Y = ColorCy - ColorFy * cameraPoint.Y / cameraPoint.Z,
            };
        }

        public void MapCameraPointsToColorSpace(CameraSpacePoint[] cameraPoints, ColorSpacePoint[] colorPoints)
        {
            for (int i = 0; i < cameraPoints.Length && i < colorPoints.Length; i++)
                colorPoints[i] = MapCameraPointToColorSpace(cameraPoints[i]);
        }

        public CameraSpacePoint MapDepthPointToCameraSpace(DepthSpacePoint depthPoint, ushort depth)
        {
            if (depth == 0)
                return new CameraSpacePoint { X = float.NegativeInfinity, Y = float.NegativeInfinity, Z = float.NegativeInfinity };
            float z = depth / 1000f;
            return new CameraSpacePoint
            {
                X = (depthPoint.X - DepthCx) / DepthFx * z,
                Y = (DepthCy - depthPoint.Y) / DepthFy * z,
                Z = z,
            };
        }

        public ColorSpacePoint MapDepthPointToColorSpace(DepthSpacePoint depthPoint, ushort depth)
        {
            if (depth == 0)
                return new ColorSpacePoint { X = float.NegativeInfinity, Y = float.NegativeInfinity };
            return MapCameraPointToColorSpace(MapDepthPointToCameraSpace(depthPoint, depth));
        }

        // For each pixel of the depth image, X/Z and Y/Z of the ray through it (camera space per metre of depth).
        public PointF[] GetDepthFrameToCameraSpaceTable()
        {
            var table = new PointF[DepthWidth * DepthHeight];
            for (int y = 0; y < DepthHeight; y++)
                for (int x = 0; x < DepthWidth; x++)
                    table[y * DepthWidth + x] = new PointF { X = (x - DepthCx) / DepthFx, Y = (DepthCy - y) / DepthFy };
            return table;
        }

        // For each pixel of the colour image, the depth pixel seen through it: every depth pixel with a depth
        // is projected into the colour image and marks the colour pixels it covers; the rest stay -infinity.
        public void MapColorFrameToDepthSpace(ushort[] depthFrameData, DepthSpacePoint[] depthSpacePoints)
        {
            var none = new DepthSpacePoint { X = float.NegativeInfinity, Y = float.NegativeInfinity };
            var nearest = new float[depthSpacePoints.Length];
            for (int i = 0; i < depthSpacePoints.Length; i++)
            {
                depthSpacePoints[i] = none;
                nearest[i] = float.MaxValue;
            }
            const float scale = ColorFx / DepthFx;
            int radius = (int)Math.Ceiling(scale / 2);
            for (int y = 0; y < DepthHeight; y++)
                for (int x = 0; x < DepthWidth; x++)
                {
                    int i = y * DepthWidth + x;
                    if (i >= depthFrameData.Length || depthFrameData[i] == 0)
                        continue;
                    var d = new DepthSpacePoint { X = x, Y = y };
                    ColorSpacePoint c = MapDepthPointToColorSpace(d, depthFrameData[i]);
                    int cx = (int)Math.Round(c.X), cy = (int)Math.Round(c.Y);
                    for (int v = cy - radius; v <= cy + radius; v++)
                        for (int u = cx - radius; u <= cx + radius; u++)
                        {
                            if (u < 0 || v < 0 || u >= ColorWidth || v >= ColorHeight)
                                continue;
                            int j = v * ColorWidth + u;
                            if (j < depthSpacePoints.Length && depthFrameData[i] < nearest[j])
                            {
                                nearest[j] = depthFrameData[i];
                                depthSpacePoints[j] = d;
                            }
                        }
                }
        }
    }
}
