/*
 * Estimates a person's height for the live sensor view (typeScreen 0) or for one of two recordings
 * (1 and 2). The depth frames, mapping tables and floor planes come from shared File_Mapping and
 * MainWindow.MyKinectDrive state. BodyHeight combines sphere 3's distance to the floor with part
 * of a sphere distance. The precise methods find the head pixel in the depth image and climb its
 * column until the depth jumps off the body. They then either measure that point's height above
 * the floor or sum sphere-to-sphere distances from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Microsoft.Kinect;

namespace DRABEVEL
{
    class MeasureBody
    {
        /// <summary>
        /// Row width of the colour-to-depth mapping table: a colour point (x, y) is looked up at
        /// index x + y*1920.
        /// </summary>
        const int colorWidth = 1920;

        /// <summary>
        /// Coarse height in metres: the head's distance to the floor plus 60% of the head-to-neck
        /// distance. Sphere distances are in scene units (10 per metre), so times 10 gives
        /// centimetres and the last divide by 100 gives metres. For example, a head-to-neck
        /// distance of 2.5 units (0.25 m) gives 2.5*10*0.6/100 = 0.15 m added.
        /// </summary>
        public static float BodyHeight(SpheresList sphereList, byte typeScreen)
        {
            float TallKinectSphere = 0;
            try
            {
                if (sphereList != null)
                {
                    TallKinectSphere = (float)sphereList.CheckDistant(3, 2) * 10f;
                }
            }
            catch (Exception ex)
            {
                // Unlike the precise methods, a failure here returns 0 rather than -1.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return 0;
            }

            float TallHeadNeck = TallKinectSphere * 60f / 100f;
            Vector4 kinectFloor = File_Mapping.floorClipPlane_live;

            // Picks the floor plane of the shown source; any other typeScreen keeps the live plane
            // set above.
            switch (typeScreen)
            {
                case 0:
                    kinectFloor = File_Mapping.floorClipPlane_live;
                    break;
                case 1:
                    kinectFloor = File_Mapping.floorClipPlane_play1;
                    break;
                case 2:
                    kinectFloor = File_Mapping.floorClipPlane_play2;
                    break;
            }

            // head high Hight over floor
            OpenTK.Vector3 osk_p_head = sphereList.Get_SphereKinectPosition(3);
            // Y is replaced by the point's distance to the floor plane, so the return value is
            // that distance plus the head-to-neck share.
            osk_p_head.Y = _3D_geometric.Distant_Floor(osk_p_head, kinectFloor);
            return osk_p_head.Y + TallHeadNeck / 100f;
        }

        public static float BodyHeight_WithPrecission(SpheresList sphereList, byte typeScreen)
        {
            try
            {
                bool notFound = false;
                // Index of the tracked body whose joints are read from the per-body lists below.
                byte bodyIndex = KinectDrive.Get_CalculatedBodyId(typeScreen);

                // Stays (0, 0) unless a lookup below fills it; the x and y check further down
                // rejects (0, 0).
                DepthSpacePoint head2DPoint_Depth = new DepthSpacePoint();

                // Recorded screens prefer depth-space joints and fall back to colour-space joints
                // mapped to depth. The colour mapping uses the table of the selected recording.
                if (typeScreen != 0)
                {
                    // For recordings, the head's depth coordinates come from the recorded
                    // depth-space joints when that list exists. Otherwise they come from
                    // colour-space joints mapped through the recording's colour-to-depth table.
                    List<Dictionary<JointType, DepthSpacePoint>> joint2D_Depth = BodyDepth_Helper.Get2D_Points(typeScreen);
                    List<Dictionary<JointType, ColorSpacePoint>> joint2D_Color = null;

                    //Depth space reference (might be multi user's case too)
                    if (joint2D_Depth != null)
                    {
                        try
                        {
                            // A body index past the end of the list or a missing Head key throws,
                            // and that is recorded as not found.
                            head2DPoint_Depth = joint2D_Depth[bodyIndex][JointType.Head];
                        }
                        catch
                        {
                            notFound = true;
                        }
                    }
                    else
                    //Color space reference (might be multi user's case too)
                    {
                        // Fallback used when the recording has no depth-space joints.
                        joint2D_Color = Body2D_Helper.Get2D_Points(typeScreen);
                        if (joint2D_Color != null)
                        {
                            try
                            {
                                // typeScreen 2 uses the second recording's table; 1 uses the
                                // first.
                                var colorToDepthMapping = typeScreen == 2 ? File_Mapping.colorToDepthMappingArray_play2 : File_Mapping.colorToDepthMappingArray_play1;
                                if (colorToDepthMapping != null)
                                {
                                    ColorSpacePoint colorPoint = joint2D_Color[bodyIndex][JointType.Head];
                                    // Colour coordinates are rounded to the nearest pixel by
                                    // adding 0.5 and truncating. Example: (100.4, 50.6) gives
                                    // index 100 + 51*1920 = 98020.
                                    head2DPoint_Depth = colorToDepthMapping[(int)(colorPoint.X + 0.5f) + ((int)(colorPoint.Y + 0.5f) * colorWidth)];
                                }
                            }
                            catch
                            {
                                notFound = true;
                            }
                        }
                        else
                        {
                            // With neither joint list the head cannot be placed, and the method
                            // returns -1 below.
                            notFound = true;
                        }
                    }
                }

                // On the live view the head pixel always comes from mapping sphere 3's
                // camera-space position into depth space with the sensor's coordinate mapper. The
                // same mapping also runs for a recording whose joint lookup failed while the
                // sensor is active.
                if (typeScreen == 0 || (notFound == true && MainWindow.MyKinectDrive.Active() == true))
                {
                    //static or kinect or notFound case
                    //-------------------------------
                    OpenTK.Vector3 osk_p_head = sphereList.Get_SphereKinectPosition(3);

                    CameraSpacePoint C_headPoinst;//points from osk
                    C_headPoinst = new CameraSpacePoint();
                    C_headPoinst.X = osk_p_head.X;
                    C_headPoinst.Y = osk_p_head.Y;
                    C_headPoinst.Z = osk_p_head.Z;
                    head2DPoint_Depth = MainWindow.MyKinectDrive.Kinect_CoordinateMapper.MapCameraPointToDepthSpace(C_headPoinst);
                }

                if (!notFound)
                {
                    int x = ((int)(head2DPoint_Depth.X + 0.5f));
                    int y = ((int)(head2DPoint_Depth.Y + 0.5f));

                    // Rejects a head point left at its default (0, 0), as happens when the colour
                    // table is missing, and any point in the first row or column.
                    if (x <= 0 || y <= 0)
                    {
                        return -1;
                    }

                    //Depth
                    KinectDrive.FrameDepth front_depth = File_Mapping.myFrameDepth_live;

                    PointF[] DepthFrameToCameraSpace_forDepthArray = null; //DepthFrameToCameraSpace on scene ( static or kinect )

                    Vector4 kinectFloor = File_Mapping.floorClipPlane_live;

                    // Each source brings its own depth frame, depth-to-camera table and floor
                    // plane. Any other typeScreen keeps the live frame and floor and leaves the
                    // table null.
                    switch (typeScreen)
                    {
                        case 0:
                            front_depth = File_Mapping.myFrameDepth_live;
                            DepthFrameToCameraSpace_forDepthArray = MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable(); //DepthFrameToCameraSpace on scene ( static or kinect )
                            kinectFloor = File_Mapping.floorClipPlane_live;
                            break;
                        case 1:
                            front_depth = File_Mapping.myFrameDepth_play1;
                            DepthFrameToCameraSpace_forDepthArray = File_Mapping.depthFrameToCameraSpaceTable1_play1; //DepthFrameToCameraSpace on scene ( static or kinect )
                            kinectFloor = File_Mapping.floorClipPlane_play1;
                            break;
                        case 2:
                            front_depth = File_Mapping.myFrameDepth_play2;
                            DepthFrameToCameraSpace_forDepthArray = File_Mapping.depthFrameToCameraSpaceTable1_play2; //DepthFrameToCameraSpace on scene ( static or kinect )
                            kinectFloor = File_Mapping.floorClipPlane_play2;
                            break;

                    }

                    CameraSpacePoint head_3D_point;
                    head_3D_point = new CameraSpacePoint();
                    // Sentinel far below any real camera-space Y, checked after the loop.
                    head_3D_point.Y = -10000;

                    // Depth frames are stored row by row, so pixel (x, y) is at index y * width +
                    // x.
                    ushort lastDepth = front_depth.data[y * front_depth.width + x];

                    // Stays (0, 0) until a pixel on the same surface is accepted.
                    PointF head_table_point = new PointF();

                    //Search the highest body point
                    // step up until depth skip
                    for (int deepy = y - 1; deepy >= 0; deepy--)
                    {
                        // Walks up the head pixel's column one row at a time.
                        ushort deep = front_depth.data[deepy * front_depth.width + x];
                        // Zero marks a pixel with no depth reading; it is skipped and does not
                        // reset the surface being followed.
                        if (deep != 0)
                        {
                            // A pixel within 200 of the last accepted depth still belongs to the
                            // body; the units are millimetres, given the 0.001 factor to metres
                            // below. The ushort operands are promoted to int, so lastDepth - 200
                            // goes negative for near depths instead of wrapping.
                            if (deep < lastDepth + 200 && deep > lastDepth - 200)
                            {
                                lastDepth = deep;
                                head_table_point = DepthFrameToCameraSpace_forDepthArray[front_depth.width * deepy + x];
                            }
                            else
                            {
                                // The first larger jump ends the body. The last accepted pixel's
                                // table entry, scaled by its depth in metres, gives the
                                // camera-space point. Example: entry (0.1, 0.5) at depth 2000
                                // gives (0.2, 1.0, 2.0).
                                head_3D_point.X = head_table_point.X * lastDepth * 0.001f;
                                head_3D_point.Y = head_table_point.Y * lastDepth * 0.001f;
                                head_3D_point.Z = (float)lastDepth * 0.001f;
                                break;
                            }

                            // A body surface that runs into the top row has no visible edge, so no
                            // height can be measured. When row 0 has no depth reading this test is
                            // skipped and the loop simply ends, which the sentinel check catches.
                            if (deepy == 0)
                            {
                                return -1; //Point not found
                            }
                        }
                    }

                    // If the loop ends without a jump, head_3D_point keeps Y = -10000 and no top
                    // point exists.
                    if (head_3D_point.Y == -10000)
                    {
                        return -1; //Point not found
                    }
                    OpenTK.Vector3 realPointHead = new OpenTK.Vector3(head_3D_point.X, head_3D_point.Y, head_3D_point.Z);
                    // The height is the top point's distance to the floor plane of the same
                    // source.
                    float realTall = _3D_geometric.Distant_Floor(realPointHead, kinectFloor);
                    return realTall;
                }
                else
                    return -1; //Point not found
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                // Any failure, such as an index outside the depth frame or table, returns -1.
                return -1;
            }
        }

        /// <summary>
        /// Finds the top of the head as BodyHeight_WithPrecission does, but with a different climb.
        /// It then returns the gap from that point to sphere 3 plus a chain of sphere-to-sphere
        /// distances, ending with sphere 18's distance to the floor plane. Because segment lengths
        /// are summed rather than height above the floor being measured, bending at the joints does
        /// not shorten the result.
        /// </summary>
        public static float BodyHeight_WithPrecission_AnyPose(SpheresList sphereList, byte typeScreen)
        {
            try
            {
                bool notFound = false;
                byte bodyIndex = KinectDrive.Get_CalculatedBodyId(typeScreen);

                DepthSpacePoint head2DPoint_Depth = new DepthSpacePoint();

                // Same head-pixel lookup as in BodyHeight_WithPrecission.
                if (typeScreen != 0)
                {
                    List<Dictionary<JointType, DepthSpacePoint>> joint2D_Depth = BodyDepth_Helper.Get2D_Points(typeScreen);
                    List<Dictionary<JointType, ColorSpacePoint>> joint2D_Color = null;

                    //Depth space reference (might be multi user's case too)
                    if (joint2D_Depth != null)
                    {
                        try
                        {
                            head2DPoint_Depth = joint2D_Depth[bodyIndex][JointType.Head];
                        }
                        catch
                        {
                            notFound = true;
                        }
                    }
                    else
                    //Color space reference (might be multi user's case too)
                    {
                        joint2D_Color = Body2D_Helper.Get2D_Points(typeScreen);
                        if (joint2D_Color != null)
                        {
                            try
                            {
                                var colorToDepthMapping = typeScreen == 2 ? File_Mapping.colorToDepthMappingArray_play2 : File_Mapping.colorToDepthMappingArray_play1;
                                if (colorToDepthMapping != null)
                                {
                                    ColorSpacePoint colorPoint = joint2D_Color[bodyIndex][JointType.Head];
                                    head2DPoint_Depth = colorToDepthMapping[(int)(colorPoint.X + 0.5f) + ((int)(colorPoint.Y + 0.5f) * colorWidth)];
                                }
                            }
                            catch
                            {
                                notFound = true;
                            }
                        }
                        else
                        {
                            notFound = true;
                        }
                    }
                }

                // Read before the branch because its Z is also used for the first distance below.
                OpenTK.Vector3 osk_p_head = sphereList.Get_SphereKinectPosition(3);

                if (typeScreen == 0 || (notFound == true && MainWindow.MyKinectDrive.Active() == true))
                {
                    //static or kinect or notFound case
                    //-------------------------------
                    CameraSpacePoint C_headPoinst;//points from osk
                    C_headPoinst = new CameraSpacePoint();
                    C_headPoinst.X = osk_p_head.X;
                    C_headPoinst.Y = osk_p_head.Y;
                    C_headPoinst.Z = osk_p_head.Z;
                    head2DPoint_Depth = MainWindow.MyKinectDrive.Kinect_CoordinateMapper.MapCameraPointToDepthSpace(C_headPoinst);
                }

                if (!notFound)
                {
                    int x = ((int)(head2DPoint_Depth.X + 0.5f));
                    int y = ((int)(head2DPoint_Depth.Y + 0.5f));

                    if (x <= 0 || y <= 0)
                    {
                        return -1;
                    }

                    //Depth
                    KinectDrive.FrameDepth front_depth = File_Mapping.myFrameDepth_live;
                    PointF[] DepthFrameToCameraSpace_forDepthArray = null; //DepthFrameToCameraSpace on scene ( static or kinect )
                    Vector4 kinectFloor = File_Mapping.floorClipPlane_live;

                    switch (typeScreen)
                    {
                        case 0:
                            front_depth = File_Mapping.myFrameDepth_live;
                            DepthFrameToCameraSpace_forDepthArray = MainWindow.MyKinectDrive.coordinateMapper.GetDepthFrameToCameraSpaceTable(); //DepthFrameToCameraSpace on scene ( static or kinect )
                            kinectFloor = File_Mapping.floorClipPlane_live;
                            break;
                        case 1:
                            front_depth = File_Mapping.myFrameDepth_play1;
                            DepthFrameToCameraSpace_forDepthArray = File_Mapping.depthFrameToCameraSpaceTable1_play1; //DepthFrameToCameraSpace on scene ( static or kinect )
                            kinectFloor = File_Mapping.floorClipPlane_play1;
                            break;
                        case 2:
                            front_depth = File_Mapping.myFrameDepth_play2;
                            DepthFrameToCameraSpace_forDepthArray = File_Mapping.depthFrameToCameraSpaceTable1_play2; //DepthFrameToCameraSpace on scene ( static or kinect )
                            kinectFloor = File_Mapping.floorClipPlane_play2;
                            break;

                    }

                    // Starting depth at the head pixel. If that pixel has no reading this is 0,
                    // and the first non-zero pixel above then counts as a jump.
                    ushort lastDepth = front_depth.data[y * front_depth.width + x];

                    CameraSpacePoint head_3D_point;
                    head_3D_point = new CameraSpacePoint();

                    //Search the highest body point
                    // step up until depth skip
                    for (int deepy = y - 1; deepy >= 0; deepy--)
                    {
                        ushort deep = front_depth.data[deepy * front_depth.width + x];
                        // Tighter than the other method: the threshold is 100 instead of 200, and
                        // zero pixels are not skipped. A missing reading more than 100 from the
                        // last depth therefore also counts as the edge. Example: after 1500, a
                        // value of 1580 continues the climb, while 0 ends it.
                        if (deep < lastDepth + 100 && deep > lastDepth - 100)
                        {
                            //Search better depth
                            lastDepth = deep;
                        }
                        else
                        {
                            //Convert point depth
                            PointF p3D = DepthFrameToCameraSpace_forDepthArray[front_depth.width * deepy + x];
                            // Unlike the other method, the table entry is taken at the row where
                            // the jump happened and scaled by the last accepted depth.
                            head_3D_point.X = p3D.X * lastDepth * 0.001f;
                            head_3D_point.Y = p3D.Y * lastDepth * 0.001f;
                            head_3D_point.Z = ((float)lastDepth) * 0.001f;
                            break;
                        }

                        // A climb that reaches row 0 without a jump returns -1. y is at least 1
                        // here, so head_3D_point is always set when the code after the loop runs.
                        if (deepy == 0)
                        {
                            return -1; //Point not found
                        }
                    }
                    // The first term passes the head sphere's own Z in place of the found point's
                    // Z.
                    OpenTK.Vector3 realPointHead = new OpenTK.Vector3(head_3D_point.X, head_3D_point.Y, head_3D_point.Z);

                    //Calculate the Height base in the parts
                    double first_head = sphereList.CheckDistant_SphereToPoint_KinectInfo(3, head_3D_point.X, head_3D_point.Y, osk_p_head.Z);
                    // The remaining terms follow the sphere pairs 3-2, 2-20, 20-1, 1-0, 16-17 and
                    // 17-18, then sphere 18's distance to the floor plane.
                    double second_neck = sphereList.CheckDistant_KinectInfo(3, 2);
                    double third_spineShoulder = sphereList.CheckDistant_KinectInfo(2, 20);
                    double fouth_spine = sphereList.CheckDistant_KinectInfo(20, 1);
                    double fouth_hip = sphereList.CheckDistant_KinectInfo(1, 0);
                    double five_hipLeft = sphereList.CheckDistant_KinectInfo(16, 17);
                    double six_kneeLeft = sphereList.CheckDistant_KinectInfo(17, 18);
                    double seven_ankleLeft = _3D_geometric.Distant_Floor(sphereList.Get_SphereKinectPosition(18), kinectFloor);
                    double last_paramater = first_head + second_neck + third_spineShoulder + fouth_spine + fouth_hip + five_hipLeft + six_kneeLeft + seven_ankleLeft;

                    return (float)last_paramater;
                    
                }
                else
                    return -1; //Point not found
            }
            catch (Exception ex)
            {
                // Any exception returns -1, for example a null sphereList or an index outside the
                // depth frame.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return -1;
            }

        }
    }
}
