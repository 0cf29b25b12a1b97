namespace DRABEVEL.Measure.GIR.Potential
{
    /// <summary>
    /// Keys for the qualitative gait judgement. Key_XYZ numbers the axes X, Y, Z as 0, 1, 2; given
    /// as the plane of SpheresList.DrawCompareBonesOnPlane, Z (2) is the sagittal (YZ) plane.
    /// </summary>
    public static class QualitativeJudgment
    {
        public enum Key_XYZ
        {
            X = 0,
            Y = 1,
            Z = 2
        }
    }
}
