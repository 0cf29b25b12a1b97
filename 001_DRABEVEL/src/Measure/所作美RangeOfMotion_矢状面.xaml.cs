/*
 * A WPF measurement window that plugs into the MeasureControl interface and behaves according to
 * the capture source it was opened for (none, live, or one of two playback files). The constructor
 * stores the title and source, and builds a window caption from them. During measurement, Paint
 * and UpdateInfo share the updateInfo flag, and _2D_Paint draws a yellow dashed vertical guide
 * line for every source except live. RecordMaxScore writes a score CSV header and loads one body
 * frame through GetJointValues. Closing the window clears the MeasureHelper slot for its source so
 * that a new window can take its place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Collections.Concurrent;
using System.IO;
using System.Windows.Threading;
using Microsoft.Kinect;



namespace DRABEVEL.Measure
{
    /// <summary>
    /// 所作美RangeOfMotion_矢状面.xaml の相互作用ロジック
    /// </summary>
    public partial class 所作美RangeOfMotion_矢状面 : Window, MeasureControl
    {
        #region Declares

        //存在フラグ(true:存在,false:破棄)
        private bool updateInfo = true;

        //計測コントロールの種類
        private MeasureControlType measureType;

        //計測コントロールの種類の取得
        public MeasureControlType MeasureType
        {
            get { return measureType; }
        }

        //移動フラグ(true:移動可,false:移動不可)
        public bool IsMovable{get;set;}
        /// <summary>
        /// Holds one of the CaptureDevice constants. The constructor, _2D_Paint and Window_Closed
        /// switch on it, and GetJointValues passes it to KinectDrive.CalculateBodyID.
        /// </summary>
        byte typeScreen;
        private string title;
        private string windowsTitle;


        #endregion    //ローカル変数定義


        #region Constructors
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public 所作美RangeOfMotion_矢状面(string title,byte typeScreen)
        {
            InitializeComponent();
            this.title = title;
            this.typeScreen = typeScreen;


            // Only the live and playback sources set a caption. For noCapture, or for any value
            // not listed, windowsTitle stays null.
            switch (typeScreen)
            {
                case CaptureDevice.noCapture:

                    break;

                case CaptureDevice.live:
                    windowsTitle = "LIVE " + title;

                    break;

                case CaptureDevice.play1:
                    windowsTitle = WorkSpace.playFileName1 + " " + title;

                    break;

                case CaptureDevice.play2:
                    windowsTitle = WorkSpace.playFileName2 + " " + title;

                    break;
            }
        }
        #endregion    //コンストラクタ


        #region Private Methods
        /// <summary>
        /// クローズボタンイベントハンドラ
        /// </summary>
        /// <param name="sender">発行元オブジェクト</param>
        /// <param name="e">MouseEvent引数</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// ウインドウ左ボタン押下イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove runs only while the left button is held, which is why it sits in this
            // handler. When IsMovable is false, the press is ignored.
            if (true == this.IsMovable)
                this.DragMove();    //ドラッグ移動
        }
        #endregion    //プライベートメソッド

        #region MeasureControl Members

        /// <summary>
        /// ボリューム点灯制御メソッド
        /// </summary>
        public void ForceUpdateFlag()
        {
            // Re-arms the flag so that the next UpdateInfo call writes its info even if Paint has
            // just cleared it.
            updateInfo = true;
        }
        /// <summary>
        /// ボリューム点灯制御メソッド
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            // Paint sets updateInfo to false, so the first UpdateInfo after a Paint skips writing
            // and only restores the flag. The call after that writes again, unless another Paint
            // comes in between.
            if (updateInfo != false)
            {
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }


        /// <summary>
        /// KINECT点灯制御メソッド
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            //計測フラグをfalseに設定
            updateInfo = false;
        }
        // 文字列を書き込むスレッド
        void WriteInfo_Thread()
        {

        }

        /// <summary>
        /// 2D点灯制御メソッド
        /// </summary>
        /// <param name="dc">2DPointsインスタンス</param>
        /// <param name="_2DPointsInfo">描画を行う座標点</param>
        public void _2D_Paint(DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {



            try
            {
                // A live source returns before anything is drawn. noCapture, play1, play2 and any
                // other value all go on to draw the line.
                switch (typeScreen)
                {
                    case CaptureDevice.noCapture:
                        break;

                    case CaptureDevice.live:
                        return;
                    case CaptureDevice.play1:
                        break;
                    case CaptureDevice.play2:
                        break;
                }



                float thickness = 5;

                // Cropped frames are shifted left by 250 before mirroring. For example, with crop
                // on and a point at X=800, the shifted X is 550.
                float offset_x = crop ? 250 : 0;

                // With kagami the shifted X is used as it is. Otherwise it is flipped as 1500
                // minus the shifted X, so the X=800 example gives 550 with kagami and 950 without
                // it.
                float p0_x = kagami ? (float)_2DPointsInfo[15].X - offset_x : (1500f - ((float)_2DPointsInfo[15].X - offset_x));
                // The line starts 20 units above point 3 and runs straight down (same X) to the
                // height of point 15. A list with fewer than 16 points throws here, and the catch
                // below logs it.
                float p0_y = (float)_2DPointsInfo[3].Y - 20;


                float p1_y = (float)_2DPointsInfo[15].Y;

                System.Windows.Media.Pen myPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Yellow, thickness * 1);
                myPen.DashStyle = DashStyles.Dash;


                dc.DrawLine(myPen, new Point(p0_x, p0_y), new Point(p0_x, p1_y));

            }
            catch (Exception e)
            {
                // Drawing errors are only logged at Debug level, so a bad frame skips the guide
                // line without stopping the caller's render.
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        #endregion  //プライベートメソッド

        #region "Handlers"
        /// <summary>
        /// ウインドウClosedイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears only the MeasureHelper reference that matches this window's source. For
            // noCapture no slot is touched.
            switch (typeScreen)
            {
                case CaptureDevice.noCapture:

                    break;

                case CaptureDevice.live:
                    MeasureHelper.measureControlLive = null;
                    break;
                case CaptureDevice.play1:
                    MeasureHelper.measureControlPlay1 = null;
                    break;

                case CaptureDevice.play2:
                    MeasureHelper.measureControlPlay2 = null;
                    break;
            }


            // The shared live comment is cleared whenever a window of this type closes, whatever
            // its source.
            WorkSpace.liveComment = "";
        }
        #endregion  // end of "Handlers"




        #region 測定中のみ必要（それを継承しているクラスでは、測定中のみ使われるもの）


        /// <summary>
        ///ウィンドウの大きさ、計測するジョイントで色を指定、初期化
        /// </summary>
        public void Reset()
        {}


        /// <summary>
        /// 計測した最大スコアをCSVファイルで記録
        /// </summary>
        /// <param name="path">データファイルへのパス(初期化に使用)</param>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;
            try
            {
                // The score file goes into the given folder and is named after the window title
                // plus "_score.csv".
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");

                CsvRow header = new CsvRow();

                // TryFindResource returns null for a missing key, so the ToString call would
                // throw. The catch logs that, and the finally block still closes the writer.
                header.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_0Point").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_100Point").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString()); 
                writer.WriteRow(header);

                // Reads the recorded body frame stored under the same folder.
                SpheresList spheres = GetJointValues(path);
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // The writer is closed in finally so the file handle is released even when a
                // header lookup or the frame read fails.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }


        private SpheresList GetJointValues(string path)
        {

            // The result list is created as a Bone-type SpheresList. It is returned even if both
            // try blocks fail, in which case it holds no frame data.
            SpheresList resultSphersList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            long relativeTime = 0;                                         //再生開始からの経過時間
            long absoluteTime = 0;                                         //ファイル記録開始からの経過時間
            TimeSpan TimeStamp = TimeSpan.Zero;                            //kinectの時間
            Vector4 Floor = new Vector4();                                   //床の方程式　※床取れないやつには乗って無い
            ushort Floor_Clipped_Edges_ = 0;                               //ｷﾘﾝﾄ情報　2013年に無くなりました・・・



            // リストに入った骨情報
            List<IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint>> newTrackedJointsList = new List<IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint>>();
            //リストに入った左手の指示状態
            List<Microsoft.Kinect.HandState> newLeftHandStateList = new List<HandState>();
            //リストに入った右手の指示状態
            List<Microsoft.Kinect.HandState> newRightHandStateList = new List<HandState>();
            //リストに入った骨のローテート情報
            List<IReadOnlyDictionary<JointType, JointOrientation>> newTrackedJointsOrientationList = new List<IReadOnlyDictionary<JointType, JointOrientation>>();


            FileStream playFileStream = null;
            try
            {
                // Starts at 3 and is passed by ref to the open and read calls, which may replace
                // it with the version found in the file.
                byte fileVersion = 3;

                List<long> keyFranePos_List = new List<long>();
                // Takes the 21 characters that follow the last backslash of the path as part of
                // the .kb file name. A shorter final segment makes Substring throw, and the catch
                // below logs it.
                string fileName = System.IO.Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");

                // The returned frame number is used as an index into the key-frame position list.
                // The stream is then moved to that offset before a single frame is read.
                long frameNumber = BodyFile.PlayFileGeneric_Open(fileName, ref playFileStream, ref keyFranePos_List, ref fileVersion);
                playFileStream.Seek(keyFranePos_List[(int)frameNumber], System.IO.SeekOrigin.Begin);
                BodyFile.PlayFileGeneric_GetFrame(fileVersion, playFileStream, ref relativeTime, ref absoluteTime, ref TimeStamp, ref Floor, ref Floor_Clipped_Edges_, newTrackedJointsList, newLeftHandStateList, newRightHandStateList, newTrackedJointsOrientationList);


            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // The stream is closed here, before the frame is processed, because all frame data
                // has already been copied into the local lists.
                if (playFileStream != null) playFileStream.Close();
            }

            // This block runs even when the file read failed. In that case the joint and
            // hand-state lists are still empty.
            try
            {
                // BodyID計算
                short BodyIndex = 0;    // 左右で実体が違う

                // The body to use is chosen from the tracked joints according to the capture
                // source.
                BodyIndex = KinectDrive.CalculateBodyID(this.typeScreen, newTrackedJointsList);


                // Fills resultSphersList by ref from the floor plane, joints and hand states of
                // the chosen body.
                MeasureHelper.Charge_NewJointsValues(ref resultSphersList, Floor, newTrackedJointsList, newLeftHandStateList, newRightHandStateList, BodyIndex);
            }
            catch (Exception e1)
            {
                LogOut.WriteLine(e1.Message + System.Environment.NewLine + e1.StackTrace, LogOut.LogLevel.Debug);
            }


            return resultSphersList;
        }
        #endregion

        #region 測定中には、使われないもの


        /// <summary>
        /// メインウィンドに復帰
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Invoke runs synchronously on the main window's dispatcher, so focus is back on the
            // main window before this handler returns.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
               delegate()
               {
                   // メインウィンドにFocusを戻す
                   MainWindow.myMainWindows.Activate();
                   // Setting Topmost to true and then false brings the main window to the front of
                   // the z-order and then returns it to normal stacking.
                   MainWindow.myMainWindows.Topmost = true;
                   MainWindow.myMainWindows.Topmost = false;
                   MainWindow.myMainWindows.Focus();

               }
           ));
        }

        /// <summary>
        /// メインウィンドに復帰
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Does the same as the Loaded handler, so any click released on this window hands
            // focus back to the main window.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    // メインウィンドにFocusを戻す
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();


                }
            ));
        }





        // 追加：　特定時間後にウィンドウをストップする

        private DispatcherTimer automaticStop_Timer = null;


        /// <summary>
        /// 自動停止タイマを取り消す
        /// </summary>
        public void CancelAutoStopTime()
        {

            // タイマ停止
            if (automaticStop_Timer != null)
            {
                // The timer is stopped and the field set to null, so a second call does nothing.
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }
        #endregion  // 不要クラス
    }
}
