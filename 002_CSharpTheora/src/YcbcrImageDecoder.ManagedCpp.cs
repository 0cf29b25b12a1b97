/*
 * Holds three plane descriptors that Decoder.Decode overwrites to refer to the decoder's own
 * frame, then converts that frame back to BGR32. The descriptors own no pixel memory, so
 * _CppDestructor deletes only the structs, and ToBGR32 gives a picture only after a Decode.
 */
namespace CSharp_Theora
{
    public unsafe partial  class YCbCrImageDecoder
    {
         public int Width;
         public int Height;

        
         internal th_img_plane* Y;
         internal th_img_plane* Cb;
         internal th_img_plane* Cr;

        /// <summary>Empty planes that Decoder.Decode points at its decoded frame.</summary>
        public YCbCrImageDecoder(int width, int height)
        {
            Width = width;
            Height = height;
            Y = Native.New<th_img_plane>();
            Cb = Native.New<th_img_plane>();
            Cr = Native.New<th_img_plane>();
        }

        /// <summary>Writes the decoded picture as top-down BGR32 (4 x Width x Height bytes).</summary>
        public void ToBGR32(byte[] bgr)
        {
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    // Inverse BT.601: Y=235 with Cb=Cr=128 gives c = 298*219 = 65262, and
                    // (65262+128)>>8 = 255 on every channel; Y=16 gives 0.
                    int c = 298 * (Y->data[y * Y->stride + x] - 16);
                    // y>>1 and x>>1 select the chroma sample shared by each 2x2 luma block.
                    int d = Cb->data[(y >> 1) * Cb->stride + (x >> 1)] - 128;
                    int e = Cr->data[(y >> 1) * Cr->stride + (x >> 1)] - 128;
                    int i = 4 * (y * Width + x);
                    bgr[i] = Clamp((c + 516 * d + 128) >> 8);
                    bgr[i + 1] = Clamp((c - 100 * d - 208 * e + 128) >> 8);
                    bgr[i + 2] = Clamp((c + 409 * e + 128) >> 8);
                    bgr[i + 3] = 255;
                }
        }

        private static byte Clamp(int v)
        {
            // Saturates the shifted sums, which can drop below 0 or exceed 255 for strong colours.
            return (byte)(v < 0 ? 0 : v > 255 ? 255 : v);
        }
        private void _CppDestructor()
        {
            if (Y == null) return;
            Native.delete(Y);
            Native.delete(Cb);
            Native.delete(Cr);
            Y = null; Cb = null; Cr = null;
        }

    }
}
