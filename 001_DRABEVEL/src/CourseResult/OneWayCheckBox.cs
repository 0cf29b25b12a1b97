using System.Windows.Controls;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// 表示専用のチェックボックス。状態は IsChecked を通してコードからだけ変わり、
    /// クリックしても切り替わらない。
    /// </summary>
    public class OneWayCheckBox : CheckBox
    {
        protected override void OnToggle()
        {
        }
    }
}
