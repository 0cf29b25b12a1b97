namespace DRABEVEL.Measure
{
    /// <summary>
    /// Where a measurement window's frames come from: the values of its typeScreen
    /// (noCapture: none of the screens).
    /// </summary>
    public static class CaptureDevice
    {
        public const byte live = 0;
        public const byte play1 = 1;
        public const byte play2 = 2;
        public const byte noCapture = 255;
    }
}
