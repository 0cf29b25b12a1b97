/*
 * Turns Kinect body joints into sphere lists for one of three slots (0 live, 1 play1, 2 play2),
 * appends tracking points to per-slot histories, and stores the frame settings before a redraw.
 * Charge_NewJointsValues picks a body and may correct its positions against a floor plane. Under
 * Fusion_Lock it then rebuilds or updates that slot's sphere list, and afterwards it refreshes the
 * slot's joint measure control. The Charge_NewTracking overloads send point lists to the slot's
 * tracking or marker store; the one-argument overload reads them from the sphere list that
 * Charge_NewJointsValues maintains. Paint copies its arguments into instance fields under
 * MainWindow.thisLock and then draws at once.
 */
using MathNet.Numerics.LinearAlgebra.Complex;
using Microsoft.Kinect;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Media.Media3D;


namespace DRABEVEL
{
  partial class OpenTK_Body
  {
    /// <summary>
    /// A numPlayer outside 0–2 still builds a sphere list, but it is stored in no field, and no
    /// measure control is updated.
    /// </summary>
    public static void Charge_NewJointsValues(byte numPlayer, Microsoft.Kinect.Vector4 floorClipPlane, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, List<HandState> listHandLeftState, List<HandState> listHandRightState, short activeBody)
    {

      // Scale from sensor units to scene units: a joint at X = 0.5 becomes a sphere at X = 5. The
      // same value is passed to AddSphere as a ushort.
      int bodyJoint_SphereList_Zoom = 10;

      // dic holds the corrected positions and dicSpineBase the raw sensor positions. Both are
      // keyed by joint type, so the sphere loops can look up the raw position that pairs with each
      // corrected one.
      Dictionary<JointType, Joint> dic = new Dictionary<JointType, Joint>();
      Dictionary<JointType, Joint> dicSpineBase = new Dictionary<JointType, Joint>();

      IReadOnlyDictionary<JointType, Joint> jointToDraw = null;

      if (listOfjoints.Count > 0)
      {

        // An out-of-range index falls back to the first body: with 2 bodies and activeBody 3, body
        // 0 is used. A negative activeBody skips the copy, so both dictionaries stay empty.
        if (listOfjoints.Count <= activeBody)
          activeBody = 0;

        if (activeBody >= 0)
        {
          jointToDraw = listOfjoints[activeBody];
          for (int i = 0; i < jointToDraw.Count; i++)
          {
            Joint joint = new Joint();
            joint.JointType = jointToDraw.ElementAt(i).Value.JointType;



            // Thumbs are left out unless PaintTumb_Flag is set. This changes the dictionary count,
            // which the rebuild test below compares with the sphere count.
            if (MainWindow.PaintTumb_Flag || ((joint.JointType != JointType.ThumbLeft) && (joint.JointType != JointType.ThumbRight)))
            {
              joint.TrackingState = jointToDraw.ElementAt(i).Value.TrackingState;

              Vector3 v31 = new Vector3(jointToDraw.ElementAt(i).Value.Position.X, jointToDraw.ElementAt(i).Value.Position.Y, jointToDraw.ElementAt(i).Value.Position.Z);

              //vector口ずけの補正
              if (MainWindow.Special_CameraAngle_Correct)
              {
                // The special floor plane takes priority over the sensor's floor clip plane. If
                // neither flag is set, the positions stay uncorrected.
                v31 = _3D_geometric.AngleCorrect_Floor(v31, MainWindow.Special_FloorPlane);
              }
              else
              {
                if (MainWindow.CameraAngle_Correct)
                  v31 = _3D_geometric.AngleCorrect_Floor(v31, floorClipPlane);
              }

              joint.Position.X = v31.X;
              joint.Position.Y = v31.Y;
              joint.Position.Z = v31.Z;
              dic.Add(jointToDraw.ElementAt(i).Key, joint);

              // Joint is a struct, so dic.Add stored a copy. Overwriting joint with the raw
              // position here leaves the corrected entry in dic untouched.
              joint.Position.X = jointToDraw.ElementAt(i).Value.Position.X;
              joint.Position.Y = jointToDraw.ElementAt(i).Value.Position.Y;
              joint.Position.Z = jointToDraw.ElementAt(i).Value.Position.Z;
              dicSpineBase.Add(jointToDraw.ElementAt(i).Key, joint);
            }
          }
        }

        // The slot's sphere-list fields are read and replaced only inside this lock.
        lock (Fusion_Lock) 
        {
          //Viene ACA siempre
          SpheresList bodyJoint_sphereList = null;
          System.Drawing.Color bodyJoint_SphereColor = Color.Green;

          switch (numPlayer)
          {
            case 0:
              bodyJoint_SphereColor = MainWindow.joinColor_Live;
              bodyJoint_sphereList = bodyJoint_sphereList_Live;
              break;
            case 1:
              bodyJoint_SphereColor = MainWindow.joinColor_Play1;
              bodyJoint_sphereList = bodyJoint_sphereList_Play1;
              break;
            case 2:
              bodyJoint_SphereColor = MainWindow.joinColor_Play2;
              bodyJoint_sphereList = bodyJoint_sphereList_Play2;
              break;
          }
          // The list is rebuilt when it is missing, empty, or its size differs from the joints
          // kept. For example, if 25 joints were kept and thumbs are then hidden, 23 ≠ 25 forces a
          // rebuild; otherwise the existing spheres are moved in place.
          bool condicion0 = (bodyJoint_sphereList == null);
          bool condicion1 = (condicion0) || (bodyJoint_sphereList.Count == 0);
          bool condicion11 = false;
          if (!condicion1)
            condicion11 = (bodyJoint_sphereList.Count != dicSpineBase.Count);
          if (condicion1 || condicion11)
          {
            // The new list is written back to the slot's field so that the next frame takes the
            // update branch.
            bodyJoint_sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
            if (numPlayer == 0)
            {
              bodyJoint_sphereList_Live = bodyJoint_sphereList;
            }
            if (numPlayer == 1)
            {
              bodyJoint_sphereList_Play1 = bodyJoint_sphereList;
            }
            if (numPlayer == 2)
            {
              bodyJoint_sphereList_Play2 = bodyJoint_sphereList;
            }

            bodyJoint_sphereList.SelectColor = Color.Red;
            int cont = 0;
            // Spheres are added in dic's enumeration order. The update branch addresses them by
            // position cont, so it relies on dic yielding joints in that same order every frame.
            foreach (Joint item in dic.Values)
            {
              Joint item2 = item;
              // Each sphere receives the corrected and the raw position, both scaled by the zoom,
              // plus the bone radius, the zoom, the joint type and the tracking state.
              bodyJoint_sphereList.AddSphere(bodyJoint_SphereColor, (float)item.Position.X * bodyJoint_SphereList_Zoom, (float)item.Position.Y * bodyJoint_SphereList_Zoom, (float)item.Position.Z * bodyJoint_SphereList_Zoom,
                                                                    (float)dicSpineBase[item.JointType].Position.X * bodyJoint_SphereList_Zoom, (float)dicSpineBase[item.JointType].Position.Y * bodyJoint_SphereList_Zoom, (float)dicSpineBase[item.JointType].Position.Z * bodyJoint_SphereList_Zoom,
                                                                    MainWindow.sphereBoneRadio, (ushort)bodyJoint_SphereList_Zoom, item.JointType, item.TrackingState);
              cont += 1;
            }
          }
          else
          {
            int cont = 0;
            foreach (Joint item in dic.Values)
            {
              Joint item2 = item;
              // Tracked joints keep the configured bone radius. Inferred or untracked joints
              // shrink to 0.1 so they barely show.
              if (item2.TrackingState == TrackingState.Tracked)
              {
                bodyJoint_sphereList.ModifPositionSphere(cont, (float)item.Position.X * bodyJoint_SphereList_Zoom, (float)item.Position.Y * bodyJoint_SphereList_Zoom, (float)item.Position.Z * bodyJoint_SphereList_Zoom,
                                                               (float)dicSpineBase[item.JointType].Position.X * bodyJoint_SphereList_Zoom, (float)dicSpineBase[item.JointType].Position.Y * bodyJoint_SphereList_Zoom, (float)dicSpineBase[item.JointType].Position.Z * bodyJoint_SphereList_Zoom,
                                                               bodyJoint_SphereColor, MainWindow.sphereBoneRadio, item.TrackingState);
              }
              else
              {
                bodyJoint_sphereList.ModifPositionSphere(cont, (float)item.Position.X * bodyJoint_SphereList_Zoom, (float)item.Position.Y * bodyJoint_SphereList_Zoom, (float)item.Position.Z * bodyJoint_SphereList_Zoom,
                                                               (float)dicSpineBase[item.JointType].Position.X * bodyJoint_SphereList_Zoom, (float)dicSpineBase[item.JointType].Position.Y * bodyJoint_SphereList_Zoom, (float)dicSpineBase[item.JointType].Position.Z * bodyJoint_SphereList_Zoom,
                                                               bodyJoint_SphereColor, 0.1f, item.TrackingState);
              }

              cont++;
            }
          }
        }

        // Outside the lock, the slot's measure control is refreshed only when it exists, measures
        // joints and the slot's maximum body count is above zero.
        if (numPlayer == 0) //live
        {
          if (DRABEVEL.Measure.MeasureHelper.measureControlLive != null)
          {
            if (DRABEVEL.Measure.MeasureHelper.measureControlLive.MeasureType == DRABEVEL.Measure.MeasureControlType.JOINT)
            {
              if (MainWindow.maxNumBodyLive > 0)
              {
                DRABEVEL.Measure.MeasureHelper.measureControlLive.UpdateInfo(bodyJoint_sphereList_Live);
              }
            }
          }
        }
        else if (numPlayer == 1) //play1
        {
          if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
          {
            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1.MeasureType == DRABEVEL.Measure.MeasureControlType.JOINT)
            {
              if (MainWindow.maxNumBody1 > 0)
              {
                DRABEVEL.Measure.MeasureHelper.measureControlPlay1.UpdateInfo(bodyJoint_sphereList_Play1);
              }
            }
          }
        }
        else if (numPlayer == 2) //play2
        {
          if (DRABEVEL.Measure.MeasureHelper.measureControlPlay2 != null)
          {
            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay2.MeasureType == DRABEVEL.Measure.MeasureControlType.JOINT)
            {
              if (MainWindow.maxNumBody2 > 0)
              {
                DRABEVEL.Measure.MeasureHelper.measureControlPlay2.UpdateInfo(bodyJoint_sphereList_Play2);
              }
            }
          }

        }
      }
    }


    /// <summary>
    /// Collects the current points, indices and tracking flags from the slot's sphere list into
    /// fresh lists, then appends them to that slot's tracking history. Other numPlayer values do
    /// nothing.
    /// </summary>
    public static void Charge_NewTrackingValues(byte numPlayer)
    {
      List<Vector3> trakingPointList = new List<Vector3>();
      List<int> trakingPointIndex = new List<int>();
      List<bool> isJointTracked = new List<bool>();

      switch (numPlayer)
      {
        case 0:
          bodyJoint_sphereList_Live.GetTrakingPoints(trakingPointList, trakingPointIndex, isJointTracked);
          myTraking_Live.Add(trakingPointList, trakingPointIndex, isJointTracked);
          break;
        case 1:
          bodyJoint_sphereList_Play1.GetTrakingPoints(trakingPointList, trakingPointIndex, isJointTracked);
          myTraking_Play1.Add(trakingPointList, trakingPointIndex, isJointTracked);
          break;
        case 2:
          bodyJoint_sphereList_Play2.GetTrakingPoints(trakingPointList, trakingPointIndex, isJointTracked);
          myTraking_Play2.Add(trakingPointList, trakingPointIndex, isJointTracked);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Appends points supplied by the caller to the slot's tracking history instead of reading them
    /// from the sphere list. Unknown slots are ignored.
    /// </summary>
    public static void Charge_NewTrackingValues(byte numPlayer, List<Vector3> trakingPointList, List<int> trakingPointIndex, List<bool> jointsTrackingState)
    {
      switch (numPlayer)
      {
        case 0:
          myTraking_Live.Add(trakingPointList, trakingPointIndex, jointsTrackingState);
          break;
        case 1:
          myTraking_Play1.Add(trakingPointList, trakingPointIndex, jointsTrackingState);
          break;
        case 2:
          myTraking_Play2.Add(trakingPointList, trakingPointIndex, jointsTrackingState);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Same as the previous overload, but also passes the time stamp for the entry to the slot's
    /// tracking store.
    /// </summary>
    public static void Charge_NewTrackingValues(byte numPlayer, List<Vector3> trakingPointList, List<int> trakingPointIndex, List<bool> jointsTrackingState, TimeSpan time)
    {
      switch (numPlayer)
      {
        case 0:
          myTraking_Live.Add(trakingPointList, trakingPointIndex, jointsTrackingState, time);
          break;
        case 1:
          myTraking_Play1.Add(trakingPointList, trakingPointIndex, jointsTrackingState, time);
          break;
        case 2:
          myTraking_Play2.Add(trakingPointList, trakingPointIndex, jointsTrackingState, time);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Sends the points to the slot's marker tracking store rather than its joint store.
    /// </summary>
    public static void Charge_NewTrackingMarkerValues(byte numPlayer, List<Vector3> trakingPointList, List<int> trakingPointIndex, List<bool> jointsTrackingState)
    {
      switch (numPlayer)
      {
        case 0:
          myTrakingMarker_Live.Add(trakingPointList, trakingPointIndex, jointsTrackingState);
          break;
        case 1:
          myTrakingMarker_Play1.Add(trakingPointList, trakingPointIndex, jointsTrackingState);
          break;
        case 2:
          myTrakingMarker_Play2.Add(trakingPointList, trakingPointIndex, jointsTrackingState);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Stores every drawing input for the next render, then renders. The lists are held by
    /// reference, so the caller's later changes to them show up in the drawing.
    /// </summary>
    public void Paint(ushort numBody, Microsoft.Kinect.Vector4 floorClipPlane, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, Vector2[,] covarianceMatrix,
                 List<HandState> listHandLeftState, List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations, ushort angleX, ushort angleY,
                 bool guideLine, bool marker, bool kagami, byte bone, byte depth3D, bool fusion, long numFrame = 0,
                 HpgHough myMarker = null,
                 _2D_CoordinatePoints _2D_Points = null, PointCloud pointCloud = null)
    {
      lock (MainWindow.thisLock)
      {
        this.guideLine = guideLine;
        this.marker = marker;
        this.kagami = kagami;
        this.bone = bone;
        this.depth3D = depth3D;
        this.fusion = fusion;
        this.angleX = angleX;
        this.angleY = angleY;
        this.numFrame = numFrame;
        this.floorClipPlane = floorClipPlane;

        // The body count always follows the list actually supplied, so drawing never indexes past
        // listOfjoints.
        if (numBody != listOfjoints.Count)
          numBody = (ushort)(listOfjoints.Count);
        numBody3D = numBody;
        listOfjoints3D = listOfjoints;
        listHandLeftState3D = listHandLeftState;
        listHandRightState3D = listHandRightState;
        this.covarianceMatrix = covarianceMatrix;
        this.myMarker = myMarker;
        this._2D_Points = _2D_Points;
        this.pointCloud = pointCloud;
      }

      // Renders synchronously on the calling thread with null event args, after the lock is
      // released so the paint handler can take it itself.
      glControl_Paint(glc, null);
    }
  }
}
