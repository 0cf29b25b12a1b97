using System;

namespace DRABEVEL
{
    /// <summary>Colour conversions of the 2D drawing.</summary>
    public static class ColorExtension
    {
        /// <summary>Hue (0-360 degrees), saturation and value (0-1) to R, G, B bytes.</summary>
        public static byte[] FromHSVToColor(float hue, float saturation, float value)
        {
            float h = ((hue % 360f) + 360f) % 360f / 60f;
            float c = value * saturation;
            float x = c * (1f - Math.Abs(h % 2f - 1f));
            float m = value - c;
            float r, g, b;
            switch ((int)h)
            {
                case 0: r = c; g = x; b = 0; break;
                case 1: r = x; g = c; b = 0; break;
                case 2: r = 0; g = c; b = x; break;
                case 3: r = 0; g = x; b = c; break;
                case 4: r = x; g = 0; b = c; break;
                default: r = c; g = 0; b = x; break;
            }
            return new byte[] { (byte)Math.Round((r + m) * 255), (byte)Math.Round((g + m) * 255), (byte)Math.Round((b + m) * 255) };
        }
    }
}
