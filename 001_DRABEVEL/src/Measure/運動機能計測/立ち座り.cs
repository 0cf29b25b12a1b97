/*
 * Adds SelectedFrame and guide-line handling to DRABEVEL.Measure.立ち座り. The constructor saves the
 * main window's four guide-line settings and applies fixed values, and Window_Closing restores
 * them before the base close runs.
 */
using System.Windows.Media.Media3D;
using System.Windows;
using System.ComponentModel;
using DRABEVEL.Measure;
using Microsoft.Kinect;

namespace DRABEVEL.Measure.運動機能計測
{
    internal class 立ち座り : DRABEVEL.Measure.立ち座り, MeasureControlExtend
    {
        /// <summary>
        /// Private setter, so SelectedFrame keeps -1 unless this class changes it.
        /// </summary>
        public long SelectedFrame { get; private set; } = -1;
        float alpha_guide_lines;
        float width_guide_lines;
        int num_guide_lines;
        bool grid2DOnOff;

        public 立ち座り(string title, byte typeScreen, bool isAutoStop)
            : base(title, typeScreen, isAutoStop)
        {
            alpha_guide_lines = MainWindow.alpha_guide_lines;
            num_guide_lines = MainWindow.num_guide_lines;
            width_guide_lines = MainWindow.width_guide_lines;
            grid2DOnOff = MainWindow.Grid2DOnOff;

            // Fixed guide-line values for the lifetime of this window.
            MainWindow.alpha_guide_lines = 0.5f;
            MainWindow.num_guide_lines = 21;
            MainWindow.width_guide_lines = 1;
            MainWindow.Grid2DOnOff = true;
        }

        protected override void Window_Closing(object sender, CancelEventArgs e)
        {
            // Writes back the values saved in the constructor, then lets the base close continue.
            MainWindow.alpha_guide_lines = alpha_guide_lines;
            MainWindow.num_guide_lines = num_guide_lines;
            MainWindow.width_guide_lines = width_guide_lines;
            MainWindow.Grid2DOnOff = grid2DOnOff;
            base.Window_Closing(sender, e);
        }
    }
}
