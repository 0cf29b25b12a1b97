/*
 * Implements an upper-limb measurement window. For a recorded clip it scans the analysed body
 * frames, finds how far each hand rose above the head, and selects the frame of the higher peak
 * along with the clip's start and end times. The constructor saves the main window's four
 * guide-line settings and overrides them, and Window_Closing restores them, so the two must stay
 * paired. In live mode (typeScreen 0) it reconfigures the toolbar instead of analysing, and undoes
 * that on close. Paint and UpdateInfo share the _updateInfo flag, so the update right after a
 * paint is skipped once.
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
    /// ADL運動機能計測_EN_上肢.xaml の相互作用ロジック
    /// </summary>
    public partial class ADL運動機能計測_上肢 : Window,MeasureControlExtend
    {
        /// <summary>
        /// Screen slot. Window_Closing treats 0 as the live control and 1 and 2 as the two playback
        /// controls; only 0 changes the toolbar and only a non-zero value runs the analysis.
        /// </summary>
        private byte _typeScreen;
        /// <summary>
        /// Copies of the main window's guide-line settings taken in the constructor and written
        /// back in Window_Closing.
        /// </summary>
        float _alpha_guide_lines;
        float _width_guide_lines;
        int _num_guide_lines;
        bool _grid2DOnOff;


        /// <summary>
        /// Reset sets this back to true; WriteInfo_Thread clears it on a worker thread.
        /// </summary>
        bool _initial = true;
        /// <summary>
        /// True means the next UpdateInfo call writes info; Paint clears it so that call is skipped
        /// once and the flag turns true again.
        /// </summary>
        bool _updateInfo = true;
        public MeasureControlType MeasureType {get; private set;}
        public bool IsMovable { get; set; }
        public bool IsAnalized { get; private set; } = false;
        public string WindowsTitle { get; set; } = "";
        public long SelectedFrame { get; private set; } = -1;
        public TimeSpan StartTime { get; private set; }
        public TimeSpan EndTime { get; private set; }
        /// <summary>
        /// Peaks of hand height minus head height, both scaled by 10; starting at -50000 lets the
        /// first tracked frame replace them even when the hands are below the head.
        /// </summary>
        public double MaxDistY_R { get; private set; } = -50000;
        public double MaxDistY_L { get; private set; } = -50000;
        /// <summary>
        /// Frame numbers of those peaks; -1 until the analysis callback has run.
        /// </summary>
        public long MaxDistY_R_Frame { get; private set; } = -1;

        public long MaxDistY_L_Frame { get; private set; } = -1;
        public bool IsBodyTracked { get; private set; } = false;

        private DispatcherTimer _automaticStop_Timer = null;
        public ADL運動機能計測_上肢(byte typeScreen)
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
                    true, //bool crop_onoff,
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
                    false, //bool mokuteki_onoff,
                    false, //bool stick_onoff,
                    false, //bool select_angle_line_onoff,
                    1,//int left //ツールバー位置
                    2,//int top //ツールバー位置
                    true//bool setting_hight_onoff
                );
                WorkSpace.NotShow_ToolPanel = true;
            }

            // Playback slots are analysed at once, so IsAnalized and the result properties are
            // already set when the constructor returns; live mode leaves them at their defaults.
            if (typeScreen != 0)
                Analize();
        }

        #region 計測ウインドウ

        /// <summary>
        /// Starts a new thread whose only work is clearing _initial the first time it runs after
        /// construction or Reset.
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
            // Generic_AnalyzeBody calls this lambda with a body's spheres and its frame number,
            // and hands back the start frame and the start and end times through the out
            // parameters.
            MeasureHelper.Generic_AnalyzeBody(_typeScreen, (SpheresList sphereList, long numFrame) =>
            {
                IsBodyTracked = true;
                // Every position is multiplied by 10 before comparing; only the Y components are
                // used below.
                Vector3 headSphere = sphereList.GetPositionSphere((int)SpheresList.JointType.Head) * 10;

                Vector3 rHand = sphereList.GetPositionSphere((int)SpheresList.JointType.HandRight) * 10;

                Vector3 lHand = sphereList.GetPositionSphere((int)SpheresList.JointType.HandLeft) * 10;

                // Positive when the hand is above the head: head Y 150 and right hand Y 170 give
                // maxRY 20, which replaces MaxDistY_R if it is larger.
                float maxRY = rHand.Y - headSphere.Y;
                float maxLY = lHand.Y - headSphere.Y;
                // Strict comparison keeps the earliest frame when a later frame only reaches the
                // same height.
                if (MaxDistY_R < maxRY)
                {
                    MaxDistY_R = maxRY;
                    MaxDistY_R_Frame = numFrame;
                }
                if (MaxDistY_L < maxLY)
                {
                    MaxDistY_L = maxLY;
                    MaxDistY_L_Frame = numFrame;
                }
            }, out long startFrame, out _, out TimeSpan start, out TimeSpan end);

            // トラッキングしていない時は最初のフレーム
            if (!IsBodyTracked)
            {
                SelectedFrame = startFrame;
            }
            else
                SelectedFrame = MaxDistY_R > MaxDistY_L ? MaxDistY_R_Frame : MaxDistY_L_Frame;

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
        /// Writes info unless Paint has just run; in that case it only re-arms the flag for the
        /// next call.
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
            // Paint writes info itself and clears the flag, so the following UpdateInfo does not
            // write again.
            WriteInfo_Thread();
            _updateInfo = false;
        }
        public void _2D_Paint(DrawingContext dc,List<Point> _2DPointsInfo, bool crop, bool kagami)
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
        /// Does nothing when no timer is held; otherwise it stops the timer and drops the
        /// reference, so a second call is harmless.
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
            // Runs on the main window's dispatcher. Setting Topmost true then false brings the
            // main window to the front without leaving it always on top, and focus then moves to
            // it.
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
            // Only live mode changed the toolbar and hid the tool panel, so only live mode
            // restores them.
            if (_typeScreen == 0)
            {
                MeasureHelper.Restore_ToolBarSetting();
                WorkSpace.NotShow_ToolPanel = false;
            }


            MainWindow.alpha_guide_lines = _alpha_guide_lines;
            MainWindow.num_guide_lines = _num_guide_lines;
            MainWindow.width_guide_lines = _width_guide_lines;
            MainWindow.Grid2DOnOff = _grid2DOnOff;

            // Clears the helper's reference for this window's slot, so the helper no longer points
            // at the closing window.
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
