/*
 * Members each gait-course result page exposes: content generation, page numbering, its printable
 * visuals, its visibility and a forced-finish flag.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    /// 歩行計測総合コースの結果画面に並べる帳票ページ。
    /// </summary>
    public interface 歩行計測総合PAGES
    {
        bool ControlTime_ForceFinish { get; set; }
        bool IsGenerated { get; }
        Visibility Visibility { get; set; }
        int SetNumPage(int numPage);
        List<Visual> GetGridToPrint();
        void GenerateContent();
    }
}
