/*
 * Declares instance state for a partial WPF results class: a flag, a message string, and
 * twenty-five ImageSource fields named in groups with numbered suffixes. System.Windows and
 * System.Windows.Forms both define MessageBox, and the alias makes that name resolve to the WPF
 * class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Forms;

using MessageBox = System.Windows.MessageBox;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測 : CourseResult_Base
    {
        /// <summary>
        /// 他の入力画面を閉じてください。
        /// </summary>
        const string Message_OtherOpen = "入力中の画面があります。他の入力画面を閉じてから行ってください。";
        /// <summary>
        /// Starts false for every new instance, and being private, only this class's own code can
        /// change it.
        /// </summary>
        bool _refreshScore = false;
        /// <summary>
        /// Each ImageSource field is private and null until assigned.
        /// </summary>
        System.Windows.Media.ImageSource _imageSource_車いす座位姿勢_1;
        System.Windows.Media.ImageSource _imageSource_車いす座位姿勢_2;
        System.Windows.Media.ImageSource _imageSource_車いす座位姿勢_3;
        System.Windows.Media.ImageSource _imageSource_上肢_1;
        System.Windows.Media.ImageSource _imageSource_上肢_2;
        System.Windows.Media.ImageSource _imageSource_上肢_3;
        /// <summary>
        /// These groups split into left and right halves with two slots each, unlike the three-slot
        /// groups around them.
        /// </summary>
        System.Windows.Media.ImageSource _imageSource_股関節_左_1;
        System.Windows.Media.ImageSource _imageSource_股関節_左_2;
        System.Windows.Media.ImageSource _imageSource_股関節_右_1;
        System.Windows.Media.ImageSource _imageSource_股関節_右_2;
        System.Windows.Media.ImageSource _imageSource_膝関節_左_1;
        System.Windows.Media.ImageSource _imageSource_膝関節_左_2;
        System.Windows.Media.ImageSource _imageSource_膝関節_右_1;
        System.Windows.Media.ImageSource _imageSource_膝関節_右_2;
        System.Windows.Media.ImageSource _imageSource_立ち上がり動作_1;
        System.Windows.Media.ImageSource _imageSource_立ち上がり動作_2;
        System.Windows.Media.ImageSource _imageSource_立ち上がり動作_3;
        System.Windows.Media.ImageSource _imageSource_立位姿勢_1;
        System.Windows.Media.ImageSource _imageSource_立位姿勢_2;
        System.Windows.Media.ImageSource _imageSource_立位姿勢_3;
        System.Windows.Media.ImageSource _imageSource_歩行_1;
        System.Windows.Media.ImageSource _imageSource_歩行_2;
        System.Windows.Media.ImageSource _imageSource_歩行_3;
        /// <summary>
        /// This group alone reaches a fourth numbered slot and adds a separate _ALL field.
        /// </summary>
        System.Windows.Media.ImageSource _imageSource_歩行_4;
        System.Windows.Media.ImageSource _imageSource_歩行_ALL;
    }
}
