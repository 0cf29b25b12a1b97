namespace DRABEVEL
{
    /// <summary>Colour conversions of the 2D drawing.</summary>
    public static class ColorExtension
    {
        /// <summary>Hue (0-360 degrees), saturation and value (0-1) to R, G, B bytes.</summary>
        public static byte[] FromHSVToColor(float hue, float saturation, float value)
        {
            System.Drawing.Color color = new HSVColor(hue, saturation, value * 255f).ToRGB2();
            return new byte[] { color.R, color.G, color.B };
        }
    }
}
