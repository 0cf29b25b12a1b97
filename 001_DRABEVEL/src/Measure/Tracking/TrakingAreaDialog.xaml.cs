/*
 * Shows the areas covered by one tracked body joint or marker in a small draggable window. The
 * constructor builds the title from the screen type and either the joint name or a marker label
 * and number, then marks all four area views active. UpdateInfo stores the 3D, frontal, sagittal
 * and horizontal areas and writes them to the text fields on the UI thread. The clipboard button
 * copies each label together with its shown value.
 */
using OpenTK;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace DRABEVEL.Measure.Tracking
{
    /// <summary>
    /// TrakingAreaDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class TrakingAreaDialog : Window
    {
        /// <summary>
        /// Same ordinal mapping as in the speed dialog: index 0 names SpineBase and 24 names
        /// ThumbRight. An index outside 0 to 24 gives a null name, which concatenates as empty.
        /// </summary>
        private enum JointsNumber
        {
            SpineBase,
            SpineMid,
            Neck,
            Head,
            ShoulderLeft,
            ElbowLeft,
            WristLeft,
            HandLeft,
            ShoulderRight,
            ElbowRight,
            WristRight,
            HandRight,
            HipLeft,
            KneeLeft,
            AnkleLeft,
            FootLeft,
            HipRight,
            KneeRight,
            AnkleRight,
            FootRight,
            SpineShoulder,
            HandTipLeft,
            ThumbLeft,
            HandTipRight,
            ThumbRight
        }

        private double area3d;
        private double areaFront;
        private double areaSagittal;
        private double areaHorizontal;

        public double Get_Area3d { get { return area3d; } }
        public double Get_AreaFront { get { return areaFront; } }
        public double Get_AreaSagittal { get { return areaSagittal; } }
        public double Get_AreaHorizontal { get { return areaHorizontal; } }

        /// <summary>
        /// Point lists for each plane that callers can set; nothing in this class fills or reads
        /// them.
        /// </summary>
        public List<Vector2> Area3d_points { get; set; }
        public List<Vector2> AreaFront_points { get; set; }
        public List<Vector2> AreaSagittal_points { get; set; }
        public List<Vector2> AreaHorizontal_points { get; set; }


        /// <summary>
        /// Each property reports whether its area view is active; the constructor sets all four to
        /// true.
        /// </summary>
        public bool IsActive_3DArea { get { return this.viewData0.Active; } }
        public bool IsActive_FrontArea { get { return this.viewData1.Active; } }
        public bool IsActive_SagittalArea { get { return this.viewData2.Active; } }
        public bool IsActive_HorizontalArea { get { return this.viewData3.Active; } }


        public TrakingAreaDialog(Traking.TypeScreen typeScreen, Traking.TypeTraking typeTraking, int index)
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            switch (typeTraking)
            {
                case Traking.TypeTraking.BODY:
                    txt_title.Text = typeScreen.ToString() +"  "+Enum.GetName(typeof(JointsNumber), index) ;
                    break;
                case Traking.TypeTraking.MARKER:
                    // N0 prints the marker number as an integer with the current culture's group
                    // separators.
                    txt_title.Text = typeScreen.ToString() +"  "+ Application.Current.TryFindResource("TrakingAreaDialog_MARKER").ToString()  + index.ToString("N0");
                    break;
            }

            this.viewData0.Active = true;
            this.viewData1.Active = true;
            this.viewData2.Active = true;
            this.viewData3.Active = true;
        }

        /// <summary>
        /// 現在の値を更新する
        /// </summary>
        public void UpdateInfo(double area3d, double areaFront, double areaSagittal, double areaHorizontal)
        {
            // The fields are stored before the UI update so the Get_ properties return the newest
            // values. The Invoke then runs synchronously on the window's UI thread, so callers may
            // run on other threads.
            this.area3d = area3d;
            this.areaFront = areaFront;
            this.areaSagittal = areaSagittal;
            this.areaHorizontal = areaHorizontal;

            this.Dispatcher.Invoke(new Action(() => {
                // N2 rounds to two decimals: 0.4567 shows as "0.46m2".
                txtData0_Now.Text = area3d.ToString("N2") + "m2";
                txtData1_Now.Text = areaFront.ToString("N2") + "m2";
                txtData2_Now.Text = areaSagittal.ToString("N2") + "m2";
                txtData3_Now.Text = areaHorizontal.ToString("N2") + "m2";
            }));
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage clipBoardManage = new _2DTextDisplay_ClipBoardManage();
            // Unlike in the speed dialog, the first line here also carries a value. Each of the
            // four labels is joined to its shown value by a full-width space, one pair per line.
            clipBoardManage.Add( txtData0_Name.Text.ToString() +"　"+ txtData0_Now.Text.ToString()+Environment.NewLine +
                              txtData1_Name.Text.ToString() + "　" + txtData1_Now.Text.ToString() + Environment.NewLine +
                              txtData2_Name.Text.ToString() + "　" + txtData2_Now.Text.ToString() + Environment.NewLine +
                              txtData3_Name.Text.ToString() + "　" + txtData3_Now.Text.ToString()+ Environment.NewLine);
            clipBoardManage.CopyToclipBoard = true;
            clipBoardManage.Flush();
        }
    }
}
