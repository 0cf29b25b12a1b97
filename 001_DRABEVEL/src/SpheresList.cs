/*
 * Holds the spheres of one 3D model, either body joints or tracked marker pairs, and draws them
 * with OpenTK together with selections, axes, angle arcs and labels. Each frame, measured marker
 * points are queued by CalculeteMoreCloseBeforePosition. RefreshMarkerPosition then matches them
 * to sphere pairs, or RefreshRodEndPosition copies them by index, and both empty the queue. Mouse
 * picks drive the select0 to select3 state, whose chosen indexes feed the distance line, the
 * three-point angle and the clipboard text. The angle methods compare a bone with an axis, a base
 * bone or a stored pose within a body plane, and they return degrees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using OpenTK;
using Microsoft.Kinect;
using System.Windows;

namespace DRABEVEL
{
    //このクラスは表示される骨格情報のリストを保持する
    public class SpheresList
    {
        /// <summary>
        /// Upper limit on marker pairs. RefreshMarkerPosition only creates new spheres while the
        /// list holds fewer than twice this value, so with 100 the check stops at 200 spheres.
        /// Being static, the value is shared by every instance.
        /// </summary>
        public static byte Max_NumOfMarker = 100;

        /// <summary>
        /// Chooses which transparency level Draw uses for unselected spheres. The constructor
        /// always overwrites this default with its argument.
        /// </summary>
        private TypeOfSpheresList typeOfSpheresList = new TypeOfSpheresList();

        /// <summary>
        /// Kind of model held: body joints registered by joint type, or anonymous marker spheres
        /// kept in pairs of adjacent slots.
        /// </summary>
        public enum TypeOfSpheresList
        {
            Bone,
            Marker
        }

        /// <summary>
        /// Largest arc DrawCompareBonesOnPlane lets DrawArc_On_BasicPlaneAngle sweep: _180 maps to
        /// π radians and _270 to 1.5π.
        /// </summary>
        public enum TypeOfAngleDivision
        {
            _180,
            _270
        }

        /// <summary>
        /// Number of consecutive frames a marker pair may go unmatched in RefreshMarkerPosition
        /// before MarkerNotUpdated deletes it. Below this count the pair is only greyed.
        /// </summary>
        const int NumberOfFrameWithOutRefresh = 15;

        /// <summary>
        /// Joint numbers used as sphere indexes in bone lists. Index-based logic such as
        /// GetConnectedSphere, CheckAngle_SelectedSpheres and the special pairs in GetEulerAngle2
        /// and GetEulerAngle3 hits the intended joints only when each sphere sits at the list
        /// position given here, for example SpineShoulder at 20 and ShoulderRight at 8.
        /// </summary>
        public enum JointType
        {
            SpineBase = 0,
            SpineMid = 1,
            Neck = 2,
            Head = 3,
            ShoulderLeft = 4,
            ElbowLeft = 5,
            WristLeft = 6,
            HandLeft = 7,
            ShoulderRight = 8,
            ElbowRight = 9,
            WristRight = 10,
            HandRight = 11,
            HipLeft = 12,
            KneeLeft = 13,
            AnkleLeft = 14,
            FootLeft = 15,
            HipRight = 16,
            KneeRight = 17,
            AnkleRight = 18,
            FootRight = 19,
            SpineShoulder = 20,
            HandTipLeft = 21,
            ThumbLeft = 22,
            HandTipRight = 23,
            ThumbRight = 24,

        }

        /// <summary>
        /// Receives the text blocks the drawing methods build for copying. When it is null those
        /// methods skip that step. DrawComparePoint and DrawComparePointMarker write to
        /// _2D_CoordinatePoints' static manager instead of this one.
        /// </summary>
        public _2DTextDisplay_ClipBoardManage textDisplay_ClipBoardManage = null;

        /// <summary>The body plane of DrawCompareBonesOnPlane (1 frontal XY, 2 sagittal YZ, 3 horizontal XZ).</summary>
        public enum Plane
        {
            Frontal = 1,
            Sagittal = 2
        }

        /// <summary>The same planes named by the view they are seen in: the camera image, the side, the depth from above.</summary>
        public enum ViewCoordinateID
        {
            PHASE_2D = 1,
            PHASE_3D = 2,
            PHASE_DEPTH_3D = 3
        }

        /// <summary>Index of the trunk angles in GetEulerAngle3's result (frontal plane, sagittal plane).</summary>
        public enum Angle3
        {
            TrunkLeftRight = 0,
            TrunkFrontBack = 1
        }

        /// <summary>
        /// Axis numbering 0, 1, 2 for X, Y and Z.
        /// </summary>
        public enum TypeOfAxes
        {
            X = 0,
            Y = 1,
            Z = 2
        }

        /// <summary>The 3D bone switch of a view (its byte value): joints and bones off, or the body off with its joints shown.</summary>
        public static class Bone
        {
            public const byte JOINT_DESENABLE = 0;
            public const byte BODY_DESENABLE = 2;
        }

        /// <summary>
        /// Selection progress, that is, how many distinct spheres MenuSelect_Click has chosen, from
        /// none (select0) to three (select3).
        /// </summary>
        public enum tipoState
        {
            select0,
            select1,
            select2,
            select3
        }

        /// <summary>
        /// The kind defaults to Bone, which makes Draw use the joint transparency. Pass Marker for
        /// marker models so the marker transparency level is used instead.
        /// </summary>
        public SpheresList(TypeOfSpheresList typeOfSpheresList = TypeOfSpheresList.Bone)
        {
            this.typeOfSpheresList = typeOfSpheresList;
        }

        /// <summary>
        /// Number of spheres in the list, including any that are not registered in
        /// jointSphere_Access.
        /// </summary>
        public int Count
        {
            get { return spheresList.Count; }
        }

        /// <summary>
        /// Colour used for selected spheres and for the selection lines drawn by Draw.
        /// </summary>
        private System.Drawing.Color selectColor = System.Drawing.Color.Red;

        private System.Collections.Generic.List<int> blueBoneList = new List<int>();

        private List<int> BlueBoneList
        {
            get
            {
                return blueBoneList;
            }
        }

        public void Clear_BlueBoneList()
        {
            blueBoneList.Clear();
        }

        //選択しているスフィアのIndex
        int sphereSelect1_index = 0;
        /// <summary>
        /// Second and third chosen sphere. Each is meaningful only once state has reached select2
        /// or select3, because MenuClear_Click returns to select0 without resetting these indexes.
        /// </summary>
        int sphereSelect2_index = 0;
        int sphereSelect3_index = 0;

        /// <summary>
        /// Index of the sphere flagged mouse_over by the last hover check, kept so that the next
        /// check can clear that flag before searching again.
        /// </summary>
        int sphereMouseOver_index = 0;

        /// <summary>
        /// Ray helper shared by both picking methods. Each call resets it with SetMouse before
        /// measuring any distances.
        /// </summary>
        RayPick rayPick = new RayPick();

        bool drawLine = true;
        //2選択目以降で線分を表示するか表示しないか

        

        double distant_SelectedSpheres = 0;
        //1選択目以降で線分の距離

        bool showDistantInfo = false;
        //2選択目以降で距離を表示するか

        public bool TwoMarkerCompare = false;

        /// <summary>
        /// new tipoState() is the enum's zero value, select0, so a new list starts with nothing
        /// chosen.
        /// </summary>
        tipoState state = new tipoState();
        //どの段階で選択しているか

        public List<OpenTK.Vector3> Get_ListCoordinete()
        {
            // Collects the display positions of spheres flagged by changeCoordinete, in list
            // order. An empty list or no flagged spheres gives an empty result.
            List<OpenTK.Vector3> list = new List<Vector3>();
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (spheresList[i].coordinate)
                    list.Add(new Vector3(spheresList[i].x, spheresList[i].y, spheresList[i].z));
            }
            return list;
        }

        /// <summary>
        /// Display positions filtered by kind. Coordinate keeps spheres flagged coordinate,
        /// DeltaAngle keeps those flagged showDeltaAngle, and Trace keeps every sphere. Any other
        /// filter value adds nothing.
        /// </summary>
        public List<OpenTK.Vector3> Get_ListCoordinete(FilterType filter)
        {
            List<OpenTK.Vector3> list = new List<Vector3>();
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (filter == FilterType.Coordinate)
                {
                    if (spheresList[i].coordinate)
                        list.Add(new Vector3(spheresList[i].x, spheresList[i].y, spheresList[i].z));
                }
                else if (filter == FilterType.DeltaAngle)
                {
                    if (spheresList[i].showDeltaAngle)
                        list.Add(new Vector3(spheresList[i].x, spheresList[i].y, spheresList[i].z));
                }
                else if(filter==FilterType.Trace)
                {
                    list.Add(new Vector3(spheresList[i].x, spheresList[i].y, spheresList[i].z));
                }    
            }

            return list;
        }

        /// <summary>
        /// Same filtering as the display version, but this returns the sensor coordinates divided
        /// by 10, the scale also used by Get_SphereKinectPosition and CheckDistant_KinectInfo. For
        /// example, kinectX 250 becomes 25.
        /// </summary>
        public List<Vector3> Get_ListKinectCoordinete(FilterType filter)
        {
            List<Vector3> list = new List<Vector3>();
            for (int i = 0; i < spheresList.Count; i++)
            {
                // Coordinate and Trace share this test. The single & still evaluates both
                // operands, which only reads two fields.
                if ((filter == FilterType.Coordinate & spheresList[i].coordinate) || filter == FilterType.Trace)
                    list.Add(new Vector3(spheresList[i].kinectX / 10, spheresList[i].kinectY / 10, spheresList[i].kinectZ / 10));
                else if (filter == FilterType.DeltaAngle)
                {
                    if (spheresList[i].showDeltaAngle)
                        list.Add(new Vector3(spheresList[i].kinectX / 10, spheresList[i].kinectY / 10, spheresList[i].kinectZ / 10));
                }
            }

            return list;
        }

        /// <summary>
        /// Sensor coordinates divided by 10, for spheres flagged coordinate or for every sphere
        /// when all is true.
        /// </summary>
        public List<Vector3> Get_ListKinectCoordinete(bool all=false)
        {
            List<Vector3> list = new List<Vector3>();
            for (int i = 0; i < spheresList.Count; i++)
            {
                // | is the non-short-circuit or, so with all set every sphere passes whatever its
                // flag.
                if(spheresList[i].coordinate|all)
                    list.Add(new Vector3(spheresList[i].kinectX/10, spheresList[i].kinectY/10, spheresList[i].kinectZ/10));
            }
            return list;
        }

        /// <summary>
        /// Sensor position of one sphere at the same divided-by-10 scale. An index outside the list
        /// throws from the list indexer.
        /// </summary>
        public Vector3 Get_SphereKinectPosition(int i)
        {
            return new Vector3(spheresList[i].kinectX / 10, spheresList[i].kinectY / 10, spheresList[i].kinectZ / 10);
        }

        /// <summary>
        /// Returns indexes rather than positions, with the same Coordinate and DeltaAngle filters.
        /// Trace has no branch here, so it yields an empty list.
        /// </summary>
        public List<int> Get_ListIndexCoordinete(FilterType filter)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (filter == FilterType.Coordinate)
                {
                    if (spheresList[i].coordinate)
                        list.Add(i);
                }
                else if (filter == FilterType.DeltaAngle)
                {
                    if (spheresList[i].showDeltaAngle)
                        list.Add(i);
                }
            }
            return list;
        }

        /// <summary>
        /// Indexes of the spheres flagged coordinate, in ascending order.
        /// </summary>
        public List<int> Get_ListIndexCoordinete()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (spheresList[i].coordinate)
                    list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Reverse lookup from sphere to joint type. For each sphere passing the filter, First
        /// scans jointSphere_Access for the entry holding that very object. Sphere does not
        /// override Equals, so the match is by reference, and only spheres added through the
        /// joint-type overloads or GetCopyJointList can be found.
        /// </summary>
        public List<SpheresList.JointType> Get_ListJointType(FilterType filter)
        {
            List<JointType> list_joint = new List<JointType>();
            for (int i = 0; i < spheresList.Count; i++)
            {
                try
                {
                    if (filter == FilterType.Coordinate)
                    {
                        if (spheresList[i].coordinate)
                        {
                            // A sphere missing from the dictionary, as in marker lists, makes
                            // First throw. The empty catch below swallows that, so such spheres
                            // are simply left out of the result.
                            var temp_joint = jointSphere_Access.First(x => x.Value.Equals(spheresList[i]));
                            list_joint.Add(temp_joint.Key);
                        }
                    }
                    else if (filter == FilterType.DeltaAngle)
                    {
                        if (spheresList[i].showDeltaAngle)
                        {
                            var temp_joint = jointSphere_Access.First(x => x.Value.Equals(spheresList[i]));
                            list_joint.Add(temp_joint.Key);
                        }
                    }
                    else if (filter == FilterType.Trace)
                    {
                        var temp_joint = jointSphere_Access.First(x => x.Value.Equals(spheresList[i]));
                        list_joint.Add(temp_joint.Key);
                    }
                }
                catch (Exception) { }
            }

            return list_joint;
        }

        /// <summary>
        /// Clears the coordinate flag of every sphere, which empties what the Coordinate filters
        /// return.
        /// </summary>
        public void ClearCoordinetes()
        {
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (spheresList[i].coordinate)
                    spheresList[i].coordinate = false;
            }
        }

        /// <summary>
        /// Maps a joint type to the same Sphere object stored in spheresList, so a write through
        /// either is seen by both. Only the AddSphere overloads taking a joint type add entries,
        /// and Dictionary.Add throws on a type that is already present.
        /// </summary>
        public Dictionary<SpheresList.JointType, SpheresList.Sphere> jointSphere_Access = new Dictionary<JointType, Sphere>();
        //キーでも値でもListのSphereにアクセスできる


        public List<SpheresList.Sphere> spheresList = new List<Sphere>();
        //表示される骨格をフレーム毎に保存するリスト

        List<NewPosition> newPositonList = new List<NewPosition>();
        //1フレーム内に取得した各Markerの3D座標をNewPositionクラスでリストで保存する

        public class Sphere
        {
            /// <summary>
            /// Display-space position. Draw, picking, distances and the angle methods all work on
            /// these three values.
            /// </summary>
            public float x;
            /// <summary>
            /// Sensor-space X. The Get_ListKinect and *_KinectInfo methods divide it by 10, while
            /// the clipboard text prints it unscaled.
            /// </summary>
            public float kinectX;
            public float y;
            public float kinectY;
            public float z;
            public float kinectZ;
            /// <summary>
            /// Radius used for drawing and also as the hit distance in ray picking.
            /// </summary>
            public float radio;
            /// <summary>
            /// Sector count passed to _3D_geometric.Sphere when the sphere is drawn.
            /// </summary>
            public ushort sector;
            /// <summary>
            /// Set by MenuSelect_Click. Selected spheres are drawn in selectColor at full opacity.
            /// </summary>
            public bool selected;
            /// <summary>
            /// Marks a tracked sphere. changeTraking sets it and paints the sphere DeepSkyBlue, and
            /// ModifPositionSphere keeps that colour while the flag stays set.
            /// </summary>
            public bool traking;           
            /// <summary>
            /// Flag read by the Coordinate filters. changeCoordinete sets it and ClearCoordinetes
            /// clears it.
            /// </summary>
            public bool coordinate;
            /// <summary>
            /// Flag read by the DeltaAngle filters, set by ShowAngle(int).
            /// </summary>
            public bool showDeltaAngle;

            /// <summary>
            /// Set by CheckRayPick_mouseOver. While it holds, Draw enlarges the sphere by
            /// selectedSphereBoneRadio_Increment.
            /// </summary>
            public bool mouse_over;
            /// <summary>
            /// A default Color is the empty value until an AddSphere overload or
            /// ModifPositionSphere assigns a real colour.
            /// </summary>
            public System.Drawing.Color color = new System.Drawing.Color();

            /// <summary>
            /// Set by MenuShowAxis_Click for one sphere at a time. DrawAxis draws axes and planes
            /// only around spheres with this flag.
            /// </summary>
            public bool showingAxis;

            /// <summary>
            /// Defaults to Tracking. GetTrakingPoints reports true only for this state.
            /// </summary>
            public JointTrackingState jointTrackingState = JointTrackingState.Tracking;

            public enum JointTrackingState
            {
                No_Trcaking,
                Infered,
                Tracking
            }

            /// <summary>
            /// 各マーカー毎のMarkeronの3D座標更新や削除を行うためのカウンター
            /// フレームン間でNumberOfFrameWithOutRefresh以上更新がない場合は削除判定される
            /// </summary>
            public int numberOfFrameWithOutRefresh;

            /// <summary>
            /// 前額面平面との角度を計算するかどうか
            /// </summary>
            public bool frontPlaneAngle = false;

            /// <summary>
            /// 矢状面平面との角度を計算するかどうか
            /// </summary>
            public bool sagittalPlaneAngle = false;

            /// <summary>
            /// 水平面平面との角度を計算するかどうか
            /// </summary>
            public bool horizontalPlaneAngle = false;

            /// <summary>
            /// Set by DrawCompareBonesOnPlane on the base sphere it measures against.
            /// </summary>
            public bool compare_baseBone = false;

            /// <summary>
            /// Flag set by SetTrakingAreaCenter and listed by GetTrakingAreaCenter.
            /// </summary>
            public bool trakingAreaCenter;

            /// <summary>
            /// Flag set by SetTrakingSpeedActive and listed by GetTrakingSpeedActive.
            /// </summary>
            public bool isTrakingSpeedActive;

            /// <summary>
            /// Set by SetTrakingBox. DelTraking and ClearTraking clear it together with traking.
            /// </summary>
            public bool isTrackingBox;

            public Sphere() { }

            /// <summary>
            /// Field-by-field copy that takes every field of the class. All of them are value
            /// types, Color included, so the copy shares no state with the source.
            /// </summary>
            public Sphere(Sphere copySphere) : this()
            {
                x = copySphere.x;
                y = copySphere.y;
                z = copySphere.z;
                kinectY = copySphere.kinectY;
                kinectX = copySphere.kinectX;
                kinectZ = copySphere.kinectZ;
                radio = copySphere.radio;
                sector = copySphere.sector;
                selected = copySphere.selected;
                traking = copySphere.traking;
                coordinate = copySphere.coordinate;
                showDeltaAngle = copySphere.showDeltaAngle;
                mouse_over = copySphere.mouse_over;
                color = copySphere.color;
                showingAxis = copySphere.showingAxis;
                numberOfFrameWithOutRefresh = copySphere.numberOfFrameWithOutRefresh;
                frontPlaneAngle = copySphere.frontPlaneAngle;
                sagittalPlaneAngle = copySphere.sagittalPlaneAngle;
                horizontalPlaneAngle = copySphere.horizontalPlaneAngle;
                compare_baseBone = copySphere.compare_baseBone;
                jointTrackingState = copySphere.jointTrackingState;
                trakingAreaCenter = copySphere.trakingAreaCenter;
                isTrakingSpeedActive = copySphere.isTrakingSpeedActive;
                isTrackingBox = copySphere.isTrackingBox;
            }

            /// <summary>
            /// Returns an independent copy through the copy constructor. GetCopyJointList and
            /// GetCopyMarker build their lists from these copies.
            /// </summary>
            public Sphere GetCopy()
            {
                Sphere copy = new Sphere(this);
                return copy;
            }
        }

        #region Animation対応

        /// <summary>
        /// Queues one measured marker point for RefreshMarkerPosition. For each existing sphere it
        /// stores the distance to that sphere's display position, indexed by sphere index, and
        /// keeps the index of the nearest one as moreCloseIndex. Example: distances 5, 2, 3 give
        /// moreCloseIndex 1. With no spheres the index stays -1, which later marks the point as
        /// new.
        /// </summary>
        public void CalculeteMoreCloseBeforePosition(float x, float y, float z,
            float kinectX, float kinectY, float kinectZ)
        {
            NewPosition temp = new NewPosition();

            temp.x = x;
            temp.y = y;
            temp.z = z;
            temp.kinectX = kinectX;
            temp.kinectY = kinectY;
            temp.kinectZ = kinectZ;

            int temp2 = 0;
            foreach (Sphere i in spheresList)
            {
                // Distance is measured against display coordinates only. The sensor values are
                // carried along untouched.
                double temp_dist = CheckDistant_SphereToPoint(temp2, x, y, z);
                if (temp.moreCloseIndex == -1)
                    temp.moreCloseIndex = temp2;
                else
                {
                    // The new distance is compared before it is appended, and only a strictly
                    // smaller one wins, so on a tie the earlier sphere keeps the claim.
                    if (temp_dist < temp.distantWhitBeforePosition[temp.moreCloseIndex])
                        temp.moreCloseIndex = temp2;
                }
                temp.distantWhitBeforePosition.Add((float)temp_dist);
                temp2++;

            }
            // Queue order matters, because RefreshMarkerPosition treats queue slots 2k and 2k+1 as
            // the two ends of one marker pair.
            newPositonList.Add(temp);
        }

        /// <summary>
        /// One queued measured point, with its distance to every sphere at queue time and the
        /// sphere index currently claiming it.
        /// </summary>
        private class NewPosition
        {
            public float x;
            public float kinectX;
            public float y;
            public float kinectY;
            public float z;
            public float kinectZ;

            /// <summary>
            /// Sphere index this point is assigned to. If it is still -1 after matching, no sphere
            /// took it, and RefreshMarkerPosition creates a new sphere from it.
            /// </summary>
            public int moreCloseIndex = -1;
            /// <summary>
            /// The distance to sphere k is at position k, so the list is as long as the sphere
            /// count was when the point was queued.
            /// </summary>
            public List<float> distantWhitBeforePosition = new List<float>();
        }

        /// <summary>
        /// Alternative to RefreshMarkerPosition that matches by queue position: queued point i
        /// overwrites sphere i. When the list is too short it appends placeholder spheres with
        /// radius radio and 10 sectors, which are then overwritten. Colour only reaches those new
        /// spheres. The queue is emptied afterwards, and any exception clears the selection
        /// instead.
        /// </summary>
        public void RefreshRodEndPosition(System.Drawing.Color color, float radio)
        {
            try
            {
                for (int i = 0; i < newPositonList.Count; i++)
                {
                    NewPosition temp = newPositonList[i];

                    // Loops until sphere i exists. Points are handled in order, so at most one
                    // sphere is added per point.
                    while (i >= spheresList.Count)
                    {
                        //取得してきたMarkerが今までにないものだったら新しく球を作る
                        AddSphere(color, 0, 0, 0, radio, 10);
                    }

                    spheresList[i].x = temp.x;
                    spheresList[i].y = temp.y;
                    spheresList[i].z = temp.z;
                    spheresList[i].kinectX = temp.kinectX;
                    spheresList[i].kinectY = temp.kinectY;
                    spheresList[i].kinectZ = temp.kinectZ;
                }
                // Emptied so that the next frame's queue starts fresh.
                newPositonList.Clear();
            }
            catch
            {
                MenuClear_Click();//何かバグが発生したら選択をクリア
            }
            
        }



        /// <summary>
        /// ※この処理を実行する前に、これよりnumMarkerが小さい全てのInt型のnumMarkerIndexに対して
        /// Re_CalculeteMoreCloseBeforePosition()を実行しておく必要が有る
        /// </summary>
        /// <param name="numMarker"></param>
        /// <param name="markerOffset"></param>
        /// <param name="closestIndexNewPoint"></param>
        /// <param name="color"></param>
        /// <param name="radio"></param>
        void ModifySpherePosition(int numMarker, int markerOffset,int closestIndexNewPoint, System.Drawing.Color color, float radio)
        {
            // Moves sphere numMarker + markerOffset to queued point closestIndexNewPoint with the
            // given colour and radius, and copies that point's sensor coordinates too.
            ModifPositionSphere(numMarker + markerOffset, newPositonList[closestIndexNewPoint].x, newPositonList[closestIndexNewPoint].y, newPositonList[closestIndexNewPoint].z
                , newPositonList[closestIndexNewPoint].kinectX, newPositonList[closestIndexNewPoint].kinectY, newPositonList[closestIndexNewPoint].kinectZ
                , color, radio);
            // Marks the point as taken so that the tail of RefreshMarkerPosition does not turn it
            // into a new sphere. The value written is numMarker + 1 for either offset.
            newPositonList[closestIndexNewPoint].moreCloseIndex = numMarker + 1;

            // Every other point still claiming the same sphere loses it and is re-assigned to its
            // nearest sphere from index numMarker + 2, the next pair, or to -1 if none remain.
            int index=0;
            foreach(var newpos in newPositonList)
            {
                //closestIndexNewPoint以外でnumMarker + markerOffsetが割り当てられている座標は
                //別のSphereのIndexを再計算する
                if(index!=closestIndexNewPoint&& newpos.moreCloseIndex == numMarker+ markerOffset)
                    Re_CalculeteMoreCloseBeforePosition(index, numMarker + 2);

                index++;
            }

        }

       

        //一度取得したMarkerのIndexを再度計算するためにRe_CalculeteMoreCloseBeforePositionを実行する場合は
        //この関数の処理を実行する前に問題が無い様に調整する必要が有る
        /// <param name="numMarker"></param>
        /// <param name="markerOffset"></param>
        /// <returns>Indexが-1の場合は有効なMarker座標がない事を表す</returns>
        int GetClosestPoint(int numMarker, int markerOffset)
        {
            // Among queued points claiming sphere numMarker + markerOffset, returns the queue
            // index of the one nearest to it, or -1. Each loser, whether an earlier candidate or a
            // later farther point, is re-assigned to its nearest sphere above the target index, so
            // a later pair can still match it. Example: A at 0.8 and B at 0.3 both claim sphere 4.
            // A is taken first, then B replaces it and A is re-searched from sphere 5.
            int index = 0;
            // The start value is overwritten by the first claimant before it is ever compared.
            float minMoreCloseIndex = 10000;
            int closestIndex = -1;

            foreach (NewPosition tempNew in newPositonList)
            {
                if (tempNew.moreCloseIndex == numMarker+ markerOffset)
                {
                    if (closestIndex == -1)
                    {
                        // Distance from this point to the target sphere, read from the table
                        // filled at queue time.
                        minMoreCloseIndex = tempNew.distantWhitBeforePosition[numMarker + markerOffset];

                        closestIndex = index;
                        //最初に見つかった代替マーカー座標を仮の候補にする
                    }
                    else
                    {
                        //既に他の代替マーカー座標が候補として立っている状態でなら
                        if (minMoreCloseIndex > tempNew.distantWhitBeforePosition[numMarker + markerOffset])
                        {
                            //今の代替マーカーの座標がそれ以前の候補座標よりも近い事が確認された場合
                            //以前候補になった座標のアサインマーカーIndexを再計算
                            Re_CalculeteMoreCloseBeforePosition(closestIndex, numMarker + markerOffset + 1);

                            minMoreCloseIndex = tempNew.distantWhitBeforePosition[numMarker + markerOffset];
                            closestIndex = index;


                        }
                        else
                        {
                            //現状の候補座標よりも遠いので
                            //この座標のアサインマーカーIndexを再計算しておく

                            Re_CalculeteMoreCloseBeforePosition(index, numMarker + markerOffset + 1);

                        }
                    }
                }
                index++;
            }

            return closestIndex;
        }

        /// <summary>
        /// Per-frame marker matching. Spheres are handled in pairs (2k, 2k+1) and queued points in
        /// pairs of adjacent slots. For each sphere pair it looks for the point claimed by the even
        /// sphere, or else by the odd sphere, and checks that point's slot partner. An accepted
        /// pair moves both spheres and resets their missed-frame counters, while a pair with no
        /// point goes to MarkerNotUpdated. Points nobody claimed then become new spheres, and the
        /// queue is emptied in every case.
        /// </summary>
        public void RefreshMarkerPosition(System.Drawing.Color color, float radio)
        {
            int distantWeight = 1;
            //取得されているMarkerの辺の距離と取得し直したMarkerの辺の距離を比較するとこで、
            //近い方を選択して場合に足し算される値
            //相対的な値
            try
            {
                // Steps by two because the spheres form pairs. Each pass also reads sphere
                // numMarker + 1.
                for (int numMarker = 0; numMarker < spheresList.Count; numMarker += 2)
                {
                    int closestIndexNewPoint = -1;

                    // Offset 0 targets the even sphere. The found point's partner is its adjacent
                    // slot (even + 1, odd - 1). The pair is rejected when the old sphere pair's
                    // span plus distantWeight is still smaller than the new points' span, e.g. 2 +
                    // 1 < 3.5. In that case the partner is only marked taken and neither sphere
                    // moves. Otherwise sphere numMarker takes the found point and numMarker + 1
                    // takes its partner.
                    closestIndexNewPoint = GetClosestPoint(numMarker, 0);
                    //もしgetできたら

                    if (closestIndexNewPoint != -1)
                    {
                        //もしgetした座標値が奇数だったら
                        //取得座標が↲のような向きにある可能性がある
                        //TrackingIdはH(xxx...x+0)L(xxx...x+1)⤴の順になる


                        if (closestIndexNewPoint % 2 == 0 && _3D_geometric.CheckDistant(
                                new Vector3(spheresList[numMarker].x, spheresList[numMarker].y, spheresList[numMarker].z),
                                new Vector3(spheresList[numMarker + 1].x, spheresList[numMarker + 1].y, spheresList[numMarker + 1].z)) + distantWeight <
                            _3D_geometric.CheckDistant(
                                new Vector3(newPositonList[closestIndexNewPoint].x, newPositonList[closestIndexNewPoint].y, newPositonList[closestIndexNewPoint].z),
                                new Vector3(newPositonList[closestIndexNewPoint + 1].x, newPositonList[closestIndexNewPoint + 1].y, newPositonList[closestIndexNewPoint + 1].z))
                             ||
                            closestIndexNewPoint % 2 != 0 && _3D_geometric.CheckDistant(
                                new Vector3(spheresList[numMarker].x, spheresList[numMarker].y, spheresList[numMarker].z),
                                new Vector3(spheresList[numMarker + 1].x, spheresList[numMarker + 1].y, spheresList[numMarker + 1].z)) + distantWeight <
                            _3D_geometric.CheckDistant(
                                new Vector3(newPositonList[closestIndexNewPoint].x, newPositonList[closestIndexNewPoint].y, newPositonList[closestIndexNewPoint].z),
                                new Vector3(newPositonList[closestIndexNewPoint - 1].x, newPositonList[closestIndexNewPoint - 1].y, newPositonList[closestIndexNewPoint - 1].z)))
                        {
                            //モデルのもはの距離と新しく入れた座標の距離を比べて
                            //新しく入れた方がモデル軸に対してどの様な向きで回転していてもより近い方を選択できるようにする
                            //向きがわかれば、両手の親指にマーカーをつけた場合に片方のマーカーの座標が代用されてしまい大きく座標が
                            //モデルの上下で反転する不具合を回避できる。

                            //ここの処理ではclosestIndexNewPointの左右のMarkerに新規座標をアサインしない処理を行う


                            if (closestIndexNewPoint % 2 == 0)
                                newPositonList[closestIndexNewPoint + 1].moreCloseIndex = numMarker + 1;
                            else
                                newPositonList[closestIndexNewPoint - 1].moreCloseIndex = numMarker + 1;
                        }
                        else
                        {
                            //新規代替マーカー座標をとりあえずアサイン
                            ModifPositionSphere(numMarker, newPositonList[closestIndexNewPoint].x, newPositonList[closestIndexNewPoint].y, newPositonList[closestIndexNewPoint].z
                            , newPositonList[closestIndexNewPoint].kinectX, newPositonList[closestIndexNewPoint].kinectY, newPositonList[closestIndexNewPoint].kinectZ
                            , color, radio);

                            //左右の新規代替マーカー座標をアサインできるかチェックする
                            if (closestIndexNewPoint % 2 == 0)
                                ModifySpherePosition(numMarker, 1, closestIndexNewPoint + 1, color, radio);
                            else
                                ModifySpherePosition(numMarker, 1, closestIndexNewPoint - 1, color, radio);

                            // A successful match resets both counters, so MarkerNotUpdated's count
                            // restarts from zero for this pair.
                            spheresList[numMarker].numberOfFrameWithOutRefresh = 0;
                            spheresList[numMarker + 1].numberOfFrameWithOutRefresh = 0;
                        }

                        // Both the accepted and the rejected case skip the fallback below. A
                        // rejected pair keeps its position and its missed-frame counter unchanged
                        // for this frame.
                        continue;
                    }



                    // Fallback when the even sphere has no claimant: a point claimed by the odd
                    // sphere. Accepted, it moves sphere numMarker + 1, and its partner moves
                    // sphere numMarker, after the same span test as above.
                    closestIndexNewPoint = GetClosestPoint(numMarker, 1);

                    //もしgetできたら
                    if (closestIndexNewPoint != -1)
                    {
                        //もしgetした座標値が奇数だったら
                        //取得座標が↲のような向きにある可能性がある
                        //TrackingIdはH(xxx...x+0)L(xxx...x+1)⤴の順になる


                        if (closestIndexNewPoint % 2 == 0 && _3D_geometric.CheckDistant(
                                new Vector3(spheresList[numMarker].x, spheresList[numMarker].y, spheresList[numMarker].z),
                                new Vector3(spheresList[numMarker + 1].x, spheresList[numMarker + 1].y, spheresList[numMarker + 1].z)) + distantWeight <
                            _3D_geometric.CheckDistant(
                                new Vector3(newPositonList[closestIndexNewPoint].x, newPositonList[closestIndexNewPoint].y, newPositonList[closestIndexNewPoint].z),
                                new Vector3(newPositonList[closestIndexNewPoint + 1].x, newPositonList[closestIndexNewPoint + 1].y, newPositonList[closestIndexNewPoint + 1].z))
                             ||
                            closestIndexNewPoint % 2 != 0 && _3D_geometric.CheckDistant(
                                new Vector3(spheresList[numMarker].x, spheresList[numMarker].y, spheresList[numMarker].z),
                                new Vector3(spheresList[numMarker + 1].x, spheresList[numMarker + 1].y, spheresList[numMarker + 1].z)) + distantWeight <
                            _3D_geometric.CheckDistant(
                                new Vector3(newPositonList[closestIndexNewPoint].x, newPositonList[closestIndexNewPoint].y, newPositonList[closestIndexNewPoint].z),
                                new Vector3(newPositonList[closestIndexNewPoint - 1].x, newPositonList[closestIndexNewPoint - 1].y, newPositonList[closestIndexNewPoint - 1].z)))
                        {
                            //モデルのもはの距離と新しく入れた座標の距離を比べて
                            //新しく入れた方がモデル軸に対してどの様な向きで回転していてもより近い方を選択できるようにする
                            //向きがわかれば、両手の親指にマーカーをつけた場合に片方のマーカーの座標が代用されてしまい大きく座標が
                            //モデルの上下で反転する不具合を回避できる。

                            if (closestIndexNewPoint % 2 == 0)
                                newPositonList[closestIndexNewPoint + 1].moreCloseIndex = numMarker;
                            else
                                newPositonList[closestIndexNewPoint - 1].moreCloseIndex = numMarker;

                        }
                        else
                        {
                            //もしそうでないなら
                            ModifPositionSphere(numMarker + 1, newPositonList[closestIndexNewPoint].x, newPositonList[closestIndexNewPoint].y, newPositonList[closestIndexNewPoint].z
                            , newPositonList[closestIndexNewPoint].kinectX, newPositonList[closestIndexNewPoint].kinectY, newPositonList[closestIndexNewPoint].kinectZ
                            , color, radio);

                            // Offset 0 here sends the partner point to the even sphere of the
                            // pair.
                            if (closestIndexNewPoint % 2 == 0)
                                ModifySpherePosition(numMarker, 0, closestIndexNewPoint + 1, color, radio);
                            else
                                ModifySpherePosition(numMarker, 0, closestIndexNewPoint - 1, color, radio);

                            // Counters are reset as in the even-sphere case.
                            spheresList[numMarker].numberOfFrameWithOutRefresh = 0;
                            spheresList[numMarker + 1].numberOfFrameWithOutRefresh = 0;
                        }

                        continue;
                    }

                    //ここまで来たという事はnumMarker番目のMarkerTrackingIdがロストしたとか
                    //TrackingIdの座標Indexが変わったという事なので
                    MarkerNotUpdated(numMarker);
                }


                //もし新しく見つけたMarkerがspheresList[spheressList.count-1]の地点よりも数が多かったら
                //新しく球を作っていく
                if (spheresList.Count < Max_NumOfMarker * 2)
                {
                    // Only points that no pair claimed become spheres. They are appended in queue
                    // order with both coordinate sets, radius radio and 10 sectors.
                    foreach (NewPosition i in newPositonList)
                    {
                        if (i.moreCloseIndex == -1)
                            //どのMarkerに代替可能な新規代替マーカー座標じゃなかったら
                            AddSphere(color, i.x, i.y, i.z, i.kinectX, i.kinectY, i.kinectZ, radio, 10);
                    }

                }

                // The queue is emptied on success just as on failure, so stale points never carry
                // into the next frame.
                newPositonList.Clear();
            }
            catch (Exception e)
            {
                // Any failure, such as an index past the end of either list, is logged at Debug
                // level. The queue is then emptied and the selection cleared, since the selected
                // indexes may no longer point at the same spheres.
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                newPositonList.Clear();
                MenuClear_Click();//何かバグが発生したら選択をクリア
                //選択オブジェクトのIndexを全てリセットして状態ステートを初期化している
            }




        }

        /// <summary>
        /// Counts one missed frame for the pair starting at numMarker. Once the even sphere's
        /// counter reaches 15 consecutive misses the pair is removed, and before that both spheres
        /// turn grey. Example: a counter going to 14 greys the pair, one going to 15 removes it.
        /// </summary>
        void MarkerNotUpdated(int numMarker)
        {
            spheresList[numMarker].numberOfFrameWithOutRefresh++;
            spheresList[numMarker+1].numberOfFrameWithOutRefresh++;

            if (NumberOfFrameWithOutRefresh <= spheresList[numMarker].numberOfFrameWithOutRefresh)
            {
                //numberOfFrameWithOutRefreshがNumberOfFrameWithOutRefresh以上になっていたら
                //完全に見つからなくなってしまったものと見なせるので、
                //Markerの削除を行う

               spheresList.RemoveAt(numMarker);
               // The same index is removed twice because the odd sphere shifts down into numMarker
               // after the first removal. Every later sphere then moves down by two.
               spheresList.RemoveAt(numMarker);

            }
            else
            {
                ChangeColorSphere(numMarker, System.Drawing.Color.Gray);
                ChangeColorSphere(numMarker+1, System.Drawing.Color.Gray);
                //この灰色は、見つかっていない事を示すために表示する色です
            }
        }

        /// <summary>
        /// Reassigns queued point index to its nearest sphere among indexes formIndex_ValidShearch
        /// and up, using the stored distances, with ties keeping the lower index. If the start is
        /// at or past the end of the table the point stays at -1 and becomes a new sphere. Example:
        /// distances 4, 1, 3, 2 searched from 2 give sphere 3.
        /// </summary>
        private void Re_CalculeteMoreCloseBeforePosition(int index, int formIndex_ValidShearch)
        {
            newPositonList[index].moreCloseIndex = -1;
            for (int i = formIndex_ValidShearch; i < newPositonList[index].distantWhitBeforePosition.Count; i++)
            {
                if (newPositonList[index].moreCloseIndex == -1)
                    newPositonList[index].moreCloseIndex = i;
                else
                {
                    if (newPositonList[index].distantWhitBeforePosition[i] < newPositonList[index].distantWhitBeforePosition[newPositonList[index].moreCloseIndex])
                    {
                        newPositonList[index].moreCloseIndex = i;
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Appends a sphere with display coordinates only. Its sensor coordinates stay 0 and it is
        /// not registered in jointSphere_Access.
        /// </summary>
        public void AddSphere(System.Drawing.Color color, float x, float y, float z, float radio, ushort sectors)
        {
            Sphere sphere_tmp = new Sphere();

            sphere_tmp.x = x;
            sphere_tmp.y = y;
            sphere_tmp.z = z;
            sphere_tmp.radio = radio;
            sphere_tmp.sector = sectors;

            sphere_tmp.selected = false;
            sphere_tmp.traking = false;
            sphere_tmp.coordinate = false;
            sphere_tmp.mouse_over = false;

            sphere_tmp.color = color;

            spheresList.Add(sphere_tmp);
        }

        /// <summary>
        /// Marker-style append with both coordinate sets. RefreshMarkerPosition uses it for newly
        /// found markers.
        /// </summary>
        public void AddSphere(System.Drawing.Color color, float x, float y, float z,float kinectX, float kinectY, float kinectZ, float radio, ushort sectors)
        {
            Sphere sphere_tmp = new Sphere();

            sphere_tmp.x = x;
            sphere_tmp.y = y;
            sphere_tmp.z = z;
            sphere_tmp.kinectX = kinectX;
            sphere_tmp.kinectY = kinectY;
            sphere_tmp.kinectZ = kinectZ;
            sphere_tmp.radio = radio;
            sphere_tmp.sector = sectors;

            sphere_tmp.selected = false;
            sphere_tmp.traking = false;
            sphere_tmp.coordinate = false;
            sphere_tmp.mouse_over = false;

            sphere_tmp.color = color;

            spheresList.Add(sphere_tmp);
        }

        /// <summary>
        /// Bone-style append that stores the tracking state and registers the new sphere under its
        /// joint type. The list index is the current count, so it equals the joint number only when
        /// joints are added in enum order. A joint type already present makes Dictionary.Add throw
        /// after the sphere has been appended to the list.
        /// </summary>
        public void AddSphere(System.Drawing.Color color, float x, float y, float z, float kinectX, float kinectY, float kinectZ, float radio, ushort sectors, JointType type,Sphere.JointTrackingState jointTrackindState)
        {
            Sphere sphere_tmp = new Sphere();

            sphere_tmp.x = x;
            sphere_tmp.y = y;
            sphere_tmp.z = z;
            sphere_tmp.kinectX = kinectX;
            sphere_tmp.kinectY = kinectY;
            sphere_tmp.kinectZ = kinectZ;
            sphere_tmp.radio = radio;
            sphere_tmp.sector = sectors;
            sphere_tmp.jointTrackingState = jointTrackindState;

            sphere_tmp.selected = false;
            sphere_tmp.traking = false;
            sphere_tmp.coordinate = false;
            sphere_tmp.mouse_over = false;

            sphere_tmp.color = color;

            spheresList.Add(sphere_tmp);
            // The dictionary holds the very object just added to the list, not a copy.
            jointSphere_Access.Add(type, spheresList[spheresList.Count - 1]);
        }


        /// <summary>
        /// Deep copy of the registered joints into a new Bone list. Each copied sphere goes into
        /// both the new list and the new dictionary, so the two stay linked by reference. Spheres
        /// not in jointSphere_Access are not copied, and the list order follows the dictionary's
        /// enumeration. Selection state and the point queue of the new list start empty.
        /// </summary>
        public SpheresList GetCopyJointList()
        {
            SpheresList copySpheresList = new SpheresList(TypeOfSpheresList.Bone);

            foreach (KeyValuePair<JointType, Sphere> item in jointSphere_Access)
            {
                Sphere copy = item.Value.GetCopy();
                copySpheresList.spheresList.Add(copy);
                copySpheresList.jointSphere_Access.Add(item.Key, copy);
            }

            return copySpheresList;
        }

        /// <summary>
        /// Deep copy of every sphere, in list order, into a new Marker list. No dictionary entries
        /// are made, and selection state and the point queue start empty.
        /// </summary>
        public SpheresList GetCopyMarker()
        {
            SpheresList copySpheresList = new SpheresList(TypeOfSpheresList.Marker);

            foreach (var item in spheresList)
            {
                copySpheresList.spheresList.Add(item.GetCopy());
            }

            return copySpheresList;
        }

        /// <summary>
        /// Returns the stored object itself, so changes made through it affect this list.
        /// </summary>
        public Sphere GetSphereAt(int index)
        {
            return spheresList[index];
        }

        /// <summary>
        /// Moves a sphere without touching colour, radius or sensor values. An index outside the
        /// list is ignored.
        /// </summary>
        public void ModifPositionSphere(int index, float x, float y, float z)
        {
            if (index >= 0 && index < spheresList.Count)
            {
                spheresList[index].x = x;
                spheresList[index].y = y;
                spheresList[index].z = z;
            }
        }

        // The body joints come with the camera's joint type and tracking state (same values as JointType and Sphere.JointTrackingState).
        public void AddSphere(System.Drawing.Color color, float x, float y, float z, float kinectX, float kinectY, float kinectZ, float radio, ushort sectors, Microsoft.Kinect.JointType type, Sphere.JointTrackingState jointTrackindState)
        {
            AddSphere(color, x, y, z, kinectX, kinectY, kinectZ, radio, sectors, (JointType)type, jointTrackindState);
        }

        public void AddSphere(System.Drawing.Color color, float x, float y, float z, float kinectX, float kinectY, float kinectZ, float radio, ushort sectors, Microsoft.Kinect.JointType type, TrackingState trackingState)
        {
            AddSphere(color, x, y, z, kinectX, kinectY, kinectZ, radio, sectors, (JointType)type, (Sphere.JointTrackingState)trackingState);
        }

        /// <summary>
        /// Camera-state overload that casts the state by number and forwards the call.
        /// </summary>
        public void ModifPositionSphere(int index, float x, float y, float z, float kinectX, float kinectY, float kinectZ, System.Drawing.Color color, float radio, TrackingState trackingState)
        {
            ModifPositionSphere(index, x, y, z, kinectX, kinectY, kinectZ, color, radio, (Sphere.JointTrackingState)trackingState);
        }

        /// <summary>
        /// Full update of one sphere: position, colour and radius through the colour overload, then
        /// sensor coordinates and tracking state. Out-of-range indexes are ignored.
        /// </summary>
        public void ModifPositionSphere(int index, float x, float y, float z, float kinectX, float kinectY, float kinectZ, System.Drawing.Color color, float radio, Sphere.JointTrackingState jointTrackindState)
        {
            if (index >= 0 && index < spheresList.Count)
            {
                ModifPositionSphere(index, x, y, z, color, radio);
                spheresList[index].kinectX = kinectX;
                spheresList[index].kinectY = kinectY;
                spheresList[index].kinectZ = kinectZ;
                spheresList[index].jointTrackingState = jointTrackindState;
            }
        }

        /// <summary>
        /// Same as above but leaves the tracking state unchanged.
        /// </summary>
        public void ModifPositionSphere(int index, float x, float y, float z,float kinectX, float kinectY, float kinectZ, System.Drawing.Color color, float radio)
        {
            if (index >= 0 && index < spheresList.Count)
            {
                ModifPositionSphere(index, x, y, z, color, radio);
                spheresList[index].kinectX = kinectX;
                spheresList[index].kinectY = kinectY;
                spheresList[index].kinectZ = kinectZ;
            }
        }

        /// <summary>
        /// Sets position, colour and radius. A tracked sphere ignores the colour argument and is
        /// painted DeepSkyBlue, so tracking stays visible through per-frame updates. It goes back
        /// to the given colour through ClearTraking, or on the next such call once traking is
        /// false.
        /// </summary>
        public void ModifPositionSphere(int index, float x, float y, float z, System.Drawing.Color color, float radio)
        {
            if (index >= 0 && index < spheresList.Count)
            {
                spheresList[index].x = x;
                spheresList[index].y = y;
                spheresList[index].z = z;
                if (spheresList[index].traking == true)
                {
                    spheresList[index].color = System.Drawing.Color.DeepSkyBlue;
                }
                else
                {
                    spheresList[index].color = color;
                }
                spheresList[index].radio = radio;
            }
        }

        /// <summary>
        /// Changes colour only. An index outside the list is ignored.
        /// </summary>
        public void ChangeColorSphere(int index, System.Drawing.Color color)
        {
            if (index >= 0 && index < spheresList.Count)
                spheresList[index].color = color;
        }






        public bool DrawLine
        {
            get { return drawLine; }
            set { drawLine = value; }
        }

        /// <summary>
        /// Read-only; only MenuSelect_Click and MenuClear_Click change the state.
        /// </summary>
        public tipoState State
        {
            get { return state; }
        }


        public bool ShowDistantInfo
        {
            get { return showDistantInfo; }
            set { showDistantInfo = value; }
        }

        public System.Drawing.Color SelectColor
        {
            get { return selectColor; }
            set { selectColor = value; }
        }

        /// <summary>
        /// Index of the first chosen sphere, which the angle methods use as the vertex.
        /// </summary>
        public int SphereSelect1_index
        {
            get { return sphereSelect1_index; }
        }

        public int SphereSelect2_index
        {
            get { return sphereSelect2_index; }
        }

        public int SphereSelect3_index
        {
            get { return sphereSelect3_index; }
        }

        /// <summary>
        /// Last result of CheckDistant_SelectedSpheres: the distance between the first two chosen
        /// spheres in select2, and 0 otherwise.
        /// </summary>
        public double Distant_SelectedSpheres
        {
            get { return distant_SelectedSpheres; }
        }

        /// <summary>
        /// For each sphere with showingAxis, writes x, y and z labels at axisLength along each
        /// positive axis, then draws the three axis lines and translucent planes around it. kagami
        /// is passed on to the label drawing.
        /// </summary>
        public void DrawAxis(ushort angleX, ushort angleY, int resW, int resH, bool kagami)
        {
            foreach (var sphere in spheresList)
            {
                if (sphere.showingAxis)
                {
                    Vector3 p = new Vector3(sphere.x, sphere.y, sphere.z);
                    DrawAxisCoordinate("x", new Vector3(sphere.x + MainWindow.axisLength, sphere.y + 0, sphere.z + 0), System.Drawing.Color.Green, angleX, angleY, resW, resH, kagami);
                    DrawAxisCoordinate("y", new Vector3(sphere.x + 0, sphere.y + MainWindow.axisLength, sphere.z + 0), System.Drawing.Color.Red, angleX, angleY, resW, resH, kagami);
                    DrawAxisCoordinate("z", new Vector3(sphere.x + 0, sphere.y + 0, sphere.z + MainWindow.axisLength), System.Drawing.Color.Blue, angleX, angleY, resW, resH, kagami);
                    DrawAxisForPoint(p, true, true, true);
                }
            }
        }

        /// <summary>
        /// Draws every sphere, then the selection lines. Selected spheres use selectColor at alpha
        /// 255, and the others keep their own colour with the transparency chosen by the list kind.
        /// A hovered sphere is drawn larger by selectedSphereBoneRadio_Increment in both cases.
        /// </summary>
        public void Draw()
        {
            foreach (var sphere in spheresList)
            {
                if (sphere.selected == true)
                {
                    if (sphere.mouse_over == true)
                    {
                        _3D_geometric.Sphere(selectColor, sphere.x, sphere.y, sphere.z, sphere.radio + MainWindow.selectedSphereBoneRadio_Increment, sphere.sector, 255);
                    }
                    else
                    {
                        _3D_geometric.Sphere(selectColor, sphere.x, sphere.y, sphere.z, sphere.radio, sphere.sector, 255);
                    }
                }
                else
                {
                    byte num;
                    // Transparency comes from the list kind fixed at construction: the joint level
                    // for Bone lists and the marker level for Marker lists.
                    if (typeOfSpheresList == TypeOfSpheresList.Bone)
                        num = MainWindow.sphereJoint_transparency_level;
                    else
                        num = MainWindow.sphereMarker_transparency_level;

                    if (sphere.mouse_over == true)
                    {
                        _3D_geometric.Sphere(sphere.color, sphere.x, sphere.y, sphere.z, sphere.radio + MainWindow.selectedSphereBoneRadio_Increment, sphere.sector, num);
                    }
                    else
                    {
                        _3D_geometric.Sphere(sphere.color, sphere.x, sphere.y, sphere.z, sphere.radio, sphere.sector, num);
                    }
                }
            }


            try
            {
                //　select2がもう選択に追加されている状態だったら(sphereselect12数値にIndexが代入されているから)
                if ((state == tipoState.select2) || (state == tipoState.select3))
                {
                    // In select3 this call resets the stored distance to 0, since only select2
                    // measures one.
                    this.CheckDistant_SelectedSpheres();
                    if (drawLine)
                    {
                        //line一本の色の指定
                        GL.Color3(selectColor);

                        // Line from the second chosen sphere to the first, drawn in both select2
                        // and select3.
                        GL.PushMatrix();
                        GL.Begin(PrimitiveType.Lines);
                        GL.Vertex3(spheresList[sphereSelect2_index].x, spheresList[sphereSelect2_index].y, spheresList[sphereSelect2_index].z);
                        GL.Vertex3(spheresList[sphereSelect1_index].x, spheresList[sphereSelect1_index].y, spheresList[sphereSelect1_index].z);
                        GL.End();
                        GL.PopMatrix();

                    }
                }
                // The third chosen sphere gets its own line to the first, so select3 shows both
                // arms of the measured angle.
                if (state == tipoState.select3)
                {
                    this.CheckDistant_SelectedSpheres();
                    if (drawLine)
                    {
                        GL.Color3(selectColor);

                        GL.PushMatrix();
                        GL.Begin(PrimitiveType.Lines);
                        GL.Vertex3(spheresList[sphereSelect3_index].x, spheresList[sphereSelect3_index].y, spheresList[sphereSelect3_index].z);
                        GL.Vertex3(spheresList[sphereSelect1_index].x, spheresList[sphereSelect1_index].y, spheresList[sphereSelect1_index].z);
                        GL.End();
                        GL.PopMatrix();
                    }
                }

            }
            catch
            {
                // A chosen index past the end, for example after markers were removed, throws
                // here. Clearing the selection returns to select0, so these lines are not
                // attempted again.
                MenuClear_Click();//何かバグが発生したら選択をクリア
            }

        }


        /// <summary>
        /// Writes each sphere's list index as a small white label at its position. The numbers
        /// follow the current list positions, so they change when spheres are removed or re-sorted.
        /// A failure is logged and ends the pass.
        /// </summary>
        public void DrawIndexPosition(float angleX, float angleY, bool kagami,int resolution_w,int resolution_h)
        {
            try
            {
                int i = 0;
                foreach (var sphere in spheresList)
                {
                   GL.PushMatrix();

                    GL.Translate(sphere.x, sphere.y, sphere.z);
                    // Rotating by 360 minus each scene angle modulo 360 cancels a rotation by that
                    // angle, so the label faces the view. For example, angleX 30 gives 330 about
                    // Y. The Y-axis turn is applied before the X-axis one.
                    float temp_float = 360.0f - (angleX % 360);
                    GL.Rotate(temp_float, 0.0f, 1.0f, 0.0f);
                     temp_float = 360.0f - (angleY % 360);
                    GL.Rotate(temp_float, 1.0f, 0.0f, 0.0f);

                    //string
                    string str = i.ToString();

                    // Text box of 85 by 30 at size 18, smaller than the compare labels.
                    _2DTextDisplay Display = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 18);
                    Display.AddLine(str, new System.Drawing.PointF(0, 0), 0);//0.29
                    // The mirrored view places the text on the other side (+0.2 instead of -0.2).
                    if (kagami == true)
                        Display.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                    else
                        Display.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);

                    // Each label gets its own display object, which is disposed right after
                    // drawing.
                    Display.Dispose();

                    GL.PopMatrix();
                    i++;
                }
            }
            catch(Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace,LogOut.LogLevel.Debug);
            }
        }
        
    

        /// <summary>
        /// Hover test: the ray from the mouse hits the first sphere in list order whose centre lies
        /// closer to it than its radius. That sphere gets mouse_over and its index is stored. This
        /// is the first hit, not the one nearest the camera, and with no hit nothing is hovered.
        /// </summary>
        public void CheckRayPick_mouseOver(int x, int y, int _width, int _height, Matrix4 _modelView, Matrix4 _projection)
        {
            // The stored hover is cleared only while its index still points inside the list.
            if (sphereMouseOver_index < spheresList.Count)
                spheresList[sphereMouseOver_index].mouse_over = false;
            rayPick.SetMouse(x, y, _width, _height, _modelView, _projection);

            for (int i = 0; i < spheresList.Count; i++)
            {
                // A sphere counts as hit when its centre is closer to the ray than its own radius,
                // so larger spheres are easier to pick.
                if (rayPick.Distance(new Vector3(spheresList[i].x, spheresList[i].y, spheresList[i].z)) < spheresList[i].radio)
                {
                    sphereMouseOver_index = i;
                    spheresList[i].mouse_over = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Same hit test as the hover check but with no side effects on the spheres. It returns the
        /// first hit index, or -1.
        /// </summary>
        public int CheckRayPick(int x, int y, int _width, int _height, Matrix4 _modelView, Matrix4 _projection)
        {
            rayPick.SetMouse(x, y, _width, _height, _modelView, _projection);

            for (int i = 0; i < spheresList.Count; i++)
            {
                if (rayPick.Distance(new Vector3(spheresList[i].x, spheresList[i].y, spheresList[i].z)) < spheresList[i].radio)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Advances the selection by one clicked sphere i. select0 stores it as first, select1
        /// stores it as second if it differs from the first, and select2 stores it as third if it
        /// differs from both. In select3 a fourth distinct sphere deselects all three and restarts
        /// with i as first. Clicking an already chosen sphere changes no state, and errors such as
        /// i outside the list are logged.
        /// </summary>
        public void MenuSelect_Click(int i)
        {
            try
            {
                // Set before the state checks, so a repeated click leaves the sphere selected
                // without changing the state.
                this.spheresList[i].selected = true;

                //select0のステートだったら
                if (state == tipoState.select0)
                {
                    state = tipoState.select1;
                    sphereSelect1_index = i;
                }
                else if (state == tipoState.select1)
                {
                    // A click on the first sphere again is ignored, because the second pick must
                    // differ.
                    if (sphereSelect1_index != i)
                    {
                        //ステートがselect1の状態なら
                        //すでにselect1のステートで選択されている座標点じゃなかったら
                        state = tipoState.select2;
                        sphereSelect2_index = i;
                    }
                }
                else if (state == tipoState.select2)
                {
                    if ((sphereSelect2_index != i) && (sphereSelect1_index != i))
                    {
                        //ステートがselect2の状態もの話

                        //2つめに選択したのが以前にindex1に格納されたもの値でも無いで
                        //2つめに選択したのが以前にindex2に格納されたもの値でも無い
                        state = tipoState.select3;
                        sphereSelect3_index = i;
                    }
                }
                else
                {
                    // Clicking any of the three chosen spheres in select3 changes nothing.
                    if ((sphereSelect3_index != i) && (sphereSelect2_index != i) && (sphereSelect1_index != i))
                    {
                        spheresList[sphereSelect3_index].selected = false;
                        spheresList[sphereSelect2_index].selected = false;
                        spheresList[sphereSelect1_index].selected = false;
                        state = tipoState.select1;
                        sphereSelect1_index = i;
                    }
                }
                // Keeps Distant_SelectedSpheres current: the first-to-second distance in select2,
                // and 0 otherwise.
                this.CheckDistant_SelectedSpheres();
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Deselects the chosen spheres whose indexes are still inside the list and returns to
        /// select0. The stored indexes are left as they were, and in select0 nothing is done.
        /// </summary>
        public void MenuClear_Click()
        {
            if (state == tipoState.select1)
            {
                if(sphereSelect1_index < spheresList.Count)
                    spheresList[sphereSelect1_index].selected = false;
                state = tipoState.select0;
            }
            else if (state == tipoState.select2)
            {
                if (sphereSelect1_index < spheresList.Count)
                    spheresList[sphereSelect1_index].selected = false;
                if (sphereSelect2_index < spheresList.Count)
                    spheresList[sphereSelect2_index].selected = false;
                state = tipoState.select0;
            }
            else if (state == tipoState.select3)
            {
                if (sphereSelect1_index < spheresList.Count)
                    spheresList[sphereSelect1_index].selected = false;
                if (sphereSelect2_index < spheresList.Count)
                    spheresList[sphereSelect2_index].selected = false;
                if (sphereSelect3_index < spheresList.Count)
                    spheresList[sphereSelect3_index].selected = false;
                state = tipoState.select0;
            }
        }

        /// <summary>
        /// Angle at the first chosen sphere between the other two, in degrees from 0 to 180, or 0
        /// before select3. Two cases with sphere 0 chosen first are measured differently, in the
        /// horizontal plane against a side axis.
        /// </summary>
        public float CheckAngle_SelectedSpheres()
        {
            if (state == tipoState.select3)
            {

                // With 0 first and the other two being 16 and 20 (SpineBase with HipRight and
                // SpineShoulder), the angle is taken between +X and the direction to sphere 8
                // (ShoulderRight), with its height flattened to sphere 0's. Example: sphere 8 at
                // sphere 0 + (1, 0.5, 1) gives 45°.
                if (sphereSelect1_index == 0)
                {
                    if (sphereSelect2_index == 16 || sphereSelect2_index == 20)
                    {
                        if (sphereSelect3_index == 16 || sphereSelect3_index == 20)
                        {
                            Vector3 position = new Vector3(spheresList[0].x, spheresList[0].y, spheresList[0].z);
                            Vector3 xPosition = new Vector3(spheresList[0].x + 1.0f, spheresList[0].y, spheresList[0].z);
                            Vector3 neckPosition = new Vector3(spheresList[8].x, spheresList[0].y, spheresList[8].z);
                            Vector3 xPos = Vector3.Normalize(xPosition - position);
                            Vector3 neckPos = Vector3.Normalize(neckPosition - position);
                            return (float)(Math.Acos(Vector3.Dot(xPos, neckPos)) * 180.0 / Math.PI);
                        }
                    }
                }

                // Mirror case with 12 and 20 (HipLeft and SpineShoulder): the angle between -X and
                // the flattened direction to sphere 4 (ShoulderLeft).
                if (sphereSelect1_index == 0)
                {
                    if (sphereSelect2_index == 12 || sphereSelect2_index == 20)
                    {
                        if (sphereSelect3_index == 12 || sphereSelect3_index == 20)
                        {
                            Vector3 position = new Vector3(spheresList[0].x, spheresList[0].y, spheresList[0].z);
                            Vector3 xPosition = new Vector3(spheresList[0].x - 1.0f, spheresList[0].y, spheresList[0].z);
                            Vector3 neckPosition = new Vector3(spheresList[4].x, spheresList[0].y, spheresList[4].z);
                            Vector3 xPos = Vector3.Normalize(xPosition - position);
                            Vector3 neckPos = Vector3.Normalize(neckPosition - position);
                            return (float)(Math.Acos(Vector3.Dot(xPos, neckPos)) * 180.0 / Math.PI);
                        }
                    }
                }
                // All other triples use the plain three-point angle.
                return CheckAngle_Spheres(sphereSelect1_index, sphereSelect2_index, sphereSelect3_index);
            }
            return 0;
        }

        //マーカーの角度は各モデルのIndex番目が
        //親子の関係よろしく表示されて操作されてはいないので
        //選択した3点の角度をそのまま計算する
        public float CheckAngle_SelectedSpheres_Marker()
        {
            if (state == tipoState.select3)
            {
                return CheckAngle_Spheres(sphereSelect1_index, sphereSelect2_index, sphereSelect3_index);
            }
            return 0;
        }



        /// <summary>
        /// Angle at index1_Center between the directions to index2 and index3. It is the arccos of
        /// the dot product of the two unit vectors, in degrees from 0 to 180; arms (1,0,0) and
        /// (0,1,0) give 90. An exception, such as an index outside the list, is logged and gives 0.
        /// </summary>
        public float CheckAngle_Spheres(int index1_Center, int index2, int index3)
        {
            try
            {

                Vector3 position = new Vector3(spheresList[index1_Center].x, spheresList[index1_Center].y, spheresList[index1_Center].z);
                Vector3 xPosition = new Vector3(spheresList[index2].x, spheresList[index2].y, spheresList[index2].z);
                Vector3 neckPosition = new Vector3(spheresList[index3].x, spheresList[index3].y, spheresList[index3].z);
                Vector3 xPos = Vector3.Normalize(xPosition - position);
                Vector3 neckPos = Vector3.Normalize(neckPosition - position);


                return (float)(Math.Acos(Vector3.Dot(xPos, neckPos)) * 180.0 / Math.PI);
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
            return 0;

        }

        /// <summary>
        /// Stores and returns the first-to-second distance in select2, and stores 0 in every other
        /// state. CheckDistant receives the second index first, which does not change the length.
        /// </summary>
        double CheckDistant_SelectedSpheres()
        {
            if (state == tipoState.select2)
            {
                return this.distant_SelectedSpheres = this.CheckDistant(this.sphereSelect2_index, this.sphereSelect1_index);
            }
            else
            {
                return this.distant_SelectedSpheres = 0;
            }
        }

        /// <summary>
        /// Euclidean distance between two spheres' display positions; (0,0,0) and (3,4,0) give 5.
        /// Indexes at or past Count throw IndexOutOfRangeException, while negative ones reach the
        /// list indexer, which throws its own exception.
        /// </summary>
        public double CheckDistant(int index1, int index2)
        {
            if (index1 >= spheresList.Count || index2 >= spheresList.Count)
                throw new IndexOutOfRangeException();

            return Math.Sqrt(Math.Pow(spheresList[index2].x - spheresList[index1].x, 2) + Math.Pow(spheresList[index2].y - spheresList[index1].y, 2) + Math.Pow(spheresList[index2].z - spheresList[index1].z, 2));
        }

        /// <summary>
        /// Distance between sensor positions, divided by 10 to match the scale of
        /// Get_ListKinectCoordinete. Sensor offsets (30, 40, 0) give 50 / 10 = 5.
        /// </summary>
        public double CheckDistant_KinectInfo(int index1,int index2)
        {
            if (index1 >= spheresList.Count || index2 >= spheresList.Count)
                throw new IndexOutOfRangeException();

            return Math.Sqrt(
                Math.Pow(spheresList[index2].kinectX - spheresList[index1].kinectX, 2) 
                + Math.Pow(spheresList[index2].kinectY - spheresList[index1].kinectY, 2) 
                + Math.Pow(spheresList[index2].kinectZ - spheresList[index1].kinectZ, 2)) / 10.0;
        }

        /// <summary>
        /// Distance from a sphere's display position to a point in the same space.
        /// CalculeteMoreCloseBeforePosition uses it to fill each queued point's distance table.
        /// </summary>
        public double CheckDistant_SphereToPoint(int index1, float x, float y, float z)
        {
            if (index1 >= spheresList.Count)
                throw new IndexOutOfRangeException();

            return Math.Sqrt(Math.Pow(x - spheresList[index1].x, 2) + Math.Pow(y - spheresList[index1].y, 2) + Math.Pow(z - spheresList[index1].z, 2));
        }

        /// <summary>
        /// Distance from a sphere's sensor position, at the divided-by-10 scale, to a point that
        /// must use that same scale.
        /// </summary>
        public double CheckDistant_SphereToPoint_KinectInfo(int index1, float x, float y, float z)
        {
            Vector3 pos = Get_SphereKinectPosition(index1);

            if (index1 >= spheresList.Count)
                throw new IndexOutOfRangeException();

            return Math.Sqrt(Math.Pow(x - pos.X, 2) + Math.Pow(y - pos.Y, 2) + Math.Pow(z - pos.Z, 2));
        }

        /// <summary>
        /// Display position as a vector. Both negative and too-large indexes throw
        /// IndexOutOfRangeException.
        /// </summary>
        public Vector3 GetPositionSphere(int index)
        {
            if (index >= spheresList.Count || index < 0)
                throw new IndexOutOfRangeException();

            return new Vector3(spheresList[index].x, spheresList[index].y, spheresList[index].z);
        }

        public Sphere.JointTrackingState GetJointTrakingState(int index)
        {
            if (index >= spheresList.Count || index < 0)
                throw new IndexOutOfRangeException();

           return spheresList[index].jointTrackingState;
        }


        /// <summary>
        /// Throws through GetPositionSphere if the stored index no longer fits the list.
        /// </summary>
        public Vector3 GetPositionSelectSphere1()
        {
            return GetPositionSphere(sphereSelect1_index);
        }

        public Vector3 GetPositionSelectSphere2()
        {
            return GetPositionSphere(sphereSelect2_index);
        }

        public Vector3 GetPositionSelectSphere3()
        {
            return GetPositionSphere(sphereSelect3_index);
        }

        /// <summary>
        /// Angle in degrees from 0 to 180 between a bone's earlier direction (position 1 minus
        /// position 2) and its current direction (sphere 1 minus sphere 2), both normalised.
        /// Example: earlier (0,1,0) and now (1,1,0) give 45.
        /// </summary>
        public float CheckDiferenceFrameAngle(Vector3 positionSelectSphere1, int index_SelectSphere1, Vector3 positionSelectSphere2, int index_SelectSphere2)
        {
            Vector3 positionBefore = new Vector3(positionSelectSphere1.X - positionSelectSphere2.X,
                positionSelectSphere1.Y - positionSelectSphere2.Y,
                positionSelectSphere1.Z - positionSelectSphere2.Z);


            Vector3 positionAfter = new Vector3(spheresList[index_SelectSphere1].x - spheresList[index_SelectSphere2].x,
                spheresList[index_SelectSphere1].y - spheresList[index_SelectSphere2].y,
                spheresList[index_SelectSphere1].z - spheresList[index_SelectSphere2].z);

            positionBefore.Normalize();
            positionAfter.Normalize();

            return (float)(Math.Acos(Vector3.Dot(positionBefore, positionAfter)) * 180.0 / Math.PI);
        }

        /// <summary>
        /// Angle between a stored marker direction and the current direction between the two chosen
        /// spheres. Outside select2 it returns -1 as a no-result value.
        /// </summary>
        public float CheckDiferenceAngleMarker(Vector3 markerP1, Vector3 markerP2)
        {
            if (state != tipoState.select2)
                return -1;

            Vector3 positionBefore = new Vector3(markerP2.X - markerP1.X,
                markerP2.Y - markerP1.Y,
                markerP2.Z - markerP1.Z);
                 

            Vector3 positionAfter = new Vector3(spheresList[sphereSelect1_index].x - spheresList[sphereSelect2_index].x,
                spheresList[sphereSelect1_index].y - spheresList[sphereSelect2_index].y,
                spheresList[sphereSelect1_index].z - spheresList[sphereSelect2_index].z);

            positionBefore.Normalize();
            positionAfter.Normalize();

            return (float)(Math.Acos(Vector3.Dot(positionBefore, positionAfter)) * 180.0 / Math.PI);
        }

        /// <summary>
        /// Shows how a joint pair changed since a stored pose. Sphere 1 is drawn at its current
        /// position, and the stored bone offset (position 2 minus position 1) is redrawn from it as
        /// an orange ghost bone. A label gives the angle change and how far joint 1 moved, and a
        /// block of stored and current coordinates goes to the clipboard manager. Out-of-range
        /// indexes draw nothing.
        /// </summary>
        public void DrawCompareJoints(Vector3 positionSelectSphere1, int index_SelectSphere1, Vector3 positionSelectSphere2, int index_SelectSphere2, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (spheresList.Count <= index_SelectSphere1 || spheresList.Count <= index_SelectSphere2||index_SelectSphere1<0||index_SelectSphere2<0)
                return;

            _3D_geometric.Sphere(System.Drawing.Color.Orange,
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere1].z,
                MainWindow.sphereBoneRadio, 10, 255);



            // Ghost end is the stored position 2 shifted by joint 1's movement, i.e. current joint
            // 1 plus the stored bone vector. Example: stored (0,0,0) and (0,1,0) with joint 1 now
            // at (1,0,0) put the ghost at (1,1,0).
            float temp_posx = positionSelectSphere2.X + (spheresList[index_SelectSphere1].x - positionSelectSphere1.X);
            float temp_posy = positionSelectSphere2.Y + (spheresList[index_SelectSphere1].y - positionSelectSphere1.Y);
            float temp_posz = positionSelectSphere2.Z + (spheresList[index_SelectSphere1].z - positionSelectSphere1.Z);
            _3D_geometric.Sphere(System.Drawing.Color.Orange,
                temp_posx,
                temp_posy,
                temp_posz,
                MainWindow.sphereBoneRadio, 10, 255);

            _3D_geometric.Cylinder(System.Drawing.Color.Orange,
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere1].z,

                temp_posx,
                temp_posy,
                temp_posz,

                MainWindow.cylinderBoneRadio, 10, 255);

            Vector3 vec1 = new Vector3(
             spheresList[index_SelectSphere1].x,
             spheresList[index_SelectSphere1].y,
             spheresList[index_SelectSphere1].z);

            Vector3 vec2 = new Vector3(
                spheresList[index_SelectSphere2].x,
                spheresList[index_SelectSphere2].y,
                spheresList[index_SelectSphere2].z);

            Vector3 vec3 = new Vector3(temp_posx, temp_posy, temp_posz);

            // The point returned by the arc helper is where the label is placed.
            Vector3 temp = _3D_geometric.Arc_line(vec1, vec2, vec3, 0, (float)this.CheckDistant(index_SelectSphere1, index_SelectSphere2), 30);


            GL.PushMatrix();
            GL.Translate(temp.X, temp.Y, temp.Z);
            // Same counter-rotation as the index labels, so the text faces the view.
            float temp_float = 360.0f - (currentAngleX % 360);
            GL.Rotate(temp_float, 0.0f, 1.0f, 0.0f);
            temp_float = 360.0f - (currentAngleY % 360);
            GL.Rotate(temp_float, 1.0f, 0.0f, 0.0f);

            //string
            string str = string.Format("{0:N0}", CheckDiferenceFrameAngle(positionSelectSphere1, index_SelectSphere1, positionSelectSphere2, index_SelectSphere2)) + "° / " + string.Format("{0:D}", (int)(CheckDiferenceFrameDistance(positionSelectSphere1, index_SelectSphere1) * 100)) + "mm";
            
            // The label reads the angle with no decimals, then joint 1's movement times 100 as a
            // whole number with mm; a movement of 0.034 shows as 3.
            _2DTextDisplay Display = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(300, 30), System.Drawing.Color.White, 24);
            Display.AddLine(str, new System.Drawing.PointF(0, 0), 0);//0.29
            if (kagami == true)
                Display.Draw3D(0.5, -0.5, 0, kagami, 3.5, 0.6);
            else
                Display.Draw3D(-0.5, -0.5, 0, kagami, 3.5, 0.6);

            if (textDisplay_ClipBoardManage != null)
            {
                // Stored positions are printed as given, and current ones from the sensor fields,
                // unscaled.
                textDisplay_ClipBoardManage.Add(
                    App.Current.TryFindResource("Clipboard_JointCompared") + str + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Before") + KinectDrive.GetJointNameFromIndex(index_SelectSphere1) + Environment.NewLine +
                    "   X: " + positionSelectSphere1.X.ToString() + Environment.NewLine +
                    "   Y: " + positionSelectSphere1.Y.ToString() + Environment.NewLine +
                    "   Z: " + positionSelectSphere1.Z.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Before") + KinectDrive.GetJointNameFromIndex(index_SelectSphere2) + Environment.NewLine +
                    "   X: " + positionSelectSphere2.X.ToString() + Environment.NewLine +
                    "   Y: " + positionSelectSphere2.Y.ToString() + Environment.NewLine +
                    "   Z: " + positionSelectSphere2.Z.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Now") + KinectDrive.GetJointNameFromIndex(index_SelectSphere1) + Environment.NewLine +
                    "   X: " + spheresList[index_SelectSphere1].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[index_SelectSphere1].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[index_SelectSphere1].kinectZ.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Now") + KinectDrive.GetJointNameFromIndex(index_SelectSphere2) + Environment.NewLine +
                    "   X: " + spheresList[index_SelectSphere2].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[index_SelectSphere2].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[index_SelectSphere2].kinectZ.ToString() + Environment.NewLine);
            }

            Display.Dispose();

            GL.PopMatrix();
        }


        //index1_BaseSphereは+1,-1で決めて、それ以上はつかってはいけない
        public double DrawCompareBonesOnPlane(int plane,int index_BaseSphere1, int index_BaseSphere2, int index_SelectSphere1, int index_SelectSphere2, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami = true, bool rigth = true, bool paint = true, TypeOfAngleDivision typeOfAngleDivision = TypeOfAngleDivision._270,bool invertSign=false,bool displayAngleOnCenter=false)
        {
           
            
            // Measures a chosen bone, from sphere 1 to sphere 2, against a reference direction
            // inside one body plane and returns degrees, negated when invertSign is set. The
            // reference is the base bone from base 1 to base 2, or a fixed axis for the negative
            // codes. Both are flattened into plane 1 (XY), 2 (YZ) or 3 (XZ) through sphere 1. The
            // reference arm is scaled to the chosen bone's flattened length before
            // DrawArc_On_BasicPlaneAngle measures the angle and, when paint is set, draws the arc.
            double maxRadian;
            // maxRadian caps the sweep allowed for the arc: π for _180 and 1.5π for _270.
            if (typeOfAngleDivision == TypeOfAngleDivision._180)
                maxRadian = Math.PI;
            else
                maxRadian = 1.5 * Math.PI;

            // Becomes false only when real base spheres are used. It selects the light-blue
            // reference colour for fixed axes.
            bool specialAxis = true;
            Vector3 temp_vec1, temp_vec2;
            // Fixed reference axes start at the origin, so the reference direction is the second
            // vector: (-1,-1) down, (-2,-2) up, (-1,-2) -Z, (-2,-1) +Z, (-1,0) -X, (0,-1) +X.
            if (index_BaseSphere1 == -1 && index_BaseSphere2 == -1)
            {
                temp_vec1= new Vector3(0, 0, 0);
                temp_vec2 = new Vector3(0, -1, 0);
            }
            else if(index_BaseSphere1 == -2&& index_BaseSphere2 == -2)
            {
                temp_vec1 = new Vector3(0, 0, 0);
                temp_vec2 = new Vector3(0, 1, 0);
            }
            else if (index_BaseSphere1 == -1 && index_BaseSphere2 == -2)
            {
                //こっちは歪むかも
                temp_vec1= new Vector3(0, 0, 0);
                temp_vec2 = new Vector3(0, 0, -1);
            }
            else if (index_BaseSphere1 == -2 && index_BaseSphere2 == -1)
            {
                //こっちは歪むかも
                temp_vec1 = new Vector3(0, 0, 0);
                temp_vec2 = new Vector3(0, 0, 1);
            }
            else if (index_BaseSphere1 == -1 && index_BaseSphere2 == 0)
            {
                
                temp_vec1 = new Vector3(0, 0, 0);
                temp_vec2 = new Vector3(-1, 0, 0);

            }
            else if (index_BaseSphere1 == 0 && index_BaseSphere2 == -1)
            {
                
                temp_vec1 = new Vector3(0, 0, 0);
                temp_vec2 = new Vector3(1, 0, 0);

            }
            else
            {
                // With real base spheres, out-of-range base or chosen indexes return 0 before
                // anything is drawn.
                specialAxis = false;
                //check to make sure we'll be able to access the values in the list
                if (spheresList.Count <= index_SelectSphere1 || spheresList.Count <= index_SelectSphere2 || index_SelectSphere1 < 0 || index_SelectSphere2 < 0)
                    return 0;
                //check to make sure we'll be able to access the values in the list
                if (spheresList.Count <= index_BaseSphere1 || spheresList.Count <= index_BaseSphere2 || index_BaseSphere1 < 0 || index_BaseSphere2 < 0)
                    return 0;

                // Base bone positions; the direction temp_vec2 - temp_vec1 is what the chosen bone
                // is compared with.
                temp_vec1 = GetPositionSphere(index_BaseSphere1);
                temp_vec2 = GetPositionSphere(index_BaseSphere2);
            }

            float temp_posx = 0;
            float temp_posy = 0;
            float temp_posz = 0;


            // The reference end point is sphere 1 plus the base direction, with the plane's normal
            // coordinate taken from sphere 1, which flattens the reference into the plane through
            // sphere 1. Example: plane 1, base direction (0,-1,0), sphere 1 at (2,3,4) gives
            // (2,2,4). Plane values other than 1 to 3 leave it at the origin.
            if (plane == 1)
            {
                temp_posx = (temp_vec2.X + (spheresList[index_SelectSphere1].x - temp_vec1.X));
                temp_posy = (temp_vec2.Y + (spheresList[index_SelectSphere1].y - temp_vec1.Y));
                temp_posz = (spheresList[index_SelectSphere1].z);
            }
            else if (plane == 2)
            {
                temp_posx = (spheresList[index_SelectSphere1].x);
                temp_posy = (temp_vec2.Y + (spheresList[index_SelectSphere1].y - temp_vec1.Y));
                temp_posz = (temp_vec2.Z + (spheresList[index_SelectSphere1].z - temp_vec1.Z));
            }
            else if (plane == 3)
            {
                temp_posx = (temp_vec2.X + (spheresList[index_SelectSphere1].x - temp_vec1.X));
                temp_posy = (spheresList[index_SelectSphere1].y);
                temp_posz = (temp_vec2.Z + (spheresList[index_SelectSphere1].z - temp_vec1.Z));
            }


            Vector3 vec1 = new Vector3(
                 spheresList[index_SelectSphere1].x,
                 spheresList[index_SelectSphere1].y,
                 spheresList[index_SelectSphere1].z);

            // Sphere 2 flattened into the same plane: its two in-plane coordinates together with
            // sphere 1's third coordinate.
            Vector3 vec2 = new Vector3(0, 0, 0);

            if (plane == 1)
            {
                vec2 = new Vector3(
                spheresList[index_SelectSphere2].x,
                spheresList[index_SelectSphere2].y,
                spheresList[index_SelectSphere1].z);
               //zの廉だけ三次元計算したと仮定している時の平面を指定する
            }
            else if (plane == 2)
            {
                vec2 = new Vector3(
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere2].y,
                spheresList[index_SelectSphere2].z);
            }
            else if (plane == 3)
            {
                vec2 = new Vector3(
                spheresList[index_SelectSphere2].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere2].z);
            }

            // Length of the flattened chosen bone. Sphere 1 at the origin and sphere 2 at (3,4,5)
            // in plane 1 give (3,4,0) and a length of 5.
            float markerDistant = (float)_3D_geometric.CheckDistant(vec1, vec2);

            //点を投影した後（平面上に）にベクトル線分の延長線上で適量のずれを発生させる
            Vector3 temp_vec_line = new Vector3(temp_posx - spheresList[index_SelectSphere1].x
                , temp_posy - spheresList[index_SelectSphere1].y
                , temp_posz - spheresList[index_SelectSphere1].z);
            // Rescales the reference arm to that length so both arms match. In the example, the
            // downward reference ends at (0,-5,0).
            temp_vec_line.Normalize();
            temp_posx = spheresList[index_SelectSphere1].x + temp_vec_line.X * markerDistant;
            temp_posy = spheresList[index_SelectSphere1].y + temp_vec_line.Y * markerDistant;
            temp_posz = spheresList[index_SelectSphere1].z + temp_vec_line.Z * markerDistant;


            // Drawing only: the reference bone in light blue for fixed axes or orange for base
            // bones, then the flattened chosen bone in orange.
            if (paint)
            {
                if (specialAxis)
                {
                    _3D_geometric.Sphere(System.Drawing.Color.LightBlue,
                        spheresList[index_SelectSphere1].x,
                        spheresList[index_SelectSphere1].y,
                        spheresList[index_SelectSphere1].z,
                        0.1f, 10, 255);

                    _3D_geometric.Sphere(System.Drawing.Color.LightBlue,
                        temp_posx,
                        temp_posy,
                        temp_posz,
                        0.1f, 10, 255);

                    _3D_geometric.Cylinder(System.Drawing.Color.LightBlue,
                        spheresList[index_SelectSphere1].x,
                        spheresList[index_SelectSphere1].y,
                        spheresList[index_SelectSphere1].z,

                        temp_posx,
                        temp_posy,
                        temp_posz,

                        0.05f, 10, 255);
                }
                else
                {
                    _3D_geometric.Sphere(System.Drawing.Color.Orange,
                        spheresList[index_SelectSphere1].x,
                        spheresList[index_SelectSphere1].y,
                        spheresList[index_SelectSphere1].z,
                        0.1f, 10, 255);

                    _3D_geometric.Sphere(System.Drawing.Color.Orange,
                        temp_posx,
                        temp_posy,
                        temp_posz,
                        0.1f, 10, 255);

                    _3D_geometric.Cylinder(System.Drawing.Color.Orange,
                        spheresList[index_SelectSphere1].x,
                        spheresList[index_SelectSphere1].y,
                        spheresList[index_SelectSphere1].z,

                        temp_posx,
                        temp_posy,
                        temp_posz,

                        0.05f, 10, 255);
                }

                // Flags the base sphere. Negative fixed-axis codes skip this, while the (0,-1)
                // code flags sphere 0.
                if (index_BaseSphere1 >= 0)
                    spheresList[index_BaseSphere1].compare_baseBone = true;


                _3D_geometric.Sphere(System.Drawing.Color.Orange,
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere1].z,
                0.1f, 10, 255);

                _3D_geometric.Sphere(System.Drawing.Color.Orange,
                    vec2.X,
                    vec2.Y,
                    vec2.Z,
                    0.1f, 10, 255);

                _3D_geometric.Cylinder(System.Drawing.Color.Orange,
                    spheresList[index_SelectSphere1].x,
                    spheresList[index_SelectSphere1].y,
                    spheresList[index_SelectSphere1].z,

                    vec2.X,
                    vec2.Y,
                    vec2.Z,

                    0.05f, 10, 255);
            }


            double temp_float;

            // Which end point comes second, and the final flag, depend on side and plane, which
            // changes the order in which DrawArc_On_BasicPlaneAngle receives the two arms. The
            // sagittal up-axis case (-2,-2) keeps the chosen bone first on both sides. The
            // returned angle is in radians.
            Vector3 temp_pos = new Vector3(temp_posx, temp_posy, temp_posz);
            if (rigth)
            {

                if (plane == 1)
                    temp_float = _3D_geometric.DrawArc_On_BasicPlaneAngle(vec1, vec2, temp_pos, markerDistant, (byte)plane, 50, maxRadian, true, paint);
                else if (plane == 2)
                {
                    if (index_BaseSphere1 == -2 && index_BaseSphere2 == -2)
                        temp_float = _3D_geometric.DrawArc_On_BasicPlaneAngle(vec1, vec2, temp_pos, markerDistant, (byte)plane, 50, maxRadian, false, paint);
                    else
                        temp_float = _3D_geometric.DrawArc_On_BasicPlaneAngle(vec1, temp_pos, vec2, markerDistant, (byte)plane, 50, maxRadian, false, paint);
                }
                else
                    temp_float = _3D_geometric.DrawArc_On_BasicPlaneAngle(vec1, vec2, temp_pos, markerDistant, (byte)plane, 50, maxRadian, true, paint);
            }
            else
            {
                if (plane == 1)
                    temp_float = _3D_geometric.DrawArc_On_BasicPlaneAngle(vec1, temp_pos, vec2, markerDistant, (byte)plane, 50, maxRadian, false, paint);
                else if (plane == 2)
                {
                    if (index_BaseSphere1 == -2 && index_BaseSphere2 == -2)
                        temp_float = _3D_geometric.DrawArc_On_BasicPlaneAngle(vec1, vec2, temp_pos, markerDistant, (byte)plane, 50, maxRadian, false, paint);
                    else
                        temp_float = _3D_geometric.DrawArc_On_BasicPlaneAngle(vec1, temp_pos, vec2, markerDistant, (byte)plane, 50, maxRadian, false, paint);
                }
                else
                {
                    //temp_posが線分で候補角を作る際の始点で
                    //markerが移動元点

                    temp_float = _3D_geometric.DrawArc_On_BasicPlaneAngle(vec1, temp_pos, vec2, markerDistant, (byte)plane, 50, maxRadian, false, paint);
                }
            }


            if (paint)
            {

                // The label sits at sphere 1 when displayAngleOnCenter is set, and otherwise at
                // the flattened end of the chosen bone.
                Vector3 centralLineStartPos = (displayAngleOnCenter) ? vec1 : vec2;

                GL.PushMatrix();
                GL.Translate(centralLineStartPos.X, centralLineStartPos.Y, centralLineStartPos.Z);
                float temp_angBias = 360.0f - (currentAngleX % 360);
                GL.Rotate(temp_angBias, 0.0f, 1.0f, 0.0f);
                temp_angBias = 360.0f - (currentAngleY % 360);
                GL.Rotate(temp_angBias, 1.0f, 0.0f, 0.0f);

                //string
                double angleTemp = RadianToDegree(temp_float);

                if (invertSign)
                    angleTemp = -angleTemp;

                string str = string.Format("{0:N0}", angleTemp) + "°";

                _2DTextDisplay Display = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(300, 30), System.Drawing.Color.White, 24);
                Display.AddLine(str, new System.Drawing.PointF(0, 0), 0);//0.29
                if (kagami == true)
                    Display.Draw3D(0.5, -0.5, 0, kagami, 3.5, 0.6);
                else
                    Display.Draw3D(-0.5, -0.5, 0, kagami, 3.5, 0.6);

                Display.Dispose();

                GL.PopMatrix();

                // Under the Before headings this prints the base positions, or the fixed axis
                // vectors, rather than stored joint positions.
                if (textDisplay_ClipBoardManage != null)
                {
                    textDisplay_ClipBoardManage.Add(
                        "BONES ANGLES" + str + Environment.NewLine +
                        App.Current.TryFindResource("Clipboard_Before") + KinectDrive.GetJointNameFromIndex(index_SelectSphere1) + Environment.NewLine +
                    "   X: " + temp_vec1.X.ToString() + Environment.NewLine +
                    "   Y: " + temp_vec1.Y.ToString() + Environment.NewLine +
                    "   Z: " + temp_vec1.Z.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Before") + KinectDrive.GetJointNameFromIndex(index_SelectSphere2) + Environment.NewLine +
                    "   X: " + temp_vec2.X.ToString() + Environment.NewLine +
                    "   Y: " + temp_vec2.Y.ToString() + Environment.NewLine +
                    "   Z: " + temp_vec2.Z.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Now") + KinectDrive.GetJointNameFromIndex(index_SelectSphere1) + Environment.NewLine +
                    "   X: " + spheresList[index_SelectSphere1].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[index_SelectSphere1].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[index_SelectSphere1].kinectZ.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Now") + KinectDrive.GetJointNameFromIndex(index_SelectSphere2) + Environment.NewLine +
                    "   X: " + spheresList[index_SelectSphere2].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[index_SelectSphere2].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[index_SelectSphere2].kinectZ.ToString() + Environment.NewLine);

                }

            }
            // Returned in degrees with the same sign rule as the label, even when paint is false.
            if (invertSign)
                return -RadianToDegree(temp_float);
            else
                return RadianToDegree(temp_float);
        }

        /// <summary>
        /// Marker version of DrawCompareJoints. The ghost bone, label and arc anchor are the same,
        /// but the clipboard entries name markers by index instead of by joint name.
        /// </summary>
        public void DrawCompareJointsMarker(Vector3 positionSelectSphere1, int index_SelectSphere1, Vector3 positionSelectSphere2, int index_SelectSphere2, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (spheresList.Count <= index_SelectSphere1 || spheresList.Count <= index_SelectSphere2 || index_SelectSphere1 < 0 || index_SelectSphere2 < 0)
                return;

            float temp_posx = positionSelectSphere2.X + (spheresList[index_SelectSphere1].x - positionSelectSphere1.X);
            float temp_posy = positionSelectSphere2.Y + (spheresList[index_SelectSphere1].y - positionSelectSphere1.Y);
            float temp_posz = positionSelectSphere2.Z + (spheresList[index_SelectSphere1].z - positionSelectSphere1.Z);

            _3D_geometric.Sphere(System.Drawing.Color.Orange,
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere1].z,
                MainWindow.sphereBoneRadio, 10, 255);

            _3D_geometric.Sphere(System.Drawing.Color.Orange,
                temp_posx,
                temp_posy,
                temp_posz,
                MainWindow.sphereBoneRadio, 10, 255);

            _3D_geometric.Cylinder(System.Drawing.Color.Orange,
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere1].z,

                temp_posx,
                temp_posy,
                temp_posz,

                MainWindow.cylinderBoneRadio, 10, 255);

            Vector3 vec1 = new Vector3(
             spheresList[index_SelectSphere1].x,
             spheresList[index_SelectSphere1].y,
             spheresList[index_SelectSphere1].z);

            Vector3 vec2 = new Vector3(
                spheresList[index_SelectSphere2].x,
                spheresList[index_SelectSphere2].y,
                spheresList[index_SelectSphere2].z);

            Vector3 vec3 = new Vector3(temp_posx, temp_posy, temp_posz);

            Vector3 temp = _3D_geometric.Arc_line(vec1, vec2, vec3, 0, (float)this.CheckDistant(index_SelectSphere1, index_SelectSphere2), 30);


            GL.PushMatrix();
            GL.Translate(temp.X, temp.Y, temp.Z);
            float temp_float = 360.0f - (currentAngleX % 360);
            GL.Rotate(temp_float, 0.0f, 1.0f, 0.0f);
            temp_float = 360.0f - (currentAngleY % 360);
            GL.Rotate(temp_float, 1.0f, 0.0f, 0.0f);

            //string
            string str = string.Format("{0:N0}", CheckDiferenceFrameAngle(positionSelectSphere1, index_SelectSphere1, positionSelectSphere2, index_SelectSphere2)) + "° / " + string.Format("{0:D}", (int)(CheckDiferenceFrameDistance(positionSelectSphere1, index_SelectSphere1) * 100)) + "mm";
            

            _2DTextDisplay Display = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(300, 30), System.Drawing.Color.White, 24);
            Display.AddLine(str, new System.Drawing.PointF(0, 0), 0);//0.29
            if (kagami == true)
                Display.Draw3D(0.5, -0.5, 0, kagami, 3.5, 0.6);
            else
                Display.Draw3D(-0.5, -0.5, 0, kagami, 3.5, 0.6);

            if (textDisplay_ClipBoardManage != null)
            {
                textDisplay_ClipBoardManage.Add(
                    App.Current.TryFindResource("Clipboard_MarkerCompared") + str+ Environment.NewLine+ 
                    App.Current.TryFindResource("Clipboard_Before")+App.Current.TryFindResource("Clipboard_MarkerID") + index_SelectSphere1.ToString() + Environment.NewLine +
                    "   X: " + positionSelectSphere1.X.ToString() + Environment.NewLine +
                    "   Y: " + positionSelectSphere1.Y.ToString() + Environment.NewLine +
                    "   Z: " + positionSelectSphere1.Z.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Before") + App.Current.TryFindResource("Clipboard_MarkerID") + index_SelectSphere2.ToString() + Environment.NewLine +
                    "   X: " + positionSelectSphere2.X.ToString() + Environment.NewLine +
                    "   Y: " + positionSelectSphere2.Y.ToString() + Environment.NewLine +
                    "   Z: " + positionSelectSphere2.Z.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Now") + App.Current.TryFindResource("Clipboard_MarkerID") + index_SelectSphere1.ToString() + Environment.NewLine +
                    "   X: " + spheresList[index_SelectSphere1].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[index_SelectSphere1].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[index_SelectSphere1].kinectZ.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Now") + App.Current.TryFindResource("Clipboard_MarkerID") + index_SelectSphere2.ToString() + Environment.NewLine +
                    "   X: " + spheresList[index_SelectSphere2].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[index_SelectSphere2].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[index_SelectSphere2].kinectZ.ToString() + Environment.NewLine);
            }

            Display.Dispose();

            GL.PopMatrix();
        }



        /// <summary>
        /// Compares the direction of marker pair 1 (1_1 to 1_2) with that of marker pair 2 and
        /// returns the angle in degrees, whether or not it paints. The reference pair's offset is
        /// redrawn from marker 1_1 as a light-blue ghost bone. The label adds the distance between
        /// markers 2_1 and 1_1, times 100. Invalid indexes return 0 before anything is drawn.
        /// </summary>
        public double DrawCompare_TwoMarker(int index_Marker1_1, int index_Marker1_2, int index_Marker2_1, int index_Marker2_2, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami,bool paint)
        {
            //check to make sure we'll be able to access the values in the list
            if (spheresList.Count <= index_Marker2_1 || spheresList.Count <= index_Marker2_2 || index_Marker2_1 < 0 || index_Marker2_2 < 0)
                return 0;

            Vector3 vecBase1 = GetPositionSphere(index_Marker2_1);
            Vector3 vecBase2 = GetPositionSphere(index_Marker2_2);


            //check to make sure we'll be able to access the values in the list
            if (spheresList.Count <= index_Marker1_1 || spheresList.Count <= index_Marker1_2 || index_Marker1_1 < 0 || index_Marker1_2 < 0)
                return 0;


            // Ghost end is marker 1_1 plus pair 2's vector (2_2 minus 2_1).
            float temp_posx = vecBase2.X + (spheresList[index_Marker1_1].x - vecBase1.X);
            float temp_posy = vecBase2.Y + (spheresList[index_Marker1_1].y - vecBase1.Y);
            float temp_posz = vecBase2.Z + (spheresList[index_Marker1_1].z - vecBase1.Z);


            Vector3 vec1 = new Vector3(
             spheresList[index_Marker1_1].x,
             spheresList[index_Marker1_1].y,
             spheresList[index_Marker1_1].z);

            Vector3 vec2 = new Vector3(
                spheresList[index_Marker1_2].x,
                spheresList[index_Marker1_2].y,
                spheresList[index_Marker1_2].z);

            Vector3 vec3 = new Vector3(temp_posx, temp_posy, temp_posz);

            // Angle between (2_1 minus 2_2) and (1_1 minus 1_2).
            double temp_float = CheckDiferenceFrameAngle(vecBase1, index_Marker1_1, vecBase2, index_Marker1_2);

            if (paint)
            {

                _3D_geometric.Sphere(System.Drawing.Color.LightBlue,
                    spheresList[index_Marker1_1].x,
                    spheresList[index_Marker1_1].y,
                    spheresList[index_Marker1_1].z,
                    0.1f, 10, 255);

                _3D_geometric.Sphere(System.Drawing.Color.LightBlue,
                    temp_posx,
                    temp_posy,
                    temp_posz,
                    0.1f, 10, 255);

                _3D_geometric.Cylinder(System.Drawing.Color.LightBlue,
                    spheresList[index_Marker1_1].x,
                    spheresList[index_Marker1_1].y,
                    spheresList[index_Marker1_1].z,

                    temp_posx,
                    temp_posy,
                    temp_posz,

                    0.05f, 10, 255);


                Vector3 temp = _3D_geometric.Arc_line(vec1, vec2, vec3, 0, (float)this.CheckDistant(index_Marker1_1, index_Marker1_2), 30);


                GL.PushMatrix();
                GL.Translate(temp.X, temp.Y, temp.Z);
                float temp_float2 = 360.0f - (currentAngleX % 360);
                GL.Rotate(temp_float2, 0.0f, 1.0f, 0.0f);
                temp_float2 = 360.0f - (currentAngleY % 360);
                GL.Rotate(temp_float2, 1.0f, 0.0f, 0.0f);

                //string
                string str = string.Format("{0:N0}", temp_float) + "° / " + string.Format("{0:D}", (int)(CheckDiferenceFrameDistance(vecBase1, index_Marker1_1) * 100)) + "mm";
                

                _2DTextDisplay Display = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(300, 30), System.Drawing.Color.White, 24);
                Display.AddLine(str, new System.Drawing.PointF(0, 0), 0);//0.29
                if (kagami == true)
                    Display.Draw3D(0.5, -0.5, 0, kagami, 3.5, 0.6);
                else
                    Display.Draw3D(-0.5, -0.5, 0, kagami, 3.5, 0.6);

                Display.Dispose();

                GL.PopMatrix();

            }

            return temp_float;
        }

        /// <summary>
        /// Shows how far one joint moved from a stored position: an orange sphere at the current
        /// position and a label giving the distance times 100 with mm. The clipboard text goes to
        /// _2D_CoordinatePoints' static manager. An index at or past Count draws nothing.
        /// </summary>
        public void DrawComparePoint(Vector3 positionSelectSphere1, int index_SelectSphere1, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (spheresList.Count <= index_SelectSphere1)
                return;

            _3D_geometric.Sphere(System.Drawing.Color.Orange,
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere1].z,
                MainWindow.sphereBoneRadio, 10, 255);

            Vector3 point = new Vector3(
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere1].z);



            GL.PushMatrix();
            GL.Translate(point.X, point.Y, point.Z);
            float temp_float = 360.0f - (currentAngleX % 360);
            GL.Rotate(temp_float, 0.0f, 1.0f, 0.0f);
            temp_float = 360.0f - (currentAngleY % 360);
            GL.Rotate(temp_float, 1.0f, 0.0f, 0.0f);

            //string
            string str = string.Format("{0:D}", (int)(CheckDiferenceFrameDistance(positionSelectSphere1, index_SelectSphere1) * 100)) + "mm";

            _2DTextDisplay Display = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(250, 30), System.Drawing.Color.White, 24);
            Display.AddLine(str, new System.Drawing.PointF(0, 0), 0);//0.29
            if (kagami == true)
                Display.Draw3D(0.5, -0.5, 0, kagami, 2.95, 0.6);
            else
                Display.Draw3D(-0.5, -0.5, 0, kagami, 2.95, 0.6);

            if (_2D_CoordinatePoints.textDisplay_ClipBoardManage != null)
            {
                _2D_CoordinatePoints.textDisplay_ClipBoardManage.Add(
                    App.Current.TryFindResource("Clipboard_JointCompared")+ str + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Before") + KinectDrive.GetJointNameFromIndex(index_SelectSphere1) + Environment.NewLine +
                    "   X: " + positionSelectSphere1.X.ToString() + Environment.NewLine +
                    "   Y: " + positionSelectSphere1.Y.ToString() + Environment.NewLine +
                    "   Z: " + positionSelectSphere1.Z.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Now") + KinectDrive.GetJointNameFromIndex(index_SelectSphere1) + Environment.NewLine +
                    "   X: " + spheresList[index_SelectSphere1].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[index_SelectSphere1].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[index_SelectSphere1].kinectZ.ToString() + Environment.NewLine);
            }

            Display.Dispose();

            GL.PopMatrix();
        }


        /// <summary>
        /// Marker version of DrawComparePoint, with marker IDs in the clipboard text.
        /// </summary>
        public void DrawComparePointMarker(Vector3 positionSelectSphere1, int index_SelectSphere1, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami)
        {

            if (spheresList.Count <= index_SelectSphere1)
                return;

            _3D_geometric.Sphere(System.Drawing.Color.Orange,
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere1].z,
                MainWindow.sphereBoneRadio, 10, 255);

            Vector3 point = new Vector3(
                spheresList[index_SelectSphere1].x,
                spheresList[index_SelectSphere1].y,
                spheresList[index_SelectSphere1].z);



            GL.PushMatrix();
            GL.Translate(point.X, point.Y, point.Z);
            float temp_float = 360.0f - (currentAngleX % 360);
            GL.Rotate(temp_float, 0.0f, 1.0f, 0.0f);
            temp_float = 360.0f - (currentAngleY % 360);
            GL.Rotate(temp_float, 1.0f, 0.0f, 0.0f);

            //string
            string str = string.Format("{0:D}", (int)(CheckDiferenceFrameDistance(positionSelectSphere1, index_SelectSphere1) * 100)) + "mm";

            _2DTextDisplay Display = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(250, 30), System.Drawing.Color.White, 24);
            Display.AddLine(str, new System.Drawing.PointF(0, 0), 0);//0.29
            if (kagami == true)
                Display.Draw3D(0.5, -0.5, 0, kagami, 2.95, 0.6);
            else
                Display.Draw3D(-0.5, -0.5, 0, kagami, 2.95, 0.6);

            if (_2D_CoordinatePoints.textDisplay_ClipBoardManage != null)
            {
                _2D_CoordinatePoints.textDisplay_ClipBoardManage.Add(
                    App.Current.TryFindResource("Clipboard_MarkerCompared") + str + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Before") + App.Current.TryFindResource("Clipboard_MarkerID") + index_SelectSphere1.ToString() + Environment.NewLine +
                    "   X: " + positionSelectSphere1.X.ToString() + Environment.NewLine +
                    "   Y: " + positionSelectSphere1.Y.ToString() + Environment.NewLine +
                    "   Z: " + positionSelectSphere1.Z.ToString() + Environment.NewLine +
                    App.Current.TryFindResource("Clipboard_Now") + App.Current.TryFindResource("Clipboard_MarkerID") + index_SelectSphere1.ToString() + Environment.NewLine +
                    "   X: " + spheresList[index_SelectSphere1].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[index_SelectSphere1].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[index_SelectSphere1].kinectZ.ToString() + Environment.NewLine);
            }

            Display.Dispose();

            GL.PopMatrix();
        }




        /// <summary>
        /// Display-space distance between a sphere's current position and a stored point. The label
        /// methods multiply it by 100.
        /// </summary>
        public double CheckDiferenceFrameDistance(Vector3 positionSelectSphere1, int index_SelectSphere1)
        {
            return Math.Sqrt(Math.Pow(spheresList[index_SelectSphere1].x - positionSelectSphere1.X, 2) + Math.Pow(spheresList[index_SelectSphere1].y - positionSelectSphere1.Y, 2) + Math.Pow(spheresList[index_SelectSphere1].z - positionSelectSphere1.Z, 2));
        }

        /// <summary>
        /// Example: π/2 gives 90.
        /// </summary>
        private double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        /// <summary>
        /// Draws a coloured angle label, truncated to whole degrees, at position and facing the
        /// view. Depth testing is turned off so the label stays visible over geometry, then turned
        /// back on. The mirror argument of Draw3D is always true here.
        /// </summary>
        private void ShowAngle(double angle,Vector3 position,System.Drawing.Color color,  float currentAngleX, float currentAngleY, int resolution_w, int resolution_h)
        {
            GL.PushMatrix();
            GL.Translate(position.X, position.Y, position.Z);
            float temp_float = 360.0f - (currentAngleX % 360);
            GL.Rotate(temp_float, 0.0f, 1.0f, 0.0f);
            temp_float = 360.0f - (currentAngleY % 360);
            GL.Rotate(temp_float, 1.0f, 0.0f, 0.0f);

            GL.Disable(EnableCap.DepthTest);
            _2DTextDisplay Display = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(250, 50), color, 24);
            Display.AddLine("   "+((int)angle).ToString()+"°", new System.Drawing.PointF(0, 0), 0);
            Display.Draw3D(0, 0, 0, true, 3.5, 0.6);
            Display.Dispose();
            GL.Enable(EnableCap.DepthTest);
            GL.PopMatrix();
        }

        /// <summary>
        /// Shows the bone from sphere 1 to sphere 2 as three full-turn angles, each measured in a
        /// coordinate plane through sphere 1. In YZ it is measured from +Z turning toward +Y, in XY
        /// from +Y toward +X, and in XZ from +X toward +Z. Each projection is drawn as a line with
        /// an arc and a label.
        /// </summary>
        public void GetEulerAngle(int index_AngleSphere1, int index_AngleSphere2, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h)
        {
            Vector3 vecBase1 = new Vector3(
             spheresList[index_AngleSphere1].x,
             spheresList[index_AngleSphere1].y,
             spheresList[index_AngleSphere1].z);

            Vector3 vecBase2 = new Vector3(
                spheresList[index_AngleSphere2].x,
                spheresList[index_AngleSphere2].y,
                spheresList[index_AngleSphere2].z);

            Vector3 vec = vecBase2 - vecBase1;
            // Projections of the bone: temp onto YZ, temp3 onto XY and temp5 onto XZ. temp2, temp7
            // and temp4 are its Z, Y and X components, used as the reference axes.
            Vector3 temp = new Vector3(0,vec.Y,vec.Z);
            Vector3 temp2 = new Vector3(0, 0, vec.Z);
            Vector3 temp3 = new Vector3(vec.X, vec.Y, 0);
            Vector3 temp4 = new Vector3(vec.X, 0, 0);
            Vector3 temp5 = new Vector3(vec.X, 0, vec.Z);
            Vector3 temp7 = new Vector3(0, vec.Y, 0);
            double angle1=0;
            double angle2=0;
            double angle3=0;
            double angle;
            double angle_2;
            double angle_3;

            // The sign flip turns the dot product into the cosine against +Z. For z > 0 it is
            // z/|temp|, and for z < 0 the negated value is again z/|temp|. The Y and X cases below
            // work the same way.
            if (temp.Z>0)
            {
                angle1 = Vector3.Dot(Vector3.Normalize(temp), Vector3.Normalize(temp2));
            }
            else
            {
                angle1 = -Vector3.Dot(Vector3.Normalize(temp), Vector3.Normalize(temp2));
            }

            if(temp3.Y>0)
            {
                angle2 = Vector3.Dot(Vector3.Normalize(temp3), Vector3.Normalize(temp7));
            }
            else
            {
                angle2 = -Vector3.Dot(Vector3.Normalize(temp3), Vector3.Normalize(temp7));
            }

            if (temp5.X > 0)
            {
                angle3 = Vector3.Dot(Vector3.Normalize(temp5), Vector3.Normalize(temp4));
            }
            else
            {
                angle3 = -Vector3.Dot(Vector3.Normalize(temp5), Vector3.Normalize(temp4));
            }

            // Acos alone covers 0 to π, so when the other in-plane component is not positive the
            // angle becomes 2π minus it. Example: bone (0,1,1) gives 45° and bone (0,-1,1) gives
            // 315°.
            if (temp.Y >0)
                angle = Math.Acos(angle1);
            else
                angle = (2 * Math.PI) - Math.Acos(angle1);

            if (temp3.X > 0)
                angle_2 = Math.Acos(angle2);
            else
                angle_2 = (2 * Math.PI) - Math.Acos(angle2);

            if (temp5.Z > 0)
                angle_3 = Math.Acos(angle3);
            else
                angle_3 = (2 * Math.PI) - Math.Acos(angle3);


            _3D_geometric.Arc_slerp(vecBase1, vecBase1 + temp, vecBase1 + temp2, angle, MainWindow.axisLength);
            _3D_geometric.Arc_slerp(vecBase1, vecBase1 + temp3, vecBase1 + temp7, angle_2, MainWindow.axisLength);
            _3D_geometric.Arc_slerp(vecBase1, vecBase1 + temp5, vecBase1 + temp4, angle_3, MainWindow.axisLength);

            // Each projection is drawn as a line of length axisLength from sphere 1: YZ in green,
            // XY in blue, XZ in red.
            GL.Begin(PrimitiveType.Lines);
            GL.Color3(System.Drawing.Color.Green);
            GL.Vertex3(vecBase1);
            GL.Vertex3(vecBase1 + Vector3.Multiply(Vector3.Normalize(temp), MainWindow.axisLength));
            GL.End();

            GL.Begin(PrimitiveType.Lines);
            GL.Color3(System.Drawing.Color.Blue);
            GL.Vertex3(vecBase1);
            GL.Vertex3(vecBase1 + Vector3.Multiply(Vector3.Normalize(temp3), MainWindow.axisLength));
            GL.End();

            GL.Begin(PrimitiveType.Lines);
            GL.Color3(System.Drawing.Color.Red);
            GL.Vertex3(vecBase1);
            GL.Vertex3(vecBase1 +Vector3.Multiply(Vector3.Normalize(temp5), MainWindow.axisLength));
            GL.End();

            // Labels sit axisLength from sphere 1: the XY angle on +Z, the YZ angle on +X and the
            // XZ angle on +Y.
            ShowAngle(RadianToDegree(angle_2), new Vector3(vecBase1.X, vecBase1.Y, vecBase1.Z + MainWindow.axisLength),  System.Drawing.Color.Blue,  currentAngleX, currentAngleY, resolution_w, resolution_h);
            ShowAngle(RadianToDegree(angle), new Vector3(vecBase1.X+ MainWindow.axisLength, vecBase1.Y, vecBase1.Z), System.Drawing.Color.Green, currentAngleX, currentAngleY, resolution_w, resolution_h);
            ShowAngle(RadianToDegree(angle_3), new Vector3(vecBase1.X, vecBase1.Y + MainWindow.axisLength, vecBase1.Z), System.Drawing.Color.Red, currentAngleX, currentAngleY, resolution_w, resolution_h);

        }

        /// <summary>
        /// Angles of the bone from sphere 1 to sphere 2 in the requested body planes, in degrees
        /// from 0 to 180, returned as {frontal, sagittal, horizontal}. Planes not requested stay 0.
        /// Each paint flag draws that plane's reference line, arc, bone projection, label and plane
        /// square. If any paint flag is set, a text block naming markers (isMarker) or joints goes
        /// to the clipboard manager.
        /// </summary>
        public double[] GetEulerAngle2(int index_AngleSphere1, int index_AngleSphere2, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h,bool front,bool sagittal,bool horizontal,bool kagami,bool isMarker, bool paint_front=true, bool paint_sagittal=true, bool paint_horizontal=true)
        {
            string input = "";
            Vector3 vecBase1 = new Vector3(
             spheresList[index_AngleSphere1].x,
             spheresList[index_AngleSphere1].y,
             spheresList[index_AngleSphere1].z);

            Vector3 vecBase2 = new Vector3(
                spheresList[index_AngleSphere2].x,
                spheresList[index_AngleSphere2].y,
                spheresList[index_AngleSphere2].z);

            // Bone vector from the first sphere to the second; all three planes work on its
            // projections.
            Vector3 vec = vecBase2 - vecBase1;
            string angleLog = "";

            double[] output = new double[3];


            if (front)
            {
                // Frontal angle: the bone flattened into XY and measured from straight down, or
                // from straight up for the pair (1, 20), SpineMid to SpineShoulder.
                Vector3 temp1 = new Vector3(vec.X, vec.Y,0);
                Vector3 temp2;

                if (index_AngleSphere1 == 1 && index_AngleSphere2 == 20)
                    temp2 = new Vector3(0.0f, vec.Y, 0);
                else
                    temp2 = new Vector3(0.0f, -vec.Y, 0);

                double temp3 = 0;
                double temp4 = 0;



                // After the sign flip, temp3 is -y/|temp1|, the cosine against -Y, or y/|temp1|
                // for the (1,20) pair. Example: bone (1,-1,0) gives cos 0.707, which is 45°.
                if ((temp1.Y) > 0)
                    temp3 = Vector3.Dot(Vector3.Normalize(temp1), Vector3.Normalize(temp2));
                else
                    temp3 = -(Vector3.Dot(Vector3.Normalize(temp1), Vector3.Normalize(temp2)));


                temp4 = Math.Acos(temp3);

                if (index_AngleSphere1 == 1 && index_AngleSphere2 == 20)
                {
                    output[0] = RadianToDegree(temp4);
                    angleLog = (string)App.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Front") + ": "+ output[0].ToString("N0") + "°";
                }
                else
                {
                    output[0] = RadianToDegree(temp4);
                    angleLog = (string)App.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Front") + ": "+ output[0].ToString("N0") + "°";
                }
                    // Painting uses a fixed unit reference, up for (1,20) and otherwise down.
                    if (paint_front)
                {
                    Vector3 temp7 = new Vector3(0.0f, 0.0f, 0);
                    if (index_AngleSphere1 == 1 && index_AngleSphere2 == 20)
                        temp7 = new Vector3(0.0f, 1.0f, 0);
                    else
                        temp7 = new Vector3(0.0f, -1.0f, 0);
                    // The arc helper is called here only to draw; its returned angle is not used,
                    // and the value comes from the dot product above.
                    _3D_geometric.DrawArc_On_BasicPlaneAngle(vecBase1, vecBase1 + temp1, vecBase1 + temp7, MainWindow.axisLength, 1, 30, Math.PI,true,true);

                    GL.Begin(PrimitiveType.Lines);
                    GL.Color3(System.Drawing.Color.Red);
                    GL.Vertex3(vecBase1);
                    GL.Vertex3(vecBase1 + Vector3.Multiply(Vector3.Normalize(temp1), MainWindow.axisLength));
                    GL.End();

                    Vector3 posBase = new Vector3(vecBase1.X, vecBase1.Y, vecBase1.Z);

                    // The frontal label is placed axisLength below sphere 1.
                    DrawAxisCoordinate(angleLog, new Vector3(vecBase1.X, vecBase1.Y - MainWindow.axisLength, vecBase1.Z), System.Drawing.Color.LightBlue, currentAngleX, currentAngleY, resolution_w, resolution_h, kagami);
                    DrawAxisForMarker(posBase, true, false, false,temp7);

                    // Only painted planes add their text to the clipboard block.
                    input += angleLog + Environment.NewLine;
                }
                



            }
            if(sagittal)
            {
                // Sagittal angle: the bone flattened into YZ and measured from straight down as
                // -y/|vector_1|. Example: bone (0,-1,1) gives 45°.
                Vector3 vector_1 = new Vector3(0,vec.Y, vec.Z);
                Vector3 vector_2 = new Vector3(0.0f, -vec.Y, 0);
                double temp3 = 0;
                double temp4 = 0;

                if ((vector_1.Y) > 0)
                    temp3 = Vector3.Dot(Vector3.Normalize(vector_1), Vector3.Normalize(vector_2));
                else
                    temp3 = -(Vector3.Dot(Vector3.Normalize(vector_1), Vector3.Normalize(vector_2)));

                temp4 = Math.Acos(temp3);

                output[1] = RadianToDegree(temp4);
                angleLog = (string)App.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Sagittal") + ": "+ output[1].ToString("N0") + "°";

                if (paint_sagittal)
                {
                    Vector3 temp6 = new Vector3(0.0f, -1.0f, 0);
                    _3D_geometric.DrawArc_On_BasicPlaneAngle(vecBase1, vecBase1 + vector_1, vecBase1 + temp6, MainWindow.axisLength, 2, 30, Math.PI,true,true);

                    GL.Begin(PrimitiveType.Lines);
                    GL.Color3(System.Drawing.Color.Blue);
                    GL.Vertex3(vecBase1);
                    GL.Vertex3(vecBase1 + Vector3.Multiply(Vector3.Normalize(vector_1), MainWindow.axisLength));
                    GL.End();

                    Vector3 posBase = new Vector3(vecBase1.X, vecBase1.Y, vecBase1.Z);

                    // The sagittal label sits axisLength + 0.5 above sphere 1.
                    DrawAxisCoordinate(angleLog, new Vector3((float)vecBase1.X, (float)(vecBase1.Y + MainWindow.axisLength + 0.5), vecBase1.Z), System.Drawing.Color.LightGreen, currentAngleX, currentAngleY, resolution_w, resolution_h, kagami);
                    DrawAxisForMarker(posBase, false, true, false, temp6);

                    input += angleLog + Environment.NewLine;
                }
            }
            if (horizontal)
            {
                // Horizontal angle: the bone flattened into XZ. The reference is -Z by default, +X
                // for the right-side pairs (20,8) and (8,9), and -X for the left-side pairs (20,4)
                // and (4,5).
                Vector3 vector_1 = new Vector3(vec.X, 0f, vec.Z);
                Vector3 vector_2 = new Vector3(0, 0.0f, -vec.Z);
                if ((index_AngleSphere1 == 20 && index_AngleSphere2 == 8) || (index_AngleSphere1 == 8 && index_AngleSphere2 == 9))
                    vector_2 = new Vector3(1.0f, 0.0f, 0);
                else if ((index_AngleSphere1 == 20 && index_AngleSphere2 == 4) || (index_AngleSphere1 == 4 && index_AngleSphere2 == 5))
                    vector_2 = new Vector3(-1.0f, 0.0f, 0);

               

                double temp3 = 0;
                double temp4 = 0;

                // For the side pairs the plain dot is already the cosine against the fixed axis.
                // For the default, the sign flip makes it -z/|vector_1|, the cosine against -Z.
                // Example: a right-pair bone (1,0,1) gives 45°.
                if ((vector_1.Z) > 0)
                    temp3 = Vector3.Dot(Vector3.Normalize(vector_1), Vector3.Normalize(vector_2));
                else if((index_AngleSphere1 == 20 && index_AngleSphere2 == 8) || (index_AngleSphere1 == 8 && index_AngleSphere2 == 9))
                        temp3 = Vector3.Dot(Vector3.Normalize(vector_1), Vector3.Normalize(vector_2));
                else if((index_AngleSphere1 == 20 && index_AngleSphere2 == 4) || (index_AngleSphere1 == 4 && index_AngleSphere2 == 5))
                    temp3 = Vector3.Dot(Vector3.Normalize(vector_1), Vector3.Normalize(vector_2));
                else
                    temp3 = -(Vector3.Dot(Vector3.Normalize(vector_1), Vector3.Normalize(vector_2)));



                temp4 = Math.Acos(temp3);

                output[2] = RadianToDegree(temp4);
                angleLog = (string)App.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Horizontal") + ": "+ output[2].ToString("N0") + "°";
                if (paint_horizontal)
                {
                    Vector3 temp6;

                    // The painted reference matches the axis used for the value: +X, -X or -Z.
                    if ((index_AngleSphere1 == 20 && index_AngleSphere2 == 8) || (index_AngleSphere1 == 8 && index_AngleSphere2 == 9))
                        temp6 = new Vector3(1.0f, 0.0f, 0);
                    else if ((index_AngleSphere1 == 20 && index_AngleSphere2 == 4) || (index_AngleSphere1 == 4 && index_AngleSphere2 == 5))
                        temp6 = new Vector3(-1.0f, 0.0f, 0);
                    else
                        temp6 = new Vector3(0.0f, 0.0f, -1.0f);

                    _3D_geometric.DrawArc_On_BasicPlaneAngle(vecBase1, vecBase1 + vector_1, vecBase1 + temp6, MainWindow.axisLength, 3, 30, Math.PI,true,true);

                    GL.Begin(PrimitiveType.Lines);
                    GL.Color3(System.Drawing.Color.Green);
                    GL.Vertex3(vecBase1);
                    GL.Vertex3(vecBase1 + Vector3.Multiply(Vector3.Normalize(vector_1), MainWindow.axisLength));
                    GL.End();

                    Vector3 posBase = new Vector3(vecBase1.X, vecBase1.Y, vecBase1.Z);

                    // The horizontal label sits 0.25 to the right and up, and axisLength toward
                    // -Z.
                    DrawAxisCoordinate(angleLog, new Vector3((float)(vecBase1.X + 0.25), (float)(vecBase1.Y + 0.25), vecBase1.Z - MainWindow.axisLength), System.Drawing.Color.LightSalmon, currentAngleX, currentAngleY, resolution_w, resolution_h, kagami);
                    DrawAxisForMarker(posBase, false, false, true, temp6);

                    input += angleLog + Environment.NewLine;
                }
            }
            // Uses | so all three flags are read. Clipboard output depends on the paint flags, not
            // on which angles were computed.
            if (paint_front | paint_sagittal | paint_horizontal)
            {
                if (isMarker)
                {
                    if (textDisplay_ClipBoardManage != null)
                    {
                        textDisplay_ClipBoardManage.Add(
                            input + " " + App.Current.TryFindResource("Clipboard_MarkerID") + index_AngleSphere1.ToString() + Environment.NewLine +
                            "   X: " + spheresList[index_AngleSphere1].kinectX.ToString() + Environment.NewLine +
                            "   Y: " + spheresList[index_AngleSphere1].kinectY.ToString() + Environment.NewLine +
                            "   Z: " + spheresList[index_AngleSphere1].kinectZ.ToString() + Environment.NewLine +
                            " " + App.Current.TryFindResource("Clipboard_MarkerID") + index_AngleSphere2.ToString() + Environment.NewLine +
                            "   X: " + spheresList[index_AngleSphere2].kinectX.ToString() + Environment.NewLine +
                            "   Y: " + spheresList[index_AngleSphere2].kinectY.ToString() + Environment.NewLine +
                            "   Z: " + spheresList[index_AngleSphere2].kinectZ.ToString() + Environment.NewLine);
                    }
                }
                else
                {
                    if (textDisplay_ClipBoardManage != null)
                    {
                        textDisplay_ClipBoardManage.Add(
                        input + " " + KinectDrive.GetJointNameFromIndex(index_AngleSphere1) + Environment.NewLine +
                        "   X: " + spheresList[index_AngleSphere1].kinectX.ToString() + Environment.NewLine +
                        "   Y: " + spheresList[index_AngleSphere1].kinectY.ToString() + Environment.NewLine +
                        "   Z: " + spheresList[index_AngleSphere1].kinectZ.ToString() + Environment.NewLine +
                        " " + KinectDrive.GetJointNameFromIndex(index_AngleSphere2) + Environment.NewLine +
                        "   X: " + spheresList[index_AngleSphere2].kinectX.ToString() + Environment.NewLine +
                        "   Y: " + spheresList[index_AngleSphere2].kinectY.ToString() + Environment.NewLine +
                        "   Z: " + spheresList[index_AngleSphere2].kinectZ.ToString() + Environment.NewLine);
                    }
                }
            }


            return output;
        }

        /// <summary>
        /// Signed version of GetEulerAngle2. Each plane's angle comes from
        /// DrawArc_On_BasicPlaneAngle in radians, is converted to degrees and returned as {frontal,
        /// sagittal, horizontal}, with planes not requested left at 0. The reference axes default
        /// to +Y, +Y and -Z, and frontVector and sagittalVector replace the first two. Each
        /// *_oposite flag flips its plane's sign after that plane's own sign rule. The defaults
        /// allow a call with just two indexes.
        /// </summary>
        public double[] GetEulerAngle3(int index_AngleSphere1, int index_AngleSphere2, float currentAngleX = 0, float currentAngleY = 0, int resolution_w = 1280, int resolution_h = 720, bool front = true, bool sagittal = true, bool horizontal = true, bool kagami = true, bool isMarker = false, bool paint_front = true, bool paint_sagittal = true, bool paint_horizontal = true,Vector3? frontVector= null, Vector3? sagittalVector = null, Vector3? horizontalVector = null,bool front_oposite=false,bool sagittal_oposite=false,bool horizontal_oposite=false)
        {
            string input = "";
            Vector3 vecBase1 = new Vector3(
             spheresList[index_AngleSphere1].x,
             spheresList[index_AngleSphere1].y,
             spheresList[index_AngleSphere1].z);

            Vector3 vecBase2 = new Vector3(
                spheresList[index_AngleSphere2].x,
                spheresList[index_AngleSphere2].y,
                spheresList[index_AngleSphere2].z);

            Vector3 vec = vecBase2 - vecBase1;
            string angleLog = "";

            double[] output = new double[3];


            if (front)
            {
                // Frontal projection onto XY, measured against temp2.
                Vector3 temp1 = new Vector3(vec.X, vec.Y, 0);
                Vector3 temp2 = new Vector3(0.0f, 1.0f, 0);

                if (frontVector != null)
                {
                    temp2 = frontVector.Value;
                }

                // The frontal result is negated, so its sign is the opposite of the arc helper's;
                // front_oposite then flips it once more.
                output[0] = -RadianToDegree(_3D_geometric.DrawArc_On_BasicPlaneAngle(vecBase1, vecBase1 + temp1, vecBase1 + temp2, MainWindow.axisLength, 1, 30, Math.PI, true, paint_front));

                if (front_oposite == true)
                {
                    output[0] = output[0] * -1.0f;
                }
                
                // The label uses the final sign, so flipped angles show as negative values.
                angleLog = (string)App.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Front") + ": " + output[0].ToString("N0") + "°";
                if (paint_front)
                {                   

                    GL.Begin(PrimitiveType.Lines);
                    GL.Color3(System.Drawing.Color.Red);
                    GL.Vertex3(vecBase1);
                    GL.Vertex3(vecBase1 + Vector3.Multiply(Vector3.Normalize(temp1), MainWindow.axisLength));
                    GL.End();

                    Vector3 posBase = new Vector3(vecBase1.X, vecBase1.Y, vecBase1.Z);

                    DrawAxisCoordinate(angleLog, new Vector3(vecBase1.X, vecBase1.Y - MainWindow.axisLength, vecBase1.Z), System.Drawing.Color.LightBlue, currentAngleX, currentAngleY, resolution_w, resolution_h, kagami);
                    // The reference line is drawn along temp2, which is the override when one was
                    // given.
                    DrawAxisForMarker(posBase, true, false, false, temp2);

                    input += angleLog + Environment.NewLine;
                }




            }
            if (sagittal)
            {
                // Sagittal projection onto YZ.
                Vector3 vector_1 = new Vector3(0, vec.Y, vec.Z);
                Vector3 vector_2 = new Vector3(0.0f, 1.0f, 0);
                if (sagittalVector != null)
                {
                    vector_2 = sagittalVector.Value;
                }
                // The sagittal angle keeps the arc helper's sign.
                output[1] = RadianToDegree(_3D_geometric.DrawArc_On_BasicPlaneAngle(vecBase1, vecBase1 + vector_1, vecBase1 + vector_2, MainWindow.axisLength, 2, 30, Math.PI, true, paint_sagittal));
                if (sagittal_oposite == true)
                {
                    output[1] = output[1] * -1.0f;
                }

                angleLog = (string)App.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Sagittal") + ": " + output[1].ToString("N0") + "°";

                if (paint_sagittal)
                {
                    GL.Begin(PrimitiveType.Lines);
                    GL.Color3(System.Drawing.Color.Blue);
                    GL.Vertex3(vecBase1);
                    GL.Vertex3(vecBase1 + Vector3.Multiply(Vector3.Normalize(vector_1), MainWindow.axisLength));
                    GL.End();

                    Vector3 posBase = new Vector3(vecBase1.X, vecBase1.Y, vecBase1.Z);

                    DrawAxisCoordinate(angleLog, new Vector3((float)vecBase1.X, (float)(vecBase1.Y + MainWindow.axisLength + 0.5), vecBase1.Z), System.Drawing.Color.LightGreen, currentAngleX, currentAngleY, resolution_w, resolution_h, kagami);
                    DrawAxisForMarker(posBase, false, true, false, vector_2);

                    input += angleLog + Environment.NewLine;
                }
            }
            if (horizontal)
            {
                // Horizontal projection onto XZ, with -Z as the default reference.
                Vector3 vector_1 = new Vector3(vec.X, 0f, vec.Z);
                Vector3 vector_2 = new Vector3(0.0f, 0, -1);
                // && binds tighter than ||, so this matches (20,8), (8,9) or (9,10), the
                // right-side chain from SpineShoulder to WristRight. That chain is measured from
                // +X with the final flag false and the result negated. The left chain (20,4),
                // (4,5), (5,6) uses -X without negation.
                if (index_AngleSphere1 == 20 && index_AngleSphere2 == 8 || (index_AngleSphere1 == 8 && index_AngleSphere2 == 9 || index_AngleSphere1 == 9 && index_AngleSphere2 == 10))
                {
                    vector_2 = new Vector3(1.0f, 0.0f, 0);
                    output[2] = RadianToDegree(_3D_geometric.DrawArc_On_BasicPlaneAngle(vecBase1, vecBase1 + vector_1, vecBase1 + vector_2, MainWindow.axisLength, 3, 30, Math.PI, false, paint_horizontal));
                    output[2] = -output[2];
                }
                else if (index_AngleSphere1 == 20 && index_AngleSphere2 == 4 || (index_AngleSphere1 == 4 && index_AngleSphere2 == 5 || index_AngleSphere1 == 5 && index_AngleSphere2 == 6))
                {
                    vector_2 = new Vector3(-1.0f, 0.0f, 0);
                    output[2] = RadianToDegree(_3D_geometric.DrawArc_On_BasicPlaneAngle(vecBase1, vecBase1 + vector_1, vecBase1 + vector_2, MainWindow.axisLength, 3, 30, Math.PI, false, paint_horizontal));
                }
                else
                {
                    // Other bones are measured against -Z with the final flag true.
                    output[2] = RadianToDegree(_3D_geometric.DrawArc_On_BasicPlaneAngle(vecBase1, vecBase1 + vector_1, vecBase1 + vector_2, MainWindow.axisLength, 3, 30, Math.PI, true, paint_horizontal));
                }

                if(horizontal_oposite==true)
                {
                    output[2] = output[2] * -1.0f;
                }

                angleLog = (string)App.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Horizontal") + ": " + output[2].ToString("N0") + "°";
                if (paint_horizontal)
                {
                    GL.Begin(PrimitiveType.Lines);
                    GL.Color3(System.Drawing.Color.Green);
                    GL.Vertex3(vecBase1);
                    GL.Vertex3(vecBase1 + Vector3.Multiply(Vector3.Normalize(vector_1), MainWindow.axisLength));
                    GL.End();

                    Vector3 posBase = new Vector3(vecBase1.X, vecBase1.Y, vecBase1.Z);

                    DrawAxisCoordinate(angleLog, new Vector3((float)(vecBase1.X + 0.25), (float)(vecBase1.Y + 0.25), vecBase1.Z - MainWindow.axisLength), System.Drawing.Color.LightSalmon, currentAngleX, currentAngleY, resolution_w, resolution_h, kagami);
                    DrawAxisForMarker(posBase, false, false, true, vector_2);

                    input += angleLog + Environment.NewLine;
                }
            }
            if (paint_front | paint_sagittal | paint_horizontal)
            {
                if (isMarker)
                {
                    if (textDisplay_ClipBoardManage != null)
                    {
                        textDisplay_ClipBoardManage.Add(
                            input + " " + App.Current.TryFindResource("Clipboard_MarkerID") + index_AngleSphere1.ToString() + Environment.NewLine +
                            "   X: " + spheresList[index_AngleSphere1].kinectX.ToString() + Environment.NewLine +
                            "   Y: " + spheresList[index_AngleSphere1].kinectY.ToString() + Environment.NewLine +
                            "   Z: " + spheresList[index_AngleSphere1].kinectZ.ToString() + Environment.NewLine +
                            " " + App.Current.TryFindResource("Clipboard_MarkerID") + index_AngleSphere2.ToString() + Environment.NewLine +
                            "   X: " + spheresList[index_AngleSphere2].kinectX.ToString() + Environment.NewLine +
                            "   Y: " + spheresList[index_AngleSphere2].kinectY.ToString() + Environment.NewLine +
                            "   Z: " + spheresList[index_AngleSphere2].kinectZ.ToString() + Environment.NewLine);
                    }
                }
                else
                {
                    if (textDisplay_ClipBoardManage != null)
                    {
                        textDisplay_ClipBoardManage.Add(
                        input + " " + KinectDrive.GetJointNameFromIndex(index_AngleSphere1) + Environment.NewLine +
                        "   X: " + spheresList[index_AngleSphere1].kinectX.ToString() + Environment.NewLine +
                        "   Y: " + spheresList[index_AngleSphere1].kinectY.ToString() + Environment.NewLine +
                        "   Z: " + spheresList[index_AngleSphere1].kinectZ.ToString() + Environment.NewLine +
                        " " + KinectDrive.GetJointNameFromIndex(index_AngleSphere2) + Environment.NewLine +
                        "   X: " + spheresList[index_AngleSphere2].kinectX.ToString() + Environment.NewLine +
                        "   Y: " + spheresList[index_AngleSphere2].kinectY.ToString() + Environment.NewLine +
                        "   Z: " + spheresList[index_AngleSphere2].kinectZ.ToString() + Environment.NewLine);
                    }
                }
            }


            return output;
        }

        #region その他系のメソッド
        /// <summary>
        /// Stops tracking a sphere and clears its box flag. The DeepSkyBlue colour stays until the
        /// next colour update. Errors are logged.
        /// </summary>
        public void DelTraking(int sphereIndex)
        {
            try
            {
                spheresList[sphereIndex].traking = false;
                spheresList[sphereIndex].isTrackingBox = false;
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }

        }

        /// <summary>
        /// Starts tracking: the sphere turns DeepSkyBlue, and ModifPositionSphere keeps it that
        /// colour. Out-of-range indexes are logged, not thrown.
        /// </summary>
        public void changeTraking(int sphereIndex)
        {
            try
            {
                spheresList[sphereIndex].color = System.Drawing.Color.DeepSkyBlue;
                spheresList[sphereIndex].traking = true;
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }

        }

        /// <summary>
        /// Stops tracking every tracked sphere and paints each one Green, whatever colour it had
        /// before tracking.
        /// </summary>
        public void ClearTraking()
        {
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (spheresList[i].traking == true)
                {
                    spheresList[i].traking = false;
                    spheresList[i].isTrackingBox = false;
                    spheresList[i].color = System.Drawing.Color.Green;
                }
            }
        }

        /// <summary>
        /// Appends to the caller's three lists in parallel, one entry per tracked sphere in list
        /// order: display position, index, and whether its state is Tracking. The lists are not
        /// cleared first.
        /// </summary>
        public void GetTrakingPoints(List<Vector3> trakingPoint, List<int> trakingPointIndex,List<bool> jointTackingState)
        {
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (spheresList[i].traking == true)
                {
                    trakingPoint.Add(new Vector3(spheresList[i].x, spheresList[i].y, spheresList[i].z));
                    trakingPointIndex.Add(i);
                    jointTackingState.Add(spheresList[i].jointTrackingState == Sphere.JointTrackingState.Tracking);
                }
            }
        }

        public void SetTrakingAreaCenter(int sphereIndex, bool value)
        {
            try
            {
                spheresList[sphereIndex].trakingAreaCenter = value;
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Appends the indexes of flagged spheres to the caller's list without clearing it.
        /// </summary>
        public void GetTrakingAreaCenter(List<int> trakingAreaIndex)
        {
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (spheresList[i].trakingAreaCenter)
                    trakingAreaIndex.Add(i);
            }
        }

        public void SetTrakingSpeedActive(int sphereIndex, bool value)
        {
            try
            {
                spheresList[sphereIndex].isTrakingSpeedActive = value;
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Indexes of the spheres with speed tracking on, in ascending order.
        /// </summary>
        public List<int> GetTrakingSpeedActive()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (spheresList[i].isTrakingSpeedActive)
                    list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Errors go to LogOut.Write at Normal level, unlike the Debug-level logging of the other
        /// setters.
        /// </summary>
        public void SetTrakingBox(int sphereIndex, bool value)
        {
            try
            {
                spheresList[sphereIndex].isTrackingBox = value;
            }
            catch (System.Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// Unlike the other getters, this returns one flag per sphere, so position k belongs to
        /// sphere k.
        /// </summary>
        public List<bool> GetTrakingBox()
        {
            List<bool> list = new List<bool>();
            for (int i = 0; i < spheresList.Count; i++)
            {
                list.Add(spheresList[i].isTrackingBox);
            }
            return list;
        }

        /// <summary>
        /// Throws on an index outside the list, since there is no catch here.
        /// </summary>
        public void changeCoordinete(int sphereIndex)
        {
            this.spheresList[sphereIndex].coordinate = true;
        }
        #endregion

        /// <summary>
        /// Flags a sphere for the DeltaAngle filters; nothing is drawn here.
        /// </summary>
        public void ShowAngle(int sphereIndex)
        {
            this.spheresList[sphereIndex].showDeltaAngle = true;
        }

        /// <summary>
        /// Removes one sphere without touching jointSphere_Access or any selection index, so every
        /// later index shifts down by one. An index at or past Count is ignored.
        /// </summary>
        public void Remove(int index)
        {
            if (index < spheresList.Count)
                spheresList.RemoveAt(index);
        }




        /// <summary>
        /// Billboarded text label at pos, with depth testing off while it is drawn, in a 410 by 50
        /// text box.
        /// </summary>
        private void DrawAxisCoordinate(string c, Vector3 pos, System.Drawing.Color color,  float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami)
        {
            GL.PushMatrix();
            GL.Translate(pos.X, pos.Y, pos.Z);
            float temp_float = 360.0f - (currentAngleX % 360);
            GL.Rotate(temp_float, 0.0f, 1.0f, 0.0f);
            temp_float = 360.0f - (currentAngleY % 360);
            GL.Rotate(temp_float, 1.0f, 0.0f, 0.0f);

            GL.Disable(EnableCap.DepthTest);
            _2DTextDisplay Display = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(410, 50), color, 24);
            Display.AddLine(c, new System.Drawing.PointF(0, 0), 0);
            Display.Draw3D(0, 0, 0, kagami, 5, 0.6);
            Display.Dispose();
            GL.Enable(EnableCap.DepthTest);
            GL.PopMatrix();
        }

        /// <summary>
        /// In select2 copies the distance info with the two chosen joints, and in select3 the angle
        /// info with all three. Other states copy nothing. Sensor coordinates are printed unscaled.
        /// </summary>
        public void AddSelectedSphearInfoToClipBoard(string info)
        {
            if (state == tipoState.select2 && textDisplay_ClipBoardManage != null)
                textDisplay_ClipBoardManage.Add(
                    App.Current.TryFindResource("Clipboard_JointSelectedDistant") + info + Environment.NewLine +
                    " " + KinectDrive.GetJointNameFromIndex(sphereSelect1_index) + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect1_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect1_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect1_index].kinectZ.ToString() + Environment.NewLine +
                    " " + KinectDrive.GetJointNameFromIndex(sphereSelect2_index) + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect2_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect2_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect2_index].kinectZ.ToString() + Environment.NewLine);

            if (state == tipoState.select3 && textDisplay_ClipBoardManage != null)
                textDisplay_ClipBoardManage.Add(
                    App.Current.TryFindResource("Clipboard_JointSelectedAngle") + info + Environment.NewLine +
                    " " + KinectDrive.GetJointNameFromIndex(sphereSelect1_index) + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect1_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect1_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect1_index].kinectZ.ToString() + Environment.NewLine +
                    " " + KinectDrive.GetJointNameFromIndex(sphereSelect2_index) + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect2_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect2_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect2_index].kinectZ.ToString() + Environment.NewLine +
                    " " + KinectDrive.GetJointNameFromIndex(sphereSelect3_index) + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect3_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect3_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect3_index].kinectZ.ToString() + Environment.NewLine);
        }

        /// <summary>
        /// Marker version with the same two cases, naming spheres by index.
        /// </summary>
        public void AddSelectedSphearMarkerInfoToClipBoard(string info)
        {
            if (state == tipoState.select2 && textDisplay_ClipBoardManage != null)
                textDisplay_ClipBoardManage.Add(
                    App.Current.TryFindResource("Clipboard_MarkerSelectedDistant") + info + Environment.NewLine +
                    " "+ App.Current.TryFindResource("Clipboard_MarkerID") + sphereSelect1_index.ToString() + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect1_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect1_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect1_index].kinectZ.ToString() + Environment.NewLine +
                    " " + App.Current.TryFindResource("Clipboard_MarkerID") + sphereSelect2_index.ToString() + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect2_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect2_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect2_index].kinectZ.ToString() + Environment.NewLine);

            if (state == tipoState.select3 && textDisplay_ClipBoardManage != null)
                textDisplay_ClipBoardManage.Add(
                    App.Current.TryFindResource("Clipboard_MarkerSelectedAngel") + info + Environment.NewLine +
                    " " + App.Current.TryFindResource("Clipboard_MarkerID") + sphereSelect1_index.ToString() + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect1_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect1_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect1_index].kinectZ.ToString() + Environment.NewLine +
                    " " + App.Current.TryFindResource("Clipboard_MarkerID") + sphereSelect2_index.ToString() + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect2_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect2_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect2_index].kinectZ.ToString() + Environment.NewLine +
                    " " + App.Current.TryFindResource("Clipboard_MarkerID") + sphereSelect3_index.ToString() + Environment.NewLine +
                    "   X: " + spheresList[sphereSelect3_index].kinectX.ToString() + Environment.NewLine +
                    "   Y: " + spheresList[sphereSelect3_index].kinectY.ToString() + Environment.NewLine +
                    "   Z: " + spheresList[sphereSelect3_index].kinectZ.ToString() + Environment.NewLine);
        }

        /// <summary>
        /// Draws the three body-plane helpers at a point. For each flag it draws a line of length
        /// axisLength along +Y (red, frontal), +X (green, sagittal) or +Z (blue, horizontal), then
        /// a translucent square of side 2 × axisLength centred on the point in XY, YZ or XZ
        /// respectively.
        /// </summary>
        public void DrawAxisForPoint(Vector3 position, bool front, bool sagittal, bool horizontal)
        {

            GL.PointSize(10);
            GL.Begin(PrimitiveType.Lines);
            if (front)
            {
                GL.Color3(System.Drawing.Color.Red);
                GL.Vertex3(position.X, position.Y, position.Z);
                GL.Vertex3(position.X, position.Y + MainWindow.axisLength, position.Z);
            }
            if (sagittal)
            {
                GL.Color3(System.Drawing.Color.Green);
                GL.Vertex3(position.X, position.Y, position.Z);
                GL.Vertex3(position.X + MainWindow.axisLength, position.Y, position.Z);
            }
            if (horizontal)
            {
                GL.Color3(System.Drawing.Color.Blue);
                GL.Vertex3(position.X, position.Y, position.Z);
                GL.Vertex3(position.X, position.Y, position.Z + MainWindow.axisLength);
            }
            GL.End();
            GL.PointSize(1);

            if (front)
            {
                GL.Begin(BeginMode.Quads);
                GL.Color4(0, 0, 1, 0.3f);
                GL.Vertex3(position.X- MainWindow.axisLength, position.Y- MainWindow.axisLength, position.Z);
                GL.Vertex3(position.X + MainWindow.axisLength, position.Y- MainWindow.axisLength, position.Z);
                GL.Vertex3(position.X + MainWindow.axisLength, position.Y + MainWindow.axisLength, position.Z);
                GL.Vertex3(position.X- MainWindow.axisLength, position.Y + MainWindow.axisLength, position.Z);
                GL.End();
            }

            if (sagittal)
            {
                GL.Begin(BeginMode.Quads);
                GL.Color4(0, 1, 0, 0.3f);
                GL.Vertex3(position.X, position.Y- MainWindow.axisLength, position.Z- MainWindow.axisLength);
                GL.Vertex3(position.X, position.Y- MainWindow.axisLength, position.Z+ MainWindow.axisLength);
                GL.Vertex3(position.X, position.Y+ MainWindow.axisLength, position.Z+ MainWindow.axisLength);
                GL.Vertex3(position.X, position.Y + MainWindow.axisLength, position.Z- MainWindow.axisLength);
                GL.End();
            }

            if (horizontal)
            {
                GL.Begin(BeginMode.Quads);
                GL.Color4(1, 0, 0, 0.3f);
                GL.Vertex3(position.X - MainWindow.axisLength, position.Y, position.Z - MainWindow.axisLength);
                GL.Vertex3(position.X + MainWindow.axisLength, position.Y, position.Z - MainWindow.axisLength);
                GL.Vertex3(position.X + MainWindow.axisLength, position.Y, position.Z + MainWindow.axisLength);
                GL.Vertex3(position.X - MainWindow.axisLength, position.Y, position.Z + MainWindow.axisLength);
                GL.End();
            }
        }

        /// <summary>
        /// Draws a single reference line from position along lineVector scaled by axisLength,
        /// coloured red, blue or green by the first set flag, followed by the same translucent
        /// squares as DrawAxisForPoint. A unit lineVector such as (0,-1,0) gives a line axisLength
        /// long, straight down.
        /// </summary>
        public void DrawAxisForMarker(Vector3 position, bool front, bool sagittal, bool horizontal,Vector3 lineVector)
        {

            GL.PointSize(10);
            GL.Begin(PrimitiveType.Lines);

            if(front)
            {
                GL.Color3(System.Drawing.Color.Red);
            }
            else if(sagittal)
            {
                GL.Color3(System.Drawing.Color.Blue);
            }
            else if(horizontal)
            {
                GL.Color3(System.Drawing.Color.Green);
            }

            GL.Vertex3(position.X, position.Y, position.Z);
            GL.Vertex3(position.X + (MainWindow.axisLength * lineVector.X), position.Y + (MainWindow.axisLength * lineVector.Y), position.Z+ (MainWindow.axisLength * lineVector.Z));
            
            GL.End();
            GL.PointSize(1);


            if (front)
            {
                GL.Begin(BeginMode.Quads);
                GL.Color4(0, 0, 1, 0.3f);
                GL.Vertex3(position.X - MainWindow.axisLength, position.Y - MainWindow.axisLength, position.Z);
                GL.Vertex3(position.X + MainWindow.axisLength, position.Y - MainWindow.axisLength, position.Z);
                GL.Vertex3(position.X + MainWindow.axisLength, position.Y + MainWindow.axisLength, position.Z);
                GL.Vertex3(position.X - MainWindow.axisLength, position.Y + MainWindow.axisLength, position.Z);
                GL.End();
            }

            if (sagittal)
            {
                GL.Begin(BeginMode.Quads);
                GL.Color4(0, 1, 0, 0.3f);
                GL.Vertex3(position.X, position.Y - MainWindow.axisLength, position.Z - MainWindow.axisLength);
                GL.Vertex3(position.X, position.Y - MainWindow.axisLength, position.Z + MainWindow.axisLength);
                GL.Vertex3(position.X, position.Y + MainWindow.axisLength, position.Z + MainWindow.axisLength);
                GL.Vertex3(position.X, position.Y + MainWindow.axisLength, position.Z - MainWindow.axisLength);
                GL.End();
            }

            if (horizontal)
            {
                GL.Begin(BeginMode.Quads);
                GL.Color4(1, 0, 0, 0.3f);
                GL.Vertex3(position.X - MainWindow.axisLength, position.Y, position.Z - MainWindow.axisLength);
                GL.Vertex3(position.X + MainWindow.axisLength, position.Y, position.Z - MainWindow.axisLength);
                GL.Vertex3(position.X + MainWindow.axisLength, position.Y, position.Z + MainWindow.axisLength);
                GL.Vertex3(position.X - MainWindow.axisLength, position.Y, position.Z + MainWindow.axisLength);
                GL.End();
            }
        }

        /// <summary>
        /// Shows axes for sphere i only, after clearing the flag from all the others.
        /// </summary>
        public void MenuShowAxis_Click(int i)
        {
            MenuClearAxis_Click();
            this.spheresList[i].showingAxis = true;
        }

        public void MenuClearAxis_Click()
        {
            for (int i = 0; i < spheresList.Count; i++)
            {
                if (this.spheresList[i].showingAxis == true)
                {
                    this.spheresList[i].showingAxis = false;
                }
            }
        }

        /// <summary>
        /// Exchanges marker positions between slots. A slot's partner is the other slot of its pair
        /// (even + 1, odd - 1). If the target is the current slot's partner, the two swap
        /// positions; otherwise current swaps with new, and current's partner with new's partner.
        /// Each slot keeps its own colour and radius. Example: current 2 and new 5 have partners 3
        /// and 4, giving 2↔5 and 3↔4. Errors are logged.
        /// </summary>
        public void NewMarkerSphereSortPosition(int currentIndex,int newIndex)    
        {
            try
            {
                int currentIndex2;

                if (currentIndex % 2 == 0)
                {
                    currentIndex2 = currentIndex + 1;
                }
                else
                {
                    currentIndex2 = currentIndex - 1;
                }



                int newIndex2;
                if (newIndex % 2 == 0)
                {
                    newIndex2 = newIndex + 1;
                }
                else
                {
                    newIndex2 = newIndex - 1;
                }



                //分かりやすさはここの全てのSpheres情報入れ替え処理に比べれば高いと思われる
                if (newIndex == currentIndex2)
                {
                    // Copies are taken before any write, so the second update still reads the
                    // original values.
                    Sphere currentSphere = new Sphere(spheresList[currentIndex]);
                    Sphere currentSphere2 = new Sphere(spheresList[currentIndex2]);



                    // Colour and radius come from the slot being written, so only positions and
                    // sensor values move. A tracked slot still turns DeepSkyBlue.
                    ModifPositionSphere(currentIndex2, currentSphere.x, currentSphere.y, currentSphere.z
                        , currentSphere.kinectX, currentSphere.kinectY, currentSphere.kinectZ
                        , currentSphere2.color, currentSphere2.radio);

                    ModifPositionSphere(currentIndex, currentSphere2.x, currentSphere2.y, currentSphere2.z
                        , currentSphere2.kinectX, currentSphere2.kinectY, currentSphere2.kinectZ
                        , currentSphere.color, currentSphere.radio);
                }
                else
                {
                    Sphere currentSphere = new Sphere(spheresList[currentIndex]);
                    Sphere currentSphere2 = new Sphere(spheresList[currentIndex2]);

                    Sphere newSphere = new Sphere(spheresList[newIndex]);
                    Sphere newSphere2 = new Sphere(spheresList[newIndex2]);


                    ModifPositionSphere(currentIndex, newSphere.x, newSphere.y, newSphere.z
                    , newSphere.kinectX, newSphere.kinectY, newSphere.kinectZ
                    , currentSphere.color, currentSphere.radio);

                    ModifPositionSphere(newIndex, currentSphere.x, currentSphere.y, currentSphere.z
                        , currentSphere.kinectX, currentSphere.kinectY, currentSphere.kinectZ
                        , newSphere.color, newSphere.radio);



                    ModifPositionSphere(currentIndex2, newSphere2.x, newSphere2.y, newSphere2.z
                        , newSphere2.kinectX, newSphere2.kinectY, newSphere2.kinectZ
                        , currentSphere2.color, currentSphere2.radio);

                    ModifPositionSphere(newIndex2, currentSphere2.x, currentSphere2.y, currentSphere2.z
                        , currentSphere2.kinectX, currentSphere2.kinectY, currentSphere2.kinectZ
                        , newSphere2.color, newSphere2.radio);



                }
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }

        }





        /// <summary>
        /// Returns false for an index outside the list instead of throwing.
        /// </summary>
        public bool Get_IsHorizontalBasicPlane(int index)
        {
            try
            {
                return spheresList[index].horizontalPlaneAngle;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The setters log and ignore an index outside the list.
        /// </summary>
        public void Set_IsHorizontalBasicPlane(int index, bool value)
        {
            try
            {
                spheresList[index].horizontalPlaneAngle = value;
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        public bool Get_IsSagittalBasicPlane(int index)
        {
            try
            {
                return spheresList[index].sagittalPlaneAngle;
            }
            catch
            {
                return false;
            }
        }

        public void Set_IsSagittalBasicPlane(int index, bool value)
        {
            try
            {
                spheresList[index].sagittalPlaneAngle = value;
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        public bool Get_IsFrontBasicPlane(int index)
        {
            try
            {
                return spheresList[index].frontPlaneAngle;
            }
            catch
            {
                return false;
            }
        }

        public void Set_IsFrontBasicPlane(int index, bool value)
        {
            try
            {
                spheresList[index].frontPlaneAngle = value;
            }
            catch (System.Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }


        /// <summary>
        /// Marker lists: each sphere with any plane flag is measured against its pair partner (even
        /// i with i + 1, odd i with i - 1) through GetEulerAngle2 with the default paint flags,
        /// naming markers in the clipboard text.
        /// </summary>
        public void DrawBasicPlaneAngels(float _3DScene_angleX, float _3DScene_angleY, int _3DScene_width, int _3DScene_Height,bool kagami)
        {
            int i = 0;
            foreach (var sphere in spheresList)
            {
                if (sphere.frontPlaneAngle == true || sphere.sagittalPlaneAngle == true || sphere.horizontalPlaneAngle == true)
                {
                    if (i % 2 == 0)
                        GetEulerAngle2(i, i + 1, _3DScene_angleX, _3DScene_angleY, _3DScene_width, _3DScene_Height, sphere.frontPlaneAngle, sphere.sagittalPlaneAngle, sphere.horizontalPlaneAngle, kagami,true);
                    else
                        GetEulerAngle2(i, i - 1, _3DScene_angleX, _3DScene_angleY, _3DScene_width, _3DScene_Height, sphere.frontPlaneAngle, sphere.sagittalPlaneAngle, sphere.horizontalPlaneAngle, kagami,true);
                }
                i++;
            }
        }

        /// <summary>
        /// Bone lists: each flagged joint is measured along its bone, found with
        /// GetConnectedSphere. For most joints the bone runs from the connected joint to the
        /// flagged one, but for 0, 1 and 3 it starts at the flagged joint. Joint 0 maps to -1 and
        /// is skipped.
        /// </summary>
        public void DrawBasicPlaneAngels_Bone(float _3DScene_angleX, float _3DScene_angleY, int _3DScene_width, int _3DScene_Height, bool kagami)
        {
            int i = 0;
            foreach (var sphere in spheresList)
            {
                if (sphere.frontPlaneAngle == true || sphere.sagittalPlaneAngle == true || sphere.horizontalPlaneAngle == true)
                {
                    int index_1=i;
                    int index_2=GetConnectedSphere(i);

                    if(i!=3&&i!=1&&i!=0)
                    {
                        index_1 = index_2;
                        index_2 = i;
                    }

                    if (index_1 >= 0 && index_2 >= 0)
                        GetEulerAngle2(index_1, index_2, _3DScene_angleX, _3DScene_angleY, _3DScene_width, _3DScene_Height, sphere.frontPlaneAngle, sphere.sagittalPlaneAngle, sphere.horizontalPlaneAngle, kagami,false);
                }
                i++;
            }
        }

        /// <summary>
        /// Neighbour index of a joint in the JointType numbering. 2, 4 and 8 map to 20; 12 and 16
        /// to 0; 21 to 7, 24 to 10, 23 to 11 and 22 to 6; 20 to 1. Any other n maps to n - 1, so 0
        /// gives -1. Example: 9 (ElbowRight) gives 8 (ShoulderRight).
        /// </summary>
        public int GetConnectedSphere(int sphere1)
        {
            if (sphere1 == 2 || sphere1 == 4 || sphere1 == 8)
                return 20;

            if (sphere1 == 12 || sphere1 == 16)
                return 0;

            if (sphere1 == 21 || sphere1 == 24)
                return sphere1 - 14;

            if (sphere1 == 23)
                return sphere1 - 12;

            if (sphere1 == 22)
                return sphere1 - 16;

            if (sphere1 == 20)
                return sphere1 - 19;

            return sphere1 - 1;
        }

        /// <summary>
        /// Turns off all three plane flags on every sphere.
        /// </summary>
        public void ClearBasicPlaneAngels()
        {
            foreach (var sphere in spheresList)
            {
                sphere.frontPlaneAngle = false;
                sphere.sagittalPlaneAngle = false;
                sphere.horizontalPlaneAngle = false;
            }
        }



        #region *AKIRA_MODEL_FUSION* Marker to Marker Move methods
        
        /// <summary>
        /// used to fusion air3D and marker 3D model
        /// </summary>
        /// <param name="referenceSphere"></param>
        /// <param name="sphereList_From"></param>
        /// <param name="sphereList_To"></param>
        /// <returns></returns>
        public static Vector3 Calculate_FusionTraslateVector(int referenceSphere, SpheresList sphereList_From, SpheresList sphereList_To)
        {
            // Offset that moves the reference sphere's position in sphereList_From onto its
            // position in sphereList_To. It is the unit direction between them times their
            // distance, which equals pos2 minus pos1; (0,0,0) to (3,4,0) gives (3,4,0). Any
            // exception, such as an index outside either list, is logged and gives the zero
            // vector.
            try
            {
                Vector3 pos1 = sphereList_From.GetPositionSphere(referenceSphere);
                Vector3 pos2 = sphereList_To.GetPositionSphere(referenceSphere);

                Vector3 tempVec = new Vector3(pos2.X - pos1.X, pos2.Y - pos1.Y, pos2.Z - pos1.Z);
                tempVec.Normalize();

                float norm = (float)sphereList_From.CheckDistant_SphereToPoint(referenceSphere, pos2.X, pos2.Y, pos2.Z);

                return new Vector3(tempVec.X * norm, tempVec.Y * norm, tempVec.Z * norm);
            }
            catch(Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return new Vector3(0,0,0);
            }
        }

        #endregion



    }
}
