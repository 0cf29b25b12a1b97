/*
 * A dialog window that shows a score breakdown: a header plus five rows, each pairing a value with
 * a text, all set by the caller after construction.
 */
using System.Windows;

namespace DRABEVEL.CourseResult.CourseResult_ADLアウトカム評価コース
{
    /// <summary>
    /// CourseResult_ADLアウトカム評価_ScoreInfoWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADLアウトカム評価_ScoreInfoWindow : Window
    {
        public CourseResult_ADLアウトカム評価_ScoreInfoWindow()
        {
            // Builds the named text elements from the XAML; every setter below writes to those
            // fields, so they would be null without this call.
            this.InitializeComponent();
        }

        /// <summary>
        /// Only the second and third header elements are set from code; the caller's strings are
        /// assigned as given, unchecked.
        /// </summary>
        public void SetHeader(string value, string text)
        {
            this.txt_header_2.Text = value;
            this.txt_header_3.Text = text;
        }

        /// <summary>
        /// Each SetLevelN writes its pair to row N, and calling it again overwrites the earlier
        /// values.
        /// </summary>
        public void SetLevel1(string value, string text)
        {
            this.txt_line1_value.Text = value;
            this.txt_line1_text.Text = text;
        }

        public void SetLevel2(string value, string text)
        {
            this.txt_line2_value.Text = value;
            this.txt_line2_text.Text = text;
        }
        public void SetLevel3(string value, string text)
        {
            this.txt_line3_value.Text = value;
            this.txt_line3_text.Text = text;
        }
        public void SetLevel4(string value, string text)
        {
            this.txt_line4_value.Text = value;
            this.txt_line4_text.Text = text;
        }
        public void SetLevel5(string value, string text)
        {
            this.txt_line5_value.Text = value;
            this.txt_line5_text.Text = text;
        }
    }
}
