using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Kinect;
using OpenTK;

namespace DRABEVEL
{
    /// <summary>
    /// What the colour view and the depth view share: the camera image of the live sensor or of
    /// a played take, with the skeletons, markers and guide lines drawn over it, a title line
    /// (file name, comment, body ID) and the per-source switches of the tool panel (live,
    /// player 1, player 2).
    /// </summary>
    public abstract class WorkSpace_2DView : Page, WorkSpace_View
    {
        public delegate void UpdateCommentFile(string newComment, string fileName);
        public event UpdateCommentFile sendUpdateCommentFile;

        protected readonly byte screen_number;
        protected int num_player = 0;      // 0 live, 1 player 1, 2 player 2
        private readonly bool depthView;

        protected readonly Image image = new Image { Stretch = Stretch.Uniform };
        protected readonly Image overlay = new Image { Stretch = Stretch.Uniform };
        private readonly Grid imageZone = new Grid { Background = Brushes.Black };
        private readonly TextBlock txtFileName = new TextBlock { FontSize = 20 };
        private readonly TextBlock txtComment = new TextBlock { FontSize = 16, TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly TextBlock txtBodyID = new TextBlock { FontSize = 20, Margin = new Thickness(8, 0, 8, 0) };
        private readonly Button btEdit = new Button { Content = "✎", Visibility = Visibility.Collapsed };
        private readonly Button btMic = new Button { Content = "♪", Visibility = Visibility.Collapsed };
        private readonly Button btClose = new Button { Content = "✕" };
        protected readonly ToolPanel toolPanel;
        private PaintBody paintBody = null;
        private Audio audioComment = null;

        public string FileName { get; private set; } = "LIVE";
        public string FileComment { get; private set; } = "";

        // Switches per source: [0] live, [1] player 1, [2] player 2, with the values kept by ToolPanel_KeepValues.
        protected readonly bool[] bone = { true, true, true };
        protected readonly bool[] kagami = { true, true, true };
        protected readonly bool[] guideLine = { false, false, false };
        protected readonly bool[] marker = { false, false, false };
        protected readonly bool[] protractorOn = { false, false, false };
        private bool[] kept = null;

        protected WorkSpace_2DView(byte screen_number, bool depthView)
        {
            this.screen_number = screen_number;
            this.depthView = depthView;
            for (int i = 0; i < 3; i++)
            {
                kagami[i] = MainWindow.MirrorModoOnOff;
            }

            DockPanel title = new DockPanel();
            foreach (Button button in new[] { btClose, btMic, btEdit })
            {
                DockPanel.SetDock(button, Dock.Right);
                title.Children.Add(button);
            }
            DockPanel.SetDock(txtBodyID, Dock.Right);
            title.Children.Add(txtBodyID);
            title.Children.Add(txtFileName);
            imageZone.Children.Add(image);
            imageZone.Children.Add(overlay);
            DockPanel root = new DockPanel();
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(txtComment, Dock.Top);
            root.Children.Add(title);
            root.Children.Add(txtComment);
            root.Children.Add(imageZone);
            Content = root;

            // The tool panel window, as the 3D view's: its buttons set the switches of the current source.
            toolPanel = new ToolPanel(MainWindow.myMainWindows, depthView ? ToolPanel.ToolPanel_Type.DEPTH : ToolPanel.ToolPanel_Type.VIDEO, screen_number);
            toolPanel.sendBoneClick += value => bone[num_player] = value;
            toolPanel.sendKagamiClick += value => { kagami[num_player] = value; ApplyKagami(); };
            toolPanel.sendGuideLineClick += value => guideLine[num_player] = value;
            toolPanel.sendMarkerClick += value => marker[num_player] = value;
            toolPanel.sendProtractorClick += value => protractorOn[num_player] = value;
            Loaded += Page_Loaded;
            Unloaded += (s, e) => { toolPanel.Protrator_Hide(); toolPanel.Visibility = Visibility.Hidden; };
            btEdit.Click += BtEdit_Click;
            btMic.Click += BtMic_Click;
            btClose.Click += (s, e) => CloseFile();
        }

        /// <summary>
        /// The tool panel sits on the bottom left of the image, shown unless the work space holds it
        /// back; the image takes the mirror switch of its source from the start.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Point location = imageZone.PointToScreen(new Point(0, 0));
            toolPanel.Top = location.Y + imageZone.ActualHeight - toolPanel.Height;
            toolPanel.Left = location.X;
            RefreshToolPanel();
            ApplyKagami();
            if (!WorkSpace.NotShow_ToolPanel && !MainWindow.QRCode_Used)
            {
                toolPanel.Show();
            }
        }

        #region "WorkSpace_View: source, title, screen"
        public int Get_NumPlayer() { return num_player; }

        /// <summary>Called with every frame; the tool panel takes the switches of a new source only when it changes, as in the 3D view.</summary>
        public void Change_NumPlayer(int new_num_player)
        {
            int old_num_player = num_player;
            num_player = Math.Max(0, Math.Min(2, new_num_player));
            Dispatcher.Invoke(() =>
            {
                btEdit.Visibility = num_player == 0 ? Visibility.Collapsed : Visibility.Visible;
                btClose.Visibility = num_player == 0 ? Visibility.Collapsed : Visibility.Visible;
                if (num_player != old_num_player)
                {
                    RefreshToolPanel();
                    ApplyKagami();
                }
            });
        }

        public void Change_FileName(string newName)
        {
            FileName = newName;
            Dispatcher.Invoke(() => txtFileName.Text = newName);
        }

        public void Change_FileComment(string newName)
        {
            FileComment = newName;
            Dispatcher.Invoke(() => txtComment.Text = newName);
        }

        public void Change_MicPlayIsVisible(bool isVisible)
        {
            Dispatcher.Invoke(() => btMic.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed);
        }

        public void Change_ActiveBodyID(short numActiveBody, ushort maxNumBody, BodyIDSelect_ContextMenu.SelectType selectedType)
        {
            Dispatcher.Invoke(() =>
            {
                txtBodyID.Text = maxNumBody == 0 ? "" : "ID " + (numActiveBody + 1).ToString();
                if (numActiveBody >= 0 && numActiveBody < PaintBody.BodyColors.Count)
                {
                    txtBodyID.Foreground = new SolidColorBrush(PaintBody.BodyColors[numActiveBody]);
                }
            });
        }

        public void ClearScreen()
        {
            Dispatcher.Invoke(() =>
            {
                image.Source = null;
                overlay.Source = null;
            });
        }

        public void ButtonClose_Enable(bool isEnable)
        {
            Dispatcher.Invoke(() => btClose.IsEnabled = isEnable);
        }

        public void ModoTraining(bool activate)
        {
            Dispatcher.Invoke(() =>
            {
                btClose.Visibility = activate || num_player == 0 ? Visibility.Collapsed : Visibility.Visible;
                btEdit.Visibility = activate || num_player == 0 ? Visibility.Collapsed : Visibility.Visible;
            });
        }

        public double GetTopOfImageZone()
        {
            return Dispatcher.Invoke(() => imageZone.TranslatePoint(new Point(0, 0), this).Y);
        }

        /// <summary>The folder of the played take, as its view menu opened it.</summary>
        private string PlayedFolder => num_player == 1 ? WorkSpace.workSpace_View_Menu1.fileOpenName : WorkSpace.workSpace_View_Menu2.fileOpenName;

        /// <summary>The comment editor of the played take (as the 3D view's edit button).</summary>
        private void BtEdit_Click(object sender, RoutedEventArgs e)
        {
            CommentEdit commentWindow = new CommentEdit(FileComment, PlayedFolder, screen_number);
            commentWindow.sendUpdateComment += newComment =>
            {
                Change_FileComment(newComment);
                sendUpdateCommentFile?.Invoke(newComment, FileName);
            };
            commentWindow.Owner = MainWindow.myMainWindows;
            commentWindow.ShowDialog();
        }

        /// <summary>Plays the take's voice memo, or stops it (as the 3D view's bt_micPlay_Click).</summary>
        private void BtMic_Click(object sender, RoutedEventArgs e)
        {
            if (audioComment == null)
            {
                audioComment = new Audio();
                audioComment.Event_PlayFinished += StopMemo;
                audioComment.Play_Start(PlayedFolder + "\\comment.wav", false);
            }
            else
            {
                StopMemo();
            }
        }

        private void StopMemo()
        {
            audioComment?.Play_Stop();
            audioComment = null;
        }

        /// <summary>The close button ends the take of this screen (as the player's exit).</summary>
        private void CloseFile()
        {
            WorkSapace_PlayerControl player = num_player == 1 ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;
            player?.StopPlayExit();
        }
        #endregion

        #region "Painting"
        /// <summary>The image of this view out of a frame (the colour or the depth image).</summary>
        protected abstract ImageSource SelectImage(ImageSource colorCameraImg, ImageSource DepthImg, ImageSource IrImg, KinectDrive.FrameDepth frameDepth);

        /// <summary>Where a camera point falls on the image.</summary>
        protected abstract Point MapPoint(CoordinateMapper coordinateMapper, CameraSpacePoint position);

        /// <summary>The part of the camera image that the view shows: all of it, unless a view cuts it.</summary>
        protected virtual Int32Rect DisplayArea(int imageWidth, int imageHeight)
        {
            return new Int32Rect(0, 0, imageWidth, imageHeight);
        }

        /// <summary>
        /// The 2D measurement points last handed in with a frame (the colour view draws them and
        /// places them with the mouse), in the display's coordinates as seen with the mirror on.
        /// </summary>
        protected _2D_CoordinatePoints points2D = null;

        public virtual void Paint(CoordinateMapper coordinateMapper, ushort numBody, FrameEdges clippedEdge,
                                  ImageSource colorCameraImg, ImageSource DepthImg, ImageSource IrImg,
                                  Microsoft.Kinect.Vector4 floorClipPlane, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
                                  Vector2[,] covarianceMatrix, List<HandState> listHandLeftState,
                                  List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations,
                                  HpgHough myMarker = null, KinectDrive.FrameDepth myFrameDepth = default, _2D_CoordinatePoints _2D_Points = null)
        {
            // Frames come from worker threads; the drawing needs the UI thread. A frame that
            // arrives while the last one is still waiting to be drawn is dropped.
            if (paintPending)
            {
                return;
            }
            paintPending = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    PaintFrame(coordinateMapper, numBody, clippedEdge, colorCameraImg, DepthImg, IrImg, floorClipPlane, listOfjoints, listHandLeftState, listHandRightState, myMarker, myFrameDepth, _2D_Points);
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                }
                finally
                {
                    paintPending = false;
                }
            }));
        }

        private volatile bool paintPending = false;

        private void PaintFrame(CoordinateMapper coordinateMapper, ushort numBody, FrameEdges clippedEdge,
                                ImageSource colorCameraImg, ImageSource DepthImg, ImageSource IrImg, Microsoft.Kinect.Vector4 floorClipPlane,
                                List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
                                List<HandState> listHandLeftState, List<HandState> listHandRightState,
                                HpgHough myMarker, KinectDrive.FrameDepth myFrameDepth, _2D_CoordinatePoints _2D_Points)
        {
            ImageSource picture = SelectImage(colorCameraImg, DepthImg, IrImg, myFrameDepth);
            if (picture == null)
            {
                return;
            }
            // The overlay is drawn in the display (the shown part of the picture) and is never
            // flipped: with the mirror off a point at display X is drawn at width - X, as the
            // first commit's 2D drawing routines do themselves when handed kagami false.
            Int32Rect area = DisplayArea((int)picture.Width, (int)picture.Height);
            ImageSource source = picture;
            if (area.Width != (int)picture.Width)
            {
                source = new CroppedBitmap((BitmapSource)picture, area);
                source.Freeze();
            }
            int width = area.Width, height = area.Height;
            int player = num_player;
            bool mirror = kagami[player];
            points2D = _2D_Points;

            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, width, height));
                if (paintBody == null)
                {
                    paintBody = new PaintBody(width, height, false, depthView);
                }
                short active = listOfjoints == null ? (short)-1 : KinectDrive.CalculateBodyID(player, listOfjoints);
                if (bone[player] && listOfjoints != null && coordinateMapper != null)
                {
                    for (int i = 0; i < listOfjoints.Count && i < numBody; i++)
                    {
                        Dictionary<JointType, Point> jointPoints = new Dictionary<JointType, Point>();
                        foreach (KeyValuePair<JointType, Joint> joint in listOfjoints[i])
                        {
                            CameraSpacePoint position = joint.Value.Position;
                            if (position.Z < 0)
                            {
                                position.Z = 0.1f;
                            }
                            Point point = MapPoint(coordinateMapper, position);
                            point.X -= area.X;
                            jointPoints[joint.Key] = new Point(mirror ? point.X : width - point.X, point.Y);
                        }
                        paintBody.DrawBody(listOfjoints[i], jointPoints, dc, paintBody.bodyColors[i % paintBody.bodyColors.Count]);
                        if (i == active && listHandLeftState != null && listHandRightState != null && i < listHandLeftState.Count && i < listHandRightState.Count)
                        {
                            paintBody.DrawHand(listHandLeftState[i], jointPoints[JointType.HandLeft], dc);
                            paintBody.DrawHand(listHandRightState[i], jointPoints[JointType.HandRight], dc);
                        }
                    }
                    if (player == 0)
                    {
                        // With the mirror off the camera's left edge is on the right of the picture.
                        FrameEdges edges = clippedEdge;
                        if (!mirror && edges.HasFlag(FrameEdges.Left) != edges.HasFlag(FrameEdges.Right))
                        {
                            edges ^= FrameEdges.Left | FrameEdges.Right;
                        }
                        paintBody.DrawClippedEdges(edges, dc, width, height);
                    }
                }
                if (marker[player] && myMarker != null && !depthView)
                {
                    myMarker.DrawHough(dc, area.X, (int)picture.Width, false, mirror);
                }
                if (guideLine[player])
                {
                    paintBody.DrawGuideLine(width, height, MainWindow.color_line, MainWindow.num_guide_lines, (int)MainWindow.width_guide_lines, MainWindow.alpha_guide_lines, dc);
                }
                // The measurement window open for this source draws its 2D part over the colour image:
                // handed camera colour points, it cuts them to the display (crop) and flips them with
                // the mirror off (kagami), as its own code does. A MARKER window gets the rod ends of
                // the frame (each line's P1 and P2, as OpenTK_Body.Charge_NewMarkerValues takes
                // them), with or without a body; any other window the active body's joints (by JointType).
                DRABEVEL.Measure.MeasureControl measure = player == 0 ? DRABEVEL.Measure.MeasureHelper.measureControlLive
                    : player == 1 ? DRABEVEL.Measure.MeasureHelper.measureControlPlay1 : DRABEVEL.Measure.MeasureHelper.measureControlPlay2;
                if (measure != null && !depthView && measure.MeasureType == DRABEVEL.Measure.MeasureControlType.MARKER)
                {
                    List<Point> points = new List<Point>();
                    if (myMarker != null)
                    {
                        foreach (HpgLine line in myMarker.list_lineColor)
                        {
                            points.Add(new Point(line.P1.X, line.P1.Y));
                            points.Add(new Point(line.P2.X, line.P2.Y));
                        }
                    }
                    measure._2D_Paint(dc, points, true, mirror);
                }
                else if (measure != null && !depthView && coordinateMapper != null && active >= 0 && active < listOfjoints.Count)
                {
                    List<Point> points = new List<Point>();
                    foreach (JointType type in Enum.GetValues(typeof(JointType)))
                    {
                        points.Add(MapPoint(coordinateMapper, listOfjoints[active][type].Position));
                    }
                    measure._2D_Paint(dc, points, true, mirror);
                }
                if (_2D_Points != null && !depthView)
                {
                    _2D_Points.Paint_2D(dc, floorClipPlane, mirror);
                }
            }
            RenderTargetBitmap bodies = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bodies.Render(visual);
            bodies.Freeze();

            image.Source = source;
            overlay.Source = bodies;
            OnPainted(picture);
            AnswerPrint(source, bodies, width, height, player);
        }

        /// <summary>
        /// A print (PrintDialog, the course results) raises its flag for this screen and waits: the
        /// frame as shown, picture (flipped with the mirror off) and overlay, goes to it as a frozen
        /// DrawingImage, then both flags are cleared (as the 3D view does for its images).
        /// </summary>
        private void AnswerPrint(ImageSource source, ImageSource bodies, int width, int height, int player)
        {
            bool first = screen_number == 1;
            if (!(depthView ? (first ? PrintDialog.GetDepthColorImage_Flag1 : PrintDialog.GetDepthColorImage_Flag2)
                            : (first ? PrintDialog.GetVideoImage_Flag1 : PrintDialog.GetVideoImage_Flag2)))
            {
                return;
            }
            DrawingGroup picture = new DrawingGroup();
            picture.Children.Add(new ImageDrawing(source, new Rect(0, 0, width, height)));
            if (!kagami[player])
            {
                picture.Transform = new ScaleTransform(-1, 1, width / 2.0, 0);
            }
            DrawingGroup frame = new DrawingGroup();
            frame.Children.Add(picture);
            frame.Children.Add(new ImageDrawing(bodies, new Rect(0, 0, width, height)));
            DrawingImage shot = new DrawingImage(frame);
            shot.Freeze();
            if (depthView && first) { PrintDialog.DepthColorImage = shot; PrintDialog.GetDepthColorImage_Flag1 = false; }
            else if (depthView) { PrintDialog.DepthColorImage2 = shot; PrintDialog.GetDepthColorImage_Flag2 = false; }
            else if (first) { PrintDialog.VideoImage = shot; PrintDialog.GetVideoImage_Flag1 = false; }
            else { PrintDialog.VideoImage2 = shot; PrintDialog.GetVideoImage_Flag2 = false; }
            PrintDialog.GetImage_Flag = false;
        }

        /// <summary>Called on the UI thread after a frame is shown, with the whole picture (not cut to the display).</summary>
        protected virtual void OnPainted(ImageSource shown) { }

        /// <summary>
        /// With the mirror on the picture is shown as the camera gives it (the mirror picture, as
        /// the 3D view's); off, it is flipped. The overlay is drawn for the mirror sense (PaintFrame).
        /// </summary>
        private void ApplyKagami()
        {
            image.RenderTransform = new ScaleTransform(kagami[num_player] ? 1 : -1, 1);
            image.RenderTransformOrigin = new Point(0.5, 0.5);
        }
        #endregion

        #region "Tool panel"
        public bool Marker_live => marker[0];
        public bool Marker_play1 => marker[1];
        public bool Marker_play2 => marker[2];
        public bool Bone_live => bone[0];
        public bool Bone_play1 => bone[1];
        public bool Bone_play2 => bone[2];
        public bool GuideLine_live { get { return guideLine[0]; } set { guideLine[0] = value; } }
        public bool GuideLine_play1 => guideLine[1];
        public bool GuideLine_play2 => guideLine[2];
        public bool Kagami_live { get { return kagami[0]; } set { kagami[0] = value; } }
        public bool Kagami_play1 => kagami[1];
        public bool Kagami_play2 => kagami[2];
        public bool Protractor_live => protractorOn[0];
        public bool Protractor_play1 => protractorOn[1];
        public bool Protractor_play2 => protractorOn[2];
        public bool IsToolPanelActive => toolPanel.Visibility == Visibility.Visible;
        public bool ToolPanelExist => true;

        /// <summary>The switches of a source from the saved tool-bar state (or the defaults).</summary>
        public virtual void Reset_ToolPanel(int numPlayerVar, ToolBarStateXml tool_bar_stateXml = null)
        {
            int i = Math.Max(0, Math.Min(2, numPlayerVar));
            if (tool_bar_stateXml == null)
            {
                bone[i] = true;
                kagami[i] = MainWindow.MirrorModoOnOff;
                guideLine[i] = false;
                marker[i] = false;
                protractorOn[i] = false;
            }
            else if (depthView)
            {
                bone[i] = tool_bar_stateXml.Depth_Bone;
                kagami[i] = tool_bar_stateXml.Depth_Kagami;
                guideLine[i] = tool_bar_stateXml.Depth_Guide_line;
                marker[i] = tool_bar_stateXml.Depth_Marker;
                protractorOn[i] = tool_bar_stateXml.Depth_Protractor;
            }
            else
            {
                bone[i] = tool_bar_stateXml.Color_Bone;
                kagami[i] = tool_bar_stateXml.Color_Kagami;
                guideLine[i] = tool_bar_stateXml.Color_Guide_line;
                marker[i] = tool_bar_stateXml.Color_Marker;
                protractorOn[i] = tool_bar_stateXml.Color_Protractor;
            }
            Dispatcher.Invoke(() => { RefreshToolPanel(); ApplyKagami(); });
        }

        protected virtual void RefreshToolPanel()
        {
            toolPanel.Bone = bone[num_player];
            toolPanel.Kagami = kagami[num_player];
            toolPanel.Guide_Line = guideLine[num_player];
            toolPanel.Marker = marker[num_player];
            toolPanel.Protractor = protractorOn[num_player];
        }

        private void SetSwitch(bool[] values, bool value)
        {
            values[num_player] = value;
            Dispatcher.Invoke(() => { RefreshToolPanel(); ApplyKagami(); });
        }

        public void ToolPanel_Hide() { Dispatcher.Invoke(() => toolPanel.Visibility = Visibility.Hidden); }
        public void ToolPanel_Show() { Dispatcher.Invoke(() => toolPanel.Visibility = Visibility.Visible); }

        /// <summary>Keeps the switches of the current source (a measure or course changes them for a while).</summary>
        public void ToolPanel_KeepValues()
        {
            int i = num_player;
            kept = new[] { bone[i], kagami[i], guideLine[i], marker[i], protractorOn[i] };
        }

        public void ToolPanel_RestoreValues()
        {
            if (kept == null)
            {
                return;
            }
            int i = num_player;
            bone[i] = kept[0];
            kagami[i] = kept[1];
            guideLine[i] = kept[2];
            marker[i] = kept[3];
            protractorOn[i] = kept[4];
            kept = null;
            Dispatcher.Invoke(() => { RefreshToolPanel(); ApplyKagami(); });
        }

        public void ToolPanel_BoneSelect(bool isSelected) { SetSwitch(bone, isSelected); }
        public void ToolPanel_BoneSelect(byte isSelected) { SetSwitch(bone, isSelected != 0); }
        public void ToolPanel_KagamiSelect(bool isSelected) { SetSwitch(kagami, isSelected); }
        public void ToolPanel_GuideLineSelect(bool isSelected) { SetSwitch(guideLine, isSelected); }
        public void ToolPanel_MarkerSelect(bool isSelected) { SetSwitch(marker, isSelected); }

        /// <summary>The tool panel's protractor window over the main window, while switched on.</summary>
        public void ToolPanel_ProtractorSelect(bool isSelected) { SetSwitch(protractorOn, isSelected); }
        #endregion

    }
}
