/*
 * Builds the 4:2:0 input frames the Encoder consumes. CreateFromBGR32 allocates a luma plane at
 * the 16-padded frame size plus two half-size chroma planes, then fills them from a 32-bit BGR
 * picture. Luma is computed per pixel; each chroma sample averages a 2x2 block.
 */
namespace CSharp_Theora
{
    public unsafe partial  class YCbCrImage
    {
         public int Width;
         public int Height;

        
         internal th_img_plane* Y;
         internal th_img_plane* Cb;
         internal th_img_plane* Cr;

        private YCbCrImage(int width, int height)
        {
            Width = width;
            Height = height;
            // Same rounding as the encoder's frame size, so 100x75 gives 112x80 luma and 56x40
            // chroma planes.
            int w = width + 15 & ~15, h = height + 15 & ~15;
            Y = Plane(w, h);
            Cb = Plane(w >> 1, h >> 1);
            Cr = Plane(w >> 1, h >> 1);
        }

        private static th_img_plane* Plane(int width, int height)
        {
            th_img_plane* p = Native.New<th_img_plane>();
            // Stride equals width, so rows are packed without gaps.
            p->width = p->stride = width;
            p->height = height;
            p->data = (byte*)System.Runtime.InteropServices.Marshal.AllocHGlobal(width * height);
            return p;
        }

        /// <summary>
        /// Converts a top-down BGR32 picture (stride 4 x width) to BT.601 4:2:0 planes sized for
        /// the encoder's frame.
        /// </summary>
        public static YCbCrImage CreateFromBGR32(System.IntPtr pointer, int width, int height)
        {
            YCbCrImage image = new YCbCrImage(width, height);
            byte* bgr = (byte*)pointer;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    byte* p = bgr + 4 * (y * width + x);
                    // Studio-range luma: white gives (220*255+128)>>8 + 16 = 235, and black gives
                    // 16.
                    image.Y->data[y * image.Y->stride + x] = (byte)(((66 * p[2] + 129 * p[1] + 25 * p[0] + 128) >> 8) + 16);
                }
            // (n+1)/2 covers a trailing odd row or column: height 75 yields 38 chroma rows.
            for (int y = 0; y < (height + 1) / 2; y++)
                for (int x = 0; x < (width + 1) / 2; x++)
                {
                    int b = 0, g = 0, r = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        // Min clamps to the last row and column, so an odd-sized picture's edge
                        // block repeats its edge pixels instead of reading past the picture.
                        byte* p = bgr + 4 * (System.Math.Min(2 * y + (i >> 1), height - 1) * width + System.Math.Min(2 * x + (i & 1), width - 1));
                        b += p[0]; g += p[1]; r += p[2];
                    }
                    // r, g and b are sums of four pixels, so the shift is 10 (256 times 4) and 512
                    // rounds; for grey the coefficients cancel to 0, giving 128.
                    image.Cb->data[y * image.Cb->stride + x] = (byte)(((-38 * r - 74 * g + 112 * b + 512) >> 10) + 128);
                    image.Cr->data[y * image.Cr->stride + x] = (byte)(((112 * r - 94 * g - 18 * b + 512) >> 10) + 128);
                }
            return image;
        }

        private void _CppDestructor()
        {
            if (Y == null) return;
            Native.free(Y->data);
            Native.delete(Y);
            Native.free(Cb->data);
            Native.delete(Cb);
            Native.free(Cr->data);
            Native.delete(Cr);
            Y = null; Cb = null; Cr = null;
        }
       
       
   
    }
}
