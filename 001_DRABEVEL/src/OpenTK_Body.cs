/*
 * Keeps the per-view state of a Kinect body viewer drawn with an OpenTK GLControl: camera angles,
 * eye and look-at positions, joint and marker sphere lists, tracking trails, chosen comparison and
 * angle joints, and static copies of that state for the live feed and two playback slots. The
 * constructor builds the GLControl and hooks its Load event, which sets GL state and attaches the
 * mouse, resize and paint handlers; Restart_glControl rebuilds the same control on the WPF
 * dispatcher. A view either uses its own private sphere lists and trackers or, in universal-camera
 * mode, the shared ones, and Charge_universal_SpahereList and Charge_private_SpahereList copy the
 * selection state between them. Static helpers switch a multi-paint-body mode on and off, and
 * apply a MeasureItem's joint choices to the live or first playback lists before handing its
 * measure control to the measure helper.
 */
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Platform;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;

namespace DRABEVEL
{
    partial class OpenTK_Body
    {
        /// <summary>
        /// 移動ベクトル
        /// </summary>
        public Vector3 fusion_TranslateVector;
        /// <summary>
        /// グラフィックコントロール
        /// </summary>
        public GLControl glc;
        /// <summary>
        /// 角度指定
        /// </summary>
        ushort angleY, angleX;

        /// <summary>
        /// Plain accessors over the instance angle fields, which the constructor sets; they take
        /// ushort directly, so nothing is truncated here.
        /// </summary>
        public ushort AngleX
        {
            get { return angleX; }
            set { angleX = value; }
        }

        public ushort AngleY
        {
            get { return angleY; }
            set { angleY = value; }
        }
        /// <summary>
        /// Static counterparts of AngleX and AngleY that callers can read without an instance;
        /// there is no setter, so callers cannot write them through these properties.
        /// </summary>
        public static ushort AngleY_universal
        {
            get { return angleY_universal; }
        }
        public static ushort AngleX_universal
        {
            get { return angleX_universal; }
        }

        /// <summary>
        /// Per-instance shader state. InitShader runs on it in the constructor and again after a GL
        /// restart, where its four index buffer sizes are first set back to zero.
        /// </summary>
        private DRABEVEL.Shader.Helper shaderHelper = new DRABEVEL.Shader.Helper();
        /// <summary>
        /// Bodyの関節
        /// </summary>
        SpheresList bodyJoint_sphereList, bodyJoint_sphereList_Fusion = null, bodyJoint_sphereList_privada = null;
        /// <summary>
        /// Returns whichever joint list the constructor chose, private or universal. It is not
        /// necessarily bodyJoint_sphereList_privada.
        /// </summary>
        public SpheresList sphereList { get { return bodyJoint_sphereList; } }

        // 名前付け間違い
        SpheresList marker_sphereList, marker_sphereList_Fusion = null, marker_sphereList_privada = new SpheresList(SpheresList.TypeOfSpheresList.Marker);

        /// <summary>
        /// Like sphereList, gives the marker list the constructor chose for this view.
        /// </summary>
        public SpheresList Marker_sphereList { get { return marker_sphereList; } }

        /// <summary>
        /// 関節のTrakingのon/off
        /// </summary>
        private bool traking = true;
        /// <summary>
        /// Turning tracking off clears the trail of the list that matches the current
        /// UniversalCamera value at that moment. That can differ from the list picked in the
        /// constructor if UniversalCamera changed later. Turning it on only sets the flag and
        /// brings back no trail.
        /// </summary>
        public bool TrakingFlag
        {
            get { return traking; }
            set
            {
                traking = value;
                if (!value)
                {
                    // Both the sphere list's tracking and the tracker itself are cleared, so
                    // neither the joint marks nor the recorded path survive.
                    if (!UniversalCamera)
                    {
                        bodyJoint_sphereList_privada.ClearTraking();
                        myTraking_private.Clean();
                    }
                    else
                    {
                        bodyJoint_sphereList_univarsal.ClearTraking();
                        myTraking_universal.Clean();
                    }
                }
            }
        }
        long numFrame;
        /// <summary>
        /// Backing field for CameraUpDown; nothing in this class reads it except that property.
        /// </summary>
        bool cameraUpDown = false;

        /// <summary>
        /// forceResetState()
        /// </summary>
        public void ForceUpdateHud(ushort angleX, ushort angleY)
        {
            // Does nothing until a HUD has been created, so early calls are dropped rather than
            // queued.
            if (Hud != null)
            {
                // In mirror mode (kagami) the two side views swap. A request for angleX 90 reaches
                // the HUD as 270, and 270 becomes 90; 0, 180 and every other value pass through
                // unchanged. Only the parameter changes, never the angleX field.
                if (kagami && angleX == 90)
                {
                    angleX = 270;
                }
                else if (kagami && angleX == 270)
                {
                    angleX = 90;
                }
                // The camera is set from the angles first and the HUD state is reset after, in
                // that order.
                Hud.UpdateCameraFromAngle(angleX, angleY, kagami);
                Hud.forceResetState();
            }
        }

        /// <summary>
        /// Tracking関数
        /// </summary>
        Traking myTraking, myTrakingMarker;
        /// <summary>
        /// Both private trackers are built with 25, the same count AssingMeasure_Play1 waits for in
        /// the play-1 joint list.
        /// </summary>
        Traking myTraking_private = new Traking(25), myTrakingMarker_private = new Traking(25);

        /// <summary>
        /// With the eye at z -30 and the look-at point at z -1, both at height 0.8, the starting
        /// line of sight is level and points 29 units along +z.
        /// </summary>
        float lookAtPosY = 0.8f;
        float lookAtPosZ = -1f;
        /// <summary>
        /// カメラ位置
        /// </summary>
        float EyeAtPosY = 0.8f;
        float EyeAtPosZ = -30f;
        /// <summary>
        /// 床の位置
        /// </summary>
        Microsoft.Kinect.Vector4 floorClipPlane;

        /// <summary>
        /// HUD
        /// </summary>
        HudDirectionControl Hud = null;
        /// <summary>
        /// Needs Hud to be set. With Hud still null this getter throws a NullReferenceException.
        /// </summary>
        public HudDirectionControl.Camera CameraPointView
        {
            get
            {
                return Hud.Camera_Selected;
            }
        }

        /// <summary>
        /// 表示するfloat
        /// </summary>
        private float lookAtPosX, EyeAtPosX;
        /// <summary>
        /// Public display switches, both on by default.
        /// </summary>
        public bool infoDisplay = true, infoPaintCompare = true;

        /// <summary>
        /// 三面図の画面番号
        /// </summary>
        byte screen_number = 1;
        /// <summary>
        /// ボーン比較情報
        /// </summary>
        List<CompareBoneInfo> list_CompareBoneInfo = new List<CompareBoneInfo>();


        /// <summary>
        /// 3Dで使用するマウス位置の初期値
        /// </summary>
        double mouseIniX = 0, mouseIniY = 0;
        /// <summary>
        /// 鏡から見るかどうか
        /// </summary>
        bool kagami = true;

        /// <summary>
        /// Body
        /// </summary>
        ushort numBody3D = 0;
        /// <summary>
        /// Joint dictionaries keyed by JointType and the left and right hand states of the bodies
        /// used for 3D drawing.
        /// </summary>
        List<IReadOnlyDictionary<JointType, Joint>> listOfjoints3D;
        List<HandState> listHandLeftState3D;
        List<HandState> listHandRightState3D;

        byte bone = (byte)1;
        OpenTK.Vector2[,] covarianceMatrix;

        /// <summary>
        /// マーカー座標（x,y）現在
        /// </summary>
        HpgHough myMarker = null;

        /// <summary>
        /// 現在の基準点.
        /// </summary>
        public Vector3 currectReference_Point = new Vector3(0, 10, -10);

        /// <summary>
        /// Starts at (0, 0, -10), the same z as the default currectReference_Point.
        /// </summary>
        Vector3 activeBody_Hip_Position = new Vector3(0, 0, -10);
        /// <summary>
        /// 現在の仮想カメラの移動フラグ.
        /// </summary>
        bool move = false;
        /// <summary>
        /// 世界的なカメラが True ならマスターモード.
        /// </summary>
        bool universalCamera = false;

        /// <summary>
        /// Static, so every instance shares them. The _Live, _Play1 and _Play2 suffixes hold
        /// selection positions per source; AssingMeasure_Live and AssingMeasure_Play1 fill the
        /// _Live and _Play1 sets from joint positions.
        /// </summary>
        static OpenTK.Vector3 positionSelectSphere1_Live = new Vector3(), positionSelectSphere1_Play1 = new Vector3(), positionSelectSphere1_Play2 = new Vector3();
        static OpenTK.Vector3 positionSelectSphere2_Live = new Vector3(), positionSelectSphere2_Play1 = new Vector3(), positionSelectSphere2_Play2 = new Vector3();
        /// <summary>
        /// Angle-point positions for each source, kept alongside the comparison positions above.
        /// </summary>
        static OpenTK.Vector3 positionAngleSphere1_Live = new Vector3(), positionAngleSphere1_Play1 = new Vector3(), positionAngleSphere1_Play2 = new Vector3();
        static OpenTK.Vector3 positionAngleSphere2_Live = new Vector3(), positionAngleSphere2_Play1 = new Vector3(), positionAngleSphere2_Play2 = new Vector3();
        /// <summary>
        /// Marker comparison positions per source, laid out the same way as the joint ones.
        /// </summary>
        static OpenTK.Vector3 positionSelectSphere1_marker_Live = new Vector3(), positionSelectSphere1_marker_Play1 = new Vector3(), positionSelectSphere1_marker_Play2 = new Vector3();
        static OpenTK.Vector3 positionSelectSphere2_marker_Live = new Vector3(), positionSelectSphere2_marker_Play1 = new Vector3(), positionSelectSphere2_marker_Play2 = new Vector3();

        public bool infoCompare = false;
        DRABEVEL.Measure.MeasureControl measureControl = null;
        /// <summary>
        /// One helper object per view, created together with the view.
        /// </summary>
        _2DTextDisplay_ClipBoardManage textDisplay_ClipBoardManage = new _2DTextDisplay_ClipBoardManage();

        /// <summary>
        /// 90°での解像度 (HPG用)
        /// </summary>
        int resolution_h;
        /// <summary>
        /// 解像度 (HPG用)
        /// </summary>
        int resolution_w;

        /// <summary>
        /// アクティブなボディ
        /// </summary>
        public short activeBody;
        /// <summary>
        /// Static per-source active body, floor plane, joint lists and hand states. Lists and hand
        /// states are null until a source assigns them.
        /// </summary>
        static short activeBody_play1, activeBody_play2, activeBody_live;
        static Microsoft.Kinect.Vector4 floorClipPlane_play1, floorClipPlane_play2, floorClipPlane_live;
        static List<IReadOnlyDictionary<JointType, Joint>> listOfjoints_play1 = null, listOfjoints_play2 = null, listOfjoints_live = null;
        static List<HandState> listHandLeftState_play1 = null, listHandRightState_play1 = null, listHandLeftState_play2 = null, listHandRightState_play2 = null, listHandLeftState_live = null, listHandRightState_live = null;
        /// <summary>
        /// マーカー情報
        /// </summary>
        static HpgHough markerInfo_play1 = null, markerInfo_play2 = null, markerInfo_live = null;

        /// <summary>
        /// 目線ラインを表示するかの判定
        /// </summary>
        bool guideLine = false;

        bool marker = false;

        byte depth3D;

        bool fusion = false;
        /// <summary>
        /// flagSelectCompare means two joints are compared and flagSelectComparePoint means a
        /// single joint is shown. The AssingMeasure methods set the first for two or more
        /// CompareJoints names and the second for exactly one.
        /// </summary>
        bool flagSelectCompare = false, flagSelectComparePoint = false, flagAngle = false;
        bool flagPicking = false;

        /// <summary>
        /// マウスCoordinate情報格納変数
        /// </summary>
        int mouseX = 0, mouseY = 0;

        /// <summary>
        /// 描写点（比較第1,第2）XYZCoordinate情報格納変数
        /// </summary>
        OpenTK.Vector3 positionSelectSphere1 = new Vector3(), positionSelectSphere2 = new Vector3();
        /// <summary>
        /// 描写点（角度）XYZCoordinate情報格納変数
        /// </summary>
        OpenTK.Vector3 positionAngleSphere1 = new Vector3(), positionAngleSphere2 = new Vector3();

        /// <summary>
        /// 描写点（比較第1,第2）のJointTypeの配列の番号
        /// </summary>
        int index_SelectSphere1, index_SelectSphere2;
        /// <summary>
        /// 描写点（角度）のJointTypeの配列の番号
        /// </summary>
        int index_AngleSphere1, index_AngleSphere2;

        /// <summary>
        /// Marker counterparts of the comparison flags, positions and indexes above.
        /// </summary>
        bool flagSelectCompare_marker = false, flagSelectComparePoint_marker = false;

        OpenTK.Vector3 positionSelectSphere1_marker = new Vector3(), positionSelectSphere2_marker = new Vector3();

        int index_SelectSphere1_marker, index_SelectSphere2_marker;

        //画面幅、描画点インデックス情報
        int makerRefress = 0, selected_sphere, selected_bone, menu_selected_bone;

        //瞬間画像
        public System.Windows.Media.ImageSource screenshot_image=null;
        /// <summary>
        /// Public pair for a captured frame: the image stays null until one is stored.
        /// </summary>
        public bool screenshot_flag=false;

        byte typeScreen;

        /// <summary>
        /// マルチプリントボディ
        /// </summary>
        public static void InitMultyPaintBody()
        {
            // Only the first call while LoadingMultyPaintBody_Flag is false clears the list and
            // the point cloud and then raises the flag. Calls made while the flag is already set
            // do nothing. Any exception is swallowed.
            try
            {
                //Bodyの替わりにPaintBodyを書きます
                //1) DrawMultyPaintBodyでスタートした場合。そのまま記録
                //2) InitMultyPaintBodyでスタートした場合は一旦ストップして、再度Drawを行うまでは書かないが、記録はする
                //3) 一度でもInitMultyPaintBodyを行っている場合はイベント等でDrawMultyPaintBodyが来ても書かないが、カメラは能動的にこちらが変更する

                //Initされた場合、止める
                if (LoadingMultyPaintBody_Flag == false)
                {
                    //初始化一下
                    MultyPaintBody_List.Clear();
                    // The point cloud reset comes after the list is cleared and the flag is raised
                    // last. If either step throws, the flag stays false and the next call tries
                    // again.
                    PointCloud.MultyPaintBody_PointCloud_Init();
                    LoadingMultyPaintBody_Flag = true;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// マルチプリントボディスタート
        /// </summary>
        /// <param name="setCameraX"></param>
        /// <param name="setCameraY"></param>
        /// <param name="setCameraZ"></param>
        /// <param name="type">描画形式</param>
        public static void DrawMultyPaintBody(float? setCameraX = 20.0f, float? setCameraY = null, float? setCameraZ = 30.0f, Type_DrawMultyPaintBody_PlaneView type = Type_DrawMultyPaintBody_PlaneView.NO_USE)
        {
            // Clearing the loading flag and raising the draw flag switches from record-only to
            // drawing. The camera values default to X 20, Y null and Z 30, and a null is stored as
            // it is.
            try
            {
                LoadingMultyPaintBody_Flag = false;
                DrawMultyPaintBody_Flag = true;
                DrawMultyPaintBody_SetCamera_X = setCameraX;
                DrawMultyPaintBody_SetCamera_Y = setCameraY;
                DrawMultyPaintBody_SetCamera_Z = setCameraZ;

                // The plane-view type defaults to NO_USE when the caller gives none.
                Type_MultyPaint_PlaneView = type;
            }
            catch
            {

            }
        }
        /// <summary>
        /// マルチプリントボディ停止
        /// </summary>
        public static void EndMultyPaintBody()
        {
            // Both flags drop before the list is released. Because the loading flag ends up false,
            // the next InitMultyPaintBody call clears everything again.
            try
            {
                LoadingMultyPaintBody_Flag = false;
                DrawMultyPaintBody_Flag = false;
                //止めて解放
                MultyPaintBody_List.Clear();
                PointCloud.MultyPaintBody_PointCloud_Init();
            }
            catch
            {

            }
        }

        /// <summary>
        /// マーカー形状情報
        /// </summary>
        PointCloud pointCloud = null;
        _2D_CoordinatePoints _2D_Points = null;

        /// <summary>
        /// Angles arrive as float and are cast to ushort, so fractions are cut toward zero; for
        /// example 89.7 becomes 89.
        /// </summary>
        public OpenTK_Body(byte screen_number, bool universalCamera = false, float angleX = 0f, float angleY = 0f)
        {
            this.screen_number = screen_number;
            this.angleX = (ushort)angleX;
            this.angleY = (ushort)angleY;

            // With sharing off, textures and buffers made in one GL context are not visible in
            // another. A rebuilt control must therefore reload them, as Restart_glControl does
            // with Hud.LoadTextures and InitShader.
            OpenTK.Graphics.GraphicsContext.ShareContexts = false;
            // The bone lookup table is regenerated on every construction, before any GL setup.
            BoneLookupTable.generateLookupTable();

            glc = new GLControl();
            // GL state and the input, resize and paint handlers are set only when Load fires, so
            // no paint or mouse event reaches this view before the state below is in place.
            glc.Load += (sender, e) =>
            {
                GL.ClearColor(0f, 0f, 0f, 1f);
                GL.Enable(EnableCap.DepthTest);
                // With the alpha test set to Greater 0, fully transparent fragments are discarded
                // and write no depth, so they cannot hide what lies behind them.
                GL.AlphaFunc(AlphaFunction.Greater, 0.0f);
                GL.Enable(EnableCap.AlphaTest);
                GL.Enable(EnableCap.Blend);
                // Optimisation for drawing 
                // https://gamedev.stackexchange.com/questions/149030/opengl-performance https://www.khronos.org/opengl/wiki/Common_Mistakes#Rendering_geometry
                GL.Enable(EnableCap.Multisample);
                // Nearer fragments win the depth test. Blending mixes each fragment with the frame
                // by its alpha: alpha 0.25 keeps 75% of what is already drawn.
                GL.DepthFunc(DepthFunction.Less);
                GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

                //2019ウィンドウズ用描画変更
                GL.Viewport(0, 0, glc.Width, glc.Height);
                // Handlers are added on every Load. The rebuilt control in Restart_glControl gets
                // its own set.
                glc.MouseDown += this.MouseDown_3D;
                glc.MouseUp += this.MouseUp_3D;
                glc.MouseMove += this.MouseMove_3D;
                glc.MouseWheel += this.MouseWheel_3D;
                glc.MouseDoubleClick += this.MouseDoubleClick_3D;
                glc.Resize += glControl_Resize;
                glc.Paint += glControl_Paint;
            };

            // The chosen references are copied into instance fields once. If the universal statics
            // are reassigned later, for example by Charge_universal_SpahereList, this view keeps
            // the objects it took here.
            this.universalCamera = universalCamera;
            if (universalCamera)
            {
                bodyJoint_sphereList = bodyJoint_sphereList_univarsal;
                marker_sphereList = marker_sphereList_univarsal;
                myTraking = myTraking_universal;
                myTrakingMarker = myTrakingMarker_universal;
            }
            else
            {
                bodyJoint_sphereList = bodyJoint_sphereList_privada;
                marker_sphereList = marker_sphereList_privada;
                myTraking = myTraking_private;
                myTrakingMarker = myTrakingMarker_private;
            }

            // Makes the new control's context current on this thread, so the shader setup that
            // follows runs against this control.
            glc.MakeCurrent();
            
            // In a Remote Desktop session the shaders are not set up and the global pointCloud_gpu
            // flag is turned off, which affects every view.
            if (SystemInformation.TerminalServerSession) MainWindow.pointCloud_gpu = false;
            else this.shaderHelper.InitShader();
        }

        /// <summary>
        /// Publishes this view's private lists, trackers and selections to the universal statics.
        /// Lists and trackers are shared by reference, so afterwards both names point to the same
        /// objects and an edit through either is seen by both. Call it on the view whose state
        /// should become shared.
        /// </summary>
        public void Charge_universal_SpahereList()
        {
            bodyJoint_sphereList_univarsal = bodyJoint_sphereList_privada;
            marker_sphereList_univarsal = marker_sphereList_privada;
            universal_flagSelectCompare = this.flagSelectCompare;
            universal_flagSelectComparePoint = this.flagSelectComparePoint;
            universal_flagSelectCompare_marker = this.flagSelectCompare_marker;
            universal_flagSelectComparePoint_marker = this.flagSelectComparePoint_marker;

            // Vector3 is a struct, so the positions are copied by value. Unlike the lists, later
            // changes on either side do not carry over.
            universal_positionSelectSphere1 = this.positionSelectSphere1;
            universal_positionSelectSphere2 = this.positionSelectSphere2;
            universal_index_SelectSphere1 = this.index_SelectSphere1;
            universal_index_SelectSphere2 = this.index_SelectSphere2;

            universal_flagAngle = this.flagAngle;
            universal_index_AngleSphere1 = this.index_AngleSphere1;
            universal_index_AngleSphere2 = this.index_AngleSphere2;
            universal_positionAngleSphere1 = this.positionAngleSphere1;
            universal_positionAngleSphere2 = this.positionAngleSphere2;
            myTraking_universal = myTraking_private;
            myTrakingMarker = myTrakingMarker_private;
        }

        static Vector3 universal_positionSelectSphere1 = new Vector3(), universal_positionSelectSphere2 = new Vector3();
        static Vector3 universal_positionAngleSphere1 = new Vector3(), universal_positionAngleSphere2 = new Vector3();
        static Vector3 universal_positionSelectSphere1_marker = new Vector3(), universal_positionSelectSphere2_marker = new Vector3();

        /// <summary>
        /// Static wrapper over myTrakingMarker_Play1 with no logic of its own.
        /// </summary>
        public static Traking MyTrakingMarker_Play1
        {
            get
            {
                return myTrakingMarker_Play1;
            }

            set
            {
                myTrakingMarker_Play1 = value;
            }
        }

        /// <summary>
        /// Reverse of Charge_universal_SpahereList. It points this view's _privada fields at the
        /// shared objects, but bodyJoint_sphereList and marker_sphereList keep their constructor
        /// choice. TrakingFlag reads the _privada list, so after this call it clears the shared
        /// list.
        /// </summary>
        public void Charge_private_SpahereList()
        {
            bodyJoint_sphereList_privada = bodyJoint_sphereList_univarsal;
            marker_sphereList_privada = marker_sphereList_univarsal;
            flagSelectCompare = universal_flagSelectCompare;
            flagSelectComparePoint = universal_flagSelectComparePoint;
            flagSelectCompare_marker = universal_flagSelectCompare_marker;
            flagSelectComparePoint_marker = universal_flagSelectComparePoint_marker;
            positionSelectSphere1 = universal_positionSelectSphere1;
            positionSelectSphere2 = universal_positionSelectSphere2;
            index_SelectSphere1 = universal_index_SelectSphere1;
            index_SelectSphere2 = universal_index_SelectSphere2;
            flagAngle = universal_flagAngle;
            index_AngleSphere1 = universal_index_AngleSphere1;
            index_AngleSphere2 = universal_index_AngleSphere2;
            positionAngleSphere1 = universal_positionAngleSphere1;
            positionAngleSphere2 = universal_positionAngleSphere2;
            // From here on the private tracker is the shared one, so Clean through either name
            // empties the same trail.
            myTraking_private = myTraking_universal;
            myTrakingMarker = myTrakingMarker_universal;
        }
        /// <summary>
        /// Runs synchronously on the main window's dispatcher, because the WinForms GLControl
        /// belongs to the UI thread; the caller blocks until the rebuild ends. The old context and
        /// control are disposed, a new control is built with the same Load wiring, listeners are
        /// told through sendUpdate_GLControl, and the HUD textures and shaders are loaded again.
        /// </summary>
        private void Restart_glControl()
        {

            ((Window)MainWindow.myMainWindows).Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
               delegate
               {
                   // The BEGIN and END log lines bracket the whole rebuild, so a missing END shows
                   // it stopped partway.
                   LogOut.WriteLine("RESTART OPENGL - BEGIN", LogOut.LogLevel.Normal);
                   try
                   {
                       if (glc != null)
                       {
                           try
                           {
                               // Failures while disposing the context are ignored, so teardown
                               // goes on to the HUD and the control.
                               if (glc.Context != null)
                               {
                                   ((IGraphicsContext)glc.Context).Dispose();
                                   if (!glc.Context.IsCurrent)
                                   {
                                       glc.MakeCurrent();
                                   }
                               }
                           }
                           catch { }

                           // HUD textures are deleted while the old context still exists, before
                           // it is released.
                           if (Hud != null) Hud.DeleteTexture();

                           // Releasing the current context before Dispose leaves no thread holding
                           // the old context when the control goes away.
                           if (glc.Context.IsCurrent)
                           {
                               try { glc.Context.MakeCurrent(null); }
                               catch { }
                           }

                           // The reference is cleared and a full collection with finalizers is
                           // forced, so the old control's native resources are freed before the
                           // new control is created.
                           glc.Dispose();
                           glc = null;
                           GC.Collect();
                           GC.WaitForPendingFinalizers();

                       }

                   }
                   catch (Exception exception)
                   {
                       // Errors are logged at Debug level only, and the rebuild below runs anyway.
                       LogOut.WriteLine(exception.Message.ToString() + Environment.NewLine + exception.StackTrace, LogOut.LogLevel.Debug);
                   }

                   // A new control is always created, even if teardown failed or glc was already
                   // null.
                   glc = new GLControl();

                   // Same Load wiring as in the constructor. A change to the GL setup or to the
                   // handler list must be made in both places.
                   glc.Load += (sender, e) =>
                   {
                       GL.ClearColor(0f, 0f, 0f, 1f);
                       GL.Enable(EnableCap.DepthTest);
                       GL.AlphaFunc(AlphaFunction.Greater, 0.0f);
                       GL.Enable(EnableCap.AlphaTest);
                       GL.Enable(EnableCap.Blend);
                       // Optimisation for drawing 
                       // https://gamedev.stackexchange.com/questions/149030/opengl-performance https://www.khronos.org/opengl/wiki/Common_Mistakes#Rendering_geometry
                       GL.Enable(EnableCap.Multisample);
                       GL.DepthFunc(DepthFunction.Less);
                       GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

                       //2019ウィンドウズ用描画変更
                       GL.Viewport(0, 0, glc.Width, glc.Height);
                       glc.MouseDown += this.MouseDown_3D;
                       glc.MouseUp += this.MouseUp_3D;
                       glc.MouseMove += this.MouseMove_3D;
                       glc.MouseWheel += this.MouseWheel_3D;
                       glc.MouseDoubleClick += this.MouseDoubleClick_3D;
                       glc.Resize += glControl_Resize;
                       glc.Paint += glControl_Paint;
                   };
                   // Raised before MakeCurrent so listeners can host the new control. The event is
                   // invoked directly, so at least one subscriber is needed.
                   sendUpdate_GLControl();

                   glc.MakeCurrent();

                   if (Hud != null) Hud.LoadTextures();
                   // All four index buffer sizes are set to zero before InitShader runs again for
                   // the new context.
                   this.shaderHelper.IndexBufferHeight = 0;
                   this.shaderHelper.IndexBufferHeight2 = 0;
                   this.shaderHelper.IndexBufferWidth = 0;
                   this.shaderHelper.IndexBufferWidth2 = 0;

                   // Same Remote Desktop rule as the constructor: no shaders there, and GPU point
                   // clouds stay off for all views.
                   if(SystemInformation.TerminalServerSession) MainWindow.pointCloud_gpu = false;
                   else this.shaderHelper.InitShader();

                   LogOut.WriteLine("RESTART OPENGL - END", LogOut.LogLevel.Normal);
               }
           ));
        }
        /// <summary>
        /// The UniversalCamera setter only changes the flag. The lists and trackers picked in the
        /// constructor stay, while TrakingFlag reads this flag to choose which list to clear.
        /// </summary>
        public bool CameraUpDown { get { return cameraUpDown; } set { cameraUpDown = value; } }
        public bool UniversalCamera { get { return universalCamera; } set { universalCamera = value; } }

        /// <summary>
        /// Events raised by this class; sendUpdate_GLControl fires after each GL restart.
        /// </summary>
        public event ChangeAngleValues sendChangeAngleValues;
        public event Update_GLControl sendUpdate_GLControl;

        /// <summary>
        /// Name-based form: sends the name with source "LIVE" and index 0 to the measure helper.
        /// Any exception is swallowed.
        /// </summary>
        public static void AssingMeasure_Live(string measureItemName, string specialName = "", bool IsAutoStop = true, bool isSpecialAutoStart = false)
        {
            try
            {
                Measure.MeasureHelper.Charge_MeasureControl(measureItemName, "LIVE", 0, specialName, IsAutoStop, isSpecialAutoStart);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Applies the item's joint choices to the static live list on the calling thread, then
        /// gives its MeasureControl to the helper. There is no try/catch here, so a name that is
        /// not a JointsNumber member makes Enum.Parse throw ArgumentException and the helper call
        /// is skipped.
        /// </summary>
        public static void AssingMeasure_Live(MeasureItem measureItem, string specialName = "", bool IsAutoStop = true, bool isSpecialAutoStart = false)
        {

            //比較点、比較第一、比較第二部分
            if (measureItem.CompareJoints.Count != 0)
            {
                // The indexes go to -1 and both flags are cleared before the new mode is chosen.
                // With names [A, B, C], only A and B are used in two-joint mode; with [A],
                // single-point mode is set.
                index_SelectSphere1_Live = -1; index_SelectSphere2_Live = -1;
                flagSelectCompare_Live = false; flagSelectComparePoint_Live = false;
                if (measureItem.CompareJoints.Count >= 2)
                {
                    flagSelectCompare_Live = true;
                    index_SelectSphere1_Live = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.CompareJoints[0]);
                    index_SelectSphere2_Live = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.CompareJoints[1]);
                    if (bodyJoint_sphereList_Live != null)
                    {
                        // Positions are taken once from the live list, and only if that list
                        // exists; otherwise the previous static positions stay.
                        positionSelectSphere1_Live = bodyJoint_sphereList_Live.GetPositionSphere(index_SelectSphere1_Live);
                        positionSelectSphere2_Live = bodyJoint_sphereList_Live.GetPositionSphere(index_SelectSphere2_Live);
                    }
                }
                else if (measureItem.CompareJoints.Count >= 1)
                {
                    flagSelectComparePoint_Live = true;
                    index_SelectSphere1_Live = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.CompareJoints[0]);
                    if (bodyJoint_sphereList_Live != null)
                    {
                        positionSelectSphere1_Live = bodyJoint_sphereList_Live.GetPositionSphere(index_SelectSphere1_Live);
                    }
                }
            }
            //メニュー、骨関節選択部分
            if (measureItem.SelectJoints.Count > 0)
            {
                //文字列で読み取っている
                if (bodyJoint_sphereList_Live != null)
                {
                    // The menu selection is cleared first, then at most the first three names are
                    // applied; a fourth and later names are ignored.
                    bodyJoint_sphereList_Live.MenuClear_Click();
                }
                if (bodyJoint_sphereList_Live != null)
                {
                    for (int i = 0; i < measureItem.SelectJoints.Count; i++)
                    {
                        if (i >= 3) break;
                        if (bodyJoint_sphereList_Live != null)
                        {
                            bodyJoint_sphereList_Live.MenuSelect_Click((int)System.Enum.Parse(typeof(JointsNumber), measureItem.SelectJoints[i]));
                        }
                    }
                }
            }
            //軌跡
            if (measureItem.TrakingJoints.Count > 0)
            {
                //文字列で読み取っている
                if (bodyJoint_sphereList_Live != null)
                {
                    // The old trail and the live tracker are cleared before changeTraking runs
                    // once for each listed joint, with no limit on the count.
                    bodyJoint_sphereList_Live.ClearTraking();
                }
                if (myTraking_Live != null)
                {
                    myTraking_Live.Clean();
                }
                for (int i = 0; i < measureItem.TrakingJoints.Count; i++)
                {
                    if (bodyJoint_sphereList_Live != null)
                    {
                        bodyJoint_sphereList_Live.changeTraking((int)System.Enum.Parse(typeof(JointsNumber), measureItem.TrakingJoints[i]));
                    }
                }
            }
            if (measureItem.FrontPlaneAngle.Count > 0 || measureItem.HorizontalPlaneAngle.Count > 0 || measureItem.SagittalPlaneAngle.Count > 0)
            {
                // If any of the three plane lists has names, the angle selection goes back to -1
                // and every plane angle is cleared. Each listed joint is then flagged for its
                // plane, so a plane with an empty list stays cleared.
                flagAngle_Live = false;
                index_AngleSphere1_Live = -1;
                index_AngleSphere2_Live = -1;
                if (bodyJoint_sphereList_Live != null)
                {
                    bodyJoint_sphereList_Live.ClearBasicPlaneAngels();
                }
                for (int i = 0; i < measureItem.FrontPlaneAngle.Count; i++)
                {
                    int temp_JointsNumber = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.FrontPlaneAngle[i]);
                    // As in the blocks above, these calls are skipped while the live list does
                    // not exist.
                    if (bodyJoint_sphereList_Live != null)
                        bodyJoint_sphereList_Live.Set_IsFrontBasicPlane(temp_JointsNumber, true);
                }
                for (int i = 0; i < measureItem.HorizontalPlaneAngle.Count; i++)
                {
                    int temp_JointsNumber = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.HorizontalPlaneAngle[i]);
                    if (bodyJoint_sphereList_Live != null)
                        bodyJoint_sphereList_Live.Set_IsHorizontalBasicPlane(temp_JointsNumber, true);
                }
                for (int i = 0; i < measureItem.SagittalPlaneAngle.Count; i++)
                {
                    int temp_JointsNumber = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.SagittalPlaneAngle[i]);
                    if (bodyJoint_sphereList_Live != null)
                        bodyJoint_sphereList_Live.Set_IsSagittalBasicPlane(temp_JointsNumber, true);
                }
            }

            // The helper gets the item's control with source "LIVE" and index 0 only after all
            // selections above are applied.
            Measure.MeasureHelper.Charge_MeasureControl(measureItem.MeasureControl, "LIVE", 0, specialName, IsAutoStop, isSpecialAutoStart);
        }

        /// <summary>
        /// Name-based form for playback 1: source is WorkSpace.playFileName1 with index 1, with
        /// both options fixed at true and false.
        /// </summary>
        public static void AssingMeasure_Play1(string measureItemName, string specialName = "")
        {
            try
            {
                Measure.MeasureHelper.Charge_MeasureControl(measureItemName, WorkSpace.playFileName1, 1, specialName, true, false);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns at once on a null item. The joint setup runs on a separate thread, while the
        /// helper call at the end runs at once on the caller's thread, so the measure control can
        /// be set before the joints are.
        /// </summary>
        public static void AssingMeasure_Play1(MeasureItem measureItem, string specialName = "")
        {
            if (measureItem == null) return;

            Thread temp = new Thread(() =>
             {
                 //初期化が間に合わないので、無限ループで待機するようにします
                 while ((bodyJoint_sphereList_Play1 == null || bodyJoint_sphereList_Play1.Count < 25) && WorkSpace.state_view1 == WorkSpace.State.PLAY)
                 {
                     Thread.Sleep(10);
                 }
                 if (WorkSpace.state_view1 != WorkSpace.State.PLAY) return;

                 //比較点、比較第一、比較第二部分
                 if (measureItem.CompareJoints.Count != 0)
                 {
                     // Same reset and two-joint or one-joint rule as the live form, applied to the
                     // _Play1 statics.
                     index_SelectSphere1_Play1 = -1;
                     index_SelectSphere2_Play1 = -1;
                     flagSelectCompare_Play1 = false;
                     flagSelectComparePoint_Play1 = false;
                     if (measureItem.CompareJoints.Count >= 2)
                     {
                         flagSelectCompare_Play1 = true;
                         index_SelectSphere1_Play1 = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.CompareJoints[0]);
                         index_SelectSphere2_Play1 = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.CompareJoints[1]);
                         if (bodyJoint_sphereList_Play1 != null)
                         {
                             positionSelectSphere1_Play1 = bodyJoint_sphereList_Play1.GetPositionSphere(index_SelectSphere1_Play1);
                             positionSelectSphere2_Play1 = bodyJoint_sphereList_Play1.GetPositionSphere(index_SelectSphere2_Play1);
                         }
                     }
                     else if (measureItem.CompareJoints.Count >= 1)
                     {
                         flagSelectComparePoint_Play1 = true;
                         index_SelectSphere1_Play1 = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.CompareJoints[0]);
                         if (bodyJoint_sphereList_Play1 != null)
                         {
                             positionSelectSphere1_Play1 = bodyJoint_sphereList_Play1.GetPositionSphere(index_SelectSphere1_Play1);
                         }
                     }
                 }
                 //メニュー、骨関節選択部分
                 if (measureItem.SelectJoints.Count > 0)
                 {

                     if (bodyJoint_sphereList_Play1 != null)
                     {
                         // As in the live form, the menu is cleared and at most three names are
                         // applied.
                         bodyJoint_sphereList_Play1.MenuClear_Click();
                     }
                     //文字列で読み取っている
                     if (bodyJoint_sphereList_Play1 != null)
                     {
                         for (int i = 0; i < measureItem.SelectJoints.Count; i++)
                         {
                             if (i >= 3) break;
                             if (bodyJoint_sphereList_Play1 != null)
                             {
                                 bodyJoint_sphereList_Play1.MenuSelect_Click((int)System.Enum.Parse(typeof(JointsNumber), measureItem.SelectJoints[i]));
                             }
                         }
                     }
                 }

                 //軌跡
                 if (measureItem.TrakingJoints.Count > 0)
                 {
                     //文字列で読み取っている
                     if (bodyJoint_sphereList_Play1 != null)
                     {
                         // The play-1 trail and tracker are cleared, then tracking is applied to
                         // each listed joint.
                         bodyJoint_sphereList_Play1.ClearTraking();
                     }
                     if (myTraking_Play1 != null)
                     {
                         myTraking_Play1.Clean();
                     }

                     for (int i = 0; i < measureItem.TrakingJoints.Count; i++)
                     {
                         if (bodyJoint_sphereList_Play1 != null)
                         {
                             bodyJoint_sphereList_Play1.changeTraking((int)System.Enum.Parse(typeof(JointsNumber), measureItem.TrakingJoints[i]));
                         }
                     }
                 }
                 if (measureItem.FrontPlaneAngle.Count > 0 || measureItem.HorizontalPlaneAngle.Count > 0 || measureItem.SagittalPlaneAngle.Count > 0)
                 {
                     //初期化
                     flagAngle_Play1 = false;
                     index_AngleSphere1_Play1 = -1;
                     index_AngleSphere2_Play1 = -1;
                     if (bodyJoint_sphereList_Play1 != null)
                     {
                         bodyJoint_sphereList_Play1.ClearBasicPlaneAngels();
                     }
                     //オン
                     for (int i = 0; i < measureItem.FrontPlaneAngle.Count; i++)
                     {
                         int temp_JointsNumber = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.FrontPlaneAngle[i]);
                         bodyJoint_sphereList_Play1.Set_IsFrontBasicPlane(temp_JointsNumber, true);
                     }
                     for (int i = 0; i < measureItem.HorizontalPlaneAngle.Count; i++)
                     {
                         int temp_JointsNumber = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.HorizontalPlaneAngle[i]);
                         bodyJoint_sphereList_Play1.Set_IsHorizontalBasicPlane(temp_JointsNumber, true);
                     }
                     for (int i = 0; i < measureItem.SagittalPlaneAngle.Count; i++)
                     {
                         int temp_JointsNumber = (int)System.Enum.Parse(typeof(JointsNumber), measureItem.SagittalPlaneAngle[i]);
                         bodyJoint_sphereList_Play1.Set_IsSagittalBasicPlane(temp_JointsNumber, true);
                     }
                 }
             });
            // The apartment state is set before Start, since it can only be chosen before a thread
            // begins running.
            temp.SetApartmentState(System.Threading.ApartmentState.STA);
            temp.Start();
            // The helper gets the item's control with source WorkSpace.playFileName1 and index 1.
            Measure.MeasureHelper.Charge_MeasureControl(measureItem.MeasureControl, WorkSpace.playFileName1, 1, specialName, true, false);
        }

        /// <summary>
        /// Name-based form for playback 2: source is WorkSpace.playFileName2 with index 2.
        /// Exceptions are swallowed.
        /// </summary>
        public static void AssingMeasure_Play2(string measureItemName, string specialName = "")
        {
            try
            {
                Measure.MeasureHelper.Charge_MeasureControl(measureItemName, WorkSpace.playFileName2, 2, specialName, true, false);
            }
            catch
            {

            }
        }

    }
}
