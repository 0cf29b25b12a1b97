/*
 * A WPF measurement window that draws frontal-plane balance guides over a 3D skeleton and writes a
 * posture score CSV from one recorded body frame. The constructor's typeScreen value (0 live, 1 or
 * 2 playback) decides the title prefix, whether Paint draws anything, and which MeasureHelper slot
 * is cleared on close. Paint and UpdateInfo share the updateInfo flag, so the order in which the
 * host calls them decides when WriteInfo_Thread runs. RecordMaxScore calls GetJointValues to read
 * a single frame from the folder's .kb body file, then writes one labelled row per metric, first
 * as coordinate differences and then as plane angles.
 */
using OpenTK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 所作美RangeOfMotion_前額面静止立位.xaml の相互作用ロジック
    /// </summary>
    public partial class 所作美RangeOfMotion_前額面静止立位 : Window, MeasureControl
    {

        private MeasureControlType measureType;
        public MeasureControlType MeasureType
        {
            get { return this.measureType; }
        }

        /// <summary>
        /// Screen slot chosen at construction: 0 is the live view, 1 and 2 are the two playback
        /// views. Paint draws only for 1, and Window_Closed uses it to null the matching
        /// MeasureHelper field.
        /// </summary>
        private byte typeScreen;

        /// <summary>
        /// Besides the window caption, this text names the score file that RecordMaxScore writes,
        /// as "&lt;title&gt;_score.csv".
        /// </summary>
        private string title;

        private string windowsTitle;

        #region プロパティ

        /// <summary>
        /// When false, left-button presses on the window do nothing, so the window stays where it
        /// is.
        /// </summary>
        public bool IsMovable { get; set; }

        /// <summary>
        /// CancelAutoStopTime checks this for null before it stops and releases it.
        /// </summary>
        private DispatcherTimer automaticStop_Timer;

        #endregion

        #region コンストラクタ



        /// <summary>
        /// Stores the caption text and screen slot, then builds windowsTitle from the slot's
        /// source: the LIVE prefix or the name of the file loaded in playback slot 1 or 2.
        /// </summary>
        public 所作美RangeOfMotion_前額面静止立位(string title, byte typeScreen)
        {
            InitializeComponent();
            this.title = title;
            this.typeScreen = typeScreen;
            
            // A typeScreen outside 0 to 2 matches no case and leaves windowsTitle null.
            switch (typeScreen)
            {
                case 0:
                    windowsTitle = "LIVE " + title;
                    break;
                case 1:
                    windowsTitle = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    windowsTitle = WorkSpace.playFileName2 + " " + title;
                    break;
            }

        }



        #endregion

        #region Overrideメソッド
        private bool updateInfo = true; //初めだけ強制的に更新されるようにしなければ、値が0になったままになっている。updateInfo!=value[UpdateInfo]にしたくない
        #endregion

        #region コントロールイベント
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called from the left-button-down handler, where the button is still
            // pressed, as DragMove requires.
            if (this.IsMovable)
            {
                this.DragMove();
            }
        }

        //画面の配置の更新等で強制的に更新させる
        public void ForceUpdateFlag()
        {
            // Setting the flag makes the next UpdateInfo call go straight to WriteInfo_Thread,
            // even if Paint has just cleared it.
            updateInfo = true;
        }

        #endregion

        #region 画面表示処理

        //それぞれの値を計算して表示
        public void UpdateInfo(SpheresList sphereList)
        {
            // Paint clears updateInfo after every draw, so if the host calls Paint and UpdateInfo
            // in turn, the first UpdateInfo after a Paint only sets the flag again and the next
            // one runs WriteInfo_Thread. While the flag stays true, every call runs
            // WriteInfo_Thread and leaves the flag set.
            if (updateInfo)
            {
                WriteInfo_Thread();
                return;
            }
            else
                updateInfo = true;
        }

        //描画処理　点や直線などの描画
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {

            // Only playback slot 1 gets guide lines. Live and slot 2 fall to default and draw
            // nothing, but updateInfo is still cleared below.
            switch (typeScreen)
            {
                case 1:
                    // Each pair of spheres (4 and 8, 12 and 16, 13 and 17) gets a red line along
                    // the actual pair and an orange level line for comparison.
                    PaintBalanceLine(sphereList.GetPositionSphere(4), sphereList.GetPositionSphere(8));
                    PaintBalanceLine(sphereList.GetPositionSphere(12), sphereList.GetPositionSphere(16));
                    PaintBalanceLine(sphereList.GetPositionSphere(13), sphereList.GetPositionSphere(17));

                    //首傾き左右・首が前に出ている・上体の傾き（前後・左右）
                    Vector3 top_p1 = sphereList.GetPositionSphere(0);
                    // Builds a plumb line from sphere 0 through sphere 20. It takes sphere 0's X
                    // and Z so the line is vertical, and doubles the height gap beyond sphere 20.
                    // For example, Y values of 0.9 and 1.4 give an end point at 1.4 + 0.5 = 1.9.
                    Vector3 top_p2 = sphereList.GetPositionSphere(20);
                    top_p2.X = top_p1.X;
                    top_p2.Z = top_p1.Z;
                    top_p2.Y = top_p2.Y + (top_p2.Y - top_p1.Y);

                    // The orange vertical lets a viewer see how far sphere 20 and the head-side
                    // points lean off the line above sphere 0.
                    _3D_geometric.Line(System.Drawing.Color.Orange, top_p1.X, top_p1.Y, top_p1.Z, top_p2.X, top_p2.Y, top_p2.Z, 255, 10);

                    break;
                default:
                    break;
            }

            updateInfo = false;
        }
        /// <summary>
        /// Draws two lines for a pair of points: the pair as measured (red) and a level line at the
        /// higher of the two Y values (orange). Both lines are stretched 3 units past each end so
        /// the tilt between them is easy to see.
        /// </summary>
        private void PaintBalanceLine(Vector3 p1, Vector3 p2)
        {
            // Copies p2's depth onto p1 so both lines lie in one Z plane and only the X/Y tilt
            // shows. p1 and p2 are value copies, so the caller's spheres are untouched.
            p1.Z = p2.Z;
            Vector3 Cal = new Vector3(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
            Cal.Normalize();
            // Moving 3 unit-direction steps out from each end lengthens the red line without
            // changing its slope.
            Vector3 p3 = p2 + 3 * Cal;
            Vector3 p4 = p1 - 3 * Cal;
            // Raises the lower point to the higher Y. For example, Y values of 1.36 and 1.40 both
            // become 1.40, which makes the second line level.
            if (p1.Y < p2.Y)
                p1.Y = p2.Y;
            else
                p2.Y = p1.Y;

            // The direction is worked out again after levelling because the Y difference is now
            // zero, so Cal2 lies along X (and Z).
            Vector3 Cal2 = new Vector3(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
            Cal2.Normalize();
            Vector3 p5 = p2 + 3 * Cal2;
            Vector3 p6 = p1 - 3 * Cal2;

            _3D_geometric.Line(System.Drawing.Color.Red, p4.X, p4.Y, p4.Z, p3.X, p3.Y, p3.Z, 255, 10);
            // p6's Y is taken from p5. Because the levelled points share one Y and Cal2 has no Y
            // part, the two are equal and the orange line stays horizontal.
            _3D_geometric.Line(System.Drawing.Color.Orange, p6.X, p5.Y, p6.Z, p5.X, p5.Y, p5.Z, 255, 10);





        }
        //2D画面の配置の描画
        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }

        //それぞれの値を計算して表示
        private void WriteInfo_Thread()
        {

        }

        #endregion

        #region 終了処理

        //ウィンドウが削除されたときのイベント メインウィンドウでNullにする
        private void Window_Closed(object sender, EventArgs e)
        {
            // Releases the MeasureHelper reference for this window's slot so the host no longer
            // sends frames to a closed window.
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
                default:
                    break;
            }
            // Closing any of the measurement windows clears the shared live comment text.
            WorkSpace.liveComment = "";
        }

        #endregion

        #region 記録
        /// <summary>
        /// Writes a two-column CSV (metric label, value) into the recording folder. The values come
        /// from the single frame that GetJointValues reads from that folder. An exception stops
        /// writing at the metric where it happens; it is logged at Debug level and the rows already
        /// written stay in the file.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;
            try
            {

                // The file name joins the folder path and the window title with a backslash, so a
                // title with characters that are not allowed in file names makes the constructor
                // throw into the catch below.
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");


                var columns = new CsvRow();
                // The header text comes from application resources. TryFindResource returns null
                // for a missing key, and ToString on that throws before any row is written.
                columns.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                columns.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                writer.WriteRow(columns);


                // If the body file could not be read, GetJointValues still returns its list, so
                // the rows below are computed from whatever that list holds.
                SpheresList sphereList = GetJointValues(path);

                // One CsvRow is reused for every line, so each block clears it first. Without
                // Clear, each row would carry the cells of every row before it.
                columns.Clear();
                columns.Add("首左右傾き");
                // Plain coordinate differences between two spheres, written with three decimals.
                // The sign shows which side sphere 3 lies on relative to sphere 20 along X.
                double score = sphereList.GetPositionSphere(3).X - sphereList.GetPositionSphere(20).X;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("首前に出ている");
                score = sphereList.GetPositionSphere(3).Z - sphereList.GetPositionSphere(20).Z;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("体幹左右の傾き");
                score = sphereList.GetPositionSphere(20).X - sphereList.GetPositionSphere(0).X;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("肩の全額面での角度");
                score = sphereList.GetPositionSphere(4).Y - sphereList.GetPositionSphere(8).Y;
                // Height differences are multiplied by 100 and rounded to whole numbers. For
                // example, 0.0347 becomes 3.47 and is written as "3".
                columns.Add((score * 100).ToString("N0"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("肩の水平面での角度");
                score = sphereList.GetPositionSphere(4).Z - sphereList.GetPositionSphere(8).Z;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("腰の全額面での角度");
                score = sphereList.GetPositionSphere(12).Y - sphereList.GetPositionSphere(16).Y;
                columns.Add((score * 100).ToString("N0"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("腰の水平面での角度");
                score = sphereList.GetPositionSphere(12).Z - sphereList.GetPositionSphere(16).Z;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("体幹前後の傾き");
                score = sphereList.GetPositionSphere(20).Z - sphereList.GetPositionSphere(0).Z;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("大腿部の角度_左");
                // Angle of the 12–13 segment, using a fixed 1280×720 size and the _180 division.
                // The right-side call below differs only in the eleventh argument, which is true
                // there.
                score = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 12, 13, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("大腿部の角度_右");
                score = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 16, 17, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("大転子_前方");
                // The 0–20 segment angle is taken with the _270 division, while the thigh segments
                // use _180, before their difference is taken.
                double score_A = sphereList.DrawCompareBonesOnPlane(2, -1, -1,  0, 20, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._270, false, false);
                double score_B = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 12, 13, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                double score_C = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 16, 17, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                // The mean of the left and right thigh angles is subtracted from the trunk angle.
                // For example, 95 minus the mean of 10 and 14 gives 83.
                double score_B_C = (score_B + score_C) / 2;
                columns.Add((score_A - score_B_C).ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("肩が前に出ている_左");
                score = sphereList.GetPositionSphere(20).Z - sphereList.GetPositionSphere(4).Z;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("肩が前に出ている_右");
                score = sphereList.GetPositionSphere(20).Z - sphereList.GetPositionSphere(8).Z;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("手が前に出ている_左");
                score = sphereList.GetPositionSphere(0).Z - sphereList.GetPositionSphere(6).Z;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("手が前に出ている_右");
                score = sphereList.GetPositionSphere(0).Z - sphereList.GetPositionSphere(10).Z;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("脛が平行か_左");
                score = sphereList.GetPositionSphere(13).X - sphereList.GetPositionSphere(14).X;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("脛が平行か_右");
                score = sphereList.GetPositionSphere(17).X - sphereList.GetPositionSphere(18).X;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("膝の角度");
                var p1 = sphereList.GetPositionSphere(17);
                var p2 = sphereList.GetPositionSphere(16);
                var p3 = sphereList.GetPositionSphere(18);

                // Zeroing X projects all three points onto the Y/Z plane, so this angle ignores
                // sideways bend. The right side (17, 16, 18) and the left side (13, 12, 14) are
                // averaged in the row.
                score_A = _3D_geometric.CalculateAngle(new Vector3(0, p1.Y, p1.Z), new Vector3(0, p2.Y, p2.Z), new Vector3(0, p3.Y, p3.Z));

                p1 = sphereList.GetPositionSphere(13);
                p2 = sphereList.GetPositionSphere(12);
                p3 = sphereList.GetPositionSphere(14);

                score_B = _3D_geometric.CalculateAngle(new Vector3(0, p1.Y, p1.Z), new Vector3(0, p2.Y, p2.Z), new Vector3(0, p3.Y, p3.Z));

                score = (score_A + score_B) / 2;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("膝の全額面での角度");
                score = sphereList.GetPositionSphere(13).Y - sphereList.GetPositionSphere(17).Y;
                columns.Add((score * 100).ToString("N0"));
                writer.WriteRow(columns);

                // Each body level (ankle, shoulder, waist, knee) is reduced to the mean depth of
                // its left and right spheres. Each row below subtracts a level from the ankle
                // depth and scales by 100, as the height rows do.
                float ankle_z = (sphereList.GetPositionSphere(14).Z + sphereList.GetPositionSphere(18).Z) / 2.0f;
                float cervical_34_z = (sphereList.GetPositionSphere(4).Z + sphereList.GetPositionSphere(8).Z) / 2.0f;
                float waist_z = (sphereList.GetPositionSphere(12).Z + sphereList.GetPositionSphere(16).Z) / 2.0f;
                float knee_z = (sphereList.GetPositionSphere(13).Z + sphereList.GetPositionSphere(17).Z) / 2.0f;

                columns.Clear();
                columns.Add("肩が足首と比較して前に出ている");
                // A positive value means the shoulder average has a smaller Z than the ankle
                // average. For example, 0.52 − 0.47 = 0.05 is written as "5".
                score = ankle_z - cervical_34_z;
                columns.Add((score * 100).ToString("N0"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("腰が足首と比較して前に出ている");
                score = ankle_z - waist_z;
                columns.Add((score * 100).ToString("N0"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("膝が足首と比較して前に出ている");
                score = ankle_z - knee_z;
                columns.Add((score * 100).ToString("N0"));
                writer.WriteRow(columns);





                columns.Clear();
                columns.Add("首左右傾き2");
                // The rows ending in 2 repeat the earlier metrics as plane angles. Each measures
                // the segment between the last two spheres against a reference direction from the
                // origin: (0,1,0) for the vertical ones and (±1,0,0) for the horizontal ones. Each
                // passes a range value and a handedness that differ from row to row.
                score = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(20), sphereList.GetPositionSphere(3), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("首前に出ている2");
                score = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(20), sphereList.GetPositionSphere(3), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("体幹左右の傾き2");
                score = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(0), sphereList.GetPositionSphere(20), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("肩の全額面での角度2");
                // The shoulder and waist frontal angles use the (-1,0,0) reference with the
                // right-side sphere as the segment start. The matching horizontal rows use (1,0,0)
                // with the left-side sphere first.
                score = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), sphereList.GetPositionSphere(8), sphereList.GetPositionSphere(4), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add((score).ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("肩の水平面での角度2");
                score = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), sphereList.GetPositionSphere(4), sphereList.GetPositionSphere(8), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("腰の全額面での角度2");
                score = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), sphereList.GetPositionSphere(16), sphereList.GetPositionSphere(12), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add((score).ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("腰の水平面での角度2");
                score = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), sphereList.GetPositionSphere(12), sphereList.GetPositionSphere(16), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("体幹前後の傾き2");
                score = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(0), sphereList.GetPositionSphere(20), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("大腿部の角度_左2");
                score = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(13), sphereList.GetPositionSphere(12), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("大腿部の角度_右2");
                score = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(17), sphereList.GetPositionSphere(16), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("大転子_前方2");
                score_A = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(0), sphereList.GetPositionSphere(20), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                score_B = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(13), sphereList.GetPositionSphere(12), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                score_C = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(17), sphereList.GetPositionSphere(16), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                score_B_C = (score_B + score_C) / 2;
                columns.Add((score_A - score_B_C).ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("肩が前に出ている_左2");
                score = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), sphereList.GetPositionSphere(20), sphereList.GetPositionSphere(4), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("肩が前に出ている_右2");
                score = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), sphereList.GetPositionSphere(20), sphereList.GetPositionSphere(8), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("手が前に出ている_左2");
                score = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), sphereList.GetPositionSphere(0), sphereList.GetPositionSphere(6), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("手が前に出ている_右2");
                score = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), sphereList.GetPositionSphere(0), sphereList.GetPositionSphere(10), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("脛が平行か_左2");
                score = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(14), sphereList.GetPositionSphere(13), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("脛が平行か_右2");
                score = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), sphereList.GetPositionSphere(18), sphereList.GetPositionSphere(17), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("膝の角度2");
                p1 = sphereList.GetPositionSphere(17);
                p2 = sphereList.GetPositionSphere(16);
                p3 = sphereList.GetPositionSphere(18);


                // Here the reference is a joint segment (p1 to p2) rather than a fixed axis, and
                // it is compared with p1 to p3. It passes Math.PI * 2 where the other rows pass
                // Math.PI.
                score_A = _3D_geometric.Caluculate_SagittalPlaneAngle(p1, p2, p1, p3, Math.PI * 2, _3D_geometric.AngleDirection.RightHandThread);


                p1 = sphereList.GetPositionSphere(13);
                p2 = sphereList.GetPositionSphere(12);
                p3 = sphereList.GetPositionSphere(14);


                score_B = _3D_geometric.Caluculate_SagittalPlaneAngle(p1, p2, p1, p3, Math.PI * 2, _3D_geometric.AngleDirection.RightHandThread);

                score = (score_A + score_B) / 2;
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);

                columns.Clear();
                columns.Add("膝の全額面での角度2");
                score = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), sphereList.GetPositionSphere(17), sphereList.GetPositionSphere(13), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                columns.Add(score.ToString("N3"));
                writer.WriteRow(columns);
            }
            catch(Exception ex)
            {
                // Only the message and stack trace are logged. No error reaches the caller, so a
                // short file is the only sign that something failed.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // Closes the file in every case, including when the constructor succeeded but a
                // later row threw.
                if(writer!=null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }


        SpheresList GetJointValues(string path)
        {
            // Starts a Bone-type list. Every read error below is logged and this list is still
            // returned, filled or not.
            SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
            long length = 0;
            long offset = 0;
            //固定値
            System.TimeSpan _elapsedTime = System.TimeSpan.Zero;
            //取り込むデータ
            Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
            // Output buffers that PlayFileGeneric_GetFrame fills with one frame: body bits,
            // joints, hand states and orientations.
            ushort trackedBodyBit = 0;
            List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>> jointsList = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>>();
            List<Microsoft.Kinect.HandState> leftHandStates = new List<Microsoft.Kinect.HandState>();
            List<Microsoft.Kinect.HandState> rightHandStates = new List<Microsoft.Kinect.HandState>();
            List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>> jointOrientationsList = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>>();

            FileStream stream = null;
            try
            {
                // The starting format version is passed by reference to the open call, which may
                // replace it with the version found in the file before the frame is read.
                byte version = 3;
                List<long> offsets = new List<long>();
                // The file name is built from the first 21 characters of the folder name after the
                // last backslash. For example, a folder named with 25 characters gives
                // "Kinect-Body-" plus its first 21 characters and ".kb". A shorter folder name
                // makes Substring throw, which is logged below.
                var filePath = Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");
                // The returned key indexes the offsets list filled by the open call, and the
                // stream is moved there so that exactly one frame is read from that position.
                var key = BodyFile.PlayFileGeneric_Open(filePath, ref stream, ref offsets, ref version);
                stream.Seek(offsets[(int)key], SeekOrigin.Begin);
                BodyFile.PlayFileGeneric_GetFrame(version, stream, ref length, ref offset, ref _elapsedTime, ref floorClipPlane, ref trackedBodyBit, jointsList, leftHandStates, rightHandStates, jointOrientationsList);
            }
            catch(Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // The stream is closed even when opening or reading failed partway, as long as it
                // was assigned.
                if(stream!=null)
                    stream.Close();
            }

            try
            {
                short bodyID = 0;
                // The body index is chosen from the loaded joints for this screen slot and passed
                // on when the frame's joints are copied into sphereList.
                bodyID = KinectDrive.CalculateBodyID(this.typeScreen, jointsList);
                MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, jointsList, leftHandStates, rightHandStates, bodyID);
            }
            catch(Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            // Returns the list even when loading failed, so callers cannot tell a read error from
            // a successful read.
            return sphereList;
        }
        

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on the main window's dispatcher thread: it activates the main window and gives
            // it focus back once this window appears.
            MainWindow.myMainWindows.Dispatcher.Invoke(
                                    System.Windows.Threading.DispatcherPriority.Normal,
                                    (Action)(() =>
                                    {
                                        MainWindow.myMainWindows.Activate();
                                        // Setting Topmost on and then off brings the main window
                                        // to the front without leaving it above other windows.
                                        MainWindow.myMainWindows.Topmost = true;
                                        MainWindow.myMainWindows.Topmost = false;
                                        MainWindow.myMainWindows.Focus();
                                    }
                                    ));

        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The same hand-back happens after every mouse release on this window, so keyboard
            // input goes back to the main window after a click or drag here.
            MainWindow.myMainWindows.Dispatcher.Invoke(
                                    System.Windows.Threading.DispatcherPriority.Normal,
                                    (Action)(() =>
                                    {
                                        MainWindow.myMainWindows.Activate();
                                        MainWindow.myMainWindows.Topmost = true;
                                        MainWindow.myMainWindows.Topmost = false;
                                        MainWindow.myMainWindows.Focus();
                                    }
                                    ));
        }

        public void Reset()
        {
        }

        #region 空欄の自動停止

        public void CancelAutoStopTime()
        {
            // The null check lets this be called any number of times. After the first call the
            // field is null and later calls do nothing.
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        #endregion

    }
}
