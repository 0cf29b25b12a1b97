/*
 * Builds the right-click menu for a stationary marker sphere and carries out the commands behind
 * it, along with the public string-keyed commands for body joints. Every handler reads the shared
 * field selected_sphere, and the angle and bone-compare handlers also read menu_selected_bone, so
 * the index must be stored before a handler runs. The public methods store it and then call the
 * handler with a null sender and null arguments. Most handlers choose the universal or privada
 * sphere lists from universalCamera. Angle and compare state is then copied into the Live, Play1
 * or Play2 fields chosen by typeScreen. Some handlers catch exceptions and log them at debug
 * level, while the others let them propagate.
 */
using System;
using OpenTK;
using Microsoft.Kinect;
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Net.Sockets;
using System.Drawing;
using System.Drawing.Imaging;
using ZXing.Common;
using OpenCvSharp;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using System.Numerics;
using Vector3 = OpenTK.Vector3;

namespace DRABEVEL
{
    partial class OpenTK_Body
    {
        /// <summary>
        /// Stores the clicked marker index and opens a freshly built menu for it. A negative index
        /// still overwrites the field but shows no menu, which leaves later handlers with that
        /// negative index.
        /// </summary>
        private void Create_ContextMenuMarker(int selected_sphere)
        {
            // The parameter shadows the field, so this.selected_sphere is needed. The click
            // handlers run after this method has returned and read only the field, so it must be
            // set before the menu opens.
            this.selected_sphere = selected_sphere;
            if (selected_sphere > -1)
            {
                //静止マーカー用のコンテキストメニューを作成
                ContextMenu contextMenu = new ContextMenu();
                // A new ContextMenu is created on every call, so its check marks and ID list
                // always match the marker list at the moment the menu is opened.
                contextMenu.FontSize = 24.0f;  //フォントサイズを設定！
                BrushConverter bc = new BrushConverter();//背景色を設定
                // BrushConverter parses the ARGB hex string into an opaque white brush.
                // ConvertFrom returns object, so the cast to a WPF Media brush is needed.
                contextMenu.Background = (System.Windows.Media.Brush)bc.ConvertFrom(("#FFFFFFFF"));

                //トレーキング
                MenuItem Select = new MenuItem();
                MenuItem CompareMarker = new MenuItem();
                MenuItem newMenuMarkerTraking = new MenuItem();
                MenuItem newMenuMarkerCoordinates = new MenuItem();
                MenuItem newMenuMarkerBasicPlaneAngle = new MenuItem();

                // Header texts come from application resources rather than literals. FindResource
                // throws if a key is missing, and nothing in this method catches that.
                Select.Header = Application.Current.FindResource("ContextMenu_Select").ToString();
                CompareMarker.Header = Application.Current.FindResource("ContextMenu_Compare").ToString();
                newMenuMarkerTraking.Header = Application.Current.FindResource("ContextMenu_Traking").ToString();
                newMenuMarkerCoordinates.Header = Application.Current.FindResource("ContextMenu_Coordinates").ToString();
                newMenuMarkerBasicPlaneAngle.Header = Application.Current.FindResource("ContextMenu_BasicPlaneAngle").ToString();
                {
                    // These three checkable items form the basic-plane submenu. Each one switches
                    // one plane flag of the selected marker.
                    MenuItem newMenuMarkerBasicPlaneAngle_Front = new MenuItem();
                    MenuItem newMenuMarkerBasicPlaneAngle_Sagittal = new MenuItem();
                    MenuItem newMenuMarkerBasicPlaneAngle_Horizontal = new MenuItem();

                    newMenuMarkerBasicPlaneAngle_Front.Header = Application.Current.FindResource("ContextMenu_BasicPlaneAngle_Front").ToString();
                    newMenuMarkerBasicPlaneAngle_Sagittal.Header = Application.Current.FindResource("ContextMenu_BasicPlaneAngle_Sagittal").ToString();
                    newMenuMarkerBasicPlaneAngle_Horizontal.Header = Application.Current.FindResource("ContextMenu_BasicPlaneAngle_Horizontal").ToString();

                    newMenuMarkerBasicPlaneAngle_Front.Click += MenuBasicPlaneAngle_Front_Click;
                    newMenuMarkerBasicPlaneAngle_Sagittal.Click += MenuBasicPlaneAngle_Sagittal_Click;
                    newMenuMarkerBasicPlaneAngle_Horizontal.Click += MenuBasicPlaneAngle_Horizontal_Click;

                    // IsCheckable makes WPF draw the check mark. The starting state is read from
                    // marker_sphereList just below, but the click handlers read and invert the
                    // flag in the list itself rather than relying on IsChecked.
                    newMenuMarkerBasicPlaneAngle_Front.IsCheckable = true;
                    newMenuMarkerBasicPlaneAngle_Sagittal.IsCheckable = true;
                    newMenuMarkerBasicPlaneAngle_Horizontal.IsCheckable = true;


                    //チェックマークを付ける
                    newMenuMarkerBasicPlaneAngle_Front.IsChecked = marker_sphereList.Get_IsFrontBasicPlane(selected_sphere);
                    newMenuMarkerBasicPlaneAngle_Sagittal.IsChecked = marker_sphereList.Get_IsSagittalBasicPlane(selected_sphere);
                    newMenuMarkerBasicPlaneAngle_Horizontal.IsChecked = marker_sphereList.Get_IsHorizontalBasicPlane(selected_sphere);

                    newMenuMarkerBasicPlaneAngle.Items.Add(newMenuMarkerBasicPlaneAngle_Front);
                    newMenuMarkerBasicPlaneAngle.Items.Add(newMenuMarkerBasicPlaneAngle_Sagittal);
                    newMenuMarkerBasicPlaneAngle.Items.Add(newMenuMarkerBasicPlaneAngle_Horizontal);
                }

                MenuItem newMenuMarkerID = new MenuItem();
                // Shows the current index after the resource text; for example, selected marker 2
                // gives a header ending in "(2)".
                newMenuMarkerID.Header = Application.Current.FindResource("ContextMenu_MarkerID").ToString() + "(" + selected_sphere.ToString() + ")";

                // Adds one sub-item per marker, with headers "0 ID", "1 ID", and so on.
                // newMenuMarkerID_Click parses the number back out of the text before the first
                // space, so this "number space" format must be kept. If the marker list is empty,
                // the submenu has no items.
                for (int i = 0; i < marker_sphereList.Count; i++)
                {
                    MenuItem newMenuMarkerID_ID = new MenuItem();
                    newMenuMarkerID_ID.Header = i.ToString() + " ID";
                    newMenuMarkerID_ID.Click += newMenuMarkerID_Click;
                    newMenuMarkerID.Items.Add(newMenuMarkerID_ID);
                }

                // The matching item is always created, but it is attached only when the condition
                // further down holds.
                MenuItem newMenuMarkerFusion = new MenuItem();
                newMenuMarkerFusion.Header = Application.Current.FindResource("ContextMenu_Matching").ToString();


                // The handlers take no index from the menu item; each one reads selected_sphere,
                // which was set at the top of this method.
                Select.Click += MenuMarkerSelect_Click;
                CompareMarker.Click += MenuCompareMarker_Click;
                newMenuMarkerTraking.Click += MenuTrakingMarker_Click;
                newMenuMarkerCoordinates.Click += MenuCoordinatesMarker_Click;
                newMenuMarkerFusion.Click += MenuFusion_MarkerPoint_Click;

                // The items appear in the order they are added, with the optional matching item
                // last.
                contextMenu.Items.Add(Select);
                contextMenu.Items.Add(CompareMarker);
                contextMenu.Items.Add(newMenuMarkerTraking);
                contextMenu.Items.Add(newMenuMarkerCoordinates);
                contextMenu.Items.Add(newMenuMarkerBasicPlaneAngle);
                contextMenu.Items.Add(newMenuMarkerID);

                // The matching item is offered only in fusion mode and only when the fusion list
                // has an entry at the same index. MenuFusion_MarkerPoint_Click reads both lists at
                // selected_sphere.
                if (fusion && marker_sphereList_Fusion != null && marker_sphereList_Fusion.Count > selected_sphere)
                {
                    contextMenu.Items.Add(newMenuMarkerFusion);
                }

                // Setting IsOpen shows the menu at once; this method keeps no reference to it
                // afterwards.
                contextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// フュージョンマーカーを使って。同じ位置の点と点にマッチングする
        /// </summary>
        private void MenuFusion_MarkerPoint_Click(object sender, RoutedEventArgs e)
        {
            // Without both lists the click does nothing.
            if (marker_sphereList_Fusion != null && marker_sphereList != null)
            {
                try
                {
                    // Marker i in the fusion list is paired with marker i in marker_sphereList;
                    // the index is the only link between the two lists.
                    Vector3 vecF = marker_sphereList_Fusion.GetPositionSphere(selected_sphere);
                    Vector3 vecR = marker_sphereList.GetPositionSphere(selected_sphere);

                    // Computes the unit direction from the fusion marker to the real marker. For
                    // example, with vecF = (0,0,0) and vecR = (3,4,0), vec becomes (0.6,0.8,0)
                    // after Normalize.
                    OpenTK.Vector3 vec = new Vector3(vecR.X - vecF.X, vecR.Y - vecF.Y, vecR.Z - vecF.Z);
                    vec.Normalize();


                    //この位置から見たジョイントとの最近接点への距離を求めている
                    float dis = (float)marker_sphereList_Fusion.CheckDistant_SphereToPoint(selected_sphere, vecR.X, vecR.Y, vecR.Z);

                    // Scales the unit direction by the distance from CheckDistant_SphereToPoint.
                    // Continuing the example, a distance of 5 gives (3,4,0). The result is only
                    // stored here, not applied.
                    fusion_TranslateVector = new Vector3(vec.X * dis, vec.Y * dis, vec.Z * dis);

                }
                catch (Exception ex)
                {
                    // Any exception is logged at debug level. Because the assignment to
                    // fusion_TranslateVector is the last step in the try block, a failure before
                    // it leaves the previous vector in place.
                    LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace.ToString(), LogOut.LogLevel.Debug);
                }
            }
        }


        /// <summary>
        /// Switches the horizontal basic-plane flag of the selected marker. Like the front and
        /// sagittal handlers, it works on marker_sphereList directly rather than on the universal
        /// or privada lists.
        /// </summary>
        private void MenuBasicPlaneAngle_Horizontal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the current flag and writes its inverse, so two clicks restore the
                // original state.
                if (marker_sphereList.Get_IsHorizontalBasicPlane(selected_sphere))
                {
                    marker_sphereList.Set_IsHorizontalBasicPlane(selected_sphere, false);
                }
                else
                {
                    marker_sphereList.Set_IsHorizontalBasicPlane(selected_sphere, true);
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace.ToString(), LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Sagittal counterpart of the horizontal handler: it inverts one flag at selected_sphere
        /// and logs any exception.
        /// </summary>
        private void MenuBasicPlaneAngle_Sagittal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (marker_sphereList.Get_IsSagittalBasicPlane(selected_sphere))
                {
                    marker_sphereList.Set_IsSagittalBasicPlane(selected_sphere, false);
                }
                else
                {
                    marker_sphereList.Set_IsSagittalBasicPlane(selected_sphere, true);
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace.ToString(), LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Front counterpart of the horizontal handler: it inverts one flag at selected_sphere and
        /// logs any exception.
        /// </summary>
        private void MenuBasicPlaneAngle_Front_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (marker_sphereList.Get_IsFrontBasicPlane(selected_sphere))
                {
                    marker_sphereList.Set_IsFrontBasicPlane(selected_sphere, false);
                }
                else
                {
                    marker_sphereList.Set_IsFrontBasicPlane(selected_sphere, true);
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace.ToString(), LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Handles every item in the ID submenu; the chosen number comes from the sender's header
        /// rather than from a field. There is no catch here, so a header without a leading number
        /// and a space makes Int32.Parse or Substring throw to the caller.
        /// </summary>
        private void newMenuMarkerID_Click(object sender, RoutedEventArgs e)
        {

            // Takes the text before the first space. For example, "12 ID" gives IndexOf(" ") = 2
            // and Substring(0, 2) = "12", which parses to 12.
            int sorting = Int32.Parse(((MenuItem)sender).Header.ToString().Substring(0, ((MenuItem)sender).Header.ToString().IndexOf(" ")));
            // Passes the marker that opened the menu together with the number picked from the
            // submenu.
            marker_sphereList.NewMarkerSphereSortPosition(selected_sphere, sorting);
        }

        /*---------------------*/

        //HACK UIスレッドからコンテキストメニューを作るのはとてもしんどいのでコマンド式に変更。

        public void MenuMarkerTraking(int index)
        {
            // The handler ignores its sender and arguments, so null is enough once the index is
            // stored.
            selected_sphere = index;
            MenuTrakingMarker_Click(null, null);
        }

        /// <summary>
        /// Passes selected_sphere to changeTraking on the marker list of the active camera mode. If
        /// that list is null, the click has no effect.
        /// </summary>
        private void MenuTrakingMarker_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (universalCamera)
                {
                    if (marker_sphereList_univarsal != null)
                    {
                        marker_sphereList_univarsal.changeTraking(selected_sphere);
                    }
                }
                else
                {
                    if (marker_sphereList_privada != null)
                    {
                        marker_sphereList_privada.changeTraking(selected_sphere);
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace.ToString(), LogOut.LogLevel.Debug);
            }
        }
        /// <summary>
        /// Clears coordinates on both the body-joint list and the marker list of the active camera
        /// mode. Each list is checked separately, so one missing list does not stop the other from
        /// being cleared. There is no catch here.
        /// </summary>
        private void MenuClearCoordinates_Click(object sender, RoutedEventArgs e)
        {
            if (universalCamera)
            {
                if (bodyJoint_sphereList_univarsal != null)
                {
                    bodyJoint_sphereList_univarsal.ClearCoordinetes();
                }
                if (marker_sphereList_univarsal != null)
                {
                    marker_sphereList_univarsal.ClearCoordinetes();
                }
            }
            else
            {
                if (bodyJoint_sphereList_privada != null)
                {
                    bodyJoint_sphereList_privada.ClearCoordinetes();
                }
                if (marker_sphereList_privada != null)
                {
                    marker_sphereList_privada.ClearCoordinetes();
                }
            }
        }
        /// <summary>
        /// Joint counterpart of MenuCoordinatesMarker_Click: it passes selected_sphere to
        /// changeCoordinete on the active body-joint list, without catching exceptions.
        /// </summary>
        private void MenuCoordinates_Click(object sender, RoutedEventArgs e)
        {
            if (universalCamera)
            {
                if (bodyJoint_sphereList_univarsal != null)
                {
                    bodyJoint_sphereList_univarsal.changeCoordinete(selected_sphere);
                }
            }
            else
            {
                if (bodyJoint_sphereList_privada != null)
                {
                    bodyJoint_sphereList_privada.changeCoordinete(selected_sphere);
                }
            }
        }

        /// <summary>
        /// Passes selected_sphere to changeCoordinete on the marker list of the active camera mode
        /// and logs any exception.
        /// </summary>
        private void MenuCoordinatesMarker_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (universalCamera)
                {
                    if (marker_sphereList_univarsal != null)
                    {
                        marker_sphereList_univarsal.changeCoordinete(selected_sphere);
                    }
                }
                else
                {
                    if (marker_sphereList_privada != null)
                    {
                        marker_sphereList_privada.changeCoordinete(selected_sphere);
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace.ToString(), LogOut.LogLevel.Debug);
            }
        }

        public void MenuClearAll()
        {
            MenuClearAll_Click(null, null);
        }

        /// <summary>
        /// Runs the five clearing handlers in this fixed order. An exception from any one of them
        /// stops the remaining ones, because nothing here catches it.
        /// </summary>
        private void MenuClearAll_Click(object sender, RoutedEventArgs e)
        {
            MenuClearSelect_Click(null, null);
            MenuClearCompare_Click(null, null);
            MenuClearTraking_Click(null, null);
            MenuClearCoordinates_Click(null, null);
            MenuClearAxis_Click(null, null);
        }

        public void MenuClearTraking()
        {
            MenuClearTraking_Click(null, null);
        }

        private void MenuClearTraking_Click(object sender, RoutedEventArgs e)
        {

            if (universalCamera)
            {
                // The outer check on the body-joint list controls all four inner calls. The active
                // mode's marker list and trackers are therefore cleared only when its body-joint
                // list exists.
                if (bodyJoint_sphereList_univarsal != null)
                {
                    if (bodyJoint_sphereList_univarsal != null) bodyJoint_sphereList_univarsal.ClearTraking();
                    if (myTraking_universal != null) myTraking_universal.Clean();
                    if (marker_sphereList_univarsal != null) marker_sphereList_univarsal.ClearTraking();
                    if (myTrakingMarker_universal != null) myTrakingMarker_universal.Clean();
                }
            }
            else
            {
                if (bodyJoint_sphereList_privada != null)
                {
                    if (bodyJoint_sphereList_privada != null) bodyJoint_sphereList_privada.ClearTraking();
                    if (myTraking_private != null) myTraking_private.Clean();
                    if (marker_sphereList_privada != null) marker_sphereList_privada.ClearTraking();
                    if (myTrakingMarker_private != null) myTrakingMarker_private.Clean();
                }
            }

            // The per-screen reset runs in both camera modes: 0 selects Live, 1 selects Play1, and
            // any other value selects Play2.
            if (typeScreen == 0)
            {
                if (bodyJoint_sphereList_Live != null) bodyJoint_sphereList_Live.ClearTraking();
                if (myTraking_Live != null) myTraking_Live.Clean();
                if (marker_sphereList_Live != null) marker_sphereList_Live.ClearTraking();
                if (myTrakingMarker_Live != null) myTrakingMarker_Live.Clean();

            }
            else if (typeScreen == 1)
            {
                if (bodyJoint_sphereList_Play1 != null) bodyJoint_sphereList_Play1.ClearTraking();
                if (myTraking_Play1 != null) myTraking_Play1.Clean();
                if (marker_sphereList_Play1 != null) marker_sphereList_Play1.ClearTraking();
                if (myTrakingMarker_Play1 != null) myTrakingMarker_Play1.Clean();

            }
            else
            {
                if (bodyJoint_sphereList_Play2 != null) bodyJoint_sphereList_Play2.ClearTraking();
                if (myTraking_Play2 != null) myTraking_Play2.Clean();
                if (marker_sphereList_Play2 != null) marker_sphereList_Play2.ClearTraking();
                if (myTrakingMarker_Play2 != null) myTrakingMarker_Play2.Clean();
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name.
        /// Neither this method nor MenuTraking_Click catches it. Enum.Parse also accepts a numeric
        /// string, so "5" yields 5.
        /// </summary>
        public void MenuTraking(string joint)
        {
            selected_sphere = (int)Enum.Parse(typeof(JointsNumber), joint);
            MenuTraking_Click(null, null);
        }

        /// <summary>
        /// Removes tracking for the named joint in the active camera mode. Every exception,
        /// including one from a bad joint name, is discarded without logging.
        /// </summary>
        public void MenuUntraking(string joint)
        {
            try
            {
                if (universalCamera)
                {
                    if (bodyJoint_sphereList_univarsal != null)
                    {
                        bodyJoint_sphereList_univarsal.DelTraking((int)Enum.Parse(typeof(JointsNumber), joint));
                    }
                }
                else
                {
                    if (bodyJoint_sphereList_privada != null)
                    {
                        bodyJoint_sphereList_privada.DelTraking((int)Enum.Parse(typeof(JointsNumber), joint));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike MenuUntraking, which calls DelTraking, this passes selected_sphere to
        /// changeTraking. No exception is caught here.
        /// </summary>
        private void MenuTraking_Click(object sender, RoutedEventArgs e)
        {
            if (universalCamera)
            {
                if (bodyJoint_sphereList_univarsal != null)
                {
                    bodyJoint_sphereList_univarsal.changeTraking(selected_sphere);
                }
            }
            else
            {
                if (bodyJoint_sphereList_privada != null)
                {
                    bodyJoint_sphereList_privada.changeTraking(selected_sphere);
                }
            }
        }

        /*---------------------*/

        public void MenuClearCompare()
        {
            MenuClearCompare_Click(null, null);
        }

        /// <summary>
        /// Resets the two-step selection of the active camera mode for both joints and markers. The
        /// value -1 is the "nothing selected" state that MenuCompare_Click tests for.
        /// </summary>
        private void MenuClearCompare_Click(object sender, RoutedEventArgs e)
        {
            if (universalCamera)
            {
                universal_flagSelectCompare = false;
                universal_flagSelectComparePoint = false;
                universal_index_SelectSphere1 = -1;
                universal_index_SelectSphere2 = -1;

                universal_flagSelectCompare_marker = false;
                universal_flagSelectComparePoint_marker = false;
                universal_index_SelectSphere1_marker = -1;
                universal_index_SelectSphere2_marker = -1;
            }
            else
            {
                flagSelectCompare = false;
                flagSelectComparePoint = false;
                index_SelectSphere1 = -1;
                index_SelectSphere2 = -1;

                flagSelectCompare_marker = false;
                flagSelectComparePoint_marker = false;
                index_SelectSphere1_marker = -1;
                index_SelectSphere2_marker = -1;
            }
            // The shared list of compared bones is emptied in both camera modes, followed by the
            // per-screen copy chosen below.
            list_CompareBoneInfo.Clear();

            //3Dモデル描画のユーザー分けに合わせる。

            if (typeScreen == 0)
            {
                // Mirrors the reset into the screen-specific fields so that the screen chosen by
                // typeScreen stops drawing the old selection.
                flagSelectCompare_Live = false;
                flagSelectComparePoint_Live = false;
                index_SelectSphere1_Live = -1;
                index_SelectSphere2_Live = -1;

                flagSelectCompare_marker_Live = false;
                flagSelectComparePoint_marker_Live = false;
                index_SelectSphere1_marker_Live = -1;
                index_SelectSphere2_marker_Live = -1;

                list_CompareBoneInfo_Live.Clear();
            }
            else if (typeScreen == 1)
            {
                flagSelectCompare_Play1 = false;
                flagSelectComparePoint_Play1 = false;
                index_SelectSphere1_Play1 = -1;
                index_SelectSphere2_Play1 = -1;

                flagSelectCompare_marker_Play1 = false;
                flagSelectComparePoint_marker_Play1 = false;
                index_SelectSphere1_marker_Play1 = -1;
                index_SelectSphere2_marker_Play1 = -1;

                list_CompareBoneInfo_Play1.Clear();
            }
            else
            {
                flagSelectCompare_Play2 = false;
                flagSelectComparePoint_Play2 = false;
                index_SelectSphere1_Play2 = -1;
                index_SelectSphere2_Play2 = -1;

                flagSelectCompare_marker_Play2 = false;
                flagSelectComparePoint_marker_Play2 = false;
                index_SelectSphere1_marker_Play2 = -1;
                index_SelectSphere2_marker_Play2 = -1;

                list_CompareBoneInfo_Play2.Clear();

            }
        }


        /// <summary>
        /// The joint name must be a JointsNumber member. MenuAngle_Click works from
        /// menu_selected_bone, so the parsed index is stored there as well.
        /// </summary>
        public void MenuAngle(string joint)
        {
            selected_sphere = (int)Enum.Parse(typeof(JointsNumber), joint);
            menu_selected_bone = selected_sphere;
            MenuAngle_Click(null, null);

        }

        /// <summary>
        /// Prepares an angle display for the bone ending at menu_selected_bone. It returns without
        /// changes if the active joint list is missing or no bone is selected.
        /// </summary>
        public void MenuAngle_Click(object sender, RoutedEventArgs e)
        {
            if (universalCamera)
            {
                if (bodyJoint_sphereList_univarsal == null) return;
                if (menu_selected_bone < 0) return;

                universal_flagAngle = true;
                // Sphere 2 is the selected joint and sphere 1 is the joint returned by
                // GetConnectedSphere for it.
                universal_positionAngleSphere2 = bodyJoint_sphereList_univarsal.GetPositionSphere(menu_selected_bone);
                universal_index_AngleSphere2 = menu_selected_bone;
                universal_index_AngleSphere1 = GetConnectedSphere(universal_index_AngleSphere2);
                universal_positionAngleSphere1 = bodyJoint_sphereList_univarsal.GetPositionSphere(universal_index_AngleSphere1);

                // For joint indices 0, 1 and 3 the pair is swapped, so the selected joint becomes
                // sphere 1. For example, selecting 1 with a connected index k leaves index 1 = 1
                // and index 2 = k.
                if (universal_index_AngleSphere2 == 3 || universal_index_AngleSphere2 == 1 || universal_index_AngleSphere2 == 0)
                {
                    int num = universal_index_AngleSphere2;
                    Vector3 vec = universal_positionAngleSphere2;

                    universal_index_AngleSphere2 = universal_index_AngleSphere1;
                    universal_positionAngleSphere2 = universal_positionAngleSphere1;

                    universal_index_AngleSphere1 = num;
                    universal_positionAngleSphere1 = vec;

                }


                // Passes the final sphere 1 (after any swap) to MenuShowAxis_Click.
                bodyJoint_sphereList_univarsal.MenuShowAxis_Click(universal_index_AngleSphere1);

                // Copies the computed angle state into the fields of the screen chosen by
                // typeScreen; any value other than 0 or 1 selects Play2.
                if (typeScreen == 0)
                {
                    flagAngle_Live = universal_flagAngle;
                    positionAngleSphere2_Live = universal_positionAngleSphere2;
                    index_AngleSphere2_Live = universal_index_AngleSphere2;
                    index_AngleSphere1_Live = universal_index_AngleSphere1;
                    positionAngleSphere1_Live = universal_positionAngleSphere1;
                }
                else if (typeScreen == 1)
                {
                    flagAngle_Play1 = universal_flagAngle;
                    positionAngleSphere2_Play1 = universal_positionAngleSphere2;
                    index_AngleSphere2_Play1 = universal_index_AngleSphere2;
                    index_AngleSphere1_Play1 = universal_index_AngleSphere1;
                    positionAngleSphere1_Play1 = universal_positionAngleSphere1;
                }
                else
                {
                    flagAngle_Play2 = universal_flagAngle;
                    positionAngleSphere2_Play2 = universal_positionAngleSphere2;
                    index_AngleSphere2_Play2 = universal_index_AngleSphere2;
                    index_AngleSphere1_Play2 = universal_index_AngleSphere1;
                    positionAngleSphere1_Play2 = universal_positionAngleSphere1;
                }

            }
            else
            {
                // Same steps as the universal branch, but it works on the privada joint list and
                // the unprefixed angle fields.
                if (bodyJoint_sphereList_privada == null) return;
                if (menu_selected_bone < 0) return;

                flagAngle = true;
                positionAngleSphere2 = bodyJoint_sphereList_privada.GetPositionSphere(menu_selected_bone);
                index_AngleSphere2 = menu_selected_bone;
                index_AngleSphere1 = GetConnectedSphere(index_AngleSphere2);
                positionAngleSphere1 = bodyJoint_sphereList_privada.GetPositionSphere(index_AngleSphere1);

                // The same swap for indices 0, 1 and 3 as in the universal branch.
                if (index_AngleSphere2 == 3 || index_AngleSphere2 == 1 || index_AngleSphere2 == 0)
                {
                    int num = index_AngleSphere2;
                    Vector3 vec = positionAngleSphere2;

                    index_AngleSphere2 = index_AngleSphere1;
                    positionAngleSphere2 = positionAngleSphere1;

                    index_AngleSphere1 = num;
                    positionAngleSphere1 = vec;

                }

                bodyJoint_sphereList_privada.MenuShowAxis_Click(index_AngleSphere1);


                if (typeScreen == 0)
                {
                    flagAngle_Live = flagAngle;
                    positionAngleSphere2_Live = positionAngleSphere2;
                    index_AngleSphere2_Live = index_AngleSphere2;
                    index_AngleSphere1_Live = index_AngleSphere1;
                    positionAngleSphere1_Live = positionAngleSphere1;
                }
                else if (typeScreen == 1)
                {
                    flagAngle_Play1 = flagAngle;
                    positionAngleSphere2_Play1 = positionAngleSphere2;
                    index_AngleSphere2_Play1 = index_AngleSphere2;
                    index_AngleSphere1_Play1 = index_AngleSphere1;
                    positionAngleSphere1_Play1 = positionAngleSphere1;
                }
                else
                {
                    flagAngle_Play2 = flagAngle;
                    positionAngleSphere2_Play2 = positionAngleSphere2;
                    index_AngleSphere2_Play2 = index_AngleSphere2;
                    index_AngleSphere1_Play2 = index_AngleSphere1;
                    positionAngleSphere1_Play2 = positionAngleSphere1;
                }



            }
        }



        /// <summary>
        /// Same name rules as MenuTraking. The parsed index goes into selected_sphere, so the
        /// handler takes its pair-selection path unless the parsed value is -1.
        /// </summary>
        public void MenuCompare(string joint)
        {
            selected_sphere = (int)Enum.Parse(typeof(JointsNumber), joint);
            MenuCompare_Click(null, null);
        }

        /// <summary>
        /// Has two ways of adding to list_CompareBoneInfo: a whole bone at once, or a pair of
        /// joints picked one after the other.
        /// </summary>
        private void MenuCompare_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (universalCamera)
                {

                    // Returning here also skips the per-screen copy further down.
                    if (bodyJoint_sphereList_univarsal == null) return;

                    // Bone mode: when a bone is selected but no sphere is, the bone is added
                    // immediately as the pair (connected joint, bone joint) with their current
                    // positions.
                    if (menu_selected_bone > -1 && selected_sphere == -1)
                    {
                        int parentSphere = GetConnectedSphere(menu_selected_bone);
                        CompareBoneInfo temp = new CompareBoneInfo(bodyJoint_sphereList_univarsal.GetPositionSphere(parentSphere), bodyJoint_sphereList_univarsal.GetPositionSphere(menu_selected_bone), parentSphere, menu_selected_bone);
                        list_CompareBoneInfo.Add(temp);
                    }
                    else
                    {
                        // Third click: if a pair is already complete, it is added to the list and
                        // the selection is reset. The code then falls through to the first-click
                        // branch with the new sphere. Trace: click A gives (A,-1), click B gives
                        // (A,B), click C adds (A,B) and leaves (C,-1). A pair is therefore stored
                        // only when the next selection starts.
                        if (universal_index_SelectSphere1 != -1 && universal_index_SelectSphere2 != -1)
                        {
                            CompareBoneInfo temp = new CompareBoneInfo(universal_positionSelectSphere1, universal_positionSelectSphere2, universal_index_SelectSphere1, universal_index_SelectSphere2);
                            list_CompareBoneInfo.Add(temp);
                            universal_flagSelectCompare = false;
                            universal_flagSelectComparePoint = false;
                            universal_index_SelectSphere1 = -1;
                            universal_index_SelectSphere2 = -1;
                        }

                        // First click: stores the point and sets flagSelectComparePoint, which
                        // marks that one end has been chosen.
                        if (universal_index_SelectSphere1 == -1)
                        {
                            universal_positionSelectSphere1 = bodyJoint_sphereList_univarsal.GetPositionSphere(selected_sphere);
                            universal_index_SelectSphere1 = selected_sphere;
                            universal_flagSelectCompare = false;
                            universal_flagSelectComparePoint = true;
                        }
                        else if (universal_index_SelectSphere2 == -1)
                        {
                            // Second click: the position of the first point is read again so that
                            // both ends come from the same moment, and flagSelectCompare marks the
                            // pair as complete.
                            universal_positionSelectSphere1 = bodyJoint_sphereList_univarsal.GetPositionSphere(universal_index_SelectSphere1);
                            universal_positionSelectSphere2 = bodyJoint_sphereList_univarsal.GetPositionSphere(selected_sphere);
                            universal_index_SelectSphere2 = selected_sphere;
                            universal_flagSelectCompare = true;
                            universal_flagSelectComparePoint = false;
                        }
                    }
                    // Publishes the selection state to the screen chosen by typeScreen; any value
                    // other than 0 or 1 selects Play2.
                    if (typeScreen == 0)
                    {
                        flagSelectCompare_Live = universal_flagSelectCompare;
                        flagSelectComparePoint_Live = universal_flagSelectComparePoint;
                        index_SelectSphere1_Live = universal_index_SelectSphere1;
                        index_SelectSphere2_Live = universal_index_SelectSphere2;
                        positionSelectSphere1_Live = universal_positionSelectSphere1;
                        positionSelectSphere2_Live = universal_positionSelectSphere2;
                        list_CompareBoneInfo_Live = list_CompareBoneInfo;
                    }
                    else if (typeScreen == 1)
                    {
                        flagSelectCompare_Play1 = universal_flagSelectCompare;
                        flagSelectComparePoint_Play1 = universal_flagSelectComparePoint;
                        index_SelectSphere1_Play1 = universal_index_SelectSphere1;
                        index_SelectSphere2_Play1 = universal_index_SelectSphere2;
                        positionSelectSphere1_Play1 = universal_positionSelectSphere1;
                        positionSelectSphere2_Play1 = universal_positionSelectSphere2;
                        list_CompareBoneInfo_Play1 = list_CompareBoneInfo;
                    }
                    else
                    {
                        flagSelectCompare_Play2 = universal_flagSelectCompare;
                        flagSelectComparePoint_Play2 = universal_flagSelectComparePoint;
                        index_SelectSphere1_Play2 = universal_index_SelectSphere1;
                        index_SelectSphere2_Play2 = universal_index_SelectSphere2;
                        positionSelectSphere1_Play2 = universal_positionSelectSphere1;
                        positionSelectSphere2_Play2 = universal_positionSelectSphere2;
                        list_CompareBoneInfo_Play2 = list_CompareBoneInfo;
                    }
                }
                else
                {

                    // Same logic as the universal branch, but it uses the privada joint list and
                    // the unprefixed selection fields.
                    if (bodyJoint_sphereList_privada == null) return;
                    if (menu_selected_bone > -1 && selected_sphere == -1)
                    {
                        int parentSphere = GetConnectedSphere(menu_selected_bone);
                        CompareBoneInfo temp = new CompareBoneInfo(bodyJoint_sphereList_privada.GetPositionSphere(parentSphere), bodyJoint_sphereList_privada.GetPositionSphere(menu_selected_bone), parentSphere, menu_selected_bone);
                        list_CompareBoneInfo.Add(temp);
                    }
                    else
                    {
                        // Commits a completed pair before starting a new one, as in the universal
                        // branch.
                        if (index_SelectSphere1 != -1 && index_SelectSphere2 != -1)
                        {
                            CompareBoneInfo temp = new CompareBoneInfo(positionSelectSphere1, positionSelectSphere2, index_SelectSphere1, index_SelectSphere2);
                            list_CompareBoneInfo.Add(temp);
                            flagSelectCompare = false;
                            flagSelectComparePoint = false;
                            index_SelectSphere1 = -1;
                            index_SelectSphere2 = -1;
                        }

                        if (index_SelectSphere1 == -1)
                        {
                            positionSelectSphere1 = bodyJoint_sphereList_privada.GetPositionSphere(selected_sphere);
                            index_SelectSphere1 = selected_sphere;
                            flagSelectCompare = false;
                            flagSelectComparePoint = true;
                        }
                        else if (index_SelectSphere2 == -1)
                        {
                            positionSelectSphere1 = bodyJoint_sphereList_privada.GetPositionSphere(index_SelectSphere1);
                            positionSelectSphere2 = bodyJoint_sphereList_privada.GetPositionSphere(selected_sphere);
                            index_SelectSphere2 = selected_sphere;
                            flagSelectCompare = true;
                            flagSelectComparePoint = false;
                        }
                    }
                    // Publishes the privada selection state to the screen chosen by typeScreen.
                    if (typeScreen == 0)
                    {
                        flagSelectCompare_Live = flagSelectCompare;
                        flagSelectComparePoint_Live = flagSelectComparePoint;
                        index_SelectSphere1_Live = index_SelectSphere1;
                        index_SelectSphere2_Live = index_SelectSphere2;
                        positionSelectSphere1_Live = positionSelectSphere1;
                        positionSelectSphere2_Live = positionSelectSphere2;
                        list_CompareBoneInfo_Live = list_CompareBoneInfo;
                    }
                    else if (typeScreen == 1)
                    {
                        flagSelectCompare_Play1 = flagSelectCompare;
                        flagSelectComparePoint_Play1 = flagSelectComparePoint;
                        index_SelectSphere1_Play1 = index_SelectSphere1;
                        index_SelectSphere2_Play1 = index_SelectSphere2;
                        positionSelectSphere1_Play1 = positionSelectSphere1;
                        positionSelectSphere2_Play1 = positionSelectSphere2;
                        list_CompareBoneInfo_Play1 = list_CompareBoneInfo;
                    }
                    else
                    {
                        flagSelectCompare_Play2 = flagSelectCompare;
                        flagSelectComparePoint_Play2 = flagSelectComparePoint;
                        index_SelectSphere1_Play2 = index_SelectSphere1;
                        index_SelectSphere2_Play2 = index_SelectSphere2;
                        positionSelectSphere1_Play2 = positionSelectSphere1;
                        positionSelectSphere2_Play2 = positionSelectSphere2;
                        list_CompareBoneInfo_Play2 = list_CompareBoneInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from either branch are logged at debug level. Fields already changed
                // before the failure keep their new values.
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace.ToString(), LogOut.LogLevel.Debug);
            }
        }


    }
}
