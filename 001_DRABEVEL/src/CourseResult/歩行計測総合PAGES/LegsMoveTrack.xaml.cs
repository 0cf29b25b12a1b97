/*
 * Builds one page of a walking report: a WPF control whose two canvases show a side view of the
 * right and left legs, drawn from a recorded Kinect body file and from step data held by the
 * shared play control MeasureHelper.measureControlPlay1. The constructor fills the header,
 * SetNumPage numbers the page, and GenerateContent makes sure a walking control is loaded, calls
 * Paint_Canvas_Walk, then loads again the control type it found on entry. Paint_Canvas_Walk reads
 * frames by byte offset, maps joint and step positions through _3DToCanvas, and adds lines,
 * circles and text through the small painting helpers. The drawing code reaches the canvases only
 * through Dispatcher.Invoke, which runs synchronously, so locals set inside those lambdas are
 * ready as soon as each call returns. This class only adds shapes to the canvases and never
 * removes any.
 */
using DRABEVEL.Measure;
using Microsoft.Kinect;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    /// LegsMoveTrack.xaml の相互作用ロジック
    /// </summary>
    public partial class LegsMoveTrack : System.Windows.Controls.UserControl, 歩行計測総合PAGES
    {
        private bool controlTime_ForceFinish = false;
        public bool ControlTime_ForceFinish { get { return controlTime_ForceFinish; } set { this.controlTime_ForceFinish = value; } }
        /// <summary>
        /// Course folder whose name supplies the measurement date shown in the header; fileComment
        /// is stored alongside it.
        /// </summary>
        string folderCoursePath, fileComment;

        /// <summary>
        /// Becomes true once GenerateContent has run the drawing step and its control loads did not
        /// throw; Paint_Canvas_Walk logs its own errors, so a drawing that failed part way still
        /// leaves this true.
        /// </summary>
        public bool IsGenerated { get; private set; }
        /// <summary>
        /// One folder per exercise; Paint_Canvas_Walk indexes it by exercise number and expects
        /// each folder to hold the Kinect body file and FileState.info.
        /// </summary>
        string[] folderCoursePath_Content;

        public LegsMoveTrack(string folderCoursePath, string fileComment,string[] folderCoursePath_Content)
        {
            // Must run first so the named XAML elements (header text blocks, gridToPrint, the two
            // canvases) exist before anything below uses them.
            InitializeComponent();

            this.folderCoursePath = folderCoursePath;
            this.fileComment = fileComment;
            this.folderCoursePath_Content = folderCoursePath_Content;

            string dateAux = "";

            // Dispatcher.Invoke runs this block synchronously on the UI thread, so the header text
            // is set before the constructor returns, whichever thread builds the page.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // 患者情報をセット
                txt_patientCode.Text = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_CodeNo")?.ToString() + " " + WorkSpace.myPatient.Code;
                // 年月日
                try
                {
                    // The timestamp is the first 14 characters of the folder name; a shorter name
                    // makes Substring throw, and the catch leaves the date empty.
                    dateAux = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);  // YYYYMMDD_jjmmss
                }
                catch
                {
                    dateAux = "";
                }                       
                // With a timestamp, fixed character slices of it are joined into a date and an
                // hours:minutes time; without one, dashes are shown instead.
                if (dateAux != "")
                {
                    txt_date.Text = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + dateAux.Substring(0, 4) + "/" + dateAux.Substring(4, 2) + "/" + dateAux.Substring(6, 2) + "　" + dateAux.Substring(9, 2) + ":" + dateAux.Substring(12, 2);
                }
                else
                {
                    txt_date.Text = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + "　ー/ー/ー";
                }
            }));            
        }

        public int SetNumPage(int numPage)
        {
            // N0 formats with group separators and no decimals.
            txt_number.Text = numPage.ToString("N0");
            // Returns the next page number so the caller can number several pages in sequence; for
            // example 3 is shown and 4 is returned.
            return numPage + 1;
        }

        public List<Visual> GetGridToPrint()
        {
            List<Visual> visuals = new List<Visual>();

            // Only gridToPrint is printed, as a single visual.
            visuals.Add(gridToPrint);

            return visuals;
        }

        /// <summary>
        /// Writes nothing; saveDirectoryPath is ignored.
        /// </summary>
        public void GenerateCSV(string saveDirectoryPath)
        {
            //どのみちCSVは無い
        }

        /// <summary>
        /// 結果を複合ページに再生成
        /// </summary>
        public void GenerateContent()
        {
            // Order matters: the shared play control must hold walking step data before
            // Paint_Canvas_Walk reads and casts it, and the control type found on entry is loaded
            // again only after drawing.
            try
            {
                //計測コントロールに歩行計測_2019を引いてきてplay1にセットしている場合は変更しない
                // 一時的に、歩行計測_2019としています。
                string measure_type = "";
                // Keeps the type name of whatever control was loaded on entry; it stays empty when
                // none was loaded, which later skips the reload.
                if (MeasureHelper.measureControlPlay1 != null) { measure_type = MeasureHelper.measureControlPlay1.GetType().Name; }
                // && binds tighter than ||, so this reads: no control, or a control that is
                // neither 歩行計測_2019, nor 歩行計測_総合, nor a direct subclass of 歩行計測_総合. Only then is
                // 歩行計測_2019 loaded from playFileName1.
                if (MeasureHelper.measureControlPlay1 == null ||
                    (MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.歩行計測_2019)) && 
                    (MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.歩行計測_総合)) &&
                    (MeasureHelper.measureControlPlay1.GetType().BaseType != typeof(DRABEVEL.Measure.歩行計測_総合)))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Loaded on the UI thread; this replaces the shared
                        // MeasureHelper.measureControlPlay1 that the drawing step casts to
                        // 歩行計測_2019.
                        MeasureHelper.Charge_MeasureControl("歩行計測_2019", WorkSpace.playFileName1, 1, "", true, false);
                    }));
                }

                // Only exercise 0, the first folder of folderCoursePath_Content, is drawn.
                Paint_Canvas_Walk(0);

                IsGenerated = true;

                // 一時的に、歩行計測_2019としています。
                if (measure_type != "")
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Runs whenever a control existed on entry, even if it was not replaced
                        // above, so that type is loaded once more from playFileName1.
                        MeasureHelper.Charge_MeasureControl(measure_type, WorkSpace.playFileName1, 1, "", true, false);
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors from the control loads end up here; drawing errors are already logged
                // inside Paint_Canvas_Walk and do not reach this catch.
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// キャンバスに3D骨格とストライド長をかく
        /// </summary>
        /// <param name="num_Exercise"></param>
        private void Paint_Canvas_Walk(int num_Exercise)
        {
            // Spans passed to _3DToCanvas: a height difference of relative_h fills the canvas
            // height and a depth difference of relative_w fills its width, both in the pre-scaled
            // units the callers supply.
            int relative_h = 1500; //f32高さを座標に換算する為
            int relative_w = 3000; //f32奥行きを座標に換算する為
            // Darker colours, used for the skeletons drawn at step frames.
            System.Windows.Media.Brush brush_boneStick = System.Windows.Media.Brushes.Gray;
            System.Windows.Media.Brush brush_bonePoint = System.Windows.Media.Brushes.Green;

            //背景の骨格
            System.Windows.Media.Brush brush_boneStick2 = System.Windows.Media.Brushes.LightGray;
            System.Windows.Media.Brush brush_bonePoint2 = System.Windows.Media.Brushes.LightGreen;
            // Replaces the two background brushes with new SolidColorBrush objects created on the
            // UI thread, where the background skeleton shapes are built.
            this.Dispatcher.Invoke(new Action(() =>
            {
                brush_boneStick2 = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 193, 255, 193));
                brush_bonePoint2 = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 229, 229, 229));
            }));

            // Also sizes the joint circles, whose diameter is twice this, so 10 pixels.
            int boneThickness = 5; //横棒足首の太さ

            // Opened by BodyFile.PlayFileGeneric_Open and closed in finally; listOfFrameStartByte
            // receives the byte offset of each frame, so a frame number is a direct index into it.
            System.IO.FileStream fileStream = null;
            List<long> listOfFrameStartByte = new List<long>();
            
            //フレームの範囲
            long start_frame = 0;
            // Inclusive frame range for the background skeleton pass only; the step pass reads
            // whatever frames the steps point to.
            long end_frame = 0;

            //床線の標高
            double floorLineHeight = 40;

            try
            {
                // 床線を引く
                Paint_FloorLine(canvas_walk_left, floorLineHeight);
                // Drawn first, before any skeleton, on both canvases at floorLineHeight pixels
                // above their bottom.
                Paint_FloorLine(canvas_walk_right, floorLineHeight);

                // Outputs of each frame read; PlayFileGeneric_GetFrame refills them for every
                // frame, and only listOfJoints and kinectFloor are used afterwards here.
                long timestamp = 0, kinectTimestamp = 0;
                System.TimeSpan kinectTimespan = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 kinectFloor = new Microsoft.Kinect.Vector4();
                ushort numOfBodiesTrackedConsecutive = 0;
                List<IReadOnlyDictionary<JointType, Joint>> listOfJoints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> listOfLeftStates = new List<HandState>();
                List<HandState> listOfRightStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> listOfJointOrientation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                #region ファイルを開きフレームを取得
                // The folder name must have at least 21 characters after the last backslash; that
                // part is reused in the body file name, and a shorter name throws, ending the
                // drawing in the catch below.
                string folderPath = folderCoursePath_Content[num_Exercise];
                string timePrefix = folderPath.Substring(folderPath.LastIndexOf('\\') + 1, 21);
                string bodyFileName = System.IO.Path.Combine(folderPath, "Kinect-Body-" + timePrefix + ".kb");
                // ファイルを開き、バージョンを取得
                byte bodyFileVersion = 0;
                // frameCounter is used only as the default end frame.
                long frameCounter = BodyFile.PlayFileGeneric_Open(bodyFileName, ref fileStream, ref listOfFrameStartByte, ref bodyFileVersion);

                FileStateSave _fileStateSave = new FileStateSave(folderPath + "\\FileState.info");
                // A negative start or end in FileState.info means no trim range is saved, so the
                // whole recording from frame 0 to frameCounter is used.
                if ((_fileStateSave.fileStateInfo.Start_Frame >= 0) && (_fileStateSave.fileStateInfo.End_Frame >= 0))
                {
                    start_frame = _fileStateSave.fileStateInfo.Start_Frame;
                    end_frame = _fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame = 0;
                    end_frame = frameCounter;
                }

                #endregion

                //対象者のID
                short activeBody = 0;
                //フレーム情報を記載するためのキャンバス上の座標
                System.Windows.Point frameInfoPos_L = new System.Windows.Point(0, 0);
                // Canvas positions for the frame labels of each side; X of 0 means not yet set.
                // They change inside Dispatcher lambdas, which run synchronously, so the next
                // statement already sees the new values.
                System.Windows.Point frameInfoPos_R = new System.Windows.Point(0, 0);

                // Requires the loaded play control to be a 歩行計測_2019 or derived from it; any other
                // type makes this cast throw, which the catch logs, and drawing stops after the
                // floor lines.
                DRABEVEL.Measure.歩行計測_2019 _step_measureControl_infoLogStride = (DRABEVEL.Measure.歩行計測_2019)MeasureHelper.measureControlPlay1;
                //①①記載のフレーム数を算出する
                int stepWriteNum = 0;
                // Each step is visited up to twice. stepWriteNum is the next step not yet started;
                // when the loop reaches it and GetFrame_StepStright gives a non-zero frame, that
                // frame is drawn first and numSteep is stepped back, so the next pass handles the
                // same step at its own frame. Trace: step 0 with a StepStright frame of 120 draws
                // frame 120 with numSteep at -1, then step 0's own frame with numSteep at 0.
                for (int numSteep = 0; numSteep < _step_measureControl_infoLogStride.stepsHelper.Count; numSteep++)
                {                    
                    long numFrame = _step_measureControl_infoLogStride.stepsHelper.Get(numSteep).numFrame;
                    //変わり目である
                    if(numSteep == stepWriteNum) {
                        //変わり目なので、getFrame_stepStrightに取得位置が記載されているかを判断する
                        if(_step_measureControl_infoLogStride.GetFrame_StepStright(stepWriteNum)!=0) {
                            // numSteep becomes one less than the step being handled, which routes
                            // this pass into the leg-only branch below.
                            numFrame = _step_measureControl_infoLogStride.GetFrame_StepStright(stepWriteNum);
                            //戻る
                            --numSteep;
                        }
                        // From here on, numSteep + 1 == stepWriteNum holds exactly when numSteep
                        // is the step being handled at its own frame; with a zero StepStright
                        // frame a step goes straight to that case.
                        stepWriteNum++;
                    }

                    // Frame numbers outside the offset list are skipped, so neither branch draws
                    // anything for them.
                    if (numFrame < listOfFrameStartByte.Count && numFrame >= 0)
                    {

                        #region フレームを取得
                        // listOfJointsの取得時刻をListOfJointsTimeに記録
                        fileStream.Seek(listOfFrameStartByte[(int)numFrame], System.IO.SeekOrigin.Begin);
                        // Seeks to the frame's offset and reads just that one frame.
                        BodyFile.PlayFileGeneric_GetFrame(bodyFileVersion,
                                                                fileStream,
                                                                ref timestamp, ref kinectTimestamp, ref kinectTimespan, ref kinectFloor, ref numOfBodiesTrackedConsecutive,
                                                                listOfJoints, listOfLeftStates, listOfRightStates, listOfJointOrientation);
                        // Frames with no tracked body draw nothing.
                        if (listOfJoints.Count >= 1)
                        {
                            // 足の長さが長い人を代表のデータとして扱う
                            activeBody = KinectDrive.CalculateBodyID(1, listOfJoints);
                            //歩行Stepsから最も床面に近い座標を求め、080_3D-Bodyの数値との比較を行う。
                            //同じなら似たような所を探している
                            double lowestY = Calculate_lowestY(listOfJoints, activeBody, kinectFloor);
                            // End-point pass for a step at its own frame: dashed step line, stride
                            // value and, from the second step on, both legs with frame labels.
                            if (numSteep + 1 == stepWriteNum) //終わり点である
                            {
                                //線の色を決める
                                System.Windows.Media.SolidColorBrush color = System.Windows.Media.Brushes.Blue;
                                if (numSteep >= 0)
                                {
                                    _3D_Steps.Side side = _step_measureControl_infoLogStride.stepsHelper.Get(numSteep).side;
                                    // Right steps are blue; every other side is red.
                                    if (side == _3D_Steps.Side.RIGHT) { color = System.Windows.Media.Brushes.Blue; }
                                    else { color = System.Windows.Media.Brushes.Red; }
                                }

                                // The step position is scaled by 100 here, not by 1000 as the leg
                                // joints are, and its Z gives the horizontal canvas position.
                                Vector3 stridePos = _step_measureControl_infoLogStride.stepsHelper.Get(numSteep).position;

                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    // Maps depth to the horizontal axis and height to the vertical
                                    // one; only pos.X is used below.
                                    Vector2 pos = _3DToCanvas(new Vector2(stridePos.Z * 100, stridePos.Y * 100),
                                    canvas_walk_left.Width, canvas_walk_left.Height, relative_w, relative_h, lowestY * 1000, floorLineHeight);

                                    //線を引く
                                    Paint_StepLine(canvas_walk_left, color, pos.X);
                                    // The line goes on both canvases, so each leg's view marks
                                    // every step.
                                    Paint_StepLine(canvas_walk_right, color, pos.X);

                                    //ストライド長を記載
                                    string output = (stridePos.Z / 10).ToString("N2");
                                    Canvas stepInfoCanvas = (_step_measureControl_infoLogStride.stepsHelper.Get(numSteep).side == _3D_Steps.Side.LEFT)
                                                                ? canvas_walk_left : canvas_walk_right;

                                    PaintTextIncanvas(output, stepInfoCanvas, pos.X, stepInfoCanvas.Height - 33, 
                                                        System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 50, 18);

                                    //フレームを記載　ただし、今回の記載位置は次のinfologで行う
                                    //numFrame
                                    if (_step_measureControl_infoLogStride.stepsHelper.Get(numSteep).side == _3D_Steps.Side.RIGHT)
                                    {
                                        // X stays 0 until a position is first stored for this side
                                        // and is never reset, so this only seeds the first label
                                        // position per side; positions stored by the leg-only pass
                                        // are kept.
                                        if (frameInfoPos_R.X == 0)
                                        {
                                            frameInfoPos_R = new System.Windows.Point(pos.X, 30);
                                        }
                                    }
                                    else
                                    {
                                        if (frameInfoPos_L.X == 0)
                                        {
                                            frameInfoPos_L = new System.Windows.Point(pos.X, 30);
                                        }
                                    }
                                }));

                                //歩行Stepsから最も床面に近い座標を求め、080_3D-Bodyの数値との比較を行う。同じなら似たような所を探している                                    
                                if (numSteep > 0)  //①初回の記録は行わない
                                {
                                    //骨格線を引く
                                    Paint_rightLeg(listOfJoints, activeBody, kinectFloor, relative_w, relative_h, lowestY, floorLineHeight, brush_boneStick, brush_bonePoint, boneThickness);
                                    // With the call above, draws both legs at this step frame in
                                    // the darker brushes; the first step (numSteep 0) gets only
                                    // its line and stride text.
                                    Paint_leftLeg(listOfJoints, activeBody, kinectFloor, relative_w, relative_h, lowestY, floorLineHeight, brush_boneStick, brush_bonePoint, boneThickness);

                                    // Both labels below show this step's frame number: the
                                    // stepping side's canvas gets 接地 left of its stored position
                                    // (X - 30), the other canvas gets 離地 to the right (X + 30);
                                    // numbers sit at Y + 30 and the smaller label at Y + 19, so 60
                                    // and 49 for the usual Y of 30.
                                    _3D_Steps.Step _ListOfStride = _step_measureControl_infoLogStride.stepsHelper.Get(numSteep);
                                    //接地説を出す
                                    if (_ListOfStride.side == _3D_Steps.Side.LEFT)
                                    {
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            //フレームを記載 左
                                            if (frameInfoPos_L.X != 0)
                                            {
                                                PaintTextIncanvas(numFrame.ToString(), canvas_walk_left, frameInfoPos_L.X - 30, frameInfoPos_L.Y + 30, System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 40, 18);
                                                PaintTextIncanvas("接地", canvas_walk_left, frameInfoPos_L.X - 30, frameInfoPos_L.Y + 19, System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 40, 11);
                                            }
                                            //フレームを記載　右
                                            if (frameInfoPos_R.X != 0)
                                            {
                                                PaintTextIncanvas(numFrame.ToString(), canvas_walk_right, frameInfoPos_R.X + 30, frameInfoPos_R.Y + 30, System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 40, 18);
                                                PaintTextIncanvas("離地", canvas_walk_right, frameInfoPos_R.X + 30, frameInfoPos_R.Y + 19, System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 40, 11);
                                            }
                                        }));
                                    }
                                    else
                                    {
                                        // Mirror of the left case, for any step whose side is not
                                        // LEFT.
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            //フレームを記載　右
                                            if (frameInfoPos_R.X != 0)
                                            {
                                                PaintTextIncanvas(numFrame.ToString(), canvas_walk_right, frameInfoPos_R.X - 30, frameInfoPos_R.Y + 30, System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 40, 18);
                                                PaintTextIncanvas("接地", canvas_walk_right, frameInfoPos_R.X - 30, frameInfoPos_R.Y + 19, System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 40, 11);
                                            }
                                            //フレームを記載 左
                                            if (frameInfoPos_L.X != 0)
                                            {
                                                PaintTextIncanvas(numFrame.ToString(), canvas_walk_left, frameInfoPos_L.X + 30, frameInfoPos_L.Y + 30, System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 40, 18);
                                                PaintTextIncanvas("離地", canvas_walk_left, frameInfoPos_L.X + 30, frameInfoPos_L.Y + 19, System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 40, 11);
                                            }
                                        }));
                                    }
                                }
                            }
                            else
                            {
                                //前後の骨格も出す

                                System.Windows.Point infoPoint;
                                //フレームを記載　これは原点を使わず、骨格を形成した後に、骨格を参照して記載位置を決める
                                //infologの対象ではない
                                Canvas canvasLeg = canvas_walk_right;
                                // Leg-only pass at the GetFrame_StepStright frame; numSteep + 1 is
                                // the step being started.
                                infoPoint = new System.Windows.Point(0, 0);
                                if (numSteep + 1 >= 0)
                                {
                                    float ankle_x = 0;
                                    //一回表示する
                                    if (_step_measureControl_infoLogStride.stepsHelper.Get(numSteep + 1).side == _3D_Steps.Side.RIGHT)
                                    {
                                        // Only the leg of that step's side is drawn, and its
                                        // ankle's canvas X is returned to place the label.
                                        ankle_x = Paint_rightLeg(listOfJoints, activeBody, kinectFloor, relative_w, relative_h, lowestY, floorLineHeight, brush_boneStick, brush_bonePoint, boneThickness);
                                        canvasLeg = canvas_walk_right;
                                        infoPoint = frameInfoPos_R;
                                    }
                                    else
                                    {
                                        ankle_x = Paint_leftLeg(listOfJoints, activeBody, kinectFloor, relative_w, relative_h, lowestY, floorLineHeight, brush_boneStick, brush_bonePoint, boneThickness);
                                        canvasLeg = canvas_walk_left;
                                        infoPoint = frameInfoPos_L;
                                    }

                                    // Stores the ankle X with Y 30 as that side's label position,
                                    // so the end-point pass of the same step puts its 接地 and 離地
                                    // labels around it; the frame number itself is written at Y 25
                                    // on the leg's canvas.
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        infoPoint = new System.Windows.Point(ankle_x, 25);
                                        if (_step_measureControl_infoLogStride.stepsHelper.Get(numSteep + 1).side == _3D_Steps.Side.RIGHT)
                                        {
                                            frameInfoPos_R = new System.Windows.Point(ankle_x, 30);
                                        }
                                        else
                                        {
                                            frameInfoPos_L = new System.Windows.Point(ankle_x, 30);
                                        }


                                        //文字を記載
                                        PaintTextIncanvas(numFrame.ToString(), canvasLeg, infoPoint.X, infoPoint.Y, System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White, 40, 18);
                                    }));
                                }
                            }
                        }
                        #endregion
                    }
                }

                // Background pass over the saved range, end_frame included, taking every even
                // frame.
                for (long numFrame = start_frame; numFrame <= end_frame; numFrame++)
                {                    
                    //2フレーム飛びで骨格を撮る
                    if (numFrame % 2 == 0 && numFrame < listOfFrameStartByte.Count && numFrame >= 0)
                    {
                        #region フレームを取得
                        // listOfJointsの取得時刻をListOfJointsTimeに記録
                        fileStream.Seek(listOfFrameStartByte[(int)numFrame], System.IO.SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(bodyFileVersion,
                                                                fileStream,
                                                                ref timestamp, ref kinectTimestamp, ref kinectTimespan, ref kinectFloor, ref numOfBodiesTrackedConsecutive,
                                                                listOfJoints, listOfLeftStates, listOfRightStates, listOfJointOrientation);
                        if (listOfJoints.Count >= 1)
                        {
                            // 足の長さが長い人を代表のデータとして扱う
                            activeBody = KinectDrive.CalculateBodyID(1, listOfJoints);

                            //歩行Stepsから最も床面に近い座標を求め、080_3D-Bodyの数値との比較を行う。同じなら似たような所を探している
                            double lowestY = Calculate_lowestY(listOfJoints, activeBody, kinectFloor);

                            //骨格線を引く
                            Paint_rightLeg(listOfJoints, activeBody, kinectFloor, relative_w, relative_h, lowestY, floorLineHeight, brush_boneStick2, brush_bonePoint2, boneThickness, -1);
                            // Light brushes and ZIndex -1 place these frames behind the step
                            // skeletons, which keep the default ZIndex of 0.
                            Paint_leftLeg(listOfJoints, activeBody, kinectFloor, relative_w, relative_h, lowestY, floorLineHeight, brush_boneStick2, brush_bonePoint2, boneThickness, -1);

                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as a missing body file, a short folder name or the cast,
                // stops the drawing; shapes already added stay on the canvases.
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
            finally
            {
                // Skipped when no stream was assigned; otherwise the stream is closed even after
                // an error.
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// 3D座標を2D座標に変換
        /// </summary>
        /// <param name="_3DPoint">3D座標</param>
        /// <param name="canvasWidth">キャンバスの範囲</param>
        /// <param name="canvasHeight">キャンバスの範囲</param>
        /// <param name="_3DReferenceWidth">3Dの反映範囲</param>
        /// <param name="_3DReferenceHeight">3Dの反映範囲</param>
        /// <param name="lowestY"></param>
        /// <param name="floorLine_px"></param>
        /// <returns></returns>
        private Vector2 _3DToCanvas(Vector2 _3DPoint, double canvasWidth, double canvasHeight, int _3DReferenceWidth_mm, int _3DReferenceHeight_mm, double lowestY, double floorLine_px)
        {
            floorLine_px += 7;
            // Horizontal: a value of 1500 lands on the right edge and values grow leftwards, one
            // canvas width per _3DReferenceWidth_mm; with width 1000 and 3000, 1500 gives 1000,
            // 3000 gives 500, 4500 gives 0. Vertical: lowestY lands 47 pixels above the bottom and
            // higher values rise by canvasHeight per _3DReferenceHeight_mm; with height 300 and
            // 1500, lowestY + 500 gives 153.
            Vector2 canvasPoint =
            new Vector2(
            (float)canvasWidth - (((_3DPoint.X - 1500f) * (float)canvasWidth) / (float)_3DReferenceWidth_mm),
            (float)(canvasHeight - 47) - (float)(((_3DPoint.Y - lowestY) * (float)canvasHeight) / (float)_3DReferenceHeight_mm));
            return canvasPoint;
        }
        /// <summary>
        /// 接地ラインを引く
        /// </summary>
        /// <param name="canvas">対象者のキャンバス</param>
        /// <param name="floorLineHeight">床の高さ</param>
        private void Paint_FloorLine(Canvas canvas, double floorLineHeight)
        {

            // Runs on the UI thread; the line spans the full width at floorLineHeight above the
            // bottom, so 40 on a 300-pixel canvas gives Y 260.
            this.Dispatcher.Invoke(new Action(() =>
            {
                
                //接地ラインを引く
                System.Windows.Shapes.Line floorLine = new System.Windows.Shapes.Line();
                    
                //接地ラインの座標を指定
                floorLine.X1 = 0;
                floorLine.Y1 = canvas.Height - floorLineHeight;
                floorLine.X2 = canvas.Width;
                floorLine.Y2 = canvas.Height - floorLineHeight;
                //ラインの色、太さを指定
                floorLine.Stroke = System.Windows.Media.Brushes.Black;
                floorLine.StrokeThickness = 2;
                //キャンパスに接地ラインを引く
                canvas.Children.Add(floorLine);

            }));
        }
        
        /// <summary>
        /// 与えられたフレーム内の骨格情報をもとに、一番小さい値(=一番近くに来たY軸上の値)を求める、総合計↓の数値と合わせ残りの床を補正して出力
        /// </summary>
        /// <param name="listOfjoints">フレームを計算した、骨格情報</param>
        /// <param name="activeBody">発光数値</param>
        /// <returns></returns>
        private double Calculate_lowestY(List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, short activeBody, Microsoft.Kinect.Vector4 floorClipPlane)
        {
            // The first joint below 10 replaces this; with no joints the result is 10 - 0.02 =
            // 9.98.
            double returnval = 10;

            // Ends as the floor distance of the lowest joint found, since it is recomputed each
            // time the minimum drops.
            float floorHeight = 0;
            //骨格情報をギュギュッと絞る
            foreach (KeyValuePair<JointType, Joint> pair in listOfjoints[activeBody])
            {
                if (pair.Value.Position.Y < returnval)
                {
                    // Special_FloorPlane is used instead of the frame's own floor plane when the
                    // special correction flag is on.
                    if (MainWindow.Special_CameraAngle_Correct)
                    {
                        floorHeight = _3D_geometric.Distant_Floor(new Vector3(pair.Value.Position.X, pair.Value.Position.Y, pair.Value.Position.Z),
                                                                      MainWindow.Special_FloorPlane);
                    }
                    else
                    {
                        floorHeight = _3D_geometric.Distant_Floor(new Vector3(pair.Value.Position.X, pair.Value.Position.Y, pair.Value.Position.Z), floorClipPlane);
                    }

                    returnval = pair.Value.Position.Y; 
                }
            }
            // Example: lowest Y -0.80 with a floor distance of 0.03 gives -0.83; with a distance
            // of 0.07, or a lowest Y of 0 or above, the fixed 0.02 is taken off instead, giving
            // -0.82 in the first case.
            if (returnval < 0 && floorHeight > 0 && floorHeight < 0.05) { returnval = returnval - floorHeight; } //測定室の床が傾いているので補正
            else { returnval = returnval - 0.02; } //そもそも、本来2cm分足首か足先か必ずかしらは映るので、その分も加味して+a用にマイナスする
            return returnval;
        }

        /// <summary>
        /// 指定座標に丸と線を納める
        /// </summary>
        /// <param name="bonePoints_1">始点となる座標</param>
        /// <param name="bonePoints_2">終点となる座標</param>
        /// <param name="canvas">どのキャンバスに対して行うか、canvas_bodyIndex・canvas_bodySkeleton・canvas_walk_left・canvas_walk_right</param>
        /// <param name="brushes_boneStick">骨格棒の色</param>
        /// <param name="brushes_bonePoint">関節点の色</param>
        /// <param name="thickness">骨格棒の太さ</param>
        /// <param name="z_index"></param>
        private void PaintBoneInCanvas(Vector2 bonePoints_1, Vector2 bonePoints_2, Canvas canvas, Brush brushes_boneStick, 
                                                Brush brushes_bonePoint, int thickness, int z_index = 0)
        {
            //キャンバス範囲外は移動しない
            if (bonePoints_1.Y < 0 || bonePoints_2.Y < 0 || bonePoints_1.Y > canvas.Height || bonePoints_2.Y > canvas.Height ||
                bonePoints_1.X < 0 || bonePoints_2.X < 0 || bonePoints_1.X > canvas.Width || bonePoints_2.X > canvas.Width) { return; }
            #region 骨格棒の描写
            // ボーンを繋ぐ一本の線を引く
            System.Windows.Shapes.Line bone = new System.Windows.Shapes.Line();

            // 線の色を指定する
            bone.Stroke = brushes_boneStick;
            // Reached only when both ends lie inside the canvas, edges included; otherwise the
            // bone and both its circles were skipped.
            bone.StrokeThickness = thickness;

            // 線の座標を指定する
            bone.X1 = bonePoints_1.X;
            bone.Y1 = bonePoints_1.Y;
            bone.X2 = bonePoints_2.X;
            bone.Y2 = bonePoints_2.Y;
            // ZIndex is set only for non-zero values, so default calls leave shapes in insertion
            // order at 0.
            if (z_index != 0) { System.Windows.Controls.Panel.SetZIndex(bone, z_index); }

            // 線を描画する
            canvas.Children.Add(bone);
            #endregion

            #region 骨格点の描写
            // 円を一つ作る
            System.Windows.Shapes.Ellipse ellipse = new System.Windows.Shapes.Ellipse();
            // Circles of diameter 2 × thickness are centred on each end by offsetting left and top
            // by thickness; thickness 5 at (100, 200) gives a 10-pixel circle at left 95, top 195.
            // A joint shared by two bones gets a circle from each.
            ellipse.Width = thickness * 2;
            ellipse.Height = thickness * 2;
            ellipse.Fill = brushes_bonePoint;
            ellipse.HorizontalAlignment = HorizontalAlignment.Center;
            ellipse.VerticalAlignment = VerticalAlignment.Center;

            // 円の位置を指定する
            Canvas.SetLeft(ellipse, (bonePoints_1.X - thickness));
            Canvas.SetTop(ellipse, (bonePoints_1.Y - thickness));
            if (z_index != 0) { System.Windows.Controls.Panel.SetZIndex(ellipse, z_index); }

            // 円を描画する
            canvas.Children.Add(ellipse);

            //もう片方でもう一度
            ellipse = new System.Windows.Shapes.Ellipse();
            ellipse.Width = (thickness * 2);
            ellipse.Height = (thickness * 2);
            ellipse.Fill = brushes_bonePoint;
            ellipse.HorizontalAlignment = HorizontalAlignment.Center;
            ellipse.VerticalAlignment = VerticalAlignment.Center;

            // 円の位置を指定する
            Canvas.SetLeft(ellipse, (bonePoints_2.X - thickness));
            Canvas.SetTop(ellipse, (bonePoints_2.Y - thickness));
            if (z_index != 0) { System.Windows.Controls.Panel.SetZIndex(ellipse, z_index); }

            // 円を描画する
            canvas.Children.Add(ellipse);
            #endregion

        }

        /// <summary>
        /// 指定位置に文字を作成する
        /// </summary>
        /// <param name="text">文字列</param>
        /// <param name="foregroundotherColor">文字色</param>
        /// <param name="backcolor">ベタ背景色</param>
        /// <param name="x">横位置</param>
        /// <param name="y">縦位置</param>
        /// <param name="canvas">どのキャンバスに対して行うか、canvas_bodyIndex・canvas_bodySkeleton・canvas_walk_left・canvas_walk_right</param>
        /// <param name="textWidth">文字の幅(中央配置)</param>
        private void PaintTextIncanvas(string text, Canvas canvas, double x, double y, System.Windows.Media.Color foreground, System.Windows.Media.Color background, double textWidth = 0, double textSize = 18)
        {
            //キャンバス範囲外は移動しない
            if (y < 0 || y > canvas.Height ||
                x < 0 || x > canvas.Width) { return; }
            // 文字を生成する
            System.Windows.Controls.TextBlock textblock = new System.Windows.Controls.TextBlock();

            // 文字の内容を設定する
            textblock.Text = text;

            // 文字の色を設定する
            textblock.Foreground = new System.Windows.Media.SolidColorBrush(foreground);

            // 背景の色を設定する
            textblock.Background = new System.Windows.Media.SolidColorBrush(background);

            // 文字列をBoldにする
            textblock.FontWeight = System.Windows.FontWeights.Bold;

            // 文字列の大きさを変える
            textblock.FontSize = textSize;

            // 文字のwidth
            if (textWidth != 0) { textblock.Width = textWidth; }

            // 中央配置にする
            textblock.HorizontalAlignment = HorizontalAlignment.Center;
            textblock.TextAlignment = TextAlignment.Center;

            // 文字の位置を指定する
            Canvas.SetLeft(textblock, x - (textWidth / 2d));
            // Left is x minus half of textWidth, so the box is centred on x; with textWidth 0 the
            // block keeps its natural width and starts at x. Only the anchor was checked against
            // the canvas, and an anchor outside it returned earlier without drawing.
            Canvas.SetTop(textblock, y);

            // 文字を描画する
            canvas.Children.Add(textblock);
        }

        /// <summary>
        /// 歩行ストライド位置での線を描く（色指定）
        /// </summary>
        /// <param name="canvas">どのキャンバスに対して行うか、canvas_bodyIndex・canvas_bodySkeleton・canvas_walk_left・canvas_walk_right</param>
        /// <param name="color"></param>
        /// <param name="x_point"></param>
        private void Paint_StepLine(Canvas canvas, Brush color, double x_point)
        {
            // Only strictly inside the width: a line at X 0 or at the right edge is not drawn.
            if (x_point < canvas.Width && x_point > 0)
            {
                // 一歩ごとに線を引くラインを引く
                System.Windows.Shapes.Line strideLine = new System.Windows.Shapes.Line();

                // 一歩ごとのラインの座標を指定
                strideLine.X1 = x_point;
                strideLine.Y1 = 0;
                strideLine.X2 = x_point;
                strideLine.Y2 = canvas.Height;

                // 一歩ごとのラインの色、太さを指定
                strideLine.Stroke = color;
                strideLine.StrokeThickness = 3;
                // WPF dash values are multiples of the stroke thickness, so with thickness 3 this
                // gives 12-pixel dashes and 6-pixel gaps.
                strideLine.StrokeDashArray = new DoubleCollection() { 4, 2 };
                // ZIndex -1 places the line behind shapes left at the default 0.
                System.Windows.Controls.Panel.SetZIndex(strideLine, -1);

                //キャンパスに線を引く
                canvas.Children.Add(strideLine);
            }
        }

        #region 左右足の描写
        /// <summary>
        /// Draws the right hip, knee, ankle and foot chain of the given body on canvas_walk_right
        /// as a side view: depth (Z) across, height (Y) up, X unused. Returns the ankle's canvas X
        /// for label placement, even when a bone was skipped for lying off the canvas. A missing
        /// joint key makes the dictionary indexer throw.
        /// </summary>
        private float Paint_rightLeg(List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, short activeBody, Microsoft.Kinect.Vector4 floorClipPlane,
            int relative_w, int relative_h, double lowestY, double floorLineHeight, Brush brush_boneStick, Brush brush_bonePoint, int boneThickness, int z_index = 0)
        {
            CameraSpacePoint fore1 = listOfjoints[activeBody][JointType.HipRight].Position;
            Vector3 legP1 = new Vector3(fore1.X, fore1.Y, fore1.Z);
            CameraSpacePoint fore2 = listOfjoints[activeBody][JointType.KneeRight].Position;
            Vector3 legP2 = new Vector3(fore2.X, fore2.Y, fore2.Z);
            CameraSpacePoint fore3 = listOfjoints[activeBody][JointType.AnkleRight].Position;
            Vector3 legP3 = new Vector3(fore3.X, fore3.Y, fore3.Z);
            CameraSpacePoint fore4 = listOfjoints[activeBody][JointType.FootRight].Position;
            Vector3 legP4 = new Vector3(fore4.X, fore4.Y, fore4.Z);

            //カメラ位置製補正
            if (MainWindow.Special_CameraAngle_Correct)
            {
                // Special_FloorPlane wins when its flag is set; otherwise CameraAngle_Correct uses
                // the frame's floor plane; with neither flag the raw camera coordinates are drawn.
                legP1 = _3D_geometric.AngleCorrect_Floor(legP1, MainWindow.Special_FloorPlane);
                legP2 = _3D_geometric.AngleCorrect_Floor(legP2, MainWindow.Special_FloorPlane);
                legP3 = _3D_geometric.AngleCorrect_Floor(legP3, MainWindow.Special_FloorPlane);
                legP4 = _3D_geometric.AngleCorrect_Floor(legP4, MainWindow.Special_FloorPlane);
            }
            else if (MainWindow.CameraAngle_Correct)
            {
                legP1 = _3D_geometric.AngleCorrect_Floor(legP1, floorClipPlane);
                legP2 = _3D_geometric.AngleCorrect_Floor(legP2, floorClipPlane);
                legP3 = _3D_geometric.AngleCorrect_Floor(legP3, floorClipPlane);
                legP4 = _3D_geometric.AngleCorrect_Floor(legP4, floorClipPlane);
            }
            float return_val = 0;
            // Canvas size is read and shapes added on the UI thread; return_val is assigned inside
            // and is ready once Invoke returns.
            this.Dispatcher.Invoke(new Action(() =>
            {
                //骨格描写位置を取得
                Vector2 rightLeg1_canvasPoint = _3DToCanvas(new Vector2(legP1.Z * 1000, legP1.Y * 1000),
                                                        canvas_walk_right.Width, canvas_walk_right.Height, relative_w, relative_h,
                                                        lowestY * 1000, floorLineHeight);
                Vector2 rightLeg2_canvasPoint = _3DToCanvas(new Vector2(legP2.Z * 1000, legP2.Y * 1000),
                                                        canvas_walk_right.Width, canvas_walk_right.Height, relative_w, relative_h,
                                                        lowestY * 1000, floorLineHeight);
                Vector2 rightLeg3_canvasPoint = _3DToCanvas(new Vector2(legP3.Z * 1000, legP3.Y * 1000),
                                                        canvas_walk_right.Width, canvas_walk_right.Height, relative_w, relative_h,
                                                        lowestY * 1000, floorLineHeight);
                Vector2 rightLeg4_canvasPoint = _3DToCanvas(new Vector2(legP4.Z * 1000, legP4.Y * 1000),
                                                        canvas_walk_right.Width, canvas_walk_right.Height, relative_w, relative_h,
                                                        lowestY * 1000, floorLineHeight);

                //骨格を描画
                PaintBoneInCanvas(rightLeg1_canvasPoint, rightLeg2_canvasPoint, canvas_walk_right, brush_boneStick, brush_bonePoint, boneThickness, z_index);
                PaintBoneInCanvas(rightLeg2_canvasPoint, rightLeg3_canvasPoint, canvas_walk_right, brush_boneStick, brush_bonePoint, boneThickness, z_index);
                PaintBoneInCanvas(rightLeg3_canvasPoint, rightLeg4_canvasPoint, canvas_walk_right, brush_boneStick, brush_bonePoint, boneThickness, z_index);

                return_val = rightLeg3_canvasPoint.X;
            }));
            return return_val;
        }

        /// <summary>
        /// Same as Paint_rightLeg, using the left joints and canvas_walk_left.
        /// </summary>
        private float Paint_leftLeg(List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, short activeBody, Microsoft.Kinect.Vector4 floorClipPlane,
            int relative_w, int relative_h, double lowestY, double floorLineHeight, Brush brush_boneStick, Brush brush_bonePoint, int boneThickness, int z_index = 0)
        {
            CameraSpacePoint fore1 = listOfjoints[activeBody][JointType.HipLeft].Position;
            Vector3 legP1 = new Vector3(fore1.X, fore1.Y, fore1.Z);
            CameraSpacePoint fore2 = listOfjoints[activeBody][JointType.KneeLeft].Position;
            Vector3 legP2 = new Vector3(fore2.X, fore2.Y, fore2.Z);
            CameraSpacePoint fore3 = listOfjoints[activeBody][JointType.AnkleLeft].Position;
            Vector3 legP3 = new Vector3(fore3.X, fore3.Y, fore3.Z);
            CameraSpacePoint fore4 = listOfjoints[activeBody][JointType.FootLeft].Position;
            Vector3 legP4 = new Vector3(fore4.X, fore4.Y, fore4.Z);

            //カメラ位置製補正
            if (MainWindow.Special_CameraAngle_Correct)
            {
                legP1 = _3D_geometric.AngleCorrect_Floor(legP1, MainWindow.Special_FloorPlane);
                legP2 = _3D_geometric.AngleCorrect_Floor(legP2, MainWindow.Special_FloorPlane);
                legP3 = _3D_geometric.AngleCorrect_Floor(legP3, MainWindow.Special_FloorPlane);                
                legP4 = _3D_geometric.AngleCorrect_Floor(legP4, MainWindow.Special_FloorPlane);
            }
            else if (MainWindow.CameraAngle_Correct)
            {
                legP1 = _3D_geometric.AngleCorrect_Floor(legP1, floorClipPlane);
                legP2 = _3D_geometric.AngleCorrect_Floor(legP2, floorClipPlane);
                legP3 = _3D_geometric.AngleCorrect_Floor(legP3, floorClipPlane);
                legP4 = _3D_geometric.AngleCorrect_Floor(legP4, floorClipPlane);
            }
            float return_val = 0;
            this.Dispatcher.Invoke(new Action(() =>
            {
                //骨格描写位置を取得
                Vector2 leftLeg1_canvasPoint = _3DToCanvas(new Vector2(legP1.Z * 1000, legP1.Y * 1000),
                                                        canvas_walk_left.Width, canvas_walk_left.Height, relative_w, relative_h,
                                                        lowestY * 1000, floorLineHeight);
                Vector2 leftLeg2_canvasPoint = _3DToCanvas(new Vector2(legP2.Z * 1000, legP2.Y * 1000),
                                                        canvas_walk_left.Width, canvas_walk_left.Height, relative_w, relative_h,
                                                        lowestY * 1000, floorLineHeight);
                Vector2 leftLeg3_canvasPoint = _3DToCanvas(new Vector2(legP3.Z * 1000, legP3.Y * 1000),
                                                        canvas_walk_left.Width, canvas_walk_left.Height, relative_w, relative_h,
                                                        lowestY * 1000, floorLineHeight);
                Vector2 leftLeg4_canvasPoint = _3DToCanvas(new Vector2(legP4.Z * 1000, legP4.Y * 1000),
                                                        canvas_walk_left.Width, canvas_walk_left.Height, relative_w, relative_h,
                                                        lowestY * 1000, floorLineHeight);

                //骨格を描画
                PaintBoneInCanvas(leftLeg1_canvasPoint, leftLeg2_canvasPoint, canvas_walk_left, brush_boneStick, brush_bonePoint, boneThickness, z_index);
                PaintBoneInCanvas(leftLeg2_canvasPoint, leftLeg3_canvasPoint, canvas_walk_left, brush_boneStick, brush_bonePoint, boneThickness, z_index);
                PaintBoneInCanvas(leftLeg3_canvasPoint, leftLeg4_canvasPoint, canvas_walk_left, brush_boneStick, brush_bonePoint, boneThickness, z_index);

                return_val = leftLeg3_canvasPoint.X;
            }));
            return return_val;
        }
        #endregion

    }
}
