/*
 * Decodes QR codes from System.Drawing bitmaps and renders text as QR code images for WPF.
 * Decoding can be switched off with IsEnable. A successful read is kept in shared static state and
 * raised as an event. A failed read returns null, or a fixed message string if an exception
 * occurs. Generation first tries QR version 4, then version 5, and converts the bitmap to an
 * ImageSource through BitMapTransform.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using System.Printing;

namespace DRABEVEL.Lib
{
    static class QR_Reader_Helper
    {

        public delegate void Send_QRreadedText(string text);
        public static event Send_QRreadedText Send_QRreadedTextEvent;

        public static bool IsEnable = true;
        private static string readedText = "";
        public static string ReadedText { get { return readedText; } }

        public static string ExtractQRCodeMessageFromImage(System.Drawing.Bitmap bitmap)
        {
            // When disabled, it returns null without changing ReadedText or raising the event.
            if (!IsEnable) return null;

            try
            {

                // The luminance factory ignores its argument and always wraps the bitmap passed to
                // this method, which GlobalHistogramBinarizer then thresholds with one global
                // histogram.
                var barcodeReader = new BarcodeReader(null, (newbitmap) => new BitmapLuminanceSource(bitmap), (luminance) => new GlobalHistogramBinarizer(luminance)) { };

                barcodeReader.Options.TryHarder = true;
                // With a new list holding only QR_CODE, TryHarder's extra scanning is spent on
                // that single format.
                barcodeReader.Options.PossibleFormats = new List<BarcodeFormat>();
                barcodeReader.Options.PossibleFormats.Add(BarcodeFormat.QR_CODE);
                var result = barcodeReader.Decode(bitmap);

                if (result != null)
                {
                    readedText = result.Text;

                    // Listeners are notified only on a successful decode, on the UI thread (KinectDrive
                    // decodes on a worker); the last read text stays in ReadedText afterwards.
                    Application.Current.Dispatcher.Invoke(() => Send_QRreadedTextEvent?.Invoke(readedText));
                    return readedText;
                }
                
                return null;
            }
            catch
            {
                // This message comes back in place of null, but it is not stored in ReadedText and
                // no event fires.
                return "Exception. QRCode couldn't be detected.";
            }

        }

        public static ImageSource GenerateQRCode(string text)
        {
            // Version 4 at error correction level L fixes the symbol's capacity, so text too long
            // for it makes Write throw and falls through to the version 5 attempt.
            BarcodeWriter qRCodeWriter = new BarcodeWriter() { Format = BarcodeFormat.QR_CODE, Options = { Height = 400, Width = 400, Margin = 1 } };
            qRCodeWriter.Options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            qRCodeWriter.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.L);
            qRCodeWriter.Options.Hints.Add(EncodeHintType.QR_VERSION, 4);
            System.Drawing.Bitmap cc;
            try
            {
                cc = qRCodeWriter.Write(text);
            }
            catch (Exception)
            {
                try
                {
                    // A new writer is built because calling Hints.Add again with QR_VERSION on the
                    // existing dictionary would throw on the duplicate key.
                    qRCodeWriter = new BarcodeWriter() { Format = BarcodeFormat.QR_CODE, Options = { Height = 400, Width = 400, Margin = 1 } }; 
                    qRCodeWriter.Options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
                    qRCodeWriter.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.L);
                    qRCodeWriter.Options.Hints.Add(EncodeHintType.QR_VERSION, 5);
                    cc = qRCodeWriter.Write(text);
                }
                catch
                {
                    // If the text fits neither version, cc stays null and the method returns null.
                    cc = null;
                }
            }

            
            if (cc != null)
            {
                return BitMapTransform.ToBitmapSource(cc);
            }
            return null; 

        }

        public static string GenerateQRCodeInfo_Version1(string code, string filePath)
        {
            // Fields are joined with commas and not escaped, so code "A7" and path "x.png" give
            // "AKIRA,1,A7,x.png".
            return "AKIRA,1," + code + "," + filePath;
        }
    }
}
