/*
 * Drives a resizable, rotatable protractor overlay that reads angles under the mouse. A left press
 * on a handle image starts a resize or rotate drag with the mouse captured, MouseMove applies it
 * step by step against the last screen point, and button up ends it; elsewhere the press toggles
 * between a 360° and a 180° scale or drags the window. With no drag running, hovering over the
 * scale turns the pointer into readings on two scales and draws a red line to it. A right click
 * freezes that line and copies one reading, and MouseLeave unfreezes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace DRABEVEL
{
    /// <summary>
    /// Protractor.xaml の相互作用ロジック
    /// </summary>
    public partial class Protractor : Window
    {
        // 分度器の回転角度
        private double Angle = 0;

        /// <summary>
        /// Last hover reading in degrees on the blue scale, from 0 up to 360; double-click uses it
        /// to re-aim the scale.
        /// </summary>
        double angleResult = 0;

        /// <summary>
        /// True while the full-circle image is shown; toggled by pressing the change image.
        /// </summary>
        bool protractor360 = true;
        Window parent_window;

        /// <summary>
        /// Set on a left press over the resize or rotate handle and cleared on button up; the
        /// matching point holds the last screen position, so each move applies only the change
        /// since the previous event.
        /// </summary>
        bool startRotate, startResize;
        Point initialResizePosition, initialRotatePosition;

        /// <summary>
        /// While true the red line and readings stay frozen: MouseMove neither clears the canvas
        /// nor measures.
        /// </summary>
        bool measureLock = false;

        public Protractor(Window parent_window)
        {
            this.parent_window = parent_window;
            // These bounds also limit the width the resize drag accepts, 300 to 600.
            MaxHeight = 600;
            MinHeight = 150;
            MinWidth = 300;
            MaxWidth = 600;
            InitializeComponent();
        }


        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // measureLock == falseの場合は、measureキャンセル
            if (measureLock == false)
            {
                // Outside a lock the previous red line is removed on every move, so at most one
                // line is visible.
                myCanvas.Children.Clear();
            }

            if (startResize == true)
            { // Resize実施中の場合
                // Resizing works on an unrotated scale: the angle is zeroed and the centred
                // transform rebuilt before the handle positions are compared.
                if (Angle != 0)
                {
                    Angle = 0;
                    TransformGroup objTransformGroup4 = new TransformGroup();
                    TranslateTransform objTranslateTransform4 = new TranslateTransform(-this.Width / 2, -this.Height / 2);
                    objTransformGroup4.Children.Add(objTranslateTransform4);
                    RotateTransform objRotateTransform4 = new RotateTransform(Angle);
                    objTransformGroup4.Children.Add(objRotateTransform4);
                    TranslateTransform objTranslateTransform5 = new TranslateTransform(this.Width / 2, this.Height / 2);
                    objTransformGroup4.Children.Add(objTranslateTransform5);
                    MainGrid.RenderTransform = objTransformGroup4;
                }

                Point current_point = new Point(0, 0);
                current_point = this.PointToScreen(Mouse.GetPosition(this));
                double resizeWidth = 0;    // 変化量
                // Which handle lies further right on screen decides the sign, so moving the mouse
                // toward the resize handle's side grows the window.
                if (ImgResize.PointToScreen(new Point(0, 0)).X > ImgRotate.PointToScreen(new Point(0, 0)).X)
                {// 右方向にサイズ変更する場合
                    resizeWidth = this.Width + (current_point.X - initialResizePosition.X);
                }
                else
                {// 左方向にサイズ変更する場合
                    resizeWidth = this.Width - (current_point.X - initialResizePosition.X);
                }

                // Height follows the width ratio, e.g. 400×300 dragged 20 px outward gives
                // 420×315; a width outside MinWidth..MaxWidth leaves the size unchanged.
                double resizeHeight = this.Height * resizeWidth / this.Width;    // 比の計算
                if (resizeWidth >= MinWidth && resizeWidth <= MaxWidth)
                {// 変化量が範囲内の場合
                    this.Width = resizeWidth;       // サイズ変更
                    this.Height = resizeHeight;     // サイズ変更
                }

                // The reference point moves on every event so the next delta is measured from
                // here.
                initialResizePosition = this.PointToScreen(Mouse.GetPosition(this));

            }
            else if (startRotate == true)
            { // 回転中の場合
                Point current_point = new Point(0, 0);
                current_point = this.PointToScreen(Mouse.GetPosition(this));

                double deltaX = current_point.X - initialRotatePosition.X;
                double deltaY = current_point.Y - initialRotatePosition.Y;
                // Each pixel of the larger axis movement turns the scale one degree, e.g. 5 px
                // right and 2 px down adds 5°; moving left or up subtracts.
                if (Math.Abs(deltaX) > Math.Abs(deltaY))
                {
                    Angle += deltaX;
                }
                else
                {
                    Angle += deltaY;
                }
                // 回転する角度を変更

                TransformGroup objTransformGroup = new TransformGroup();
                // Translating by minus half the size, rotating, then translating back turns the
                // grid about the window centre rather than its top-left.
                TranslateTransform objTranslateTransform = new TranslateTransform(-this.Width / 2, -this.Height / 2);
                objTransformGroup.Children.Add(objTranslateTransform);
                RotateTransform objRotateTransform = new RotateTransform(Angle);
                objTransformGroup.Children.Add(objRotateTransform);
                TranslateTransform objTranslateTransform2 = new TranslateTransform(this.Width / 2, this.Height / 2);
                objTransformGroup.Children.Add(objTranslateTransform2);
                MainGrid.RenderTransform = objTransformGroup;

                initialRotatePosition = this.PointToScreen(Mouse.GetPosition(this));
            }
            else if (Mouse.DirectlyOver == ImgMain && measureLock == false)
            {// 目盛が重なってる箇所にマウスポインタがある場合
                // マウスの位置は画像左上端からの座標 (マウスX座標, マウスY座標)
                Point centerPoint = new Point(this.Width / 2, this.Height / 2);  // 画像の中心（原点(0,0)）
                Point currentLocat = new Point(0, 0);  // 現在のマウスの位置
                currentLocat = Mouse.GetPosition(this);   // マウスポインタの位置を取得

                double angleDegree = (Angle) * Math.PI / 180.0;    // 現在の頭出しの角度
                // The variable named cos holds the sine and sin holds the cosine, so the pair
                // below turns the y-up pointer vector counterclockwise by Angle, cancelling the
                // clockwise on-screen turn of RotateTransform so the reading is taken against the
                // unrotated scale.
                double cos = Math.Sin(angleDegree);
                double sin = Math.Cos(angleDegree);
                // Y is negated so positive values point upward, as in the usual polar convention.
                Point localPointer = new Point(currentLocat.X - centerPoint.X, -(currentLocat.Y - centerPoint.Y));
                Point newPointer = new Point(localPointer.X * sin - localPointer.Y * cos, localPointer.X * cos + localPointer.Y * sin);
                // 極座標に
                angleResult = Math.Atan2(newPointer.Y, newPointer.X);
                // Atan2 returns −π..π; adding 2π maps the lower half onto π..2π, so a pointer
                // straight below the centre at Angle 0 reads 270.
                if (angleResult < 0)    // 0以上になるよう補正
                {
                    angleResult += 2 * Math.PI;
                }
                // 極座標からdegに
                angleResult = angleResult * 180.0 / Math.PI;

                // 円形内部の文字の配置を考えた場合の角度計算
                if (angleResult <= 180)
                {
                    // The black scale runs the other way: 180 minus the blue reading up to 180,
                    // 540 minus it above, e.g. blue 0 shows black 180 and blue 270 shows black
                    // 270.
                    txtBlackAngle.Content = Math.Abs(angleResult - 180).ToString("N0");
                }
                else
                {
                    txtBlackAngle.Content = (360 - Math.Abs(angleResult - 180)).ToString("N0");
                }
                // 分度器の目盛りの角度を表示
                txtBlueAngle.Content = angleResult.ToString("N0");

                // 測定する位置に線を引く (始点(x1,y1), 終点(x2,y2))
                Line line = new Line();
                line.Stroke = Brushes.Red;  // 赤線
                line.X1 = centerPoint.X;
                line.Y1 = centerPoint.Y;
                // 終点を設定 中心からベクトルの方向にの半径分(上限位置)伸ばした位置に描く
                Vector v = new Vector(currentLocat.X - centerPoint.X, currentLocat.Y - centerPoint.Y);
                v.Normalize();
                // v has unit length, so the end point is offset from (Width/2, Width/2) by half
                // the width along the pointer direction, however far away the pointer is.
                line.X2 = this.Width / 2 + v.X * (this.Width / 2);
                line.Y2 = this.Width / 2 + v.Y * (this.Width / 2);
                // 描画
                line.StrokeThickness = 2;   // 太さ
                myCanvas.Children.Add(line);
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse capture keeps move and up events coming to this window even when the pointer
            // leaves it mid-drag.
            if (Mouse.DirectlyOver == ImgResize)
            {// resize操作をしようとしている場合
                if (startResize != true)
                {
                    this.CaptureMouse();
                    initialResizePosition = this.PointToScreen(Mouse.GetPosition(this));
                    startResize = true;
                }
            }
            else if (Mouse.DirectlyOver == ImgRotate)
            {// y軸回転操作をしようとしている場合
                if (startRotate != true)
                {
                    this.CaptureMouse();
                    initialRotatePosition = this.PointToScreen(Mouse.GetPosition(this));
                    startRotate = true;
                }
            }
            else if (Mouse.DirectlyOver == ImgChange)
            {// 分度器切り替え操作をしようとしている場合
                ImgMain.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(
                        delegate ()
                        {
                            // The toggle swaps the scale bitmap and the view box's row span: two
                            // rows for the full circle, one row for the half.
                            if (protractor360 == true)
                            {// 現在の分度器が360°の場合
                                Grid.SetRowSpan(ImgMain_ViewBox, 1);
                                ImgMain.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                DRABEVEL.Properties.Resources.AngleProtractor.GetHbitmap(),
                                IntPtr.Zero,
                                Int32Rect.Empty,
                                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                protractor360 = false;
                            }
                            else
                            {// 現在の分度器が180°の場合
                                Grid.SetRowSpan(ImgMain_ViewBox, 2);
                                ImgMain.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                DRABEVEL.Properties.Resources.anglePortait360.GetHbitmap(),
                                IntPtr.Zero,
                                Int32Rect.Empty,
                                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                protractor360 = true;
                            }
                        }
                    ));
            }
            else
            {// タスクバー上での操作をしようとしている場合
             // 通常の処理(移動)
                DragMove();
            }
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {// 画像外にマウスがあれば
            // Leaving the window unfreezes the line so hovering measures again on return.
            this.measureLock = false;
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (startResize == true)
            {// マウスキャプチャーの解除
                startResize = false;
                this.ReleaseMouseCapture();
            }
            if (startRotate == true)
            {// マウスキャプチャーの解除
                startRotate = false;
                this.ReleaseMouseCapture();
            }

            // メインウィンドウを最前面に表示させる
            MainWindow.myMainWindows.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate ()
                    {
                        // Topmost on then off brings the main window forward without keeping it
                        // above this overlay; the same steps follow right clicks, double-clicks
                        // and loading.
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));


        }

        /// <summary>
        /// Public way to clear the measurement line and return the scale to 0° about the window
        /// centre.
        /// </summary>
        public void Reset_Rotate()
        {
            myCanvas.Children.Clear();
            Angle = 0;
            TransformGroup objTransformGroup = new TransformGroup();
            TranslateTransform objTranslateTransform = new TranslateTransform(-this.Width / 2, -this.Height / 2);
            objTransformGroup.Children.Add(objTranslateTransform);
            RotateTransform objRotateTransform = new RotateTransform(Angle);
            objTransformGroup.Children.Add(objRotateTransform);
            TranslateTransform objTranslateTransform2 = new TranslateTransform(this.Width / 2, this.Height / 2);
            objTransformGroup.Children.Add(objTranslateTransform2);
            MainGrid.RenderTransform = objTransformGroup;
        }

        private void Window_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.DirectlyOver == ImgMain)
            {
                // Locking first stops the next MouseMove from clearing the line or changing the
                // readings being copied.
                measureLock = true;
                Point currenLocat = Mouse.GetPosition(this);
                double length = Math.Sqrt(Math.Pow(currenLocat.X - this.ActualWidth / 2, 2) + Math.Pow(currenLocat.Y - this.ActualHeight / 2, 2));

                // Distance from the centre picks the reading: beyond three-eighths of the width
                // less a fortieth (140 px for a 400 px window) the black value is copied, nearer
                // in the blue one; clipboard errors are ignored.
                if (length > this.ActualWidth / 8 * 3 - this.ActualWidth / 40)
                {// 右クリックされた位置が内側のメモリだった場合
                    try { Clipboard.SetText(txtBlackAngle.Content.ToString()); }
                    catch { }
                }
                else
                {// 右クリックされた位置が外側のメモリだった場合
                    try { Clipboard.SetText(txtBlueAngle.Content.ToString()); }
                    catch { }
                }
            }

            // メインウィンドウを最前面に表示させる
            MainWindow.myMainWindows.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));
        }

        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Rotates so the last hover point reads 180 on blue and 0 on black: with Angle 0 and a
            // reading of 90 the new Angle is 90, and an unmoved pointer then reads 90 + 90 = 180.
            Angle = Angle - angleResult + 180;
            TransformGroup objTransformGroup2 = new TransformGroup();
            TranslateTransform objTranslateTransform2 = new TranslateTransform(-this.Width / 2, -this.Height / 2);
            objTransformGroup2.Children.Add(objTranslateTransform2);
            RotateTransform objRotateTransform2 = new RotateTransform(Angle);
            objTransformGroup2.Children.Add(objRotateTransform2);
            TranslateTransform objTranslateTransform3 = new TranslateTransform(this.Width / 2, this.Height / 2);
            objTransformGroup2.Children.Add(objTranslateTransform3);
            MainGrid.RenderTransform = objTransformGroup2;
            // Keeping the origin at the top-left lets the translate pair alone place the pivot.
            MainGrid.RenderTransformOrigin = new Point(0, 0);
            // メインウィンドウを最前面に表示させる
            MainWindow.myMainWindows.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The overlay takes its starting image opacity from the main window's setting.
            this.Transparency = MainWindow.Protractor_alpha;
            // メインウィンドウを最前面に表示させる
            MainWindow.myMainWindows.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));
        }

        // 不透明度の設定(※0が透明)
        public float Transparency
        {
            // Reads and writes the scale image's Opacity, 0 transparent to 1 opaque.
            get
            {
                return (float)ImgMain.Opacity;
            }
            set
            {
                ImgMain.Opacity = value;
            }
        }
    }
}
