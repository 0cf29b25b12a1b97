/*
 * Builds one printable gait-report page that shows whole-body joint angles from a recorded walk,
 * along with stride, step width and walking speed read from a score CSV. The constructor fills the
 * header: title, patient code, a time parsed from the folder name, the comment and a QR code.
 * GenerateContent then loads the result table and replays each body frame of the recording, adding
 * one point per accepted frame to each of ten Series fields. On the UI thread those Series are
 * drawn into WinForms charts, rendered to images and summarised as min, max and some averages.
 * GenerateCSV writes the table and the per-frame angles to two CSV files, so it should run after
 * GenerateContent.
 */
using DRABEVEL.Lib;
using Microsoft.Kinect;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DRABEVEL.Measure;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.DataVisualization;
using Color = System.Drawing.Color;
using FontStyle = System.Drawing.FontStyle;
using Vector4 = Microsoft.Kinect.Vector4;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    /// WholeBodyJointsAngle_Main.xaml の相互作用ロジック
    /// </summary>
    public partial class WholeBodyJointsAngle_Main: UserControl, DRABEVEL.CourseResult.歩行計測総合PAGES.歩行計測総合PAGES
    {
        /// <summary>
        /// Folder list passed in by the caller; Get_ResultTable searches only the first entry for
        /// the score CSV, and an empty array leaves the table untouched.
        /// </summary>
        private  string[] _folderCoursePath_Content;

        public bool ControlTime_ForceFinish { get; set; }
        /// <summary>
        /// Set at the end of GenerateContent even when its steps only logged errors or found no
        /// usable frames, so true means the run finished, not that data was found.
        /// </summary>
        public bool IsGenerated { get; private set; }// 生成が完了しているかどうか

        /// <summary>
        /// All ten Series get one point per accepted frame, with the frame number as X and an angle
        /// in degrees as Y. They are appended in the same loop pass and a rejected frame is skipped
        /// for all of them, so index i means the same frame in every Series, which Save_chartInfo
        /// relies on.
        /// </summary>
        private Series _Serie_Knee_SagitalPlane_Left = CreateSeries( Color.Blue);// 矢状面における膝の屈曲角度（左）
        private Series _Serie_Knee_SagitalPlane_Right = CreateSeries( Color.Blue);// 矢状面における膝の屈曲角度（右）
        private Series _Serie_Knee_FrontPlane_Left = CreateSeries( Color.Red);// 前額面における膝の回旋（左）
        private Series _Serie_Knee_FrontPlane_Right = CreateSeries( Color.Red);// 前額面における膝の回旋（右）
        private Series _Serie_Leg_SagitalPlane_Left = CreateSeries( Color.Green);// 矢状面に対する足の振り（左）
        private Series _Serie_Leg_SagitalPlane_Right = CreateSeries( Color.Green);// 矢状面に対する足の振り（右）
        private Series _Serie_Arm_SagitalPlane_Left = CreateSeries( Color.Navy);// 矢状面に対する腕の振り（左）
        private Series _Serie_Arm_SagitalPlane_Right = CreateSeries( Color.Navy);// 矢状面に対する腕の振り（右）
        private Series _Serie_Spine_SagitalPlane = CreateSeries( Color.DeepSkyBlue);// 矢状面における体幹の傾き角度
        private Series _Serie_Spine_FrontPlane = CreateSeries( Color.DeepSkyBlue);// 前額面における体幹の傾き角度

        /// <summary>
        /// Fills the header controls inside Dispatcher.Invoke so they are set on the control's UI
        /// thread; each optional piece has its own try so one bad input does not stop the rest.
        /// </summary>
        public WholeBodyJointsAngle_Main(String folderCoursePath, string fileComment, string[] folderCoursePath_Content)
        {
            this.InitializeComponent();
            _folderCoursePath_Content = folderCoursePath_Content;
            this.Dispatcher.Invoke(() =>
            {
                // The course ID picks the title resource; any other course gets the gait-analysis
                // title with the page name appended.
                if (CourseResultHelper.ShowCourseXml.courseInfo.CourseID == "WALK009")
                {
                    this.txt_CourseName.Text = Application.Current.TryFindResource("walking_report_title").ToString();
                }
                else
                {
                    this.txt_CourseName.Text = Application.Current.TryFindResource("CourseResult_GaitAnalysis_Title").ToString()
                    + "「全身関節角度」";
                }
                // TryFindResource returns null for a missing key, ?. turns that into null, and
                // string concatenation treats null as empty, so only the code is shown in that
                // case.
                this.txt_patientCode.Text = Application.Current.TryFindResource("MeasureControl_Walking_CodeNo")?.ToString() + " " + WorkSpace.myPatient.Code;
                try
                {
                    // Only the first 14 characters of the folder name are used. Characters 0–3,
                    // 4–5 and 6–7 are joined with slashes, and 9–10 and 12–13 with a colon, so
                    // positions 8 and 11 are skipped. A shorter name makes Substring throw, and
                    // the catch shows the dash placeholder instead.
                    String strDate = Path.GetFileName(folderCoursePath).Substring(0, 14);
                    this.txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString()
                        + strDate.Substring(0, 4) + "/" + strDate.Substring(4, 2) + "/" + strDate.Substring(6, 2)
                        + "　" + strDate.Substring(9, 2) + ":" + strDate.Substring(12, 2);
                }
                catch
                {
                    this.txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + "　ー/ー/ー";
                }
                try
                {
                    String str = "";
                    // Keeps only the text after the last "]". If there is none, LastIndexOf gives
                    // -1, +1 gives 0, and Remove(0, 0) keeps the whole string. A null comment
                    // throws, and the empty catch leaves txt_comment as it was.
                    str = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    str = System.Text.RegularExpressions.Regex.Replace(str, @"\r\n?|\n", "");
                    this.txt_comment.Text = str;
                }
                catch { }
                //QR_Reader_Helperのフォーマットに合わせる
                string strQR = QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(folderCoursePath));
                this.img_QR.Source = QR_Reader_Helper.GenerateQRCode(strQR);
            });
        }

        /// <summary>
        /// This page takes exactly one sheet, so the next page number is the given one plus 1.
        /// </summary>
        public int SetNumPage(int numPage)
        {
            return numPage + 1;
        }

        public List<System.Windows.Media.Visual> GetGridToPrint()
        {
            // Only gridToPrint is printed, so anything placed outside it in the XAML is not part
            // of the output.
            return new List<System.Windows.Media.Visual>() { gridToPrint };
        }

        /// <summary>
        /// Writes the values GenerateContent put into the text boxes and Series. Called before
        /// GenerateContent, it writes whatever those controls hold and a chart CSV with only its
        /// header row.
        /// </summary>
        public void GenerateCSV(String saveDirectoryPath)
        {
            Save_TabletInformation(saveDirectoryPath);
            Save_chartInfo(saveDirectoryPath);
        }

        public void GenerateContent()
        {
            // If the current measure control is not a 歩行計測 instance, the recording is loaded
            // through Charge_MeasureControl on the UI thread first. A failure is only logged, and
            // generation continues.
            try
            {
                if (!(DRABEVEL.Measure.MeasureHelper.measureControlPlay1 is DRABEVEL.Measure.歩行計測))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        DRABEVEL.Measure.MeasureHelper.Charge_MeasureControl("歩行計測２", WorkSpace.playFileName1, 1, "", true, false);
                    });
                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }

            // 歩行情報を取得
            MainWindow.myMainWindows.Dispatcher.Invoke(() =>
            {
                Get_ResultTable();
            });
            //歩行情報グラフを生成
            Generate_new_chart_info();

            IsGenerated = true;
        }

        /// <summary>
        /// 新しいSeriesを作成する
        /// </summary>
        /// <param name="color">系列の色</param>
        /// <returns></returns>
        private static Series CreateSeries(Color color)
        {
            // Called from the field initialisers, so each page instance gets its own ten Series
            // objects. Points are only ever appended to them; nothing in this class clears them.
            var series = new Series();
            series.ChartType = SeriesChartType.Line;
            series.MarkerStyle = MarkerStyle.None;
            series.XValueType = ChartValueType.Double;
            series.BorderWidth = 2;
            series.Color = color;
            return series;
        }

        /// <summary>
        /// グリッド情報の取得
        /// </summary>
        private void Get_ResultTable()
        {
            try
            {
                // Only the first content folder is searched. The first file whose path contains
                // "score.csv" and does not contain ".Bak" is used, and if none matches, the three
                // text boxes keep their XAML values.
                if (this._folderCoursePath_Content.Length == 0) return;
                String scoreCSVPath = null;
                foreach (string file in Directory.GetFiles(this._folderCoursePath_Content[0]))
                {
                    if (file.Contains("score.csv") && !file.Contains(".Bak"))
                    {
                        scoreCSVPath = file;
                        break;
                    }
                }
                if (scoreCSVPath == null) return;
                using (CsvFileReader reader = new CsvFileReader(scoreCSVPath))
                {
                    CsvRow row = new CsvRow();
                    // The first ReadRow skips the header line. The loop then reuses one CsvRow and
                    // stops at the first row whose first column is "Total_Average".
                    reader.ReadRow(row);
                    while (reader.ReadRow(row))
                    {
                        if (row[0] == "Total_Average")
                        {
                            // Columns 1 and 2 are multiplied by 100 and rounded with N0. For
                            // example, "0.653" becomes 65.3 and then "65cm". Column 3 is shown
                            // unchanged with "m/分" appended. A parse failure goes to the catch,
                            // which logs it.
                            txt_stride_1.Text = (float.Parse(row[1]) * 100).ToString("N0") + "cm";
                            txt_separation_1.Text = (float.Parse(row[2]) * 100).ToString("N0") + "cm";
                            txt_velocity_1.Text = row[3] + "m/分";
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// 歩行情報グラフを生成します
        /// </summary>
        private void Generate_new_chart_info()
        {
            // dllVer is passed by ref to PlayFileGeneric_Open and then handed to every
            // PlayFileGeneric_GetFrame call, so both use the same value.
            Byte dllVer = 3;
            String strFilePath = "";
            FileStream binFileReader = null;
            // lstFramePos is filled by the open call with one seek position per frame, and the
            // loop uses it to jump straight to each frame.
            List<long> lstFramePos = new List<long>();
            List<long> lstFrameTime = new List<long>();
            Int16 personNumber_BodyID = 0;
            Int64 init_frame = 0;
            Int64 end_frame = 0;

            strFilePath = WorkSpace.workSpace_playerControl1.FileName;

            try
            {
                Int64 middleCount = 0; Int64 count_fileTimer = 0; TimeSpan nowTime = TimeSpan.Zero; Vector4 floorClipPlane;
                floorClipPlane = new Vector4();
                // These buffers are passed to each PlayFileGeneric_GetFrame call and reused for
                // every frame in the loop.
                UInt16 jpg_datasEncodeSize = 0; List<IReadOnlyDictionary<JointType, Joint>> lstJoints = new List<IReadOnlyDictionary<JointType, Joint>>(); List<HandState> lstLeftHandState = new List<HandState>(); List<HandState> lstRightHandState = new List<HandState>(); List<IReadOnlyDictionary<JointType, JointOrientation>> lstJointRotation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                SpheresList skeletalFrame2nd = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
                // Takes exactly 21 characters after the last backslash of the recording folder
                // path. A shorter name makes Substring throw, the catch below logs it, and all
                // Series stay empty, so the method returns before touching the charts.
                string filename = strFilePath.Substring(strFilePath.LastIndexOf('\\') + 1, 21);
                string kb_file_path = Path.Combine(strFilePath, "Kinect-Body-" + filename + ".kb");
                // 読み込み設定
                Int64 lastFrameNo = BodyFile.PlayFileGeneric_Open(kb_file_path, ref binFileReader, ref lstFramePos, ref dllVer);
                FileStateSave state_file = new FileStateSave(Path.Combine(strFilePath, "FileState.info"));
                // The range saved in FileState.info is used only when both its start and end are
                // non-negative; otherwise the whole recording from frame 0 to the last frame
                // number returned by the open call is replayed.
                if (state_file.fileStateInfo.Start_Frame >= 0 & state_file.fileStateInfo.End_Frame >= 0)
                {
                    init_frame = state_file.fileStateInfo.Start_Frame;
                    end_frame = state_file.fileStateInfo.End_Frame;
                }
                else
                {
                    init_frame = 0;
                    end_frame = lastFrameNo;
                }
                // The end frame is inclusive. Indexes below 0 or not covered by lstFramePos are
                // skipped. For example, with 300 stored positions and end_frame 300, frame 300 is
                // ignored because Count > i is false.
                for (Int64 i = init_frame; i <= end_frame; i++)
                {
                    if (i >= 0)
                    {
                        if (lstFramePos.Count > i)
                        {
                            binFileReader.Seek(lstFramePos[(int)i], SeekOrigin.Begin);

                            BodyFile.PlayFileGeneric_GetFrame(dllVer, binFileReader, ref middleCount, ref count_fileTimer, ref nowTime, ref floorClipPlane, ref jpg_datasEncodeSize, lstJoints, lstLeftHandState, lstRightHandState, lstJointRotation);
                            // A frame is used only if it has at least one body and a non-zero
                            // jpg_datasEncodeSize; every other frame adds no point to any Series.
                            if (lstJoints.Count >= 1 && jpg_datasEncodeSize > 0)
                            {
                                //BodyIDを取得
                                personNumber_BodyID = KinectDrive.CalculateBodyID(1, lstJoints);
                                //BodyIDごとのJointsを渡して反転させたSpheresListを作成する
                                DRABEVEL.Measure.MeasureHelper.Charge_NewJointsValues(ref skeletalFrame2nd, floorClipPlane, lstJoints, lstLeftHandState, lstRightHandState, personNumber_BodyID);
                                // These four flags are true when spheres 14, 18, 13 and 17 are not
                                // in Tracking state; the same indexes are read below as left_Foot,
                                // right_Foot, left_AnkleRight and right_AnkleRight.
                                bool judg1 = skeletalFrame2nd.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking;
                                bool judg2 = skeletalFrame2nd.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking;
                                bool judg3 = skeletalFrame2nd.GetJointTrakingState(13) != SpheresList.Sphere.JointTrackingState.Tracking;
                                bool judg4 = skeletalFrame2nd.GetJointTrakingState(17) != SpheresList.Sphere.JointTrackingState.Tracking;
                                // A frame is rejected when both feet are untracked, when one foot
                                // is untracked and sphere 0 has Z below 15, or when a foot and the
                                // ankle on the same side are both untracked. For example, left
                                // foot untracked, right tracked and Z = 20 passes the second test
                                // but is still rejected if the left ankle is also untracked.
                                if (judg1 && judg2) continue;
                                if (judg1 || judg2)
                                {
                                    if (skeletalFrame2nd.GetPositionSphere(0).Z < 15) continue;
                                }
                                if (judg1 && judg3) continue;
                                if (judg2 && judg4) continue;
                                Vector3 left_Foot = skeletalFrame2nd.GetPositionSphere(14);
                                Vector3 left_AnkleRight = skeletalFrame2nd.GetPositionSphere(13);
                                Vector3 left_KneeRight = skeletalFrame2nd.GetPositionSphere(12);

                                // 矢状面における膝の屈曲角度（左）
                                _Serie_Knee_SagitalPlane_Left.Points.AddXY(i, 180 - this.RadianToDegree(Math.Acos(((left_KneeRight.Y - left_AnkleRight.Y) * (left_Foot.Y - left_AnkleRight.Y) + (left_KneeRight.Z - left_AnkleRight.Z) * (left_Foot.Z - left_AnkleRight.Z)) / (Math.Sqrt(Math.Pow((left_KneeRight.Y - left_AnkleRight.Y), 2) + Math.Pow((left_KneeRight.Z - left_AnkleRight.Z), 2)) * Math.Sqrt(Math.Pow((left_Foot.Y - left_AnkleRight.Y), 2) + Math.Pow((left_Foot.Z - left_AnkleRight.Z), 2))))));

                                Vector3 right_Foot = skeletalFrame2nd.GetPositionSphere(18);
                                Vector3 right_AnkleRight = skeletalFrame2nd.GetPositionSphere(17);
                                Vector3 right_KneeRight = skeletalFrame2nd.GetPositionSphere(16);

                                // 矢状面における膝の屈曲角度（右）
                                _Serie_Knee_SagitalPlane_Right.Points.AddXY(i, 180 - this.RadianToDegree(Math.Acos(((right_KneeRight.Y - right_AnkleRight.Y) * (right_Foot.Y - right_AnkleRight.Y) + (right_KneeRight.Z - right_AnkleRight.Z) * (right_Foot.Z - right_AnkleRight.Z)) / (Math.Sqrt(Math.Pow((right_KneeRight.Y - right_AnkleRight.Y), 2) + Math.Pow((right_KneeRight.Z - right_AnkleRight.Z), 2)) * Math.Sqrt(Math.Pow((right_Foot.Y - right_AnkleRight.Y), 2) + Math.Pow((right_Foot.Z - right_AnkleRight.Z), 2))))));

                                // 前額面における膝の回旋（左）
                                _Serie_Knee_FrontPlane_Left.Points.AddXY(i, 180 + this.RadianToDegree(Math.Atan((left_Foot.X - left_AnkleRight.X) / (left_Foot.Y - left_AnkleRight.Y))) * -1);

                                // 前額面における膝の回旋（右）
                                _Serie_Knee_FrontPlane_Right.Points.AddXY(i, 180 + this.RadianToDegree(Math.Atan((right_Foot.X - right_AnkleRight.X) / (right_Foot.Y - right_AnkleRight.Y))));

                                // 矢状面に対する足の振り（左）
                                _Serie_Leg_SagitalPlane_Left.Points.AddXY(i, this.RadianToDegree(Math.Atan((left_AnkleRight.Z - left_KneeRight.Z) / (left_AnkleRight.Y - left_KneeRight.Y))));

                                // 矢状面に対する足の振り（右）
                                _Serie_Leg_SagitalPlane_Right.Points.AddXY(i, this.RadianToDegree(Math.Atan((right_AnkleRight.Z - right_KneeRight.Z) / (right_AnkleRight.Y - right_KneeRight.Y))));

                                Vector3 left_Wrist = skeletalFrame2nd.GetPositionSphere(5);
                                Vector3 left_Elbow = skeletalFrame2nd.GetPositionSphere(4);
                                Vector3 right_Wrist = skeletalFrame2nd.GetPositionSphere(9);
                                Vector3 right_Elbow = skeletalFrame2nd.GetPositionSphere(8);
                                // 矢状面に対する腕の振り（左）
                                _Serie_Arm_SagitalPlane_Left.Points.AddXY(i, this.RadianToDegree(Math.Atan((left_Wrist.Z - left_Elbow.Z) / (left_Wrist.Y - left_Elbow.Y))));

                                // 矢状面に対する腕の振り（右）
                                _Serie_Arm_SagitalPlane_Right.Points.AddXY(i, this.RadianToDegree(Math.Atan((right_Wrist.Z - right_Elbow.Z) / (right_Wrist.Y - right_Elbow.Y))));

                                Vector3 shoulderCenter = skeletalFrame2nd.GetPositionSphere(20);
                                Vector3 spineBase = skeletalFrame2nd.GetPositionSphere(0);
                                // 矢状面における体幹の傾き角度
                                _Serie_Spine_SagitalPlane.Points.AddXY(i, -this.RadianToDegree(Math.Atan((shoulderCenter.Z - spineBase.Z) / (shoulderCenter.Y - spineBase.Y))));

                                // 前額面における体幹の傾き角度
                                _Serie_Spine_FrontPlane.Points.AddXY(i, this.RadianToDegree(Math.Atan((shoulderCenter.X - spineBase.X) / (shoulderCenter.Y - spineBase.Y))));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }

            // 前額面における膝の回旋の平均を計算
            if (new[] { _Serie_Knee_SagitalPlane_Left, _Serie_Knee_SagitalPlane_Right, _Serie_Knee_FrontPlane_Left, _Serie_Knee_FrontPlane_Right, _Serie_Leg_SagitalPlane_Left, _Serie_Leg_SagitalPlane_Right, _Serie_Arm_SagitalPlane_Left, _Serie_Arm_SagitalPlane_Right, _Serie_Spine_SagitalPlane, _Serie_Spine_FrontPlane }.Any(s => s.Points.Count == 0)) return;
            // Averages are computed only for the two frontal knee Series and the two trunk Series,
            // which are the only ones with an average text box.
            double average_Serie_Knee_FrontPlane_Left = _Serie_Knee_FrontPlane_Left.Points.Average(X => X.YValues[0]);

            // 前額面における膝の回旋の平均を計算
            double average_Serie_Knee_FrontPlane_Right = _Serie_Knee_FrontPlane_Right.Points.Average(X => X.YValues[0]);

            // 矢状面における体幹の傾き角度の平均を計算
            double average_Serie_Spine_SagitalPlane = _Serie_Spine_SagitalPlane.Points.Average(X => X.YValues[0]);

            // 前額面における体幹の傾き角度の平均を計算
            double average_Serie_Spine_FrontPlane = _Serie_Spine_FrontPlane.Points.Average(X => X.YValues[0]);

            // UIに設定を反映
            this.Dispatcher.Invoke(() =>
            {
                // The arguments are the Y minimum, Y maximum and Y interval in degrees, then the
                // start frame as the X minimum. The X values are frame numbers, so the axis starts
                // at the first replayed frame.
                SettingChart(chart1_1, -10, 60, 10, init_frame, this._Serie_Knee_SagitalPlane_Left);
                SettingChart(chart1_2, -10, 60, 10, init_frame, this._Serie_Knee_SagitalPlane_Right);
                SettingChart(chart2_1, 150, 200, 10, init_frame, this._Serie_Knee_FrontPlane_Left);
                SettingChart(chart2_2, 150, 200, 10, init_frame, this._Serie_Knee_FrontPlane_Right);
                SettingChart(chart3_1, -40, 60, 20, init_frame, this._Serie_Leg_SagitalPlane_Left);
                SettingChart(chart3_2, -40, 60, 20, init_frame, this._Serie_Leg_SagitalPlane_Right);
                SettingChart(chart4_1, -60, 60, 20, init_frame, this._Serie_Arm_SagitalPlane_Left);
                SettingChart(chart4_2, -60, 60, 20, init_frame, this._Serie_Arm_SagitalPlane_Right);
                SettingChart(chart5, -15, 15, 5, init_frame, this._Serie_Spine_SagitalPlane);
                SettingChart(chart6, -15, 15, 5, init_frame, this._Serie_Spine_FrontPlane);

                // express_graph画像変更
                this.img_chart1_1.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart1_1);
                this.img_chart1_2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart1_2);
                this.img_chart2_1.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart2_1);
                this.img_chart2_2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart2_2);
                this.img_chart3_1.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart3_1);
                this.img_chart3_2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart3_2);
                this.img_chart4_1.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart4_1);
                this.img_chart4_2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart4_2);
                this.img_chart5.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart5);
                this.img_chart6.Source = CourseResultHelper.WinFormChart_To_BitmapImage(this.chart6);

                // Min and max come from the points' Y values and are rounded to whole degrees with
                // N0, so -0.4 shows as "-0" or "0" depending on culture formatting.
                this.txt_chart_1_1_min.Text = this._Serie_Knee_SagitalPlane_Left.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_1_1_max.Text = this._Serie_Knee_SagitalPlane_Left.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_1_2_min.Text = this._Serie_Knee_SagitalPlane_Right.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_1_2_max.Text = this._Serie_Knee_SagitalPlane_Right.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";

                this.txt_chart_2_1_min.Text = this._Serie_Knee_FrontPlane_Left.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_2_1_max.Text = this._Serie_Knee_FrontPlane_Left.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_2_1_ave.Text = average_Serie_Knee_FrontPlane_Left.ToString("N0") + "度";

                this.txt_chart_2_2_min.Text = this._Serie_Knee_FrontPlane_Right.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_2_2_max.Text = this._Serie_Knee_FrontPlane_Right.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_2_2_ave.Text = average_Serie_Knee_FrontPlane_Right.ToString("N0") + "度";

                this.txt_chart_3_1_min.Text = this._Serie_Leg_SagitalPlane_Left.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_3_1_max.Text = this._Serie_Leg_SagitalPlane_Left.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_3_2_min.Text = this._Serie_Leg_SagitalPlane_Right.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_3_2_max.Text = this._Serie_Leg_SagitalPlane_Right.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";

                this.txt_chart_4_1_min.Text = this._Serie_Arm_SagitalPlane_Left.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_4_1_max.Text = this._Serie_Arm_SagitalPlane_Left.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_4_2_min.Text = this._Serie_Arm_SagitalPlane_Right.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_4_2_max.Text = this._Serie_Arm_SagitalPlane_Right.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";

                this.txt_chart_5_min.Text = this._Serie_Spine_SagitalPlane.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_5_max.Text = this._Serie_Spine_SagitalPlane.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_5_ave.Text = average_Serie_Spine_SagitalPlane.ToString("N0") + "度";

                this.txt_chart_6_min.Text = this._Serie_Spine_FrontPlane.Points.FindMinByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_6_max.Text = this._Serie_Spine_FrontPlane.Points.FindMaxByValue().YValues[0].ToString("N0") + "度";
                this.txt_chart_6_ave.Text = average_Serie_Spine_FrontPlane.ToString("N0") + "度";
            });
        }

        private void SettingChart(System.Windows.Forms.DataVisualization.Charting.Chart chart, double minY, double maxY, double intervalY, Double minX, Series sr)
        {
            // A fixed size in pixels keeps every rendered chart image the same shape on the
            // printed page.
            chart.Width = 347;
            chart.Height = 79;

            // The chart area fills the whole chart, and the plot is inset 8% from the left and 2%
            // from the top and takes 90% of each side, which leaves room for the Y labels.
            var ca = chart.ChartAreas.Add("ChartArea1");
            ca.Position = new ElementPosition(0, 0, 100, 100);
            ca.InnerPlotPosition = new ElementPosition(8, 2, 90, 90);

            ca.AxisY.TitleFont = new Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
            ca.AxisY.LabelStyle.Font = new Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
            // The Y range is fixed per chart, so angles outside minY..maxY are drawn beyond the
            // visible plot area rather than rescaling the axis.
            ca.AxisY.Minimum = minY;
            ca.AxisY.Maximum = maxY;
            ca.AxisY.Interval = intervalY;
            ca.AxisY.IsLabelAutoFit = false;

            ca.AxisX.TitleFont = new Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
            ca.AxisX.LabelStyle.Font = new Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
            ca.AxisX.LabelStyle.Enabled = false; //下記の値が少数になるため、サイズ合わせるのに邪魔という事で削除
            // Only the X minimum is set, so the maximum comes from the chart's automatic scaling.
            // Grid lines fall every 50 frames, and the labels are hidden.
            ca.AxisX.Minimum = minX;
            ca.AxisX.Interval = 50;
            ca.AxisX.IsLabelAutoFit = false;

            // The Series object is added to the chart itself, so the same object also backs the
            // min/max texts and the chart CSV.
            chart.Series.Add(sr);
        }

        /// <summary>
        /// 弧度法⇒角度
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private double RadianToDegree(double angle) {
           // Multiplies by 180/π; for example, π/4 becomes 45.
           return angle * 180.0 / Math.PI; 
        }
        
        private void Save_TabletInformation(String saveDirectoryPath)
        {
            try
            {
                // Writes one header row and one data row to WholeBodyJointsAngle_InfoTable.csv in
                // the given folder, replacing or creating it as CsvFileWriter does. Write errors
                // are only logged.
                using (CsvFileWriter writer = new CsvFileWriter(
                    Path.Combine(saveDirectoryPath, "WholeBodyJointsAngle_InfoTable.csv")))
                {
                    CsvRow row = new CsvRow();
                    row.Add("歩幅 (cm)");
                    row.Add("足幅 (cm)");
                    row.Add("歩行速度（m/分）");
                    writer.WriteRow(row);
                    // The row object is cleared and reused. Dispatcher.Invoke runs synchronously,
                    // so it is filled before WriteRow runs.
                    row.Clear();

                    this.Dispatcher.Invoke(() =>
                    {
                        // The displayed texts are copied as they are, so the cells include their
                        // unit suffixes, such as "65cm".
                        row.Add(this.txt_stride_1.Text); //歩幅
                        row.Add(this.txt_separation_1.Text); //歩隔
                        row.Add(this.txt_velocity_1.Text); //歩行速度
                    });
                    writer.WriteRow(row);

                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }

        private void Save_chartInfo(String saveDirectoryPath)
        {
            //グラフ情報
            try
            {
                // Writes a header plus one row per point of _Serie_Knee_SagitalPlane_Left. It
                // reads the Series directly without the dispatcher, so GenerateContent should have
                // finished first.
                using (CsvFileWriter writer = new CsvFileWriter(
                    Path.Combine(saveDirectoryPath, "WholeBodyJointsAngle_ChartInfo.csv")))
                {
                    CsvRow row = new CsvRow();
                    row.Add("フレーム");
                    row.Add("膝の曲がり（左）");
                    row.Add("膝の曲がり（右）");
                    row.Add("膝の向き（左）");
                    row.Add("膝の向き（右）");
                    row.Add("脚の振り（左）");
                    row.Add("脚の振り（右）");
                    row.Add("腕の振り（左）");
                    row.Add("腕の振り（右）");
                    row.Add("体幹の傾き（前後）");
                    row.Add("体幹の傾き（左右）");
                    writer.WriteRow(row);

                    // Rounds to whole degrees with N0, so the CSV keeps less precision than the
                    // charts.
                    String fnFormat(Series sr, int h)
                    {
                        return sr.Points[h].YValues[0].ToString("N0");
                    }
                    // The same index i is used for every Series, which works because all ten
                    // Series gain their points in the same loop pass and so have equal counts.
                    for (int i = 0; i < _Serie_Knee_SagitalPlane_Left.Points.Count; i++)
                    {
                        row = new CsvRow();
                        // The first column is the frame number stored as the point's X value.
                        row.Add(_Serie_Knee_SagitalPlane_Left.Points[i].XValue.ToString());
                        row.Add(fnFormat(_Serie_Knee_SagitalPlane_Left, i));
                        row.Add(fnFormat(_Serie_Knee_SagitalPlane_Right, i));
                        row.Add(fnFormat(_Serie_Knee_FrontPlane_Left, i));
                        row.Add(fnFormat(_Serie_Knee_FrontPlane_Right, i));
                        row.Add(fnFormat(_Serie_Leg_SagitalPlane_Left, i));
                        row.Add(fnFormat(_Serie_Leg_SagitalPlane_Right, i));
                        row.Add(fnFormat(_Serie_Arm_SagitalPlane_Left, i));
                        row.Add(fnFormat(_Serie_Arm_SagitalPlane_Right, i));
                        row.Add(fnFormat(_Serie_Spine_SagitalPlane, i));
                        row.Add(fnFormat(_Serie_Spine_FrontPlane, i));
                        writer.WriteRow(row);
                    }
                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }
    }
}
