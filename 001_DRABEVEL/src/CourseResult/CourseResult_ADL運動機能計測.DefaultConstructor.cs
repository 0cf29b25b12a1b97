/*
 * Default constructor for a WPF result view derived from CourseResult_Base, building its
 * XAML-defined layout and nothing else.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測 : CourseResult_Base
    {
        public CourseResult_ADL運動機能計測()
        {
            InitializeComponent();
        }
    }
}
