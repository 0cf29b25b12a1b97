/*
 * Shows the live colour camera feed in a dialog centred on the main window. Each frame is cropped
 * to the WorkSpace_ColorView rectangle and has guide lines drawn over it. The constructor
 * subscribes to the Kinect colour-frame event and Window_Unloaded unsubscribes. Each frame
 * rewrites drawingGroup, which is the source of imDisplay.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRABEVEL
{
    /// <summary>
    /// ShosabiCalibrationDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ShosabiCalibrationDialog : Window
    {
        private DrawingGroup drawingGroup;
        /// <summary>
        /// Draws the guide lines onto each frame.
        /// </summary>
        private PaintBody paintBody;

        public ShosabiCalibrationDialog()
        {
            InitializeComponent();

            MainWindow.ChargeDataBinding(this);

            // 親ウィンドウ(中央)にきめ細かく配置
            Point parentPos = MainWindow.myMainWindows.PointToScreen(new Point(0, 0));
            // Centre formula: parent screen origin plus half the parent's size (less 14), minus
            // half the dialog's size; for example, parent Y 0, ActualHeight 1014 and Height 400
            // give Top = 0 + 500 - 200 = 300.
            this.Top = parentPos.Y + (MainWindow.myMainWindows.ActualHeight - 14) / 2 - this.Height / 2;
            this.Left = parentPos.X + (MainWindow.myMainWindows.ActualWidth - 14) / 2 - this.Width / 2;
            // Manual placement makes WPF use the Top and Left computed above.
            this.WindowStartupLocation = WindowStartupLocation.Manual;

            // Rgb画面
            drawingGroup = new DrawingGroup();
            // The image shows a DrawingImage over the group, so reopening the group for each frame
            // updates the display without replacing Source.
            imDisplay.Source = new DrawingImage(drawingGroup);

            // ガイドラインを描く用
            paintBody = new PaintBody(1920, 1080, true, false);

            // Kinectの制御
            MainWindow.MyKinectDrive.SendKinect_ColorFrameEvent += MyKinectDrive_SendKinect_ColorFrameEvent;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            MainWindow.MyKinectDrive.SendKinect_ColorFrameEvent -= MyKinectDrive_SendKinect_ColorFrameEvent;
        }

        private void MyKinectDrive_SendKinect_ColorFrameEvent(ImageSource colorCameraImg)
        {
            if (colorCameraImg != null)
            {
                // Opening the group discards its previous drawing, so each frame replaces the last
                // one instead of adding to it.
                using (DrawingContext dc = this.drawingGroup.Open())
                {
                    //切り抜き
                    CroppedBitmap cbmp = new CroppedBitmap(
                        (BitmapSource)colorCameraImg,
                        new Int32Rect(
                            WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_X,
                            WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_Y,
                            WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_WIDTH,
                            WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_HEIGHT
                            )
                    );
                    // Freezing makes the cropped bitmap read-only and usable from any thread once
                    // it has been drawn.
                    cbmp.Freeze();

                    //描画
                    dc.DrawImage(cbmp, new Rect(0, 0, cbmp.Width, cbmp.Height));
                    // The guide lines are drawn after the image so they appear on top, sized to
                    // the cropped area rather than to the full camera frame.
                    paintBody.DrawGuideLine((int)cbmp.Width, (int)cbmp.Height, MainWindow.color_line, MainWindow.num_guide_lines, (int)MainWindow.width_guide_lines, MainWindow.alpha_guide_lines, dc);
                }
            }
        }
    }
}
