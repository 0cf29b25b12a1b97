using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace DRABEVEL
{
    /// <summary>
    /// Turns a GDI+ bitmap (a saved result image or a GL screenshot) into a WPF bitmap for an Image.
    /// </summary>
    public class BitMapTransform
    {
        /// <summary>
        /// The pixels are copied through a PNG stream, so the result no longer needs the GDI+
        /// bitmap or its file; it is frozen, so other threads may read it.
        /// </summary>
        public BitmapSource ToWpfBitmap(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage result = new BitmapImage();
                result.BeginInit();
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
                result.Freeze();
                return result;
            }
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(System.IntPtr hObject);

        /// <summary>
        /// Copies the bitmap through a GDI handle, which is freed at once, and disposes the bitmap:
        /// callers hand over one of their own, such as a new Properties.Resources image.
        /// </summary>
        public static BitmapSource ToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            using (bitmap)
            {
                System.IntPtr hBitmap = bitmap.GetHbitmap();
                try
                {
                    return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
        }
    }
}
