/*
 * WPF result view derived from CourseResult_Base; constructing it only loads the layout declared
 * in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZXing;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADLサマリー.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADLサマリー : CourseResult_Base
    {
        public CourseResult_ADLサマリー()
        {
            InitializeComponent();
        }
    }
}
