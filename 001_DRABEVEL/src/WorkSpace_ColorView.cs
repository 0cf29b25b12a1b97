using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Kinect;

namespace DRABEVEL
{
    /// <summary>
    /// Colour view of a work-space screen: the colour camera image (live or played) with the
    /// skeletons and markers over it. Privacy mode hides the image and keeps the skeletons.
    /// A snapshot (saveImage_SnapShot) saves the next shown image into the record folder.
    /// </summary>
    public class WorkSpace_ColorView : WorkSpace_2DView
    {
        /// <summary>The part of the 1920x1080 colour image read for QR codes.</summary>
        public const int COLOR_CAMERA_CROP_RECT_X = 480;
        public const int COLOR_CAMERA_CROP_RECT_Y = 0;
        public const int COLOR_CAMERA_CROP_RECT_WIDTH = 960;
        public const int COLOR_CAMERA_CROP_RECT_HEIGHT = 1080;

        /// <summary>Set by the record control: the next shown colour image is saved with the snapshot.</summary>
        public static bool saveImage_SnapShot = false;

        private readonly bool[] privacyModo = { false, false, false };
        private bool privacyModeHidden = MainWindow.PrivacyModeHide;
        private BitmapSource black = null;

        public WorkSpace_ColorView(byte screen_number) : base(screen_number, false)
        {
            toolPanel.ChangeVisibility_PrivacyModo(Visibility.Visible);
            toolPanel.sendPrivacyModoClick += value => privacyModo[num_player] = value;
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

        protected override Point MapPoint(CoordinateMapper coordinateMapper, CameraSpacePoint position)
        {
            ColorSpacePoint point = coordinateMapper.MapCameraPointToColorSpace(position);
            return new Point(point.X, point.Y);
        }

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
