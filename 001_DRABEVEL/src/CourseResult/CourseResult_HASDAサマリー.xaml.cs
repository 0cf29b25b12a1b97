/*
 * WPF course result view built from XAML markup whose analysis and output overrides have empty
 * bodies, so calling them does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZXing;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_HASDAサマリー.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_HASDAサマリー : CourseResult_Base
    {
        public CourseResult_HASDAサマリー()
        {
            InitializeComponent();
        }

    #region コース固有の 出力データセッティング

        /// <summary>
        /// Does not call base.StartAnalyze, so no analysis runs.
        /// </summary>
        public override void StartAnalyze()
        {

        }
        /// <summary>
        /// Likewise skips the base output step, so nothing is produced.
        /// </summary>
        public override void OutPutResult()
        {

        }
    #endregion
    }
}
