namespace DRABEVEL.Measure
{
    /// <summary>
    /// Body side a measurement is taken on (left = 0, right = 1).
    /// </summary>
    public enum Side
    {
        Left = 0,
        Right = 1
    }
}
