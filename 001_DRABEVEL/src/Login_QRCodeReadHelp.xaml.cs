/*
 * Shows the live color-camera feed in a help window, cropped to a fixed rectangle. The constructor
 * subscribes to the Kinect color-frame event, and Window_Unloaded removes the same handler. Each
 * frame goes to whichever image control is visible. The plain view sets the crop on imDisplay
 * directly. The calibration view draws the crop and guide lines into a DrawingGroup that backs
 * imDisplayForCalibration. ShowCalibrationContainer and HideCalibrationContainer swap the two
 * containers' visibility.
 */
using DRABEVEL.CourseResult;
using MathNet.Numerics.Distributions;
using Microsoft.Kinect;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
//LOGIN_QRCode読み込みのヘルプ画面

namespace DRABEVEL {
    /// <summary>
    /// Login_QRCodeReadHelp.xaml の相互作用ロジック
    /// </summary>
    public partial class Login_QRCodeReadHelp : Window {

        /// <summary>
        /// Reopened on every calibration frame; Open replaces the group's previous content, so the
        /// DrawingImage built on it always shows only the latest frame.
        /// </summary>
        private DrawingGroup drawingGroup;
        private PaintBody paintBody;



        public Login_QRCodeReadHelp() {


            MainWindow.ChargeDataBinding(this);

            InitializeComponent();

            txtVersion.Text =
                 "Ver. "
                + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "."
                + Assembly.GetEntryAssembly().GetName().Version.Minor.ToString() + "."
                + Assembly.GetEntryAssembly().GetName().Version.Build.ToString() + "."
                + Assembly.GetEntryAssembly().GetName().Version.MinorRevision.ToString();


            this.drawingGroup = new DrawingGroup();
            imDisplayForCalibration.Source = new DrawingImage(this.drawingGroup);

            paintBody = new PaintBody(1920, 1080, true, false);

            // Paired with the removal in Window_Unloaded so the Kinect source stops calling into
            // this window once it is unloaded.
            MainWindow.MyKinectDrive.SendKinect_ColorFrameEvent += MyKinectDrive_SendKinect_ColorFrameEvent;

        }

        private void MyKinectDrive_SendKinect_ColorFrameEvent(ImageSource colorCameraImg) {
            try {
                if (colorCameraImg != null) {
                    // imDisplay is checked first, so if both image controls were visible only the
                    // plain view would be updated.
                    if (this.imDisplay.IsVisible == true) {

                        CroppedBitmap croppedColorCameraImg = new CroppedBitmap(
                            (BitmapSource)colorCameraImg, new Int32Rect(
                            WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_X,
                            WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_Y,
                            WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_WIDTH,
                            WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_HEIGHT));

                        // Freezing makes the bitmap read-only and usable from any thread.
                        croppedColorCameraImg.Freeze();

                        this.imDisplay.Source = croppedColorCameraImg;
                    } else if (this.imDisplayForCalibration.IsVisible == true) {


                        // The using block closes the context, which commits the drawing to
                        // drawingGroup.
                        using (DrawingContext dc = this.drawingGroup.Open()) {

                            CroppedBitmap croppedColorCameraImg = new CroppedBitmap(
                                (BitmapSource)colorCameraImg, new Int32Rect(
                                WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_X,
                                WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_Y,
                                WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_WIDTH,
                                WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_HEIGHT));

                            croppedColorCameraImg.Freeze();

                            dc.DrawImage(croppedColorCameraImg, new Rect(0.0, 0.0, croppedColorCameraImg.Width, croppedColorCameraImg.Height));
                            // Drawn after the image so the guide lines sit on top of the camera
                            // picture, sized to the cropped width and height.
                            paintBody.DrawGuideLine((int)croppedColorCameraImg.Width,
                             (int)croppedColorCameraImg.Height,
                             MainWindow.color_line,
                             MainWindow.num_guide_lines,
                             (int)MainWindow.width_guide_lines,
                             MainWindow.alpha_guide_lines,
                             dc);

                        }



                    }

                }
            } catch {


            }



        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            WindowState = WindowState.Maximized;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e) {
            MainWindow.MyKinectDrive.SendKinect_ColorFrameEvent -= MyKinectDrive_SendKinect_ColorFrameEvent;
        }

        public void ShowCalibrationContainer() {
            containerDefault.Visibility = Visibility.Collapsed;
            containerForCalibration.Visibility = Visibility.Visible;

        }

        public void HideCalibrationContainer() {
            containerForCalibration.Visibility = Visibility.Collapsed;
            containerDefault.Visibility = Visibility.Visible;
        }
    }
}
