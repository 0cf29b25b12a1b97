/*
 * Implements a forward-reach measurement window. For a recorded clip it takes each hand's depth in
 * the first analysed frame as a baseline, tracks how far each hand later moved toward smaller Z,
 * and follows the trunk's Euler angles at the shoulder-centre joint. SelectedFrame becomes the
 * frame with the largest sagittal angle, or the clip's end frame when no body was seen or that
 * angle never rose above zero. Guide-line settings are saved and overridden in the constructor and
 * restored in Window_Closing. Live mode (typeScreen 0) reconfigures the toolbar instead of
 * analysing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using OpenTK;


namespace DRABEVEL.Measure.運動機能計測
{
    /// <summary>
    /// ADL運動機能計測_前方リーチ.xaml の相互作用ロジック
    /// </summary>
    public partial class ADL運動機能計測_前方リーチ : Window,MeasureControlExtend
    {
        /// <summary>
        /// Screen slot. Window_Closing treats 0 as live and 1 and 2 as the playback controls; only
        /// non-zero slots are analysed.
        /// </summary>
        private byte _typeScreen;
        /// <summary>
        /// Main-window guide-line settings saved by the constructor and written back in
        /// Window_Closing.
        /// </summary>
        float _alpha_guide_lines;
        float _width_guide_lines;
        int _num_guide_lines;
        bool _grid2DOnOff;

        bool _initial = true;
        bool _updateInfo = true;
        public MeasureControlType MeasureType {get; private set;}
        public bool IsMovable { get; set; }
        public bool IsAnalized { get; private set; } = false;
        public string WindowsTitle { get; set; } = "";
        public long SelectedFrame { get; private set; } = -1;
        /// <summary>
        /// Frames of each hand's largest reach; they stay -1 if a hand never moves past its
        /// baseline.
        /// </summary>
        public long MaxReachZ_R_Frame { get; private set; } = -1;
        public long MaxReachZ_L_Frame { get; private set; } = -1;
        public TimeSpan StartTime { get; private set; }
        public TimeSpan EndTime { get; private set; }
        /// <summary>
        /// Largest reach per hand. Starting at 0 means only movement toward smaller Z than the
        /// baseline is recorded.
        /// </summary>
        public double MaxReachZ_R { get; private set; } = 0;
        public double MaxReachZ_L { get; private set; } = 0;
        /// <summary>
        /// Baseline hand depths taken from the first frame the analysis callback sees, scaled by 10
        /// like the later positions.
        /// </summary>
        private double _init_Z_R;
        private double _init_Z_L;
        /// <summary>
        /// Front angle with the largest magnitude; it is compared by absolute value but stored with
        /// its sign.
        /// </summary>
        public double AbsMaxFrontAngle { get; private set; } = 0;
        /// <summary>
        /// Largest signed sagittal angle; the frame where it rises becomes SelectedFrame.
        /// </summary>
        public double MaxSagittalAngle { get; private set; } = 0;

        public bool IsBodyTracked { get; private set; } = false;

        private DispatcherTimer _automaticStop_Timer = null;
        public ADL運動機能計測_前方リーチ(byte typeScreen)
        {
            InitializeComponent();

            _typeScreen = typeScreen;

            _alpha_guide_lines = MainWindow.alpha_guide_lines;
            _num_guide_lines = MainWindow.num_guide_lines;
            _width_guide_lines = MainWindow.width_guide_lines;
            _grid2DOnOff = MainWindow.Grid2DOnOff;

            MainWindow.alpha_guide_lines = 0.5f;
            MainWindow.num_guide_lines = 21;
            MainWindow.width_guide_lines = 1;
            MainWindow.Grid2DOnOff = true;

            if (typeScreen == 0)
            {
                // typeScreen==0ではBodyが認識されていないので、描画が行われずBodyが認識されないので待つ
                MeasureHelper.Change_ToolBarSetting(
                    false,//bool segment1_onoff,
                    true,//bool crop_onoff,
                    false,//bool ゴーグル_onoff,
                    false,//bool speed_onoff,
                    true,//bool go_frame_onoff,
                    true,//bool align_onoff,
                    false,//bool zoom_onoff,
                    false,//bool ズーム回転_onoff,
                    false,//bool shaseki_onoff,
                    false,//bool rec_onoff,
                    true,//bool asi_terasu_onoff,
                    false,//bool mode2D_onoff,
                    false,//bool mokuteki_onoff,
                   false,//bool stick_onoff,
                    false,//bool select_angle_line_onoff,
                    1,//int left //ツールバー位置
                    2,//int top //ツールバー位置
                    true//bool setting_hight_onoff
                );
                WorkSpace.NotShow_ToolPanel = true;
            }

            // Playback slots are analysed at once, so the results are set when the constructor
            // returns.
            if (typeScreen != 0)
                Analize();
        }

        #region 計測ウインドウ

        /// <summary>
        /// Starts a thread whose only work is clearing _initial after construction or Reset.
        /// </summary>
        void WriteInfo_Thread()
        {
            Thread thread = new Thread(() =>
            {
                if (_initial)
                    _initial = false;
            });
            thread.Start();
        }
        #endregion


        #region 解析
        void Analize()
        {
            // Called by Generic_AnalyzeBody with a body's spheres and frame number; the end frame
            // and the start and end times come back through the out parameters.
            MeasureHelper.Generic_AnalyzeBody(_typeScreen, (SpheresList sphereList, long numFrame) =>
            {
                Vector3 rHand = sphereList.GetPositionSphere((int)SpheresList.JointType.HandRight) * 10;

                Vector3 lHand = sphereList.GetPositionSphere((int)SpheresList.JointType.HandLeft) * 10;

                // IsBodyTracked is still false only on the first callback, so the baseline is
                // captured once and never moved afterwards.
                if (!IsBodyTracked)
                {
                    _init_Z_L = lHand.Z;
                    _init_Z_R = rHand.Z;
                }
                IsBodyTracked = true;


                // Reach is baseline minus current depth: a baseline of 200 and a current depth of
                // 150 give 50, while a hand moving to 230 gives -30 and is ignored.
                double maxRZ = _init_Z_R - rHand.Z;
                if (MaxReachZ_R < maxRZ)
                {
                    MaxReachZ_R = maxRZ;
                    MaxReachZ_R_Frame = numFrame;
                }

                double maxLZ = _init_Z_L - lHand.Z;
                if (MaxReachZ_L < maxLZ)
                {
                    MaxReachZ_L = maxLZ;
                    MaxReachZ_L_Frame = numFrame;
                }

                bool front = true;
                bool side = false;
                bool rotation = false;

                // Trunk angles at SpineShoulder with only the front flag set among front, side and
                // rotation; indices 0 and 1 are read below.
                double[] reachAngle = sphereList.GetEulerAngle3(
                    0, (int)SpheresList.JointType.SpineShoulder, 0, 0, 0, 0, true, true, true, front, side, rotation, false, rotation, null, null, null, false, false, false);

                // Keeps the sign of the biggest tilt: -12 replaces 8 because 12 > 8, and then
                // stays -12.
                if (Math.Abs(AbsMaxFrontAngle) < Math.Abs(reachAngle[0]))
                    AbsMaxFrontAngle = reachAngle[0];

                // Signed comparison, so a sagittal angle that stays at or below zero never moves
                // SelectedFrame.
                if (MaxSagittalAngle < reachAngle[1])
                {
                    MaxSagittalAngle = reachAngle[1];
                    SelectedFrame = numFrame;
                }
            }, out _, out long endFrame, out TimeSpan start, out TimeSpan end);


            // Falls back to the clip's end frame, not its start frame, when nothing was tracked or
            // the sagittal angle never went above 0.
            if (!IsBodyTracked || MaxSagittalAngle == 0)
            {
                SelectedFrame = endFrame;
            }

            StartTime = start;
            EndTime = end;

            IsAnalized = true;
        }
        #endregion

        public void ForceUpdateFlag()
        {
            _updateInfo = true;
        }

        #region 更新
        /// <summary>
        /// Writes info unless Paint has just run, in which case it only re-arms _updateInfo.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (_updateInfo)
            {
                WriteInfo_Thread();
            }
            else
                _updateInfo = true;
        }

        //MeasureControlがAddMeasureをManiWindowで行うときに、MeasureControl間で引数の統一を図るためのMethod.
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            // Paint writes info and clears the flag so the next UpdateInfo skips its write once.
            WriteInfo_Thread();
            _updateInfo = false;
        }
        public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }
        #endregion

        public void Reset()
        {
            _initial = true;
        }

        public void RecordMaxScore(string path)
        {
        }

        /// <summary>
        /// No-op without a timer; otherwise it stops the timer and clears the reference so a
        /// repeated call is harmless.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (_automaticStop_Timer != null)
            {
                _automaticStop_Timer.Stop();
                _automaticStop_Timer = null;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings the main window to the front on its dispatcher: Topmost is set true and back
            // to false, so the window ends up focused but not always on top.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }
            ));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only the live slot changed the toolbar and hid the tool panel, so only it restores
            // them.
            if (_typeScreen == 0)
            {
                MeasureHelper.Restore_ToolBarSetting();
                WorkSpace.NotShow_ToolPanel = false;
            }

            MainWindow.alpha_guide_lines = _alpha_guide_lines;
            MainWindow.num_guide_lines = _num_guide_lines;
            MainWindow.width_guide_lines = _width_guide_lines;
            MainWindow.Grid2DOnOff = _grid2DOnOff;

            // Drops the helper's reference to this window for its slot.
            switch (_typeScreen)
            {
                case 0:
                    MeasureHelper.measureControlLive = null;
                    break;
                case 1:
                    MeasureHelper.measureControlPlay1 = null;
                    break;
                case 2:
                    MeasureHelper.measureControlPlay2 = null;
                    break;
            }

            WorkSpace.liveComment = "";
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }
            ));
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
                DragMove();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(_typeScreen);
        }
    }
}
