/*
 * Holds the 3D view state for three data sources: live, playback 1 and playback 2. Each source has
 * its own static sphere lists, selection flags and indices, trackers and measure control. An
 * instance points its working fields at one source, chosen from its screen number, the play state
 * of each view and the link mode. Incoming frames reach the static fields through
 * Change_3DJointValues under Fusion_Lock. Detected marker lines become floor-corrected marker
 * sphere positions. The reset methods return a playback source to an empty state, and
 * AssingMeasure_Play2 applies a saved measurement setup to playback 2 once its body spheres exist.
 */
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRABEVEL
{
    partial class OpenTK_Body
    {
        #region Public_method
        /// <summary>
        /// Applies a stored measurement setup to the second playback view on a new STA thread,
        /// because playback 2's body sphere list may not exist yet. The calling thread does not
        /// wait. It goes straight on to load the measure control, so the control can appear before
        /// any joints are selected. Joint names in the item must match JointsNumber member names
        /// exactly, because Enum.Parse turns each name into a sphere index.
        /// </summary>
        public static void AssingMeasure_Play2(MeasureItem measureItem, string specialName = "")
        {
            System.Threading.Thread t = new System.Threading.Thread(delegate () //_play
            {
                // Polls every 10 ms until playback 2 has a sphere list with at least 25 entries,
                // or until view 2 leaves PLAY. A list with 24 or fewer spheres keeps the loop
                // waiting.
                while ((bodyJoint_sphereList_Play2 == null || bodyJoint_sphereList_Play2.Count < 25) && WorkSpace.state_view2 == WorkSpace.State.PLAY)
                {
                    System.Threading.Thread.Sleep(10);
                }
                // If view 2 stopped playing during the wait, nothing is applied. This also covers
                // a list that never reached 25 spheres.
                if (WorkSpace.state_view2 != WorkSpace.State.PLAY)
                {
                    return;
                }
                // The compare selection is rebuilt only when the item names compare joints. An
                // empty list leaves the current compare selection as it was.
                if (measureItem.CompareJoints.Count != 0)
                {
                    // Both indices and both mode flags are cleared first, so a previous pair does
                    // not survive when the item now names a single joint.
                    index_SelectSphere1_Play2 = -1;
                    index_SelectSphere2_Play2 = -1;
                    flagSelectCompare_Play2 = false;
                    flagSelectComparePoint_Play2 = false;
                    // Two or more names select a pair, and names after the second are ignored.
                    // Example: with names A and B, index 1 gets A's JointsNumber value, index 2
                    // gets B's, and flagSelectComparePoint_Play2 stays false.
                    if (measureItem.CompareJoints.Count >= 2)
                    {
                        flagSelectCompare_Play2 = true;
                        index_SelectSphere1_Play2 = (int)Enum.Parse(typeof(OpenTK_Body.JointsNumber), measureItem.CompareJoints[0]);
                        index_SelectSphere2_Play2 = (int)Enum.Parse(typeof(OpenTK_Body.JointsNumber), measureItem.CompareJoints[1]);
                        // The positions of the chosen spheres are read from the list the wait loop
                        // found, when it is still there.
                        if (bodyJoint_sphereList_Play2 != null)
                        {
                            positionSelectSphere1_Play2 = bodyJoint_sphereList_Play2.GetPositionSphere(index_SelectSphere1_Play2);
                            positionSelectSphere2_Play2 = bodyJoint_sphereList_Play2.GetPositionSphere(index_SelectSphere2_Play2);
                        }
                    }
                    else if (measureItem.CompareJoints.Count >= 1)
                    {
                        // Exactly one name selects a single point instead of a pair, so the second
                        // index stays at -1.
                        flagSelectComparePoint_Play2 = true;
                        index_SelectSphere1_Play2 = (int)Enum.Parse(typeof(OpenTK_Body.JointsNumber), measureItem.CompareJoints[0]);
                        if (bodyJoint_sphereList_Play2 != null)
                        {
                            positionSelectSphere1_Play2 = bodyJoint_sphereList_Play2.GetPositionSphere(index_SelectSphere1_Play2);
                        }
                    }
                }
                // Select joints replace the current selection. The clear runs first, then only the
                // first three names are selected, so a fourth or later name is ignored.
                if (measureItem.SelectJoints.Count > 0)
                {
                    if (bodyJoint_sphereList_Play2 != null)
                    {
                        // Reset3DValuesPlay2 sets this list to null, and this code runs on its own
                        // thread, so each step checks the list again before using it.
                        bodyJoint_sphereList_Play2.MenuClear_Click();
                    }
                    if (bodyJoint_sphereList_Play2 != null)
                    {
                        for (int i = 0; i < measureItem.SelectJoints.Count && i < 3; i++) //maximo 3
                        {
                            if (bodyJoint_sphereList_Play2 != null)
                            {
                                bodyJoint_sphereList_Play2.MenuSelect_Click((int)Enum.Parse(typeof(OpenTK_Body.JointsNumber), measureItem.SelectJoints[i]));
                            }
                        }
                    }
                }
                // Tracking is rebuilt from scratch. The sphere list's tracking marks and the
                // myTraking_Play2 object are both cleared before each named joint is passed to
                // changeTraking.
                if (measureItem.TrakingJoints.Count > 0)
                {
                    if (bodyJoint_sphereList_Play2 != null)
                    {
                        bodyJoint_sphereList_Play2.ClearTraking();
                    }
                    if (myTraking_Play2 != null)
                    {
                        myTraking_Play2.Clean();
                    }
                    // Every tracking name is used; unlike select joints, there is no limit of
                    // three.
                    for (int i = 0; i < measureItem.TrakingJoints.Count; i++)
                    {
                        if (bodyJoint_sphereList_Play2 != null)
                        {
                            bodyJoint_sphereList_Play2.changeTraking((int)Enum.Parse(typeof(OpenTK_Body.JointsNumber), measureItem.TrakingJoints[i]));
                        }
                    }
                }
                // Plane angles are rebuilt when any of the three plane lists has entries. At the
                // same time the two-sphere angle selection is cleared (flag false, both indices
                // -1), and so are all earlier plane-angle marks.
                if (measureItem.FrontPlaneAngle.Count > 0 || measureItem.HorizontalPlaneAngle.Count > 0 || measureItem.SagittalPlaneAngle.Count > 0)
                {
                    flagAngle_Play2 = false;
                    index_AngleSphere1_Play2 = -1;
                    index_AngleSphere2_Play2 = -1;
                    if (bodyJoint_sphereList_Play2 != null)
                    {
                        bodyJoint_sphereList_Play2.ClearBasicPlaneAngels();
                    }
                    // Each named joint is marked for its plane. A joint named in more than one
                    // list is marked in each of those planes.
                    for (int i = 0; i < measureItem.FrontPlaneAngle.Count; i++)
                    {
                        int joint = (int)Enum.Parse(typeof(OpenTK_Body.JointsNumber), measureItem.FrontPlaneAngle[i]);
                        bodyJoint_sphereList_Play2.Set_IsFrontBasicPlane(joint, true);
                    }
                    for (int i = 0; i < measureItem.HorizontalPlaneAngle.Count; i++)
                    {
                        int joint = (int)Enum.Parse(typeof(OpenTK_Body.JointsNumber), measureItem.HorizontalPlaneAngle[i]);
                        bodyJoint_sphereList_Play2.Set_IsHorizontalBasicPlane(joint, true);
                    }
                    for (int i = 0; i < measureItem.SagittalPlaneAngle.Count; i++)
                    {
                        int joint = (int)Enum.Parse(typeof(OpenTK_Body.JointsNumber), measureItem.SagittalPlaneAngle[i]);
                        bodyJoint_sphereList_Play2.Set_IsSagittalBasicPlane(joint, true);
                    }
                }
            });
            // SetApartmentState only takes effect before Start, so this order is required.
            t.SetApartmentState(System.Threading.ApartmentState.STA);
            t.Start();
            // Runs right after Start without waiting for the thread, passing view number 2 and the
            // second playback file name.
            DRABEVEL.Measure.MeasureHelper.Charge_MeasureControl(measureItem.MeasureControl, WorkSpace.playFileName2, 2, specialName, true, false);
        }

        /// <summary>
        /// Returns a marker copy of one source's sphere list: 0 is live, 1 is playback 1, 2 is
        /// playback 2, and any other number returns null. The chosen source list must exist, since
        /// GetCopyMarker is called on it directly.
        /// </summary>
        public static SpheresList GetCopyOfMarkerSpheresList(byte numScreen)
        {
            SpheresList s = null;
            switch (numScreen)
            {
                case 0:
                    s = marker_sphereList_Live.GetCopyMarker();
                    break;
                case 1:
                    s = marker_sphereList_Play1.GetCopyMarker();
                    break;
                case 2:
                    s = marker_sphereList_Play2.GetCopyMarker();
                    break;
            }
            return s;
        }
        #endregion

        #region Corect_values
        /// <summary>
        /// Maps a screen to the source it should show: 0 live, 1 playback 1, 2 playback 2. A screen
        /// shows its own playback while its view is in PLAY and live data otherwise. When LinkModo
        /// is on and numLinkModo names the other view, it follows that other view instead. Example:
        /// screen 1 with LinkModo true, numLinkModo 2 and view 2 in PLAY gives 2, and with view 2
        /// stopped gives 0. Any screen number other than 1, including 0, takes the screen 2 branch.
        /// </summary>
        public static byte Get_TypeScreen(byte screen_number)
        {
            byte typeScreen;
            //0------> live
            //1------> play1
            //2------> play2
            if (screen_number == 1)
            {
                // Screen 1 follows view 2 only when linked to it; otherwise it follows its own
                // view 1.
                if (WorkSpace.numLinkModo == 2 && WorkSpace.LinkModo)
                {
                    if (WorkSpace.state_view2 != WorkSpace.State.PLAY)
                    {
                        typeScreen = 0; //live
                    }
                    else
                    {
                        typeScreen = 2; //play2
                    }
                }
                else
                {
                    if (WorkSpace.state_view1 != WorkSpace.State.PLAY)
                    {
                        typeScreen = 0; //live
                    }
                    else
                    {
                        typeScreen = 1; //play1
                    }
                }
            }
            else  //screen_number = 2
            {
                // Mirrors the screen 1 case: screen 2 follows view 1 only when linked to view 1.
                if (WorkSpace.numLinkModo == 1 && WorkSpace.LinkModo)
                {
                    if (WorkSpace.state_view1 != WorkSpace.State.PLAY)
                    {
                        typeScreen = 0; //live
                    }
                    else
                    {
                        typeScreen = 1; //play1
                    }
                }
                else
                {
                    if (WorkSpace.state_view2 != WorkSpace.State.PLAY)
                    {
                        typeScreen = 0; //live
                    }
                    else
                    {
                        typeScreen = 2; //play2
                    }
                }
            }
            return typeScreen;
        }


        /// <summary>
        /// Stores the source type for this instance's screen and points the working fields at that
        /// source. The bool and int fields are copied values, so this must run again after play
        /// state, link mode or the source's selections change for them to be current.
        /// </summary>
        public void ChargeCorrectValue()
        {
            typeScreen = Get_TypeScreen(screen_number);
            ChargeCorrectValue_ForScreenType(typeScreen);
        }

        /// <summary>
        /// Copies one source's state into the working fields this instance uses. Most values go
        /// into both a plain field and a universal_ field, and the body list goes into three, so
        /// both sets start equal. Bools and ints are copied by value. Sphere lists, trackers,
        /// list_CompareBoneInfo and the measure control are references to the same objects the
        /// source fields hold. A type outside 0 to 2 leaves every field unchanged.
        /// </summary>
        private void ChargeCorrectValue_ForScreenType(int type)
        {
            switch (type)
            {
                // The case values match the results of Get_TypeScreen.
                case 0:
                    //live
                    bodyJoint_sphereList = bodyJoint_sphereList_Live;
                    bodyJoint_sphereList_privada = bodyJoint_sphereList_Live;
                    bodyJoint_sphereList_univarsal = bodyJoint_sphereList_Live;

                    marker_sphereList_privada = marker_sphereList_Live;
                    marker_sphereList_univarsal = marker_sphereList_Live;

                    universal_flagSelectCompare = flagSelectCompare_Live;
                    flagSelectCompare = flagSelectCompare_Live;

                    flagSelectComparePoint = flagSelectComparePoint_Live;
                    universal_flagSelectComparePoint = flagSelectComparePoint_Live;

                    list_CompareBoneInfo = list_CompareBoneInfo_Live;

                    flagAngle = flagAngle_Live;
                    universal_flagAngle = flagAngle_Live;

                    positionSelectSphere1 = positionSelectSphere1_Live;
                    universal_positionSelectSphere1 = positionSelectSphere1_Live;
                    positionSelectSphere2 = positionSelectSphere2_Live;
                    universal_positionSelectSphere2 = positionSelectSphere2_Live;

                    positionAngleSphere1 = positionAngleSphere1_Live;
                    universal_positionAngleSphere1 = positionAngleSphere1_Live;
                    positionAngleSphere2 = positionAngleSphere2_Live;
                    universal_positionAngleSphere2 = positionAngleSphere2_Live;

                    index_SelectSphere1 = index_SelectSphere1_Live;
                    universal_index_SelectSphere1 = index_SelectSphere1_Live;
                    index_SelectSphere2 = index_SelectSphere2_Live;
                    universal_index_SelectSphere2 = index_SelectSphere2_Live;

                    index_AngleSphere1 = index_AngleSphere1_Live;
                    universal_index_AngleSphere1 = index_AngleSphere1_Live;
                    index_AngleSphere2 = index_AngleSphere2_Live;
                    universal_index_AngleSphere2 = index_AngleSphere2_Live;

                    flagSelectCompare_marker = flagSelectCompare_marker_Live;
                    universal_flagSelectCompare_marker = flagSelectCompare_marker_Live;

                    flagSelectComparePoint_marker = flagSelectComparePoint_marker_Live;
                    universal_flagSelectComparePoint_marker = flagSelectComparePoint_marker_Live;

                    positionSelectSphere1_marker = positionSelectSphere1_marker_Live;
                    universal_positionSelectSphere1_marker = positionSelectSphere1_marker_Live;
                    positionSelectSphere2_marker = positionSelectSphere2_marker_Live;
                    universal_positionSelectSphere2_marker = positionSelectSphere2_marker_Live;

                    index_SelectSphere1_marker = index_SelectSphere1_marker_Live;
                    universal_index_SelectSphere1_marker = index_SelectSphere1_marker_Live;
                    index_SelectSphere2_marker = index_SelectSphere2_marker_Live;
                    universal_index_SelectSphere2_marker = index_SelectSphere2_marker_Live;

                    myTraking = myTraking_Live;
                    myTraking_private = myTraking_Live;
                    myTraking_universal = myTraking_Live;

                    myTrakingMarker = myTrakingMarker_Live;
                    myTrakingMarker_private = myTrakingMarker_Live;
                    myTrakingMarker_universal = myTrakingMarker_Live;

                    // Picks the live source's measure control, which is null when Reset or other
                    // code has cleared it.
                    measureControl = DRABEVEL.Measure.MeasureHelper.measureControlLive;

                    break;
                case 1:
                    //play1
                    bodyJoint_sphereList = bodyJoint_sphereList_Play1;
                    bodyJoint_sphereList_privada = bodyJoint_sphereList_Play1;
                    bodyJoint_sphereList_univarsal = bodyJoint_sphereList_Play1;

                    marker_sphereList_privada = marker_sphereList_Play1;
                    marker_sphereList_univarsal = marker_sphereList_Play1;

                    universal_flagSelectCompare = flagSelectCompare_Play1;
                    flagSelectCompare = flagSelectCompare_Play1;

                    flagSelectComparePoint = flagSelectComparePoint_Play1;
                    universal_flagSelectComparePoint = flagSelectComparePoint_Play1;

                    list_CompareBoneInfo = list_CompareBoneInfo_Play1;

                    flagAngle = flagAngle_Play1;
                    universal_flagAngle = flagAngle_Play1;

                    positionSelectSphere1 = positionSelectSphere1_Play1;
                    universal_positionSelectSphere1 = positionSelectSphere1_Play1;
                    positionSelectSphere2 = positionSelectSphere2_Play1;
                    universal_positionSelectSphere2 = positionSelectSphere2_Play1;

                    positionAngleSphere1 = positionAngleSphere1_Play1;
                    universal_positionAngleSphere1 = positionAngleSphere1_Play1;
                    positionAngleSphere2 = positionAngleSphere2_Play1;
                    universal_positionAngleSphere2 = positionAngleSphere2_Play1;

                    index_SelectSphere1 = index_SelectSphere1_Play1;
                    universal_index_SelectSphere1 = index_SelectSphere1_Play1;
                    index_SelectSphere2 = index_SelectSphere2_Play1;
                    universal_index_SelectSphere2 = index_SelectSphere2_Play1;

                    index_AngleSphere1 = index_AngleSphere1_Play1;
                    universal_index_AngleSphere1 = index_AngleSphere1_Play1;
                    index_AngleSphere2 = index_AngleSphere2_Play1;
                    universal_index_AngleSphere2 = index_AngleSphere2_Play1;

                    flagSelectCompare_marker = flagSelectCompare_marker_Play1;
                    universal_flagSelectCompare_marker = flagSelectCompare_marker_Play1;

                    flagSelectComparePoint_marker = flagSelectComparePoint_marker_Play1;
                    universal_flagSelectComparePoint_marker = flagSelectComparePoint_marker_Play1;

                    positionSelectSphere1_marker = positionSelectSphere1_marker_Play1;
                    universal_positionSelectSphere1_marker = positionSelectSphere1_marker_Play1;
                    positionSelectSphere2_marker = positionSelectSphere2_marker_Play1;
                    universal_positionSelectSphere2_marker = positionSelectSphere2_marker_Play1;

                    index_SelectSphere1_marker = index_SelectSphere1_marker_Play1;
                    universal_index_SelectSphere1_marker = index_SelectSphere1_marker_Play1;
                    index_SelectSphere2_marker = index_SelectSphere2_marker_Play1;
                    universal_index_SelectSphere2_marker = index_SelectSphere2_marker_Play1;

                    myTraking = myTraking_Play1;
                    myTraking_private = myTraking_Play1;
                    myTraking_universal = myTraking_Play1;

                    myTrakingMarker = myTrakingMarker_Play1;
                    myTrakingMarker_private = myTrakingMarker_Play1;
                    myTrakingMarker_universal = myTrakingMarker_Play1;

                    // Picks the measure control of playback 1, which may be null after
                    // Reset3DValuesPlay1.
                    measureControl = DRABEVEL.Measure.MeasureHelper.measureControlPlay1;
                    break;
                case 2:
                    //play2
                    bodyJoint_sphereList = bodyJoint_sphereList_Play2;
                    bodyJoint_sphereList_privada = bodyJoint_sphereList_Play2;
                    bodyJoint_sphereList_univarsal = bodyJoint_sphereList_Play2;

                    marker_sphereList_privada = marker_sphereList_Play2;
                    marker_sphereList_univarsal = marker_sphereList_Play2;

                    universal_flagSelectCompare = flagSelectCompare_Play2;
                    flagSelectCompare = flagSelectCompare_Play2;

                    flagSelectComparePoint = flagSelectComparePoint_Play2;
                    universal_flagSelectComparePoint = flagSelectComparePoint_Play2;

                    list_CompareBoneInfo = list_CompareBoneInfo_Play2;

                    flagAngle = flagAngle_Play2;
                    universal_flagAngle = flagAngle_Play2;

                    positionSelectSphere1 = positionSelectSphere1_Play2;
                    universal_positionSelectSphere1 = positionSelectSphere1_Play2;
                    positionSelectSphere2 = positionSelectSphere2_Play2;
                    universal_positionSelectSphere2 = positionSelectSphere2_Play2;

                    positionAngleSphere1 = positionAngleSphere1_Play2;
                    universal_positionAngleSphere1 = positionAngleSphere1_Play2;
                    positionAngleSphere2 = positionAngleSphere2_Play2;
                    universal_positionAngleSphere2 = positionAngleSphere2_Play2;

                    index_SelectSphere1 = index_SelectSphere1_Play2;
                    universal_index_SelectSphere1 = index_SelectSphere1_Play2;
                    index_SelectSphere2 = index_SelectSphere2_Play2;
                    universal_index_SelectSphere2 = index_SelectSphere2_Play2;

                    index_AngleSphere1 = index_AngleSphere1_Play2;
                    universal_index_AngleSphere1 = index_AngleSphere1_Play2;
                    index_AngleSphere2 = index_AngleSphere2_Play2;
                    universal_index_AngleSphere2 = index_AngleSphere2_Play2;

                    flagSelectCompare_marker = flagSelectCompare_marker_Play2;
                    universal_flagSelectCompare_marker = flagSelectCompare_marker_Play2;

                    flagSelectComparePoint_marker = flagSelectComparePoint_marker_Play2;
                    universal_flagSelectComparePoint_marker = flagSelectComparePoint_marker_Play2;

                    positionSelectSphere1_marker = positionSelectSphere1_marker_Play2;
                    universal_positionSelectSphere1_marker = positionSelectSphere1_marker_Play2;
                    positionSelectSphere2_marker = positionSelectSphere2_marker_Play2;
                    universal_positionSelectSphere2_marker = positionSelectSphere2_marker_Play2;

                    index_SelectSphere1_marker = index_SelectSphere1_marker_Play2;
                    universal_index_SelectSphere1_marker = index_SelectSphere1_marker_Play2;
                    index_SelectSphere2_marker = index_SelectSphere2_marker_Play2;
                    universal_index_SelectSphere2_marker = index_SelectSphere2_marker_Play2;

                    myTraking = myTraking_Play2;
                    myTraking_private = myTraking_Play2;
                    myTraking_universal = myTraking_Play2;

                    myTrakingMarker = myTrakingMarker_Play2;
                    myTrakingMarker_private = myTrakingMarker_Play2;
                    myTrakingMarker_universal = myTrakingMarker_Play2;

                    // Picks the measure control of playback 2, which may be null after
                    // Reset3DValuesPlay2.
                    measureControl = DRABEVEL.Measure.MeasureHelper.measureControlPlay2;

                    break;
            }
        }
        #endregion

        #region Reset
        /// <summary>
        /// Returns playback 1 to an empty state. It removes the body sphere list, builds a new
        /// marker list, turns all selection flags off, sets every index to -1, cleans or creates
        /// the trackers, clears the compare bone info and closes the measure control window. Any
        /// exception ends the reset silently, so steps after the failing one are skipped.
        /// </summary>
        public static void Reset3DValuesPlay1()
        {
            try
            {
                bodyJoint_sphereList_Play1 = null;
                // The marker list is replaced rather than emptied. Working fields that copied the
                // old reference keep pointing at it until ChargeCorrectValue runs again.
                marker_sphereList_Play1 = new SpheresList(SpheresList.TypeOfSpheresList.Marker);

                flagSelectCompare_Play1 = false;
                flagSelectComparePoint_Play1 = false;
                flagAngle_Play1 = false;

                index_SelectSphere1_Play1 = -1;
                index_SelectSphere2_Play1 = -1;
                index_AngleSphere1_Play1 = -1;
                index_AngleSphere2_Play1 = -1;

                flagSelectCompare_marker_Play1 = false;
                flagSelectComparePoint_marker_Play1 = false;
                index_SelectSphere1_marker_Play1 = -1;
                index_SelectSphere2_marker_Play1 = -1;

                // An existing tracker is cleaned rather than replaced, so any working field that
                // already holds it keeps the same object. A new one is made only when none exists
                // yet.
                if (myTraking_Play1 != null)
                {
                    myTraking_Play1.Clean();
                }
                else
                {
                    myTraking_Play1 = new Traking((byte)1, Traking.TypeTraking.BODY, MainWindow.joinColor_Play1, MainWindow.joinColor_Play1, 25);//inicia myTraking_Play1
                }
                if (myTrakingMarker_Play1 != null)
                {
                    myTrakingMarker_Play1.Clean();
                }
                else
                {
                    myTrakingMarker_Play1 = new Traking((byte)1, Traking.TypeTraking.MARKER, MainWindow.marker_sphereColor_Play1, MainWindow.marker_sphereColor_Play1, 25);//inicia myTrakingMarker_Play1
                }

                // list_CompareBoneInfo_Play1 must already exist. If it is null, the call throws
                // and the empty catch skips the window close below.
                list_CompareBoneInfo_Play1.Clear();

                // The window is closed through its own Dispatcher, since a WPF Window can only be
                // used from the thread that owns it. Invoke blocks until Close has run. The
                // control must be a System.Windows.Window; a failed cast ends in the empty catch.
                if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                {
                    ((System.Windows.Window)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        ((System.Windows.Window)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).Close();
                    }));
                    // Polls every 10 ms until the field becomes null. This method does not clear
                    // it before this point, so the wait ends only when other code clears it.
                    while (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                }
                // Clears the reference in every case, including when no control was open.
                DRABEVEL.Measure.MeasureHelper.measureControlPlay1 = null;
            }
            catch
            {
            }

        }

        /// <summary>
        /// Runs the same reset for playback 2. Unlike the playback 1 version, it does not wait
        /// after Close for other code to clear measureControlPlay2. It sets the field to null
        /// itself as soon as Invoke returns.
        /// </summary>
        public static void Reset3DValuesPlay2()
        {
            try
            {
                // With this list null, the wait loop in AssingMeasure_Play2 keeps polling until a
                // new list with 25 spheres appears or view 2 stops playing.
                bodyJoint_sphereList_Play2 = null;
                // As in the playback 1 reset, this is a new object, so working fields keep the old
                // list until ChargeCorrectValue runs again.
                marker_sphereList_Play2 = new SpheresList(SpheresList.TypeOfSpheresList.Marker);

                flagSelectCompare_Play2 = false;
                flagSelectComparePoint_Play2 = false;
                flagAngle_Play2 = false;

                index_SelectSphere1_Play2 = -1;
                index_SelectSphere2_Play2 = -1;
                index_AngleSphere1_Play2 = -1;
                index_AngleSphere2_Play2 = -1;

                flagSelectCompare_marker_Play2 = false;
                flagSelectComparePoint_marker_Play2 = false;
                index_SelectSphere1_marker_Play2 = -1;
                index_SelectSphere2_marker_Play2 = -1;

                // Cleans the existing tracker so references to it stay valid, and builds one only
                // on first use.
                if (myTraking_Play2 != null)
                {
                    myTraking_Play2.Clean();
                }
                else
                {
                    myTraking_Play2 = new Traking((byte)2, Traking.TypeTraking.BODY, MainWindow.joinColor_Play2, MainWindow.joinColor_Play2, 25);//inicia myTraking_Play2
                }

                if (myTrakingMarker_Play2 != null)
                {
                    myTrakingMarker_Play2.Clean();
                }
                else
                {
                    myTrakingMarker_Play2 = new Traking((byte)2, Traking.TypeTraking.MARKER, MainWindow.marker_sphereColor_Play2, MainWindow.marker_sphereColor_Play2, 25);//inicia myTrakingMarker_Play2
                }

                // Must be non-null; otherwise the exception skips the window close that follows.
                list_CompareBoneInfo_Play2.Clear();


                if (DRABEVEL.Measure.MeasureHelper.measureControlPlay2 != null)
                {
                    ((System.Windows.Window)DRABEVEL.Measure.MeasureHelper.measureControlPlay2).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        ((System.Windows.Window)DRABEVEL.Measure.MeasureHelper.measureControlPlay2).Close();
                    }));
                }
                DRABEVEL.Measure.MeasureHelper.measureControlPlay2 = null;
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Obtiene el cuerpo activo en la visualización en 3D, tanto en reproduccion en vivo.
        /// </summary>
        public static short ActiveBody_play1
        {
            // Returns the value stored for playback 1 by Change_3DJointValues.
            get { return activeBody_play1; }
        }

        /// <summary>
        /// Index of the active body last stored for playback 2 by Change_3DJointValues.
        /// </summary>
        public static short ActiveBody_play2
        {
            get { return activeBody_play2; }
        }

        /// <summary>
        /// Stores the latest frame data for one source under Fusion_Lock: numPlayer 1 goes to
        /// playback 1, 2 to playback 2, and any other value, including 0, to live. The outer joint
        /// list is copied into a new list, so later adds or removes on the caller's list do not
        /// change the stored one. The joint dictionaries, hand state lists and marker info are
        /// stored as the same objects the caller passed. A null listOfjoints throws inside the lock
        /// after the new empty list has already replaced the old one. The lock statement still
        /// releases Fusion_Lock.
        /// </summary>
        public static void Change_3DJointValues(byte numPlayer, Vector4 floorClipPlane, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, List<HandState> listHandLeftState, List<HandState> listHandRightState, short activeBody,HpgHough markerInfo)
        {
            lock (Fusion_Lock)
            {
                if (numPlayer == 1)
                {
                    listOfjoints_play1 = new List<IReadOnlyDictionary<JointType, Joint>>();
                    foreach (var item in listOfjoints)
                    {
                        listOfjoints_play1.Add(item);
                    }
                    listHandLeftState_play1 = listHandLeftState;
                    listHandRightState_play1 = listHandRightState;
                    activeBody_play1 = activeBody;
                    floorClipPlane_play1 = floorClipPlane;
                    markerInfo_play1 = markerInfo;
                }
                else if (numPlayer == 2)
                {
                    listOfjoints_play2 = new List<IReadOnlyDictionary<JointType, Joint>>();
                    foreach (var item in listOfjoints)
                    {
                        listOfjoints_play2.Add(item);
                    }
                    listHandLeftState_play2 = listHandLeftState;
                    listHandRightState_play2 = listHandRightState;
                    activeBody_play2 = activeBody;
                    floorClipPlane_play2 = floorClipPlane;
                    markerInfo_play2 = markerInfo;
                }
                else
                {
                    listOfjoints_live = new List<IReadOnlyDictionary<JointType, Joint>>();
                    foreach (var item in listOfjoints)
                    {
                        listOfjoints_live.Add(item);
                    }
                    listHandLeftState_live = listHandLeftState;
                    listHandRightState_live = listHandRightState;
                    activeBody_live = activeBody;
                    floorClipPlane_live = floorClipPlane;
                    markerInfo_live = markerInfo;
                }
            }
            
        }

        /// <summary>
        /// Turns one marker point into a CameraSpacePoint after floor-angle correction. The fixed
        /// Special_FloorPlane wins when Special_CameraAngle_Correct is set. Otherwise the frame's
        /// floorClipPlane is used when CameraAngle_Correct is set. With both flags off, the point
        /// passes through unchanged apart from the cast to float.
        /// </summary>
        private static CameraSpacePoint RecalculateMarkerPosition(HpgPoint point, Vector4 floorClipPlane)
        {
            

            CameraSpacePoint AUX_joints;

            OpenTK.Vector3 cp0 = new OpenTK.Vector3((float)point.X,
            (float)point.Y, (float)point.Z);

            if (MainWindow.Special_CameraAngle_Correct)
            {
                cp0 = _3D_geometric.AngleCorrect_Floor(cp0, MainWindow.Special_FloorPlane);
            }
            else if (MainWindow.CameraAngle_Correct)
            {
                cp0 = _3D_geometric.AngleCorrect_Floor(cp0, floorClipPlane);
            }
            // Setting all three fields makes the struct definitely assigned, so it can be returned
            // without a constructor call.
            AUX_joints.X = cp0.X;
            AUX_joints.Y = cp0.Y;
            AUX_joints.Z = cp0.Z;


            return AUX_joints;
        }

        /// <summary>
        /// Feeds one frame of detected marker lines into a source's marker sphere list. It then
        /// pushes the updated list to that source's measure control when that control is of marker
        /// type. numPlayer 0 is live and 1 is playback 1. Any other value uses the playback 2 list
        /// and colors, but only exactly 2 also updates the playback 2 control. Example: numPlayer 3
        /// changes the playback 2 spheres and updates no control.
        /// </summary>
        public static void Charge_NewMarkerValues(byte numPlayer, Vector4 floorClipPlane, HpgHough markerInfo)
        {
            // Both the corrected and the raw coordinates are scaled by 10 before they reach the
            // sphere list. Example: a raw endpoint (0.1, 0.2, 1.5) with both correction flags off
            // gives (1, 2, 15) for both argument triples.
            int factorMulti = 10;
            CameraSpacePoint AUX_joints;
            CameraSpacePoint AUX_joints2;
            SpheresList marker_aux;
            System.Drawing.Color colorSphere;
            System.Drawing.Color colorCil;

            if (numPlayer == 0)
            {
                // The list is created on first use, so a null field never reaches the loop below.
                if (marker_sphereList_Live == null)
                {
                    marker_sphereList_Live = new SpheresList(SpheresList.TypeOfSpheresList.Marker);
                }
                marker_aux = marker_sphereList_Live;

                colorSphere = MainWindow.marker_sphereColor_Live;
                colorCil = MainWindow.marker_cylinderColor_Live;
            }
            else if (numPlayer == 1)
            {
                if (marker_sphereList_Play1 == null)
                {
                    marker_sphereList_Play1 = new SpheresList(SpheresList.TypeOfSpheresList.Marker);
                }
                marker_aux = marker_sphereList_Play1;

                colorSphere = MainWindow.marker_sphereColor_Play1;
                colorCil = MainWindow.marker_cylinderColor_Play1;
            }
            else // (numPlayer == 2)
            {
                if (marker_sphereList_Play2 == null)
                {
                    marker_sphereList_Play2 = new SpheresList(SpheresList.TypeOfSpheresList.Marker);
                }
                marker_aux = marker_sphereList_Play2;

                colorSphere = MainWindow.marker_sphereColor_Play2;
                colorCil = MainWindow.marker_cylinderColor_Play2;
            }

            int marker_sphreresCount = marker_aux.Count;

            // The selection color is set to red again on every frame.
            marker_aux.SelectColor = System.Drawing.Color.Red;

            // A null markerInfo skips the loop, but RefreshMarkerPosition below still runs on the
            // list as it stands.
            if (markerInfo != null)
                for (int i = 0; i < markerInfo.list_line3D.Count; i++)
                {
                    // Each 3D line adds its two endpoints, P1 then P2, and both go through the
                    // same floor correction.
                    AUX_joints = RecalculateMarkerPosition(markerInfo.list_line3D[i].P1, floorClipPlane);
                    AUX_joints2 = RecalculateMarkerPosition(markerInfo.list_line3D[i].P2, floorClipPlane);

                    // The corrected position is passed first and the uncorrected one second, each
                    // scaled by factorMulti.
                    marker_aux.CalculeteMoreCloseBeforePosition(AUX_joints.X * factorMulti,
                       AUX_joints.Y * factorMulti,
                       AUX_joints.Z * factorMulti,
                       (float)markerInfo.list_line3D[i].P1.X * factorMulti,
                       (float)markerInfo.list_line3D[i].P1.Y * factorMulti,
                       (float)markerInfo.list_line3D[i].P1.Z * factorMulti);
                    marker_aux.CalculeteMoreCloseBeforePosition(AUX_joints2.X * factorMulti,
                       AUX_joints2.Y * factorMulti,
                       AUX_joints2.Z * factorMulti,
                       (float)markerInfo.list_line3D[i].P2.X * factorMulti,
                       (float)markerInfo.list_line3D[i].P2.Y * factorMulti,
                       (float)markerInfo.list_line3D[i].P2.Z * factorMulti);
                }
            // Positions are refreshed with the source's sphere color and the shared
            // MainWindow.sphereMarkerRadio value.
            marker_aux.RefreshMarkerPosition(colorSphere, MainWindow.sphereMarkerRadio);

            // Only a control that exists and whose MeasureType is MARKER receives the list;
            // controls of any other type are left alone.
            if (numPlayer == (byte) 0)
            {
                if (DRABEVEL.Measure.MeasureHelper.measureControlLive != null)
                    if (DRABEVEL.Measure.MeasureHelper.measureControlLive.MeasureType == DRABEVEL.Measure.MeasureControlType.MARKER)
                        DRABEVEL.Measure.MeasureHelper.measureControlLive.UpdateInfo(marker_aux);
            }   
            else if (numPlayer == (byte)1)
            {
                if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                    if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1.MeasureType == DRABEVEL.Measure.MeasureControlType.MARKER)
                        DRABEVEL.Measure.MeasureHelper.measureControlPlay1.UpdateInfo(marker_aux);
            }
            else if (numPlayer == (byte)2)
            {
                if (DRABEVEL.Measure.MeasureHelper.measureControlPlay2 != null)
                    if (DRABEVEL.Measure.MeasureHelper.measureControlPlay2.MeasureType == DRABEVEL.Measure.MeasureControlType.MARKER)
                        DRABEVEL.Measure.MeasureHelper.measureControlPlay2.UpdateInfo(marker_aux);
            }
        }
        /// <summary>
        /// Works on a list the caller supplies instead of one of the three source lists. It repeats
        /// the floor correction of RecalculateMarkerPosition inline, always colors the spheres red
        /// and updates no measure control. The list must not be null, since its Count is read
        /// before any check.
        /// </summary>
        public static void Charge_NewMarkerValues(ref SpheresList marker_sphereList_aux, Vector4 floorClipPlane, HpgHough markerInfo)
        {
            int factorMulti = 10;
            CameraSpacePoint AUX_joints;
            CameraSpacePoint AUX_joints2;
            System.Drawing.Color colorSphere = System.Drawing.Color.Red;
            int marker_sphreresCount = marker_sphereList_aux.Count;

            marker_sphereList_aux.SelectColor = System.Drawing.Color.Red;

            if (markerInfo != null)
                for (int i = 0; i < markerInfo.list_line3D.Count; i++)
                {
                    // Same correction order as RecalculateMarkerPosition: the special floor plane
                    // takes priority over the frame's floor plane.
                    OpenTK.Vector3 cp0 = new OpenTK.Vector3((float)markerInfo.list_line3D[i].P1.X,
                    (float)markerInfo.list_line3D[i].P1.Y, (float)markerInfo.list_line3D[i].P1.Z);

                    if (MainWindow.Special_CameraAngle_Correct)
                    {
                        cp0 = _3D_geometric.AngleCorrect_Floor(cp0, MainWindow.Special_FloorPlane);
                    }
                    else if (MainWindow.CameraAngle_Correct)
                    {
                        cp0 = _3D_geometric.AngleCorrect_Floor(cp0, floorClipPlane);
                    }
                    AUX_joints.X = cp0.X;
                    AUX_joints.Y = cp0.Y;
                    AUX_joints.Z = cp0.Z;


                    // The second endpoint gets the same correction on its own, so P1 and P2 can
                    // differ in how far they move.
                    OpenTK.Vector3 cp = new OpenTK.Vector3((float)markerInfo.list_line3D[i].P2.X,
                    (float)markerInfo.list_line3D[i].P2.Y, (float)markerInfo.list_line3D[i].P2.Z);

                    if (MainWindow.Special_CameraAngle_Correct)
                    {
                        cp = _3D_geometric.AngleCorrect_Floor(cp, MainWindow.Special_FloorPlane);
                    }
                    else if (MainWindow.CameraAngle_Correct)
                    {
                        cp = _3D_geometric.AngleCorrect_Floor(cp, floorClipPlane);
                    }
                    AUX_joints2.X = cp.X;
                    AUX_joints2.Y = cp.Y;
                    AUX_joints2.Z = cp.Z;

                    // As in the other overload, corrected and raw coordinates are both scaled by
                    // 10 and passed P1 first, then P2.
                    marker_sphereList_aux.CalculeteMoreCloseBeforePosition(AUX_joints.X * factorMulti,
                       AUX_joints.Y * factorMulti,
                       AUX_joints.Z * factorMulti,
                       (float)markerInfo.list_line3D[i].P1.X * factorMulti,
                       (float)markerInfo.list_line3D[i].P1.Y * factorMulti,
                       (float)markerInfo.list_line3D[i].P1.Z * factorMulti);
                    marker_sphereList_aux.CalculeteMoreCloseBeforePosition(AUX_joints2.X * factorMulti,
                       AUX_joints2.Y * factorMulti,
                       AUX_joints2.Z * factorMulti,
                       (float)markerInfo.list_line3D[i].P2.X * factorMulti,
                       (float)markerInfo.list_line3D[i].P2.Y * factorMulti,
                       (float)markerInfo.list_line3D[i].P2.Z * factorMulti);
                }
            // Refreshes with red whatever the caller's list belongs to, using the same shared
            // marker value as the other overload.
            marker_sphereList_aux.RefreshMarkerPosition(colorSphere, MainWindow.sphereMarkerRadio);
        }
    }
}
