/*
 * Shows the live speed of one tracked body joint or marker in a small draggable window. The
 * constructor builds the title from the screen type and either the joint name or a marker label
 * and number. UpdateInfo stores the current, average and maximum speeds and writes them to the
 * text fields on the UI thread. The clipboard button copies the labels and the values shown as
 * plain text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRABEVEL.Measure.Tracking
{
    /// <summary>
    /// TrackingSpeedDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class TrackingSpeedDialog : Window
    {
        /// <summary>
        /// Ordinal order matters because the constructor maps the integer index to a name by value.
        /// Index 0 gives "SpineBase" and 24 gives "ThumbRight". An index outside 0 to 24 makes
        /// Enum.GetName return null, which concatenates as an empty name.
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

        private double currentSpeed;
        private double averageSpeed;
        private double maximumSpeed;

        public double Get_CurrentSpeed { get { return currentSpeed; } }
        public double Get_AverageSpeed { get { return averageSpeed; } }
        public double Get_MaximumSpeed { get { return maximumSpeed; } }

        public TrackingSpeedDialog(Traking.TypeScreen typeScreen, Traking.TypeTraking typeTraking, int index)
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            switch (typeTraking)
            {
                case Traking.TypeTraking.BODY:
                    txt_title.Text = typeScreen.ToString() + "  " + Enum.GetName(typeof(JointsNumber), index);
                    break;
                case Traking.TypeTraking.MARKER:
                    // N0 formats the marker number as an integer with the current culture's group
                    // separators, so 1234 becomes "1,234" under an English culture.
                    txt_title.Text = typeScreen.ToString() + "  " + Application.Current.TryFindResource("TrakingAreaDialog_MARKER").ToString() + index.ToString("N0");
                    break;
            }
        }

        /// <summary>
        /// 現在の値を更新する
        /// </summary>
        public void UpdateInfo(double currentSpeed, double averageSpeed, double maximumSpeed)
        {
            // The fields are set on the calling thread before the UI update, so the Get_
            // properties return the newest values as soon as this method returns.
            this.currentSpeed = currentSpeed;
            this.averageSpeed = averageSpeed;
            this.maximumSpeed = maximumSpeed;

            // Dispatcher.Invoke runs the text update synchronously on the window's UI thread, so
            // callers may run on another thread. N3 rounds to three decimals: 1.23456 shows as
            // "1.235m/s".
            this.Dispatcher.Invoke(new Action(() => {
                txtData1_Now.Text = currentSpeed.ToString("N3") + "m/s";
                txtData2_Now.Text = averageSpeed.ToString("N3") + "m/s";
                txtData3_Now.Text = maximumSpeed.ToString("N3") + "m/s";
            }));
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage clipBoardManage = new _2DTextDisplay_ClipBoardManage();
            // The first line holds only the header label txtData0_Name. After it, each speed label
            // is joined to its shown value by a full-width space, one pair per line.
            clipBoardManage.Add(txtData0_Name.Text.ToString() + Environment.NewLine +
                              txtData1_Name.Text.ToString() + "　" + txtData1_Now.Text.ToString() + Environment.NewLine +
                              txtData2_Name.Text.ToString() + "　" + txtData2_Now.Text.ToString() + Environment.NewLine +
                              txtData3_Name.Text.ToString() + "　" + txtData3_Now.Text.ToString() + Environment.NewLine);
            clipBoardManage.CopyToclipBoard = true;
            clipBoardManage.Flush();
        }
    }
}
