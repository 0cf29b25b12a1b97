/*
 * Shows four posture angles (trunk coronal, trunk sagittal, right knee and left knee) in a small
 * window, either live or for a recording. The mode byte given to the constructor picks the source.
 * With 0, frames arrive through UpdateInfo and Paint, and the minimum and maximum are tracked as
 * values come in. With 1 or 2, Analize reads the body file behind player control 1 or 2 and fills
 * parallel per-frame lists and extremes. Both paths compute trunk angles with GetEulerAngle3 and
 * knee angles with CheckAngle_Knee_3, and store results in four DataInfo entries that
 * WriteInfo_Thread formats into text. The per-frame lists feed the CSV export, the extremes feed
 * the score file, and the clipboard, reset and close handlers read or clear the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace DRABEVEL.Measure.TelmeVik
{
    /// <summary>
    /// StandingBalance.xaml の相互作用ロジック
    /// </summary>
    public partial class StandingBalance : Window,MeasureControl
    {
        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        /// <summary>
        /// Selects the data source: 0 for live frames, 1 or 2 for the recording open in player
        /// control 1 or 2; the constructor, Analize, the CSV export, the score file and the close
        /// handler all branch on it.
        /// </summary>
        protected byte typeScreen;

        public Boolean IsMovable { get; set; }
        public Boolean IsAnalized { get; private set; }

        private string windowsTitle;
        public string WindowsTitle
        {
            get { return windowsTitle; }
            // The setter can run on any thread because the text block is updated through its
            // dispatcher; Invoke makes the caller wait until the UI thread has applied the title.
            set
            {
                windowsTitle = value;
                this.txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                { txtTitle.Text = windowsTitle; }));
            }
        }

        /// <summary>
        /// Fixed title suffix, also used as the base of the score file name written by
        /// RecordMaxScore, giving "&lt;folder&gt;\EquilibrioBipedestación_score.csv".
        /// </summary>
        private string tittle ;

        DispatcherTimer automaticStop_Timer = null;

        /// <summary>
        /// Holds four entries, added by the constructor in this order: trunk coronal, trunk
        /// sagittal, right knee, left knee. Every other method indexes 0 to 3 by that order.
        /// </summary>
        protected List<DataInfo> listDataInfo = new List<DataInfo>();
        /// <summary>
        /// Current, highest and lowest value of one displayed angle in degrees, plus the label text
        /// captured once at construction.
        /// </summary>
        protected class DataInfo
        {
            public double Now = 0;

            public string Name { get { return name; } }
            private string name = "";

            /// <summary>
            /// Max starts at -1000 and Min at 1000 so that the first real angle replaces both;
            /// until then, or when nothing was measured, these sentinels are what gets displayed
            /// and exported.
            /// </summary>
            public double Max = -1000;
            public double Min = 1000;

            public DataInfo(string name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// Cleared by the first WriteInfo_Thread run after construction or a reset, and set again
        /// by the reset handler.
        /// </summary>
        private Boolean initial = true;
        /// <summary>
        /// Makes UpdateInfo skip one computation after each Paint: Paint clears it, the next
        /// UpdateInfo only sets it back, and ForceUpdateFlag sets it at once.
        /// </summary>
        private Boolean updateInfo = true;

        /// <summary>
        /// In playback mode the whole recording is analysed synchronously inside the constructor,
        /// before the window is shown, so any exception escaping Analize also escapes the
        /// constructor.
        /// </summary>
        public StandingBalance(byte typeScreen)
        {
            InitializeComponent();
            this.typeScreen = typeScreen;
            tittle = "EquilibrioBipedestación";

            switch (typeScreen)
            {
                // Live mode has no recorded frame list to export, so the CSV button is disabled.
                case 0: WindowsTitle = "LIVE " + tittle;
                    this.btnCSV.IsEnabled = false;
                    if (CourseResult.CourseExecuteHelper.courseExecuteActive)
                    {
                        //課題実行中は、ユーザーが判定動画ウィンドウを閉じないように制限する。
                        this.btnClose.IsEnabled = false;
                    }
                    break;
                case 1: WindowsTitle = WorkSpace.playFileName1 + " " + tittle; break;
                case 2: WindowsTitle = WorkSpace.playFileName2 + " " + tittle; break;
            }

            // All four angle views start active; Paint hands these flags on as the drawing
            // switches for the matching angles.
            viewData1.Active = true;
            viewData2.Active = true;
            viewData3.Active = true;
            viewData4.Active = true;

            // Names come from the labels' text at this moment, and the clipboard and score file
            // reuse them.
            listDataInfo.Add(new DataInfo(txtData1_Name.Text));
            listDataInfo.Add(new DataInfo(txtData2_Name.Text));
            listDataInfo.Add(new DataInfo(txtData3_Name.Text));
            listDataInfo.Add(new DataInfo(txtData4_Name.Text));

            if (typeScreen != 0)
            {
                Analize();
            }
        }

        /// <summary>
        /// updateInfo フラグを強制的に true にする
        /// </summary>
        public void ForceUpdateFlag()
        {
            this.updateInfo = true;
        }

        /// <summary>
        /// Computes all four angles without drawing: offset and resolution are zero and every
        /// drawing switch is false. It works only while updateInfo is true; after a Paint it just
        /// re-arms the flag instead. So for the sequence Paint, UpdateInfo, UpdateInfo, only the
        /// second UpdateInfo computes.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                float px = 0, py = 0;
                int resolution_w = 0, resolution_h = 0;
                bool kagami = true;
                // Elements 0 and 1 of the result are taken as trunk coronal and trunk sagittal;
                // other elements are not read.
                double[] aa = sphereList.GetEulerAngle3(
                        0, 20, //dig departPoint, arrivePoint,
                        px, py, resolution_w, resolution_h, //px,py,w,h,
                        true, true, true, kagami,
                        false,
                        false, false, false,
                        null, null, null,
                        false, false, false);

                listDataInfo[0].Now = aa[0];
                listDataInfo[1].Now = aa[1];
                // Arguments follow the order knee, hip, ankle, opposite hip. The right side uses
                // spheres 17, 16 and 18 with 12 as the opposite hip; the left side uses 13, 12 and
                // 14 with 16, so the two hips swap roles.
                listDataInfo[2].Now = CheckAngle_Knee_3(sphereList.GetPositionSphere(17), sphereList.GetPositionSphere(16), sphereList.GetPositionSphere(18), sphereList.GetPositionSphere(12), Side.Right, false);
                listDataInfo[3].Now = CheckAngle_Knee_3(sphereList.GetPositionSphere(13), sphereList.GetPositionSphere(12), sphereList.GetPositionSphere(14), sphereList.GetPositionSphere(16), Side.Left, false);

                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }

        /// <summary>
        /// Same calculation as UpdateInfo, but with the caller's view angles, resolution and
        /// mirroring, and with each angle drawn only while its view is active.
        /// </summary>
        public void Paint(
            SpheresList sphereList,
            float angleX, float angleY,
            int resolution_w, int resolution_h,
            bool kagami)
        {
            // viewData1 and viewData2 flags go into the slots that UpdateInfo and Analize fill
            // with false.
            double[] aa = sphereList.GetEulerAngle3(
                    0, 20, //dig departPoint, arrivePoint,
                    angleX, angleY, resolution_w, resolution_h, //px,py,w,h,
                    true, true, true, kagami,
                    false,
                    viewData1.Active,
                    viewData2.Active,
                    false,
                    null, null, null,
                    false,
                    false,
                    false);

            listDataInfo[0].Now = aa[0];
            listDataInfo[1].Now = aa[1];
            listDataInfo[2].Now = CheckAngle_Knee_3(sphereList.GetPositionSphere(17), sphereList.GetPositionSphere(16), sphereList.GetPositionSphere(18), sphereList.GetPositionSphere(12), Side.Right, viewData3.Active);
            listDataInfo[3].Now = CheckAngle_Knee_3(sphereList.GetPositionSphere(13), sphereList.GetPositionSphere(12), sphereList.GetPositionSphere(14), sphereList.GetPositionSphere(16), Side.Left, viewData4.Active);

            WriteInfo_Thread();
            // Cleared after writing so that the next UpdateInfo call does not recompute the same
            // frame.
            updateInfo = false;
        }

        /// <summary>
        /// Draws nothing; the angles are drawn only through the 3D calls made from Paint.
        /// </summary>
        public void _2D_Paint(
            System.Windows.Media.DrawingContext dc,
            List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }

        /// <summary>
        /// Each call starts a new thread. In live mode it folds Now into each entry's Min and Max,
        /// so the extremes cover every value since the last reset; in playback the extremes set by
        /// Analize are left as they are. The text update is then marshalled with Dispatcher.Invoke,
        /// which holds the worker until the UI thread has run it.
        /// </summary>
        private void WriteInfo_Thread()
        {
            Thread work_thread = new Thread(() =>
             {
                 if (initial)
                 {
                     initial = false;
                 }
                 if (typeScreen == 0)
                 {
                     foreach (var temp in this.listDataInfo)
                     {
                         if (temp.Now < temp.Min) temp.Min = temp.Now;
                         if (temp.Now > temp.Max) temp.Max = temp.Now;
                     }
                 }

                 this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                 {
                     // N0 rounds to whole degrees, so 12.6 is shown as "13°" and 12.4 as "12°".
                     txtData1_Now.Text = listDataInfo[0].Now.ToString("N0") + "°";
                     txtData2_Now.Text = listDataInfo[1].Now.ToString("N0") + "°";
                     txtData3_Now.Text = listDataInfo[2].Now.ToString("N0") + "°";
                     txtData4_Now.Text = listDataInfo[3].Now.ToString("N0") + "°";

                     txtData1_Max.Text = listDataInfo[0].Max.ToString("N0") + "°";
                     txtData2_Max.Text = listDataInfo[1].Max.ToString("N0") + "°";
                     txtData3_Max.Text = listDataInfo[2].Max.ToString("N0") + "°";
                     txtData4_Max.Text = listDataInfo[3].Max.ToString("N0") + "°";

                     txtData1_Min.Text = listDataInfo[0].Min.ToString("N0") + "°";
                     txtData2_Min.Text = listDataInfo[1].Min.ToString("N0") + "°";
                     txtData3_Min.Text = listDataInfo[2].Min.ToString("N0") + "°";
                     txtData4_Min.Text = listDataInfo[3].Min.ToString("N0") + "°";
                 }));
             });
            work_thread.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Releases the MeasureHelper slot that belongs to this window's mode; other values of
            // typeScreen release nothing.
            switch (typeScreen)
            {
                case 0: MeasureHelper.measureControlLive = null; break;
                case 1: MeasureHelper.measureControlPlay1 = null; break;
                case 2: MeasureHelper.measureControlPlay2 = null; break;
            }
            // The shared live comment is cleared on every close, whatever the mode.
            WorkSpace.liveComment = "";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging only happens while the owner has set IsMovable.
            if (IsMovable) this.DragMove();
        }
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Builds three blocks (current, maximum, minimum). Each starts with a localized
            // caption and a full-width colon, followed by one indented "name value°" line per
            // angle, and is copied to the clipboard. The three resource keys must exist, since
            // ToString is called on what TryFindResource returns.
            _2DTextDisplay_ClipBoardManage cb = new _2DTextDisplay_ClipBoardManage();

            cb.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine
                 + "    " + listDataInfo[0].Name + " " + listDataInfo[0].Now.ToString("N0") + "°" + Environment.NewLine
                 + "    " + listDataInfo[1].Name + " " + listDataInfo[1].Now.ToString("N0") + "°" + Environment.NewLine
                 + "    " + listDataInfo[2].Name + " " + listDataInfo[2].Now.ToString("N0") + "°" + Environment.NewLine
                 + "    " + listDataInfo[3].Name + " " + listDataInfo[3].Now.ToString("N0") + "°");
            cb.Add(Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "　：" + Environment.NewLine
                + "    " + listDataInfo[0].Name + " " + listDataInfo[0].Max.ToString("N0") + "°" + Environment.NewLine
                + "    " + listDataInfo[1].Name + " " + listDataInfo[1].Max.ToString("N0") + "°" + Environment.NewLine
                + "    " + listDataInfo[2].Name + " " + listDataInfo[2].Max.ToString("N0") + "°" + Environment.NewLine
                + "    " + listDataInfo[3].Name + " " + listDataInfo[3].Max.ToString("N0") + "°");
            cb.Add(Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "　：" + Environment.NewLine
                + "    " + listDataInfo[0].Name + " " + listDataInfo[0].Min.ToString("N0") + "°" + Environment.NewLine
                + "    " + listDataInfo[1].Name + " " + listDataInfo[1].Min.ToString("N0") + "°" + Environment.NewLine
                + "    " + listDataInfo[2].Name + " " + listDataInfo[2].Min.ToString("N0") + "°" + Environment.NewLine
                + "    " + listDataInfo[3].Name + " " + listDataInfo[3].Min.ToString("N0") + "°");
            cb.CopyToclipBoard = true;
            cb.Flush();

            //アクティブウィンドウを後ろに送る(メインウィンドウをアクティブにする)
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                        new Action(() =>
                                        {
                                            MainWindow.myMainWindows.Activate();
                                            // Switching Topmost on and straight off raises the
                                            // main window above the others without leaving it
                                            // pinned on top.
                                            MainWindow.myMainWindows.Topmost = true;
                                            MainWindow.myMainWindows.Topmost = false;
                                            MainWindow.myMainWindows.Focus();
                                        }));
        }

        /// <summary>
        /// リセット。計測停止中はこれがないと最大値が0になる。
        /// </summary>
        public void Reset()
        {
            // Runs the reset handler on this window's UI thread so callers on other threads can
            // use it; Invoke waits until the reset, including any re-analysis, has finished.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                btnReset_Click(null, null);
            }));
        }
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            foreach (var temp in this.listDataInfo)
            {
                // Restoring the sentinels lets the next live value set both extremes again.
                temp.Max = -1000;
                temp.Min = 1000;
                temp.Now = 0;
            }

            initial = true;
            txtData1_Min.Text = "ー";
            txtData1_Max.Text = "ー";
            txtData1_Now.Text = "ー";
            txtData2_Min.Text = "ー";
            txtData2_Max.Text = "ー";
            txtData2_Now.Text = "ー";
            txtData3_Min.Text = "ー";
            txtData3_Max.Text = "ー";
            txtData3_Now.Text = "ー";
            txtData4_Min.Text = "ー";
            txtData4_Max.Text = "ー";
            txtData4_Now.Text = "ー";


            // In playback the reset re-reads the recording, so the extremes come from the file
            // again rather than staying at the sentinels.
            if (typeScreen != 0)
            {
                Analize();
            }

            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                            new Action(() =>
                                            {
                                                MainWindow.myMainWindows.Activate();
                                                MainWindow.myMainWindows.Topmost = true;
                                                MainWindow.myMainWindows.Topmost = false;
                                                MainWindow.myMainWindows.Focus();
                                            }));
        }

        /// <summary>
        /// 計測データをCSVで保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Only playback windows export. The rows come from the lists of the last Analize,
            // while the frames in the suggested file name come from the player control.
            string path_folder = "";

            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "CSV File|*.csv";
            sfd.Title = "Save a CSV File";

            //最後に記録先と選択したフォルダを復元する
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                sfd.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                // The stored value is the full path of the last chosen file, saved below, and the
                // dialog gets it as its initial directory.
                sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            string path_movie = "";
            long start_measurement_frame = 0;
            long end_measurement_frame = 0;

            if (typeScreen == 1)
            {
                start_measurement_frame = DRABEVEL.WorkSpace.workSpace_playerControl1.startFrame;
                end_measurement_frame = DRABEVEL.WorkSpace.workSpace_playerControl1.endFrame;
                path_movie = DRABEVEL.WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                start_measurement_frame = DRABEVEL.WorkSpace.workSpace_playerControl2.startFrame;
                end_measurement_frame = DRABEVEL.WorkSpace.workSpace_playerControl2.endFrame;
                path_movie = DRABEVEL.WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                //ファイルが無ければ終了
                return;
            }

            //ファイル名
            sfd.FileName = "MMVAKIRA-Csv-" + DRABEVEL.WorkSpace.myPatient.Code + "-" + windowsTitle  + "-" + start_measurement_frame.ToString() + "-"  + end_measurement_frame.ToString() + ".csv";

            // The suggested name joins the patient code, the window title and the player's start
            // and end frames; for code P01 and frames 0 to 150 it ends in
            // "-P01-<title>-0-150.csv". Only OK continues.
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                //ユーザーが「キャンセル」を押すと終了
                return;
            }

            // With an empty file name, path_folder stays "" and is passed to CreateCSV as it is.
            if (sfd.FileName != "")
            {
                path_folder = sfd.FileName;
                MeasureHelper.beforeSelectedFolder = path_folder;//最後に記録先と選択したフォルダを記憶する
            }

            try
            {
                //コピー処理
                CreateCSV(path_folder);

            }
            catch (Exception E)
            {
                // CreateCSV logs its own failures, so this catch only sees exceptions that escape
                // it.
                LogOut.WriteLine(E.Message + Environment.NewLine + E.StackTrace, LogOut.LogLevel.Debug);
            }

            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                            new Action(() =>
                                            {
                                                MainWindow.myMainWindows.Activate();
                                                MainWindow.myMainWindows.Topmost = true;
                                                MainWindow.myMainWindows.Topmost = false;
                                                MainWindow.myMainWindows.Focus();
                                            }));
        }
        /// <summary>
        /// 角度の最大値を記録したフレーム
        /// </summary>
        public long BestFrame { get; private set; }
        /// <summary>
        /// 計測データをCSVとして作成する 
        /// </summary>
        private List<long> list_frames = new List<long>();
        /// <summary>
        /// Together with list_frames these are parallel lists: index k of each belongs to the k-th
        /// frame Analize measured, so they must always grow together.
        /// </summary>
        private List<double> list_seconds = new List<double>();
        private List<double> list_TrunkCoronal = new List<double>();
        private List<double> list_TrunkSagittal = new List<double>();
        private List<double> list_KneeFlexion_Der = new List<double>();
        private List<double> list_KneeFlexion_Izq = new List<double>();
        /// <summary>
        /// Writes one header row, then one row per measured frame from the parallel lists. It does
        /// not re-read the body file, so it exports whatever the last Analize collected, and only
        /// the header when nothing was measured.
        /// </summary>
        public void CreateCSV(string path_cvs)
        {
            CsvFileWriter writer = null;
            try
            {
                writer = new CsvFileWriter(path_cvs);
                CsvRow row = new CsvRow();

                row.Add("Frame");
                row.Add("Time(s)");
                row.Add("TrunkCoronal(deg)");
                row.Add("TrunkSagittal(deg)");
                row.Add("KneeFlexion_Der(deg)");
                row.Add("KneeFlexion_Izq(deg)");

                writer.WriteRow(row);

                // The same row object is reused: it is cleared before each frame and written once
                // per frame.
                CsvRow rowHeader = new CsvRow();
                for (int i = 0; i < list_seconds.Count; i++)
                {
                    rowHeader.Clear();
                    // Frames use N0 and may carry the culture's group separator (1234 becomes
                    // "1,234" in en-US). Time is truncated to three places; trunk angles and the
                    // left knee use two places, the right knee three.
                    rowHeader.Add(list_frames[i].ToString("N0"));
                    rowHeader.Add(DecimalPlaceNoRounding(list_seconds[i], 3));
                    rowHeader.Add(list_TrunkCoronal[i].ToString("N2"));
                    rowHeader.Add(list_TrunkSagittal[i].ToString("N2"));
                    rowHeader.Add(list_KneeFlexion_Der[i].ToString("N3"));
                    rowHeader.Add(list_KneeFlexion_Izq[i].ToString("N2"));

                    writer.WriteRow(rowHeader);
                }
            }
            catch (Exception E)
            {
                LogOut.WriteLine(E.Message + Environment.NewLine + E.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                //Close時にbufferの内容をファイルに書き出す
                if (writer != null)
                {
                    // Closing flushes the buffered rows; it runs in finally so the file is closed
                    // after a partial write too.
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }

        }

        /// <summary>
        /// 有効桁数を保持して切り捨てする
        /// </summary>
        /// <param name="d"></param>
        /// <param name="decimalPlaces"></param>
        /// <returns></returns>
        string DecimalPlaceNoRounding(double d, int decimalPlaces = 2)
        {
            // Scales, truncates toward zero and scales back, so digits beyond the kept places are
            // dropped, not rounded. For example, 1.23456 with 3 places becomes 1234.56, then 1234,
            // then "1.234". -0.0019 becomes -1.9, then -1, then "-0.001".
            d *= Math.Pow(10, decimalPlaces);
            d = Math.Truncate(d);
            d /= Math.Pow(10, decimalPlaces);

            return String.Format("{0:F" + Math.Abs(decimalPlaces).ToString() + "}", d);
        }

        /// <summary>
        /// Extremes of the last playback analysis, with the same -1000/1000 sentinels as DataInfo;
        /// RecordMaxScore reads them directly for modes other than 0.
        /// </summary>
        double TrunkCoronal_Max = -1000;
        double TrunkCoronal_Min = 1000;
        double TrunkSagittal_Max = -1000;
        double TrunkSagittal_Min = 1000;
        double KneeFlexion_R_Max = -1000;
        double KneeFlexion_R_Min = 1000;
        double KneeFlexion_L_Max = -1000;
        double KneeFlexion_L_Min = 1000;
        /// <summary>
        /// Reads the recording behind player control 1 or 2 frame by frame, computes the four
        /// angles for each frame with a body, and fills the parallel lists, the extremes and
        /// BestFrame; mode 0 returns at once without setting IsAnalized. Each call starts from
        /// empty lists and sentinel extremes, so calling it again, as reset does, replaces the
        /// previous result.
        /// </summary>
        public void Analize()
        {
            TrunkCoronal_Max = -1000;
            TrunkCoronal_Min = 1000;
            TrunkSagittal_Max = -1000;
            TrunkSagittal_Min = 1000;
            KneeFlexion_R_Max = -1000;
            KneeFlexion_R_Min = 1000;
            KneeFlexion_L_Max = -1000;
            KneeFlexion_L_Min = 1000;

            list_frames.Clear();
            list_seconds.Clear();
            list_TrunkCoronal.Clear();
            list_TrunkSagittal.Clear();
            list_KneeFlexion_Der.Clear();
            list_KneeFlexion_Izq.Clear();

            // Passed by ref to the file opener, which may replace this starting value before it is
            // used to read frames.
            byte BodyCountMax = 3;
            System.IO.FileStream fs = null;
            // The opener fills this with one stream offset per frame; a frame index is read only
            // when it lies inside this list.
            List<long> pos_fs = new List<long>();//Body File Frame Pos
            short BodyID = 0;
            string path_movie = "";
            long start_measurement_frame = 0;
            long end_measurement_frame = 0;

            if (typeScreen == 1)
            {
                start_measurement_frame = DRABEVEL.WorkSpace.workSpace_playerControl1.startFrame;
                end_measurement_frame = DRABEVEL.WorkSpace.workSpace_playerControl1.endFrame;
                path_movie = DRABEVEL.WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                start_measurement_frame = DRABEVEL.WorkSpace.workSpace_playerControl2.startFrame;
                end_measurement_frame = DRABEVEL.WorkSpace.workSpace_playerControl2.endFrame;
                path_movie = DRABEVEL.WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                //ファイルが無ければ終了
                return;
            }

            try
            {
                long rel_time_ticks = 0;
                long now_ticks = 0;
                TimeSpan now_rel = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane = default(Microsoft.Kinect.Vector4);
                ushort nearMode = 0;
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>> skeletons_array = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>>();
                List<Microsoft.Kinect.HandState> leftHandState = new List<Microsoft.Kinect.HandState>();
                List<Microsoft.Kinect.HandState> rightHandState = new List<Microsoft.Kinect.HandState>();
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>> jointOrientations_array = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>>();
                HpgHough hpgHough = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // The movie path is used as a folder, and the 21 characters after its last
                // backslash name the body file inside it. A last segment shorter than 21
                // characters makes Substring throw; that exception leaves Analize after the
                // finally block, and IsAnalized stays false.
                string open_Folder = path_movie.Substring(path_movie.LastIndexOf('\\') + 1, 21);
                string openPath = "";
                double angleX = 0;
                double angleY = 0;

                openPath = System.IO.Path.Combine(path_movie, "Kinect-Body-" + open_Folder + ".kb");
                long LastFrame = BodyFile.PlayFileGeneric_Open(
                    openPath, ref fs, ref pos_fs, ref BodyCountMax);

                FileStateSave file_state_save = new FileStateSave(path_movie + @"\FileState.info");
                // Either branch overwrites the range taken from the player control. The saved
                // range applies when both ends are non-negative; otherwise the whole file from 0
                // to the last frame the opener reports is used.
                if (file_state_save.fileStateInfo.Start_Frame >= 0 &&
                    file_state_save.fileStateInfo.End_Frame >= 0)
                {
                    start_measurement_frame = file_state_save.fileStateInfo.Start_Frame;
                    end_measurement_frame = file_state_save.fileStateInfo.End_Frame;
                }
                else
                {
                    start_measurement_frame = 0;
                    end_measurement_frame = LastFrame;
                }

                TimeSpan st = new TimeSpan(0, 0, 0);
                // The range is inclusive at both ends; indices outside the offset list are
                // skipped, so an end frame past the file simply adds no more rows.
                for (long i = start_measurement_frame; i <= end_measurement_frame; i++)
                {
                    if (i < pos_fs.Count && i >= 0)
                    {
                        fs.Seek(pos_fs[(int)i], System.IO.SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(
                             BodyCountMax, fs, ref now_ticks, ref rel_time_ticks, ref now_rel, ref floorClipPlane, ref nearMode,
                             skeletons_array, leftHandState, rightHandState, jointOrientations_array);

                        // Times are relative to the first frame of the range: if it reports 2.5 s
                        // and a later frame 3.0 s, that row gets 0.5. If the start frame itself is
                        // out of range, st stays zero and the raw relative times are kept.
                        if (i == start_measurement_frame)
                        {
                            st = now_rel;
                        }
                        // Frames without a body add nothing, so list positions do not match frame
                        // numbers; list_frames keeps the real number.
                        if (skeletons_array.Count >= 1)
                        {
                            // All six lists are added to only after every angle is worked out,
                            // so a frame that throws adds to none. CreateCSV indexes all six lists
                            // up to list_seconds.Count, so it expects them to have equal length.
                            try
                            {
                                // The body to measure is chosen from all bodies in the frame,
                                // depending on the mode byte.
                                BodyID = KinectDrive.CalculateBodyID(typeScreen, skeletons_array);

                                MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, skeletons_array, leftHandState, rightHandState, BodyID);

                                // A fixed 1280 x 720 view with zero offset and every drawing
                                // switch off is used, so the offline angles do not depend on the
                                // window's current view.
                                double[] aa = sphereList.GetEulerAngle3(
                                    0, 20, //dig departPoint, arrivePoint,
                                    0, 0, 1280, 720, //px,py,w,h,
                                    true, true, true, true,
                                    false,
                                    false, false, false,
                                    null, null, null,
                                    false, false, false);

                                angleX = aa[0];
                                angleY = aa[1];

                                float angle_Knee_R = CheckAngle_Knee_3(sphereList.GetPositionSphere(17), sphereList.GetPositionSphere(16), sphereList.GetPositionSphere(18), sphereList.GetPositionSphere(12), Side.Right, false);
                                float angle_Knee_L = CheckAngle_Knee_3(sphereList.GetPositionSphere(13), sphereList.GetPositionSphere(12), sphereList.GetPositionSphere(14), sphereList.GetPositionSphere(16), Side.Left, false);

                                list_frames.Add(i);
                                list_seconds.Add((now_rel - st).TotalSeconds);
                                list_TrunkCoronal.Add(angleX);
                                list_TrunkSagittal.Add(angleY);
                                list_KneeFlexion_Der.Add(angle_Knee_R);
                                list_KneeFlexion_Izq.Add(angle_Knee_L);


                                if (angleX > TrunkCoronal_Max) { TrunkCoronal_Max = angleX; }
                                if (angleX < TrunkCoronal_Min) { TrunkCoronal_Min = angleX; }
                                if (angleY > TrunkSagittal_Max) { TrunkSagittal_Max = angleY; }
                                if (angleY < TrunkSagittal_Min) { TrunkSagittal_Min = angleY; }
                                if (angle_Knee_R > KneeFlexion_R_Max) { KneeFlexion_R_Max = angle_Knee_R; }
                                if (angle_Knee_R < KneeFlexion_R_Min) { KneeFlexion_R_Min = angle_Knee_R; }
                                if (angle_Knee_L > KneeFlexion_L_Max) { KneeFlexion_L_Max = angle_Knee_L; }
                                if (angle_Knee_L < KneeFlexion_L_Min) { KneeFlexion_L_Min = angle_Knee_L; }

                                // BestFrame follows the largest knee angle on either side: after
                                // the extremes are updated, a frame is taken when its angle is at
                                // least both maxima. With maxima 30 (right) and 35 (left), a right
                                // angle of 36 raises the right maximum to 36 and passes; 33 does
                                // not. Ties move it to the later frame, and it is not cleared when
                                // an analysis starts.
                                if (angle_Knee_R >= KneeFlexion_R_Max && angle_Knee_R >= KneeFlexion_L_Max)
                                {
                                    BestFrame = i;
                                }
                                if (angle_Knee_L >= KneeFlexion_R_Max && angle_Knee_L >= KneeFlexion_L_Max)
                                {
                                    BestFrame = i;

                                }
                            }
                            catch
                            {
                                //解析エラー
                            }
                        }
                    }
                }

                // With no usable frame these copy the sentinels, so the window and the score file
                // show -1000 and 1000.
                listDataInfo[0].Max = TrunkCoronal_Max;
                listDataInfo[1].Max = TrunkSagittal_Max;
                listDataInfo[2].Max = KneeFlexion_R_Max;
                listDataInfo[3].Max = KneeFlexion_L_Max;

                listDataInfo[0].Min = TrunkCoronal_Min;
                listDataInfo[1].Min = TrunkSagittal_Min;
                listDataInfo[2].Min = KneeFlexion_R_Min;
                listDataInfo[3].Min = KneeFlexion_L_Min;
            }
            finally
            {
                if (fs != null)
                {
                    // The stream is closed whether the loop finishes or throws.
                    fs.Close();
                }
            }

            // Score file errors are swallowed, so IsAnalized is set even when the file could not
            // be written.
            try
            {
                //採点結果保存
                if (path_movie != "")
                {
                    //計測データ（最大値）記録
                    RecordMaxScore(path_movie);
                }
            }
            catch { }

            IsAnalized = true;
        }

        /// <summary>
        /// 骨格ファイルからの解析結果の最大値の記録
        /// </summary>
        /// <param name="path"></param>
        public void RecordMaxScore(string path)
        {
            // Writes a small table into the recording folder: three localized captions, then one
            // row per angle with its name, minimum and maximum at two decimals. Mode 0 takes the
            // values from the DataInfo entries; other modes take the extremes of the last Analize.
            CsvFileWriter writer = null;

            try
            {
                writer = new CsvFileWriter(path + "\\" + tittle + "_score.csv");
                CsvRow row = new CsvRow();

                row.Add(System.Windows.Application.Current.TryFindResource("EvaluationFile_Score").ToString());//Min , Max
                row.Add(System.Windows.Application.Current.TryFindResource("MeasureControl_Minimum").ToString());
                row.Add(System.Windows.Application.Current.TryFindResource("MeasureControl_Maximum").ToString());

                writer.WriteRow(row);

                row = new CsvRow();
                row.Add(this.listDataInfo[0].Name);
                row.Add(this.typeScreen == 0 ? this.listDataInfo[0].Min.ToString("N2") : this.TrunkCoronal_Min.ToString("N2"));
                row.Add(this.typeScreen == 0 ? this.listDataInfo[0].Max.ToString("N2") : this.TrunkCoronal_Max.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add(this.listDataInfo[1].Name);
                row.Add(this.typeScreen == 0 ? this.listDataInfo[1].Min.ToString("N2") : this.TrunkSagittal_Min.ToString("N2"));
                row.Add(this.typeScreen == 0 ? this.listDataInfo[1].Max.ToString("N2") : this.TrunkSagittal_Max.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add(this.listDataInfo[2].Name);
                row.Add(this.typeScreen == 0 ? this.listDataInfo[2].Min.ToString("N2") : this.KneeFlexion_R_Min.ToString("N2"));
                row.Add(this.typeScreen == 0 ? this.listDataInfo[2].Max.ToString("N2") : this.KneeFlexion_R_Max.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add(this.listDataInfo[3].Name);
                row.Add(this.typeScreen == 0 ? this.listDataInfo[3].Min.ToString("N2") : this.KneeFlexion_L_Min.ToString("N2"));
                row.Add(this.typeScreen == 0 ? this.listDataInfo[3].Max.ToString("N2") : this.KneeFlexion_L_Max.ToString("N2"));
                writer.WriteRow(row);

                //ファイルを閉じない限りは書き出さない。
                if (writer != null)
                {
                    // The writer is closed on the success path and again in the catch, so the file
                    // is released when a row fails as well.
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

                //ファイルを閉じない限りは確定しない。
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
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                            new Action(() =>
                                           {
                                               // On load, focus is handed straight back to the main
                                               // window, so this window opens behind it.
                                               MainWindow.myMainWindows.Activate();
                                               MainWindow.myMainWindows.Topmost = true;
                                               MainWindow.myMainWindows.Topmost = false;
                                               MainWindow.myMainWindows.Focus();
                                           }));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //アクティブウィンドウを後ろに送る(メインウィンドウをアクティブにする)
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                            new Action(() =>
                                            {
                                                MainWindow.myMainWindows.Activate();
                                                MainWindow.myMainWindows.Topmost = true;
                                                MainWindow.myMainWindows.Topmost = false;
                                                MainWindow.myMainWindows.Focus();
                                            }));
        }

        public void CancelAutoStopTime()
        {
            // Stops and drops the automatic-stop timer when one is set; with none set, nothing
            // happens.
            if (automaticStop_Timer != null)
            {
                //タイムアウトによって終了処理が実行されることを避けたい時などに必要
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing is handed to MeasureHelper with this window's mode so it can act on the
            // matching slot.
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// Returns the knee angle in degrees for one leg. The hip line's heading in the horizontal
        /// plane is measured, and the leg is turned about the vertical axis by that heading while
        /// the hip stays in place. Thigh and shank directions are then projected onto the plane
        /// through the knee with constant X, and the angle between them is converted to degrees and
        /// negated. Any exception is logged and 0 is returned, which callers store like a measured
        /// angle.
        /// </summary>
        private static float CheckAngle_Knee_3(OpenTK.Vector3 pointKnee, OpenTK.Vector3 pointHip, OpenTK.Vector3 pointAnkle, OpenTK.Vector3 opositeHip, Side side, bool paint = true)
        {
            try
            {
                bool debug_paint = false;

                //ベクトルを求める
                OpenTK.Vector3 v2_OLD = OpenTK.Vector3.Normalize(pointKnee - pointHip);//膝と股関節をベクトル化
                // The acos result put into ANGLE is overwritten before the return; of these
                // values, only v2_len, a point one unit from the knee along the thigh, is used
                // later, for drawing.
                OpenTK.Vector3 v2 = OpenTK.Vector3.Normalize(pointAnkle - pointKnee);//膝と足首をベクトル化
                OpenTK.Vector3 v2_len = pointKnee + v2_OLD * 1f;//1mの長さの単位ベクトル
                //内積
                double INNERPRODUCT = OpenTK.Vector3.Dot(v2_OLD, v2);

                //cosΘを求める
                double ANGLE = Math.Acos(INNERPRODUCT) * 180 / Math.PI;
                ANGLE = (float)ANGLE;

                double Hip_Angle = 0;
                //股関節を利用して体幹の垂直線を求める
                OpenTK.Vector3 Hip_line_Vector3 = OpenTK.Vector3.Normalize(opositeHip - pointHip);//股関節軸のベクトル化
                // For the right leg the hip line is reversed so both sides point the same way
                // across the pelvis before the heading is measured.
                if (side == Side.Right)
                {
                    //右計測の場合は、ベクトルが逆になるのでそれを補正する
                    Hip_line_Vector3 = OpenTK.Vector3.Normalize(pointHip - opositeHip);
                }
                //高さ情報を消して、前後左右軸のみのベクトルにする
                OpenTK.Vector3 HipLine_y0 = new OpenTK.Vector3(Hip_line_Vector3.X, 0, Hip_line_Vector3.Z);
                //体幹の垂直線を計測するために、基本軸のベクトルを用意する
                OpenTK.Vector3 BasicAxis_Vector3 = new OpenTK.Vector3(1, 0, 0);
                //円弧生成
                if ((int)side == 0)
                {
                    // The heading is measured against the X direction, at the given hip when side
                    // casts to 0 and at the opposite hip otherwise.
                    Hip_Angle = _3D_geometric.DrawArc_On_BasicPlaneAngle(pointHip, pointHip + BasicAxis_Vector3, pointHip + HipLine_y0, MainWindow.axisLength, 3, 30, Math.PI, true, debug_paint);
                }
                else
                {
                    Hip_Angle = _3D_geometric.DrawArc_On_BasicPlaneAngle(opositeHip, opositeHip + BasicAxis_Vector3, opositeHip + HipLine_y0, MainWindow.axisLength, 3, 30, Math.PI, true, debug_paint);
                }

                //角度完了求めたRAD変換
                OpenTK.Matrix3 rotate = new OpenTK.Matrix3
                (new OpenTK.Vector3((float)Math.Cos(Hip_Angle), 0, +(float)Math.Sin(Hip_Angle)),
                 new OpenTK.Vector3(0, 1, 0),
                 new OpenTK.Vector3((float)-Math.Sin(Hip_Angle), 0, (float)Math.Cos(Hip_Angle)));

                //スケルトンの座標を回転を行う
                OpenTK.Vector3 Hip_rotate = pointHip * rotate;
                // The matrix turns points about the Y axis by Hip_Angle radians; its middle row is
                // the unit Y vector, so heights are kept.
                OpenTK.Vector3 Knee_rotate = pointKnee * rotate;
                OpenTK.Vector3 Ankle_rotate = pointAnkle * rotate;

                //回転した後の座標を回転する前の座標に位置に戻す
                OpenTK.Vector3 Vector_Hip = pointHip - Hip_rotate;
                // Moving from Hip_rotate toward pointHip by their distance lands on pointHip, and
                // knee and ankle get the same offset, so the leg is turned about the hip rather
                // than about the origin.
                Vector_Hip.Normalize();
                float hip_Knee_Distant = (float)_3D_geometric.CheckDistant(pointHip, Hip_rotate);

                OpenTK.Vector3 Hip_actually = Hip_rotate + Vector_Hip * hip_Knee_Distant;
                OpenTK.Vector3 Knee_actually = Knee_rotate + Vector_Hip * hip_Knee_Distant;
                OpenTK.Vector3 Ankle_actually = Ankle_rotate + Vector_Hip * hip_Knee_Distant;
                // debug_paint is fixed to false above, so these helper shapes are not drawn.
                if (debug_paint)
                {
                    //回転後座標軸
                    _3D_geometric.Sphere(System.Drawing.Color.Red, Hip_actually.X, Hip_actually.Y, Hip_actually.Z, 0.05f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Red, Knee_actually.X, Knee_actually.Y, Knee_actually.Z, 0.05f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Red, Hip_actually.X, Hip_actually.Y, Hip_actually.Z, Knee_actually.X, Knee_actually.Y, Knee_actually.Z, 0.05f, 10, 255);

                    _3D_geometric.Sphere(System.Drawing.Color.Red, Ankle_actually.X, Ankle_actually.Y, Ankle_actually.Z, 0.05f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Red, Knee_actually.X, Knee_actually.Y, Knee_actually.Z, 0.05f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Red, Ankle_actually.X, Ankle_actually.Y, Ankle_actually.Z, Knee_actually.X, Knee_actually.Y, Knee_actually.Z, 0.05f, 10, 255);
                }

                //膝と足首のベクトルを作る
                //角度を求める前に尺度を合わせて原点をずせる

                //座標と原点(0,0,0)間baseの角度
                double Basecos = Math.PI;//3.14、180度

                OpenTK.Vector3 BeforeKnee = new OpenTK.Vector3(Knee_actually.X - Hip_actually.X, Knee_actually.Y - Hip_actually.Y, Knee_actually.Z - Hip_actually.Z);
                BeforeKnee.Normalize();

                OpenTK.Vector3 AfterKnee = new OpenTK.Vector3(Ankle_actually.X - Knee_actually.X, Ankle_actually.Y - Knee_actually.Y, Ankle_actually.Z - Knee_actually.Z);
                AfterKnee.Normalize();

                //尺度合わせ
                OpenTK.Vector3 Ankle_Axis = Knee_actually;
                // Both probe points lie 2 units from the knee, Knee_Axis along the thigh direction
                // and Hip_Axis along the shank direction. Both take the knee's X, which projects
                // the two directions onto the plane through the knee perpendicular to X.
                OpenTK.Vector3 Knee_Axis = (Knee_actually + BeforeKnee * 2);
                Knee_Axis.X = Ankle_Axis.X;
                OpenTK.Vector3 Hip_Axis = (Knee_actually + (AfterKnee) * 2);
                Hip_Axis.X = Ankle_Axis.X;

                if (debug_paint)
                {
                    _3D_geometric.Sphere(System.Drawing.Color.Orange, Knee_Axis.X, Knee_Axis.Y, Knee_Axis.Z, 0.1f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Orange, Ankle_Axis.X, Ankle_Axis.Y, Ankle_Axis.Z, 0.1f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Orange, Knee_Axis.X, Knee_Axis.Y, Knee_Axis.Z, Ankle_Axis.X, Ankle_Axis.Y, Ankle_Axis.Z, 0.05f, 10, 255);

                    _3D_geometric.Sphere(System.Drawing.Color.Orange, Hip_Axis.X, Hip_Axis.Y, Hip_Axis.Z, 0.1f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Orange, Ankle_Axis.X, Ankle_Axis.Y, Ankle_Axis.Z, 0.1f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Orange, Hip_Axis.X, Hip_Axis.Y, Hip_Axis.Z, Ankle_Axis.X, Ankle_Axis.Y, Ankle_Axis.Z, 0.05f, 10, 255);
                }

                //実際の角度
                double angle = _3D_geometric.DrawArc_On_BasicPlaneAngle(Ankle_Axis, Knee_Axis, Hip_Axis, 2, 2, 50, Basecos, false, debug_paint);
                // The radians from the arc helper, with a base of π, are converted to degrees and
                // negated; for example, -0.5236 rad gives 30°.
                angle = -(float)((angle) * 180 / Math.PI);
                ANGLE = angle;
                //ここまでが三次元の計算部分だけど、処理速度が遅くなるので、NetFrameが安定しない時もある。
                if (paint)
                {
                    // The knee arc is drawn with the final ANGLE, using v2_len as the point on the
                    // thigh side.
                    _3D_geometric.Arc_line(pointKnee, v2_len, pointAnkle, ANGLE, 1, 50);//膝
                }

                return (float)ANGLE;
            }
            catch (Exception E)
            {
                // After logging, execution falls through to return 0.
                LogOut.WriteLine(E.Message + System.Environment.NewLine + E.StackTrace, LogOut.LogLevel.Debug);
            }
            return 0;
        }

    }
}
