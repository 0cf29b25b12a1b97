/*
 * Shows a small WPF window of image buttons that switch display options for a parent view and
 * report each change to the host through events. Each option keeps its state in a private field
 * behind a public property, whose setter changes the button image only when the value really
 * changes. Mouse handlers flip or cycle a field through its property, raise the matching event,
 * then hand activation and focus back to MainWindow.myMainWindows. Public methods let the host
 * show, hide, enable or disable buttons. The window switches between three expanded widths, chosen
 * by which optional buttons are collapsed, and a narrow minimized width. The protractor option
 * also creates, places, shows and hides a separate Protractor window owned by the parent window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DRABEVEL
{
    /// <summary>
    /// ToolPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ToolPanel : Window
    {
        /// <summary>
        /// Selects the kind of view the panel serves. _3D makes the skeleton button cycle through
        /// three modes instead of toggling, and the screen number plus this type decide whether a
        /// new protractor window is shown at once.
        /// </summary>
        public enum ToolPanel_Type
        {
            VIDEO = 0,
            DEPTH = 1,
            _3D = 2
        }

        #region EVENT
        /// <summary>
        /// Raised by the skeleton button handler on panels that are not _3D, with the new on/off
        /// state. The Bone property has already been updated when this fires.
        /// </summary>
        public delegate void BoneClick(bool value);
        public event BoneClick sendBoneClick;

        /// <summary>
        /// Raised by the skeleton button handler on _3D panels with the new mode, always 0, 1 or 2,
        /// after Bone_3D has been updated.
        /// </summary>
        public delegate void Bone_3DClick(byte value);
        public event Bone_3DClick sendBone_3DClick;

        /// <summary>
        /// Raised with the new Kagami state after the Kagami property has been updated.
        /// </summary>
        public delegate void KagamiClick(bool value);
        public event KagamiClick sendKagamiClick;

        /// <summary>
        /// Raised with the new guide line state after Guide_Line has been updated.
        /// </summary>
        public delegate void GuideLineClick(bool value);
        public event GuideLineClick sendGuideLineClick;

        /// <summary>
        /// Raised with the new marker state after Marker has been updated.
        /// </summary>
        public delegate void MarkerClick(bool value);
        public event MarkerClick sendMarkerClick;

        /// <summary>
        /// Raised with the new depth mode, 0, 1 or 2, after Depth3D has been updated.
        /// </summary>
        public delegate void Depth3DClick(byte value);
        public event Depth3DClick sendDepth3DClick;

        /// <summary>
        /// Raised with the new fusion state after Fusion has been updated.
        /// </summary>
        public delegate void FusionClick(bool value);
        public event FusionClick sendFusionClick;
        /// <summary>
        /// Raised after the Protractor property has already created, shown or hidden the protractor
        /// window.
        /// </summary>
        public delegate void ProtractorClick(bool value);
        public event ProtractorClick sendProtractorClick;

        /// <summary>
        /// Raised with the new PrivacyModo state after the property has been updated.
        /// </summary>
        public delegate void PrivacyModoClick(bool value);
        public event PrivacyModoClick sendPrivacyModoClick;

        /// <summary>
        /// Passes the value to the protractor window only if that window already exists. Before the
        /// first time the protractor is switched on, the call does nothing and the value is not
        /// kept.
        /// </summary>
        public void SetProtractorTransparency(float value)
        {
            if (myProtractor != null)
            {
                myProtractor.Transparency = value;
            }
        }
        #endregion

        /// <summary>
        /// Window width used while minimized, when MainGrid is collapsed.
        /// </summary>
        private const int MinimizeSize = 14;
        /// <summary>
        /// These are the expanded widths. They are readonly but may still be replaced in the
        /// constructor, which C# allows for readonly fields. MaximizeSize2D applies when the
        /// optional depth, privacy and fusion buttons are all collapsed. MaximizeSize3D applies
        /// when fusion is collapsed but another of them is not, and MaximizeSize3D_FUSION applies
        /// when fusion is visible.
        /// </summary>
        private readonly int MaximizeSize3D    = 430;
        private readonly int MaximizeSize3D_FUSION = 500;
        private readonly int MaximizeSize2D  = 360;

        #region VARIABLE
        /// <summary>
        /// bone_3D starts at 1, which matches the BoneV3_Blue image the constructor sets for _3D
        /// panels. depth3D starts at 0, the unselected depth image.
        /// </summary>
        private byte bone_3D = 1,
            depth3D = 0;
        /// <summary>
        /// These are the starting states of the toggles. bone and kagami start on, the rest off,
        /// and maximize is true so the panel opens expanded.
        /// </summary>
        private bool bone = true,
            guide_line = false,
            kagami = true,
            protractor = false,
            marker = false,
            fusion = false,
            privacyModo = false,
            maximize = true;

        /// <summary>
        /// Created the first time Protractor is set to true while parent_window is not null, then
        /// reused. This class only hides it and never closes it.
        /// </summary>
        private Protractor myProtractor;
        private ToolPanel_Type toolPanel_Type;
        /// <summary>
        /// Decides where the protractor is placed. A value of 1 puts it in the left half of the
        /// parent window, and any other value in the right half. It also takes part in deciding
        /// whether a new protractor is shown.
        /// </summary>
        private byte screen_number;
        /// <summary>
        /// Owner of both this panel and the protractor window. Its screen position and size are
        /// used to place the protractor.
        /// </summary>
        private Window parent_window;
        #endregion

        #region FUNCTION
        /// <summary>
        /// The fields are stored first, then the XAML is loaded. Setting Owner makes WPF keep the
        /// panel above its owner and minimize and close it along with the owner.
        /// </summary>
        public ToolPanel(Window parent_window, ToolPanel_Type toolPanel_Type, byte screen_number)
        {
            this.screen_number = screen_number;
            this.parent_window = parent_window;
            this.toolPanel_Type = toolPanel_Type;
            this.InitializeComponent();
            this.Owner = parent_window;
            // With TAKCooperation.IsEnabled, the grid columns at indices 4 to 7 are collapsed to
            // zero width and the protractor and marker buttons are hidden. All three expanded
            // widths shrink to match. For example, the 2D width goes from 360 to 225 and the
            // fusion width from 500 to 365.
            if (TAKCooperation.IsEnabled)
            {
                MaximizeSize2D = 225;
                MaximizeSize3D = 290;
                MaximizeSize3D_FUSION = 365;
                MainGrid.ColumnDefinitions[4].Width = new GridLength(0);
                MainGrid.ColumnDefinitions[5].Width = new GridLength(0);
                MainGrid.ColumnDefinitions[6].Width = new GridLength(0);
                MainGrid.ColumnDefinitions[7].Width = new GridLength(0);
                imgProtractor.Visibility = Visibility.Collapsed;
                imgMark.Visibility = Visibility.Collapsed;
            }
            // Chooses the first expanded width from the visibility set in the XAML. Only the depth
            // and fusion images are checked here. For example, if both are collapsed the width is
            // MaximizeSize2D, which is 360, or 225 in TAKCooperation mode.
            if (imgDepth.Visibility == Visibility.Collapsed && imgFusion.Visibility == Visibility.Collapsed)
            {
                this.Width = this.MaximizeSize2D;
            }
            else if (imgFusion.Visibility == Visibility.Collapsed)
            {
                this.Width = this.MaximizeSize3D;
            }
            else
            {
                this.Width = this.MaximizeSize3D_FUSION;
            }
            // The first skeleton image matches the starting fields. _3D panels show the image for
            // bone_3D == 1, and other panels show the selected 2D image for bone == true.
            if (toolPanel_Type == ToolPanel_Type._3D)
            {
                this.imgBone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV3_Blue);
                }));
            }
            else
            {
                this.imgBone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV2_Selected);
                }));
            }
        }

        /// <summary>
        /// Setting the same value again does nothing. No event is raised here, so the host can sync
        /// the state from code without echoing a click. The setter always uses the V2 images,
        /// whatever the panel type.
        /// </summary>
        public bool Bone
        {
            get
            {
                return this.bone;
            }
            set
            {
                // The image is swapped before the field is written, and only when the value really
                // changes.
                if (this.bone != value)
                {
                    if (value)
                    {
                        this.imgBone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV2_Selected);
                        }));
                    }
                    else
                    {
                        this.imgBone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV2);
                        }));
                    }

                    this.bone = value;
                }
            }
        }

        /// <summary>
        /// A value of 1 shows BoneV3_Blue, 2 shows BoneV3_Blue_2, and any other value, including 0,
        /// shows BoneV3_Black. A value above 2 is stored as given. The click handler then no longer
        /// advances, because it only matches 0, 1 and 2.
        /// </summary>
        public byte Bone_3D
        {
            get
            {
                return this.bone_3D;
            }
            set
            {
                if (this.bone_3D != value)
                {
                    if (value == 1)
                    {
                        this.imgBone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV3_Blue);
                        }));
                    }
                    else if (value == 2)
                    {
                        this.imgBone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV3_Blue_2);
                        }));
                    }
                    else
                    {
                        this.imgBone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV3_Black);
                        }));
                    }

                    this.bone_3D = value;
                }
            }
        }

        /// <summary>
        /// Same change-only pattern as Bone. It starts true, so the XAML image is expected to be
        /// the selected one.
        /// </summary>
        public bool Kagami
        {
            get
            {
                return this.kagami;
            }
            set
            {
                if (this.kagami != value)
                {
                    if (value)
                    {
                        this.imgKagami.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgKagami.Source = BitMapTransform.ToBitmapSource(Properties.Resources.KagamiV2_Selected);
                        }));
                    }
                    else
                    {
                        this.imgKagami.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgKagami.Source = BitMapTransform.ToBitmapSource(Properties.Resources.KagamiV2);
                        }));
                    }

                    this.kagami = value;
                }
            }
        }

        /// <summary>
        /// Only the button image is guarded by the change check. The window logic below runs on
        /// every assignment. Setting true again while the protractor is hidden therefore shows it
        /// again, and setting false again hides it again.
        /// </summary>
        public bool Protractor
        {
            get
            {
                return this.protractor;
            }
            set
            {
                if (this.protractor != value)
                {
                    if (value)
                    {
                        this.imgProtractor.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgProtractor.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Protractor_Selected);
                        }));
                    }
                    else
                    {
                        this.imgProtractor.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgProtractor.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Protractor);
                        }));
                    }

                    this.protractor = value;
                }

                // The protractor window is created lazily. The first time it is turned on a new
                // window is built and placed, and later times reuse it.
                if (protractor)
                {
                    if (myProtractor == null)
                    {
                        // With no parent window, no protractor is created, but the property and
                        // button image still read as on.
                        if (parent_window != null)
                        {
                            parent_window.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {
                                // The protractor is created on the parent's dispatcher and owned
                                // by the parent, so it follows the parent's minimize and close.
                                myProtractor = new Protractor(parent_window);
                                myProtractor.Owner = parent_window;
                                // Left starts from the parent's top-left corner in screen
                                // coordinates. Top is half the parent's ActualHeight and does not
                                // add that corner's Y. For example, a parent at screen X 100 with
                                // width 1600 gives Left = 100 + 200 = 300 on screen 1, and 100 +
                                // 200 + 800 = 1100 otherwise.
                                Point p = parent_window.PointToScreen(new Point(0, 0));
                                myProtractor.Top = parent_window.ActualHeight / 2;
                                if (this.screen_number == 1)
                                {
                                    myProtractor.Left = p.X + ((parent_window.ActualWidth / 8));
                                }
                                else
                                {
                                    myProtractor.Left = p.X + (parent_window.ActualWidth / 8) + (parent_window.ActualWidth / 2);
                                }
                                // A new protractor is shown at once if this panel is visible, or
                                // if it is the screen 1 video panel, or the screen 2 _3D panel.
                                // Otherwise it is created but stays hidden until the next
                                // assignment of true reaches the reuse branch.
                                if (this.Visibility == Visibility.Visible
                                    || (this.screen_number == 1 && this.toolPanel_Type == ToolPanel_Type.VIDEO)
                                    || (this.screen_number == 2 && this.toolPanel_Type == ToolPanel_Type._3D))
                                {
                                    myProtractor.Show();
                                }
                            }));
                        }
                    }
                    else
                    {
                        // When the existing protractor is hidden, its rotation is reset, its size
                        // is set back to 300 by 300, and it is placed again with the same formula
                        // before it is made visible. When it is already visible, its position,
                        // size and rotation are left as they are.
                        myProtractor.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            if (myProtractor.Visibility != Visibility.Visible)
                            {
                                myProtractor.Reset_Rotate();
                                myProtractor.Width = 300;
                                myProtractor.Height = 300;
                                Point p = parent_window.PointToScreen(new Point(0, 0));
                                myProtractor.Top = parent_window.ActualHeight / 2;
                                if (this.screen_number == 1)
                                {
                                    myProtractor.Left = p.X + ((parent_window.ActualWidth / 8));
                                }
                                else
                                {
                                    myProtractor.Left = p.X + (parent_window.ActualWidth / 8) + (parent_window.ActualWidth / 2);
                                }
                                myProtractor.Visibility = Visibility.Visible;
                            }
                        }));
                    }
                }
                else if (myProtractor != null)
                {
                    // Turning the protractor off only hides the window. The object and its state
                    // are kept for the next time it is turned on.
                    myProtractor.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        if (myProtractor.Visibility == Visibility.Visible)
                        {
                            myProtractor.Visibility = Visibility.Hidden;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Same change-only pattern as Bone, using the guide line images. It starts false.
        /// </summary>
        public bool Guide_Line
        {
            get
            {
                return this.guide_line;
            }
            set
            {
                if (this.guide_line != value)
                {
                    if (value)
                    {
                        this.imgGuideLine.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgGuideLine.Source = BitMapTransform.ToBitmapSource(Properties.Resources.GuideLineB_Selected);
                        }));
                    }
                    else
                    {
                        this.imgGuideLine.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgGuideLine.Source = BitMapTransform.ToBitmapSource(Properties.Resources.GuideLineB);
                        }));
                    }

                    this.guide_line = value;
                }
            }
        }

        /// <summary>
        /// Same change-only pattern as Bone, using the marker images. It starts false.
        /// </summary>
        public bool Marker
        {
            get
            {
                return this.marker;
            }
            set
            {
                if (this.marker != value)
                {
                    if (value)
                    {
                        this.imgMark.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgMark.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Mark_Selected);
                        }));
                    }
                    else
                    {
                        this.imgMark.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgMark.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Mark);
                        }));
                    }

                    this.marker = value;
                }
            }
        }

        /// <summary>
        /// A value of 1 shows Depth3D_Selected, 2 shows Depth3D_BodySelected, and any other value
        /// shows plain Depth3D. ChangeEnabled_Depth3D uses the same mapping when it re-enables the
        /// button.
        /// </summary>
        public byte Depth3D
        {
            get
            {
                return this.depth3D;
            }
            set
            {
                if (this.depth3D != value)
                {
                    if (value == 1)
                    {
                        this.imgDepth.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgDepth.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Depth3D_Selected);
                        }));
                    }
                    else if (value == 2)
                    {
                        this.imgDepth.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgDepth.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Depth3D_BodySelected);
                        }));
                    }
                    else
                    {
                        this.imgDepth.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgDepth.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Depth3D);
                        }));
                    }

                    this.depth3D = value;
                }
            }
        }

        /// <summary>
        /// Same change-only pattern as Bone, using the fusion images. It changes only the image,
        /// not the window width.
        /// </summary>
        public bool Fusion
        {
            get
            {
                return this.fusion;
            }
            set
            {
                if (this.fusion != value)
                {
                    if (value)
                    {
                        this.imgFusion.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgFusion.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Fusion_Selected);
                        }));
                    }
                    else
                    {
                        this.imgFusion.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgFusion.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Fusion);
                        }));
                    }
                    this.fusion = value;
                }
            }
        }

        /// <summary>
        /// Same change-only pattern as Bone, using the privacy images. ChangeEnabled_PrivacyModo
        /// reads this field when it re-enables the button.
        /// </summary>
        public bool PrivacyModo
        {
            get
            {
                return this.privacyModo;
            }
            set
            {
                if (this.privacyModo != value)
                {
                    if (value)
                    {
                        this.imgPrivacy.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgPrivacy.Source = BitMapTransform.ToBitmapSource(Properties.Resources.privacyModo_Selected);
                        }));
                    }
                    else
                    {
                        this.imgPrivacy.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            this.imgPrivacy.Source = BitMapTransform.ToBitmapSource(Properties.Resources.privacyModo);
                        }));
                    }
                    this.privacyModo = value;
                }
            }
        }

        /// <summary>
        /// On _3D panels a click cycles 0 to 1, 1 to 2 and 2 back to 0. Any other value stays
        /// unchanged and raises no event. On other panels a click flips the on/off state. The
        /// property is always updated before the event fires, so handlers that read it see the new
        /// value.
        /// </summary>
        private void imgBone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.toolPanel_Type == ToolPanel_Type._3D)
            {
                if (bone_3D == 0)
                {
                    this.Bone_3D = 1;
                    sendBone_3DClick(1);
                }
                else if (bone_3D == 1)
                {
                    this.Bone_3D = 2;
                    sendBone_3DClick(2);
                }
                else if (bone_3D == 2)
                {
                    this.Bone_3D = 0;
                    sendBone_3DClick(0);
                }
            }
            else
            {
                if (this.bone)
                {
                    this.Bone = false;
                    sendBoneClick(false);
                }
                else
                {
                    this.Bone = true;
                    sendBoneClick(true);
                }
            }
            // Hands focus back to the main window. Activate brings it to the front, and setting
            // Topmost to true then false raises it above other windows without leaving it pinned
            // on top. Focus then takes keyboard input away from this panel. All the click handlers
            // end with this same block.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Flips Kagami through its property, then raises the event with the new state.
        /// </summary>
        private void imgKagami_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.kagami)
            {
                this.Kagami = false;
                sendKagamiClick(false);
            }
            else
            {
                this.Kagami = true;
                sendKagamiClick(true);
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// The setter runs first, so the protractor window is already created, shown or hidden when
        /// the event fires.
        /// </summary>
        private void imgProtractor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.protractor)
            {
                this.Protractor = false;
                sendProtractorClick(false);
            }
            else
            {
                this.Protractor = true;
                sendProtractorClick(true);
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Flips Guide_Line through its property, then raises the event with the new state.
        /// </summary>
        private void imgGuideLine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.guide_line)
            {
                this.Guide_Line = false;
                sendGuideLineClick(false);
            }
            else
            {
                this.Guide_Line = true;
                sendGuideLineClick(true);
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Flips Marker through its property, then raises the event with the new state.
        /// </summary>
        private void imgMark_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.marker)
            {
                this.Marker = false;
                sendMarkerClick(false);
            }
            else
            {
                this.Marker = true;
                sendMarkerClick(true);
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Cycles the depth mode: 2 goes to 0, 1 goes to 2, and anything else, including 0 or an
        /// out-of-range value, goes to 1. For example, the sequence from 0 is 1, 2, 0.
        /// </summary>
        private void imgDepth_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.depth3D == 2)
            {
                this.Depth3D = 0;
                sendDepth3DClick(0);
            }
            else if (this.depth3D == 1)
            {
                this.Depth3D = 2;
                sendDepth3DClick(2);
            }
            else
            {
                this.Depth3D = 1;
                sendDepth3DClick(1);
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Flips Fusion through its property, then raises the event. The window width does not
        /// change here. Only ChangeVisibility_Fusion resizes for fusion.
        /// </summary>
        private void imgFusion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.fusion)
            {
                this.Fusion = false;
                sendFusionClick(false);
            }
            else
            {
                this.Fusion = true;
                sendFusionClick(true);
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Flips PrivacyModo through its property, then raises the event with the new state.
        /// </summary>
        private void imgPrivacy_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.privacyModo)
            {
                this.PrivacyModo = false;
                sendPrivacyModoClick(false);
            }
            else
            {
                this.PrivacyModo = true;
                sendPrivacyModoClick(true);
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Changes only the skeleton button's visibility. Unlike the depth, privacy and fusion
        /// versions, it never resizes the window.
        /// </summary>
        public void ChangeVisibility_Bone(Visibility value)
        {
            this.imgBone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                this.imgBone.Visibility = value;
            }));
        }
        /// <summary>
        /// The image is redrawn only when the enabled state really changes. Disabling shows
        /// BoneV3_Gray for both panel types. Enabling restores the image for the current state:
        /// from bone_3D on _3D panels, using the same mapping as Bone_3D, and from bone on other
        /// panels. IsEnabled is written every time.
        /// </summary>
        public void ChangeEnabled_Bone(bool value)
        {
            this.imgBone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                if (value != this.imgBone.IsEnabled)
                {
                    if (value)
                    {
                        if (this.toolPanel_Type == ToolPanel_Type._3D)
                        {
                            if (bone_3D == 1)
                            {
                                this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV3_Blue);
                            }
                            else if (bone_3D == 2)
                            {
                                this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV3_Blue_2);
                            }
                            else
                            {
                                this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV3_Black);
                            }

                        }
                        else
                        {
                            if (this.bone)
                            {
                                this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV2_Selected);
                            }
                            else
                            {
                                this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV2);
                            }
                        }
                    }
                    else
                    {
                        this.imgBone.Source = BitMapTransform.ToBitmapSource(Properties.Resources.BoneV3_Gray);
                    }
                }
                this.imgBone.IsEnabled = value;
            }));
        }

        /// <summary>
        /// Disabling shows Depth3D_NoEnable. Enabling restores the image for the current depth3D,
        /// using the same mapping as the Depth3D setter. The image changes only when IsEnabled
        /// really changes.
        /// </summary>
        public void ChangeEnabled_Depth3D(bool value)
        {
            this.imgDepth.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                if (value != this.imgDepth.IsEnabled)
                {
                    if (value)
                    {
                        if (this.depth3D == 1)
                        {
                            this.imgDepth.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Depth3D_Selected);
                        }
                        else if (this.depth3D == 2)
                        {
                            this.imgDepth.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Depth3D_BodySelected);
                        }
                        else
                        {
                            this.imgDepth.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Depth3D);
                        }
                    }
                    else
                    {
                        this.imgDepth.Source = BitMapTransform.ToBitmapSource(Properties.Resources.Depth3D_NoEnable);
                    }
                }
                this.imgDepth.IsEnabled = value;
            }));
        }

        /// <summary>
        /// Disabling shows privacyModo_NoEnable. Enabling restores the selected or plain image from
        /// the privacyModo field. The image changes only when IsEnabled really changes.
        /// </summary>
        public void ChangeEnabled_PrivacyModo(bool value)
        {
            this.imgPrivacy.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                if (value != this.imgPrivacy.IsEnabled)
                {
                    if (value)
                    {
                        if (this.privacyModo)
                        {
                            this.imgPrivacy.Source = BitMapTransform.ToBitmapSource(Properties.Resources.privacyModo_Selected);
                        }
                        else
                        {
                            this.imgPrivacy.Source = BitMapTransform.ToBitmapSource(Properties.Resources.privacyModo);
                        }
                    }
                    else
                    {
                        this.imgPrivacy.Source = BitMapTransform.ToBitmapSource(Properties.Resources.privacyModo_NoEnable);
                    }
                }
                this.imgPrivacy.IsEnabled = value;
            }));
        }

        /// <summary>
        /// Changes visibility only. The window width stays as it is.
        /// </summary>
        public void ChangeVisibility_Marker(Visibility value)
        {
            this.imgMark.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                this.imgMark.Visibility = value;
            }));
        }

        /// <summary>
        /// Changes visibility only. The window width stays as it is.
        /// </summary>
        public void ChangeVisibility_GuideLine(Visibility value)
        {
            this.imgGuideLine.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                this.imgGuideLine.Visibility = value;
            }));
        }

        /// <summary>
        /// Nothing happens unless the visibility really changes. The width is chosen again only
        /// while expanded. When minimized, the width stays at MinimizeSize, and imgArrow_MouseDown
        /// picks the right width on expanding. For example, depth turning visible with fusion
        /// collapsed gives MaximizeSize3D, which is 430, or 290 in TAKCooperation mode.
        /// </summary>
        public void ChangeVisibility_Depth3D(Visibility value)
        {
            this.imgDepth.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                if (this.imgDepth.Visibility != value)
                {
                    this.imgDepth.Visibility = value;
                    if (maximize)
                    {
                        if (this.imgDepth.Visibility == Visibility.Collapsed && this.imgPrivacy.Visibility == Visibility.Collapsed && this.imgFusion.Visibility == Visibility.Collapsed)
                        {
                            this.Width = this.MaximizeSize2D;
                        }
                        else if (this.imgFusion.Visibility == Visibility.Collapsed)
                        {
                            this.Width = this.MaximizeSize3D;
                        }
                        else
                        {
                            this.Width = this.MaximizeSize3D_FUSION;
                        }
                    }
                }
            }));
        }
        /// <summary>
        /// Uses the same resize rule as ChangeVisibility_Depth3D, triggered by the privacy button's
        /// visibility.
        /// </summary>
        public void ChangeVisibility_PrivacyModo(Visibility value)
        {
            this.imgPrivacy.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                if (this.imgPrivacy.Visibility != value)
                {
                    this.imgPrivacy.Visibility = value;
                    if (maximize)
                    {
                        if (this.imgDepth.Visibility == Visibility.Collapsed && this.imgPrivacy.Visibility == Visibility.Collapsed  && this.imgFusion.Visibility == Visibility.Collapsed)
                        {
                            this.Width = this.MaximizeSize2D;
                        }
                        else if (this.imgFusion.Visibility == Visibility.Collapsed)
                        {
                            this.Width = this.MaximizeSize3D;
                        }
                        else
                        {
                            this.Width = this.MaximizeSize3D_FUSION;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Changes visibility only. The window width stays as it is.
        /// </summary>
        public void ChangeVisibility_Kagami(Visibility value)
        {
            this.imgKagami.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                this.imgKagami.Visibility = value;
            }));
        }

        /// <summary>
        /// Uses the same resize rule. Fusion being visible always picks MaximizeSize3D_FUSION,
        /// whatever the other two buttons show.
        /// </summary>
        public void ChangeVisibility_Fusion(Visibility value)
        {
            this.imgFusion.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                if (this.imgFusion.Visibility != value)
                {
                    this.imgFusion.Visibility = value;
                    if (maximize)
                    {
                        if (this.imgDepth.Visibility == Visibility.Collapsed && this.imgPrivacy.Visibility == Visibility.Collapsed && this.imgFusion.Visibility == Visibility.Collapsed)
                        {
                            this.Width = this.MaximizeSize2D;
                        }
                        else if (this.imgFusion.Visibility == Visibility.Collapsed)
                        {
                            this.Width = this.MaximizeSize3D;
                        }
                        else
                        {
                            this.Width = this.MaximizeSize3D_FUSION;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Toggles between the minimized and expanded states. Minimizing collapses MainGrid before
        /// narrowing the window. Expanding first picks the width from the current button visibility
        /// and then shows MainGrid. The arrow image reads arrowRight while minimized and arrowLeft
        /// while expanded.
        /// </summary>
        private void imgArrow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.maximize)
            {
                this.maximize = false;
                this.MainGrid.Visibility = Visibility.Collapsed;
                this.Width = MinimizeSize;
                this.imgArrow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    this.imgArrow.Source = BitMapTransform.ToBitmapSource(Properties.Resources.arrowRight);
                }));
            }
            else
            {
                this.maximize = true;
                if (this.imgDepth.Visibility == Visibility.Collapsed && this.imgPrivacy.Visibility == Visibility.Collapsed && this.imgFusion.Visibility == Visibility.Collapsed)
                {
                    this.Width = this.MaximizeSize2D;
                }
                else if (this.imgFusion.Visibility == Visibility.Collapsed)
                {
                    this.Width = this.MaximizeSize3D;
                }
                else
                {
                    this.Width = this.MaximizeSize3D_FUSION;
                }
                this.MainGrid.Visibility = Visibility.Visible;
                this.imgArrow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    this.imgArrow.Source = BitMapTransform.ToBitmapSource(Properties.Resources.arrowLeft);
                }));
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Only minimizes and never expands. It does nothing if the panel is already minimized. The
        /// work runs on the window's own dispatcher, so other threads can call it. Any exception
        /// thrown by the call is discarded.
        /// </summary>
        public void Minimize()
        {
            try
            {
                if (this.maximize)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        this.maximize = false;
                        this.MainGrid.Visibility = Visibility.Collapsed;
                        this.Width = MinimizeSize;
                        this.imgArrow.Source = BitMapTransform.ToBitmapSource(Properties.Resources.arrowRight);
                    }));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hides the protractor window without changing the protractor field or its button image,
        /// so Protractor still reads true. A later assignment of true shows it again through the
        /// reuse branch. It touches the window directly, so it must be called on the thread that
        /// owns that window.
        /// </summary>
        public void Protrator_Hide()
        {
            if (myProtractor != null)
            {
                myProtractor.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        /// <summary>
        /// When MainWindow.QRCode_Used is set, the panel hides itself as soon as it loads.
        /// Otherwise, keyboard focus and activation go straight to the main window, so opening the
        /// panel does not leave it holding focus.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.QRCode_Used)
            {
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                Keyboard.Focus(MainWindow.myMainWindows);
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }
        }
    }
}
