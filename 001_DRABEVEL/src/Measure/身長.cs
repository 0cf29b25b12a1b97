/*
 * Shows a live or playback body-height reading in a small window and exports it to CSV. Each Paint
 * call computes the height from the current sphere list and queues it into a sample list. A
 * one-second timer turns the queued samples into an average, which the next update shows as the
 * current value and folds into the running maximum. A worker thread does that bookkeeping and then
 * hands the text back to the UI thread through the Dispatcher. The CSV button replays the body and
 * marker files of a playback screen frame by frame, using a rolling 30-frame average.
 * RecordMaxScore writes only the running maximum.
 */
using DRABEVEL.Component;
using MathNet.Spatial.Euclidean;
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static DRABEVEL.Measure.MeasureHelper;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 身長.xaml の相互作用ロジック
    /// </summary>
    public partial class 身長 : Window, MeasureControl
    {
        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        public bool IsMovable { get; set; }

        /// <summary>
        /// 0 selects the live screen and 1 or 2 selects a playback screen; it picks the title
        /// prefix, which MeasureHelper slot is cleared on close, and which player the CSV export
        /// reads.
        /// </summary>
        private byte typeScreen;
        /// <summary>
        /// Bare measurement title, without the LIVE or file-name prefix; RecordMaxScore uses it to
        /// build the score file name and row label.
        /// </summary>
        private string title;
        private string windowsTitle;
        /// <summary>
        /// Setting this pushes the text into txtTitle through its Dispatcher, so the setter works
        /// from a non-UI thread.
        /// </summary>
        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        () =>
                        {
                            txtTitle.Text = windowsTitle;
                        }
                    ));
            }
        }

        private DispatcherTimer automaticStop_Timer;

        /// <summary>
        /// Runs on the UI thread once a second and turns the samples gathered since the last tick
        /// into height_AverageFilter.
        /// </summary>
        private DispatcherTimer dt_calculateAverage = new DispatcherTimer();

        /// <summary>
        /// Holds one measured quantity. Min starts at 1000 and Max at 0 so that the first
        /// non-negative Now replaces them; Now uses -1 to mean no valid reading.
        /// </summary>
        private class DataInfo
        {
            public double Max = 0;
            public double Min = 1000f;
            public double Now = 0;

            // コンストラクター
            public DataInfo(string name)
            {
                this.name = name;
            }

            private string name = "";
            public string Name
            {
                get { return name; }
            }
        }
        /// <summary>
        /// Only one entry (body height) is ever added, and the display, clipboard and CSV code read
        /// index 0 directly.
        /// </summary>
        private List<DataInfo> listDataInfo = new List<DataInfo>();
        /// <summary>
        /// Set back to true by reset and cleared on the first worker run; no other code reads it.
        /// </summary>
        private bool initial = true;
        /// <summary>
        /// Gates UpdateInfo: when false, the next UpdateInfo call only sets it back to true and
        /// does no measuring.
        /// </summary>
        private bool updateInfo = true;

        /// <summary>
        /// Averaged height in hundredths of the measured unit, shown as cm; -1 means no samples
        /// arrived during the last second.
        /// </summary>
        private double height_AverageFilter = -1;
        /// <summary>
        /// Samples queued by UpdateInfo since the last timer tick; the tick averages and empties
        /// it, and an invalid reading empties it at once.
        /// </summary>
        private List<double> height_AverageFilter_list = new List<double>();


        /// <summary>
        /// コンストラクター
        /// </summary>
        public 身長(string title, byte typeScreen)
        {
            InitializeComponent();

            this.title = title;
            this.typeScreen = typeScreen;

            // Only 0, 1 and 2 set a prefix; any other value leaves the XAML default title text.
            switch (typeScreen)
            {
                case 0:
                    this.txtTitle.Text = "LIVE " + title;
                    // While a course is running, the live window cannot be closed with its own
                    // button.
                    if (CourseResult.CourseExecuteHelper.courseExecuteActive)
                    {
                        this.btnClose.IsEnabled = false;
                    }
                    break;
                case 1:
                    this.txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    this.txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }

            // Caches the composed title so that the CSV file name uses the same text the user
            // sees.
            this.windowsTitle = this.txtTitle.Text;
            this.viewData1.Active = true;
            this.viewData1.Visibility = Visibility.Visible;
            // The display name comes from an application resource, so it follows the active
            // language dictionary.
            listDataInfo.Add(new DataInfo((Application.Current.TryFindResource("MeasureControl_BodyHeight")).ToString()));

            dt_calculateAverage.Interval = new TimeSpan(0, 0, 1);
            dt_calculateAverage.Tick += Dt_calculateAverage_Tick;
            dt_calculateAverage.Start();
        }

        private void Dt_calculateAverage_Tick(object sender, EventArgs e)
        {
            // Example: samples 170 and 172 in one second give sum 342, divided by 2 is 171, plus 1
            // is 172.
            if (height_AverageFilter_list.Count > 0)
            {
                double sum = 0;

                foreach (double hh in height_AverageFilter_list)
                {
                    sum += hh;
                }

                // The mean is taken first and then 1 is added, because division binds tighter than
                // addition.
                height_AverageFilter = sum / height_AverageFilter_list.Count + 1;

                height_AverageFilter_list.Clear();
            }
            else
            {
                // With no samples, -1 makes the next UpdateInfo show the dash instead of an old
                // value.
                height_AverageFilter = -1;
            }
        }


        /// <summary>
        /// アップデート許可フラグ（許可状態に）
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// アップデート処理
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            // A false flag skips one measurement and re-arms, so after Paint leaves it false, the
            // next direct UpdateInfo call does nothing.
            if (updateInfo == false)
            {
                updateInfo = true;
            }
            else
            {
                // A negative result means the height could not be measured from this sphere list.
                float height = MeasureBody.BodyHeight_WithPrecission(sphereList, typeScreen);

                if (height < 0)
                {
                    // Clearing the queue here keeps samples from before the invalid frame out of
                    // the next average.
                    listDataInfo[0].Now = -1;
                    height_AverageFilter_list.Clear();
                    WriteInfo_Thread();
                    return;
                }

                // Scaled by 100 and cast to int, which truncates toward zero; for example, 1.7349
                // becomes 173.
                height_AverageFilter_list.Add((int)(height * 100));
                // Shows the average from the last timer tick, not this sample, so a new reading
                // appears up to one second late and stays -1 until the first tick that has
                // samples.
                listDataInfo[0].Now = height_AverageFilter;
                WriteInfo_Thread();
            }
        }

        /// <summary>
        /// Forces a measurement whatever the flag is, then leaves the flag false so one following
        /// UpdateInfo call is skipped until Paint or ForceUpdateFlag sets it again.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            updateInfo = true;
            UpdateInfo(sphereList);
            updateInfo = false;
        }

        /// <summary>
        /// Empty: this measurement draws nothing on the 2D view.
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }

        /// <summary>
        /// Min and Max are updated off the UI thread, and the text boxes are then written through
        /// this window's Dispatcher because WPF controls belong to the UI thread.
        /// </summary>
        private void WriteInfo_Thread()
        {
            Thread thr = new Thread(() =>
            {
                if (initial)
                {
                    initial = false;
                }

                foreach (DataInfo di in listDataInfo)
                {
                    // Negative Now values are skipped, so "no reading" never lowers Min or raises
                    // Max.
                    if (di.Now >= 0)
                    {
                        if (di.Now < di.Min) { di.Min = di.Now; }
                        if (di.Now > di.Max) { di.Max = di.Now; }
                    }
                }

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        () =>
                        {
                            if (listDataInfo[0].Now >= 0)
                            {
                                // N0 formats with thousands separators and no decimals, for
                                // example 172 becomes "172".
                                this.txtData1_Now.Text = listDataInfo[0].Now.ToString("N0") + "cm";
                                this.txtData1_Max.Text = listDataInfo[0].Max.ToString("N0") + "cm";
                            }
                            else
                            {
                                // When there is no valid reading, both boxes show a dash, even
                                // though Max still keeps its earlier value.
                                this.txtData1_Now.Text = "ー";
                                this.txtData1_Max.Text = "ー";
                            }
                        }
                    ));

            });
            thr.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the MeasureHelper slot that matches this screen so that a new window can be
            // created for it.
            switch (typeScreen)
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

        /// <summary>
        /// 終了ボタン
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ドラッグして窓移動
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging works only when the owner has set IsMovable.
            if (IsMovable)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// クリップボードにコピー
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Copies the current and maximum heights as two labelled lines; Now can be -1 here,
            // and it is written as it stands.
            _2DTextDisplay_ClipBoardManage temp = new _2DTextDisplay_ClipBoardManage();

            temp.Add((Application.Current.TryFindResource("MeasureControl_Current")).ToString() + "　：" + Environment.NewLine + "    " + listDataInfo[0].Name + " " + listDataInfo[0].Now.ToString("N0") + "cm");
            temp.Add((Application.Current.TryFindResource("MeasureControl_Maximum")).ToString() + "　：" + Environment.NewLine + "    " + listDataInfo[0].Name + " " + listDataInfo[0].Max.ToString("N0") + "cm");

            temp.CopyToclipBoard = true;
            temp.Flush();
            // Setting Topmost true and then false raises the main window above the others without
            // leaving it pinned, and focus then returns to it.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }
            ));

        }


        /// <summary>
        /// リセット
        /// </summary>
        public void Reset()
        {
            // Marshals to this window's UI thread so that callers on other threads can reset; the
            // click handler ignores its null arguments.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
              () =>
              {
                  btnReset_Click(null, null);
              }
          ));

        }

        /// <summary>
        /// リセットボタン
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {

            // Restores the DataInfo starting values, so the maximum starts again from 0 and the
            // minimum from 1000.
            foreach (DataInfo di in listDataInfo)
            {
                di.Max = 0;
                di.Min = 1000f;
                di.Now = 0;
            }

            initial = true;

            this.txtData1_Max.Text = "ー";
            this.txtData1_Now.Text = "ー";


            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }
            ));
        }

        /// <summary>
        /// CSVボタン
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Passed by ref to both file openers, which may change it; the value they leave is
            // then used to read every frame.
            byte HpgBodyOpenHeader = 3;
            string path = "";
            System.IO.FileStream fileStreamPointer1_Body = null;
            System.IO.FileStream fileStreamPointer1_Marker = null;
            List<long> PlayFile_BodyList = new List<long>();
            List<long> PlayFile_MarkerList = new List<long>();
            CsvFileWriter writer = null; ;
            short bodyID = 0;
            string SelectedFilePath = "";

            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog
            {

                Filter = "CSV File|*.csv",
                Title = "Save a CSV File",
            };

            //開始フォルダがユーザーフォルダだったら
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                saveFileDialog1.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                saveFileDialog1.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }


            //二次元配列を格納するスフィア
            SpheresList markerSphereList = null;

            long startFrame;
            long endFrame;

            // Only playback screens can export; the live screen (0) or any other value returns
            // before a dialog is shown.
            if (typeScreen == 1)
            {
                startFrame = WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = WorkSpace.workSpace_playerControl1.endFrame;
                path = WorkSpace.workSpace_playerControl1.FileName;
                bodyID = MainWindow.ActiveBody1;

                if (measureType == MeasureControlType.MARKER)
                {
                    markerSphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else
            {
                if (typeScreen == 2)
                {
                    startFrame = WorkSpace.workSpace_playerControl2.startFrame;
                    endFrame = WorkSpace.workSpace_playerControl2.endFrame;
                    path = WorkSpace.workSpace_playerControl2.FileName;
                    bodyID = MainWindow.ActiveBody2;

                    if (measureType == MeasureControlType.MARKER)
                    {
                        markerSphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                    }
                }
                else
                {
                    return;
                }

            }


            // Example name: patient code ABC, title "file 身長" and frames 10 to 50 give
            // MMVAKIRA-Csv-ABC-file 身長-10-50.csv.
            saveFileDialog1.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + this.windowsTitle + "-" + startFrame.ToString() + "-" + endFrame.ToString() + ".csv";

            System.Windows.Forms.DialogResult result = saveFileDialog1.ShowDialog();

            // Any result other than OK, such as Cancel, exits without writing anything.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            else
            {
                if (saveFileDialog1.FileName != "")
                {
                    SelectedFilePath = saveFileDialog1.FileName;
                    // Stores the full chosen file path, which later becomes the dialog's starting
                    // directory.
                    MeasureHelper.beforeSelectedFolder = SelectedFilePath;

                }
            }

            try
            {
                long HpgBodyOpenFileCounter = 0;
                long HpgMarkerOpenFileCounter = 0;
                TimeSpan TimeSpanOpenFileCounter = TimeSpan.Zero;
                Vector4 floorClipPlane; floorClipPlane = new Vector4();
                ushort rollVideoInterval = 0;
                List<IReadOnlyDictionary<JointType, Joint>> bodyListPlus_Body = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> handStateLeftListPlus_Body = new List<HandState>();
                List<HandState> handStateRightListPlus_Body = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientationListPlus_Body = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                //マーカーを認識する
                HpgHough currentMarkerFoundSetting = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList bodyList_Bone = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes exactly 21 characters after the last backslash, so the last path segment
                // must be at least that long or Substring throws, and the exception leaves through
                // the finally block.
                string navigationBoardName = path.Substring(path.LastIndexOf('\\') + 1, 21);
                string theFilePathOrEmpty;

                // UTF8Encoding(true) writes a byte-order mark, which lets spreadsheet programs
                // detect UTF-8 for the Japanese header text.
                writer = new CsvFileWriter(SelectedFilePath, new System.Text.UTF8Encoding(true));

                CsvRow row = new CsvRow();
                row.Add((Application.Current.TryFindResource("Frame")).ToString());
                row.Add(listDataInfo[0].Name);
                writer.WriteRow(row);
                double ave = 0;

                theFilePathOrEmpty = System.IO.Path.Combine(path, "Kinect-Body-" + navigationBoardName + ".kb");
                // Fills PlayFile_BodyList with the byte offset of each frame; the loop seeks with
                // these offsets and uses the list's length as its frame bound.
                long bodyseekPtrEnd = BodyFile.PlayFileGeneric_Open(theFilePathOrEmpty, ref fileStreamPointer1_Body, ref PlayFile_BodyList, ref HpgBodyOpenHeader);

                theFilePathOrEmpty = System.IO.Path.Combine(path, "Kinect-Marker-" + navigationBoardName + ".km");
                BodyFile.PlayFileMarkerGeneric_Open(theFilePathOrEmpty, ref fileStreamPointer1_Marker, ref PlayFile_MarkerList, ref HpgBodyOpenHeader);

                List<double> hList = new List<double>();

                // startFrame and endFrame are inclusive; frames outside the body index are skipped
                // without writing a row.
                for (long frame = startFrame; frame <= endFrame; frame++)
                {
                    if (frame < PlayFile_BodyList.Count && frame >= 0)
                    {
                        // The marker index is read with the same frame number, so it is expected
                        // to have at least as many entries as the body index.
                        fileStreamPointer1_Marker.Seek(PlayFile_MarkerList[(int)frame], System.IO.SeekOrigin.Begin);
                        fileStreamPointer1_Body.Seek(PlayFile_BodyList[(int)frame], System.IO.SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrameMarker(HpgBodyOpenHeader, ref currentMarkerFoundSetting, fileStreamPointer1_Marker, ref HpgBodyOpenFileCounter);
                        BodyFile.PlayFileGeneric_GetFrame(HpgBodyOpenHeader, fileStreamPointer1_Body, ref HpgBodyOpenFileCounter, ref HpgMarkerOpenFileCounter, ref TimeSpanOpenFileCounter, ref floorClipPlane, ref rollVideoInterval, bodyListPlus_Body, handStateLeftListPlus_Body, handStateRightListPlus_Body, jointOrientationListPlus_Body);

                        // Rows are only written when measureType is BODY; otherwise the file holds
                        // only the header row.
                        if (measureType == MeasureControlType.BODY)
                        {
                            CsvRow csvRow = new CsvRow();
                            csvRow.Add(frame.ToString());

                            if (bodyListPlus_Body.Count >= 1)
                            {
                                try
                                {
                                    //自動認識　ココ
                                    bodyID = KinectDrive.CalculateBodyID(typeScreen, bodyListPlus_Body);

                                    Charge_NewJointsValues(ref bodyList_Bone, floorClipPlane, bodyListPlus_Body, handStateLeftListPlus_Body, handStateRightListPlus_Body, bodyID);

                                    float height = MeasureBody.BodyHeight_WithPrecission(bodyList_Bone, typeScreen);

                                    // As in live mode, an invalid height writes a dash and empties
                                    // the rolling window, so averaging starts again afterwards.
                                    if (height < 0)
                                    {
                                        csvRow.Add("ー");
                                        hList.Clear();
                                    }
                                    else
                                    {
                                        // Keeps a sliding window of at most 30 frames by dropping
                                        // the oldest sample before adding a new one.
                                        if (hList.Count >= 30)
                                        {
                                            hList.RemoveAt(0);
                                        }

                                        hList.Add((int)(height * 100));
                                        ave = 0;
                                        foreach (double hh in hList)
                                        {
                                            ave += hh;
                                        }

                                        // Example: a window holding 170 and 172 and a new 174
                                        // gives 516 / 3 = 172, plus 1 is 173, written as "173".
                                        ave = ave / hList.Count + 1;
                                        csvRow.Add(ave.ToString("N0"));
                                    }
                                }
                                catch
                                {
                                    csvRow.Add("ー");
                                }
                            }
                            else
                            {
                                csvRow.Add("ー");
                            }


                            // Each row already holds the frame number, so this check is always
                            // true.
                            if (csvRow.Count > 0)
                            {
                                writer.WriteRow(csvRow);
                            }
                        }
                    }
                }

            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                if (fileStreamPointer1_Body != null)
                {
                    fileStreamPointer1_Body.Close();
                }
                if (fileStreamPointer1_Marker != null)
                {
                    fileStreamPointer1_Marker.Close();
                }

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));
            }

        }
        /// <summary>
        /// 最大値を個別に記録する。
        /// </summary>
        /// <param name="path"></param>
        public void RecordMaxScore(string path)
        {
            // Writes a header row and one data row (title with quantity name, a dash, and the
            // running maximum) to <path>\<title>_score.csv.
            CsvFileWriter writer = null; ;
            try
            {

                //全体（ファイル1スコア、ファイル2スコアを）記録する
                writer = new CsvFileWriter(path + "\\" + this.title + "_score.csv");
                var csvRow = new CsvRow();
                csvRow.Add((Application.Current.TryFindResource("EvaluationFile_Score")).ToString());
                csvRow.Add((Application.Current.TryFindResource("EvaluationFile_ScoreRaw")).ToString());
                csvRow.Add((Application.Current.TryFindResource("EvaluationFile_ScorePoint")).ToString());
                writer.WriteRow(csvRow);
                csvRow = new CsvRow();
                csvRow.Add(this.title + " " + listDataInfo[0].Name);
                csvRow.Add("-");
                csvRow.Add(listDataInfo[0].Max.ToString("N0"));
                writer.WriteRow(csvRow);

                // The writer is closed inside the try on success; the catch closes it only when an
                // exception came before this point.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception e)
            {
                // Failures are only logged at Debug level, and the caller is not told that the
                // score file was not written.
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives focus back to the main window as soon as this measurement window appears, so
            // keyboard input keeps going there.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }
        ));
        }

        /// <summary>
        /// Clicks inside this window also hand focus straight back to the main window.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }
            ));
        }

        /// <summary>
        /// 自動停止タイマー停止
        /// </summary>
        public void CancelAutoStopTime()
        {
            // Stops the timer and drops the reference, so calling this again or with no timer does
            // nothing.
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// 最小化
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Leaves minimising to MeasureHelper, giving it this window's screen number.
            MeasureHelper.Window_Minimize(this.typeScreen);
        }
    }
}
