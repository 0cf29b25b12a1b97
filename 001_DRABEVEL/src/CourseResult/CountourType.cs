namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// 3Dビューの輪郭表示（ToolPanel の Depth3D の値）：front は体の輪郭（2）、back は深度の輪郭（1）。
    /// </summary>
    public static class CountourType
    {
        public const byte front = 2;
        public const byte back = 1;
    }
}
