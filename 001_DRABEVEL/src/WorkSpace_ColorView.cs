using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Kinect;

namespace DRABEVEL
{
    /// <summary>
    /// Colour view of a work-space screen: the colour camera image (live or played) with the
    /// skeletons and markers over it. Privacy mode hides the image and keeps the skeletons.
    /// A snapshot (saveImage_SnapShot) saves the next shown colour image, whole, into the record folder.
    /// The 2D measurement points of the shown source are placed on the picture with the mouse:
    /// a left click adds one, a left drag moves one, a right click opens their menu.
    /// </summary>
    public class WorkSpace_ColorView : WorkSpace_2DView
    {
        /// <summary>The part of the 1920x1080 colour image read for QR codes.</summary>
        public const int COLOR_CAMERA_CROP_RECT_X = 480;
        public const int COLOR_CAMERA_CROP_RECT_Y = 0;
        public const int COLOR_CAMERA_CROP_RECT_WIDTH = 960;
        public const int COLOR_CAMERA_CROP_RECT_HEIGHT = 1080;

        /// <summary>
        /// The view shows 1500 x 1080 of the 1920 x 1080 colour image from x 250: the display that
        /// the 2D drawing of the markers, the measurement windows, the finger drawing and the 2D
        /// points is made for (WorkSpace's _2D_CoordinatePoints, FingerPencil).
        /// </summary>
        public const int DISPLAY_CROP = 250;
        public const int DISPLAY_WIDTH = 1500;

        /// <summary>Set by the record control: the next shown colour image is saved with the snapshot.</summary>
        public static bool saveImage_SnapShot = false;

        private readonly bool[] privacyModo = { false, false, false };
        private bool privacyModeHidden = MainWindow.PrivacyModeHide;
        private BitmapSource black = null;
        private int draggedPoint = -1;
        private bool linePending = false;

        public WorkSpace_ColorView(byte screen_number) : base(screen_number, false)
        {
            toolPanel.ChangeVisibility_PrivacyModo(Visibility.Visible);
            toolPanel.sendPrivacyModoClick += value => privacyModo[num_player] = value;
            overlay.MouseLeftButtonDown += Overlay_MouseLeftButtonDown;
            overlay.MouseMove += Overlay_MouseMove;
            overlay.MouseLeftButtonUp += (s, e) => { draggedPoint = -1; overlay.ReleaseMouseCapture(); };
            overlay.MouseRightButtonUp += Overlay_MouseRightButtonUp;
            overlay.LostMouseCapture += (s, e) => draggedPoint = -1;
        }

        public bool PrivacyModo_live => privacyModo[0];
        public bool PrivacyModo_play1 => privacyModo[1];
        public bool PrivacyModo_play2 => privacyModo[2];

        public void ToolPanel_PrivacyModoSelect(bool isSelected)
        {
            privacyModo[num_player] = isSelected;
            toolPanel.PrivacyModo = isSelected;
        }

        /// <summary>Forced privacy of the settings: masks every source of the view (hide) or gives it back to the tool panel.</summary>
        public void ToolPanel_PrivacyModeHide(bool hide)
        {
            privacyModeHidden = hide;
        }

        public override void Reset_ToolPanel(int numPlayerVar, ToolBarStateXml tool_bar_stateXml = null)
        {
            privacyModo[Math.Max(0, Math.Min(2, numPlayerVar))] = tool_bar_stateXml != null && tool_bar_stateXml.Color_PrivacyModo;
            base.Reset_ToolPanel(numPlayerVar, tool_bar_stateXml);
        }

        protected override void RefreshToolPanel()
        {
            base.RefreshToolPanel();
            toolPanel.PrivacyModo = privacyModo[num_player];
        }

        protected override ImageSource SelectImage(ImageSource colorCameraImg, ImageSource DepthImg, ImageSource IrImg, KinectDrive.FrameDepth frameDepth)
        {
            if (colorCameraImg == null || !(privacyModo[num_player] || privacyModeHidden))
            {
                return colorCameraImg;
            }
            // Privacy mode: a black image of the same size, only the skeletons are shown. It is made
            // once for each size rather than for every frame.
            int width = (int)colorCameraImg.Width, height = (int)colorCameraImg.Height;
            if (black == null || black.PixelWidth != width || black.PixelHeight != height)
            {
                black = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgr32, null, new byte[width * height * 4], width * 4);
                black.Freeze();
            }
            return black;
        }

        protected override Int32Rect DisplayArea(int imageWidth, int imageHeight)
        {
            return new Int32Rect(DISPLAY_CROP, 0, DISPLAY_WIDTH, imageHeight);
        }

        protected override Point MapPoint(CoordinateMapper coordinateMapper, CameraSpacePoint position)
        {
            ColorSpacePoint point = coordinateMapper.MapCameraPointToColorSpace(position);
            return new Point(point.X, point.Y);
        }

        #region "2D points"
        /// <summary>
        /// The 2D point under the mouse, as the point set keeps it: the camera pixel less
        /// DISPLAY_CROP, so with the mirror off the display X is flipped back (1500 - X).
        /// A position past an edge of the display (a captured drag) is taken at that edge.
        /// </summary>
        private Point PointUnderMouse(MouseEventArgs e)
        {
            Point position = e.GetPosition(overlay);
            double x = Math.Max(0, Math.Min(overlay.Source.Width - 1, position.X * overlay.Source.Width / overlay.ActualWidth));
            double y = Math.Max(0, Math.Min(overlay.Source.Height - 1, position.Y * overlay.Source.Height / overlay.ActualHeight));
            return new Point(kagami[num_player] ? x : overlay.Source.Width - x, y);
        }

        /// <summary>A left click on a point starts dragging it; on a free place it adds a point (a line of points after "line of points").</summary>
        private void Overlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (points2D == null || overlay.Source == null)
            {
                return;
            }
            Point point = PointUnderMouse(e);
            draggedPoint = points2D.checkPixelUsed(point);
            if (draggedPoint >= 0)
            {
                overlay.CaptureMouse();
            }
            else if (linePending)
            {
                // A refused end point adds nothing and keeps the start pending: the next click tries again.
                int count = points2D.getNumberOf2DPoint();
                linePending = !points2D.AddLinePoint(point) && points2D.getNumberOf2DPoint() == count;
            }
            else
            {
                points2D.Add_point(point);
            }
        }

        private void Overlay_MouseMove(object sender, MouseEventArgs e)
        {
            if (draggedPoint >= 0 && e.LeftButton == MouseButtonState.Pressed && points2D != null && overlay.Source != null)
            {
                points2D.ChangePointPosition(PointUnderMouse(e), draggedPoint);
            }
        }

        /// <summary>The menu of the point under the mouse, or of all the points on a free place (as the 3D view's).</summary>
        private void Overlay_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            _2D_CoordinatePoints points = points2D;
            if (points == null || overlay.Source == null)
            {
                return;
            }
            int index = points.checkPixelUsed(PointUnderMouse(e));
            ContextMenu menuContextual = new ContextMenu();
            menuContextual.FontSize = 24;
            menuContextual.Background = Brushes.White;
            if (index >= 0)
            {
                menuContextual.Items.Add(NewMenuItem("ContextMenu_2DPoint_Link", () => points.NextLinePoint(index)));
                menuContextual.Items.Add(NewMenuItem("ContextMenu_2DPoint_Line", () => { points.NextLinePoint(index); linePending = true; }));
                MenuItem coordinates = NewMenuItem("ContextMenu_Coordinates", () => points.ChangeInfoText(index));
                coordinates.IsChecked = points.GetInfoText(index);
                menuContextual.Items.Add(coordinates);
                menuContextual.Items.Add(NewMenuItem("ContextMenu_2DPoint_Fix", () => points.FixPoint(index)));
                menuContextual.Items.Add(NewMenuItem("ContextMenu_2DPoint_Center", () => points.Set3DCenterReference(index)));
                menuContextual.Items.Add(NewMenuItem("ContextMenu_2DPoint_Delete", () => points.ClearPoint(index)));
            }
            else
            {
                MenuItem numbers = NewMenuItem("ContextMenu_2DPoint_Number", points.Change_ShowNumber_All);
                numbers.IsChecked = points.Get_ShowNumber();
                menuContextual.Items.Add(numbers);
                menuContextual.Items.Add(NewMenuItem("ContextMenu_2DPoint_FixAll", points.FixAllPoint));
                menuContextual.Items.Add(NewMenuItem("ContextMenu_ClearAll", points.Clear));
            }
            menuContextual.IsOpen = true;
        }

        /// <summary>A menu entry; choosing any entry ends a pending line of points (the line entry starts one again).</summary>
        private MenuItem NewMenuItem(string headerKey, Action action)
        {
            MenuItem item = new MenuItem { Header = Application.Current.FindResource(headerKey).ToString() };
            item.Click += (s, e) => { linePending = false; action(); };
            return item;
        }
        #endregion

        protected override void OnPainted(ImageSource shown)
        {
            if (!saveImage_SnapShot || num_player != 0 || BodyFile.Record_PathFolder == null)
            {
                return;
            }
            saveImage_SnapShot = false;
            try
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create((BitmapSource)shown));
                string path = Path.Combine(BodyFile.Record_PathFolder, "SnapShot_" + DateTime.Now.ToString("HH-mm-ss-fff") + ".png");
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    encoder.Save(fs);
                }
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }
    }
}
