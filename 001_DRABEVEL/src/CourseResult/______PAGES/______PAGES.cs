using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    /// A page of the gait-measurement summary report: the course result windows keep these pages,
    /// show or hide them, generate their content, number them and print their grids.
    /// </summary>
    public interface 歩行計測総合PAGES
    {
        Visibility Visibility { get; set; }
        bool ControlTime_ForceFinish { get; set; }
        bool IsGenerated { get; }
        void GenerateContent();
        int SetNumPage(int numPage);
        List<Visual> GetGridToPrint();
    }
}
