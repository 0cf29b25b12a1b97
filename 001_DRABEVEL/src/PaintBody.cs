/*
 * Draws Kinect body-tracking results onto a WPF DrawingContext: skeleton bones and joints,
 * optional drop shadows, hand-state circles, red bars on clipped frame edges, a cursor coordinate
 * label, and grid and framing guide lines. The constructor fixes the bone list and picks one of
 * two size sets: full sizes for the colour view, or halved sizes when the depth flag is set. Every
 * drawing method reads those sizes afterwards. DrawBody draws shadows first, then bones, then
 * joints, so each later layer covers the earlier ones. When the static switch in MainWindow is on,
 * joint colours and the sizes of joints and hands follow each joint's distance, scaled over 500 to
 * 4500 millimetres.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Microsoft.Kinect;

namespace DRABEVEL
{
    /// <summary>
    /// Instances keep their own pens and sizes. The static BodyColors list is the one thing they
    /// share, and every constructor appends to it.
    /// </summary>
    class PaintBody
    {
        /// <summary>
        /// 每个身体的识别框线颜色{好像只有6个可用}
        /// </summary>
        public readonly List<Pen> bodyColors;
        /// <summary>
        /// 身体关节连线{用于2D时显示}
        /// </summary>
        private List<Tuple<JointType, JointType>> bones;

        private int displayWidth;
        private int displayHeight;

        /// <summary>
        /// 是否有阴影
        /// </summary>
        private bool shadowEffect;
        /// <summary>
        /// Selects the depth-view variant. It uses thinner pens and smaller radii, offsets shadows
        /// by 2 pixels instead of 5, and keeps joint radii fixed even when depth colouring is on.
        /// </summary>
        private bool IsDepth;
        
        /// <summary>
        /// These three sizes are not constants: the constructor halves them when the depth flag is
        /// set (30 to 15, 10 to 5, 10 to 5).
        /// </summary>
        private double HandSize = 30;           //手掌半径
        private double JointThickness = 10;     //身体关节节点半径
        private double ClipBoundsThickness = 10;//显示界限

        /// <summary>
        /// 用于确定1D圆圈的左右手是否为手势开始
        /// </summary>
        private readonly Brush handClosedBrush = new SolidColorBrush(Color.FromArgb(128, 255, 0, 0));

        /// <summary>
        /// Green at alpha 128, like the red and blue hand brushes, so whatever lies under a hand
        /// circle still shows through.
        /// </summary>
        private readonly Brush handOpenBrush = new SolidColorBrush(Color.FromArgb(128, 0, 255, 0));

        private readonly Brush handLassoBrush = new SolidColorBrush(Color.FromArgb(128, 0, 0, 255));
        /// <summary>
        /// 身体关节节点的颜色[默认为深绿色]
        /// </summary>
        private Brush trackedJointBrush = new SolidColorBrush(Color.FromArgb(255, 68, 192, 68));

        /// <summary>
        /// Used for inferred joints while depth colouring is off; with it on, inferred joints are
        /// drawn black instead.
        /// </summary>
        private readonly Brush inferredJointBrush = Brushes.Yellow;

        private readonly Brush shadowBrush = Brushes.Gray;

        /// <summary>
        /// Not readonly because the constructor replaces it with a 3-pixel pen in depth mode.
        /// </summary>
        private Pen shadowPen = new Pen(Brushes.Gray, 6);

        /// <summary>
        /// Thin gray pen for any drawn bone whose two ends are not both Tracked.
        /// </summary>
        private readonly Pen inferredBonePen = new Pen(Brushes.Gray, 1);


        /// <summary>
        /// The depth flag picks thinner pens and smaller radii. The shadowEffect flag turns on the
        /// shadow pass in DrawBody.
        /// </summary>
        public PaintBody(int displayWidth, int displayHeight, bool shadowEffect = false, bool depth = false)
        {
            IsDepth = depth;
            this.displayWidth = displayWidth;
            this.displayHeight = displayHeight;
            this.shadowEffect = shadowEffect;

            //关节点数据初始化
            bones = new List<Tuple<JointType, JointType>>();

            // Each pair is drawn as one line from the first joint's screen point to the second's.
            // The list ends up with 24 pairs covering the torso, both arms down to hand tip and
            // thumb, and both legs.
            bones.Add(new Tuple<JointType, JointType>(JointType.Head, JointType.Neck));
            bones.Add(new Tuple<JointType, JointType>(JointType.Neck, JointType.SpineShoulder));
            bones.Add(new Tuple<JointType, JointType>(JointType.SpineShoulder, JointType.SpineMid));
            bones.Add(new Tuple<JointType, JointType>(JointType.SpineMid, JointType.SpineBase));
            bones.Add(new Tuple<JointType, JointType>(JointType.SpineShoulder, JointType.ShoulderRight));
            bones.Add(new Tuple<JointType, JointType>(JointType.SpineShoulder, JointType.ShoulderLeft));
            bones.Add(new Tuple<JointType, JointType>(JointType.SpineBase, JointType.HipRight));
            bones.Add(new Tuple<JointType, JointType>(JointType.SpineBase, JointType.HipLeft));

            // Right Arm
            bones.Add(new Tuple<JointType, JointType>(JointType.ShoulderRight, JointType.ElbowRight));
            bones.Add(new Tuple<JointType, JointType>(JointType.ElbowRight, JointType.WristRight));
            bones.Add(new Tuple<JointType, JointType>(JointType.WristRight, JointType.HandRight));
            bones.Add(new Tuple<JointType, JointType>(JointType.HandRight, JointType.HandTipRight));
            bones.Add(new Tuple<JointType, JointType>(JointType.WristRight, JointType.ThumbRight));

            // Left Arm
            bones.Add(new Tuple<JointType, JointType>(JointType.ShoulderLeft, JointType.ElbowLeft));
            bones.Add(new Tuple<JointType, JointType>(JointType.ElbowLeft, JointType.WristLeft));
            bones.Add(new Tuple<JointType, JointType>(JointType.WristLeft, JointType.HandLeft));
            bones.Add(new Tuple<JointType, JointType>(JointType.HandLeft, JointType.HandTipLeft));
            bones.Add(new Tuple<JointType, JointType>(JointType.WristLeft, JointType.ThumbLeft));

            // Right Leg
            bones.Add(new Tuple<JointType, JointType>(JointType.HipRight, JointType.KneeRight));
            bones.Add(new Tuple<JointType, JointType>(JointType.KneeRight, JointType.AnkleRight));
            bones.Add(new Tuple<JointType, JointType>(JointType.AnkleRight, JointType.FootRight));

            // Left Leg
            bones.Add(new Tuple<JointType, JointType>(JointType.HipLeft, JointType.KneeLeft));
            bones.Add(new Tuple<JointType, JointType>(JointType.KneeLeft, JointType.AnkleLeft));
            bones.Add(new Tuple<JointType, JointType>(JointType.AnkleLeft, JointType.FootLeft));

            //存储空间初始化
            bodyColors = new List<Pen>();

            {
                // Six pens in the same colour order as BodyColors: 6 pixels wide for the colour
                // view, 3 for depth.
                if (!depth)
                {
                    bodyColors.Add(new Pen(Brushes.Red, 6));
                    bodyColors.Add(new Pen(Brushes.Orange, 6));
                    bodyColors.Add(new Pen(Brushes.Green, 6));
                    bodyColors.Add(new Pen(Brushes.Blue, 6));
                    bodyColors.Add(new Pen(Brushes.Indigo, 6));
                    bodyColors.Add(new Pen(Brushes.Violet, 6));
                }
                else
                {
                    bodyColors.Add(new Pen(Brushes.Red, 3));
                    bodyColors.Add(new Pen(Brushes.Orange, 3));
                    bodyColors.Add(new Pen(Brushes.Green, 3));
                    bodyColors.Add(new Pen(Brushes.Blue, 3));
                    bodyColors.Add(new Pen(Brushes.Indigo, 3));
                    bodyColors.Add(new Pen(Brushes.Violet, 3));

                    // Depth mode halves the hand, joint and clip-bar sizes, and the shadow pen
                    // below is halved to match.
                    HandSize = 15;
                    JointThickness = 5;
                    ClipBoundsThickness = 5;

                    shadowPen = new Pen(Brushes.Gray, 3);
                }
                // BodyColors is static, so these six entries are appended on every construction;
                // two instances leave twelve colours in it. Change_TrackedJointBrush_ByIDIndex
                // only reads indices 0 to 5, and those hold the same six colours either way.
                BodyColors.Add(Colors.Red);
                BodyColors.Add(Colors.Orange);
                BodyColors.Add(Colors.Green);
                BodyColors.Add(Colors.Blue);
                BodyColors.Add(Colors.Indigo);
                BodyColors.Add(Colors.Violet);
            }
        }

        /// <summary>
        /// 才能每次更改第一人身体颜色, 方便追踪
        /// </summary>
        /// <param name="index"></param>
        public void Change_TrackedJointBrush_ByIDIndex(int index)
        {
            // Index 0 restores the default green. Indices 1 to 6 select BodyColors[index - 1], so
            // 3 gives green and 6 gives violet. Any other value leaves the current brush in place.
            switch (index)
            {
                case 0:
                    trackedJointBrush = new SolidColorBrush(Color.FromArgb(255, 68, 192, 68)); //默认识别颜色
                    break;
                case 1:
                    trackedJointBrush = new SolidColorBrush(BodyColors[0]);
                    break;
                case 2:
                    trackedJointBrush = new SolidColorBrush(BodyColors[1]);
                    break;
                case 3:
                    trackedJointBrush = new SolidColorBrush(BodyColors[2]);
                    break;
                case 4:
                    trackedJointBrush = new SolidColorBrush(BodyColors[3]);
                    break;
                case 5:
                    trackedJointBrush = new SolidColorBrush(BodyColors[4]);
                    break;
                case 6:
                    trackedJointBrush = new SolidColorBrush(BodyColors[5]);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 绘制身体, SET  骨骼绘制线条厚度 & 节点绘制半径 & 颜色
        /// </summary>
        /// <param name="joints"></param>
        /// <param name="jointPoints"></param>
        /// <param name="drawingContext"></param>
        /// <param name="drawingPen"></param>
        public void DrawBody(IReadOnlyDictionary<JointType, Joint> joints, IDictionary<JointType, Point> jointPoints, DrawingContext drawingContext, Pen drawingPen)
        {
            //绘制阴影
            if (shadowEffect)
            {
                //绘制阴影骨骼
                foreach (var bone in this.bones)
                    DrawBoneShadow(joints, jointPoints, bone.Item1, bone.Item2, drawingContext);

                //绘制阴影节点
                foreach (JointType jointType in joints.Keys)
                {                 
                    // Only NotTracked joints are skipped here, so inferred joints still get a
                    // shadow even though DrawBoneShadow gives their bones none. Every key in
                    // joints must also be present in jointPoints, or the indexer throws
                    // KeyNotFoundException.
                    if (joints[jointType].TrackingState == TrackingState.NotTracked)
                        continue;
                    Point tmp;
                    // The offset is down and to the right, 2 pixels in depth mode and 5 otherwise.
                    // It matches the offsets in DrawBoneShadow so joint and bone shadows line up.
                    if (IsDepth)
                        tmp = new Point(jointPoints[jointType].X + 2, jointPoints[jointType].Y + 2);
                    else
                        tmp = new Point(jointPoints[jointType].X + 5, jointPoints[jointType].Y + 5);

                    drawingContext.DrawEllipse(shadowBrush, null, tmp, JointThickness, JointThickness);
                }
            }

            //绘制识别骨骼线条
            foreach (var bone in this.bones)
                DrawBone(joints, jointPoints, bone.Item1, bone.Item2, drawingContext, drawingPen);

            //绘制节点{SET 绘制节点颜色 & 设置对应尺寸大小}
            foreach (JointType jointType in joints.Keys)
            {
                Brush drawBrush = null;

                // The state decides the brush. A NotTracked joint matches neither branch below, so
                // drawBrush stays null and the joint is not drawn.
                TrackingState trackingState = joints[jointType].TrackingState;

                if (trackingState == TrackingState.Tracked)
                {
                    // The switch is read from MainWindow for every joint, so a change applies from
                    // the next DrawBody call on.
                    if (!MainWindow.flag_DistantIndicator_ColorJoint)
                    drawBrush = this.trackedJointBrush;         //设置Tracked颜色
                    else
                    {
                        // Position.Z is in metres, and times 1000 it becomes millimetres. For
                        // example, Z = 2.5 becomes 2500, which is halfway through 500 to 4500 and
                        // gives hue 180. Outside that span the brush is black.
                        drawBrush = Get_BrushFromDepth((ushort)(joints[jointType].Position.Z * 1000), 500, 4500);
                    }
                }
                else if (trackingState == TrackingState.Inferred)
                {
                    // With depth colouring on, inferred joints are black, the same colour as
                    // tracked joints outside the 500 to 4500 mm span.
                    if (!MainWindow.flag_DistantIndicator_ColorJoint)
                    drawBrush = this.inferredJointBrush;
                    else drawBrush = Brushes.Black;
                }

                if (drawBrush != null)
                {
                    if (!MainWindow.flag_DistantIndicator_ColorJoint)
                        drawingContext.DrawEllipse(drawBrush, null, jointPoints[jointType], JointThickness, JointThickness);
                    else
                    {
                        // The depth view keeps the fixed JointThickness radius; only the colour
                        // view scales joints by distance.
                        if (IsDepth)
                            drawingContext.DrawEllipse(drawBrush, null, jointPoints[jointType], JointThickness, JointThickness);
                        else
                        {
                            ushort maxSize = MainWindow._2DJoint_MaxSize;
                            ushort minSize = MainWindow._2DJoint_MinSize;

                            // ushort operands promote to int, so this is integer arithmetic and
                            // the division truncates. The radius falls linearly from maxSize at
                            // 500 mm to minSize at 4500 mm. With maxSize 20 and minSize 5, a joint
                            // at 2500 mm gives 20 - 2000 * 15 / 4000 = 20 - 7 = 13.
                            double add_process = (maxSize - ((ushort)(joints[jointType].Position.Z * 1000) - 500) * (maxSize - minSize) / 4000);

                            drawingContext.DrawEllipse(drawBrush, null, jointPoints[jointType],
                                add_process,
                                add_process);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 绘制鼠标位置的身体信息
        /// </summary>
        public void DrawPointCoordinates(Point mousePoint, DrawingContext drawingContext)
        {
            // Label for a cursor position that has no depth value. The 30 is the em size in
            // device-independent units.
            FormattedText ft = new FormattedText("[NOT DEPTH INFO]", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 30, Brushes.Red);

            // Past x = 750 the text is right-aligned. With no MaxTextWidth set, WPF aligns it
            // against the origin, so the label sits to the left of the cursor.
            if (mousePoint.X > 750) ft.TextAlignment = TextAlignment.Right;

            drawingContext.DrawText(ft, mousePoint);

            // The marker is a radius-5 red dot with a 3-pixel red outline, centred on the cursor.
            drawingContext.DrawEllipse(Brushes.Red, new Pen(Brushes.Red, 3), new Point(mousePoint.X, mousePoint.Y), 5, 5);
        }
        /// <summary>
        /// 绘制鼠标位置的身体信息 {有深度}
        /// </summary>
        public void DrawPointCoordinates(Point mousePoint, float x, float y, float z, DrawingContext drawingContext)
        {
            // N3 writes each coordinate with three decimals using the current culture's
            // separators; for example, 0.5 becomes 0.500 in an English culture.
            FormattedText ft = new FormattedText("[" + x.ToString("N3") + " | " + y.ToString("N3") + " | " + z.ToString("N3") + "]", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 30, Brushes.Red);

            if (mousePoint.X > 750) ft.TextAlignment = TextAlignment.Right;

            Point location = new Point(mousePoint.X - 1, mousePoint.Y - 1);
            // The label's origin is the cursor point itself, and the same right-alignment rule
            // past x = 750 applies as in the overload without depth.
            drawingContext.DrawText(ft, mousePoint);

            drawingContext.DrawEllipse(Brushes.Red, new Pen(Brushes.Red, 3), new Point(mousePoint.X, mousePoint.Y), 5, 5);
        }

        /// <summary>
        /// 绘制背景设置{九宫格线条}
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="line_color"></param>
        /// <param name="num_guide_line"></param>
        /// <param name="line_widht"></param>
        /// <param name="line_alpha"></param>
        /// <param name="drawingContext"></param>
        public void DrawGuideLine(int width, int height, System.Drawing.Color line_color, int num_guide_line, int line_widht, float line_alpha, DrawingContext drawingContext)
        {
            // line_alpha maps 0 to 1 onto the alpha byte, so 0.5 gives 127 after truncation. The
            // pen is one and a half times line_widht thick, so 2 gives 3.
            Pen pen = new Pen(new SolidColorBrush(Color.FromArgb((byte)(255 * line_alpha), line_color.R, line_color.G, line_color.B)), line_widht * 1.5);
            // Values below 1 become 1. After the increment, num_guide_line is the number of cells
            // per axis, and the loop draws one line fewer on each axis; 2 gives a three-by-three
            // grid.
            if (num_guide_line < 1) num_guide_line = 1;
            num_guide_line++;

            // Integer division leaves check_width pixels over. check_width / 2 of them go to lines
            // in the first half, and the rest, rounded up, go to lines in the second half.
            int check_width = width % num_guide_line;
            int check_width_tmp = check_width / 2;
            int check_width_tmp_big = check_width_tmp + check_width % 2;
            int width_revise = 0;

            int check_height = height % num_guide_line;
            int check_height_tmp = check_height / 2;
            int check_height_tmp_big = check_height_tmp + check_height % 2;
            int height_revise = 0;

            // Trace with width 100 and num_guide_line 2. There are 3 cells of base width 33 with 1
            // pixel left over, so the first-half share is 0 and the second-half share is 1. Since
            // 3 / 2 is 1, both lines use the second share. At i = 1 the line takes the extra pixel
            // and lands at 34, and width_revise becomes 1. At i = 2 the share is spent, so the
            // line lands at 66 + 1 = 67, leaving cells of 34, 33 and 33.
            for (int i = 1; i < num_guide_line; i++)
            {
                //繪製X線
                if ((i < num_guide_line / 2 && 0 < check_width_tmp--) || (i >= num_guide_line / 2 && 0 < check_width_tmp_big--))
                {
                    Point sp0 = new Point((width / num_guide_line * i + 1) + width_revise, height);
                    Point ep0 = new Point((width / num_guide_line * i + 1) + width_revise, 0);
                    drawingContext.DrawLine(pen, sp0, ep0);
                    width_revise++;
                }
                else
                {
                    Point sp0 = new Point((width / num_guide_line * i) + width_revise, height);
                    Point ep0 = new Point((width / num_guide_line * i) + width_revise, 0);
                    drawingContext.DrawLine(pen, sp0, ep0);
                }

                //繪製Y線
                if ((i < num_guide_line / 2 && 0 < check_height_tmp--) || (i >= num_guide_line / 2 && 0 < check_height_tmp_big--))
                {
                    Point sp1 = new Point(0, (height / num_guide_line * i + 1) + height_revise);
                    Point ep1 = new Point(width, (height / num_guide_line * i + 1) + height_revise);
                    drawingContext.DrawLine(pen, sp1, ep1);
                    height_revise++;
                }
                else
                {
                    Point sp1 = new Point(0, (height / num_guide_line * i) + height_revise);
                    Point ep1 = new Point(width, (height / num_guide_line * i) + height_revise);
                    drawingContext.DrawLine(pen, sp1, ep1);
                }
            }
        }
        /// <summary>
        /// 绘制镜头界限
        /// </summary>
        public void DrawCameraCutGuideLine(int width, int height, System.Drawing.Color line_color, DrawingContext drawingContext)
        {
            // Unlike DrawGuideLine, these lines are always fully opaque and 3 pixels wide.
            Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(255, line_color.R, line_color.G, line_color.B)), 3);

            // The vertical lines sit at one quarter and three quarters of the width after integer
            // division. Width 1920 gives x = 480 and x = 1440, framing the middle half.
            int float_x = width / 4;
            int sp0_cut = float_x;
            int ep0_cut = float_x * 3;

            Point sp0 = new Point(sp0_cut, height);
            Point ep0 = new Point(sp0_cut, 0);
            drawingContext.DrawLine(pen, sp0, ep0);

            sp0 = new Point(ep0_cut, height);
            ep0 = new Point(ep0_cut, 0);
            drawingContext.DrawLine(pen, sp0, ep0);
        }

        private void DrawBone(IReadOnlyDictionary<JointType, Joint> joints, IDictionary<JointType, Point> jointPoints, JointType jointType0, JointType jointType1, DrawingContext drawingContext, Pen drawingPen)
        {
            // Both joints must be present in joints and, for drawing, in jointPoints, or the
            // dictionary indexer throws.
            Joint joint0 = joints[jointType0];
            Joint joint1 = joints[jointType1];

            // If we can't find either of these joints, exit
            if (joint0.TrackingState == TrackingState.NotTracked ||
                joint1.TrackingState == TrackingState.NotTracked)
            {
                return;
            }

            // We assume all drawn bones are inferred unless BOTH joints are tracked
            Pen drawPen = this.inferredBonePen;
            // A bone gets the caller's pen only when both ends are Tracked, so the body colour
            // shows only on fully tracked bones. A Tracked–Inferred or Inferred–Inferred pair gets
            // the thin gray pen.
            if ((joint0.TrackingState == TrackingState.Tracked) && (joint1.TrackingState == TrackingState.Tracked))
            {
                drawPen = drawingPen;
            }

            drawingContext.DrawLine(drawPen, jointPoints[jointType0], jointPoints[jointType1]);
        }

        private void DrawBoneShadow(IReadOnlyDictionary<JointType, Joint> joints, IDictionary<JointType, Point> jointPoints, JointType jointType0, JointType jointType1, DrawingContext drawingContext)
        {
            // This is stricter than DrawBone: a bone casts a shadow only if both ends are Tracked,
            // so inferred bones have none.
            if (joints[jointType0].TrackingState != TrackingState.Tracked ||
                joints[jointType1].TrackingState != TrackingState.Tracked)
                return;

            Point sp,ep;

            if (IsDepth)
            {
                sp = new Point(jointPoints[jointType0].X + 2, jointPoints[jointType0].Y + 2);
                ep = new Point(jointPoints[jointType1].X + 2, jointPoints[jointType1].Y + 2);
            }
            else
            {
                sp = new Point(jointPoints[jointType0].X + 5, jointPoints[jointType0].Y + 5);
                ep = new Point(jointPoints[jointType1].X + 5, jointPoints[jointType1].Y + 5);
            }

            // The shadow line is drawn with the gray shadowPen, 6 pixels wide, or 3 in depth mode.
            drawingContext.DrawLine(shadowPen, sp, ep);
        }

        /// <summary>
        /// 绘制手部状态 {依据教输入值绘图}
        /// </summary>
        public void DrawHand(HandState handState, Point handPosition, ushort depth, DrawingContext drawingContext)
        {
            double add_process = HandSize;

            ushort maxSize = MainWindow._2DJoint_MaxSize;
            ushort minSize = MainWindow._2DJoint_MinSize;

            // depth is in millimetres. ushort operands promote to int, so the division truncates,
            // and a depth below 500 gives a radius above maxSize. The result is doubled: with
            // maxSize 20, minSize 5 and depth 2500, the radius is (20 - 7) * 2 = 26.
            add_process = (maxSize - (depth - 500) * (maxSize - minSize) / 4000) * 2;

            // Only Closed, Open and Lasso are drawn; any other hand state draws nothing.
            switch (handState)
            {
                case HandState.Closed:
                    drawingContext.DrawEllipse(this.handClosedBrush, null, handPosition, add_process, add_process);
                    break;

                case HandState.Open:
                    drawingContext.DrawEllipse(this.handOpenBrush, null, handPosition, add_process, add_process);
                    break;

                case HandState.Lasso:
                    drawingContext.DrawEllipse(this.handLassoBrush, null, handPosition, add_process, add_process);
                    break;
            }
        }
        /// <summary>
        /// 绘制手部状态 {依据设定的基数绘图}
        /// </summary>
        public void DrawHand(HandState handState, Point handPosition, DrawingContext drawingContext)
        {
            // Uses the same three colours as the depth-scaled overload, but always with the fixed
            // HandSize radius: 30, or 15 in depth mode.
            switch (handState)
            {
                case HandState.Closed:
                    drawingContext.DrawEllipse(this.handClosedBrush, null, handPosition, HandSize, HandSize);
                    break;

                case HandState.Open:
                    drawingContext.DrawEllipse(this.handOpenBrush, null, handPosition, HandSize, HandSize);
                    break;

                case HandState.Lasso:
                    drawingContext.DrawEllipse(this.handLassoBrush, null, handPosition, HandSize, HandSize);
                    break;
            }
        }

        public void DrawClippedEdges(FrameEdges clippedEdges, DrawingContext drawingContext, double width, double height)
        {
            // Each edge flag is tested on its own, so several bars can be drawn in one call and
            // they overlap at the corners. Each bar is ClipBoundsThickness deep, 10 or 5 in depth
            // mode, and lies inside the given width and height.
            if (clippedEdges.HasFlag(FrameEdges.Bottom))
            {
                drawingContext.DrawRectangle(
                Brushes.Red,
                null,
                new Rect(0, height - ClipBoundsThickness, width, ClipBoundsThickness));
            }

            if (clippedEdges.HasFlag(FrameEdges.Top))
            {
                drawingContext.DrawRectangle(
                    Brushes.Red,
                    null,
                    new Rect(0, 0, width, ClipBoundsThickness));
            }

            if (clippedEdges.HasFlag(FrameEdges.Left))
            {
                drawingContext.DrawRectangle(
                    Brushes.Red,
                    null,
                    new Rect(0, 0, ClipBoundsThickness, height));
            }

            if (clippedEdges.HasFlag(FrameEdges.Right))
            {
                drawingContext.DrawRectangle(
                    Brushes.Red,
                    null,
                    new Rect(width - ClipBoundsThickness, 0, ClipBoundsThickness, height));
            }
        }

        /// <summary>
        /// 通过深度值, 用于回传深度值区段对应的颜色
        /// </summary>
        /// <param name="depth"></param>
        /// <param name="minDepth"></param>
        /// <param name="maxDepth"></param>
        /// <returns></returns>
        private Brush Get_BrushFromDepth(ushort depth, ushort minDepth, ushort maxDepth)
        {
            // A depth outside minDepth to maxDepth collapses to 0 and falls through to black. A
            // depth that is exactly 0 also gives black.
            ushort mapDepth = (ushort)(depth >= minDepth && depth <= maxDepth ? depth : 0);

            // With the 500 and 4500 used by DrawBody, the range is 4000.
            ushort range = (ushort)(maxDepth - minDepth);
            float hue, saturation, value;

            if (mapDepth > 0)
            {
                // Hue runs linearly over the span. With 500 to 4500, depth 500 gives 0, 2500 gives
                // 180 and 4500 gives 360. Saturation and value stay at full.
                hue = ((float)(mapDepth - minDepth) / (float)range) * 360;
                saturation = 1;
                value = 1;

                // The first three returned bytes are used as red, green and blue, in that order.
                byte[] hsvValue = ColorExtension.FromHSVToColor(hue, saturation, value);
                return new SolidColorBrush() { Color = Color.FromRgb(hsvValue[0], hsvValue[1], hsvValue[2]) };
            }

            return new SolidColorBrush() { Color = Color.FromRgb(0, 0, 0) };
        }

        /// <summary>
        /// 绘制人员数量 ID用的颜色
        /// </summary>
        public static readonly List<Color> BodyColors = new List<Color>();
    }
}
