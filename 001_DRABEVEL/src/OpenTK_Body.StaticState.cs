/*
 * Draws the current comparison and angle selections as spheres joined by cylinders, resets
 * selection state, marks a trajectory jump, and copies the GL viewport into a bitmap. It also
 * declares the static state shared by every instance of the class. The draw methods choose between
 * two sets of fields based on universalCamera: the universal_ prefixed statics, or the unprefixed
 * fields for the private camera. Much of the static selection state is declared three times, once
 * per screen (Live, Play1, Play2), next to a single universal set. The reset methods put these
 * fields back to the same values their initializers give.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using Microsoft.Kinect;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using Vector3 = OpenTK.Vector3;

namespace DRABEVEL
{
    partial class OpenTK_Body
    {

        // 主なクラス内コード =================================


        // 選択した関節の表示
        private void DrawSelectedJoints()
        {
            // 汎用カメラ
            if (universalCamera == true)
            {
                // Compare mode: both endpoints are drawn as spheres of radius 0.15 and joined by a
                // cylinder of radius 0.05, all in red; every call in this file passes the same
                // trailing 10 and 255.
                if (universal_flagSelectCompare == true)
                {
                    Vector3 v1 = universal_positionSelectSphere1;
                    Vector3 v2 = universal_positionSelectSphere2;

                    _3D_geometric.Sphere(Color.Red, v1.X, v1.Y, v1.Z, 0.15f,
                        10, 255);
                    _3D_geometric.Sphere(Color.Red, v2.X, v2.Y, v2.Z, 0.15f,
                        10, 255);

                    _3D_geometric.Cylinder(Color.Red, v1.X, v1.Y, v1.Z, v2.X, v2.Y, v2.Z,
                        0.05, 10, 255);
                }

                // This flag is checked separately from the compare flag, so if both are set,
                // sphere 1 is drawn a second time at the same spot.
                if (universal_flagSelectComparePoint == true)
                {
                    Vector3 v1 = universal_positionSelectSphere1;

                    _3D_geometric.Sphere(Color.Red, v1.X, v1.Y, v1.Z, 0.15f,
                        10, 255);
                }

            }
            // 個人用カメラ
            else
            {
                // Angle selections use DarkKhaki spheres and a Chocolate cylinder, which sets them
                // apart from the red comparison shapes drawn below.
                if (flagAngle == true)
                {
                    Vector3 v1 = positionAngleSphere1;
                    Vector3 v2 = positionAngleSphere2;

                    _3D_geometric.Sphere(Color.DarkKhaki, v1.X, v1.Y, v1.Z, 0.15f,
                        10, 255);
                    _3D_geometric.Sphere(Color.DarkKhaki, v2.X, v2.Y, v2.Z, 0.15f,
                        10, 255);

                    _3D_geometric.Cylinder(Color.Chocolate, v1.X, v1.Y, v1.Z, v2.X, v2.Y, v2.Z,
                        0.05, 10, 255);
                }

                // The private-camera compare and point modes read the same two positions as each
                // other, just like the universal branch above.
                if (flagSelectCompare == true)
                {
                    Vector3 v1 = positionSelectSphere1;
                    Vector3 v2 = positionSelectSphere2;

                    _3D_geometric.Sphere(Color.Red, v1.X, v1.Y, v1.Z, 0.15f,
                        10, 255);
                    _3D_geometric.Sphere(Color.Red, v2.X, v2.Y, v2.Z, 0.15f,
                        10, 255);

                    _3D_geometric.Cylinder(Color.Red, v1.X, v1.Y, v1.Z, v2.X, v2.Y, v2.Z,
                        0.05, 10, 255);
                }

                if (flagSelectComparePoint == true)
                {
                    Vector3 v1 = positionSelectSphere1;

                    _3D_geometric.Sphere(Color.Red, v1.X, v1.Y, v1.Z, 0.15f,
                        10, 255);
                }
            }


            // 3D描画
            foreach (var info in list_CompareBoneInfo)
            {
                // Saved comparisons are drawn after the camera-specific branches, whichever camera
                // is active; each entry is a struct, so info_tmp is a value copy holding both
                // endpoints.
                var info_tmp = info;

                _3D_geometric.Sphere(Color.Red, info_tmp.PositionSelectSphere1.X, info_tmp.PositionSelectSphere1.Y, info_tmp.PositionSelectSphere1.Z, 0.15f,
                10, 255);
                _3D_geometric.Sphere(Color.Red, info_tmp.PositionSelectSphere2.X, info_tmp.PositionSelectSphere2.Y, info_tmp.PositionSelectSphere2.Z, 0.15f,
                    10, 255);

                _3D_geometric.Cylinder(Color.Red, info_tmp.PositionSelectSphere1.X, info_tmp.PositionSelectSphere1.Y, info_tmp.PositionSelectSphere1.Z,
                    info_tmp.PositionSelectSphere2.X, info_tmp.PositionSelectSphere2.Y, info_tmp.PositionSelectSphere2.Z,
                    0.05, 10, 255);
            }
        }



        // マーカー用スフィア選択情報の表示
        private void DrawSelectedComparePoints_Marker()
        {
            // 汎用カメラ
            if (universalCamera == true)
            {
                // Same as the joint version but reads the _marker fields, and has no angle mode.
                if (universal_flagSelectCompare_marker == true)
                {
                    Vector3 v1 = universal_positionSelectSphere1_marker;
                    Vector3 v2 = universal_positionSelectSphere2_marker;

                    _3D_geometric.Sphere(Color.Red, v1.X, v1.Y, v1.Z, 0.15f,
                        10, 255);
                    _3D_geometric.Sphere(Color.Red, v2.X, v2.Y, v2.Z, 0.15f,
                        10, 255);

                    _3D_geometric.Cylinder(Color.Red, v1.X, v1.Y, v1.Z, v2.X, v2.Y, v2.Z,
                        0.05, 10, 255);
                }

                if (universal_flagSelectComparePoint_marker == true)
                {
                    Vector3 v1 = universal_positionSelectSphere1_marker;

                    _3D_geometric.Sphere(Color.Red, v1.X, v1.Y, v1.Z, 0.15f,
                        10, 255);
                }
            }
            // 個人用カメラ
            else
            {
                if (flagSelectCompare_marker == true)
                {
                    Vector3 v1 = positionSelectSphere1_marker;
                    Vector3 v2 = positionSelectSphere2_marker;

                    _3D_geometric.Sphere(Color.Red, v1.X, v1.Y, v1.Z, 0.15f,
                        10, 255);
                    _3D_geometric.Sphere(Color.Red, v2.X, v2.Y, v2.Z, 0.15f,
                        10, 255);

                    _3D_geometric.Cylinder(Color.Red, v1.X, v1.Y, v1.Z, v2.X, v2.Y, v2.Z,
                        0.05, 10, 255);
                }

                if (flagSelectComparePoint_marker == true)
                {
                    Vector3 v1 = positionSelectSphere1_marker;

                    _3D_geometric.Sphere(Color.Red, v1.X, v1.Y, v1.Z, 0.15f,
                        10, 255);
                }
            }
        }




        // ユニバーサルカメラの比較フラグをリセットする
        public static void ResetUniversal()
        {
            // Clears only the three universal flags and drops the joint sphere list; the marker
            // list, both trackers, the marker flags and the stored universal_index_ values are
            // left unchanged.
            universal_flagSelectCompare = false;
            universal_flagSelectComparePoint = false;
            universal_flagAngle = false;

            // null is also the initial value of this field, so after this call it is back in its
            // starting state.
            bodyJoint_sphereList_univarsal = null;
        }


        // ユニバーサルカメラの比較フラグをリセットする
        public static void ResetUniversalTotal()
        {
            universal_flagSelectCompare = false;
            universal_flagSelectComparePoint = false;
            universal_flagAngle = false;

            bodyJoint_sphereList_univarsal = null;



            // A new marker list and new trackers, built with the same arguments as the field
            // initializers, so the universal state returns to how it was at startup.
            marker_sphereList_univarsal = new SpheresList(SpheresList.TypeOfSpheresList.Marker);
            myTraking_universal = new Traking(25);
            myTrakingMarker_universal = new Traking(25);

            universal_flagSelectCompare_marker = false;
            universal_flagSelectComparePoint_marker = false;
        }


        // 独自カメラの比較フラグをリセットする
        public void ResetPrivate()
        {
            // Instance counterpart of ResetUniversalTotal: it clears the unprefixed private-camera
            // flags, lists and trackers instead of the universal_ ones.
            flagSelectCompare = false;
            flagSelectComparePoint = false;
            flagAngle = false;

            bodyJoint_sphereList_privada = null;



            marker_sphereList_privada = new SpheresList(SpheresList.TypeOfSpheresList.Marker);
            myTraking_private = new Traking(25);
            myTrakingMarker_private = new Traking(25);

            flagSelectCompare_marker = false;
            flagSelectComparePoint_marker = false;
        }



        // 軌跡を跳ばせて新しい世界を作る
        public void JumpFrameTraking()
        {
            // 汎用カメラ
            if (universalCamera == true)
            {
                // Only the active camera's tracker gets the flag; the other camera's tracker keeps
                // its current JumpFrame value.
                myTraking_universal.JumpFrame = true;
            }
            // 個人用カメラ
            else
            {
                myTraking_private.JumpFrame = true;
            }
        }



        // 画面のスクリーンショットを取得する
        public Bitmap TakeScreenshot()
        {
            try
            {
                // Blocks the calling thread for 10 ms before the pixels are read.
                Thread.Sleep(10);

                // GL.ReadPixels needs a GL context current on the calling thread; without one an
                // exception is thrown, and the catch below turns it into a null return.
                if (OpenTK.Graphics.GraphicsContext.CurrentContext == null)
                    throw new OpenTK.Graphics.GraphicsContextMissingException();

                // The bitmap size comes from glc's client area, and LockBits locks
                // glc.ClientRectangle, so both describe the same width × height region.
                int width = glc.ClientSize.Width;
                int height = glc.ClientSize.Height;

                // Locked as 32bpp ARGB; GDI+ stores this format in memory as B,G,R,A bytes, which
                // is why ReadPixels asks for Bgra with UnsignedByte.
                Bitmap bmp = new Bitmap(width, height);
                BitmapData data = bmp.LockBits(glc.ClientRectangle, ImageLockMode.WriteOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Reads from (0,0), the lower-left corner in OpenGL, so the first row in memory is
                // the bottom of the screen.
                GL.ReadPixels(0, 0, width, height, OpenTK.Graphics.OpenGL.PixelFormat.Bgra,
                    PixelType.UnsignedByte, data.Scan0);
                bmp.UnlockBits(data);

                // Rotate180FlipX, a 180° turn followed by a horizontal flip, works out to a
                // vertical flip only; this undoes the bottom-up row order of ReadPixels. For
                // example, a pixel read at row 0 ends up in row height-1.
                bmp.RotateFlip(RotateFlipType.Rotate180FlipX);

                // WPF用の画像として保持する
                screenshot_image = new BitMapTransform().ToWpfBitmap(bmp).Clone();
                screenshot_image.Freeze();

                // bmp is not disposed here, so the caller that receives it is responsible for it.
                return bmp;
            }
            catch (Exception ex)
            {
                // Every exception inside the try is logged at Debug level with its stack trace,
                // and the method returns null instead of throwing, so callers must check for null.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return null;
            }
        }



        // モデルの角度値
        public delegate void ChangeAngleValues(UInt16 angleX, UInt16 angleY);



        /// <summary>
        /// 25 members numbered 0 through 24, in the same order and with the same values as
        /// Microsoft.Kinect JointType, so casting a value from one enum to the other gives the same
        /// joint.
        /// </summary>
        private enum JointsNumber
        {
            SpineBase = 0,
            SpineMid,
            Neck,
            Head,
            ShoulderLeft,
            ElbowLeft,
            WristLeft,
            HandLeft,
            ShoulderRight,
            ElbowRight,
            WristRight,
            HandRight,
            HipLeft,
            KneeLeft,
            AnkleLeft,
            FootLeft,
            HipRight,
            KneeRight,
            AnkleRight,
            FootRight,
            SpineShoulder,
            HandTipLeft,
            ThumbLeft,
            HandTipRight,
            ThumbRight
        };


        // typeScreen の値 (0 = live, 1 = Play1, 2 = Play2)
        public enum ScreenType
        {
            /// <summary>
            /// The byte values 0, 1 and 2 passed to the per-screen Traking constructors below match
            /// these members, and the _Live, _Play1 and _Play2 field suffixes follow the same
            /// order.
            /// </summary>
            LIVE_SCREEN = 0,
            PLAY_SCREEN1 = 1,
            PLAY_SCREEN2 = 2
        }

        // 円グラフの吹き出し方向
        public enum Direction
        {
            UP,
            DOWN,
            LEFT,
            RIGT,
        };


        /// <summary>
        /// パノラマ撮影用 画像を撮影し終わっているか
        /// </summary>
        static bool LoadingMultyPaintBody_Flag = false;

        /// <summary>
        /// 画像描画フラグ
        /// </summary>
        static bool DrawMultyPaintBody_Flag = false;


        /// <summary>
        /// パノラマ撮影用 スケルトンデータ - key:時刻
        /// </summary>
        static Dictionary<Int64, IReadOnlyDictionary<JointType, Joint>> MultyPaintBody_List = new Dictionary<long, IReadOnlyDictionary<JointType, Joint>>();


        /// <summary>
        /// 描画の対象位置
        /// </summary>
        static float? DrawMultyPaintBody_SetCamera_X = 0.0f;
        /// <summary>
        /// These are nullable but start at 0.0f rather than null.
        /// </summary>
        static float? DrawMultyPaintBody_SetCamera_Y = 0.0f;
        static float? DrawMultyPaintBody_SetCamera_Z = 0.0f;


        /// <summary>
        /// パノラマ撮影用 画像描画モード
        /// </summary>
        public enum Type_DrawMultyPaintBody_PlaneView
        {
            X_PLANE,
            Y_PLANE,
            Z_PLANE,
            NO_USE
        };

        /// <summary>
        /// Starts at NO_USE, the last member (value 3).
        /// </summary>
        static Type_DrawMultyPaintBody_PlaneView Type_MultyPaint_PlaneView = Type_DrawMultyPaintBody_PlaneView.NO_USE;


        //View取得を同時に行わないようにするためのロック
        public static object Fusion_Lock = new object();



        // 背景色
        public static System.Drawing.Color Background { get; set; } = Color.Black;


        // 読み込んだスフィアのサイズ
        public static int StandarZoom = -30; // 粗さを均一化したサイズ




        // マーカーを表示するか
        public static bool MarkerDraw_IsEnable = true;








        // 画面描画で使用するVector座標で使われる変数
        static UInt16 angleY_universal = 0;
        /// <summary>
        /// Same UInt16 type as the ChangeAngleValues delegate parameters.
        /// </summary>
        static UInt16 angleX_universal = 0;





        // ジョイント リスト変数 universal
        static SpheresList bodyJoint_sphereList_univarsal = null;

        // マーカー リスト変数 universal
        static SpheresList marker_sphereList_univarsal = new SpheresList(SpheresList.TypeOfSpheresList.Marker);




        // マーカー Tracking クラス（特殊色の関節を描画する）
        static Traking myTraking_universal = new Traking(25);
        /// <summary>
        /// Universal trackers use the one-argument constructor, while the per-screen trackers below
        /// also pass a screen number, a tracking type and two colors.
        /// </summary>
        static Traking myTrakingMarker_universal = new Traking(25);



        // ボーン描画最優先色 スフィア Live
        static SpheresList bodyJoint_sphereList_Live = null;

        // ボーン描画最優先色 スフィア Play1
        static SpheresList bodyJoint_sphereList_Play1 = null;

        // ボーン描画最優先色 スフィア Play2
        static SpheresList bodyJoint_sphereList_Play2 = null;




        // マーカー リスト変数 Live
        static SpheresList marker_sphereList_Live = new SpheresList(SpheresList.TypeOfSpheresList.Marker);

        // マーカー リスト変数 Play1
        static SpheresList marker_sphereList_Play1 = new SpheresList(SpheresList.TypeOfSpheresList.Marker);

        // マーカー リスト変数 Play2
        static SpheresList marker_sphereList_Play2 = new SpheresList(SpheresList.TypeOfSpheresList.Marker);




        // SelectFlag
        static bool flagSelectCompare_Live = false;
        /// <summary>
        /// Each screen has its own copy of every selection flag and index, indexed the same way as
        /// ScreenType.
        /// </summary>
        static bool flagSelectCompare_Play1 = false;
        static bool flagSelectCompare_Play2 = false;

        // SelectFlag
        static bool flagSelectComparePoint_Live = false;
        static bool flagSelectComparePoint_Play1 = false;
        static bool flagSelectComparePoint_Play2 = false;

        // SelectAngleFlag
        static bool flagAngle_Live = false;
        static bool flagAngle_Play1 = false;
        static bool flagAngle_Play2 = false;



        // SelectSphere
        static int index_SelectSphere1_Live = -1;
        /// <summary>
        /// -1 is the starting value and cannot be a valid list position, so it stands for no sphere
        /// chosen.
        /// </summary>
        static int index_SelectSphere1_Play1 = -1;
        static int index_SelectSphere1_Play2 = -1;

        // SelectSphere
        static int index_SelectSphere2_Live = -1;
        static int index_SelectSphere2_Play1 = -1;
        static int index_SelectSphere2_Play2 = -1;



        // SelectAngleSphere
        static int index_AngleSphere1_Live = -1;
        static int index_AngleSphere1_Play1 = -1;
        static int index_AngleSphere1_Play2 = -1;

        // SelectAngleSphere
        static int index_AngleSphere2_Live = -1;
        static int index_AngleSphere2_Play1 = -1;
        static int index_AngleSphere2_Play2 = -1;





        // SelectFlag
        static bool flagSelectCompare_marker_Live = false;
        /// <summary>
        /// Marker selections have their own flags and indexes for each screen, separate from the
        /// joint ones, so choosing a marker does not change a joint selection.
        /// </summary>
        static bool flagSelectCompare_marker_Play1 = false;
        static bool flagSelectCompare_marker_Play2 = false;

        // SelectFlag
        static bool flagSelectComparePoint_marker_Live = false;
        static bool flagSelectComparePoint_marker_Play1 = false;
        static bool flagSelectComparePoint_marker_Play2 = false;



        // SelectSphere
        static int index_SelectSphere1_marker_Live = -1;
        static int index_SelectSphere1_marker_Play1 = -1;
        static int index_SelectSphere1_marker_Play2 = -1;

        // SelectSphere
        static int index_SelectSphere2_marker_Live = -1;
        static int index_SelectSphere2_marker_Play1 = -1;
        static int index_SelectSphere2_marker_Play2 = -1;





        // マーカー Tracking クラス Live（特殊色の関節を描画する）
        static Traking myTraking_Live = new Traking((byte)0, Traking.TypeTraking.BODY,
            MainWindow.joinColor_Live, MainWindow.joinColor_Live, 25);

        // マーカー Tracking クラス Play1（特殊色の関節を描画する）
        static Traking myTraking_Play1 =
            new Traking((byte)1, Traking.TypeTraking.BODY, MainWindow.joinColor_Play1, MainWindow.joinColor_Play1, 25);

        // マーカー Tracking クラス Play2（特殊色の関節を描画する）
        static Traking myTraking_Play2 =
            new Traking((byte)2, Traking.TypeTraking.BODY, MainWindow.joinColor_Play2, MainWindow.joinColor_Play2, 25);




        // マーカー Tracking クラス Live（特殊色の関節を描画する）
        static Traking myTrakingMarker_Live = new Traking((byte)0, Traking.TypeTraking.MARKER,
            MainWindow.marker_sphereColor_Live, MainWindow.marker_sphereColor_Live, 25);

        // マーカー Tracking クラス Play1（特殊色の関節を描画する）
        static Traking myTrakingMarker_Play1 =
            new Traking((byte)1, Traking.TypeTraking.MARKER, MainWindow.marker_sphereColor_Play1,
                MainWindow.marker_sphereColor_Play1, 25);

        // マーカー Tracking クラス Play2（特殊色の関節を描画する）
        static Traking myTrakingMarker_Play2 =
            new Traking((byte)2, Traking.TypeTraking.MARKER, MainWindow.marker_sphereColor_Play2,
                MainWindow.marker_sphereColor_Play2, 25);






        // Live用のボーン比較情報リスト
        static List<CompareBoneInfo> list_CompareBoneInfo_Live = new List<CompareBoneInfo>();
        /// <summary>
        /// Play1 and Play2 keep their own lists, so a comparison saved on one screen does not show
        /// up on another.
        /// </summary>
        static List<CompareBoneInfo> list_CompareBoneInfo_Play1 = new List<CompareBoneInfo>();
        static List<CompareBoneInfo> list_CompareBoneInfo_Play2 = new List<CompareBoneInfo>();


        // ユニバーサル視点のボーン比較情報リスト
        static bool universal_flagSelectCompare = false;
        /// <summary>
        /// There is only one universal set, not one per screen; the reset methods clear the flags
        /// but not these indexes.
        /// </summary>
        static bool universal_flagSelectComparePoint = false;
        static bool universal_flagAngle = false;
        static int universal_index_SelectSphere1 = -1;
        static int universal_index_SelectSphere2 = -1;
        static int universal_index_AngleSphere1 = -1;
        static int universal_index_AngleSphere2 = -1;


        // ユニバーサル視点マーカー比較情報リスト
        static bool universal_flagSelectCompare_marker = false;
        /// <summary>
        /// The universal marker selection has no angle flag, just as
        /// DrawSelectedComparePoints_Marker has no angle branch.
        /// </summary>
        static bool universal_flagSelectComparePoint_marker = false;
        static int universal_index_SelectSphere1_marker = -1;
        static int universal_index_SelectSphere2_marker = -1;





        /// <summary>
        /// 比較する対象の関節情報
        /// </summary>
        private struct CompareBoneInfo
        {
            //位置
            public OpenTK.Vector3 PositionSelectSphere1;
            /// <summary>
            /// Each endpoint position is stored together with its index in the bone sphere list;
            /// DrawSelectedJoints reads only the positions.
            /// </summary>
            public OpenTK.Vector3 PositionSelectSphere2;

            //ボーンスフィアにおける対象番号
            public int Index_SelectSphere1;
            public int Index_SelectSphere2;


            //コンストラクタ
            public CompareBoneInfo(OpenTK.Vector3 positionSelectSphere1, OpenTK.Vector3 positionSelectSphere2,
                int index_SelectSphere1, int index_SelectSphere2)
            {
                // A struct constructor must assign every field before it returns, and here all
                // four come straight from the arguments without checks.
                this.PositionSelectSphere1 = positionSelectSphere1;
                this.PositionSelectSphere2 = positionSelectSphere2;

                this.Index_SelectSphere1 = index_SelectSphere1;
                this.Index_SelectSphere2 = index_SelectSphere2;
            }

        }



        // 描画タイミング
        public delegate void Update_GLControl();



        // 描画情報で色を変えたい関節 Live
        static Dictionary<JointType, Color> dic_DrawBoneWithSpecialColor_Live = new Dictionary<JointType, Color>();

        // 描画情報で色を変えたい関節 Play1
        static Dictionary<JointType, Color> dic_DrawBoneWithSpecialColor_Play1 = new Dictionary<JointType, Color>();

        // 描画情報で色を変えたい関節 Play2
        static Dictionary<JointType, Color> dic_DrawBoneWithSpecialColor_Play2 = new Dictionary<JointType, Color>();
    }
}
