/*
 * Shows and edits the application's display, recording, input and logging settings, which are held
 * as static fields on MainWindow and on KeyboardHook, Audio, LogOut and _2D_CoordinatePoints. The
 * constructor gives each slider, checkbox and plus/minus box its range and current value and
 * subscribes its change handler. Window_Loaded then selects the combo box entries, resolving
 * stored colors against fixed palettes and resetting any missing color to a default. After that,
 * every handler writes its control's value straight back to the matching static field, converting
 * between shown and stored units where they differ. Default buttons call a MainWindow reset method
 * and reload the affected controls, detaching handlers where a write-back or cross-check must not
 * run; closing through btnClose_Click re-enables _2D_CoordinatePoints, calls
 * HpgSettings.SaveSetting and raises sendCloseEvent before the window closes.
 */
using DRABEVEL.Lib;
using Microsoft.Kinect;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRABEVEL {
    /// <summary>
    /// Setting.xaml の相互作用ロジック
    /// </summary>
    public partial class Setting : System.Windows.Window {

        /// <summary>
        /// Parameterless callback type for sendCloseEvent; the window passes no data when it
        /// reports that it is closing.
        /// </summary>
        public delegate void SendClose();
        /// <summary>
        /// Raised by btnClose_Click after the settings are saved and before the window closes. It
        /// is invoked directly with no null check, so a handler has to be attached before the close
        /// button is used.
        /// </summary>
        public event SendClose sendCloseEvent;
        
        /// <summary>
        /// Window Left captured in Window_Loaded. The title drag handlers place the window either
        /// exactly at this value (right placement) or one ActualWidth to its left (left placement),
        /// so it is the fixed anchor between the two positions.
        /// </summary>
        double windows_rightPosition = 0.0;

        /// <summary>
        /// Tracks which of the two anchored placements the window is in, so a drag only moves it
        /// when the direction actually changes the side. It starts at Right because the anchor is
        /// the position the window had at load.
        /// </summary>
        enum SettingPosition { Left, Right }
        SettingPosition settingPosition = SettingPosition.Right;

        /// <summary>
        /// Pointer position, measured relative to the main window, at the last left-button press on
        /// the title grid; MouseMove compares the current X against it to decide the drag
        /// direction.
        /// </summary>
        System.Windows.Point mousePosition;
        
        /// <summary>
        /// Five-color palette shared by the guide line picker and the three 3D grid plane pickers.
        /// Handlers index it directly with SelectedIndex, so the item order in those combo boxes
        /// must match the order the constructor fills in here.
        /// </summary>
        List<System.Drawing.Color> guideLineColors_list = new List<System.Drawing.Color>();
        /// <summary>
        /// Thirteen-color palette for the bone, joint and marker pickers. A picker's SelectedIndex
        /// maps one to one onto it, and position 0 is the fallback whenever a stored color is not
        /// found.
        /// </summary>
        List<System.Drawing.Color> BoneAndJoinColors_list = new List<System.Drawing.Color>();
        /// <summary>
        /// Same thirteen colors as the bone palette, used by the point cloud color pickers. Those
        /// pickers put REAL and/or DEPTH entries first, so their handlers subtract 1 or 2 from
        /// SelectedIndex before indexing this list.
        /// </summary>
        List<System.Drawing.Color> _3DDephtColors_list = new List<System.Drawing.Color>();

        /// <summary>
        /// Choices for the per-minute combo box. Position i pairs with ColorToDept_Frames[i]; both
        /// lists must keep the same length and order because the selection handler, Window_Loaded
        /// and the recording default all move between them by index.
        /// </summary>
        List<int> ColorToDepth_PerMinute = new List<int>() { 10,15,30,60,120,180,360,1800 };

        /// <summary>
        /// Frame counts stored in MainWindow for each per-minute choice. Every pair multiplies to
        /// 1800 (10×180, 60×30, 1800×1), so the stored count is always 1800 divided by the chosen
        /// per-minute value.
        /// </summary>
        List<byte> ColorToDept_Frames = new List<byte>() { 180, 120, 60, 30, 15, 10, 5, 1 };

        /// <summary>
        /// Static, so it is shared by every Setting instance. btnColorSetting_Click only creates a
        /// ColorSetting window while this is null, so that button opens at most one until the field
        /// is cleared.
        /// </summary>
        static public ColorSetting colorSetting = null;

        /// <summary>
        /// Maps each selectable 2D point brush to its position in the two 2D point color combo
        /// boxes. Lookups by brush compare by reference, so MainWindow must hold one of these exact
        /// Brushes instances or the indexer throws KeyNotFoundException. The selection handlers go
        /// the other way by copying Keys into a list and indexing it with SelectedIndex, so they
        /// need the keys to come back in the order written here.
        /// </summary>
        static Dictionary<System.Windows.Media.Brush, int> brushesDic = new Dictionary<System.Windows.Media.Brush, int>() {
            { System.Windows.Media.Brushes.Red, 0 },
            { System.Windows.Media.Brushes.Brown, 1 },
            { System.Windows.Media.Brushes.Orange, 2 },
            { System.Windows.Media.Brushes.Yellow, 3 },
            { System.Windows.Media.Brushes.GreenYellow, 4 },
            { System.Windows.Media.Brushes.Green, 5 },
            { System.Windows.Media.Brushes.SpringGreen, 6 },
            { System.Windows.Media.Brushes.Aqua, 7 },
            { System.Windows.Media.Brushes.Blue, 8 },
            { System.Windows.Media.Brushes.BlueViolet, 9 },
            { System.Windows.Media.Brushes.Magenta, 10 },
            { System.Windows.Media.Brushes.Pink, 11 },
            { System.Windows.Media.Brushes.LightGray, 12 },
            { System.Windows.Media.Brushes.White, 13 },
        };

        /// <summary>
        /// Loads every control from the current static settings in a repeated pattern of range,
        /// handler and value. When the handler is attached before the value, the initial assignment
        /// may fire it, which only stores the same value back; when it is attached after, loading
        /// never reaches the handler. Combo box selections that depend on item text or palettes are
        /// left to Window_Loaded.
        /// </summary>
        public Setting()
        {
            InitializeComponent(); 
            // Runs right after InitializeComponent so the named controls already exist when
            // MainWindow receives this window.
            MainWindow.ChargeDataBinding(this);

            // Item order is shared with Window_Loaded, which maps the cultures ja, en, es, de and
            // zh to indexes 0 to 4, and with cbxLanguage_SelectionChanged, which calls the App
            // language method for each of those indexes.
            cbxLanguage.Items.Add("日本語");
            cbxLanguage.Items.Add("English");
            cbxLanguage.Items.Add("Español");
            cbxLanguage.Items.Add("Deutsch");
            cbxLanguage.Items.Add("中文");


            // Added in ResolutionType order, so ResolutionTypeIndex can be used directly as an
            // index into Items when loading and is stored back from SelectedIndex when the
            // selection changes.
            for (int i = 0; i < MainWindow.ResolutionType.Length; i++)
                cbxResolution.Items.Add(MainWindow.ResolutionType[i]);

            // The handler is attached before Value is set, so if the stored distance differs from
            // the slider's current value the assignment fires it and writes the same value back.
            // The label is still set explicitly below because ValueChanged does not fire when the
            // value does not change.
            sliderMinimumDistance.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderMinimumDistance_ValueChanged);
            sliderMinimumDistance.Value = MainWindow.markerMinimumDistance;

            // Same attach-then-assign order as the distance slider; the label line that follows
            // covers the case where no ValueChanged event fired.
            sliderMinumumSize.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderMinumumSize_ValueChanged);
            sliderMinumumSize.Value = MainWindow.markerMinimumSize;
            lbMinimumSizeValue.Content = ((int)sliderMinumumSize.Value).ToString() + "cm";

            lbMinimumDistanceValue.Content = ((int)sliderMinimumDistance.Value).ToString() + "mm";

            // Rod length uses the same pattern; its handler reads e.NewValue and truncates it to a
            // whole number for both MainWindow.rodLength and the label.
            sliderRodLength.ValueChanged += SliderRodLength_ValueChanged;
            sliderRodLength.Value = MainWindow.rodLength;
            lbRodLengthValue.Content = ((int)sliderRodLength.Value).ToString() + "mm";

            // Setting IsChecked raises Checked or Unchecked only when the state changes, and the
            // handlers below store the same flag back, so loading leaves the recording options as
            // they were.
            cbxColor.IsChecked = MainWindow.ColorRecord_modo;
            cbxDepth.IsChecked = MainWindow.DepthRecord_modo;
            cbxIr.IsChecked = MainWindow.IrRecord_modo;
            cbxVideoEncoding.IsChecked = MainWindow.VideoEncoding;


            // Time limit switch for recording; its Checked and Unchecked handlers set
            // MainWindow.recordTimeLimit_State directly.
            cbxTimeLimitOnOff.IsChecked = MainWindow.recordTimeLimit_State;

            // Maximum and Minimum are set before Value so the stored limit is coerced into the
            // 1–10 range rather than into the slider's earlier range. The limit is held in seconds
            // and shown in minutes: 300 seconds loads as 5, and the handler writes 5 × 60 = 300
            // back.
            sliderTimeLimit.Maximum = 10;
            sliderTimeLimit.Minimum = 1;
            sliderTimeLimit.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderTimeLimit_ValueChanged);
            sliderTimeLimit.Value = (MainWindow.recordTimeLimit_Seconds / 60);
            // TryFindResource looks up the localized minutes suffix; the key has to exist because
            // ToString is called on the result. cbxLanguage_SelectionChanged rebuilds this label
            // after a language switch.
            lbTimeLimit.Content = ((int)sliderTimeLimit.Value).ToString() + System.Windows.Application.Current.TryFindResource("Setting_RecordOption/minutes").ToString();


            // The comment voice limit mirrors the recording limit: a checkbox for on/off plus a
            // 1–10 minute slider over a value stored in seconds.
            cbxCommentoVoiceTimeLimitOnOff.IsChecked = MainWindow.CommentVoiceTimeLimit_State;

            sliderCommentoVoiceTimeLimit.Maximum = 10;
            sliderCommentoVoiceTimeLimit.Minimum = 1;
            sliderCommentoVoiceTimeLimit.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SliderCommentoVoiceTimeLimit_ValueChanged);
            sliderCommentoVoiceTimeLimit.Value = (MainWindow.CommentVoiceTimeLimit_Seconds / 60);
            lbCommentoVoiceTimeLimit.Content = ((int)sliderCommentoVoiceTimeLimit.Value).ToString() + System.Windows.Application.Current.TryFindResource("Setting_RecordOption/minutes").ToString();
          
            // Three input flags kept as statics on KeyboardHook rather than MainWindow; their
            // Checked/Unchecked pairs at the end of the class write them back one to one.
            checkBox_KbControlActive.IsChecked = KeyboardHook.Kb_button_active;
            checkBox_RcControlActive.IsChecked = KeyboardHook.Rc_button_active;
            checkBox_RfControlActive.IsChecked = KeyboardHook.Rf_button_active;

            // ItemsSource rather than Items, so SelectedIndex lines up with ColorToDepth_PerMinute
            // and therefore with ColorToDept_Frames. The visible text is chosen later in
            // Window_Loaded.
            cbxColorToDepthMapping_TimesPerMinute.ItemsSource = ColorToDepth_PerMinute;
            // Index 0 is the during-recording entry and index 1 the after-recording entry;
            // cbxColorToDepthMapping_CreationTable_SelectionChanged maps index 0 to false and
            // every other index to true.
            cbxColorToDepthMapping_CreationTable.Items.Add(System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_DuringRecording").ToString());
            cbxColorToDepthMapping_CreationTable.Items.Add(System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_AfterRecording").ToString());


            // Limits and step are in the same units as MainWindow.sphereBoneRadio, which the
            // change handler copies back unconverted. Value is assigned before valueChange is
            // subscribed, so loading does not call the handler.
            pmbSphereSize.unit = "mm"; pmbSphereSize.number_modif = 100;
            pmbSphereSize.Value = MainWindow.sphereBoneRadio; pmbSphereSize.MaxValue = 0.75F; pmbSphereSize.MinValue = 0.05F; pmbSphereSize.Increasse = 0.01F;
            pmbSphereSize.valueChange += new System.EventHandler(pmbSphereSize_valueChange);

            // The bone cylinder radius uses the same scheme with a narrower 0.01–0.5 range.
            pmbCylinderSize.unit = "mm"; pmbCylinderSize.number_modif = 100;
            pmbCylinderSize.Value = MainWindow.cylinderBoneRadio; pmbCylinderSize.MaxValue = 0.5F; pmbCylinderSize.MinValue = 0.01F; pmbCylinderSize.Increasse = 0.01F;
            pmbCylinderSize.valueChange += new System.EventHandler(pmbCylinderSize_valueChange);

            // Marker sphere size matches the bone sphere's 0.05–0.75 range and 0.01 step.
            pmbMarkerSphereSize.unit = "mm"; pmbMarkerSphereSize.number_modif = 100;
            pmbMarkerSphereSize.Value = MainWindow.sphereMarkerRadio; pmbMarkerSphereSize.MaxValue = 0.75F; pmbMarkerSphereSize.MinValue = 0.05F; pmbMarkerSphereSize.Increasse = 0.01F;
            pmbMarkerSphereSize.valueChange += new System.EventHandler(pmbMarkerSphereSize_valueChange);

            // Marker cylinder size matches the bone cylinder's 0.01–0.5 range and 0.01 step.
            pmbMarkerCylinderSize.unit = "mm"; pmbMarkerCylinderSize.number_modif = 100;
            pmbMarkerCylinderSize.Value = MainWindow.cylinderMarkerRadio; pmbMarkerCylinderSize.MaxValue = 0.5F; pmbMarkerCylinderSize.MinValue = 0.01F; pmbMarkerCylinderSize.Increasse = 0.01F;
            pmbMarkerCylinderSize.valueChange += new System.EventHandler(pmbMarkerCylinderSize_valueChange);


            pmbBodySphereTransparency.unit = "%";
            // Turns a 0–255 level into a percentage of how far it lies below 255, rounded to the
            // nearest 10 to fit the box step of 10. Example: a level of 200 gives 55 × 100 / 255 ≈
            // 21, then 2.1 rounds to 2, shown as 20. The handler maps 20 back to 255 − 51 = 204,
            // so once the box is touched the level only takes values reachable from 10% steps.
            pmbBodySphereTransparency.Value = (int)((System.Math.Round(((255 - MainWindow.sphereJoint_transparency_level) * 100 / 255) / 10.0)) * 10); pmbBodySphereTransparency.MaxValue = 100; pmbBodySphereTransparency.MinValue = 0; pmbBodySphereTransparency.Increasse = 10;
            pmbBodySphereTransparency.valueChange += new System.EventHandler(pmbBodySphereTransparency_valueChange);

            pmbBodyCylinderTransparency.unit = "%";
            // Same percentage conversion for the bone cylinders; a level of 255 shows as 0 and a
            // level of 0 shows as 100.
            pmbBodyCylinderTransparency.Value = (int)((System.Math.Round(((255 - MainWindow.cylinderBone_transparency_level) * 100 / 255) / 10.0)) * 10); pmbBodyCylinderTransparency.MaxValue = 100; pmbBodyCylinderTransparency.MinValue = 0; pmbBodyCylinderTransparency.Increasse = 10;
            pmbBodyCylinderTransparency.valueChange += new System.EventHandler(pmbBodyCylinderTransparency_valueChange);

            pmbMarkerSphereTransparency.unit = "%";
            // Marker spheres use the same level-to-percentage conversion and 0–100 range.
            pmbMarkerSphereTransparency.Value = (int)((System.Math.Round(((255 - MainWindow.sphereMarker_transparency_level) * 100 / 255) / 10.0)) * 10); pmbMarkerSphereTransparency.MaxValue = 100; pmbMarkerSphereTransparency.MinValue = 0; pmbMarkerSphereTransparency.Increasse = 10;
            pmbMarkerSphereTransparency.valueChange += new System.EventHandler(pmbMarkerSphereTransparency_valueChange);

            pmbMarkerCylinderTransparency.unit = "%";
            // Marker cylinders likewise; all four transparency boxes share the 0–100 range in
            // steps of 10.
            pmbMarkerCylinderTransparency.Value = (int)((System.Math.Round(((255 - MainWindow.cylinderMarker_transparency_level) * 100 / 255) / 10.0)) * 10); pmbMarkerCylinderTransparency.MaxValue = 100; pmbMarkerCylinderTransparency.MinValue = 0; pmbMarkerCylinderTransparency.Increasse = 10;
            pmbMarkerCylinderTransparency.valueChange += new System.EventHandler(pmbMarkerCylinderTransparency_valueChange);


            // Axis length runs from 1 to 10 in steps of 0.1 and is stored unconverted in
            // MainWindow.axisLength.
            pmbAxisLength.unit = "mm"; pmbAxisLength.number_modif = 100;
            pmbAxisLength.Value = MainWindow.axisLength; pmbAxisLength.MaxValue = 10; pmbAxisLength.MinValue = 1; pmbAxisLength.Increasse = 0.1F;
            pmbAxisLength.valueChange += new System.EventHandler(pmbAxisLength_valueChange);

           



            // Guide line count, 1 to 100 in whole steps; the handler truncates the box value to an
            // int.
            pmbGuideLineNumber.Value = MainWindow.num_guide_lines; pmbGuideLineNumber.MaxValue = 100; pmbGuideLineNumber.MinValue = 1; pmbGuideLineNumber.Increasse = 1;
            pmbGuideLineNumber.valueChange += new System.EventHandler(pmbGuideLineNumber_valueChange);

            pmbGuideLineAlpha.unit = "%";
            // The box shows the complement of the stored alpha: alpha 0.5 shows as 50, and the
            // handler turns 50 back into 1 − 0.5 = 0.5. The product here is truncated by the cast.
            pmbGuideLineAlpha.Value = (int)((1f - MainWindow.alpha_guide_lines) * 100f); pmbGuideLineAlpha.MaxValue = 100; pmbGuideLineAlpha.MinValue = 0; pmbGuideLineAlpha.Increasse = 10;
            pmbGuideLineAlpha.valueChange += new System.EventHandler(pmbGuideLineAlpha_valueChange);

            pmbGuideLineWidht.unit = "";
            // Line width from 1 to 7 in whole steps, copied to MainWindow without conversion.
            pmbGuideLineWidht.Value = MainWindow.width_guide_lines; pmbGuideLineWidht.MaxValue = 7; pmbGuideLineWidht.MinValue = 1; pmbGuideLineWidht.Increasse = 1;
            pmbGuideLineWidht.valueChange += new System.EventHandler(pmbGuideLineWidht_valueChange);


            // Minimum 3 with a step of 2, so counts reached by stepping from an odd value stay
            // odd.
            pmbGrid3DNumber.Value = MainWindow.num_grid3D; pmbGrid3DNumber.MaxValue = 100; pmbGrid3DNumber.MinValue = 3; pmbGrid3DNumber.Increasse = 2;
            pmbGrid3DNumber.valueChange += new System.EventHandler(pmbGrid3DNumber_valueChange);

            pmbGrid3DAlpha.unit = "%";
            // Same complement as the guide line alpha, but rounded before the cast so a float
            // product such as 19.99998 becomes 20 instead of 19.
            pmbGrid3DAlpha.Value = (int)((Math.Round((1f - MainWindow.alpha_grid3D) * 100))); pmbGrid3DAlpha.MaxValue = 100; pmbGrid3DAlpha.MinValue = 0; pmbGrid3DAlpha.Increasse = 10;
            pmbGrid3DAlpha.valueChange += new System.EventHandler(pmbGrid3DAlpha_valueChange);

            pmbGrid3DWidht.unit = "";
            pmbGrid3DWidht.Value = MainWindow.width_line_grid3D; pmbGrid3DWidht.MaxValue = 7; pmbGrid3DWidht.MinValue = 1; pmbGrid3DWidht.Increasse = 1;
            pmbGrid3DWidht.valueChange += new System.EventHandler(pmbGrid3DWidht_valueChange);
            
            // Spacing between grid lines, 10 to 1000 in steps of 10. Above 100 the handler turns
            // each 10 step into a jump to the next or previous hundred.
            pmbGrid3D_InterLine_Widht.Value = MainWindow.width_interline_mm_grid3D; pmbGrid3D_InterLine_Widht.MaxValue = 1000; pmbGrid3D_InterLine_Widht.MinValue = 10; pmbGrid3D_InterLine_Widht.Increasse = 10;
            pmbGrid3D_InterLine_Widht.valueChange += new System.EventHandler(pmbGrid3D_InterLine_Widht_valueChange);

            


            pmbProtractorAlpha.unit = "%";
            // Protractor alpha uses the same complement: the box holds 100 × (1 − alpha),
            // truncated.
            pmbProtractorAlpha.Value = (int)((1f - MainWindow.Protractor_alpha) * 100f); pmbProtractorAlpha.MaxValue = 100; pmbProtractorAlpha.MinValue = 0; pmbProtractorAlpha.Increasse = 10;
            pmbProtractorAlpha.valueChange += new System.EventHandler(PmbProtractorAlpha_valueChange);

            

            // This order defines the indexes used by the guide line and grid plane pickers: White
            // is 0, which is also the fallback for a missing stored color, then Red, Yellow, Green
            // and Blue.
            guideLineColors_list.Add(System.Drawing.Color.White);
            guideLineColors_list.Add(System.Drawing.Color.Red);
            guideLineColors_list.Add(System.Drawing.Color.Yellow);
            guideLineColors_list.Add(System.Drawing.Color.Green);
            guideLineColors_list.Add(System.Drawing.Color.Blue);

            // Four 3D drawing flags load directly into their checkboxes; each has a
            // Checked/Unchecked pair further down.
            cbx3DGrid_link_Body.IsChecked = MainWindow.grid_Link_Body;
            cbx3DDraw_Autocenter.IsChecked = MainWindow.body_autoCentering;
            cbx3DDraw_CorrectCameraAngle.IsChecked = MainWindow.CameraAngle_Correct;
            checkBox_PaintThumb.IsChecked = MainWindow.PaintTumb_Flag;

            pmb2DPoint_2DPointSize.unit = "pixels";
            // The box shows a diameter while MainWindow stores a radius, hence the × 2 here and
            // the / 2 in the handler. Steps of 2 from a minimum of 2 keep the diameter even, so
            // halving loses nothing.
            pmb2DPoint_2DPointSize.Value = MainWindow._2DPoint_2DPointSizeRadius * 2; pmb2DPoint_2DPointSize.MaxValue = 100; pmb2DPoint_2DPointSize.MinValue = 2; pmb2DPoint_2DPointSize.Increasse = 2;
            pmb2DPoint_2DPointSize.valueChange += new System.EventHandler(pmb2DPoint_2DPointSize_valueChange);

            pmb2DPoint_LinePointSpace.unit = "pixels";
            // Spacing between line points, 1 to 100 in whole steps, stored unconverted.
            pmb2DPoint_LinePointSpace.Value = MainWindow._2DPoint_LinePointSpace; pmb2DPoint_LinePointSpace.MaxValue = 100; pmb2DPoint_LinePointSpace.MinValue = 1; pmb2DPoint_LinePointSpace.Increasse = 1;
            pmb2DPoint_LinePointSpace.valueChange += new System.EventHandler(pmb2DPoint_LinePointSpace_valueChange);

            pmb2DPoint_3DPointSize.unit = "mm";
            // Shows the 3D point radius scaled by 100, truncated and doubled: a radius of 0.1
            // becomes 10 and then 20. The handler reverses it as (int)(20 + 0.1) / 2 / 100 = 0.1.
            pmb2DPoint_3DPointSize.Value = (int)(MainWindow._2DPoint_3DPointSizeRadius * 100) * 2; pmb2DPoint_3DPointSize.MaxValue = 1000; pmb2DPoint_3DPointSize.MinValue = 2; pmb2DPoint_3DPointSize.Increasse = 2;
            pmb2DPoint_3DPointSize.valueChange += new System.EventHandler(pmb2DPoint_3DPointSize_valueChange);

            // Selects each combo box entry by looking up the current brush in brushesDic; a change
            // of selection raises the selection handlers, which store the same brush back and
            // paint the box with it.
            cbx_2DPoint_Color_Mapping.SelectedIndex = brushesDic[MainWindow._2DPoint_Color_Mapping];
            cbx_2DPoint_Color_NoMapping.SelectedIndex = brushesDic[MainWindow._2DPoint_Color_NoMapping];



            // Here the limits are set before Value, so the stored depth is placed into a 500–5000
            // range already in force. Each box gets its Value before its own handler is attached,
            // so the MinZ < MaxZ checks do not run during loading.
            pmbPointCloud_MinZ.unit = "mm"; pmbPointCloud_MinZ.MaxValue = 5000; pmbPointCloud_MinZ.MinValue = 500; pmbPointCloud_MinZ.Increasse = 100;
            pmbPointCloud_MinZ.Value = MainWindow.pointCloud_MinZ;
            pmbPointCloud_MinZ.valueChange += new System.EventHandler(pmbPointCloud_MinZ_valueChange);

            pmbPointCloud_MaxZ.unit = "mm"; pmbPointCloud_MaxZ.MaxValue = 5000; pmbPointCloud_MaxZ.MinValue = 500; pmbPointCloud_MaxZ.Increasse = 100;
            pmbPointCloud_MaxZ.Value = MainWindow.pointCloud_MaxZ;
            pmbPointCloud_MaxZ.valueChange += new System.EventHandler(pmbPointCloud_MaxZ_valueChange);

            // Palette positions for the point cloud pickers, counted after their leading REAL
            // and/or DEPTH entries; chargeValue_PointCloudColor falls back to position 0 when a
            // stored color is not found here.
            _3DDephtColors_list.Add(System.Drawing.Color.Red);//0
            _3DDephtColors_list.Add(System.Drawing.Color.Brown);
            _3DDephtColors_list.Add(System.Drawing.Color.Orange);
            _3DDephtColors_list.Add(System.Drawing.Color.Yellow);//3
            _3DDephtColors_list.Add(System.Drawing.Color.GreenYellow);
            _3DDephtColors_list.Add(System.Drawing.Color.Green);
            _3DDephtColors_list.Add(System.Drawing.Color.SpringGreen);//6
            _3DDephtColors_list.Add(System.Drawing.Color.Aqua);
            _3DDephtColors_list.Add(System.Drawing.Color.Blue);//8
            _3DDephtColors_list.Add(System.Drawing.Color.BlueViolet);
            _3DDephtColors_list.Add(System.Drawing.Color.Magenta);
            _3DDephtColors_list.Add(System.Drawing.Color.Pink);
            _3DDephtColors_list.Add(System.Drawing.Color.White);//12


            // Same thirteen colors in the same order for the bone, joint and marker pickers, whose
            // items start at palette position 0 with no leading entries.
            BoneAndJoinColors_list.Add(System.Drawing.Color.Red);//0
            BoneAndJoinColors_list.Add(System.Drawing.Color.Brown);
            BoneAndJoinColors_list.Add(System.Drawing.Color.Orange);
            BoneAndJoinColors_list.Add(System.Drawing.Color.Yellow);//3
            BoneAndJoinColors_list.Add(System.Drawing.Color.GreenYellow);
            BoneAndJoinColors_list.Add(System.Drawing.Color.Green);
            BoneAndJoinColors_list.Add(System.Drawing.Color.SpringGreen);//6
            BoneAndJoinColors_list.Add(System.Drawing.Color.Aqua);
            BoneAndJoinColors_list.Add(System.Drawing.Color.Blue);//8
            BoneAndJoinColors_list.Add(System.Drawing.Color.BlueViolet);
            BoneAndJoinColors_list.Add(System.Drawing.Color.Magenta);
            BoneAndJoinColors_list.Add(System.Drawing.Color.Pink);
            BoneAndJoinColors_list.Add(System.Drawing.Color.White);//12

            // The recording options stay disabled unless both views are active;
            // Set_RecordigIsEnabled can switch them later, including from a thread other than the
            // UI thread.
            if (WorkSpace.state_view1 == WorkSpace.State.NotActive || WorkSpace.state_view2 == WorkSpace.State.NotActive)
            {
                grid_Recording.IsEnabled = false;
                btnRecodingDefault.IsEnabled = false;
            }

            // The 2D point size box is locked while _2D_CoordinatePoints reports any use, and
            // isEnable is cleared for as long as this window is open; btnClose_Click sets it back
            // to true.
            if (_2D_CoordinatePoints.numOfUse != 0) { pmb2DPoint_2DPointSize.IsEnabled = false; }
            _2D_CoordinatePoints.isEnable = false;

            //マイク入力情報を取得
            checkBox_Mic.IsChecked = MainWindow.IsMicOn;

            //ログの初期値設定
            cbxLogLevel.Items.Add("NORMAL");
            // These entries must follow the numeric order of LogOut.LogLevel, because
            // Window_Loaded casts LogOut.Level to an index and cbxLogLevel_SelectionChanged casts
            // the index back.
            cbxLogLevel.Items.Add("DEBUG");

            // Joint sizes in pixels, 1 to 100 in whole steps. Limits come before Value and the
            // handler is attached last, so loading does not call it; the handler truncates the
            // value to ushort.
            pmb_2DJoint_MaxSize.unit = "px";
            pmb_2DJoint_MaxSize.MaxValue = 100f; 
            pmb_2DJoint_MaxSize.MinValue = 1f; 
            pmb_2DJoint_MaxSize.Increasse = 1f;
            pmb_2DJoint_MaxSize.Value = MainWindow._2DJoint_MaxSize;
            pmb_2DJoint_MaxSize.valueChange += Pmb_2DJoint_MaxSize_valueChange;

            // The minimum size box is set up exactly like the maximum one, with its own handler.
            pmb_2DJoint_MinSize.unit = "px";
            pmb_2DJoint_MinSize.MaxValue = 100f; 
            pmb_2DJoint_MinSize.MinValue = 1f; 
            pmb_2DJoint_MinSize.Increasse = 1f;
            pmb_2DJoint_MinSize.Value = MainWindow._2DJoint_MinSize;
            pmb_2DJoint_MinSize.valueChange += Pmb_2DJoint_MinSize_valueChange;

            // Hand pose and the distance indicator flag load straight into their checkboxes.
            cbxHandsPose.IsChecked = MainWindow.handPose;
            cbxDistantIndicator_ColorJoint.IsChecked = MainWindow.flag_DistantIndicator_ColorJoint;

            // With the distance indicator off, both size boxes start disabled; the indicator's
            // Checked and Unchecked handlers switch them on and off afterwards.
            if(MainWindow.flag_DistantIndicator_ColorJoint == false) {
                pmb_2DJoint_MaxSize.IsEnabled = false;
                pmb_2DJoint_MinSize.IsEnabled = false;
            }

            // Privacy checkbox; its handlers also push the state into both color views.
            checkBox_ForcePrivacyMode.IsChecked = MainWindow.ForcePrivacyMode;

            // Frame rate display flag; BtnFrameRateShowDefault_Click reloads it after a reset.
            checkFrameRateShow.IsChecked = MainWindow.IsKinectFpsShow;
        }

        /// <summary>
        /// Truncates the box value to ushort; the box's 1–100 range fits within it.
        /// </summary>
        private void Pmb_2DJoint_MinSize_valueChange(object sender, EventArgs e) {
            MainWindow._2DJoint_MinSize = (ushort)pmb_2DJoint_MinSize.Value;
        }

        /// <summary>
        /// Same truncation for the maximum joint size.
        /// </summary>
        private void Pmb_2DJoint_MaxSize_valueChange(object sender, EventArgs e) {
            MainWindow._2DJoint_MaxSize = (ushort)pmb_2DJoint_MaxSize.Value;
        }

        /// <summary>
        /// Reads e.NewValue rather than the slider, truncating it to a whole number for both
        /// MainWindow.rodLength and the label.
        /// </summary>
        private void SliderRodLength_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            MainWindow.rodLength = (int)e.NewValue;
            lbRodLengthValue.Content = ((int)e.NewValue).ToString() + "mm";
        }

        /// <summary>
        /// Inverse of the constructor's conversion: a box value of 30 stores alpha 1 − 0.3 = 0.7.
        /// </summary>
        private void PmbProtractorAlpha_valueChange(object sender, EventArgs e)
        {
            MainWindow.Protractor_alpha = 1f - (pmbProtractorAlpha.Value / 100f);
        }

        /// <summary>
        /// Public so other code can toggle the recording section. Dispatcher.Invoke runs each
        /// assignment on the UI thread and waits for it to finish, so the method can be called from
        /// a worker thread; the two controls are updated one after the other.
        /// </summary>
        public void Set_RecordigIsEnabled(bool value) {
            grid_Recording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                grid_Recording.IsEnabled = value;
            }));
            btnRecodingDefault.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                btnRecodingDefault.IsEnabled = value;
            }));
        }

        /// <summary>
        /// Turns the displayed diameter back into a radius: + 0.1f keeps a float such as 19.9999
        /// from truncating to 19, integer division halves it, and / 100f rescales. Example: 20
        /// stays 20, halves to 10, then becomes 0.1. The result is copied into _2D_CoordinatePoints
        /// as well, so both copies stay equal.
        /// </summary>
        private void pmb2DPoint_3DPointSize_valueChange(object sender, EventArgs e) {
            MainWindow._2DPoint_3DPointSizeRadius = (int)(pmb2DPoint_3DPointSize.Value+0.1f) / 2 / 100f;
            _2D_CoordinatePoints._3DpointSizeRadius = MainWindow._2DPoint_3DPointSizeRadius;
        }

        /// <summary>
        /// Stores the spacing in MainWindow and mirrors it into _2D_CoordinatePoints, as the other
        /// 2D point handlers do.
        /// </summary>
        private void pmb2DPoint_LinePointSpace_valueChange(object sender, EventArgs e) {
            MainWindow._2DPoint_LinePointSpace = (int)pmb2DPoint_LinePointSpace.Value;
            _2D_CoordinatePoints.linePoint_interdistant = MainWindow._2DPoint_LinePointSpace;
        }

        /// <summary>
        /// Diameter to radius with the same + 0.1f guard before truncation: a box value of 10 gives
        /// a radius of 5.
        /// </summary>
        private void pmb2DPoint_2DPointSize_valueChange(object sender, EventArgs e) {
            MainWindow._2DPoint_2DPointSizeRadius = (int)(pmb2DPoint_2DPointSize.Value + 0.1f) / 2;
            _2D_CoordinatePoints.pointSizeRadius = MainWindow._2DPoint_2DPointSizeRadius;
        }



        /// <summary>
        /// Above 100 the box effectively steps by hundreds. From a multiple of 100, a + step lands
        /// on x10 and a − step on x90. Math.Round(v/100) minus the truncated quotient is 1 only for
        /// x90, which is pulled down by 90; x10 is pushed up by 90. Example: 200 + 10 = 210 becomes
        /// 300, and 300 − 10 = 290 becomes 200. At 100 and below the value is stored as is, and 100
        /// + 10 = 110 becomes 200.
        /// </summary>
        private void pmbGrid3D_InterLine_Widht_valueChange(object sender, EventArgs e) {
            if (pmbGrid3D_InterLine_Widht.Value > 100f)
            {
                if (Math.Round(pmbGrid3D_InterLine_Widht.Value / 100f) - (int)(pmbGrid3D_InterLine_Widht.Value / 100f) == 1)
                {
                    pmbGrid3D_InterLine_Widht.Value -= 90f;
                }
                else
                {
                    pmbGrid3D_InterLine_Widht.Value += 90f;
                }


                // Stored after the adjustment, so MainWindow receives the whole hundred rather
                // than the intermediate x10 or x90 value.
                MainWindow.width_interline_mm_grid3D = pmbGrid3D_InterLine_Widht.Value;
            }
            else {
                MainWindow.width_interline_mm_grid3D = pmbGrid3D_InterLine_Widht.Value;
            }
        }

        /// <summary>
        /// The box holds 100 × (1 − alpha), so a box value of 30 stores alpha 0.7.
        /// </summary>
        private void pmbGrid3DAlpha_valueChange(object sender, EventArgs e)
        {
            MainWindow.alpha_grid3D = 1f - (pmbGrid3DAlpha.Value / 100f);
        }

        /// <summary>
        /// Grid line width is copied without conversion.
        /// </summary>
        private void pmbGrid3DWidht_valueChange(object sender, EventArgs e)
        {
            MainWindow.width_line_grid3D = pmbGrid3DWidht.Value;
        }

        /// <summary>
        /// Truncated to int; the 3–100 range and the step of 2 come from the box settings in the
        /// constructor.
        /// </summary>
        private void pmbGrid3DNumber_valueChange(object sender, EventArgs e)
        {
            MainWindow.num_grid3D = (int)pmbGrid3DNumber.Value;
        }


        /// <summary>
        /// Copied unconverted, matching the 1–7 range set up in the constructor.
        /// </summary>
        private void pmbGuideLineWidht_valueChange(object sender, EventArgs e)
        {
            MainWindow.width_guide_lines = pmbGuideLineWidht.Value;
        }

        /// <summary>
        /// The box holds transparency: 100 stores alpha 0 and 0 stores alpha 1.
        /// </summary>
        private void pmbGuideLineAlpha_valueChange(object sender, EventArgs e)
        {
            MainWindow.alpha_guide_lines = 1f - (pmbGuideLineAlpha.Value / 100f);
        }

        /// <summary>
        /// Truncated to int for MainWindow.num_guide_lines.
        /// </summary>
        private void pmbGuideLineNumber_valueChange(object sender, EventArgs e)
        {
            MainWindow.num_guide_lines = (int)pmbGuideLineNumber.Value;
        }

        /// <summary>
        /// Percentage back to a 0–255 level: the percentage is scaled to 0–255, cast to byte (the
        /// 0–100 box range keeps it within a byte) and subtracted from 255. Examples: 20 → 51 →
        /// 204, 100 → 255 → 0, 0 → 0 → 255.
        /// </summary>
        private void pmbBodySphereTransparency_valueChange(object sender, EventArgs e)
        {
            MainWindow.sphereJoint_transparency_level = (byte)(255 - ((byte)((pmbBodySphereTransparency.Value * 255) / 100f)));
        }

        /// <summary>
        /// Same percentage-to-level conversion for the bone cylinders.
        /// </summary>
        private void pmbBodyCylinderTransparency_valueChange(object sender, EventArgs e)
        {
            MainWindow.cylinderBone_transparency_level = (byte)(255 - ((byte)((pmbBodyCylinderTransparency.Value * 255) / 100f)));
        }

        /// <summary>
        /// Same conversion for the marker spheres.
        /// </summary>
        private void pmbMarkerSphereTransparency_valueChange(object sender, EventArgs e)
        {
            MainWindow.sphereMarker_transparency_level = (byte)(255 - ((byte)((pmbMarkerSphereTransparency.Value * 255) / 100f)));
        }

        /// <summary>
        /// Same conversion for the marker cylinders.
        /// </summary>
        private void pmbMarkerCylinderTransparency_valueChange(object sender, EventArgs e)
        {
            MainWindow.cylinderMarker_transparency_level = (byte)(255 - ((byte)((pmbMarkerCylinderTransparency.Value * 255) / 100f)));
        }

        /// <summary>
        /// Selects everything that depends on item text or on the palettes, which the constructor
        /// leaves alone. Each stored color is looked up in its palette; if it is missing or the
        /// lookup throws, the stored color is reset to a per-setting default and looked up again,
        /// and a final -1 check falls back to palette position 0. The picker then shows the result
        /// as a swatch.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //開いておいたウィンドウの位置を逐一記憶しておく
            windows_rightPosition = this.Left;

            // Chooses the language entry from the current culture; any culture other than ja, en,
            // es, de or zh selects English at index 1.
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja") {cbxLanguage.SelectedIndex = 0;}
            else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "en") {cbxLanguage.SelectedIndex = 1;}
            else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es") { cbxLanguage.SelectedIndex = 2; }
            else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de") { cbxLanguage.SelectedIndex = 3; }
            else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh") { cbxLanguage.SelectedIndex = 4; }
            else {cbxLanguage.SelectedIndex = 1;}

            // ResolutionTypeIndex is used as an index into Items, which holds because the
            // constructor added ResolutionType in order; the entry is shown by setting Text.
            cbxResolution.Text = cbxResolution.Items[(int)MainWindow.ResolutionTypeIndex].ToString();


            {
                try
                {
                    // FindIndex returns -1 when the stored frame count is not in
                    // ColorToDept_Frames, and indexing the list with -1 throws; the catch then
                    // resets the count to 30 and shows 60, the per-minute value paired with 30. A
                    // stored 30 takes the normal path: index 3, text 60.
                    cbxColorToDepthMapping_TimesPerMinute.Text = ColorToDepth_PerMinute[ColorToDept_Frames.FindIndex(x => (x == MainWindow.Number_depthTables_per_second))].ToString();
                } catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.Number_depthTables_per_second = 30;
                    cbxColorToDepthMapping_TimesPerMinute.Text = "60";
                }
            }

            // Shows the localized entry that matches the stored flag; the same choice is repeated
            // in the language and recording default handlers.
            if (MainWindow.colorToDepth_AfterRecording == true) {
                cbxColorToDepthMapping_CreationTable.Text = System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_AfterRecording").ToString();
            }
            else {
                cbxColorToDepthMapping_CreationTable.Text = System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_DuringRecording").ToString();
            }


            // index is reused by every color block below. FindIndex relies on
            // System.Drawing.Color.Equals, which also compares whether a color is a named color,
            // so a color with the same ARGB built another way counts as missing and is replaced by
            // the default.
            int index = 0;
            try {
                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_line));
                if (index == -1) {
                    // A missing guide line color is replaced with White in MainWindow itself, not
                    // only on screen; the repeated FindIndex then returns 0.
                    MainWindow.color_line = System.Drawing.Color.White;
                    index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_line));
                }
            } catch (Exception ex) {
                // An exception from the lookup takes the same path as a missing color: log at
                // debug level, store White and search again.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                MainWindow.color_line = System.Drawing.Color.White;
                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_line));
            }
            // Last guard before indexing the list: even if the second lookup also fails, the
            // swatch uses palette position 0.
            if (index == -1) {
                index = 0;
            }
            // Background and Foreground get the same color and Text a row of block characters, so
            // the combo box reads as a solid swatch of the chosen color.
            cbxGuideLineColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGuideLineColor.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGuideLineColor.Text = "█████████████████████████████";


            // XY grid plane color: default White, resolved against the same five-color palette.
            try {
                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_XY_grid3D));
                if (index == -1) {
                    MainWindow.color_XY_grid3D = System.Drawing.Color.White;
                    index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_XY_grid3D));
                }
            } catch (Exception ex) {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                MainWindow.color_XY_grid3D = System.Drawing.Color.White;
                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_XY_grid3D));
            }
            if (index == -1) {
                index = 0;
            }
            cbxGrid3DColorXY.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorXY.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorXY.Text = "█████████████████████████████";


            // The XZ grid plane defaults to Red when its stored color is not in the palette.
            try {
                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_XZ_grid3D));
                if (index == -1) {
                    MainWindow.color_XZ_grid3D = System.Drawing.Color.Red;
                    index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_XZ_grid3D));
                }
            } catch (Exception ex) {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                MainWindow.color_XZ_grid3D = System.Drawing.Color.Red;
                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_XZ_grid3D));
            }
            if (index == -1) {
                index = 0;
            }
            cbxGrid3DColorXZ.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorXZ.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorXZ.Text = "█████████████████████████████";


            // The YZ grid plane defaults to Blue when its stored color is not in the palette.
            try {
                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_YZ_grid3D));
                if (index == -1) {
                    MainWindow.color_YZ_grid3D = System.Drawing.Color.Blue;
                    index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_YZ_grid3D));
                }
            } catch (Exception ex) {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                MainWindow.color_YZ_grid3D = System.Drawing.Color.Blue;
                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_YZ_grid3D));
            }
            if (index == -1) {
                index = 0;
            }
            cbxGrid3DColorYZ.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorYZ.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorYZ.Text = "█████████████████████████████";


            // The handler is detached while Text is set, so showing the stored mode does not write
            // a mode back through cbx_3dDrawModo_SelectionChanged.
            cbx_3dDrawModo.SelectionChanged -= cbx_3dDrawModo_SelectionChanged;
            // GPU modes are only offered outside a Terminal Services (remote) session; inside one
            // they are removed and the CPU mode is forced.
            if (!System.Windows.Forms.SystemInformation.TerminalServerSession)
            {
                // With GPU drawing on, pointCloudGpuPolygonModo picks which of the two GPU entries
                // is shown.
                if (MainWindow.pointCloud_gpu == true)
                {
                    if (MainWindow.pointCloudGpuPolygonModo == true)
                    {
                        cbx_3dDrawModo.Text = "GPU - POLYGONS";
                    }
                    else
                    {
                        cbx_3dDrawModo.Text = "GPU - POINTS";
                    }

                }
                else
                {
                    cbx_3dDrawModo.Text = "CPU - POINTS";
                }
            }
            else           
            {
                // Removing index 1 twice drops the entries that were at positions 1 and 2, the two
                // GPU modes in cbx_3dDrawModo_SelectionChanged, leaving only position 0.
                cbx_3dDrawModo.Items.RemoveAt(1);
                cbx_3dDrawModo.Items.RemoveAt(1);
                // The stored flag is cleared as well, so GPU drawing stays off even if it had been
                // stored as on.
                MainWindow.pointCloud_gpu = false;
                
                cbx_3dDrawModo.Text = "CPU - POINTS";
            }
            cbx_3dDrawModo.SelectionChanged += cbx_3dDrawModo_SelectionChanged;
                       
            // Five point cloud pickers share chargeValue_PointCloudColor; the live and photo
            // pickers offer REAL and DEPTH entries, the two video pickers only DEPTH.
            chargeValue_PointCloudColor(cbx3DDepthColorLive,MainWindow.typeOf3DColor_Live, MainWindow.Color_3DDepth_Live);
            chargeValue_PointCloudColor(cbx3DDepthColorPlay1,MainWindow.typeOf3DColor_Play1_Video, MainWindow.Color_3DDepth_Play1_Video);
            chargeValue_PointCloudColor(cbx3DDepthColorPlay2,MainWindow.typeOf3DColor_Play2_Video, MainWindow.Color_3DDepth_Play2_Video);
            chargeValue_PointCloudColor(cbx3DDepthColorPlay1_Photo,MainWindow.typeOf3DColor_Play1_Photo, MainWindow.Color_3DDepth_Play1_Photo);
            chargeValue_PointCloudColor(cbx3DDepthColorPlay2_Photo,MainWindow.typeOf3DColor_Play2_Photo, MainWindow.Color_3DDepth_Play2_Photo);

            {
                // Bone and joint colors for Live, Play1 and Play2, followed by the marker cylinder
                // and sphere colors, use the same resolve-or-default steps against
                // BoneAndJoinColors_list. Live bones default to White here.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Live));
                    if (index == -1)
                    {
                        MainWindow.boneColor_Live = System.Drawing.Color.White;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Live));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.boneColor_Live = System.Drawing.Color.White;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Live));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxBoneColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxBoneColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxBoneColor_Live.Text = "█████████████████████████████";


                // Live joints default to Green.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Live));
                    if (index == -1)
                    {
                        MainWindow.joinColor_Live = System.Drawing.Color.Green;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Live));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.joinColor_Live = System.Drawing.Color.Green;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Live));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxJoinColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxJoinColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxJoinColor_Live.Text = "█████████████████████████████";


                // Play1 bones default to White.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Play1));
                    if (index == -1)
                    {
                        MainWindow.boneColor_Play1 = System.Drawing.Color.White;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Play1));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.boneColor_Play1 = System.Drawing.Color.White;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Play1));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxBoneColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxBoneColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxBoneColor_Play1.Text = "█████████████████████████████";


                // Play1 joints default to Green.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Play1));
                    if (index == -1)
                    {
                        MainWindow.joinColor_Play1 = System.Drawing.Color.Green;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Play1));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.joinColor_Play1 = System.Drawing.Color.Green;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Play1));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxJoinColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxJoinColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxJoinColor_Play1.Text = "█████████████████████████████";


                // Play2 bones default to Pink, palette position 11.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Play2));
                    if (index == -1)
                    {
                        MainWindow.boneColor_Play2 = System.Drawing.Color.Pink;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Play2));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.boneColor_Play2 = System.Drawing.Color.Pink;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Play2));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxBoneColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxBoneColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxBoneColor_Play2.Text = "█████████████████████████████";

                // Play2 joints default to Red, palette position 0.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Play2));
                    if (index == -1)
                    {
                        MainWindow.joinColor_Play2 = System.Drawing.Color.Red;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Play2));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.joinColor_Play2 = System.Drawing.Color.Red;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Play2));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxJoinColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxJoinColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxJoinColor_Play2.Text = "█████████████████████████████";


                // Marker cylinders default to Yellow for Live, Play1 and Play2 alike.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Live));
                    if (index == -1)
                    {
                        MainWindow.marker_cylinderColor_Live = System.Drawing.Color.Yellow;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Live));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.marker_cylinderColor_Live = System.Drawing.Color.Yellow;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Live));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerCylinderColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerCylinderColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerCylinderColor_Live.Text = "█████████████████████████████";

                // Live marker spheres default to Green.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Live));
                    if (index == -1)
                    {
                        MainWindow.marker_sphereColor_Live = System.Drawing.Color.Green;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Live));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.marker_sphereColor_Live = System.Drawing.Color.Green;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Live));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerSphereColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerSphereColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerSphereColor_Live.Text = "█████████████████████████████";



                // Play1 marker cylinders default to Yellow.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Play1));
                    if (index == -1)
                    {
                        MainWindow.marker_cylinderColor_Play1 = System.Drawing.Color.Yellow;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Play1));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.marker_cylinderColor_Play1 = System.Drawing.Color.Yellow;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Play1));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerCylinderColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerCylinderColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerCylinderColor_Play1.Text = "█████████████████████████████";

                // Play1 marker spheres default to Green.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Play1));
                    if (index == -1)
                    {
                        MainWindow.marker_sphereColor_Play1 = System.Drawing.Color.Green;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Play1));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.marker_sphereColor_Play1 = System.Drawing.Color.Green;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Play1));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerSphereColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerSphereColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerSphereColor_Play1.Text = "█████████████████████████████";


                // Play2 marker cylinders default to Yellow.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Play2));
                    if (index == -1)
                    {
                        MainWindow.marker_cylinderColor_Play2 = System.Drawing.Color.Yellow;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Play2));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.marker_cylinderColor_Play2 = System.Drawing.Color.Yellow;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Play2));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerCylinderColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerCylinderColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerCylinderColor_Play2.Text = "█████████████████████████████";

                // Play2 marker spheres default to Red, unlike Live and Play1.
                try
                {
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Play2));
                    if (index == -1)
                    {
                        MainWindow.marker_sphereColor_Play2 = System.Drawing.Color.Red;
                        index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Play2));
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    MainWindow.marker_sphereColor_Play2 = System.Drawing.Color.Red;
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Play2));
                }
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerSphereColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerSphereColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerSphereColor_Play2.Text = "█████████████████████████████";
            }

            // The microphone list is requested each time the window loads, and Audio.SelectedMic
            // is used as an index into it.
            cbxMicSelect.ItemsSource = Audio.GetListOfMic();
            cbxMicSelect.SelectedIndex = Audio.SelectedMic;
            // Log on/off and level are loaded last; the level enum converts directly to the combo
            // box index set up in the constructor.
            cbxLogOnOff.IsChecked = LogOut.Activate;
            cbxLogLevel.SelectedIndex = (int)LogOut.Level;
        }

        /// <summary>
        /// Shows one point cloud color setting on a picker. REAL and DEPTH appear as bold black
        /// text with no background; any other type appears as a swatch from _3DDephtColors_list.
        /// The color arrives by value, so when it is not in the palette only the display falls back
        /// to position 0 (Red) while MainWindow keeps its stored color, unlike the bone and grid
        /// colors in Window_Loaded. Exceptions are logged at debug level and go no further.
        /// </summary>
        void chargeValue_PointCloudColor(System.Windows.Controls.ComboBox comboBox, MainWindow.TypeOf_Color_3DDepth typeOf3DColor, System.Drawing.Color color_3DDepth) {
            try
            {
                if (typeOf3DColor == MainWindow.TypeOf_Color_3DDepth.REAL_COLOR)
                {
                    // A null background clears any swatch left from an earlier color choice so the
                    // text stays readable.
                    comboBox.Text = "REAL";
                    comboBox.Background = null;
                    comboBox.Foreground = System.Windows.Media.Brushes.Black;
                    comboBox.FontWeight = FontWeights.Bold;
                }
                else if (typeOf3DColor == MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR)
                {
                    comboBox.Text = "DEPTH";
                    comboBox.Background = null;
                    comboBox.Foreground = System.Windows.Media.Brushes.Black;
                    comboBox.FontWeight = FontWeights.Bold;
                }
                else
                {
                    int index = _3DDephtColors_list.FindIndex(color => color.Equals(color_3DDepth));
                    if (index == -1)
                    {
                        index = 0;
                    }



                    comboBox.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
                    comboBox.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
                    comboBox.Text = "█████████████████████████████";
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Applies the chosen language through App, then refreshes every text in this window and
        /// the workspace that depends on it. Only indexes 0 to 4 call a language method; any other
        /// index goes straight to the refresh steps.
        /// </summary>
        private void cbxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            

            if (cbxLanguage.SelectedIndex == 0) { App.LanguageJapanese(); };
            if (cbxLanguage.SelectedIndex == 1) { App.LanguageEnglish(); };
            if (cbxLanguage.SelectedIndex == 2) { App.LanguageSpanish(); };
            if (cbxLanguage.SelectedIndex == 3) { App.LanguageGerman(); };
            if (cbxLanguage.SelectedIndex == 4) { App.LanguageChinese(); };

            // SelectedItem must be non-null here, since its ToString becomes the displayed text.
            cbxLanguage.Text = cbxLanguage.SelectedItem.ToString();

            // Read after the App call, so it reflects whatever culture that call leaves in place.
            MainWindow.language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            // Header, guide, both view menus and any existing player controls redraw their text;
            // the player controls may not exist yet, hence the null checks.
            WorkSpace_Header.myWorkSpace_Header.RefreshInfo();
            WorkSpace_Guide.myWorkSpace_Guide.Display();

            WorkSpace.workSpace_View_Menu1.refresh_MenuLanguage();
            WorkSpace.workSpace_View_Menu2.refresh_MenuLanguage();

            if(WorkSpace.workSpace_playerControl1 != null) {
                WorkSpace.workSpace_playerControl1.RefreshStartEndFrameDisplay();
            }

            if (WorkSpace.workSpace_playerControl2 != null) {
                WorkSpace.workSpace_playerControl2.RefreshStartEndFrameDisplay();
            }


            // The minutes suffix is looked up again so both time limit labels switch language.
            lbTimeLimit.Content = ((int)sliderTimeLimit.Value).ToString() + System.Windows.Application.Current.TryFindResource("Setting_RecordOption/minutes").ToString();
            lbCommentoVoiceTimeLimit.Content = ((int)sliderCommentoVoiceTimeLimit.Value).ToString() + System.Windows.Application.Current.TryFindResource("Setting_RecordOption/minutes").ToString();


            {
                // Items.Clear empties the selection, which raises SelectionChanged with index -1,
                // and the handler treats every nonzero index as after-recording. It is therefore
                // detached while the items are rebuilt in the new language and the entry is chosen
                // from the stored flag.
                cbxColorToDepthMapping_CreationTable.SelectionChanged -= cbxColorToDepthMapping_CreationTable_SelectionChanged;
                cbxColorToDepthMapping_CreationTable.Items.Clear(); 
                cbxColorToDepthMapping_CreationTable.Items.Add(System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_DuringRecording").ToString());
                cbxColorToDepthMapping_CreationTable.Items.Add(System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_AfterRecording").ToString());
                if (MainWindow.colorToDepth_AfterRecording == true)
                {
                    cbxColorToDepthMapping_CreationTable.Text = System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_AfterRecording").ToString();
                }
                else
                {
                    cbxColorToDepthMapping_CreationTable.Text = System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_DuringRecording").ToString();
                }
                cbxColorToDepthMapping_CreationTable.SelectionChanged += cbxColorToDepthMapping_CreationTable_SelectionChanged;
            }
        }

        /// <summary>
        /// Truncates the slider to a whole number for MainWindow.markerMinimumSize and the
        /// centimetre label.
        /// </summary>
        private void sliderMinumumSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) 
        {
            MainWindow.markerMinimumSize = (int)sliderMinumumSize.Value;
            lbMinimumSizeValue.Content = ((int)sliderMinumumSize.Value).ToString() + "cm";
        }

        /// <summary>
        /// Same for the minimum distance, shown in millimetres.
        /// </summary>
        private void sliderMinimumDistance_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) 
        {
            MainWindow.markerMinimumDistance = (int)sliderMinimumDistance.Value;
            lbMinimumDistanceValue.Content = ((int)sliderMinimumDistance.Value).ToString() + "mm";
        }

        /// <summary>
        /// MarkerDefault resets the values in MainWindow first. Each slider's handler is then
        /// detached while the slider takes the new value, so the defaults are not written back
        /// again, and the label is updated by hand because the handler would normally do it.
        /// </summary>
        private void btnMarkerDefault_Click(object sender, RoutedEventArgs e) {
            MainWindow.MarkerDefault();

            sliderMinimumDistance.ValueChanged -= sliderMinimumDistance_ValueChanged;
            sliderMinimumDistance.Value = MainWindow.markerMinimumDistance;
            lbMinimumDistanceValue.Content = ((int)sliderMinimumDistance.Value).ToString() + "mm";
            sliderMinimumDistance.ValueChanged += sliderMinimumDistance_ValueChanged;

            sliderMinumumSize.ValueChanged -= sliderMinumumSize_ValueChanged;
            sliderMinumumSize.Value = MainWindow.markerMinimumSize;
            lbMinimumSizeValue.Content = ((int)sliderMinumumSize.Value).ToString() + "cm";
            sliderMinumumSize.ValueChanged += sliderMinumumSize_ValueChanged;

            sliderRodLength.ValueChanged -= SliderRodLength_ValueChanged;
            sliderRodLength.Value = MainWindow.rodLength;
            lbRodLengthValue.Content = ((int)sliderRodLength.Value).ToString() + "mm";
            sliderRodLength.ValueChanged += SliderRodLength_ValueChanged;
        }

        /// <summary>
        /// Order matters: 2D coordinate points are re-enabled, settings are saved, the owner is
        /// notified and only then is the window closed.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            _2D_CoordinatePoints.isEnable = true;
            HpgSettings.SaveSetting();
            sendCloseEvent();
            this.Close();
        }

        /// <summary>
        /// Each recording stream checkbox has a Checked/Unchecked pair that sets one MainWindow
        /// flag.
        /// </summary>
        private void cbxColor_Checked(object sender, RoutedEventArgs e) {
            MainWindow.ColorRecord_modo = true;
        }

        private void cbxColor_Unchecked(object sender, RoutedEventArgs e) {
            MainWindow.ColorRecord_modo = false;
        }

        private void cbxDepth_Checked(object sender, RoutedEventArgs e) {
            MainWindow.DepthRecord_modo = true;
        }

        private void cbxDepth_Unchecked(object sender, RoutedEventArgs e) {
            MainWindow.DepthRecord_modo = false;
        }

        private void cbxIr_Checked(object sender, RoutedEventArgs e) {
            MainWindow.IrRecord_modo = true;
        }

        private void cbxIr_Unchecked(object sender, RoutedEventArgs e) {
            MainWindow.IrRecord_modo = false;
        }

        private void cbxVideoEncoding_Checked(object sender, RoutedEventArgs e) {
            MainWindow.VideoEncoding = true;
        }

        private void cbxVideoEncoding_Unchecked(object sender, RoutedEventArgs e) {
            MainWindow.VideoEncoding = false;
        }

        /// <summary>
        /// Shows the selected resolution and stores its index as a byte; the index equals the
        /// position in ResolutionType because the constructor added the items in that order.
        /// </summary>
        private void cbxResolution_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            cbxResolution.Text = cbxResolution.SelectedItem.ToString();
            
            MainWindow.ResolutionTypeIndex = (byte)cbxResolution.SelectedIndex;
            var k = MainWindow.GetResolutionWidth;
            k = MainWindow.GetResolutionHeight;
        }

        /// <summary>
        /// The bone sphere radius is copied from the box unconverted.
        /// </summary>
        protected void pmbSphereSize_valueChange(object sender, System.EventArgs e) {
            MainWindow.sphereBoneRadio = pmbSphereSize.Value;
        }

        /// <summary>
        /// The bone cylinder radius is copied as is.
        /// </summary>
        private void pmbCylinderSize_valueChange(object sender, System.EventArgs e) {
            MainWindow.cylinderBoneRadio = pmbCylinderSize.Value;
        }

        /// <summary>
        /// The marker sphere radius is copied as is.
        /// </summary>
        private void pmbMarkerSphereSize_valueChange(object sender, System.EventArgs e) {
            MainWindow.sphereMarkerRadio = pmbMarkerSphereSize.Value;
        }


        /// <summary>
        /// The axis length is copied as is.
        /// </summary>
        private void pmbAxisLength_valueChange(object sender, System.EventArgs e) {
            MainWindow.axisLength = pmbAxisLength.Value;
        }

        /// <summary>
        /// The marker cylinder radius is copied as is.
        /// </summary>
        private void pmbMarkerCylinderSize_valueChange(object sender, System.EventArgs e) {
            MainWindow.cylinderMarkerRadio = pmbMarkerCylinderSize.Value;
        }



        /// <summary>
        /// After GuideLine_Default resets MainWindow, the three boxes are refilled with their
        /// handlers still attached, so any that fire store the same values again. Setting
        /// SelectedIndex lets cbxGuideLineColor_SelectionChanged redraw the swatch when the
        /// selection changes; an unknown color falls back to position 0. Exceptions are logged and
        /// otherwise ignored.
        /// </summary>
        private void btnGuideLineDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.GuideLine_Default();
                pmbGuideLineNumber.Value = MainWindow.num_guide_lines;
                pmbGuideLineAlpha.Value = (int)((1f - MainWindow.alpha_guide_lines) * 100f);
                pmbGuideLineWidht.Value = MainWindow.width_guide_lines;
                int index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_line));
                if(index == -1)
                {
                    index = 0;
                }
                cbxGuideLineColor.SelectedIndex = index;
                cbxGuideLineColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        /// <summary>
        /// Writes the palette color at SelectedIndex to MainWindow and repaints the swatch. The
        /// handler detaches itself while Text is changed, because changing a combo box's Text can
        /// change its selection and re-enter this method.
        /// </summary>
        private void cbxGuideLineColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxGuideLineColor.SelectedIndex;
            cbxGuideLineColor.SelectionChanged -= cbxGuideLineColor_SelectionChanged;
            cbxGuideLineColor.Text = "█████████████████████████████";
            MainWindow.color_line = guideLineColors_list[index];
            cbxGuideLineColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGuideLineColor.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGuideLineColor.SelectionChanged += cbxGuideLineColor_SelectionChanged;
        }
        /// <summary>
        /// Same steps for the YZ grid plane, using the guide line palette.
        /// </summary>
        private void cbxGrid3DColorYZ_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxGrid3DColorYZ.SelectedIndex;
            cbxGrid3DColorYZ.SelectionChanged -= cbxGrid3DColorYZ_SelectionChanged;
            cbxGrid3DColorYZ.Text = "█████████████████████████████";
            MainWindow.color_YZ_grid3D = guideLineColors_list[index];
            cbxGrid3DColorYZ.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorYZ.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorYZ.SelectionChanged += cbxGrid3DColorYZ_SelectionChanged;
        }

        /// <summary>
        /// XY grid plane, same palette and steps.
        /// </summary>
        private void cbxGrid3DColorXY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxGrid3DColorXY.SelectedIndex;
            cbxGrid3DColorXY.SelectionChanged -= cbxGrid3DColorXY_SelectionChanged;
            cbxGrid3DColorXY.Text = "█████████████████████████████";
            MainWindow.color_XY_grid3D = guideLineColors_list[index];
            cbxGrid3DColorXY.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorXY.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorXY.SelectionChanged += cbxGrid3DColorXY_SelectionChanged;
        }

        /// <summary>
        /// XZ grid plane, same palette and steps.
        /// </summary>
        private void cbxGrid3DColorXZ_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxGrid3DColorXZ.SelectedIndex;
            cbxGrid3DColorXZ.SelectionChanged -= cbxGrid3DColorXZ_SelectionChanged;
            cbxGrid3DColorXZ.Text = "█████████████████████████████";
            MainWindow.color_XZ_grid3D = guideLineColors_list[index];
            cbxGrid3DColorXZ.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorXZ.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            cbxGrid3DColorXZ.SelectionChanged += cbxGrid3DColorXZ_SelectionChanged;
        }


        /// <summary>
        /// Resets the grid settings through Grid3D_Default, then reloads the boxes and the three
        /// plane pickers. An exception at any step is logged and the remaining steps are skipped.
        /// </summary>
        private void btnGrid3DDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.Grid3D_Default();
                pmbGrid3DNumber.Value = MainWindow.num_grid3D;
                pmbGrid3DAlpha.Value =(int) Math.Round((1f - MainWindow.alpha_grid3D) * 100f);
                pmbGrid3DWidht.Value = MainWindow.width_line_grid3D;
                pmbGrid3D_InterLine_Widht.Value = MainWindow.width_interline_mm_grid3D;


                int index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_XY_grid3D));

                cbxGrid3DColorXY.SelectedIndex = index;
                cbxGrid3DColorXY.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));

                // XZ and YZ fall back to palette position 0 when their default is not found.
                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_XZ_grid3D));
                if (index == -1)
                {
                    index = 0;
                }
                cbxGrid3DColorXZ.SelectedIndex = index;
                cbxGrid3DColorXZ.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));

                index = guideLineColors_list.FindIndex(color => color.Equals(MainWindow.color_YZ_grid3D));
                if (index == -1)
                {
                    index = 0;
                }
                cbxGrid3DColorYZ.SelectedIndex = index;
                cbxGrid3DColorYZ.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(guideLineColors_list[index].R, guideLineColors_list[index].G, guideLineColors_list[index].B));
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Grid-to-body link flag, set and cleared by this pair.
        /// </summary>
        private void cbx3DGrid_link_Body_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.grid_Link_Body = true;
        }

        private void cbx3DGrid_link_Body_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.grid_Link_Body = false;
        }

        /// <summary>
        /// Body auto-centering flag, set and cleared by this pair.
        /// </summary>
        private void cbx3DDraw_Autocenter_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.body_autoCentering = true;
        }

        private void cbx3DDraw_Autocenter_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.body_autoCentering = false;
        }


        /// <summary>
        /// Handlers are detached while the three boxes take the defaults, so their conversions do
        /// not run; the defaults are therefore copied into _2D_CoordinatePoints directly below,
        /// which the handlers would otherwise have done.
        /// </summary>
        private void btn2DPointDefault_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._2DPoint_Default();

            pmb2DPoint_2DPointSize.valueChange -= pmb2DPoint_2DPointSize_valueChange;
            pmb2DPoint_2DPointSize.Value = MainWindow._2DPoint_2DPointSizeRadius * 2;
            pmb2DPoint_2DPointSize.valueChange += pmb2DPoint_2DPointSize_valueChange;

            pmb2DPoint_LinePointSpace.valueChange -= pmb2DPoint_LinePointSpace_valueChange;
            pmb2DPoint_LinePointSpace.Value = MainWindow._2DPoint_LinePointSpace;
            pmb2DPoint_LinePointSpace.valueChange += pmb2DPoint_LinePointSpace_valueChange;

            pmb2DPoint_3DPointSize.valueChange -= pmb2DPoint_3DPointSize_valueChange;
            pmb2DPoint_3DPointSize.Value = (int)(MainWindow._2DPoint_3DPointSizeRadius * 100) * 2;
            pmb2DPoint_3DPointSize.valueChange += pmb2DPoint_3DPointSize_valueChange;

            _2D_CoordinatePoints._3DpointSizeRadius = MainWindow._2DPoint_3DPointSizeRadius;
            _2D_CoordinatePoints.linePoint_interdistant = MainWindow._2DPoint_LinePointSpace;
            _2D_CoordinatePoints.pointSizeRadius = MainWindow._2DPoint_2DPointSizeRadius;

            // The default brushes must be instances from brushesDic, or the lookup throws.
            cbx_2DPoint_Color_Mapping.SelectedIndex = brushesDic[MainWindow._2DPoint_Color_Mapping];
            cbx_2DPoint_Color_NoMapping.SelectedIndex = brushesDic[MainWindow._2DPoint_Color_NoMapping];
            
        }

        /// <summary>
        /// PointCloud_Default resets MainWindow, then the mode text is set with its handler
        /// detached; with GPU drawing on, the text shown is GPU - POLYGONS whatever
        /// pointCloudGpuPolygonModo holds.
        /// </summary>
        private void btnPointCloudDefault_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.PointCloud_Default();

            cbx_3dDrawModo.SelectionChanged -= cbx_3dDrawModo_SelectionChanged;
            if (MainWindow.pointCloud_gpu == false)
            {
                cbx_3dDrawModo.Text = "CPU - POINTS";
            }
            else
            {
                cbx_3dDrawModo.Text = "GPU - POLYGONS";
            }
            cbx_3dDrawModo.SelectionChanged += cbx_3dDrawModo_SelectionChanged;

            // Both depth boxes take their defaults with handlers detached, because each handler
            // checks against the other box, which may still hold its old value partway through the
            // reset; a default MinZ above the old MaxZ would otherwise be stepped back.
            pmbPointCloud_MaxZ.valueChange -= pmbPointCloud_MaxZ_valueChange;
            pmbPointCloud_MaxZ.Value = MainWindow.pointCloud_MaxZ;
            pmbPointCloud_MaxZ.valueChange += pmbPointCloud_MaxZ_valueChange;

            pmbPointCloud_MinZ.valueChange -= pmbPointCloud_MinZ_valueChange;
            pmbPointCloud_MinZ.Value = MainWindow.pointCloud_MinZ;
            pmbPointCloud_MinZ.valueChange += pmbPointCloud_MinZ_valueChange;

            // The five point cloud pickers are redrawn from the reset values.
            chargeValue_PointCloudColor(cbx3DDepthColorLive, MainWindow.typeOf3DColor_Live, MainWindow.Color_3DDepth_Live);
            chargeValue_PointCloudColor(cbx3DDepthColorPlay1, MainWindow.typeOf3DColor_Play1_Video, MainWindow.Color_3DDepth_Play1_Video);
            chargeValue_PointCloudColor(cbx3DDepthColorPlay2, MainWindow.typeOf3DColor_Play2_Video, MainWindow.Color_3DDepth_Play2_Video);
            chargeValue_PointCloudColor(cbx3DDepthColorPlay1_Photo, MainWindow.typeOf3DColor_Play1_Photo, MainWindow.Color_3DDepth_Play1_Photo);
            chargeValue_PointCloudColor(cbx3DDepthColorPlay2_Photo, MainWindow.typeOf3DColor_Play2_Photo, MainWindow.Color_3DDepth_Play2_Photo);
        }



        /// <summary>
        /// Keeps MinZ strictly below MaxZ. When MinZ reaches MaxZ, the box is stepped back by its
        /// step of 100 with the handler detached, and MainWindow keeps its previous value. Example:
        /// MinZ 2000, MaxZ 2100, + gives 2100, which is pushed back to 2000. Otherwise + 0.1f
        /// guards the int cast against float error.
        /// </summary>
        private void pmbPointCloud_MinZ_valueChange(object sender, EventArgs e)
        {
            if (pmbPointCloud_MinZ.Value >= pmbPointCloud_MaxZ.Value)
            {
                pmbPointCloud_MinZ.valueChange -= pmbPointCloud_MinZ_valueChange;
                pmbPointCloud_MinZ.Value = pmbPointCloud_MinZ.Value - 100f;
                pmbPointCloud_MinZ.valueChange += pmbPointCloud_MinZ_valueChange;
            }
            else
            {
                MainWindow.pointCloud_MinZ = (int)(pmbPointCloud_MinZ.Value + 0.1f);
            }
        }

        /// <summary>
        /// Mirror of the MinZ rule: a MaxZ that falls to or below MinZ is pushed back up by 100 and
        /// not stored.
        /// </summary>
        private void pmbPointCloud_MaxZ_valueChange(object sender, EventArgs e)
        {
            if (pmbPointCloud_MaxZ.Value <= pmbPointCloud_MinZ.Value)
            {
                pmbPointCloud_MaxZ.valueChange -= pmbPointCloud_MaxZ_valueChange;
                pmbPointCloud_MaxZ.Value = pmbPointCloud_MaxZ.Value + 100f;
                pmbPointCloud_MaxZ.valueChange += pmbPointCloud_MaxZ_valueChange;
            }
            else
            {
                MainWindow.pointCloud_MaxZ = (int)(pmbPointCloud_MaxZ.Value + 0.1f);
            }
        }

        /// <summary>
        /// Automatic body flag for the point cloud, set and cleared by this pair.
        /// </summary>
        private void cbxPointCloud_BodyAuto_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.pointCloud_AutoBody = true;
        }

        private void cbxPointCloud_BodyAuto_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.pointCloud_AutoBody = false;
        }

        /// <summary>
        /// Records where a left-button drag on the title grid starts, measured in main window
        /// coordinates.
        /// </summary>
        private void grid_HeadTitle_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                mousePosition = e.GetPosition(MainWindow.myMainWindows);
        }

        /// <summary>
        /// Snaps between two placements instead of following the pointer. Moving left of the press
        /// point while on the right puts the window one ActualWidth left of the anchor; moving
        /// right while on the left puts it back on the anchor. Example: anchor 1200 and width 400
        /// give Left 800 for the left placement. settingPosition stops repeated moves in the same
        /// direction.
        /// </summary>
        private void grid_HeadTitle_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
                if (e.GetPosition(MainWindow.myMainWindows).X < mousePosition.X && settingPosition == SettingPosition.Right) {
                    settingPosition = SettingPosition.Left;

                    this.Left = windows_rightPosition - this.ActualWidth;
                }
                if (e.GetPosition(MainWindow.myMainWindows).X > mousePosition.X && settingPosition == SettingPosition.Left) {
                    settingPosition = SettingPosition.Right;

                    this.Left = windows_rightPosition;
                }
            }
        }




        /// <summary>
        /// Bone and joint pickers index BoneAndJoinColors_list directly with SelectedIndex and
        /// detach themselves while Text is set, as the guide line picker does.
        /// </summary>
        private void cbxBoneColor_Live_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxBoneColor_Live.SelectedIndex;
            cbxBoneColor_Live.SelectionChanged -= cbxBoneColor_Live_SelectionChanged;
            cbxBoneColor_Live.Text = "█████████████████████████████";
            MainWindow.boneColor_Live = BoneAndJoinColors_list[index];
            cbxBoneColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxBoneColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxBoneColor_Live.SelectionChanged += cbxBoneColor_Live_SelectionChanged;
        }

        /// <summary>
        /// Live joint color, same steps.
        /// </summary>
        private void cbxJoinColor_Live_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxJoinColor_Live.SelectedIndex;
            cbxJoinColor_Live.SelectionChanged -= cbxJoinColor_Live_SelectionChanged;
            cbxJoinColor_Live.Text = "█████████████████████████████";
            MainWindow.joinColor_Live = BoneAndJoinColors_list[index];
            cbxJoinColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxJoinColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxJoinColor_Live.SelectionChanged += cbxJoinColor_Live_SelectionChanged;
        }



        /// <summary>
        /// Play1 bone color, same steps.
        /// </summary>
        private void cbxBoneColor_Play1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxBoneColor_Play1.SelectedIndex;
            cbxBoneColor_Play1.SelectionChanged -= cbxBoneColor_Play1_SelectionChanged;
            cbxBoneColor_Play1.Text = "█████████████████████████████";
            MainWindow.boneColor_Play1 = BoneAndJoinColors_list[index];
            cbxBoneColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxBoneColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxBoneColor_Play1.SelectionChanged += cbxBoneColor_Play1_SelectionChanged;
        }

        /// <summary>
        /// Play1 joint color, same steps.
        /// </summary>
        private void cbxJoinColor_Play1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxJoinColor_Play1.SelectedIndex;
            cbxJoinColor_Play1.SelectionChanged -= cbxJoinColor_Play1_SelectionChanged;
            cbxJoinColor_Play1.Text = "█████████████████████████████";
            MainWindow.joinColor_Play1 = BoneAndJoinColors_list[index];
            cbxJoinColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxJoinColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxJoinColor_Play1.SelectionChanged += cbxJoinColor_Play1_SelectionChanged;
        }


        /// <summary>
        /// Play2 bone color, same steps.
        /// </summary>
        private void cbxBoneColor_Play2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxBoneColor_Play2.SelectedIndex;
            cbxBoneColor_Play2.SelectionChanged -= cbxBoneColor_Play2_SelectionChanged;
            cbxBoneColor_Play2.Text = "█████████████████████████████";
            MainWindow.boneColor_Play2 = BoneAndJoinColors_list[index];
            cbxBoneColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxBoneColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxBoneColor_Play2.SelectionChanged += cbxBoneColor_Play2_SelectionChanged;
        }

        /// <summary>
        /// Play2 joint color, same steps.
        /// </summary>
        private void cbxJoinColor_Play2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxJoinColor_Play2.SelectedIndex;
            cbxJoinColor_Play2.SelectionChanged -= cbxJoinColor_Play2_SelectionChanged;
            cbxJoinColor_Play2.Text = "█████████████████████████████";
            MainWindow.joinColor_Play2 = BoneAndJoinColors_list[index];
            cbxJoinColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxJoinColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxJoinColor_Play2.SelectionChanged += cbxJoinColor_Play2_SelectionChanged;
        }

        /// <summary>
        /// BoneAndJoinColorDefault resets MainWindow; each picker then gets its palette index (0 if
        /// the default is missing) and background. Changing SelectedIndex raises the picker's own
        /// handler, which also redraws the text and foreground.
        /// </summary>
        private void btnBoneAndJoinColorDefault_Click(object sender, RoutedEventArgs e)
        {

            try {
                MainWindow.BoneAndJoinColorDefault();

                //Live
                {
                    int index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Live));
                    if (index == -1)
                    {
                        index = 0;
                    }
                    cbxBoneColor_Live.SelectedIndex = index;
                    cbxBoneColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Live));
                    if (index == -1)
                    {
                        index = 0;
                    }
                    cbxJoinColor_Live.SelectedIndex = index;
                    cbxJoinColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                }

                // Play1
                {
                    int index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Play1));
                    if (index == -1)
                    {
                        index = 0;
                    }
                    cbxBoneColor_Play1.SelectedIndex = index;
                    cbxBoneColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Play1));
                    if (index == -1)
                    {
                        index = 0;
                    }
                    cbxJoinColor_Play1.SelectedIndex = index;
                    cbxJoinColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                }

                //Play2
                {
                    int index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.boneColor_Play2));
                    if (index == -1)
                    {
                        index = 0;
                    }
                    cbxBoneColor_Play2.SelectedIndex = index;
                    cbxBoneColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                    index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.joinColor_Play2));
                    if (index == -1)
                    {
                        index = 0;
                    }
                    cbxJoinColor_Play2.SelectedIndex = index;
                    cbxJoinColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Video playback pickers have no REAL entry: index 0 is DEPTH and index n ≥ 1 is palette
        /// position n − 1. Example: index 4 stores Yellow, palette position 3.
        /// </summary>
        private void cbx3DDepthColorPlay2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbx3DDepthColorPlay2.SelectedIndex;
            cbx3DDepthColorPlay2.SelectionChanged -= cbx3DDepthColorPlay2_SelectionChanged;
            if (index == 0)
            {
                cbx3DDepthColorPlay2.Text = "DEPTH";
                MainWindow.typeOf3DColor_Play2_Video = MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR;
                cbx3DDepthColorPlay2.Background = null;
                cbx3DDepthColorPlay2.Foreground = System.Windows.Media.Brushes.Black;
                cbx3DDepthColorPlay2.FontWeight = FontWeights.Bold;
            }
            else
            {
                // Any nonzero index means a single color, so the type is switched to MONO_COLOR
                // before the color itself is stored.
                MainWindow.typeOf3DColor_Play2_Video = MainWindow.TypeOf_Color_3DDepth.MONO_COLOR;
                index--;
                cbx3DDepthColorPlay2.Text = "█████████████████████████████";
                MainWindow.Color_3DDepth_Play2_Video = _3DDephtColors_list[index];
                cbx3DDepthColorPlay2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
                cbx3DDepthColorPlay2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
            }
            cbx3DDepthColorPlay2.SelectionChanged += cbx3DDepthColorPlay2_SelectionChanged;
        }

        /// <summary>
        /// Play1 video picker, same layout: DEPTH first, palette from index 1.
        /// </summary>
        private void cbx3DDepthColorPlay1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbx3DDepthColorPlay1.SelectedIndex;
            cbx3DDepthColorPlay1.SelectionChanged -= cbx3DDepthColorPlay1_SelectionChanged;
            if (index == 0)
            {
                cbx3DDepthColorPlay1.Text = "DEPTH";
                MainWindow.typeOf3DColor_Play1_Video = MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR;
                cbx3DDepthColorPlay1.Background = null;
                cbx3DDepthColorPlay1.Foreground = System.Windows.Media.Brushes.Black;
                cbx3DDepthColorPlay1.FontWeight = FontWeights.Bold;
            }
            else
            {
                MainWindow.typeOf3DColor_Play1_Video = MainWindow.TypeOf_Color_3DDepth.MONO_COLOR;
                index--;
                cbx3DDepthColorPlay1.Text = "█████████████████████████████";
                MainWindow.Color_3DDepth_Play1_Video = _3DDephtColors_list[index];
                cbx3DDepthColorPlay1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
                cbx3DDepthColorPlay1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
            }
            cbx3DDepthColorPlay1.SelectionChanged += cbx3DDepthColorPlay1_SelectionChanged;
        }

        /// <summary>
        /// Photo pickers start with REAL and DEPTH, so palette colors begin at index 2: index 2 is
        /// Red and index 14 is White.
        /// </summary>
        private void cbx3DDepthColorPlay1_Photo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbx3DDepthColorPlay1_Photo.SelectedIndex;
            cbx3DDepthColorPlay1_Photo.SelectionChanged -= cbx3DDepthColorPlay1_Photo_SelectionChanged;
            if (index == 0)
            {
                cbx3DDepthColorPlay1_Photo.Text = "REAL";
                MainWindow.typeOf3DColor_Play1_Photo = MainWindow.TypeOf_Color_3DDepth.REAL_COLOR;
                cbx3DDepthColorPlay1_Photo.Background = null;
                cbx3DDepthColorPlay1_Photo.Foreground = System.Windows.Media.Brushes.Black;
                cbx3DDepthColorPlay1_Photo.FontWeight = FontWeights.Bold;
            }
            else if (index == 1)
            {
                cbx3DDepthColorPlay1_Photo.Text = "DEPTH";
                MainWindow.typeOf3DColor_Play1_Photo = MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR;
                cbx3DDepthColorPlay1_Photo.Background = null;
                cbx3DDepthColorPlay1_Photo.Foreground = System.Windows.Media.Brushes.Black;
                cbx3DDepthColorPlay1_Photo.FontWeight = FontWeights.Bold;
            }
            else
            {
                MainWindow.typeOf3DColor_Play1_Photo = MainWindow.TypeOf_Color_3DDepth.MONO_COLOR;
                index = index - 2;
                cbx3DDepthColorPlay1_Photo.Text = "█████████████████████████████";
                MainWindow.Color_3DDepth_Play1_Photo = _3DDephtColors_list[index];
                cbx3DDepthColorPlay1_Photo.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
                cbx3DDepthColorPlay1_Photo.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
            }
            cbx3DDepthColorPlay1_Photo.SelectionChanged += cbx3DDepthColorPlay1_Photo_SelectionChanged;
        }

        /// <summary>
        /// Play2 photo picker, same layout as the Play1 photo picker.
        /// </summary>
        private void cbx3DDepthColorPlay2_Photo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbx3DDepthColorPlay2_Photo.SelectedIndex;
            cbx3DDepthColorPlay2_Photo.SelectionChanged -= cbx3DDepthColorPlay2_Photo_SelectionChanged;
            if (index == 0)
            {
                cbx3DDepthColorPlay2_Photo.Text = "REAL";
                MainWindow.typeOf3DColor_Play2_Photo = MainWindow.TypeOf_Color_3DDepth.REAL_COLOR;
                cbx3DDepthColorPlay2_Photo.Background = null;
                cbx3DDepthColorPlay2_Photo.Foreground = System.Windows.Media.Brushes.Black;
                cbx3DDepthColorPlay2_Photo.FontWeight = FontWeights.Bold;
            }
            else if (index == 1)
            {
                cbx3DDepthColorPlay2_Photo.Text = "DEPTH";
                MainWindow.typeOf3DColor_Play2_Photo = MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR;
                cbx3DDepthColorPlay2_Photo.Background = null;
                cbx3DDepthColorPlay2_Photo.Foreground = System.Windows.Media.Brushes.Black;
                cbx3DDepthColorPlay2_Photo.FontWeight = FontWeights.Bold;
            }
            else
            {
                MainWindow.typeOf3DColor_Play2_Photo = MainWindow.TypeOf_Color_3DDepth.MONO_COLOR;
                index = index - 2;
                cbx3DDepthColorPlay2_Photo.Text = "█████████████████████████████";
                MainWindow.Color_3DDepth_Play2_Photo = _3DDephtColors_list[index];
                cbx3DDepthColorPlay2_Photo.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
                cbx3DDepthColorPlay2_Photo.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
            }
            cbx3DDepthColorPlay2_Photo.SelectionChanged += cbx3DDepthColorPlay2_Photo_SelectionChanged;
        }

        /// <summary>
        /// Live picker, also REAL and DEPTH first and palette colors from index 2.
        /// </summary>
        private void cbx3DDepthColorLive_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbx3DDepthColorLive.SelectedIndex;
            cbx3DDepthColorLive.SelectionChanged -= cbx3DDepthColorLive_SelectionChanged;
            if (index == 0)
            {
                cbx3DDepthColorLive.Text = "REAL";
                MainWindow.typeOf3DColor_Live = MainWindow.TypeOf_Color_3DDepth.REAL_COLOR;
                cbx3DDepthColorLive.Background = null;
                cbx3DDepthColorLive.Foreground = System.Windows.Media.Brushes.Black;
                cbx3DDepthColorLive.FontWeight = FontWeights.Bold;
            }
            else if (index == 1)
            {
                cbx3DDepthColorLive.Text = "DEPTH";
                MainWindow.typeOf3DColor_Live = MainWindow.TypeOf_Color_3DDepth.DEPTH_COLOR;
                cbx3DDepthColorLive.Background = null;
                cbx3DDepthColorLive.Foreground = System.Windows.Media.Brushes.Black;
                cbx3DDepthColorLive.FontWeight = FontWeights.Bold;
            }
            else
            {
                cbx3DDepthColorLive.Text = "█████████████████████████████";
                MainWindow.typeOf3DColor_Live = MainWindow.TypeOf_Color_3DDepth.MONO_COLOR; index = index - 2;
                MainWindow.Color_3DDepth_Live = _3DDephtColors_list[index];
                cbx3DDepthColorLive.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
                cbx3DDepthColorLive.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(_3DDephtColors_list[index].R, _3DDephtColors_list[index].G, _3DDephtColors_list[index].B));
            }
            cbx3DDepthColorLive.SelectionChanged += cbx3DDepthColorLive_SelectionChanged;
        }

        /// <summary>
        /// Camera angle correction flag, set and cleared by this pair.
        /// </summary>
        private void cbx3DDraw_CorrectCameraAngle_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.CameraAngle_Correct = true;
        }

        private void cbx3DDraw_CorrectCameraAngle_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.CameraAngle_Correct = false;
        }

        /// <summary>
        /// Recording time limit on/off, set and cleared by this pair.
        /// </summary>
        private void cbxTimeLimitOnOff_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.recordTimeLimit_State = false;
        }

        private void cbxTimeLimitOnOff_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.recordTimeLimit_State = true;
        }

        /// <summary>
        /// Converts the 1–10 minute slider to seconds: 3 stores 180. The label is rebuilt with the
        /// localized suffix.
        /// </summary>
        private void sliderTimeLimit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            MainWindow.recordTimeLimit_Seconds = ((int)sliderTimeLimit.Value) * 60;
            lbTimeLimit.Content = ((int)sliderTimeLimit.Value).ToString() + System.Windows.Application.Current.TryFindResource("Setting_RecordOption/minutes").ToString();
        }

        /// <summary>
        /// recordDefault resets MainWindow; the two sliders are refilled with handlers detached and
        /// labels set by hand. Everything runs inside one try, so if the frame count lookup below
        /// finds nothing, the exception is logged and the later mic and privacy updates are
        /// skipped.
        /// </summary>
        private void btnRecodingDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.recordDefault();

                cbxColor.IsChecked = MainWindow.ColorRecord_modo;
                cbxDepth.IsChecked = MainWindow.DepthRecord_modo;
                cbxIr.IsChecked = MainWindow.IrRecord_modo;
                cbxVideoEncoding.IsChecked = MainWindow.VideoEncoding;


                cbxTimeLimitOnOff.IsChecked = MainWindow.recordTimeLimit_State;
                sliderTimeLimit.ValueChanged -= sliderTimeLimit_ValueChanged;
                sliderTimeLimit.Value = (MainWindow.recordTimeLimit_Seconds / 60);
                lbTimeLimit.Content = ((int)sliderTimeLimit.Value).ToString() + System.Windows.Application.Current.TryFindResource("Setting_RecordOption/minutes").ToString();
                sliderTimeLimit.ValueChanged += sliderTimeLimit_ValueChanged;


                cbxCommentoVoiceTimeLimitOnOff.IsChecked = MainWindow.CommentVoiceTimeLimit_State;
                sliderCommentoVoiceTimeLimit.ValueChanged -= SliderCommentoVoiceTimeLimit_ValueChanged;
                sliderCommentoVoiceTimeLimit.Value = (MainWindow.CommentVoiceTimeLimit_Seconds / 60);
                lbCommentoVoiceTimeLimit.Content = ((int)sliderCommentoVoiceTimeLimit.Value).ToString() + System.Windows.Application.Current.TryFindResource("Setting_RecordOption/minutes").ToString();
                sliderCommentoVoiceTimeLimit.ValueChanged += SliderCommentoVoiceTimeLimit_ValueChanged;

                // The resolution is shown by text from the reset index.
                cbxResolution.Text = cbxResolution.Items[(int)MainWindow.ResolutionTypeIndex].ToString();


                
                {
                    if (MainWindow.colorToDepth_AfterRecording == true)
                    {
                        cbxColorToDepthMapping_CreationTable.Text = System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_AfterRecording").ToString();
                    }
                    else
                    {
                        cbxColorToDepthMapping_CreationTable.Text = System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_DuringRecording").ToString();
                    }
                }
                
                // Shows the per-minute value paired with the reset frame count; FindIndex
                // returning -1 makes the index throw.
                cbxColorToDepthMapping_TimesPerMinute.Text = ColorToDepth_PerMinute[ColorToDept_Frames.FindIndex(x => (x == MainWindow.Number_depthTables_per_second))].ToString();

                cbxMicSelect.SelectedIndex = Audio.SelectedMic;
                checkBox_Mic.IsChecked = MainWindow.IsMicOn;

                checkBox_ForcePrivacyMode.IsChecked = MainWindow.ForcePrivacyMode;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }


        /// <summary>
        /// Here the transparency percentages are truncated rather than rounded to a multiple of 10
        /// as in the constructor: a level of 200 shows as 21 after this reset but as 20 at load.
        /// </summary>
        private void btn3DDrawDefault_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._3DDraw_Default();
            pmbSphereSize.Value = MainWindow.sphereBoneRadio;
            pmbCylinderSize.Value = MainWindow.cylinderBoneRadio;
            pmbMarkerSphereSize.Value = MainWindow.sphereMarkerRadio;
            pmbMarkerCylinderSize.Value = MainWindow.cylinderMarkerRadio;
            pmbBodySphereTransparency.Value = (int)(((255 - MainWindow.sphereJoint_transparency_level) * 100) / 255);
            pmbBodyCylinderTransparency.Value = (int)(((255 - MainWindow.cylinderBone_transparency_level) * 100) / 255);
            pmbMarkerSphereTransparency.Value = (int)(((255 - MainWindow.sphereMarker_transparency_level) * 100) / 255);
            pmbMarkerCylinderTransparency.Value = (int)(((255 - MainWindow.cylinderMarker_transparency_level) * 100) / 255);
            pmbAxisLength.Value = MainWindow.axisLength;
            cbx3DDraw_Autocenter.IsChecked = MainWindow.body_autoCentering;
            cbx3DDraw_CorrectCameraAngle.IsChecked = MainWindow.CameraAngle_Correct;
            checkBox_PaintThumb.IsChecked = MainWindow.PaintTumb_Flag;
        }

        /// <summary>
        /// Stores the frame count paired with the chosen per-minute entry in both MainWindow
        /// fields. Example: choosing 60, index 3, stores 30 in each.
        /// </summary>
        private void cbxColorToDepthMapping_TimesPerMinute_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.Number_depthTables_per_second = ColorToDept_Frames[cbxColorToDepthMapping_TimesPerMinute.SelectedIndex];
            MainWindow.Frame_per_colorDepth = ColorToDept_Frames[cbxColorToDepthMapping_TimesPerMinute.SelectedIndex];
            cbxColorToDepthMapping_TimesPerMinute.Text = ColorToDepth_PerMinute[cbxColorToDepthMapping_TimesPerMinute.SelectedIndex].ToString();
        }

        /// <summary>
        /// Index 0 means during recording; every other index, including -1 from a cleared list,
        /// means after. The text is then reset to the matching localized entry.
        /// </summary>
        private void cbxColorToDepthMapping_CreationTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxColorToDepthMapping_CreationTable.SelectedIndex == 0)
            {
                MainWindow.colorToDepth_AfterRecording = false;
            }
            else
            {
                MainWindow.colorToDepth_AfterRecording = true;
            }

            if (MainWindow.colorToDepth_AfterRecording == true)
            {
                cbxColorToDepthMapping_CreationTable.Text = System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_AfterRecording").ToString();
            }
            else
            {
                cbxColorToDepthMapping_CreationTable.Text = System.Windows.Application.Current.TryFindResource("Setting_RecordOption/ColorToDepthMapping_Creation_DuringRecording").ToString();
            }
        }

        /// <summary>
        /// MarkerColorDefault resets MainWindow; the six marker pickers are only repainted
        /// (background and foreground), without changing SelectedIndex, using position 0 for any
        /// default not in the palette.
        /// </summary>
        private void btnMarkerColorDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.MarkerColorDefault();

                int index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Live));
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerCylinderColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerCylinderColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));

                index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Live));
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerSphereColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerSphereColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));

                index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Play1));
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerCylinderColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerCylinderColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));


                index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Play1));
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerSphereColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerSphereColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));

                index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_cylinderColor_Play2));
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerCylinderColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerCylinderColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));


                index = BoneAndJoinColors_list.FindIndex(color => color.Equals(MainWindow.marker_sphereColor_Play2));
                if (index == -1)
                {
                    index = 0;
                }
                cbxMarkerSphereColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
                cbxMarkerSphereColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }

        }

        /// <summary>
        /// Marker cylinder and sphere pickers follow the bone picker steps with the same palette.
        /// </summary>
        private void cbxMarkerCylinderColor_Live_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxMarkerCylinderColor_Live.SelectedIndex;
            cbxMarkerCylinderColor_Live.SelectionChanged -= cbxMarkerCylinderColor_Live_SelectionChanged;
            cbxMarkerCylinderColor_Live.Text = "█████████████████████████████";
            MainWindow.marker_cylinderColor_Live = BoneAndJoinColors_list[index];
            cbxMarkerCylinderColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerCylinderColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerCylinderColor_Live.SelectionChanged += cbxMarkerCylinderColor_Live_SelectionChanged;
        }

        /// <summary>
        /// Live marker sphere color, same steps.
        /// </summary>
        private void cbxMarkerSphereColor_Live_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxMarkerSphereColor_Live.SelectedIndex;
            cbxMarkerSphereColor_Live.SelectionChanged -= cbxMarkerSphereColor_Live_SelectionChanged;
            cbxMarkerSphereColor_Live.Text = "█████████████████████████████";
            MainWindow.marker_sphereColor_Live = BoneAndJoinColors_list[index];
            cbxMarkerSphereColor_Live.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerSphereColor_Live.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerSphereColor_Live.SelectionChanged += cbxMarkerSphereColor_Live_SelectionChanged;
        }

        /// <summary>
        /// Play1 marker sphere color, same steps.
        /// </summary>
        private void cbxMarkerSphereColor_Play1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxMarkerSphereColor_Play1.SelectedIndex;
            cbxMarkerSphereColor_Play1.SelectionChanged -= cbxMarkerSphereColor_Play1_SelectionChanged;
            cbxMarkerSphereColor_Play1.Text = "█████████████████████████████";
            MainWindow.marker_sphereColor_Play1 = BoneAndJoinColors_list[index];
            cbxMarkerSphereColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerSphereColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerSphereColor_Play1.SelectionChanged += cbxMarkerSphereColor_Play1_SelectionChanged;
        }

        /// <summary>
        /// Play1 marker cylinder color, same steps.
        /// </summary>
        private void cbxMarkerCylinderColor_Play1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxMarkerCylinderColor_Play1.SelectedIndex;
            cbxMarkerCylinderColor_Play1.SelectionChanged -= cbxMarkerCylinderColor_Play1_SelectionChanged;
            cbxMarkerCylinderColor_Play1.Text = "█████████████████████████████";
            MainWindow.marker_cylinderColor_Play1 = BoneAndJoinColors_list[index];
            cbxMarkerCylinderColor_Play1.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerCylinderColor_Play1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerCylinderColor_Play1.SelectionChanged += cbxMarkerCylinderColor_Play1_SelectionChanged;
        }

        /// <summary>
        /// Play2 marker cylinder color, same steps.
        /// </summary>
        private void cbxMarkerCylinderColor_Play2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxMarkerCylinderColor_Play2.SelectedIndex;
            cbxMarkerCylinderColor_Play2.SelectionChanged -= cbxMarkerCylinderColor_Play2_SelectionChanged;
            cbxMarkerCylinderColor_Play2.Text = "█████████████████████████████";
            MainWindow.marker_cylinderColor_Play2 = BoneAndJoinColors_list[index];
            cbxMarkerCylinderColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerCylinderColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerCylinderColor_Play2.SelectionChanged += cbxMarkerCylinderColor_Play2_SelectionChanged;
        }

        /// <summary>
        /// Play2 marker sphere color, same steps.
        /// </summary>
        private void cbxMarkerSphereColor_Play2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbxMarkerSphereColor_Play2.SelectedIndex;
            cbxMarkerSphereColor_Play2.SelectionChanged -= cbxMarkerSphereColor_Play2_SelectionChanged;
            cbxMarkerSphereColor_Play2.Text = "█████████████████████████████";
            MainWindow.marker_sphereColor_Play2 = BoneAndJoinColors_list[index];
            cbxMarkerSphereColor_Play2.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerSphereColor_Play2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(BoneAndJoinColors_list[index].R, BoneAndJoinColors_list[index].G, BoneAndJoinColors_list[index].B));
            cbxMarkerSphereColor_Play2.SelectionChanged += cbxMarkerSphereColor_Play2_SelectionChanged;
        }

        /// <summary>
        /// Gives focus back to the owner window, if there is one, when this window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) {
            if (this.Owner != null)
                this.Owner.Activate();
        }

        /// <summary>
        /// PaintTumb_Flag pair; btn3DDrawDefault_Click reloads this checkbox after a reset.
        /// </summary>
        private void checkBox_PaintThumb_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.PaintTumb_Flag = true;
        }

        private void checkBox_PaintThumb_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.PaintTumb_Flag = false;
        }

        /// <summary>
        /// Index 0 is CPU points, 1 GPU polygons and 2 GPU points; any other index changes nothing.
        /// The handler is detached while Text is set so the text change cannot re-enter it.
        /// </summary>
        private void cbx_3dDrawModo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbx_3dDrawModo.SelectedIndex;
            cbx_3dDrawModo.SelectionChanged -= cbx_3dDrawModo_SelectionChanged;
            if (index == 0)
            {
                MainWindow.pointCloud_gpu = false;
                cbx_3dDrawModo.Text = "CPU - POINTS";
            }
            else if (index == 1)
            {
                MainWindow.pointCloud_gpu = true;
                MainWindow.pointCloudGpuPolygonModo = true;
                cbx_3dDrawModo.Text = "GPU - POLYGONS";
            }
            else if (index == 2)
            {
                MainWindow.pointCloud_gpu = true;
                MainWindow.pointCloudGpuPolygonModo = false;
                cbx_3dDrawModo.Text = "GPU - POINTS";
            }

            cbx_3dDrawModo.SelectionChanged += cbx_3dDrawModo_SelectionChanged;
        }

        /// <summary>
        /// Opens at most one ColorSetting window, centred on this one, and disables this window
        /// while it is shown.
        /// </summary>
        private void btnColorSetting_Click(object sender, RoutedEventArgs e)
        {
            if (colorSetting == null)
            {
                this.IsEnabled = false;

                colorSetting = new ColorSetting();
                colorSetting.Owner = this;
                colorSetting.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                colorSetting.Show();
            }
        }

        /// <summary>
        /// After Protractor_Default, the box shows 100 × (1 − alpha); its handler stores the same
        /// alpha back.
        /// </summary>
        private void btnProtractorDefault_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Protractor_Default();
            pmbProtractorAlpha.Value = (int)((1f - MainWindow.Protractor_alpha) * 100f);
        }

        /// <summary>
        /// Stores the selected microphone index; SelectedItem must be non-null for the text to be
        /// set.
        /// </summary>
        private void cbxMicSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Audio.SelectedMic = cbxMicSelect.SelectedIndex;
            cbxMicSelect.Text = cbxMicSelect.SelectedItem.ToString();
        }

        /// <summary>
        /// Microphone on/off flag, set and cleared by this pair.
        /// </summary>
        private void checkBox_Mic_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.IsMicOn = true;
        }

        private void checkBox_Mic_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.IsMicOn = false;
        }

        /// <summary>
        /// Comment voice time limit on/off, set and cleared by this pair.
        /// </summary>
        private void cbxCommentoVoiceTimeLimitOnOff_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.CommentVoiceTimeLimit_State = true;
        }

        private void cbxCommentoVoiceTimeLimitOnOff_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.CommentVoiceTimeLimit_State = false; 
        }

        /// <summary>
        /// Same minutes-to-seconds conversion as the recording limit: 2 stores 120.
        /// </summary>
        private void SliderCommentoVoiceTimeLimit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            MainWindow.CommentVoiceTimeLimit_Seconds = ((int)sliderCommentoVoiceTimeLimit.Value) * 60;
            lbCommentoVoiceTimeLimit.Content = ((int)sliderCommentoVoiceTimeLimit.Value).ToString() + System.Windows.Application.Current.TryFindResource("Setting_RecordOption/minutes").ToString();
        }

        /// <summary>
        /// Keys are copied into a list so SelectedIndex can pick a brush by position. A negative
        /// index keeps the current brush but still repaints the box with it.
        /// </summary>
        private void cbx_2DPoint_Color_Mapping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<System.Windows.Media.Brush> keys = new List<System.Windows.Media.Brush>(brushesDic.Keys);
            if (cbx_2DPoint_Color_Mapping.SelectedIndex >= 0) { MainWindow._2DPoint_Color_Mapping = keys[cbx_2DPoint_Color_Mapping.SelectedIndex]; }
            cbx_2DPoint_Color_Mapping.Foreground = MainWindow._2DPoint_Color_Mapping;
            cbx_2DPoint_Color_Mapping.Background = MainWindow._2DPoint_Color_Mapping;
        }

        /// <summary>
        /// Same steps for cbx_2DPoint_Color_NoMapping and MainWindow._2DPoint_Color_NoMapping.
        /// </summary>
        private void cbx_2DPoint_Color_NoMapping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<System.Windows.Media.Brush> keys = new List<System.Windows.Media.Brush>(brushesDic.Keys);
            if (cbx_2DPoint_Color_NoMapping.SelectedIndex >= 0) { MainWindow._2DPoint_Color_NoMapping = keys[cbx_2DPoint_Color_NoMapping.SelectedIndex]; }
            cbx_2DPoint_Color_NoMapping.Foreground = MainWindow._2DPoint_Color_NoMapping;
            cbx_2DPoint_Color_NoMapping.Background = MainWindow._2DPoint_Color_NoMapping;
        }

        /// <summary>
        /// Reads IsChecked instead of assuming true, so the same handler also serves for
        /// unchecking.
        /// </summary>
        private void cbxLogOnOff_Checked(object sender, RoutedEventArgs e)
        {
            LogOut.Activate = cbxLogOnOff.IsChecked.Value;
        }

        /// <summary>
        /// The index converts directly to LogOut.LogLevel, following the NORMAL, DEBUG order added
        /// in the constructor.
        /// </summary>
        private void cbxLogLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LogOut.Level = (LogOut.LogLevel)cbxLogLevel.SelectedIndex;
        }

        /// <summary>
        /// 2D grid on/off flag pair.
        /// </summary>
        private void cbxGrid2DOnOff_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.Grid2DOnOff = true;
        }

        private void cbxGrid2DOnOff_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.Grid2DOnOff = false;
        }

        /// <summary>
        /// 3D grid on/off flag pair.
        /// </summary>
        private void cbxGrid3DOnOff_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.Grid3DOnOff = true;
        }

        private void cbxGrid3DOnOff_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.Grid3DOnOff = false;
        }

        /// <summary>
        /// Mirror mode flag pair; the mirror buttons below also push the state into every view.
        /// </summary>
        private void cbxMirrorModoOnOff_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.MirrorModoOnOff = true;
        }

        private void cbxMirrorModoOnOff_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.MirrorModoOnOff = false;
        }

        
        /// <summary>
        /// Turns mirroring on for the two depth videos, the two 3D views and the two color views:
        /// each gets Kagami_live and then Reset_ToolPanel(0). The 3D and color view fields are cast
        /// to their concrete types, which throws if either holds another type.
        /// </summary>
        private void btnMirrorModoON_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.MirrorModoOnOff = true;
            WorkSpace.workSpace_DepthVideo1.Kagami_live = true;
            WorkSpace.workSpace_DepthVideo1.Reset_ToolPanel(0);
            WorkSpace.workSpace_DepthVideo2.Kagami_live = true;
            WorkSpace.workSpace_DepthVideo2.Reset_ToolPanel(0);
            ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Kagami_live = true;
            ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Reset_ToolPanel(0);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Kagami_live = true;
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Reset_ToolPanel(0);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).Kagami_live = true;
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).Reset_ToolPanel(0);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).Kagami_live = true;
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).Reset_ToolPanel(0);
        }

        /// <summary>
        /// Turns the same six views back off in the same order.
        /// </summary>
        private void btnMirrorModoOFF_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.MirrorModoOnOff = false;
            WorkSpace.workSpace_DepthVideo1.Kagami_live = false;
            WorkSpace.workSpace_DepthVideo1.Reset_ToolPanel(0);
            WorkSpace.workSpace_DepthVideo2.Kagami_live = false;
            WorkSpace.workSpace_DepthVideo2.Reset_ToolPanel(0);
            ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Kagami_live = false;
            ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Reset_ToolPanel(0);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Kagami_live = false;
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Reset_ToolPanel(0);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).Kagami_live = false;
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).Reset_ToolPanel(0);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).Kagami_live = false;
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).Reset_ToolPanel(0);
        }

        /// <summary>
        /// Guide lines are pushed into the two depth videos and the two color views only; the 3D
        /// views are handled by the 3D grid buttons.
        /// </summary>
        private void btnGuideLineON_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Grid2DOnOff = true;
            WorkSpace.workSpace_DepthVideo1.GuideLine_live = true;
            WorkSpace.workSpace_DepthVideo1.Reset_ToolPanel(0);
            WorkSpace.workSpace_DepthVideo2.GuideLine_live = true;
            WorkSpace.workSpace_DepthVideo2.Reset_ToolPanel(0);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).GuideLine_live = true;
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).Reset_ToolPanel(0);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).GuideLine_live = true;
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).Reset_ToolPanel(0);
        }

        /// <summary>
        /// Guide lines off for the same four views.
        /// </summary>
        private void btnGuideLineOFF_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Grid2DOnOff = false;
            WorkSpace.workSpace_DepthVideo1.GuideLine_live = false;
            WorkSpace.workSpace_DepthVideo1.Reset_ToolPanel(0);
            WorkSpace.workSpace_DepthVideo2.GuideLine_live = false;
            WorkSpace.workSpace_DepthVideo2.Reset_ToolPanel(0);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).GuideLine_live = false;
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).Reset_ToolPanel(0);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).GuideLine_live = false;
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color).Reset_ToolPanel(0);
        }

        /// <summary>
        /// 3D grid on: the two 3D views take GuideLine_live and reset their tool panels.
        /// </summary>
        private void btnGrid3D_ON_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Grid3DOnOff = true;
            ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GuideLine_live = true;
            ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Reset_ToolPanel(0);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GuideLine_live = true;
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Reset_ToolPanel(0);
        }

        /// <summary>
        /// 3D grid off for the same two views.
        /// </summary>
        private void btnGrid3D_OFF_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Grid3DOnOff = false;
            ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GuideLine_live = false;
            ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).Reset_ToolPanel(0);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GuideLine_live = false;
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Reset_ToolPanel(0);
        }

        /// <summary>
        /// Resets joint settings through _2DJoints_Default and reloads the boxes and checkboxes;
        /// the distance indicator checkbox handlers then enable or disable the size boxes to match.
        /// </summary>
        private void btn2DJointDefault_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._2DJoints_Default();
            pmb_2DJoint_MaxSize.Value = MainWindow._2DJoint_MaxSize;
            pmb_2DJoint_MinSize.Value = MainWindow._2DJoint_MinSize;
            cbxHandsPose.IsChecked = MainWindow.handPose;
            cbxDistantIndicator_ColorJoint.IsChecked = MainWindow.flag_DistantIndicator_ColorJoint;
        }

        private void cbxHandsPose_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.handPose = false;
        }

        private void cbxHandsPose_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.handPose = true;
        }

        /// <summary>
        /// The size boxes only apply with the distance indicator, so they are enabled together with
        /// it.
        /// </summary>
        private void cbxDistantIndicator_ColorJoint_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.flag_DistantIndicator_ColorJoint = true;
            pmb_2DJoint_MaxSize.IsEnabled = true;
            pmb_2DJoint_MinSize.IsEnabled = true;
        }

        /// <summary>
        /// Turning the indicator off disables both size boxes again.
        /// </summary>
        private void cbxDistantIndicator_ColorJoint_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.flag_DistantIndicator_ColorJoint = false;
            pmb_2DJoint_MaxSize.IsEnabled = false;
            pmb_2DJoint_MinSize.IsEnabled = false;
        }

        /// <summary>
        /// Kb, Rc and Rf input flags on KeyboardHook, each set and cleared by its own pair.
        /// </summary>
        private void checkBox_KbControlActive_Unchecked(object sender, RoutedEventArgs e)
        {
            KeyboardHook.Kb_button_active = false;
        }

        private void checkBox_KbControlActive_Checked(object sender, RoutedEventArgs e)
        {
            KeyboardHook.Kb_button_active = true;
        }

        private void checkBox_RcControlActive_Checked(object sender, RoutedEventArgs e)
        {
            KeyboardHook.Rc_button_active = true;
        }

        private void checkBox_RcControlActive_Unchecked(object sender, RoutedEventArgs e)
        {
            KeyboardHook.Rc_button_active = false;
        }

        private void checkBox_RfControlActive_Checked(object sender, RoutedEventArgs e)
        {
            KeyboardHook.Rf_button_active = true;
        }

        private void checkBox_RfControlActive_Unchecked(object sender, RoutedEventArgs e)
        {
            KeyboardHook.Rf_button_active = false;
        }

        /// <summary>
        /// Forcing privacy also sets PrivacyModeHide and tells both color views; the ?. skips a
        /// view whose field is null.
        /// </summary>
        private void checkBox_ForcePrivacyMode_Checked(object sender, RoutedEventArgs e) {
            MainWindow.ForcePrivacyMode = true;
            MainWindow.PrivacyModeHide = true;

            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color)?.ToolPanel_PrivacyModeHide(true);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color)?.ToolPanel_PrivacyModeHide(true);
        }

        /// <summary>
        /// Unforcing clears both flags and tells both color views.
        /// </summary>
        private void checkBox_ForcePrivacyMode_Unchecked(object sender, RoutedEventArgs e) {
            MainWindow.ForcePrivacyMode = false;
            MainWindow.PrivacyModeHide = false;

            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color)?.ToolPanel_PrivacyModeHide(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view2_color)?.ToolPanel_PrivacyModeHide(false);

        }

        /// <summary>
        /// KinectFps_Default resets the flag, then the checkbox is reloaded, which raises the
        /// matching handler only when the state changes.
        /// </summary>
        private void BtnFrameRateShowDefault_Click(object sender, RoutedEventArgs e) {
            MainWindow.KinectFps_Default();

            checkFrameRateShow.IsChecked = MainWindow.IsKinectFpsShow;
        }

        private void CheckFrameRateShow_Checked(object sender, RoutedEventArgs e) {
            MainWindow.IsKinectFpsShow = true;
        }

        private void CheckFrameRateShow_Unchecked(object sender, RoutedEventArgs e) {
            MainWindow.IsKinectFpsShow = false;
        }
    }
}
