/*
 * Opens, arranges and closes up to three measurement windows, one per screen slot: 0 for live
 * capture, 1 and 2 for the two playback players. Charge_MeasureControl closes what a slot holds,
 * maps a measurement key to a MeasureControl subclass, shows the new window over the main window
 * and stores its first size and position, which the hide, side, center and minimize methods reuse
 * later. Charge_NewJointsValues turns one frame of Kinect joints into a sphere list, and
 * Generic_AnalyzeBody replays a recorded body file through it, handing each frame to a callback.
 * The last two methods set and restore the views' tool panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Windows;
using Microsoft.Kinect;
using OpenTK;
using DRABEVEL.Measure;
using System.Windows.Threading;
using System.Windows.Forms;
using DRABEVEL.Measure.IRSS;
using DRABEVEL.Measure.姿勢計測Basicコース;
using DRABEVEL.Measure.Tracking;
using DRABEVEL.Measure.TelmeVik;
using DRABEVEL.Measure.運動機能計測;
using DRABEVEL.Measure.フィットネス;

using Window = System.Windows.Window;
using Application = System.Windows.Application;
using System.Windows.Input;
using DRABEVEL.CourseResult;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// All members are static, so the whole program shares one set of three slots and one stored
    /// geometry per slot. Slot numbers other than 0, 1 and 2 match no branch in any window method
    /// here, so such calls change no window. Generic_AnalyzeBody also turns away slot 0 and returns
    /// at once, because only the two players have a recording folder to read.
    /// </summary>
    public class MeasureHelper
    {
        #region Flags declarations and properties

        /// <summary>
        /// These three fields are the only handles to the open measurement windows.
        /// Close_MeasureControl closes the window and sets its field back to null.
        /// </summary>
        public static MeasureControl measureControlLive;
        public static MeasureControl measureControlPlay1;
        public static MeasureControl measureControlPlay2;

        /// <summary>
        /// Size and position of each slot's window, read just after Show in Charge_MeasureControl.
        /// Center_MeasureControl writes these values back, Side_MeasureControl derives its
        /// half-width layout from them, SideRight_MeasureControl uses the width to find a left
        /// edge, and Window_Minimize restores the live Top from TopPos_Live. Nothing in this class
        /// updates them when the user moves or resizes a window, so they always describe the window
        /// as first shown.
        /// </summary>
        private static double TopPos_Live;
        private static double TopPos_Play1;
        private static double TopPos_Play2;
        private static double LeftPos_Live;
        private static double LeftPos_Play1;
        private static double LeftPos_Play2;
        private static double Height_Live;
        private static double Height_Play1;
        private static double Height_Play2;
        private static double Width_Live;
        private static double Width_Play1;
        private static double Width_Play2;

        /// <summary>
        /// Key from the latest Charge_MeasureControl call for slot 0. It is stored before the key
        /// is matched against the cases, so it holds an empty string after a close-only call and
        /// also keeps keys that matched no case, even though no window was built for them. Only
        /// Charge_MeasureControl writes it; other code reads it through the property below.
        /// </summary>
        private static string measureControlName_Live = "";
        public static string MeasureControlName_Live
        {
            get { return measureControlName_Live; }
        }


        /// <summary>
        /// Title override passed with that same call, or an empty string when the caller gave none.
        /// Like the key, it is overwritten even when the call builds no window.
        /// </summary>
        private static string measureControlSpecialName_Live = "";
        public static string MeasureControlSpecialName_Live
        {
            get { return measureControlSpecialName_Live; }
        }

        public static string beforeSelectedFolder = "";
        /// <summary>
        /// Gate read by RecordMaxScore. Charge_MeasureControl sets it to false each time slot 0 is
        /// reloaded, so every new live window starts without max-score recording until some other
        /// part of the program sets the flag again.
        /// </summary>
        public static bool MaxScoreRecorded_Flag = false;
        /// <summary>
        /// Forwards flag to the live window only while recording is enabled and a live window
        /// exists; with either condition missing the call is dropped without notice or error. The
        /// playback windows in slots 1 and 2 never receive it.
        /// </summary>
        public static void RecordMaxScore(string flag)
        {
            if (MaxScoreRecorded_Flag && measureControlLive != null)
            {
                measureControlLive.RecordMaxScore(flag);
            }
        }

        #endregion Flags declarations and properties

        #region Windows open-close
        /// <summary>
        /// Replaces the window of one slot in three steps. First the slot's current window is
        /// closed and, for slot 0, the stored key, override title and max-score flag are reset; an
        /// empty name stops there. Then the case matching name builds a MeasureControl subclass for
        /// that slot, in many cases taking a non-empty specialName as its title. Last, if a window
        /// was built, it is bound, given the main window as owner, shown, and its geometry stored.
        /// A name matching no case leaves the slot empty after the close.
        /// </summary>
        public static void Charge_MeasureControl(string name, string fileName, byte auxTypeScreen, string specialName = "", bool isAutoStop = true, bool isSpecialAutoStart = false)
        {
            //Vérifier si la fenêtre existe déjàn
            switch (auxTypeScreen)
            {
                // Slot 0 alone tracks its key, override title and max-score flag, and all three
                // are overwritten here even when the new key later turns out empty or unknown.
                case 0:
                    if (measureControlLive != null)
                    {
                        // Close_MeasureControl waits for the dispatcher to finish the close, so
                        // the old window is gone before the new one below is constructed and
                        // stored in the same field.
                        Close_MeasureControl(0);
                    }
                    MaxScoreRecorded_Flag = false;
                    measureControlName_Live = name;
                    measureControlSpecialName_Live = specialName;
                    break;
                // Playback slots keep no key or title, so closing the old window is the only step
                // before the new one is built.
                case 1:
                    if (measureControlPlay1 != null)
                    {
                        Close_MeasureControl(1);
                    }
                    break;
                case 2:
                    if (measureControlPlay2 != null)
                    {
                        Close_MeasureControl(2);
                    }
                    break;
            }

            // An empty name ends here, after the old window has been closed, so this
            // call works as "close only".
            if (name == "")
            {
                return;
            }

            //Je charge les nouvelles valeurs
            switch (name)
            {
                // Every case follows one pattern: settle the title, then an inner switch on the
                // slot constructs the class and stores it in that slot's own field, passing the
                // slot number to the constructor. Each slot needs its own arm because the three
                // fields are separate; a slot value other than 0, 1 or 2 reaches no arm and builds
                // nothing.
                case "右肩関節外転":
                    switch (auxTypeScreen)
                    {
                        // The title comes from the application's resources by key. This case never
                        // looks at specialName, so shoulder abduction windows cannot be given a
                        // caller's title.
                        case 0: measureControlLive = new 肩関節外転(System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulderJointAbduction").ToString(), Side.Right, 0); break;
                        case 1: measureControlPlay1 = new 肩関節外転(System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulderJointAbduction").ToString(), Side.Right, 1); break;
                        case 2: measureControlPlay2 = new 肩関節外転(System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulderJointAbduction").ToString(), Side.Right, 2); break;
                    }
                    break;

                // Mirror of the right-side case: a different resource key and Side.Left, with the
                // same class and the same three arms.
                case "左肩関節外転":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 肩関節外転(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulderJointAbduction").ToString(), Side.Left, 0); break;
                        case 1: measureControlPlay1 = new 肩関節外転(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulderJointAbduction").ToString(), Side.Left, 1); break;
                        case 2: measureControlPlay2 = new 肩関節外転(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulderJointAbduction").ToString(), Side.Left, 2); break;
                    }
                    break;
                case "右肩関節屈曲・伸展":
                    // The resource text is looked up first in every call, even when a non-empty
                    // specialName then replaces it. Unlike the abduction cases above, this case
                    // accepts the caller's override.
                    string name_右肩関節屈曲_伸展 = System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulderJointFlexionAndExtension").ToString();
                    if (specialName != "")
                    {
                        name_右肩関節屈曲_伸展 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 肩関節屈曲_伸展(name_右肩関節屈曲_伸展, Side.Right, 0); break;
                        case 1: measureControlPlay1 = new 肩関節屈曲_伸展(name_右肩関節屈曲_伸展, Side.Right, 1); break;
                        case 2: measureControlPlay2 = new 肩関節屈曲_伸展(name_右肩関節屈曲_伸展, Side.Right, 2); break;
                    }
                    break;

                case "左肩関節屈曲・伸展":
                    // Left counterpart of the case above, differing only in the resource key and
                    // Side.Left.
                    string name_左肩関節屈曲_伸展 = System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulderJointFlexionAndExtension").ToString();
                    if (specialName != "")
                    {
                        name_左肩関節屈曲_伸展 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 肩関節屈曲_伸展(name_左肩関節屈曲_伸展, Side.Left, 0); break;
                        case 1: measureControlPlay1 = new 肩関節屈曲_伸展(name_左肩関節屈曲_伸展, Side.Left, 1); break;
                        case 2: measureControlPlay2 = new 肩関節屈曲_伸展(name_左肩関節屈曲_伸展, Side.Left, 2); break;
                    }
                    break;

                case "右肩関節外旋・内旋":
                    // Rotation keys build 肩関節外旋_内旋 with the same title, side, slot argument order
                    // and the same override rule as the flexion and extension cases.
                    string name_右肩関節外旋_内旋 = System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulderJointExternalAndInternalRotation").ToString();
                    if (specialName != "")
                    {
                        name_右肩関節外旋_内旋 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 肩関節外旋_内旋(name_右肩関節外旋_内旋, Side.Right, 0); break;
                        case 1: measureControlPlay1 = new 肩関節外旋_内旋(name_右肩関節外旋_内旋, Side.Right, 1); break;
                        case 2: measureControlPlay2 = new 肩関節外旋_内旋(name_右肩関節外旋_内旋, Side.Right, 2); break;
                    }
                    break;

                case "左肩関節外旋・内旋":
                    string name_左肩関節外旋_内旋 = System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulderJointExternalAndInternalRotation").ToString();
                    if (specialName != "")
                    {
                        name_左肩関節外旋_内旋 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 肩関節外旋_内旋(name_左肩関節外旋_内旋, Side.Left, 0); break;
                        case 1: measureControlPlay1 = new 肩関節外旋_内旋(name_左肩関節外旋_内旋, Side.Left, 1); break;
                        case 2: measureControlPlay2 = new 肩関節外旋_内旋(name_左肩関節外旋_内旋, Side.Left, 2); break;
                    }
                    break;

                // Hip abduction keys build 腰関節外転_内転 and, like shoulder abduction, take their title
                // from the resource alone, with no specialName override.
                case "右股関節外転・内転":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 腰関節外転_内転(System.Windows.Application.Current.TryFindResource("MeasureControl_RightHipJointAbduction").ToString(), Side.Right, 0); break;
                        case 1: measureControlPlay1 = new 腰関節外転_内転(System.Windows.Application.Current.TryFindResource("MeasureControl_RightHipJointAbduction").ToString(), Side.Right, 1); break;
                        case 2: measureControlPlay2 = new 腰関節外転_内転(System.Windows.Application.Current.TryFindResource("MeasureControl_RightHipJointAbduction").ToString(), Side.Right, 2); break;
                    }
                    break;

                case "左股関節外転・内転":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 腰関節外転_内転(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftHipJointAbduction").ToString(), Side.Left, 0); break;
                        case 1: measureControlPlay1 = new 腰関節外転_内転(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftHipJointAbduction").ToString(), Side.Left, 1); break;
                        case 2: measureControlPlay2 = new 腰関節外転_内転(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftHipJointAbduction").ToString(), Side.Left, 2); break;
                    }
                    break;

                // Hip flexion and extension build 腰関節屈曲_伸展; the title rule matches the shoulder
                // flexion cases: resource text first, replaced by specialName when that is not
                // empty.
                case "右股関節屈曲・伸展":
                    string name_右股関節屈曲_伸展 = System.Windows.Application.Current.TryFindResource("MeasureControl_RightHipJointFlexionAndExtension").ToString();
                    if (specialName != "")
                    {
                        name_右股関節屈曲_伸展 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 腰関節屈曲_伸展(name_右股関節屈曲_伸展, Side.Right, 0); break;
                        case 1: measureControlPlay1 = new 腰関節屈曲_伸展(name_右股関節屈曲_伸展, Side.Right, 1); break;
                        case 2: measureControlPlay2 = new 腰関節屈曲_伸展(name_右股関節屈曲_伸展, Side.Right, 2); break;
                    }
                    break;

                case "左股関節屈曲・伸展":
                    string name_左股関節屈曲_伸展 = System.Windows.Application.Current.TryFindResource("MeasureControl_LeftHipJointFlexionAndExtension").ToString();
                    if (specialName != "")
                    {
                        name_左股関節屈曲_伸展 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 腰関節屈曲_伸展(name_左股関節屈曲_伸展, Side.Left, 0); break;
                        case 1: measureControlPlay1 = new 腰関節屈曲_伸展(name_左股関節屈曲_伸展, Side.Left, 1); break;
                        case 2: measureControlPlay2 = new 腰関節屈曲_伸展(name_左股関節屈曲_伸展, Side.Left, 2); break;
                    }
                    break;

                // Hip rotation builds 腰関節外旋_内旋 with the same argument order and override rule as
                // the shoulder rotation cases.
                case "右股関節外旋・内旋":
                    string name_右股関節外旋_内旋 = System.Windows.Application.Current.TryFindResource("MeasureControl_RightHipJointExternalAndInternalRotation").ToString();
                    if (specialName != "")
                    {
                        name_右股関節外旋_内旋 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 腰関節外旋_内旋(name_右股関節外旋_内旋, Side.Right, 0); break;
                        case 1: measureControlPlay1 = new 腰関節外旋_内旋(name_右股関節外旋_内旋, Side.Right, 1); break;
                        case 2: measureControlPlay2 = new 腰関節外旋_内旋(name_右股関節外旋_内旋, Side.Right, 2); break;
                    }
                    break;

                case "左股関節外旋・内旋":
                    string name_左股関節外旋_内旋 = System.Windows.Application.Current.TryFindResource("MeasureControl_LeftHipJointExternalAndInternalRotation").ToString();
                    if (specialName != "")
                    {
                        name_左股関節外旋_内旋 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 腰関節外旋_内旋(name_左股関節外旋_内旋, Side.Left, 0); break;
                        case 1: measureControlPlay1 = new 腰関節外旋_内旋(name_左股関節外旋_内旋, Side.Left, 1); break;
                        case 2: measureControlPlay2 = new 腰関節外旋_内旋(name_左股関節外旋_内旋, Side.Left, 2); break;
                    }
                    break;

                // 体幹回旋 has no left or right key; Side.Right is passed for every slot.
                case "体幹回旋":
                    string name_体幹回旋 = System.Windows.Application.Current.TryFindResource("MeasureControl_BodyTrunkRotation").ToString();
                    if (specialName != "")
                    {
                        name_体幹回旋 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 体幹回旋(name_体幹回旋, Side.Right, 0); break;
                        case 1: measureControlPlay1 = new 体幹回旋(name_体幹回旋, Side.Right, 1); break;
                        case 2: measureControlPlay2 = new 体幹回旋(name_体幹回旋, Side.Right, 2); break;
                    }
                    break;
                #region Bone


                // Segment cases: 基本運動面 gets a resource title and two skeleton joints, here
                // ShoulderRight then ElbowRight, the two ends of the segment named by the resource
                // key. None of the 基本運動面 cases consults specialName, so their titles always come
                // from the resources.
                case "右上腕":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightUpperArm").ToString(), JointType.ShoulderRight, JointType.ElbowRight, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightUpperArm").ToString(), JointType.ShoulderRight, JointType.ElbowRight, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightUpperArm").ToString(), JointType.ShoulderRight, JointType.ElbowRight, 2); break;
                    }
                    break;

                case "左上腕":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftUpperArm").ToString(), JointType.ShoulderLeft, JointType.ElbowLeft, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftUpperArm").ToString(), JointType.ShoulderLeft, JointType.ElbowLeft, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftUpperArm").ToString(), JointType.ShoulderLeft, JointType.ElbowLeft, 2); break;
                    }
                    break;

                // Thigh segments run from the hip joint to the knee joint of the same side.
                case "右大腿":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightThigh").ToString(), JointType.HipRight, JointType.KneeRight, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightThigh").ToString(), JointType.HipRight, JointType.KneeRight, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightThigh").ToString(), JointType.HipRight, JointType.KneeRight, 2); break;
                    }
                    break;

                case "左大腿":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftThigh").ToString(), JointType.HipLeft, JointType.KneeLeft, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftThigh").ToString(), JointType.HipLeft, JointType.KneeLeft, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftThigh").ToString(), JointType.HipLeft, JointType.KneeLeft, 2); break;
                    }
                    break;

                // Shoulder and pelvis segments start at a spine joint, SpineShoulder or SpineBase,
                // and end at that side's shoulder or hip, so the left and right keys share their
                // first joint.
                case "右肩":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulder").ToString(), JointType.SpineShoulder, JointType.ShoulderRight, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulder").ToString(), JointType.SpineShoulder, JointType.ShoulderRight, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulder").ToString(), JointType.SpineShoulder, JointType.ShoulderRight, 2); break;
                    }
                    break;

                case "左肩":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulder").ToString(), JointType.SpineShoulder, JointType.ShoulderLeft, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulder").ToString(), JointType.SpineShoulder, JointType.ShoulderLeft, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulder").ToString(), JointType.SpineShoulder, JointType.ShoulderLeft, 2); break;
                    }
                    break;

                case "右骨盤":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightPelvis").ToString(), JointType.SpineBase, JointType.HipRight, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightPelvis").ToString(), JointType.SpineBase, JointType.HipRight, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightPelvis").ToString(), JointType.SpineBase, JointType.HipRight, 2); break;
                    }
                    break;

                case "左骨盤":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftPelvis").ToString(), JointType.SpineBase, JointType.HipLeft, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftPelvis").ToString(), JointType.SpineBase, JointType.HipLeft, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftPelvis").ToString(), JointType.SpineBase, JointType.HipLeft, 2); break;
                    }
                    break;

                // The trunk segment is given as SpineMid then SpineBase and, having no side,
                // appears as a single key.
                case "体幹":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString(), JointType.SpineMid, JointType.SpineBase, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString(), JointType.SpineMid, JointType.SpineBase, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_BodyTrunk").ToString(), JointType.SpineMid, JointType.SpineBase, 2); break;
                    }
                    break;

                // 体幹２ builds a different class, 基本運動.体幹, whose constructor takes only the slot. A
                // non-empty specialName is applied after construction through WindowsTitle, which
                // needs the cast because the slot fields are typed as MeasureControl.
                case "体幹２":
                    switch (auxTypeScreen)
                    {
                        case 0:
                            measureControlLive = new 基本運動.体幹(0);
                            if (specialName != "")
                            {
                                ((基本運動.体幹)measureControlLive).WindowsTitle = specialName;
                            }
                            break;

                        case 1:
                            measureControlPlay1 = new 基本運動.体幹(1);
                            if (specialName != "")
                            {
                                ((基本運動.体幹)measureControlPlay1).WindowsTitle = specialName;
                            }
                            break;

                        case 2:
                            measureControlPlay2 = new 基本運動.体幹(2);
                            if (specialName != "")
                            {
                                ((基本運動.体幹)measureControlPlay2).WindowsTitle = specialName;
                            }
                            break;
                    }
                    break;

                // The neck segment goes from Head to Neck and has no side.
                case "頚部":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_Neck").ToString(), JointType.Head, JointType.Neck, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_Neck").ToString(), JointType.Head, JointType.Neck, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_Neck").ToString(), JointType.Head, JointType.Neck, 2); break;
                    }
                    break;

                // Forearm segments run from elbow to wrist; the same joints reappear as the outer
                // ends of the elbow angle cases below.
                case "右前腕":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightForearm").ToString(), JointType.ElbowRight, JointType.WristRight, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightForearm").ToString(), JointType.ElbowRight, JointType.WristRight, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightForearm").ToString(), JointType.ElbowRight, JointType.WristRight, 2); break;
                    }
                    break;

                case "左前腕":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftForearm").ToString(), JointType.ElbowLeft, JointType.WristLeft, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftForearm").ToString(), JointType.ElbowLeft, JointType.WristLeft, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftForearm").ToString(), JointType.ElbowLeft, JointType.WristLeft, 2); break;
                    }
                    break;

                // Foot segments run from ankle to foot, and the shin cases further down from knee
                // to ankle.
                case "右足首":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightFoot").ToString(), JointType.AnkleRight, JointType.FootRight, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightFoot").ToString(), JointType.AnkleRight, JointType.FootRight, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightFoot").ToString(), JointType.AnkleRight, JointType.FootRight, 2); break;
                    }
                    break;

                case "左足首":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftFoot").ToString(), JointType.AnkleLeft, JointType.FootLeft, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftFoot").ToString(), JointType.AnkleLeft, JointType.FootLeft, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftFoot").ToString(), JointType.AnkleLeft, JointType.FootLeft, 2); break;
                    }
                    break;

                case "右脛":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightShin").ToString(), JointType.KneeRight, JointType.AnkleRight, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightShin").ToString(), JointType.KneeRight, JointType.AnkleRight, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_RightShin").ToString(), JointType.KneeRight, JointType.AnkleRight, 2); break;
                    }
                    break;

                case "左脛":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShin").ToString(), JointType.KneeLeft, JointType.AnkleLeft, 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShin").ToString(), JointType.KneeLeft, JointType.AnkleLeft, 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShin").ToString(), JointType.KneeLeft, JointType.AnkleLeft, 2); break;
                    }
                    break;
                #endregion Bone

                #region Angle

                // Angle cases pass three resource titles and three joints in matching order: the
                // joint the angle is named after, then the far ends of its two adjoining segments.
                // For the right elbow that is ElbowRight with ShoulderRight and WristRight, paired
                // with the same upper-arm and forearm titles the segment cases use.
                case "右肘":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_RightElbow").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightUpperArm").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightForearm").ToString(), JointType.ElbowRight, JointType.ShoulderRight, JointType.WristRight, 0); break;
                        case 1: measureControlPlay1 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_RightElbow").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightUpperArm").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightForearm").ToString(), JointType.ElbowRight, JointType.ShoulderRight, JointType.WristRight, 1); break;
                        case 2: measureControlPlay2 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_RightElbow").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightUpperArm").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightForearm").ToString(), JointType.ElbowRight, JointType.ShoulderRight, JointType.WristRight, 2); break;
                    }
                    break;

                case "左肘":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftElbow").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftUpperArm").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftForearm").ToString(), JointType.ElbowLeft, JointType.ShoulderLeft, JointType.WristLeft, 0); break;
                        case 1: measureControlPlay1 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftElbow").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftUpperArm").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftForearm").ToString(), JointType.ElbowLeft, JointType.ShoulderLeft, JointType.WristLeft, 1); break;
                        case 2: measureControlPlay2 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftElbow").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftUpperArm").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftForearm").ToString(), JointType.ElbowLeft, JointType.ShoulderLeft, JointType.WristLeft, 2); break;
                    }
                    break;

                // Knee angles pair KneeRight or KneeLeft with the hip and ankle of the same side,
                // and with the thigh and shin titles.
                case "右膝":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_RightKnee").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightThigh").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightShin").ToString(), JointType.KneeRight, JointType.HipRight, JointType.AnkleRight, 0); break;
                        case 1: measureControlPlay1 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_RightKnee").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightThigh").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightShin").ToString(), JointType.KneeRight, JointType.HipRight, JointType.AnkleRight, 1); break;
                        case 2: measureControlPlay2 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_RightKnee").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightThigh").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_RightShin").ToString(), JointType.KneeRight, JointType.HipRight, JointType.AnkleRight, 2); break;
                    }
                    break;

                case "左膝":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftKnee").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftThigh").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShin").ToString(), JointType.KneeLeft, JointType.HipLeft, JointType.AnkleLeft, 0); break;
                        case 1: measureControlPlay1 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftKnee").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftThigh").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShin").ToString(), JointType.KneeLeft, JointType.HipLeft, JointType.AnkleLeft, 1); break;
                        case 2: measureControlPlay2 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_LeftKnee").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftThigh").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShin").ToString(), JointType.KneeLeft, JointType.HipLeft, JointType.AnkleLeft, 2); break;
                    }
                    break;

                #endregion Angle

                #region マーカー
                // Marker cases call constructor overloads that take no joints; the single marker
                // window gets the marker resource title and the slot only.
                case "１個マーカー":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_Marker").ToString(), 0); break;
                        case 1: measureControlPlay1 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_Marker").ToString(), 1); break;
                        case 2: measureControlPlay2 = new 基本運動面(System.Windows.Application.Current.TryFindResource("MeasureControl_Marker").ToString(), 2); break;
                    }
                    break;

                // The two-marker comparison uses the 角度 overload with three titles and no joints;
                // the two marker titles are the marker resource text with a suffix appended to
                // each.
                case "2個マーカー":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_2MarkerCompare").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_Marker").ToString() + "１", System.Windows.Application.Current.TryFindResource("MeasureControl_Marker").ToString() + "2", 0); break;
                        case 1: measureControlPlay1 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_2MarkerCompare").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_Marker").ToString() + "１", System.Windows.Application.Current.TryFindResource("MeasureControl_Marker").ToString() + "2", 1); break;
                        case 2: measureControlPlay2 = new 角度(System.Windows.Application.Current.TryFindResource("MeasureControl_2MarkerCompare").ToString(), System.Windows.Application.Current.TryFindResource("MeasureControl_Marker").ToString() + "１", System.Windows.Application.Current.TryFindResource("MeasureControl_Marker").ToString() + "2", 2); break;
                    }
                    break;
                #endregion マーカー


                // The default title is the literal key text rather than a resource lookup, and a
                // non-empty specialName replaces it.
                case "回転中心":
                    string name_回転中心 = "回転中心";
                    if (specialName != "")
                    {
                        name_回転中心 = specialName;
                    }

                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 関節中心(name_回転中心, 0); break;
                        case 1: measureControlPlay1 = new 関節中心(name_回転中心, 1); break;
                        case 2: measureControlPlay2 = new 関節中心(name_回転中心, 2); break;
                    }
                    break;

                // 身長 takes a title from the body-height resource, which specialName can replace,
                // and the slot.
                case "身長":
                    string name_身長 = System.Windows.Application.Current.TryFindResource("MeasureControl_BodyHeight").ToString();
                    if (specialName != "")
                    {
                        name_身長 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 身長(name_身長, 0); break;
                        case 1: measureControlPlay1 = new 身長(name_身長, 1); break;
                        case 2: measureControlPlay2 = new 身長(name_身長, 2); break;
                    }
                    break;

                // Literal default title again; the class built here, 左右側方挙上, has a different name
                // from the key that selects it.
                case "肩関節可動域測定":
                    string name_肩関節可動域測定 = "肩関節可動域測定";
                    if (specialName != "")
                    {
                        name_肩関節可動域測定 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 左右側方挙上(name_肩関節可動域測定, 0); break;
                        case 1: measureControlPlay1 = new 左右側方挙上(name_肩関節可動域測定, 1); break;
                        case 2: measureControlPlay2 = new 左右側方挙上(name_肩関節可動域測定, 2); break;
                    }
                    break;

                // Walking cases pass the caller's isAutoStop and isSpecialAutoStart plus a
                // trailing integer. The keys 歩行計測 through 歩行計測６ build the same class with the same
                // resource title and differ only in that integer, 1 to 6 in key order.
                case "歩行計測":
                    string name_歩行計測 = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString();
                    if (specialName != "")
                    {
                        name_歩行計測 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測(name_歩行計測, 0, isAutoStop, isSpecialAutoStart, 1); break;
                        case 1: measureControlPlay1 = new 歩行計測(name_歩行計測, 1, isAutoStop, isSpecialAutoStart, 1); break;
                        case 2: measureControlPlay2 = new 歩行計測(name_歩行計測, 2, isAutoStop, isSpecialAutoStart, 1); break;
                    }
                    break;

                case "歩行計測２":
                    string name_歩行計測２ = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString() ?? "";
                    if (specialName != "")
                    {
                        name_歩行計測２ = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測(name_歩行計測２, 0, isAutoStop, isSpecialAutoStart, 2); break;
                        case 1: measureControlPlay1 = new 歩行計測(name_歩行計測２, 1, isAutoStop, isSpecialAutoStart, 2); break;
                        case 2: measureControlPlay2 = new 歩行計測(name_歩行計測２, 2, isAutoStop, isSpecialAutoStart, 2); break;
                    }
                    break;

                case "歩行計測３":
                    string name_歩行計測３ = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString() ?? "";
                    if (specialName != "")
                    {
                        name_歩行計測３ = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測(name_歩行計測３, 0, isAutoStop, isSpecialAutoStart, 3); break;
                        case 1: measureControlPlay1 = new 歩行計測(name_歩行計測３, 1, isAutoStop, isSpecialAutoStart, 3); break;
                        case 2: measureControlPlay2 = new 歩行計測(name_歩行計測３, 2, isAutoStop, isSpecialAutoStart, 3); break;
                    }
                    break;

                case "歩行計測４":
                    string name_歩行計測４ = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString() ?? "";
                    if (specialName != "")
                    {
                        name_歩行計測４ = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測(name_歩行計測４, 0, isAutoStop, isSpecialAutoStart, 4); break;
                        case 1: measureControlPlay1 = new 歩行計測(name_歩行計測４, 1, isAutoStop, isSpecialAutoStart, 4); break;
                        case 2: measureControlPlay2 = new 歩行計測(name_歩行計測４, 2, isAutoStop, isSpecialAutoStart, 4); break;
                    }
                    break;

                case "歩行計測５":
                    string name_歩行計測５ = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString() ?? "";
                    if (specialName != "")
                    {
                        name_歩行計測５ = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測(name_歩行計測５, 0, isAutoStop, isSpecialAutoStart, 5); break;
                        case 1: measureControlPlay1 = new 歩行計測(name_歩行計測５, 1, isAutoStop, isSpecialAutoStart, 5); break;
                        case 2: measureControlPlay2 = new 歩行計測(name_歩行計測５, 2, isAutoStop, isSpecialAutoStart, 5); break;
                    }
                    break;

                case "歩行計測６":
                    string name_歩行計測６ = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString() ?? "";
                    if (specialName != "")
                    {
                        name_歩行計測６ = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測(name_歩行計測６, 0, isAutoStop, isSpecialAutoStart, 6); break;
                        case 1: measureControlPlay1 = new 歩行計測(name_歩行計測６, 1, isAutoStop, isSpecialAutoStart, 6); break;
                        case 2: measureControlPlay2 = new 歩行計測(name_歩行計測６, 2, isAutoStop, isSpecialAutoStart, 6); break;
                    }
                    break;

                // 歩行計測_関節角度 builds its own class with the walking resource title and trailing
                // value 2.
                case "歩行計測_関節角度":
                    string name_歩行計測_jonitAngle = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString() ?? "";
                    if (specialName != "")
                    {
                        name_歩行計測_jonitAngle = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測_関節角度(name_歩行計測_jonitAngle, 0, isAutoStop, isSpecialAutoStart, 2); break;
                        case 1: measureControlPlay1 = new 歩行計測_関節角度(name_歩行計測_jonitAngle, 1, isAutoStop, isSpecialAutoStart, 2); break;
                        case 2: measureControlPlay2 = new 歩行計測_関節角度(name_歩行計測_jonitAngle, 2, isAutoStop, isSpecialAutoStart, 2); break;
                    }
                    break;

                // The 2019, 2019V2 and 総合 classes below each pass trailing value 3 along with the
                // caller's two auto flags.
                case "歩行計測_2019":
                    string name_2019歩行計測 = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString();
                    if (specialName != "")
                    {
                        name_2019歩行計測 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測_2019(name_2019歩行計測, 0, isAutoStop, isSpecialAutoStart, 3); break;
                        case 1: measureControlPlay1 = new 歩行計測_2019(name_2019歩行計測, 1, isAutoStop, isSpecialAutoStart, 3); break;
                        case 2: measureControlPlay2 = new 歩行計測_2019(name_2019歩行計測, 2, isAutoStop, isSpecialAutoStart, 3); break;
                    }
                    break;

                case "歩行計測_2019V2":
                    // The V2 default title is the walking resource text with a fixed suffix
                    // appended; a non-empty specialName replaces the whole string, suffix
                    // included.
                    string name_2019歩行計測V2 = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString() + "(2019V2)";
                    if (specialName != "")
                    {
                        name_2019歩行計測V2 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測_2019_V2(name_2019歩行計測V2, 0, isAutoStop, isSpecialAutoStart, 3); break;
                        case 1: measureControlPlay1 = new 歩行計測_2019_V2(name_2019歩行計測V2, 1, isAutoStop, isSpecialAutoStart, 3); break;
                        case 2: measureControlPlay2 = new 歩行計測_2019_V2(name_2019歩行計測V2, 2, isAutoStop, isSpecialAutoStart, 3); break;
                    }
                    break;

                case "歩行計測_総合":
                    string name_歩行計測総合 = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString();
                    if (specialName != "")
                    {
                        name_歩行計測総合 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測_総合(name_歩行計測総合, 0, isAutoStop, isSpecialAutoStart, 3); break;
                        case 1: measureControlPlay1 = new 歩行計測_総合(name_歩行計測総合, 1, isAutoStop, isSpecialAutoStart, 3); break;
                        case 2: measureControlPlay2 = new 歩行計測_総合(name_歩行計測総合, 2, isAutoStop, isSpecialAutoStart, 3); break;
                    }
                    break;

                // Two keys share this case and build 歩行計測_総合_Walk01 with one default title, so for
                // the same specialName either key produces the same window.
                case "歩行計測_総合_sellafen":
                case "歩行計測_総合_Walk01":
                    string name_歩行計測総合五日市 = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString();
                    if (specialName != "")
                    {
                        name_歩行計測総合五日市 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 歩行計測_総合_Walk01(name_歩行計測総合五日市, 0, isAutoStop, isSpecialAutoStart, 3); break;
                        case 1: measureControlPlay1 = new 歩行計測_総合_Walk01(name_歩行計測総合五日市, 1, isAutoStop, isSpecialAutoStart, 3); break;
                        case 2: measureControlPlay2 = new 歩行計測_総合_Walk01(name_歩行計測総合五日市, 2, isAutoStop, isSpecialAutoStart, 3); break;
                    }
                    break;
                // The velrezo posture tests use literal titles equal to their case names unless
                // specialName is given.
                case "所作美RangeOfMotion_矢状面":
                    string name_姿勢計測Basic_矢状面 = "所作美RangeOfMotion_矢状面";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_矢状面 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_矢状面(name_姿勢計測Basic_矢状面, 0); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_矢状面(name_姿勢計測Basic_矢状面, 1); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_矢状面(name_姿勢計測Basic_矢状面, 2); break;
                    }
                    break;

                // Posture-course classes without a side take only title and slot; their default
                // titles are the full key text.
                case "所作美RangeOfMotion_前額面静止立位":
                    string name_姿勢計測Basic_前額面静止立位 = "所作美RangeOfMotion_前額面静止立位";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_前額面静止立位 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_前額面静止立位(name_姿勢計測Basic_前額面静止立位, 0); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_前額面静止立位(name_姿勢計測Basic_前額面静止立位, 1); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_前額面静止立位(name_姿勢計測Basic_前額面静止立位, 2); break;
                    }
                    break;

                case "所作美RangeOfMotion_側方挙上":
                    string name_姿勢計測Basic_側方挙上 = "所作美RangeOfMotion_側方挙上";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_側方挙上 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_側方挙上(name_姿勢計測Basic_側方挙上, 0); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_側方挙上(name_姿勢計測Basic_側方挙上, 1); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_側方挙上(name_姿勢計測Basic_側方挙上, 2); break;
                    }
                    break;

                // Left and right one-leg stands build one class; here Side comes after the slot,
                // whereas the joint cases above pass Side before it.
                case "所作美RangeOfMotion_片足立ち_左":
                    string name_姿勢計測Basic_片足立_左 = "所作美RangeOfMotion_片足立ち_左";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_片足立_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_片足立ち(name_姿勢計測Basic_片足立_左, 0, Side.Left); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_片足立ち(name_姿勢計測Basic_片足立_左, 1, Side.Left); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_片足立ち(name_姿勢計測Basic_片足立_左, 2, Side.Left); break;
                    }
                    break;

                case "所作美RangeOfMotion_片足立ち_右":
                    string name_姿勢計測Basic_片足立_右 = "所作美RangeOfMotion_片足立ち_右";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_片足立_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_片足立ち(name_姿勢計測Basic_片足立_右, 0, Side.Right); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_片足立ち(name_姿勢計測Basic_片足立_右, 1, Side.Right); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_片足立ち(name_姿勢計測Basic_片足立_右, 2, Side.Right); break;
                    }
                    break;

                // Stride cases follow the same title, slot, side order as the one-leg stand.
                case "所作美RangeOfMotion_ストライド_左":
                    string name_姿勢計測Basic_ストライド_左 = "所作美RangeOfMotion_ストライド_左";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_ストライド_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_ストライド(name_姿勢計測Basic_ストライド_左, 0, Side.Left); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_ストライド(name_姿勢計測Basic_ストライド_左, 1, Side.Left); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_ストライド(name_姿勢計測Basic_ストライド_左, 2, Side.Left); break;
                    }
                    break;

                case "所作美RangeOfMotion_ストライド_右":
                    string name_姿勢計測Basic_ストライド_右 = "所作美RangeOfMotion_ストライド_右";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_ストライド_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_ストライド(name_姿勢計測Basic_ストライド_右, 0, Side.Right); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_ストライド(name_姿勢計測Basic_ストライド_右, 1, Side.Right); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_ストライド(name_姿勢計測Basic_ストライド_右, 2, Side.Right); break;
                    }
                    break;

                case "所作美RangeOfMotion_しゃがみ":
                    string name_姿勢計測Basic_しゃがみ = "所作美RangeOfMotion_しゃがみ";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_しゃがみ = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_しゃがみ(name_姿勢計測Basic_しゃがみ, 0); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_しゃがみ(name_姿勢計測Basic_しゃがみ, 1); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_しゃがみ(name_姿勢計測Basic_しゃがみ, 2); break;
                    }
                    break;

                // Turn-around cases also pass the side last, after title and slot.
                case "所作美RangeOfMotion_振り返り_左":
                    string name_姿勢計測Basic_振り返り_左 = "所作美RangeOfMotion_振り返り_左";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_振り返り_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_振り返り(name_姿勢計測Basic_振り返り_左, 0, Side.Left); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_振り返り(name_姿勢計測Basic_振り返り_左, 1, Side.Left); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_振り返り(name_姿勢計測Basic_振り返り_左, 2, Side.Left); break;
                    }
                    break;

                case "所作美RangeOfMotion_振り返り_右":
                    string name_姿勢計測Basic_振り返り_右 = "所作美RangeOfMotion_振り返り_右";
                    if (specialName != "")
                    {
                        name_姿勢計測Basic_振り返り_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 所作美RangeOfMotion_振り返り(name_姿勢計測Basic_振り返り_右, 0, Side.Right); break;
                        case 1: measureControlPlay1 = new 所作美RangeOfMotion_振り返り(name_姿勢計測Basic_振り返り_右, 1, Side.Right); break;
                        case 2: measureControlPlay2 = new 所作美RangeOfMotion_振り返り(name_姿勢計測Basic_振り返り_右, 2, Side.Right); break;
                    }
                    break;


                #region TelmeVik
                // The TelmeVik cases use literal titles without the prefix. Side.Right and
                // Side.Left correspond to the Der and Izq suffixes.
                case "TelmeVik_FlugMeyer_Teléfono_Der":
                    string name_telmevik_flugmeyer_teleono_der = "FlugMeyer_Teléfono_Der";
                    if (specialName != "")
                    {
                        name_telmevik_flugmeyer_teleono_der = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlugMeyer_Teléfono(name_telmevik_flugmeyer_teleono_der, Side.Right, 0); break;
                        case 1: measureControlPlay1 = new FlugMeyer_Teléfono(name_telmevik_flugmeyer_teleono_der, Side.Right, 1); break;
                        case 2: measureControlPlay2 = new FlugMeyer_Teléfono(name_telmevik_flugmeyer_teleono_der, Side.Right, 2); break;
                    }
                    break;

                // Left counterpart of the telephone case: same class, Side.Left and the Izq
                // default title.
                case "TelmeVik_FlugMeyer_Teléfono_Izq":
                    string name_telmevik_flugmeyer_teleono_izq = "FlugMeyer_Teléfono_Izq";
                    if (specialName != "")
                    {
                        name_telmevik_flugmeyer_teleono_izq = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlugMeyer_Teléfono(name_telmevik_flugmeyer_teleono_izq, Side.Left, 0); break;
                        case 1: measureControlPlay1 = new FlugMeyer_Teléfono(name_telmevik_flugmeyer_teleono_izq, Side.Left, 1); break;
                        case 2: measureControlPlay2 = new FlugMeyer_Teléfono(name_telmevik_flugmeyer_teleono_izq, Side.Left, 2); break;
                    }
                    break;

                // AbduciónHombro uses the title, side, slot order of the joint cases, not the
                // side-last order of the posture course above.
                case "TelmeVik_AbduciónHombro_Der":
                    string name_telmevik_AbduciónHombro_der = "AbduciónHombro_Der";
                    if (specialName != "")
                    {
                        name_telmevik_AbduciónHombro_der = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new AbduciónHombro(name_telmevik_AbduciónHombro_der, Side.Right, 0); break;
                        case 1: measureControlPlay1 = new AbduciónHombro(name_telmevik_AbduciónHombro_der, Side.Right, 1); break;
                        case 2: measureControlPlay2 = new AbduciónHombro(name_telmevik_AbduciónHombro_der, Side.Right, 2); break;
                    }
                    break;

                case "TelmeVik_AbduciónHombro_Izq":
                    string name_telmevik_AbduciónHombro_izq = "AbduciónHombro_Izq";
                    if (specialName != "")
                    {
                        name_telmevik_AbduciónHombro_izq = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new AbduciónHombro(name_telmevik_AbduciónHombro_izq, Side.Left, 0); break;
                        case 1: measureControlPlay1 = new AbduciónHombro(name_telmevik_AbduciónHombro_izq, Side.Left, 1); break;
                        case 2: measureControlPlay2 = new AbduciónHombro(name_telmevik_AbduciónHombro_izq, Side.Left, 2); break;
                    }
                    break;




                // FlugMeyer_Flexión_Hombro takes a trailing integer after the slot: 1 for these
                // plain keys, 2 for the _90 keys and 3 for the _180 keys.
                case "TelmeVik_FlugMeyer_Flexión_Hombro_Der":
                    string name_telmevik_FlugMeyer_Flexión_Hombro_Der = "FlugMeyer_Flexión_Hombro_Der";
                    if (specialName != "")
                    {
                        name_telmevik_FlugMeyer_Flexión_Hombro_Der = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Der, Side.Right, 0, 1); break;
                        case 1: measureControlPlay1 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Der, Side.Right, 1, 1); break;
                        case 2: measureControlPlay2 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Der, Side.Right, 2, 1); break;
                    }
                    break;

                case "TelmeVik_FlugMeyer_Flexión_Hombro_Izq":
                    string name_telmevik_FlugMeyer_Flexión_Hombro_Izq = "FlugMeyer_Flexión_Hombro_Izq";
                    if (specialName != "")
                    {
                        name_telmevik_FlugMeyer_Flexión_Hombro_Izq = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Izq, Side.Left, 0, 1); break;
                        case 1: measureControlPlay1 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Izq, Side.Left, 1, 1); break;
                        case 2: measureControlPlay2 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Izq, Side.Left, 2, 1); break;
                    }
                    break;

                case "TelmeVik_FlugMeyer_Flexión_Hombro_Der_90":
                    string name_telmevik_FlugMeyer_Flexión_Hombro_Der_90 = "FlugMeyer_Flexión_Hombro_Der_90";
                    if (specialName != "")
                    {
                        name_telmevik_FlugMeyer_Flexión_Hombro_Der_90 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Der_90, Side.Right, 0, 2); break;
                        case 1: measureControlPlay1 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Der_90, Side.Right, 1, 2); break;
                        case 2: measureControlPlay2 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Der_90, Side.Right, 2, 2); break;
                    }
                    break;

                case "TelmeVik_FlugMeyer_Flexión_Hombro_Izq_90":
                    string name_telmevik_FlugMeyer_Flexión_Hombro_Izq_90 = "FlugMeyer_Flexión_Hombro_Izq_90";
                    if (specialName != "")
                    {
                        name_telmevik_FlugMeyer_Flexión_Hombro_Izq_90 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Izq_90, Side.Left, 0, 2); break;
                        case 1: measureControlPlay1 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Izq_90, Side.Left, 1, 2); break;
                        case 2: measureControlPlay2 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Izq_90, Side.Left, 2, 2); break;
                    }
                    break;

                case "TelmeVik_FlugMeyer_Flexión_Hombro_Der_180":
                    string name_telmevik_FlugMeyer_Flexión_Hombro_Der_180 = "FlugMeyer_Flexión_Hombro_Der_180";
                    if (specialName != "")
                    {
                        name_telmevik_FlugMeyer_Flexión_Hombro_Der_180 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Der_180, Side.Right, 0, 3); break;
                        case 1: measureControlPlay1 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Der_180, Side.Right, 1, 3); break;
                        case 2: measureControlPlay2 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Der_180, Side.Right, 2, 3); break;
                    }
                    break;

                case "TelmeVik_FlugMeyer_Flexión_Hombro_Izq_180":
                    string name_telmevik_FlugMeyer_Flexión_Hombro_Izq_180 = "FlugMeyer_Flexión_Hombro_Izq_180";
                    if (specialName != "")
                    {
                        name_telmevik_FlugMeyer_Flexión_Hombro_Izq_180 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Izq_180, Side.Left, 0, 3); break;
                        case 1: measureControlPlay1 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Izq_180, Side.Left, 1, 3); break;
                        case 2: measureControlPlay2 = new FlugMeyer_Flexión_Hombro(name_telmevik_FlugMeyer_Flexión_Hombro_Izq_180, Side.Left, 2, 3); break;
                    }
                    break;

                // Rodilla_Boca's constructor takes slot, side and isAutoStop in that order, with
                // the slot first, unlike the title-first constructors above.
                case "TelmeVik_Rodilla_Boca_Der":
                    string name_telmevik_Rodilla_Boca_Der = "Rodilla-Boca【Der】";
                    if (specialName != "")
                    {
                        name_telmevik_Rodilla_Boca_Der = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new Rodilla_Boca(0, Side.Right, isAutoStop); break;
                        case 1: measureControlPlay1 = new Rodilla_Boca(1, Side.Right, isAutoStop); break;
                        case 2: measureControlPlay2 = new Rodilla_Boca(2, Side.Right, isAutoStop); break;
                    }
                    break;

                case "TelmeVik_Rodilla_Boca_Izq":
                    string name_telmevik_Rodilla_Boca_Izq = "Rodilla-Boca【Izq】";
                    if (specialName != "")
                    {
                        name_telmevik_Rodilla_Boca_Izq = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new Rodilla_Boca(0, Side.Left, isAutoStop); break;
                        case 1: measureControlPlay1 = new Rodilla_Boca(1, Side.Left, isAutoStop); break;
                        case 2: measureControlPlay2 = new Rodilla_Boca(2, Side.Left, isAutoStop); break;
                    }
                    break;

                // FlexionCaderaSedentacion uses the same slot, side, isAutoStop order as
                // Rodilla_Boca.
                case "TelmeVik_FlexionCaderaSedentacion_Der":
                    string name_telmevik_FlexionCaderaSedentacion_Der = "Flexion_Cadera【Der】";
                    if (specialName != "")
                    {
                        name_telmevik_FlexionCaderaSedentacion_Der = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlexionCaderaSedentacion(0, Side.Right, isAutoStop); break;
                        case 1: measureControlPlay1 = new FlexionCaderaSedentacion(1, Side.Right, isAutoStop); break;
                        case 2: measureControlPlay2 = new FlexionCaderaSedentacion(2, Side.Right, isAutoStop); break;
                    }
                    break;

                case "TelmeVik_FlexionCaderaSedentacion_Izq":
                    string name_telmevik_FlexionCaderaSedentacion_Izq = "Flexion_Cadera【Izq】";
                    if (specialName != "")
                    {
                        name_telmevik_FlexionCaderaSedentacion_Izq = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlexionCaderaSedentacion(0, Side.Left, isAutoStop); break;
                        case 1: measureControlPlay1 = new FlexionCaderaSedentacion(1, Side.Left, isAutoStop); break;
                        case 2: measureControlPlay2 = new FlexionCaderaSedentacion(2, Side.Left, isAutoStop); break;
                    }
                    break;

                // Giro180_Marcha takes only the slot and isAutoStop; it has no side variants.
                case "TelmeVik_Giro180_Marcha":
                    string name_telmevik_Giro180_Marcha = "TelmeVik_Giro180_Marcha";
                    if (specialName != "")
                    {
                        name_telmevik_Giro180_Marcha = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new Giro180_Marcha(0, isAutoStop); break;
                        case 1: measureControlPlay1 = new Giro180_Marcha(1, isAutoStop); break;
                        case 2: measureControlPlay2 = new Giro180_Marcha(2, isAutoStop); break;
                    }
                    break;

                // FlexionCodo_HombroEnAbduccion again takes slot, side and isAutoStop.
                case "TelmeVik_FlexionCodo_HombroEnAbduccion_Der":
                    string name_telmevik_FlexionCodo_HombroEnAbduccion_Der = "FlexionCodo_HombroEnAbduccion【Der】";
                    if (specialName != "")
                    {
                        name_telmevik_FlexionCodo_HombroEnAbduccion_Der = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlexionCodo_HombroEnAbduccion(0, Side.Right, isAutoStop); break;
                        case 1: measureControlPlay1 = new FlexionCodo_HombroEnAbduccion(1, Side.Right, isAutoStop); break;
                        case 2: measureControlPlay2 = new FlexionCodo_HombroEnAbduccion(2, Side.Right, isAutoStop); break;
                    }
                    break;

                case "TelmeVik_FlexionCodo_HombroEnAbduccion_Izq":
                    string name_telmevik_FlexionCodo_HombroEnAbduccion_Izq = "FlexionCodo_HombroEnAbduccion【Izq】";
                    if (specialName != "")
                    {
                        name_telmevik_FlexionCodo_HombroEnAbduccion_Izq = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlexionCodo_HombroEnAbduccion(0, Side.Left, isAutoStop); break;
                        case 1: measureControlPlay1 = new FlexionCodo_HombroEnAbduccion(1, Side.Left, isAutoStop); break;
                        case 2: measureControlPlay2 = new FlexionCodo_HombroEnAbduccion(2, Side.Left, isAutoStop); break;
                    }
                    break;

                // MedicionColumna here and StandingBalance below are constructed from the slot
                // number alone.
                case "TelmeVik_MedicionColumna":
                    string name_TelmeVik_MedicionColumna = "Medicion_Columna";
                    if (specialName != "")
                    {
                        name_TelmeVik_MedicionColumna = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new MedicionColumna(0); break;
                        case 1: measureControlPlay1 = new MedicionColumna(1); break;
                        case 2: measureControlPlay2 = new MedicionColumna(2); break;
                    }
                    break;

                case "TelmeVik_StandingBalance":
                    string name_StandingBalance = "Equilibrio_Bipedestación";
                    if (specialName != "")
                    {
                        name_StandingBalance = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new StandingBalance(0); break;
                        case 1: measureControlPlay1 = new StandingBalance(1); break;
                        case 2: measureControlPlay2 = new StandingBalance(2); break;
                    }
                    break;

                // FunctionalReach takes the slot and the caller's isAutoStop.
                case "TelmeVik_FunctionalReach":
                    string name_functionReach = "Functional_Reach";
                    if (specialName != "")
                    {
                        name_functionReach = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FunctionalReach(0, isAutoStop); break;
                        case 1: measureControlPlay1 = new FunctionalReach(1, isAutoStop); break;
                        case 2: measureControlPlay2 = new FunctionalReach(2, isAutoStop); break;
                    }
                    break;
                // MedicionMarcha takes the same argument list as the 2019 walking classes, with
                // trailing value 3 and the walking resource title, which specialName can replace.
                case "TelmeVik_MedicionMarcha":
                    string name_WalkingMeasurement_TelmeVik = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking").ToString();
                    if (specialName != "")
                    {
                        name_WalkingMeasurement_TelmeVik = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new MedicionMarcha(name_WalkingMeasurement_TelmeVik, 0, isAutoStop, isSpecialAutoStart, 3); break;
                        case 1: measureControlPlay1 = new MedicionMarcha(name_WalkingMeasurement_TelmeVik, 1, isAutoStop, isSpecialAutoStart, 3); break;
                        case 2: measureControlPlay2 = new MedicionMarcha(name_WalkingMeasurement_TelmeVik, 2, isAutoStop, isSpecialAutoStart, 3); break;
                    }
                    break;
                // FlexionHombro places its trailing integer before isAutoStop: 2 for the 90 keys
                // and 3 for the 180 keys, the same values FlugMeyer_Flexión_Hombro receives for
                // its _90 and _180 keys.
                case "TelmeVik_Flexión_Hombro_90_Der":
                    string name_Flexión_Hombro90_Der = "Flexión_Hombro_90【Der】";
                    if (specialName != "")
                    {
                        name_Flexión_Hombro90_Der = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlexionHombro(name_Flexión_Hombro90_Der, Side.Right, 0, 2, isAutoStop); break;
                        case 1: measureControlPlay1 = new FlexionHombro(name_Flexión_Hombro90_Der, Side.Right, 1, 2, isAutoStop); break;
                        case 2: measureControlPlay2 = new FlexionHombro(name_Flexión_Hombro90_Der, Side.Right, 2, 2, isAutoStop); break;
                    }
                    break;

                case "TelmeVik_Flexión_Hombro_90_Izq":
                    string name_Flexión_Hombro_90_Izq = "Flexión_Hombro_90【Izq】";
                    if (specialName != "")
                    {
                        name_Flexión_Hombro_90_Izq = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlexionHombro(name_Flexión_Hombro_90_Izq, Side.Left, 0, 2, isAutoStop); break;
                        case 1: measureControlPlay1 = new FlexionHombro(name_Flexión_Hombro_90_Izq, Side.Left, 1, 2, isAutoStop); break;
                        case 2: measureControlPlay2 = new FlexionHombro(name_Flexión_Hombro_90_Izq, Side.Left, 2, 2, isAutoStop); break;
                    }
                    break;

                case "TelmeVik_Flexión_Hombro_180_Der":
                    string name_Flexión_Hombro_180_Der = "Flexión_Hombro_180【Der】";
                    if (specialName != "")
                    {
                        name_Flexión_Hombro_180_Der = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlexionHombro(name_Flexión_Hombro_180_Der, Side.Right, 0, 3, isAutoStop); break;
                        case 1: measureControlPlay1 = new FlexionHombro(name_Flexión_Hombro_180_Der, Side.Right, 1, 3, isAutoStop); break;
                        case 2: measureControlPlay2 = new FlexionHombro(name_Flexión_Hombro_180_Der, Side.Right, 2, 3, isAutoStop); break;
                    }
                    break;

                case "TelmeVik_Flexión_Hombro_180_Izq":
                    string name_Flexión_Hombro_180_Izq = "Flexión_Hombro_180【Izq】";
                    if (specialName != "")
                    {
                        name_Flexión_Hombro_180_Izq = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new FlexionHombro(name_Flexión_Hombro_180_Izq, Side.Left, 0, 3, isAutoStop); break;
                        case 1: measureControlPlay1 = new FlexionHombro(name_Flexión_Hombro_180_Izq, Side.Left, 1, 3, isAutoStop); break;
                        case 2: measureControlPlay2 = new FlexionHombro(name_Flexión_Hombro_180_Izq, Side.Left, 2, 3, isAutoStop); break;
                    }
                    break;
                #endregion TelmeVik

                // The default title is the last part of the key; the constructor takes title, slot
                // and isAutoStop.
                case "姿勢計測Basicコース_スクワット":
                    string name_姿勢計測Basicコース_スクワット = "スクワット";
                    if (specialName != "")
                    {
                        name_姿勢計測Basicコース_スクワット = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 姿勢計測Basicコース.スクワット(name_姿勢計測Basicコース_スクワット, 0, isAutoStop); break;
                        case 1: measureControlPlay1 = new 姿勢計測Basicコース.スクワット(name_姿勢計測Basicコース_スクワット, 1, isAutoStop); break;
                        case 2: measureControlPlay2 = new 姿勢計測Basicコース.スクワット(name_姿勢計測Basicコース_スクワット, 2, isAutoStop); break;
                    }
                    break;

                #region 腰回し

                // 腰回し takes title, slot and isAutoStop, with the key itself as default title.
                case "腰回し":
                    string name_腰回し = "腰回し";
                    if (specialName != "")
                    {
                        name_腰回し = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 腰回し(name_腰回し, 0, isAutoStop); break;
                        case 1: measureControlPlay1 = new 腰回し(name_腰回し, 1, isAutoStop); break;
                        case 2: measureControlPlay2 = new 腰回し(name_腰回し, 2, isAutoStop); break;
                    }
                    break;
                #endregion 腰回し

                #region IRSS
                // Both IRSS ankle keys build 足首グルグル and differ only in the TypeExercise value
                // passed last; each default title is the key without its IRSS_ prefix.
                case "IRSS_足首クルクル":
                    string name_IRSS_足首クルクル = "足首クルクル";
                    if (specialName != "")
                    {
                        name_IRSS_足首クルクル = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 足首グルグル(name_IRSS_足首クルクル, 0, 足首グルグル.TypeExercise.クルクル); break;
                        case 1: measureControlPlay1 = new 足首グルグル(name_IRSS_足首クルクル, 1, 足首グルグル.TypeExercise.クルクル); break;
                        case 2: measureControlPlay2 = new 足首グルグル(name_IRSS_足首クルクル, 2, 足首グルグル.TypeExercise.クルクル); break;
                    }
                    break;

                case "IRSS_足首背屈底屈":
                    string name_IRSS_足首背屈底屈 = "足首背屈底屈";
                    if (specialName != "")
                    {
                        name_IRSS_足首背屈底屈 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 足首グルグル(name_IRSS_足首背屈底屈, 0, 足首グルグル.TypeExercise.背屈底屈); break;
                        case 1: measureControlPlay1 = new 足首グルグル(name_IRSS_足首背屈底屈, 1, 足首グルグル.TypeExercise.背屈底屈); break;
                        case 2: measureControlPlay2 = new 足首グルグル(name_IRSS_足首背屈底屈, 2, 足首グルグル.TypeExercise.背屈底屈); break;
                    }
                    break;
                #endregion IRSS
                // The setting check takes only title and slot, with no auto-stop flag.
                case "IRSS_足首コースのセッティング確認":
                    string name_足首コースのセッティング確認 = "足首コースのセッティング確認";
                    if (specialName != "")
                    {
                        name_足首コースのセッティング確認 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 足首コースのセッティング確認(name_足首コースのセッティング確認, 0); break;
                        case 1: measureControlPlay1 = new 足首コースのセッティング確認(name_足首コースのセッティング確認, 1); break;
                        case 2: measureControlPlay2 = new 足首コースのセッティング確認(name_足首コースのセッティング確認, 2); break;
                    }
                    break;
                #region 立ち座り計測_今
                // This key and 立ち座り計測（面積） below build the same 立ち座り class with the same arguments,
                // so only the default title tells their windows apart.
                case "立ち座り計測":
                    string name_立ち座り計測 = "立ち座り計測";
                    if (specialName != "")
                    {
                        name_立ち座り計測 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 立ち座り(name_立ち座り計測, 0, isAutoStop); break;
                        case 1: measureControlPlay1 = new 立ち座り(name_立ち座り計測, 1, isAutoStop); break;
                        case 2: measureControlPlay2 = new 立ち座り(name_立ち座り計測, 2, isAutoStop); break;
                    }
                    break;
                #endregion 立ち座り計測_今

                #region 立ち座り計測（面積）
                case "立ち座り計測（面積）":
                    string name_立ち座り計測_面積 = "立ち座り計測（面積）";
                    if (specialName != "")
                    {
                        name_立ち座り計測_面積 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 立ち座り(name_立ち座り計測_面積, 0, isAutoStop); break;
                        case 1: measureControlPlay1 = new 立ち座り(name_立ち座り計測_面積, 1, isAutoStop); break;
                        case 2: measureControlPlay2 = new 立ち座り(name_立ち座り計測_面積, 2, isAutoStop); break;
                    }
                    break;
                #endregion 立ち座り計測（面積）

                #region ２ステップ計測
                // The key keeps the leading underscore of the class name _２ステップ計測, while the
                // default title drops it.
                case "_２ステップ計測":
                    string name_２ステップ計測 = "２ステップ計測";
                    if (specialName != "")
                    {
                        name_２ステップ計測 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new _２ステップ計測(name_２ステップ計測, 0, isAutoStop); break;
                        case 1: measureControlPlay1 = new _２ステップ計測(name_２ステップ計測, 1, isAutoStop); break;
                        case 2: measureControlPlay2 = new _２ステップ計測(name_２ステップ計測, 2, isAutoStop); break;
                    }
                    break;
                #endregion ２ステップ計測

                #region 指で２の数字を描く計測

                case "指で２の数字を描く計測":
                    string name_指で２の数字を描く計測 = "指で２の数字を描く計測";
                    if (specialName != "")
                    {
                        name_指で２の数字を描く計測 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        // Only the live slot passes crop rectangles. Each Rect spans the two
                        // corner points given: the first is 90 wide and 25 high (x 565 to 655, y
                        // 415 to 440), the second 15 wide and 60 high (x 990 to 1005, y 840 to
                        // 900).
                        case 0: measureControlLive = new 指で描く計測(name_指で２の数字を描く計測, 0, Properties.Resources.FingerPaint_Number2, isAutoStop, cropSize1: new Rect(new System.Windows.Point(565, 415), new System.Windows.Point(655, 440)), cropSize2: new Rect(new System.Windows.Point(990, 840), new System.Windows.Point(1005, 900))); break;
                        // Playback windows omit cropSize1 and cropSize2, so the default values the
                        // constructor declares for those parameters apply.
                        case 1: measureControlPlay1 = new 指で描く計測(name_指で２の数字を描く計測, 1, Properties.Resources.FingerPaint_Number2, isAutoStop); break;
                        case 2: measureControlPlay2 = new 指で描く計測(name_指で２の数字を描く計測, 2, Properties.Resources.FingerPaint_Number2, isAutoStop); break;
                    }
                    break;
                #endregion  指で２の数字を描く計測

                #region TUG

                // The TUG default title comes from a resource key, while the neighbouring tests
                // use literal defaults.
                case "TUGテスト計測":
                    string name_TUGテスト = System.Windows.Application.Current.TryFindResource("MeasureControl_TUG_Title").ToString();
                    if (specialName != "")
                    {
                        name_TUGテスト = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new TUGテスト計測(name_TUGテスト, 0, isAutoStop); break;
                        case 1: measureControlPlay1 = new TUGテスト計測(name_TUGテスト, 1, isAutoStop); break;
                        case 2: measureControlPlay2 = new TUGテスト計測(name_TUGテスト, 2, isAutoStop); break;
                    }
                    break;
                #endregion TUG

                #region ファンクショナルリーチ
                case "ファンクショナルリーチテスト":
                    string name_ファンクショナルリーチテスト = "ファンクショナルリーチテスト";
                    if (specialName != "")
                    {
                        name_ファンクショナルリーチテスト = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ファンクショナルリーチテスト(name_ファンクショナルリーチテスト, 0, isAutoStop); break;
                        case 1: measureControlPlay1 = new ファンクショナルリーチテスト(name_ファンクショナルリーチテスト, 1, isAutoStop); break;
                        case 2: measureControlPlay2 = new ファンクショナルリーチテスト(name_ファンクショナルリーチテスト, 2, isAutoStop); break;
                    }
                    break;
                #endregion ファンクショナルリーチ

                #region この下はフィットネス

                // Fitness cases take title, slot and isAutoStop, with the key text as the default
                // title.
                case "バンザイしゃがみ込み":
                    string name_バンザイしゃがみ込み = "バンザイしゃがみ込み";
                    if (specialName != "")
                    {
                        name_バンザイしゃがみ込み = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new バンザイしゃがみ込み(name_バンザイしゃがみ込み, 0, isAutoStop); break;
                        case 1: measureControlPlay1 = new バンザイしゃがみ込み(name_バンザイしゃがみ込み, 1, isAutoStop); break;
                        case 2: measureControlPlay2 = new バンザイしゃがみ込み(name_バンザイしゃがみ込み, 2, isAutoStop); break;
                    }
                    break;

                case "しなやかさ計測":
                    string name_しなやかさ計測 = "しなやかさ計測";
                    if (specialName != "")
                    {
                        name_しなやかさ計測 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new しなやかさ計測(name_しなやかさ計測, 0, isAutoStop); break;
                        case 1: measureControlPlay1 = new しなやかさ計測(name_しなやかさ計測, 1, isAutoStop); break;
                        case 2: measureControlPlay2 = new しなやかさ計測(name_しなやかさ計測, 2, isAutoStop); break;
                    }
                    break;
                #endregion この上はフィットネス

                #region この下はモーションドローイング

                #region なぞり

                // Both tracking keys build one class and choose the tracked joint, WristLeft or
                // WristRight, as the third argument; the default title is the key.
                case "TrackingAreaSpeed_LeftArm":
                    string name_トラッキングエリアスピード_左上肢コース = "TrackingAreaSpeed_LeftArm";
                    if (specialName != "")
                    {
                        name_トラッキングエリアスピード_左上肢コース = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new TrackingWrist_AreaSpeed_上肢コース(name_トラッキングエリアスピード_左上肢コース, 0, JointType.WristLeft, isAutoStop); break;
                        case 1: measureControlPlay1 = new TrackingWrist_AreaSpeed_上肢コース(name_トラッキングエリアスピード_左上肢コース, 1, JointType.WristLeft, isAutoStop); break;
                        case 2: measureControlPlay2 = new TrackingWrist_AreaSpeed_上肢コース(name_トラッキングエリアスピード_左上肢コース, 2, JointType.WristLeft, isAutoStop); break;
                    }
                    break;

                case "TrackingAreaSpeed_RightArm":
                    string name_トラッキングエリアスピード_右上肢コース = "TrackingAreaSpeed_RightArm";
                    if (specialName != "")
                    {
                        name_トラッキングエリアスピード_右上肢コース = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new TrackingWrist_AreaSpeed_上肢コース(name_トラッキングエリアスピード_右上肢コース, 0, JointType.WristRight, isAutoStop); break;
                        case 1: measureControlPlay1 = new TrackingWrist_AreaSpeed_上肢コース(name_トラッキングエリアスピード_右上肢コース, 1, JointType.WristRight, isAutoStop); break;
                        case 2: measureControlPlay2 = new TrackingWrist_AreaSpeed_上肢コース(name_トラッキングエリアスピード_右上肢コース, 2, JointType.WristRight, isAutoStop); break;
                    }
                    break;

                // 片足立ち takes side before isAutoStop, after title and slot.
                case "片足立ち_左":
                    string name_片足立ち_左 = "片足立ち_左";
                    if (specialName != "")
                    {
                        name_片足立ち_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 片足立ち(name_片足立ち_左, 0, Side.Left, isAutoStop); break;
                        case 1: measureControlPlay1 = new 片足立ち(name_片足立ち_左, 1, Side.Left, isAutoStop); break;
                        case 2: measureControlPlay2 = new 片足立ち(name_片足立ち_左, 2, Side.Left, isAutoStop); break;
                    }
                    break;

                case "片足立ち_右":
                    string name_片足立ち_右 = "片足立ち_右";
                    if (specialName != "")
                    {
                        name_片足立ち_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 片足立ち(name_片足立ち_右, 0, Side.Right, isAutoStop); break;
                        case 1: measureControlPlay1 = new 片足立ち(name_片足立ち_右, 1, Side.Right, isAutoStop); break;
                        case 2: measureControlPlay2 = new 片足立ち(name_片足立ち_右, 2, Side.Right, isAutoStop); break;
                    }
                    break;

                // The OFB002 keys reuse the plain 片足立ち default titles, so without specialName
                // their windows carry the same titles as the 片足立ち_左 and 片足立ち_右 windows.
                case "片足立ち_OFB002_左":
                    string name_片足立ち2_左 = "片足立ち_左";
                    if (specialName != "")
                    {
                        name_片足立ち2_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 片足立ち_OFB002(name_片足立ち2_左, 0, Side.Left, isAutoStop); break;
                        case 1: measureControlPlay1 = new 片足立ち_OFB002(name_片足立ち2_左, 1, Side.Left, isAutoStop); break;
                        case 2: measureControlPlay2 = new 片足立ち_OFB002(name_片足立ち2_左, 2, Side.Left, isAutoStop); break;
                    }
                    break;

                case "片足立ち_OFB002_右":
                    string name_片足立ち2_右 = "片足立ち_右";
                    if (specialName != "")
                    {
                        name_片足立ち2_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 片足立ち_OFB002(name_片足立ち2_右, 0, Side.Right, isAutoStop); break;
                        case 1: measureControlPlay1 = new 片足立ち_OFB002(name_片足立ち2_右, 1, Side.Right, isAutoStop); break;
                        case 2: measureControlPlay2 = new 片足立ち_OFB002(name_片足立ち2_右, 2, Side.Right, isAutoStop); break;
                    }
                    break;
                #endregion  なぞり

                #region 運動機能計測

                // Both seated-posture keys build 車いす座位姿勢 from the slot number alone.
                case "運動機能計測_座位姿勢":
                case "運動機能計測_車いす座位姿勢":
                    string name_運動機能計測_座位姿勢 = "座位姿勢";
                    if (specialName != "")
                    {
                        name_運動機能計測_座位姿勢 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 車いす座位姿勢(0); break;
                        case 1: measureControlPlay1 = new 車いす座位姿勢(1); break;
                        case 2: measureControlPlay2 = new 車いす座位姿勢(2); break;
                    }
                    break;

                // The 運動機能計測 joint classes, 上肢 through 足関節, are built from the slot followed by
                // the side.
                case "運動機能計測_上肢_右":
                    string name_運動機能計測_上肢_右 = "上肢　右";
                    if (specialName != "")
                    {
                        name_運動機能計測_上肢_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 上肢(0, Side.Right); break;
                        case 1: measureControlPlay1 = new 上肢(1, Side.Right); break;
                        case 2: measureControlPlay2 = new 上肢(2, Side.Right); break;
                    }
                    break;

                case "運動機能計測_上肢_左":
                    string name_運動機能計測_上肢_左 = "上肢　左";
                    if (specialName != "")
                    {
                        name_運動機能計測_上肢_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 上肢(0, Side.Left); break;
                        case 1: measureControlPlay1 = new 上肢(1, Side.Left); break;
                        case 2: measureControlPlay2 = new 上肢(2, Side.Left); break;
                    }
                    break;

                case "運動機能計測_手指_右":
                    string name_運動機能計測_手指_右 = "手指　右";
                    if (specialName != "")
                    {
                        name_運動機能計測_手指_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 手指(0, Side.Right); break;
                        case 1: measureControlPlay1 = new 手指(1, Side.Right); break;
                        case 2: measureControlPlay2 = new 手指(2, Side.Right); break;
                    }
                    break;
                case "運動機能計測_手指_左":
                    string name_運動機能計測_手指_左 = "手指　左";
                    if (specialName != "")
                    {
                        name_運動機能計測_手指_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 手指(0, Side.Left); break;
                        case 1: measureControlPlay1 = new 手指(1, Side.Left); break;
                        case 2: measureControlPlay2 = new 手指(2, Side.Left); break;
                    }
                    break;

                case "運動機能計測_股関節_右":
                    string name_運動機能計測_股関節_右 = "股関節　右";
                    if (specialName != "")
                    {
                        name_運動機能計測_股関節_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 股関節(0, Side.Right); break;
                        case 1: measureControlPlay1 = new 股関節(1, Side.Right); break;
                        case 2: measureControlPlay2 = new 股関節(2, Side.Right); break;
                    }
                    break;
                case "運動機能計測_股関節_左":
                    string name_運動機能計測_股関節_左 = "股関節　左";
                    if (specialName != "")
                    {
                        name_運動機能計測_股関節_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 股関節(0, Side.Left); break;
                        case 1: measureControlPlay1 = new 股関節(1, Side.Left); break;
                        case 2: measureControlPlay2 = new 股関節(2, Side.Left); break;
                    }
                    break;

                case "運動機能計測_膝関節_右":
                    string name_運動機能計測_膝関節_右 = "膝関節　右";
                    if (specialName != "")
                    {
                        name_運動機能計測_膝関節_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 膝関節(0, Side.Right); break;
                        case 1: measureControlPlay1 = new 膝関節(1, Side.Right); break;
                        case 2: measureControlPlay2 = new 膝関節(2, Side.Right); break;
                    }
                    break;

                case "運動機能計測_膝関節_左":
                    string name_運動機能計測_膝関節_左 = "膝関節　左";
                    if (specialName != "")
                    {
                        name_運動機能計測_膝関節_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 膝関節(0, Side.Left); break;
                        case 1: measureControlPlay1 = new 膝関節(1, Side.Left); break;
                        case 2: measureControlPlay2 = new 膝関節(2, Side.Left); break;
                    }
                    break;

                case "運動機能計測_足関節_右":
                    string name_運動機能計測_足関節_右 = "足関節　右";
                    if (specialName != "")
                    {
                        name_運動機能計測_足関節_右 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 足関節(0, Side.Right); break;
                        case 1: measureControlPlay1 = new 足関節(1, Side.Right); break;
                        case 2: measureControlPlay2 = new 足関節(2, Side.Right); break;
                    }
                    break;

                case "運動機能計測_足関節_左":
                    string name_運動機能計測_足関節_左 = "足関節　左";
                    if (specialName != "")
                    {
                        name_運動機能計測_足関節_左 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 足関節(0, Side.Left); break;
                        case 1: measureControlPlay1 = new 足関節(1, Side.Left); break;
                        case 2: measureControlPlay2 = new 足関節(2, Side.Left); break;
                    }
                    break;

                // 立位姿勢 is built from the slot alone.
                case "運動機能計測_立位姿勢":
                    string name_運動機能計測_立位姿勢 = "立位姿勢";
                    if (specialName != "")
                    {
                        name_運動機能計測_立位姿勢 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 立位姿勢(0); break;
                        case 1: measureControlPlay1 = new 立位姿勢(1); break;
                        case 2: measureControlPlay2 = new 立位姿勢(2); break;
                    }
                    break;
                // 運動機能計測.立ち座り gets the constant true in the position where the other 立ち座り cases
                // pass the caller's isAutoStop, so this key does not follow isAutoStop.
                case "運動機能計測_立ち座り":
                    string name_運動機能計測_立ち座り = "立ち座り";
                    if (specialName != "")
                    {
                        name_運動機能計測_立ち座り = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 運動機能計測.立ち座り(name_運動機能計測_立ち座り, 0, true); break;
                        case 1: measureControlPlay1 = new 運動機能計測.立ち座り(name_運動機能計測_立ち座り, 1, true); break;
                        case 2: measureControlPlay2 = new 運動機能計測.立ち座り(name_運動機能計測_立ち座り, 2, true); break;
                    }
                    break;

                // Here isAutoStop comes from the caller but isSpecialAutoStart is fixed to false;
                // the trailing value is 3, as in the 2019 walking cases.
                case "運動機能計測_歩行計測＿2019":
                    string name_運動機能計測_歩行計測 = "歩行計測";
                    if (specialName != "")
                    {
                        name_運動機能計測_歩行計測 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new 運動機能計測.歩行計測(name_運動機能計測_歩行計測, 0, isAutoStop, false, 3); break;
                        case 1: measureControlPlay1 = new 運動機能計測.歩行計測(name_運動機能計測_歩行計測, 1, isAutoStop, false, 3); break;
                        case 2: measureControlPlay2 = new 運動機能計測.歩行計測(name_運動機能計測_歩行計測, 2, isAutoStop, false, 3); break;
                    }
                    break;

                // Several ADL constructors take only the slot, passed as auxTypeScreen itself,
                // which inside each arm equals the literal the other cases write.
                case "ADL運動機能計測_座位":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_座位(auxTypeScreen); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_座位(auxTypeScreen); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_座位(auxTypeScreen); break;
                    }
                    break;

                case "ADL運動機能計測_上肢":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_上肢(auxTypeScreen); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_上肢(auxTypeScreen); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_上肢(auxTypeScreen); break;
                    }
                    break;

                // ADL hip and knee classes take the slot and then the side.
                case "ADL運動機能計測_股関節_右":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_股関節(0, Side.Right); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_股関節(1, Side.Right); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_股関節(2, Side.Right); break;
                    }
                    break;

                case "ADL運動機能計測_股関節_左":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_股関節(0, Side.Left); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_股関節(1, Side.Left); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_股関節(2, Side.Left); break;
                    }
                    break;

                case "ADL運動機能計測_膝関節_右":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_膝関節(0, Side.Right); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_膝関節(1, Side.Right); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_膝関節(2, Side.Right); break;
                    }
                    break;

                case "ADL運動機能計測_膝関節_左":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_膝関節(0, Side.Left); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_膝関節(1, Side.Left); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_膝関節(2, Side.Left); break;
                    }
                    break;

                // ADL 立ち座り, like 運動機能計測.立ち座り, gets the constant true where other cases pass
                // isAutoStop.
                case "ADL運動機能計測_立ち座り":
                    string name_ADL運動機能計測_立ち座り = "立ち座り";
                    if (specialName != "")
                    {
                        name_ADL運動機能計測_立ち座り = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_立ち座り(name_ADL運動機能計測_立ち座り, 0, true); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_立ち座り(name_ADL運動機能計測_立ち座り, 1, true); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_立ち座り(name_ADL運動機能計測_立ち座り, 2, true); break;
                    }
                    break;

                case "ADL運動機能計測_立位":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_立位(auxTypeScreen); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_立位(auxTypeScreen); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_立位(auxTypeScreen); break;
                    }
                    break;

                // ADL walking fixes isSpecialAutoStart to false and passes trailing value 3,
                // taking isAutoStop from the caller.
                case "ADL運動機能計測_歩行計測":
                    string name_ADL運動機能計測_歩行計測 = "歩行計測";
                    if (specialName != "")
                    {
                        name_ADL運動機能計測_歩行計測 = specialName;
                    }
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_歩行計測(name_ADL運動機能計測_歩行計測, 0, isAutoStop, false, 3); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_歩行計測(name_ADL運動機能計測_歩行計測, 1, isAutoStop, false, 3); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_歩行計測(name_ADL運動機能計測_歩行計測, 2, isAutoStop, false, 3); break;
                    }
                    break;
                case "ADL運動機能計測_前方リーチ":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_前方リーチ(auxTypeScreen); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_前方リーチ(auxTypeScreen); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_前方リーチ(auxTypeScreen); break;
                    }
                    break;

                // Lateral reach takes the slot and then the side; the forward reach above has no
                // side.
                case "ADL運動機能計測_側方リーチ_左":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_側方リーチ(auxTypeScreen, Side.Left); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_側方リーチ(auxTypeScreen, Side.Left); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_側方リーチ(auxTypeScreen, Side.Left); break;
                    }
                    break;

                case "ADL運動機能計測_側方リーチ_右":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_側方リーチ(auxTypeScreen, Side.Right); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_側方リーチ(auxTypeScreen, Side.Right); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_側方リーチ(auxTypeScreen, Side.Right); break;
                    }
                    break;

                case "ADL運動機能計測_着座":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_着座(auxTypeScreen); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_着座(auxTypeScreen); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_着座(auxTypeScreen); break;
                    }
                    break;

                case "ADL運動機能計測_スクワット":
                    switch (auxTypeScreen)
                    {
                        case 0: measureControlLive = new ADL運動機能計測_スクワット(auxTypeScreen); break;
                        case 1: measureControlPlay1 = new ADL運動機能計測_スクワット(auxTypeScreen); break;
                        case 2: measureControlPlay2 = new ADL運動機能計測_スクワット(auxTypeScreen); break;
                    }
                    break;

                #endregion 運動機能計測


                    #endregion モーションドローイング
            }

            // Set-up runs only for the slot just loaded and only when its field is not null, which
            // excludes unknown keys and slot values outside 0 to 2.
            if (auxTypeScreen == 0)
            {
                if (measureControlLive != null)
                {
                    // The window is handed to ChargeDataBinding as a FrameworkElement before it is
                    // shown.
                    MainWindow.ChargeDataBinding((FrameworkElement)measureControlLive);
                    // Owner and CenterOwner are set before Show because WPF applies
                    // WindowStartupLocation only when a window first opens; an owned window also
                    // stays above its owner.
                    measureControlLive.Owner = MainWindow.myMainWindows;
                    measureControlLive.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    // For slot 0 the hiding condition also requires that no course is executing;
                    // the playback slots test NotShow_ToolPanel alone.
                    if (WorkSpace.NotShow_ToolPanel && CourseExecuteHelper.courseExecuteActive == false)
                    {
                        measureControlLive.Visibility = System.Windows.Visibility.Hidden;
                    }

                    measureControlLive.Show();

                    // Geometry is read after Show, once CenterOwner has placed the window, so
                    // these are the centered values that Center_MeasureControl,
                    // Side_MeasureControl and Window_Minimize reuse.
                    TopPos_Live = measureControlLive.Top;
                    LeftPos_Live = measureControlLive.Left;
                    Height_Live = measureControlLive.Height;
                    Width_Live = measureControlLive.Width;

                    // Each newly built window gets the handler, so closing a window of any slot
                    // can clear the live comment.
                    measureControlLive.Closed += MeasureHelper_Closed;
                }
            }
            else if (auxTypeScreen == 1)
            {
                if (measureControlPlay1 != null)
                {
                    MainWindow.ChargeDataBinding((FrameworkElement)measureControlPlay1);
                    measureControlPlay1.Owner = MainWindow.myMainWindows;
                    measureControlPlay1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    if (WorkSpace.NotShow_ToolPanel)
                    {
                        measureControlPlay1.Visibility = System.Windows.Visibility.Hidden;
                    }
                    measureControlPlay1.Show();
                    // The course result window, when open, is activated after the slot 1 window
                    // appears, so the new playback window does not keep the focus.
                    if (CourseResultHelper.myCourseResult != null) CourseResultHelper.myCourseResult.Activate();

                    TopPos_Play1 = measureControlPlay1.Top;
                    LeftPos_Play1 = measureControlPlay1.Left;
                    Height_Play1 = measureControlPlay1.Height;
                    Width_Play1 = measureControlPlay1.Width;

                    measureControlPlay1.Closed += MeasureHelper_Closed;
                }
            }
            else if (auxTypeScreen == 2)
            {
                if (measureControlPlay2 != null)
                {
                    MainWindow.ChargeDataBinding((FrameworkElement)measureControlPlay2);
                    measureControlPlay2.Owner = MainWindow.myMainWindows;
                    measureControlPlay2.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    if (WorkSpace.NotShow_ToolPanel)
                    {
                        measureControlPlay2.Visibility = System.Windows.Visibility.Hidden;
                    }
                    measureControlPlay2.Show();

                    TopPos_Play2 = measureControlPlay2.Top;
                    LeftPos_Play2 = measureControlPlay2.Left;
                    Height_Play2 = measureControlPlay2.Height;
                    Width_Play2 = measureControlPlay2.Width;

                    measureControlPlay2.Closed += MeasureHelper_Closed;
                }
            }
        }

        /// <summary>
        /// Shared by all three slots. Outside training mode every close clears
        /// WorkSpace.liveComment, including the closes Close_MeasureControl makes when a slot is
        /// reloaded; in training mode the comment is kept.
        /// </summary>
        private static void MeasureHelper_Closed(object sender, EventArgs e)
        {
            if (WorkSpace.trainingMode == false)
            {
                WorkSpace.liveComment = "";
            }
        }

        /// <summary>
        /// Queues Hide on the window's dispatcher and returns at once, so the window may still be
        /// visible when the caller continues. The lambda reads the static field again when it runs,
        /// so it acts on whatever window the slot holds at that moment; any failure, including a
        /// field cleared in between, is logged at Debug level and swallowed. A slot that is null at
        /// call time queues nothing.
        /// </summary>
        public static void Hide_MeasureControl(byte typeScreen)
        {
            if (typeScreen == 0)
            {
                if (measureControlLive != null)
                {
                    measureControlLive.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlLive.Hide();
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
            }
            else if (typeScreen == 1)
            {
                if (measureControlPlay1 != null)
                {
                    measureControlPlay1.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlPlay1.Hide();
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
            }
            else if (typeScreen == 2)
            {
                if (measureControlPlay2 != null)
                {
                    measureControlPlay2.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlPlay2.Hide();
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
            }
        }

        /// <summary>
        /// Slot 0 is shown synchronously with Invoke, so it is visible when this returns; slots 1
        /// and 2 are queued with BeginInvoke as in Hide_MeasureControl. Showing a window that has
        /// already been closed throws in WPF, and that exception is only logged.
        /// </summary>
        public static void Show_MeasureControl(byte typeScreen)
        {
            if (typeScreen == 0)
            {
                if (measureControlLive != null)
                {
                    measureControlLive.Dispatcher.Invoke
                    (
                    new Action(() =>
                    {
                        try
                        {
                            measureControlLive.Show();
                        }
                        catch (Exception ex)
                        {
                            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                        }
                    }
                    ));
                }
            }
            else if (typeScreen == 1)
            {
                if (measureControlPlay1 != null)
                {
                    measureControlPlay1.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlPlay1.Show();
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }

            }
            else if (typeScreen == 2)
            {
                if (measureControlPlay2 != null)
                {
                    measureControlPlay2.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlPlay2.Show();
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
            }
        }

        /// <summary>
        /// Places the side-layout window with its left edge at left; unlike
        /// SideRight_MeasureControl, no conversion is needed.
        /// </summary>
        public static void SideLeft_MeasureControl(byte typeScreen, double top, double left)
        {
            double dlbLeftPosition = left;
            Side_MeasureControl(typeScreen, top, dlbLeftPosition);
        }

        /// <summary>
        /// Turns a right-edge coordinate into the left edge Side_MeasureControl needs, using half
        /// the width stored at show time, which is the width the window gets in the side layout.
        /// Example: stored width 800 and right 1920 give left 1520, so the 400-wide window ends at
        /// 1920. An empty slot leaves left at 0, and Side_MeasureControl then does nothing for it.
        /// </summary>
        public static void SideRight_MeasureControl(byte typeScreen, double top, double right)
        {
            double dlbLeftPosition = 0;
            switch (typeScreen)
            {
                case 0:
                    if (measureControlLive != null)
                    {
                        dlbLeftPosition = right - Width_Live / 2.0;
                    }
                    break;
                case 1:
                    if (measureControlPlay1 != null)
                    {
                        dlbLeftPosition = right - Width_Play1 / 2.0;
                    }
                    break;
                case 2:
                    if (measureControlPlay2 != null)
                    {
                        dlbLeftPosition = right - Width_Play2 / 2.0;
                    }
                    break;
            }

            Side_MeasureControl(typeScreen, top, dlbLeftPosition);
        }

        /// <summary>
        /// Switches a slot to its side layout: width halved, height derived, position set and
        /// dragging turned off. The height expression simplifies to stored height × 0.6 + 40 for a
        /// non-zero stored width, so 600 gives 400. Sizes always come from the stored show-time
        /// geometry, so repeated calls give the same size rather than halving again.
        /// </summary>
        private static void Side_MeasureControl(byte typeScreen, double top, double left)
        {
            if (typeScreen == 0)
            {
                if (measureControlLive != null)
                {
                    measureControlLive.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlLive.Height = Height_Live * (Width_Live / 2.0) / Width_Live * 1.2 + 40;
                             measureControlLive.Width = Width_Live / 2.0;
                             measureControlLive.Top = top;
                             measureControlLive.Left = left;
                             // Dragging is turned off in the side layout; Center_MeasureControl
                             // turns it back on.
                             measureControlLive.IsMovable = false;
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
                // Cleared on the calling thread at once, before the queued resize runs, so a
                // following Window_Minimize call minimizes rather than restoring an old height.
                isMinimize_live = false;
            }
            else if (typeScreen == 1)
            {
                if (measureControlPlay1 != null)
                {
                    measureControlPlay1.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlPlay1.Height = Height_Play1 * (Width_Play1 / 2.0) / Width_Play1 * 1.2 + 40;
                             measureControlPlay1.Width = Width_Play1 / 2.0;
                             measureControlPlay1.Top = top;
                             measureControlPlay1.Left = left;
                             measureControlPlay1.IsMovable = false;
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
                isMinimize_play1 = false;
            }
            else if (typeScreen == 2)
            {
                if (measureControlPlay2 != null)
                {
                    measureControlPlay2.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlPlay2.Height = Height_Play2 * (Width_Play2 / 2.0) / Width_Play2 * 1.2 + 40;
                             measureControlPlay2.Width = Width_Play2 / 2.0;
                             measureControlPlay2.Top = top;
                             measureControlPlay2.Left = left;
                             measureControlPlay2.IsMovable = false;
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
                isMinimize_play2 = false;
            }
        }


        /// <summary>
        /// Returns a slot to the size and position stored at show time and allows moving again,
        /// undoing Side_MeasureControl and any minimize. Slot 0 uses synchronous Invoke and is
        /// restored when this returns; slots 1 and 2 are queued with BeginInvoke.
        /// </summary>
        public static void Center_MeasureControl(byte typeScreen)
        {
            if (typeScreen == 0)
            {
                if (measureControlLive != null)
                {
                    measureControlLive.Dispatcher.Invoke(
                     new Action(() =>
                     {
                         try
                         {
                             measureControlLive.Height = Height_Live;
                             measureControlLive.Width = Width_Live;
                             measureControlLive.Top = TopPos_Live;
                             measureControlLive.Left = LeftPos_Live;
                             measureControlLive.IsMovable = true;
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
                // Reset so the next Window_Minimize call minimizes; the height saved by an earlier
                // minimize is overwritten then, not reused.
                isMinimize_live = false;
            }
            else if (typeScreen == 1)
            {
                if (measureControlPlay1 != null)
                {
                    measureControlPlay1.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlPlay1.Height = Height_Play1;
                             measureControlPlay1.Width = Width_Play1;
                             measureControlPlay1.Top = TopPos_Play1;
                             measureControlPlay1.Left = LeftPos_Play1;
                             measureControlPlay1.IsMovable = true;
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
                isMinimize_play1 = false;
            }
            else if (typeScreen == 2)
            {
                if (measureControlPlay2 != null)
                {
                    measureControlPlay2.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal, (Action)(() =>
                     {
                         try
                         {
                             measureControlPlay2.Height = Height_Play2;
                             measureControlPlay2.Width = Width_Play2;
                             measureControlPlay2.Top = TopPos_Play2;
                             measureControlPlay2.Left = LeftPos_Play2;
                             measureControlPlay2.IsMovable = true;
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
                isMinimize_play2 = false;
            }
        }

        /// <summary>
        /// The window is closed at once, before the caller can store a new one, so its closing
        /// handlers run first; the field is then set to null if it still holds that window.
        /// </summary>
        public static void Close_MeasureControl(byte typeScreen)
        {
            if (typeScreen == 0)
            {
                if (measureControlLive != null)
                {
                    // A local copy is taken so the lambda closes this exact window, and so the
                    // comparison after Close can tell whether the field was given a newer window
                    // while the close ran, in which case the newer one is kept.
                    MeasureControl oldLive = measureControlLive;
                    // DispatcherPriority.Send runs the close ahead of other queued work, and
                    // Invoke blocks until it is done. If Close or its handlers throw, the
                    // exception is logged and the field keeps the old reference.
                    measureControlLive.Dispatcher.Invoke(
                     DispatcherPriority.Send, (Action)(() =>
                     {
                         try
                         {
                             oldLive.Close();
                             if (measureControlLive == oldLive) measureControlLive = null;
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
            }
            else if (typeScreen == 1)
            {
                if (measureControlPlay1 != null)
                {
                    MeasureControl oldPlay1 = measureControlPlay1;
                    measureControlPlay1.Dispatcher.Invoke(
                     DispatcherPriority.Send, (Action)(() =>
                     {
                         try
                         {
                             oldPlay1.Close();
                             if (measureControlPlay1 == oldPlay1) measureControlPlay1 = null;
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
            }
            else if (typeScreen == 2)
            {
                if (measureControlPlay2 != null)
                {
                    MeasureControl oldPlay2 = measureControlPlay2;
                    measureControlPlay2.Dispatcher.Invoke(
                     DispatcherPriority.Send, (Action)(() =>
                     {
                         try
                         {
                             oldPlay2.Close();
                             if (measureControlPlay2 == oldPlay2) measureControlPlay2 = null;
                         }
                         catch (Exception ex)
                         {
                             LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                         }
                     }));
                }
            }
        }

        /// <summary>
        /// Height saved when a slot is minimized and put back on the next toggle; it is only
        /// meaningful while the matching isMinimize flag is true.
        /// </summary>
        private static double currentHeight_live = 0;
        private static double currentHeight_play1 = 0;
        private static double currentHeight_play2 = 0;
        /// <summary>
        /// Toggle state per slot; Side_MeasureControl and Center_MeasureControl reset it to false
        /// without restoring the saved height.
        /// </summary>
        private static bool isMinimize_live = false;
        private static bool isMinimize_play1 = false;
        private static bool isMinimize_play2 = false;
        /// <summary>
        /// Toggles a slot between its current height and a 50-unit strip. Unlike the other window
        /// methods it changes the window directly, without the dispatcher, so it has to be called
        /// on the window's UI thread. Example: a 600-high window becomes 50 and returns to 600 on
        /// the next call.
        /// </summary>
        public static void Window_Minimize(int typeScreen)
        {
            // Pending messages of the calling thread are processed before the toggle.
            System.Windows.Forms.Application.DoEvents();
            if (typeScreen == 0)
            {
                if (measureControlLive != null)
                {
                    if (isMinimize_live == true)
                    {
                        isMinimize_live = false;
                        measureControlLive.Height = currentHeight_live;
                        // Restoring puts Top back to the show-time TopPos_Live, not the Top the
                        // window had before it was minimized, for example after
                        // Side_MeasureControl moved it.
                        measureControlLive.Top = TopPos_Live;
                    }
                    else
                    {
                        isMinimize_live = true;
                        currentHeight_live = measureControlLive.Height;
                        measureControlLive.Height = 50;
                        // Only slot 0 moves when minimized, to the value GetTopOfImageZone returns
                        // for view 2; the playback slots keep their Top.
                        measureControlLive.Top = WorkSpace.workSpace_view2.GetTopOfImageZone();
                    }
                }
            }
            else if (typeScreen == 1)
            {
                if (measureControlPlay1 != null)
                {
                    if (isMinimize_play1 == true)
                    {
                        isMinimize_play1 = false;
                        // Playback slots restore their height only; minimizing never changes their
                        // position.
                        measureControlPlay1.Height = currentHeight_play1;
                    }
                    else
                    {
                        isMinimize_play1 = true;
                        currentHeight_play1 = measureControlPlay1.Height;
                        measureControlPlay1.Height = 50;
                    }
                }
            }
            else if (typeScreen == 2)
            {
                if (measureControlPlay2 != null)
                {
                    if (isMinimize_play2 == true)
                    {
                        isMinimize_play2 = false;
                        measureControlPlay2.Height = currentHeight_play2;
                    }
                    else
                    {
                        isMinimize_play2 = true;
                        currentHeight_play2 = measureControlPlay2.Height;
                        measureControlPlay2.Height = 50;
                    }
                }
            }
        }

        #endregion Windows open-close

        #region Charge new joint values into the measure (from fixation or playing)
        /// <summary>
        /// Builds or updates the sphere list for one body. Each joint of the chosen body yields two
        /// positions, the floor-corrected one and the raw sensor one, both scaled by
        /// meterMultiplier. An empty or null list gets one new sphere per joint; otherwise the
        /// existing spheres are moved by index. With no bodies in the frame the list is left
        /// untouched.
        /// </summary>
        public static void Charge_NewJointsValues(ref SpheresList mySphereList, Microsoft.Kinect.Vector4 floorClipPlane,
                    List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, List<HandState> listHandLeftState, List<HandState> listHandRightState, short activeBody)
        {
            // Kinect camera-space positions are in meters; multiplying by 10 turns a joint 1.5 m
            // away into 15.
            float meterMultiplier = 10;

            Dictionary<JointType, Joint> LowJoints = new Dictionary<JointType, Joint>();
            Dictionary<JointType, Joint> HighJoints = new Dictionary<JointType, Joint>();

            IReadOnlyDictionary<JointType, Joint> joints = null;

            // With no bodies at all nothing below runs, and mySphereList is left as it came in,
            // null included.
            if (listOfjoints.Count > 0)
            {

                // An index at or past the end of the list falls back to the first body, so
                // activeBody 2 with two bodies uses body 0. A negative index leaves joints null,
                // so no spheres are added or moved, though a null list is still replaced by an
                // empty one.
                if (listOfjoints.Count <= activeBody)
                    activeBody = 0;

                if (activeBody >= 0)
                {
                    joints = listOfjoints[activeBody];

                    #region Low and High Joints
                    // Iterates by index with ElementAt, which enumerates the dictionary from the
                    // start each time; the order of LowJoints follows this enumeration and fixes
                    // which sphere index each joint gets.
                    for (int j = 0; j < joints.Count; j++)
                    {
                        // Joint is a value type, so each Add below stores a copy and the same
                        // local can be reused for the raw position without changing the corrected
                        // entry.
                        Joint tempJointCourbe = new Joint();
                        tempJointCourbe.JointType = joints.ElementAt(j).Value.JointType;
                        tempJointCourbe.TrackingState = joints.ElementAt(j).Value.TrackingState;
                        Vector3 positionOpenTK = new Vector3(joints.ElementAt(j).Value.Position.X, joints.ElementAt(j).Value.Position.Y, joints.ElementAt(j).Value.Position.Z);

                        //Camera piggy correction
                        if (MainWindow.Special_CameraAngle_Correct)
                        {
                            // The special floor plane from MainWindow takes precedence over the
                            // plane recorded with this frame; with neither flag set the corrected
                            // position equals the raw one.
                            positionOpenTK = _3D_geometric.AngleCorrect_Floor(positionOpenTK, MainWindow.Special_FloorPlane);
                        }
                        else if (MainWindow.CameraAngle_Correct)
                        {
                            positionOpenTK = _3D_geometric.AngleCorrect_Floor(positionOpenTK, floorClipPlane);
                        }

                        tempJointCourbe.Position.X = positionOpenTK.X;
                        tempJointCourbe.Position.Y = positionOpenTK.Y;
                        tempJointCourbe.Position.Z = positionOpenTK.Z;
                        LowJoints.Add(joints.ElementAt(j).Key, tempJointCourbe);

                        // HighJoints keeps the raw sensor position; each sphere receives the
                        // corrected triple first and the raw triple second.
                        tempJointCourbe.Position.X = joints.ElementAt(j).Value.Position.X;
                        tempJointCourbe.Position.Y = joints.ElementAt(j).Value.Position.Y;
                        tempJointCourbe.Position.Z = joints.ElementAt(j).Value.Position.Z;
                        HighJoints.Add(joints.ElementAt(j).Key, tempJointCourbe);
                    }
                    #endregion
                }

                Color color;
                color = Color.Green;

                #region Body : Boucle sur les spheres/joints
                // A new or emptied list is filled with one sphere per joint; afterwards spheres
                // are matched to joints only by index, so the joint order must stay the same from
                // frame to frame.
                if (mySphereList == null || mySphereList.Count == 0)
                {
                    if (mySphereList == null)
                    {
                        // Assigned through the ref parameter, so the caller's variable receives
                        // the new list.
                        mySphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
                    }
                    uint pointId = 0;

                    foreach (Joint j in LowJoints.Values)
                    {
                        // New spheres use the bone size from MainWindow for every joint, tracked
                        // or not, and record each joint's type and tracking state.
                        mySphereList.AddSphere(color, j.Position.X * meterMultiplier, j.Position.Y * meterMultiplier, j.Position.Z * meterMultiplier,
                        HighJoints[j.JointType].Position.X * meterMultiplier, HighJoints[j.JointType].Position.Y * meterMultiplier, HighJoints[j.JointType].Position.Z * meterMultiplier, MainWindow.sphereBoneRadio, (ushort)10, j.JointType, j.TrackingState);
                        pointId++;
                    }
                }
                else
                {
                    // Existing spheres are updated by index, counting from 0 in the same joint
                    // order used when they were created.
                    int pointId = 0;

                    foreach (Joint j in LowJoints.Values)
                    {
                        // Tracked joints keep the bone sphere size; inferred or untracked joints
                        // get 0.1 in that parameter. pointId advances for every joint either way,
                        // keeping the indexes aligned with creation order.
                        if (j.TrackingState == TrackingState.Tracked)
                        {
                            mySphereList.ModifPositionSphere(pointId++, j.Position.X * meterMultiplier, j.Position.Y * meterMultiplier, j.Position.Z * meterMultiplier,
                            HighJoints[j.JointType].Position.X * meterMultiplier, HighJoints[j.JointType].Position.Y * meterMultiplier, HighJoints[j.JointType].Position.Z * meterMultiplier, color, MainWindow.sphereBoneRadio, j.TrackingState);
                        }
                        else
                        {
                            mySphereList.ModifPositionSphere(pointId++, j.Position.X * meterMultiplier, j.Position.Y * meterMultiplier, j.Position.Z * meterMultiplier,
    HighJoints[j.JointType].Position.X * meterMultiplier, HighJoints[j.JointType].Position.Y * meterMultiplier, HighJoints[j.JointType].Position.Z * meterMultiplier, color, (float)0.1, j.TrackingState);
                        }
                    }
                }
                #endregion Body : Boucle sur les spheres/joints
            }
        }
        #endregion Charge new joint values into the measure (from fixation or playing)

        #region Playing analyze
        /// <summary>
        /// Reads the recorded body file of playback screen 1 or 2 and passes the sphere list and
        /// frame number to action_step_of_analize for each frame that has a body and at least one image. Any
        /// other screen returns with every out value zero. Exceptions propagate to the caller after
        /// the file is closed.
        /// </summary>
        public static void Generic_AnalyzeBody(byte typeScreen, Action<SpheresList, long> action_step_of_analize, out long init_frame, out long end_Frame, out TimeSpan startTime, out TimeSpan endTime, bool onlyFirstLast = false, Action<long, TimeSpan> frame_time = null)
        {
            // All outputs start at zero, so a slot without a player returns defined values.
            init_frame = 0;
            end_Frame = 0;
            startTime = TimeSpan.Zero;
            endTime = TimeSpan.Zero;

            string fileName;
            // Passed by reference to PlayFileGeneric_Open, which can replace this starting value
            // with the version of the file it opens; GetFrame then reads each frame with that
            // version.
            byte version = 3;
            FileStream file = null;
            List<long> ByteOffsetList = new List<long>();

            // The player's FileName is a recording folder; the body file and FileState.info are
            // both looked up inside it.
            if (typeScreen == 1) fileName = WorkSpace.workSpace_playerControl1.FileName;
            else if (typeScreen == 2) fileName = WorkSpace.workSpace_playerControl2.FileName;
            else return;

            try
            {
                long frameTime = 0;
                long frameCount = 0;
                TimeSpan FrameOffsetTime = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort imageCount = 0;
                List<IReadOnlyDictionary<JointType, Joint>> listOfjoints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> listHandLeftState = new List<HandState>();
                List<HandState> listHandRightState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> listOfJointOrientation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                // One sphere list serves the whole pass: the first Charge_NewJointsValues call
                // that finds it empty adds the spheres, later frames move them. Callbacks
                // therefore receive the same instance every time and must copy whatever they keep.
                SpheresList spheresList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // The body file name embeds the first 21 characters that follow the last backslash
                // of the folder path. Substring throws ArgumentOutOfRangeException when fewer than
                // 21 characters follow it, and that exception leaves this method.
                string formatedpath = fileName.Substring(fileName.LastIndexOf(@"\") + 1, 21);
                string path = "";
                path = System.IO.Path.Combine(fileName, "Kinect-Body-" + formatedpath + ".kb");

                // Returns a frame count that serves as the default last frame, and fills the
                // per-frame byte offsets used for seeking.
                long MaxFrameCount = BodyFile.PlayFileGeneric_Open(path, ref file, ref ByteOffsetList, ref version);

                // FileState.info in the same folder can narrow the range to a selected start and
                // end frame.
                FileStateSave fileState = new FileStateSave(fileName + "\\" + "FileState.info");
                // A stored selection is used only when both its start and its end are
                // non-negative; otherwise the whole file, frame 0 to MaxFrameCount, is read.
                if (fileState.fileStateInfo.Start_Frame >= 0 && fileState.fileStateInfo.End_Frame >= 0)
                {
                    init_frame = fileState.fileStateInfo.Start_Frame;
                    end_Frame = fileState.fileStateInfo.End_Frame;
                }
                else
                {
                    init_frame = 0;
                    end_Frame = MaxFrameCount;
                }

                // The range includes end_Frame. Frame numbers without a byte offset, such as an
                // end equal to the offset count, are skipped by the bounds check below.
                for (long Frame = init_frame; Frame <= end_Frame; Frame++)
                {
                    if (Frame < ByteOffsetList.Count && Frame >= 0)
                    {
                        // Each frame is read by seeking to its own offset, so the onlyFirstLast
                        // jump below can skip frames without reading them.
                        file.Seek(ByteOffsetList[(int)Frame], SeekOrigin.Begin);
                        // GetFrame reads the frame at the current position and writes its
                        // counters, offset time, floor plane, image count and the body and hand
                        // lists into the variables passed.
                        BodyFile.PlayFileGeneric_GetFrame(version, file, ref frameCount, ref frameTime, ref FrameOffsetTime, ref floorClipPlane, ref imageCount, listOfjoints, listHandLeftState, listHandRightState, listOfJointOrientation);
                        // startTime and endTime are set only when the first and last frames of the
                        // range are actually read; when both are the same frame, only startTime is
                        // set and endTime stays zero.
                        if(Frame == init_frame)
                        {
                            startTime = FrameOffsetTime;
                        }
                        else if(Frame == end_Frame)
                        {
                            endTime = FrameOffsetTime;

                        }

                        // Frames without a body are read but never reach Charge_NewJointsValues or
                        // the callbacks.
                        if (listOfjoints.Count >= 1)
                        {
                            // CalculateBodyID returns the index of the recorded body analyzed for
                            // this screen; Charge_NewJointsValues falls back to body 0 when that
                            // index is past the end of the list.
                            short activeBody = KinectDrive.CalculateBodyID(typeScreen, listOfjoints);
                            Charge_NewJointsValues(ref spheresList, floorClipPlane, listOfjoints, listHandLeftState, listHandRightState, activeBody);

                            // Callbacks run only for frames with at least one image; the spheres
                            // are still updated for image-less frames, so the next callback sees
                            // positions from the latest frame read.
                            if (imageCount > 0)
                            {
                                if (action_step_of_analize != null)
                                {
                                    action_step_of_analize(spheresList, Frame);
                                }
                                if (frame_time != null)
                                {
                                    frame_time(Frame, FrameOffsetTime);
                                }

                            }
                        }
                    }
                    // With onlyFirstLast the loop jumps from the first frame to end_Frame - 1, and
                    // the increment then lands on end_Frame. Example: range 10 to 200 reads frame
                    // 10, sets Frame to 199, then reads 200. Ranges of one or two frames are not
                    // shortened.
                    if(onlyFirstLast && Frame < end_Frame - 1)
                    {
                        Frame = end_Frame - 1;
                    }
                }
            }
            finally
            {
                // The stream is closed on normal exit and on exception alike; no exception is
                // caught here.
                if (file != null)
                    file.Close();
            }
        }

        /// <summary>
        /// The same pass for the ADL windows. StartTime is the time of the first frame read,
        /// SelectedFrame the last frame handed to action_step_of_analize (the posture the exercise
        /// ends in; -1 when none), ResultStartTime/ResultEndTime the times of the first and last
        /// frames handed on. Every caller passes linearRegression false.
        /// </summary>
        public static void Generic_AnalyzeBody(byte typeScreen, Action<SpheresList, long> action_step_of_analize, out TimeSpan StartTime, out long SelectedFrame, out TimeSpan ResultStartTime, out TimeSpan ResultEndTime, bool linearRegression)
        {
            // Stays -1 when no frame reaches the callbacks.
            long lastFrame = -1;
            TimeSpan? firstTime = null;
            TimeSpan lastTime = TimeSpan.Zero;
            // The full range is read, since onlyFirstLast is false. frame_time runs right after
            // action_step_of_analize for the same frames, even when the action is null, so
            // lastFrame ends as the last frame the action saw; firstTime keeps the first time only
            // through ??.
            Generic_AnalyzeBody(typeScreen, action_step_of_analize, out _, out _, out StartTime, out _, false,
                (frame, time) => { lastFrame = frame; firstTime = firstTime ?? time; lastTime = time; });

            SelectedFrame = lastFrame;
            // With no frame handed on, both result times are zero.
            ResultStartTime = firstTime ?? TimeSpan.Zero;
            ResultEndTime = lastTime;
        }
        #endregion Playing analyze

        #region Comfort Methods

        /// <summary>
        /// Applies one set of tool selections per view type: colour settings to both colour views,
        /// depth settings to both depth views and 3D settings to both 3D views. Bones and depth
        /// display for 3D are passed as bytes rather than flags, and privacy mode is set on the
        /// colour views only.
        /// </summary>
        public static void Change_ToolBarSetting(bool isKagami_color, bool isGuideLine_color, bool isProtractor_color, bool isMarker_color, bool isBone_color, bool isPrivacyModo_color,
                                                bool isKagami_depth, bool isGuideLine_depth, bool isProtractor_depth, bool isMarker_depth, bool isBone_depth,
                                                bool isKagami_3d, bool isGuideLine_3d, bool isProtractor_3d, bool isMarker_3d, byte isBone_3d, byte isDepth_3d,
                                                bool hideToolBar)
        {
            // The colour views' current settings are saved before being overwritten, so
            // Restore_ToolBarSetting can bring them back; the depth and 3D views are not saved
            // here.
            WorkSpace.workSpace_view1_color.ToolPanel_KeepValues();
            WorkSpace.workSpace_view2_color.ToolPanel_KeepValues();

            WorkSpace.workSpace_view1_color.ToolPanel_KagamiSelect(isKagami_color);
            WorkSpace.workSpace_view1_color.ToolPanel_GuideLineSelect(isGuideLine_color);
            WorkSpace.workSpace_view1_color.ToolPanel_ProtractorSelect(isProtractor_color);
            WorkSpace.workSpace_view1_color.ToolPanel_MarkerSelect(isMarker_color);
            WorkSpace.workSpace_view1_color.ToolPanel_BoneSelect(isBone_color);
            WorkSpace.workSpace_view1_color.ToolPanel_PrivacyModoSelect(isPrivacyModo_color);

            WorkSpace.workSpace_view2_color.ToolPanel_KagamiSelect(isKagami_color);
            WorkSpace.workSpace_view2_color.ToolPanel_GuideLineSelect(isGuideLine_color);
            WorkSpace.workSpace_view2_color.ToolPanel_ProtractorSelect(isProtractor_color);
            WorkSpace.workSpace_view2_color.ToolPanel_MarkerSelect(isMarker_color);
            WorkSpace.workSpace_view2_color.ToolPanel_BoneSelect(isBone_color);
            WorkSpace.workSpace_view2_color.ToolPanel_PrivacyModoSelect(isPrivacyModo_color);

            // Depth views get the same kinds of selection as the colour views, except privacy
            // mode.
            WorkSpace.workSpace_DepthVideo1.ToolPanel_KagamiSelect(isKagami_depth);
            WorkSpace.workSpace_DepthVideo1.ToolPanel_GuideLineSelect(isGuideLine_depth);
            WorkSpace.workSpace_DepthVideo1.ToolPanel_ProtractorSelect(isProtractor_depth);
            WorkSpace.workSpace_DepthVideo1.ToolPanel_MarkerSelect(isMarker_depth);
            WorkSpace.workSpace_DepthVideo1.ToolPanel_BoneSelect(isBone_depth);

            WorkSpace.workSpace_DepthVideo2.ToolPanel_KagamiSelect(isKagami_depth);
            WorkSpace.workSpace_DepthVideo2.ToolPanel_GuideLineSelect(isGuideLine_depth);
            WorkSpace.workSpace_DepthVideo2.ToolPanel_ProtractorSelect(isProtractor_depth);
            WorkSpace.workSpace_DepthVideo2.ToolPanel_MarkerSelect(isMarker_depth);
            WorkSpace.workSpace_DepthVideo2.ToolPanel_BoneSelect(isBone_depth);

            // The 3D views receive the byte values for bones and depth display as given.
            WorkSpace.workSpace_view1_3D.ToolPanel_KagamiSelect(isKagami_3d);
            WorkSpace.workSpace_view1_3D.ToolPanel_GuideLineSelect(isGuideLine_3d);
            WorkSpace.workSpace_view1_3D.ToolPanel_ProtractorSelect(isProtractor_3d);
            WorkSpace.workSpace_view1_3D.ToolPanel_MarkerSelect(isMarker_3d);
            WorkSpace.workSpace_view1_3D.ToolPanel_BoneSelect(isBone_3d);
            WorkSpace.workSpace_view1_3D.ToolPanel_depth3DSelect(isDepth_3d);

            WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(isKagami_3d);
            WorkSpace.workSpace_view2_3D.ToolPanel_GuideLineSelect(isGuideLine_3d);
            WorkSpace.workSpace_view2_3D.ToolPanel_ProtractorSelect(isProtractor_3d);
            WorkSpace.workSpace_view2_3D.ToolPanel_MarkerSelect(isMarker_3d);
            WorkSpace.workSpace_view2_3D.ToolPanel_BoneSelect(isBone_3d);
            WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(isDepth_3d);

            // Only the panels of view 2's colour and 3D views are hidden; Restore_ToolBarSetting
            // shows these same two again.
            if (hideToolBar)
            {
                WorkSpace.workSpace_view2_color.ToolPanel_Hide();
                WorkSpace.workSpace_view2_3D.ToolPanel_Hide();
            }
        }

        /// <summary>
        /// Undoes Change_ToolBarSetting for the two colour views by restoring what
        /// ToolPanel_KeepValues saved, then shows view 2's colour and 3D panels; depth and 3D
        /// selections are left as they are.
        /// </summary>
        public static void Restore_ToolBarSetting()
        {
            WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
            WorkSpace.workSpace_view2_color.ToolPanel_RestoreValues();
            WorkSpace.workSpace_view2_color.ToolPanel_Show();
            WorkSpace.workSpace_view2_3D.ToolPanel_Show();
        }

        #endregion Comfort Methods

    }
}
