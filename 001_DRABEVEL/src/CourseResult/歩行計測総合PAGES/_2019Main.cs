namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    /// The gait-summary page under its first ReportID, "_2019Main", which course files still
    /// name. It is the page that grew into _2019Main_V2, and that page shows it.
    /// </summary>
    public class _2019Main : _2019Main_V2
    {
        public _2019Main(string folderCoursePath, string fileComment, string[] folderCoursePath_Content, int numExercise)
            : base(folderCoursePath, fileComment, folderCoursePath_Content, numExercise) { }

        public _2019Main(string folderCoursePath, string fileComment, string[] folderCoursePath_Content)
            : base(folderCoursePath, fileComment, folderCoursePath_Content) { }
    }
}
