/*
 * Adds SelectedFrame and guide-line handling to 歩行計測_2019. The constructor saves the main window's
 * four guide-line settings and applies fixed values, and Window_Closing writes the saved values
 * back before the base close runs.
 */
using System.Windows.Media.Media3D;
using Microsoft.Kinect;
using System.Windows;
using System.ComponentModel;

using DRABEVEL.Measure;

namespace DRABEVEL.Measure.運動機能計測
{
    /// <summary>
    /// ADL運動機能計測_演習_歩行計測.xaml の相互作用ロジック
    /// </summary>
    internal class 歩行計測 : 歩行計測_2019, MeasureControlExtend
    {
        /// <summary>
        /// Stays -1 unless a subclass sets it; the setter is protected so subclasses can.
        /// </summary>
        public long SelectedFrame { get; protected set; } = -1;


        float alpha_guide_lines;
        float width_guide_lines;
        int num_guide_lines;
        bool grid2DOnOff;

        public 歩行計測(string title, byte typeScreen, bool isAutoStop, bool isSpecialAutoStart, byte version = 1)
            : base(title, typeScreen, isAutoStop, isSpecialAutoStart, version)
        {
            alpha_guide_lines = MainWindow.alpha_guide_lines;
            num_guide_lines = MainWindow.num_guide_lines;
            width_guide_lines = MainWindow.width_guide_lines;
            grid2DOnOff = MainWindow.Grid2DOnOff;

            // Fixed guide-line values used while this window is open.
            MainWindow.alpha_guide_lines = 0.5f;
            MainWindow.num_guide_lines = 21;
            MainWindow.width_guide_lines = 1;
            MainWindow.Grid2DOnOff = true;
        }

        protected override void Window_Closing(object sender, CancelEventArgs e)
        {
            // Restores the settings saved in the constructor before the base close handler runs.
            MainWindow.alpha_guide_lines = alpha_guide_lines;
            MainWindow.num_guide_lines = num_guide_lines;
            MainWindow.width_guide_lines = width_guide_lines;
            MainWindow.Grid2DOnOff = grid2DOnOff;
            base.Window_Closing(sender, e);
        }
    }
}
