using System;
using System.Collections.Generic;
using Microsoft.Kinect;
using OpenTK;
using Vector4 = Microsoft.Kinect.Vector4;

namespace DRABEVEL
{
    /// <summary>
    /// The back shot of a 3D figure ([SNAPSHOT-3DFIGURE]: back shot first, front shot second).
    /// While the figure is taken live, the joints of the back shot are drawn so that the
    /// person can turn round on the same spot (Paint3D_BodyBackJoints). When such a take plays,
    /// its first frame gives the back point cloud and spine base that OpenTK_Body draws turned
    /// behind the front figure.
    /// </summary>
    public static class PointCloud_BackFigure
    {
        private static IReadOnlyDictionary<JointType, Joint> backJoints_Live = null;
        private static readonly object backLock = new object();

        /// <summary>Keeps the joints of the back shot just taken (KinectDrive, first shot of a 3D figure).</summary>
        public static void SetBackJoints(IReadOnlyDictionary<JointType, Joint> joints)
        {
            lock (backLock)
            {
                backJoints_Live = joints;
            }
        }

        /// <summary>Forgets the back shot (the figure is finished or given up).</summary>
        public static void ResetSincronizeInfo()
        {
            lock (backLock)
            {
                backJoints_Live = null;
            }
        }

        /// <summary>Draws the back shot's joints (live, in scene units) while the front shot is awaited.</summary>
        public static void Paint3D_BodyBackJoints(Vector4 floorClipPlane)
        {
            IReadOnlyDictionary<JointType, Joint> joints;
            lock (backLock)
            {
                joints = backJoints_Live;
            }
            if (joints == null)
            {
                return;
            }
            foreach (Joint joint in joints.Values)
            {
                Vector3 point = new Vector3(joint.Position.X, joint.Position.Y, joint.Position.Z);
                if (MainWindow.Special_CameraAngle_Correct)
                {
                    point = _3D_geometric.AngleCorrect_Floor(point, MainWindow.Special_FloorPlane);
                }
                else if (MainWindow.CameraAngle_Correct)
                {
                    point = _3D_geometric.AngleCorrect_Floor(point, floorClipPlane);
                }
                _3D_geometric.Sphere(MainWindow.joinColor_Live, point.X * 10, point.Y * 10, point.Z * 10, MainWindow.sphereBoneRadio, 10, 128);
            }
        }

        #region "Played 3D figures: the back shot is frame 0 of the take"
        private class BackShot
        {
            public string folder;
            public PointCloud pointCloud;
            public Vector3 spinBase;
        }
        private static readonly BackShot[] played = { new BackShot(), new BackShot() };

        private static BackShot Get(byte numPlayer)
        {
            BackShot shot = played[numPlayer - 1];
            string folder = numPlayer == 1 ? WorkSapace_PlayerControl.FolderPath1 : WorkSapace_PlayerControl.FolderPath2;
            if (shot.folder == folder && shot.pointCloud != null)
            {
                return shot;
            }
            KinectDrive.FrameDepth frameDepth = new KinectDrive.FrameDepth();
            long timeStamp = 0, numRealFrame = 0;
            TimeSpan frameTimeSpan = TimeSpan.Zero;
            Vector4 floorClipPlane = new Vector4();
            ushort numBody = 0;
            List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> left = new List<HandState>(), right = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> orientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
            bool depthRead = numPlayer == 1 ? BodyFile.PlayFile_GetFrameDepthIndex(0, ref frameDepth) : BodyFile.PlayFile_GetFrameDepthIndex2(0, ref frameDepth);
            bool bodyRead = numPlayer == 1
                ? BodyFile.PlayFile_GetFrameIndex(0, ref timeStamp, ref numRealFrame, ref frameTimeSpan, ref floorClipPlane, ref numBody, joints, left, right, orientations)
                : BodyFile.PlayFile_GetFrameIndex2(0, ref timeStamp, ref numRealFrame, ref frameTimeSpan, ref floorClipPlane, ref numBody, joints, left, right, orientations);
            if (!depthRead)
            {
                return shot;
            }
            shot.folder = folder;
            shot.pointCloud = new PointCloud(numPlayer == 1 ? PointCloud.SourceType.VIDEO1 : PointCloud.SourceType.VIDEO2, frameDepth,
                                             MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable(),
                                             MainWindow.pointCloud_MinZ, MainWindow.pointCloud_MaxZ);
            shot.spinBase = Vector3.Zero;
            if (bodyRead && joints.Count > 0)
            {
                CameraSpacePoint spine = joints[KinectDrive.CalculateBodyID(numPlayer, joints)][JointType.SpineBase].Position;
                shot.spinBase = new Vector3(spine.X, spine.Y, spine.Z);
            }
            return shot;
        }

        public static PointCloud pointCloud_Back_Play1 => Get(1).pointCloud;
        public static PointCloud pointCloud_Back_Play2 => Get(2).pointCloud;
        public static Vector3 spinBase_Back_Play1 => Get(1).spinBase;
        public static Vector3 spinBase_Back_Play2 => Get(2).spinBase;
        #endregion
    }
}
