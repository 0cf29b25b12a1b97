/*
 * Drives the guide strip of the workspace. It keeps resource keys paired by index with page
 * objects, shows each key's resource string as a selectable item, and navigates the main window to
 * the paired page when an item is picked. Two dispatcher timers run on the UI thread. One blinks
 * the sensor icon once a second while the not-available advice is shown; the other refreshes a
 * frame-rate label about thirty times a second. The page also opens a single Setting window,
 * confirms and carries out course interruption, and gives screen positions for placing other
 * option windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// WorkSpace_Guide.xaml の相互作用ロジック
    /// </summary>
    public partial class WorkSpace_Guide : Page
    {
        /// <summary>
        /// Set to the most recently constructed instance in the constructor, so other code can
        /// reach this page without holding a reference.
        /// </summary>
        public static WorkSpace_Guide myWorkSpace_Guide;
        /// <summary>
        /// The open Setting window, or null; while it is non-null, btSetting_Click does not open
        /// another one.
        /// </summary>
        public DRABEVEL.Setting mySetting;
        /// <summary>
        /// One-second timer that alternates the sensor icon; it runs only between
        /// KinectAdvice(true) and KinectAdvice(false).
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// 33 ms timer, roughly 30 ticks per second, that refreshes the frame-rate label while
        /// ShowKinectFps(true) is in effect.
        /// </summary>
        private DispatcherTimer _dispatcherTimerFps;

        /// <summary>
        /// Keys and pages are kept in two lists aligned by index: entry i of path_list is shown as
        /// list item i and navigates to page_list[i].
        /// </summary>
        private List<string> path_list = new List<string>();
        private List<object> page_list = new List<object>();

        public WorkSpace_Guide()
        {
            myWorkSpace_Guide = this;

            InitializeComponent();

            MainWindow.ChargeDataBinding(this);

            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(00, 00, 1);

            _dispatcherTimerFps = new DispatcherTimer();
            _dispatcherTimerFps.Interval = new TimeSpan(00, 00, 00, 00, 33);
            _dispatcherTimerFps.Tick += DispatcherTimerFps_Tick;
            // Starts or stops the frame-rate timer from the current MainWindow setting, so the
            // label matches that setting from the start.
            ShowKinectFps(MainWindow.IsKinectFpsShow);


            //　起動オプション(setting)がない場合は設定ボタン非表示
            if (!Environment.GetCommandLineArgs().Contains("/setting"))
            {
                btSetting.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void DispatcherTimerFps_Tick(object sender, EventArgs e)
        {
            txt_FPS.Text = "FPS: " + MainWindow.MyKinectDrive.KinectFrameRate.ToString();
            // The label is visible only while the not-available advice image is hidden, so the two
            // never show at the same time.
            txt_FPS.Visibility = img_NotKinectAdvice.Visibility == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Appends a key/page pair. Empty or null keys and null pages are ignored, and duplicates
        /// are kept. Nothing appears on screen until Display is called.
        /// </summary>
        public void Add(string path, object page)
        {
            if (path == "" | path == null | page == null)
                return;
            path_list.Add(path);
            page_list.Add(page);
        }

        /// <summary>
        /// Removes only the first pair whose key matches; an unknown key changes nothing. Call
        /// Display afterwards, or the shown items and the page_list indices no longer line up.
        /// </summary>
        public void Delete(string path)
        {
            for (int i = 0; i < path_list.Count; i++)
            {
                if (path_list[i] == path)
                {
                    path_list.RemoveAt(i);
                    page_list.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Chooses the icon for the next blink tick: true shows KINECT. It is not reset when the
        /// timer restarts, so the alternation carries on from where it stopped.
        /// </summary>
        private bool blickControl = true; 

        public string TitleText
        {
            get
            {
                return txtTitle.Text;
            }
            set
            {
                // Dispatcher.Invoke runs the assignment on the page's UI thread and blocks until
                // it is done, so the setter can be called from other threads.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    txtTitle.Text = value;
                }));
                // The same title is also forwarded to the sub-screen guide text.
                SubScreen_Helper.SetGuideText(value);
            }
        }

        public void Display()
        {
            // Rebuilds the whole list from path_list on each call. Each key is looked up in
            // application resources, where FindResource throws if the key is missing. Each text is
            // wrapped in a Viewbox so it scales to fill its item.
            List<Viewbox> List = new List<Viewbox>();
            for (int i = 0; i < path_list.Count; i++)
            {
                System.Windows.Media.BrushConverter CnvrtBrs = new System.Windows.Media.BrushConverter();
                Viewbox vb = new Viewbox();
                TextBlock tb = new TextBlock();
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                vb.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                vb.Stretch = System.Windows.Media.Stretch.Uniform;
                tb.Text = Application.Current.FindResource(path_list[i]).ToString();
                tb.Background = (System.Windows.Media.Brush)CnvrtBrs.ConvertFrom("#FFD3D2D2");
                vb.Child = tb;
                List.Add(vb);
            }
            // Replacing ItemsSource clears the selection, which raises SelectionChanged with no
            // selected item.
            lstGuide.ItemsSource = List;
        }

        //　床センサー設定ボタンの表示位置を「動作認識センサー対応外」の文字上に変更
        public System.Windows.Point Get_ForcePlateOptions_Position()
        {
            // Uses the screen position of the advice image's top-left corner, moved left by twice
            // the settings button width and down 4 pixels. For example, an image at (800, 50) with
            // a 40-pixel button gives (720, 54).
            System.Windows.Point pos = img_NotKinectAdvice.PointToScreen(new System.Windows.Point(0, 0));
            pos.X = pos.X - btSetting.ActualWidth * 2;
            pos.Y = pos.Y + 4;

            return pos;
        }

        public System.Windows.Point Get_NSA_Options_Position()
        {
            // Screen position of the close-course button's top-left corner, moved 120 pixels to
            // the left.
            System.Windows.Point pos = btCloseCourse.PointToScreen(new System.Windows.Point(0, 0));
            pos.X = pos.X - 120;
            pos.Y = pos.Y;
            return pos;
        }


        private void lstGuide_SelectionChanged(object sender, SelectionChangedEventArgs e)//フレームの読み込み
        {
            // Does nothing if the selection is cleared (SelectedItem null, e.g. when ItemsSource is
            // replaced); the text read here is not used.
            if (lstGuide.SelectedItem == null)
                return;
            string temp = ((TextBlock)((Viewbox)lstGuide.SelectedItem).Child).Text;
            // SelectedIndex is used directly as the page_list index, which holds only while the
            // shown items came from Display over the current lists.
            MainWindow.myMainWindows.NavigationService.Navigate(page_list[lstGuide.SelectedIndex]);
        }

        private void btSetting_Click(object sender, RoutedEventArgs e)
        {
            // Opens at most one Setting window; further clicks do nothing until its close event
            // clears mySetting.
            if (mySetting == null)
            {
                LogOut.WriteLine("設定クリック　－　WorkSpace_Guide.btSetting_Click()", LogOut.LogLevel.Normal);
                mySetting = new DRABEVEL.Setting();
                mySetting.sendCloseEvent += new DRABEVEL.Setting.SendClose(mySetting_sendCloseEvent);
                // Height is the main window height minus two sevenths of it, plus this page's
                // height and 7. For example, a main height of 700 and a page height of 100 give
                // 700 - 200 + 100 + 7 = 607.
                mySetting.Height = MainWindow.myMainWindows.ActualHeight - MainWindow.myMainWindows.ActualHeight / 7 * 2 + this.ActualHeight + 7;
                mySetting.Width = this.ActualWidth / 2;
                // The window is placed just below this page, starting at its horizontal middle,
                // and is half the page width.
                System.Windows.Point sweetPointFG = this.PointToScreen(new System.Windows.Point(0d, 0d));
                mySetting.Top = sweetPointFG.Y + this.ActualHeight;
                mySetting.Left = sweetPointFG.X + this.ActualWidth / 2;
                mySetting.WindowStartupLocation = WindowStartupLocation.Manual;
                mySetting.Owner = MainWindow.myMainWindows;
                mySetting.Show();
            }
        }
        private void mySetting_sendCloseEvent()
        {
            // Clearing the reference lets the next settings click open a new window.
            mySetting = null;
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if(mySetting != null)
            {
                // The settings window is closed when this page unloads, so it does not stay open
                // after the page.
                mySetting.Close();
            }
        }

        public void KinectAdvice(Boolean activate)
        {
            if (activate)
            {
                img_NotKinectAdvice.Visibility = Visibility.Visible;
                try
                { 
                    // Stop followed by Start restarts the interval, so the first blink comes a
                    // full second after each activation.
                    dispatcherTimer.Stop();
                }
                catch (Exception x)
                {
                    LogOut.WriteLine(x.Message + Environment.NewLine + x.StackTrace, LogOut.LogLevel.Debug);
                }
                dispatcherTimer.Start();
            }
            else
            {
                img_NotKinectAdvice.Visibility = Visibility.Hidden;
                // Deactivating hides the advice image; img_kinect keeps whichever icon the last
                // tick set.
                dispatcherTimer.Stop();
            }
        }
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (blickControl)
                {
                    img_kinect.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.KINECT);
                }
                else
                {
                    img_kinect.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.KINECT_NOT_ADVICE);
                }
                
            }
            catch (Exception x)
            {
                LogOut.WriteLine(x.Message + Environment.NewLine + x.StackTrace, LogOut.LogLevel.Debug);
            }
            // Flips even when loading the bitmap failed, so the next tick tries the other image.
            blickControl = !blickControl;
        }

        /// <summary>
        /// コース中断ボタン押下イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btCloseCourse_Click(object sender, RoutedEventArgs e)
        {
            //ダイアログを開く
            AlertDialog alert =
               new AlertDialog(
                   Application.Current.TryFindResource("CloseCouese_ErrorTitle").ToString(),
                   Application.Current.TryFindResource("CloseCouese_ErrorMessage").ToString(),
                   AlertDialog.typeButton.CANCEL_OK, false);

            // ShowDialog blocks until the dialog closes; nothing further happens unless OK was
            // pressed.
            alert.ShowDialog();
            //OKを押された場合
            if (alert.OkPressed)
            {

                // A running repeat is stopped first, then finished with ForceTimeRepeatFinish
                // after the course has been ended below.
                if (WorkSpace_TrainingVideo.IsTrainingRepeat)
                {
                    WorkSpace_TrainingVideo.ForceTimeRepeatStop();
                }

                //コース中断を伝える為のフラグをON
                CourseResult.CourseExecuteHelper.courseExecuteFinalize = true;
                // The finalize flag is already set when either branch runs. A state_view2 of 0
                // ends the recording. Any other value advances the course with argument 0 and
                // re-enables the record control if it exists.
                if (WorkSpace.state_view2 == 0)//　動画トレーニングの場合
                {
                    WorkSpace.workSpace_RecordControl2.FinaliceRecordingCourse();
                }
                else //　記憶ゲームの場合
                {
                    DRABEVEL.CourseResult.CourseExecuteHelper.CourseExecute_Next(0);
                    if (WorkSpace.workSpace_RecordControl2 != null)
                    {
                        WorkSpace.workSpace_RecordControl2.IsEnabled = true;
                    }
                }

                if (WorkSpace_TrainingVideo.IsTrainingRepeat)
                {
                    WorkSpace_TrainingVideo.ForceTimeRepeatFinish();
                }
            }
        }

        /// <summary>
        /// コース中断ボタンの表示状態を設定する
        /// </summary>
        /// <param name="visivility">true:表示する、false:表示しない</param>
        public void btCloseCourse_ChangeVisibility(System.Windows.Visibility visivility)
        {
            // Invoke marshals the change to the UI thread, so callers on other threads can change
            // the button.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.btCloseCourse.Visibility = visivility;

            }));
        }
        /// <summary>
        /// 「やる前に戻る」ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btCourseExecute_BackBeforeExercise_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no record control exists.
            if (WorkSpace.workSpace_RecordControl2 != null)
            {
                WorkSpace.workSpace_RecordControl2.CourseExecute_BackBeforeExercise();
            }
        }

        /// <summary>
        /// Kinect FPS表示設定を変更する
        /// </summary>
        public void ShowKinectFps(bool activate)
        {
            if (activate)
            {
                // The label appears at the first tick, about 33 ms later, and only if the advice
                // image is hidden.
                _dispatcherTimerFps.Start();
            }
            else
            {
                _dispatcherTimerFps.Stop();
                // Stopping also hides the label at once, because no further tick will update it.
                txt_FPS.Visibility = Visibility.Hidden;
            }
        }
    }
}
