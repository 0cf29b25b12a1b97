/*
 * Keeps the latest depth-image body frame for playback slots 1 and 2, and projects live 3D joints
 * onto depth-image pixel coordinates. Each slot pairs a list of per-body joint dictionaries with a
 * flag recording whether its last frame read succeeded. Open, read and close calls go to the
 * BodyFile depth methods for that slot. Get2D_Points exposes a slot's list only while its flag is
 * set. Everything is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.Kinect;

namespace DRABEVEL
{
    class BodyDepth_Helper
    {
        /// <summary>
        /// For each slot: the list BodyFile writes one joint dictionary per body into, the
        /// last-read success flag, and the body count BodyFile fills by reference.
        /// </summary>
        private static List<Dictionary<JointType, DepthSpacePoint>> listOfjoints2D_1 = new List<Dictionary<JointType, DepthSpacePoint>>();
        private static bool readed_flag_1 = false;
        private static List<Dictionary<JointType, DepthSpacePoint>> listOfjoints2D_2 = new List<Dictionary<JointType, DepthSpacePoint>>();
        private static bool readed_flag_2 = false;
        private static ushort numBody_1;
        private static ushort numBody_2;

        /// <summary>
        /// Depth used in place of a negative Z before projecting, in the units of the joint
        /// positions.
        /// </summary>
        private const float InferredZPositionClamp = 0.1f;


        /// <summary>
        /// Gives back BodyFile's result for slot 1 or 2, and -1 for any other slot or when the open
        /// throws.
        /// </summary>
        public static long OpenFile(int num_player, string fileName)
        {
            try
            {
                if (num_player == 1)
                {
                    //opens file 1
                    return BodyFile.PlayFile_BodyDepth_Open(fileName);
                }
                else if (num_player == 2)
                {
                    //opens file 2
                    return BodyFile.PlayFile2_BodyDepth_Open(fileName);
                }
                else
                {
                    return -1;
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return -1;
            }


        }

        /// <summary>
        /// The list is emptied before each read so a frame never carries bodies from an earlier
        /// one. The result is both saved as the slot's flag and returned, so a false read hides the
        /// list from Get2D_Points.
        /// </summary>
        public static bool ReadFrameAtIndex(int num_player, long frame_index)
        {
            try
            {
                if (num_player == 1)
                {
                    //clears list
                    listOfjoints2D_1.Clear();
                    return readed_flag_1 = BodyFile.PlayFile_BodyDepth_GetFrameIndex(frame_index, ref numBody_1, listOfjoints2D_1);
                }
                else if (num_player == 2)
                {
                    //clears list
                    listOfjoints2D_2.Clear();
                    return readed_flag_2 = BodyFile.PlayFile2_BodyDepth_GetFrameIndex(frame_index, ref numBody_2, listOfjoints2D_2);
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return false;
            }

        }

        /// <summary>
        /// Only the flag is cleared; the list is left as it was but is no longer handed out.
        /// </summary>
        public static void CloseFile(int num_player)
        {
            try
            {
                if (num_player == 1)
                {
                    readed_flag_1 = false;
                    BodyFile.PlayFile_BodyDepth_Close();
                }
                else if (num_player == 2)
                {
                    readed_flag_2 = false;
                    BodyFile.PlayFile2_BodyDepth_Close();
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Hands out the stored list by reference, so a later ReadFrameAtIndex on the same slot
        /// empties and rewrites what the caller already holds.
        /// </summary>
        public static List<Dictionary<JointType, DepthSpacePoint>> Get2D_Points(int num_player)
        {
            try
            {
                if ((num_player == 1) && (readed_flag_1))
                {
                    return listOfjoints2D_1;
                }
                else if ((num_player == 2) && (readed_flag_2))
                {
                    return listOfjoints2D_2;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return null;
            }

        }

        /// <summary>
        /// Projects every joint onto the depth image with the Kinect coordinate mapper kept by
        /// MainWindow. Yields an empty dictionary when no Kinect driver is present.
        /// </summary>
        public static Dictionary<JointType, DepthSpacePoint> Get2D_PointsFrom3D(IReadOnlyDictionary<JointType, Joint> joints)
        {
            Dictionary<JointType, DepthSpacePoint> joints_cpoints = new Dictionary<JointType, DepthSpacePoint>();

            if (MainWindow.MyKinectDrive == null)
            {
                return joints_cpoints;
            }

            foreach (JointType joint_key in joints.Keys)
            {
                CameraSpacePoint cspoint = joints[joint_key].Position;

                // A joint behind the sensor origin is moved forward before projecting; (-0.1, 0.4,
                // -0.2) is projected as (-0.1, 0.4, 0.1).
                if (cspoint.Z < 0)
                {
                    cspoint.Z = InferredZPositionClamp;
                }

                DepthSpacePoint cpoint = MainWindow.MyKinectDrive.Kinect_CoordinateMapper.MapCameraPointToDepthSpace(cspoint);

                joints_cpoints.Add(joint_key, cpoint);
            }

            return joints_cpoints;
        }

    }
}
