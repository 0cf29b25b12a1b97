/*
 * Converts between System.Drawing RGB colours and hue-saturation-value, keeping V on the 0 to 255
 * byte scale. Building from a Color takes the hue from GetHue and S and V from the channel
 * extremes, and ToRGB2 clamps and wraps the fields before rebuilding the channels by hue sector.
 */
using System;

namespace DRABEVEL
{
    /// <summary>
    /// A colour as hue (degrees, 0 to 360), saturation (0 to 1) and value (0 to 255). The point
    /// cloud keeps the hue and saturation of the chosen colour and sets the value from the depth.
    /// </summary>
    public class HSVColor
    {
        public float H;
        public float S;
        public float V;

        public HSVColor(System.Drawing.Color color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));
            H = color.GetHue();
            // A black colour (max 0) gets saturation 0, so there is no division by zero; R200 G100
            // B50 gives (200-50)/200 = 0.75.
            S = (max == 0) ? 0f : (max - min) / (float)max;
            V = max;
        }

        public HSVColor(float h, float s, float v)
        {
            H = h;
            S = s;
            V = v;
        }

        public System.Drawing.Color ToRGB2()
        {
            float v = Math.Max(0f, Math.Min(255f, V));
            float s = Math.Max(0f, Math.Min(1f, S));
            // Wraps any hue into 0 to 360, negatives included, so -30 becomes 330.
            float h = ((H % 360f) + 360f) % 360f;
            // Hue 90 gives sector 1 and fraction f 0.5.
            int sector = (int)(h / 60f) % 6;
            float f = h / 60f - (int)(h / 60f);
            int p = (int)Math.Round(v * (1f - s));
            int q = (int)Math.Round(v * (1f - f * s));
            int t = (int)Math.Round(v * (1f - (1f - f) * s));
            int vi = (int)Math.Round(v);
            // Sector 1 with v 200, s 0.75 and f 0.5 gives q 125 and p 50, so the colour is (125,
            // 200, 50).
            switch (sector)
            {
                case 0: return System.Drawing.Color.FromArgb(vi, t, p);
                case 1: return System.Drawing.Color.FromArgb(q, vi, p);
                case 2: return System.Drawing.Color.FromArgb(p, vi, t);
                case 3: return System.Drawing.Color.FromArgb(p, q, vi);
                case 4: return System.Drawing.Color.FromArgb(t, p, vi);
                default: return System.Drawing.Color.FromArgb(vi, p, q);
            }
        }
    }
}
