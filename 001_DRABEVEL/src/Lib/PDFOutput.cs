using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRABEVEL.Lib
{
    /// <summary>
    /// 帳票PDFの自動出力：出力フォルダの設定と、ページ画像からのPDF作成。
    /// </summary>
    class PDFOutput
    {
        /// <summary>
        /// 設定ファイルに書かれたPDF出力フォルダ。CSVの出力フォルダと同じく CSV_Output.GetCsvOutputDirectory で読む。
        /// 未設定、または作れないときは ""。フォルダを作れずエラーを表示したときは errorShown が true。
        /// </summary>
        public static string GetPdfOutputDirectory(out bool errorShown)
        {
            const string settingFileName = "DRABEVEL_PDF_OutputFolderPath.txt";
            string directory = CSV_Output.GetCsvOutputDirectory(settingFileName);
            // フォルダが設定されているのに "" なら、作れずにエラーを表示している。
            string setting_file = Path.Combine(HpgSettings.m_HpgAppDataFolder, "JalraLor", settingFileName);
            errorShown = directory == "" && File.Exists(setting_file) && File.ReadAllText(setting_file) != "";
            return directory;
        }

        /// <summary>
        /// 帳票の各ページを画像にし、１ページずつ（JPEG、96dpi の大きさ）PDFに書く。大きさのないページは飛ばす。
        /// </summary>
        public static void WriteImagesPdf(string path, IEnumerable<Visual> visuals)
        {
            List<BitmapSource> pages = visuals.Select(RenderPage).Where(b => b != null).ToList();
            var offsets = new List<long>();
            using (var stream = new FileStream(path, FileMode.Create))
            {
                Action<string> write = s => { byte[] b = Encoding.ASCII.GetBytes(s); stream.Write(b, 0, b.Length); };
                Action<int> begin = n => { offsets.Add(stream.Position); write(n + " 0 obj\n"); };

                write("%PDF-1.4\n");
                begin(1);
                write("<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");

                var kids = new StringBuilder();
                for (int i = 0; i < pages.Count; i++) kids.Append((3 + i * 3) + " 0 R ");
                begin(2);
                write("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>\nendobj\n");

                for (int i = 0; i < pages.Count; i++)
                {
                    int page = 3 + i * 3, content = page + 1, image = page + 2;
                    // 96dpi の画素を 72dpi のポイントへ。
                    double w = pages[i].PixelWidth * 72.0 / 96.0, h = pages[i].PixelHeight * 72.0 / 96.0;
                    string size = w.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + h.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

                    var encoder = new JpegBitmapEncoder { QualityLevel = 90 };
                    encoder.Frames.Add(BitmapFrame.Create(pages[i]));
                    byte[] jpeg;
                    using (var ms = new MemoryStream()) { encoder.Save(ms); jpeg = ms.ToArray(); }

                    begin(page);
                    write("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + size + "] /Resources << /XObject << /Im0 " + image + " 0 R >> >> /Contents " + content + " 0 R >>\nendobj\n");

                    string draw = "q " + size.Replace(" ", " 0 0 ") + " 0 0 cm /Im0 Do Q";
                    begin(content);
                    write("<< /Length " + draw.Length + " >>\nstream\n" + draw + "\nendstream\nendobj\n");

                    begin(image);
                    write("<< /Type /XObject /Subtype /Image /Width " + pages[i].PixelWidth + " /Height " + pages[i].PixelHeight +
                          " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + jpeg.Length + " >>\nstream\n");
                    stream.Write(jpeg, 0, jpeg.Length);
                    write("\nendstream\nendobj\n");
                }

                long xref = stream.Position;
                write("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long o in offsets) write(o.ToString("D10") + " 00000 n \n");
                write("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            }
        }

        private static BitmapSource RenderPage(Visual page)
        {
            var element = page as FrameworkElement;
            if (element == null || element.ActualWidth <= 0 || element.ActualHeight <= 0) return null;

            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(element.ActualWidth), (int)Math.Ceiling(element.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            // JPEG には透過がないので、背景のないページも白の上に描く。
            var white = new DrawingVisual();
            using (DrawingContext dc = white.RenderOpen()) dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, bitmap.Width, bitmap.Height));
            bitmap.Render(white);
            bitmap.Render(page);
            return bitmap;
        }
    }
}
