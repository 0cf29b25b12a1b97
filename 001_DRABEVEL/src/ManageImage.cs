/*
 * Turns WPF drawings and image sources into PNG files and moves images between WPF bitmap types
 * and System.Drawing bitmaps. The WPF paths lay out an Image control at the wanted size and render
 * it into a 96-DPI Pbgra32 RenderTargetBitmap. They mirror the result with a TransformedBitmap
 * when asked, then PNG-encode it. Crossing to System.Drawing goes through an encoded in-memory
 * stream, and the decoded bitmap is then copied so it no longer depends on that stream.
 * SaveDrawingToFile and LoadPngFileToBitmap log their failures through LogOut at Debug level; the
 * other methods let exceptions reach the caller.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Kinect;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Media.Media3D;

namespace DRABEVEL
{
    public class ManageImage
    {
        public static void SaveDrawingToFile(System.Windows.Media.Drawing drawing, string fileName, double scale, bool flip = false)
        {
            // Wraps the drawing in a DrawingImage and calls the ImageSource overload, so both
            // overloads share its scaling, flipping and error logging.
            SaveDrawingToFile(new DrawingImage(drawing), fileName, scale, flip);
        }

        /// <summary>
        /// Errors end in a Debug-level log entry, so with LogOut's default Normal level a failed
        /// save leaves nothing in the log.
        /// </summary>
        public static void SaveDrawingToFile(ImageSource imageSource, string fileName, double scale = 1, bool flip = false)
        {
            try
            {
                //***********************************
                //* Build image container for render
                //***********************************
                System.Windows.Controls.Image image = new System.Windows.Controls.Image() { Source = imageSource };

                //Set appropriate scale
                double ScaleWidth = imageSource.Width * scale;
                // Example: a 400 by 300 source with scale 0.5 is laid out and rendered at 200 by
                // 150.
                double ScaleHeight = imageSource.Height * scale;
                // Arranging gives the control a layout size of the scaled source. A source that is
                // not a bitmap is rendered below at this size.
                image.Arrange(new Rect(0, 0, ScaleWidth, ScaleHeight));

                //**********************************
                //* Flip horizontal if it is needed
                //**********************************
                if (flip == true)
                {
                    // This flip only affects a layout pass. The transform is cleared again before
                    // rendering, and the mirroring that reaches the file is done by the
                    // TransformedBitmap below.
                    image.LayoutTransform = new ScaleTransform(-1, 1);//Horizontal flipping
                    image.UpdateLayout(); //Refresh render's properties
                    image.LayoutTransform = null; //Restore the original state for next renders...                    
                }

                //*******************************************
                //* Render the image to disk like PNG format
                //*******************************************
                //Define a png container
                PngBitmapEncoder pngImage = new PngBitmapEncoder();

                // A bitmap is encoded as is, scaled and mirrored by a transform when asked; any
                // other source (a DrawingImage) is rendered at the scaled size, then mirrored.
                BitmapSource bitmap = imageSource as BitmapSource;
                if (bitmap == null)
                {
                    // Fractional sizes are truncated, so 200.7 becomes 200 pixels. A size under
                    // one pixel makes the constructor throw, which ends in the catch.
                    RenderTargetBitmap rtb = new RenderTargetBitmap((int)ScaleWidth, (int)ScaleHeight, 96d, 96d, PixelFormats.Pbgra32);
                    rtb.Render(image);
                    // The cast gives both branches of the conditional the common type
                    // BitmapSource.
                    bitmap = flip ? (BitmapSource)new TransformedBitmap(rtb, new ScaleTransform(-1, 1)) : rtb;
                }
                else if (scale != 1 || flip)
                    bitmap = new TransformedBitmap(bitmap, new ScaleTransform(flip ? -scale : scale, scale));
                // The PNG holds a single frame.
                pngImage.Frames.Add(BitmapFrame.Create(bitmap));

                //Delete file if exist and create class to saving
                if (File.Exists(fileName))
                    File.Delete(fileName);
                
                // The using block closes the file once Save has written the frame.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    //Saving the file
                    pngImage.Save(fileStream);
                }
            }
            catch (Exception ex)
            {
                //Write error to log
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Renders imageSource fitted inside a background bitmap that is loaded from an embedded
        /// resource. It draws the render centred on that background and saves the composite as PNG.
        /// There is no catch here, so a missing resource or a failed save reaches the caller.
        /// </summary>
        public static void SaveDrawingToFile_WithBackgroundImage(ImageSource imageSource, string backgroundImage_Resource, string fileName, bool flip = false)
        {
            //Get image from embedded resource
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Bitmap BackgroundImage;

            // Copying into a new Bitmap lets both the stream and the first bitmap be disposed; a
            // GDI+ bitmap read from a stream otherwise needs that stream kept open.
            using (Stream fileStream = assembly.GetManifestResourceStream(backgroundImage_Resource))
            {
                using (Bitmap streamImage = new Bitmap(fileStream))
                    BackgroundImage = new Bitmap(streamImage);
            }

            double ScaleHeight = imageSource.Height;
            double ScaleWidth = imageSource.Width;
            // Fits the source while keeping its aspect ratio. A source smaller than the background
            // in both directions is enlarged: it takes the full background width, or the full
            // height if that width makes it too tall. Example on 800 by 600: a 400 by 200 source
            // gets height 800*200/400 = 400, which fits, so it becomes 800 by 400. A 200 by 300
            // source would get 1200, which is too tall, so it becomes 600*200/300 = 400 by 600.
            if (imageSource.Width < BackgroundImage.Width && imageSource.Height < BackgroundImage.Height)
            {
                double tmp = (double)BackgroundImage.Width * (double)imageSource.Height / (double)imageSource.Width;
                if (tmp <= BackgroundImage.Height)
                {
                    ScaleHeight = tmp;
                    ScaleWidth = BackgroundImage.Width;
                }
                else
                {
                    tmp = (double)BackgroundImage.Height * (double)imageSource.Width / (double)imageSource.Height;
                    ScaleWidth = tmp;
                    ScaleHeight = BackgroundImage.Height;
                }
            }
            else
            {
                // Otherwise the source is only shrunk. If it is too wide it is narrowed to the
                // background width, and if it is then still too tall it is scaled to the
                // background height. Example on 800 by 600: 1600 by 800 becomes 800 by 400, and
                // 400 by 900 becomes 266.7 by 600. A source that fits in one direction and exactly
                // matches the other keeps its size.
                if (imageSource.Width > BackgroundImage.Width)
                {
                    ScaleHeight = (double)BackgroundImage.Width * (double)imageSource.Height / (double)imageSource.Width;
                    ScaleWidth = BackgroundImage.Width;
                }
                if (ScaleHeight > BackgroundImage.Height)
                {
                    // Uses the values left by the width step, so both reductions keep the source's
                    // ratio.
                    ScaleWidth = (double)BackgroundImage.Height * (double)ScaleWidth / (double)ScaleHeight;
                    ScaleHeight = BackgroundImage.Height;
                }
            }

            //***********************************
            //* Build image container for render
            //***********************************
            System.Windows.Controls.Image image = new System.Windows.Controls.Image() { Source = imageSource };

            //Set appropriate scale
            double ScaleWidth2 = ScaleWidth;
            double ScaleHeight2 = ScaleHeight;
            // Lays the control out at the fitted size so the render below covers width by height
            // pixels.
            image.Arrange(new Rect(0, 0, ScaleWidth2, ScaleHeight2));

            //**********************************
            //* Flip horizontal if it is needed
            //**********************************
            if (flip == true)
            {
                image.LayoutTransform = new ScaleTransform(-1, 1);//Horizontal flipping
                image.UpdateLayout(); //Refresh render's properties
                image.LayoutTransform = null; //Restore the original state for next renders...                    
            }

            // Truncated to whole pixels, so 266.7 becomes 266.
            int width = (int)ScaleWidth2;
            int height = (int)ScaleHeight2;
            RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, 96d, 96d, PixelFormats.Pbgra32);
            rtb.Render(image);

            //************************************//
            //* Encode the rendered image like 
            //* PNG format.
            //************************************//
            PngBitmapEncoder pngImage2 = new PngBitmapEncoder();
            // Mirrored horizontally when flip is set; otherwise the render is encoded as it is.
            pngImage2.Frames.Add(BitmapFrame.Create(flip ? (BitmapSource)new TransformedBitmap(rtb, new ScaleTransform(-1, 1)) : rtb));

            //***********************************
            //* Adapt background image with back scene.
            //***********************************
            Bitmap my_bitmap;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The PNG round trip through memory turns the WPF render into a System.Drawing
                // bitmap, and the copy detaches it from the stream before the stream is disposed.
                pngImage2.Save(memoryStream);
                using (Bitmap streamBitmap = new Bitmap(memoryStream))
                    my_bitmap = new Bitmap(streamBitmap);
            }

            //Draw the rendered image centered on the background
            Graphics g = Graphics.FromImage(BackgroundImage);
            // The offsets use integer division before the float cast. Placing 266 pixels on 800
            // gives (800 - 266) / 2 = 267, and an odd difference drops the half pixel.
            g.DrawImage(my_bitmap, (float)((BackgroundImage.Width - my_bitmap.Width) / 2), (float)((BackgroundImage.Height - my_bitmap.Height) / 2), my_bitmap.Width, my_bitmap.Height);


            //Save image
            //Delete file if it exist
            if (File.Exists(fileName))
                File.Delete(fileName);

            // The composite is held in the background bitmap, so that bitmap is what gets saved.
            BackgroundImage.Save(fileName, ImageFormat.Png);
        }

        /// <summary>
        /// Serialises LoadPngFileToBitmap calls; no other method here takes this lock.
        /// </summary>
        static object thisLock = new object();
        public static BitmapImage LoadPngFileToBitmap(string path)
        {
            try
            {
                lock (thisLock)
                {
                    // Uri needs an absolute path or URI. A relative path throws
                    // UriFormatException, which ends in the catch and a null result.
                    Uri uri = new Uri(path);
                    BitmapImage image = new BitmapImage(uri);
                    // Only the clone is returned. It is frozen below, which lets threads other
                    // than its creator read it.
                    BitmapImage val = image.Clone();
                    image = null;
                    uri = null;
                    val.Freeze();// Force UI to release the handle when image is PNG... only for saving memory processing...
                    return val;
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                // Callers get null for any load failure and must handle it.
                return null;
            }
        }

        //***** Conert Drawing/Image *******/

        public static BitmapSource ToBitmapSource(DrawingImage source)
        {
            // Draws the DrawingImage into a visual at its own Width and Height, then renders that
            // visual into a 96-DPI bitmap. The drawing context must be closed before rendering, or
            // the visual holds no content.
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            drawingContext.DrawImage(source,
                new Rect(new System.Windows.Point(0, 0), new System.Windows.Size(source.Width, source.Height)));
            drawingContext.Close();

            // The pixel size is the source's size truncated, so a drawing 10.9 units wide becomes
            // 10 pixels wide.
            var target = new RenderTargetBitmap((int)source.Width, (int)source.Height, 96, 96, PixelFormats.Pbgra32);
            target.Render(drawingVisual);

            return target;
        }

        public static DrawingImage ToDrawingImage(BitmapSource source)
        {
            // The bounds use pixel counts; only at 96 DPI do they equal the source's Width and
            // Height.
            Rect bounds = new Rect(0, 0, source.PixelWidth, source.PixelHeight);

            ImageDrawing drawing = new ImageDrawing(source, bounds);

            return new DrawingImage(drawing);
        }

        public static System.Drawing.Bitmap Grid_To_SystemDrawingBitmap(System.Windows.Controls.Grid grid)
        {
            // The size comes from the grid's Width and Height properties rather than its layout
            // result, truncated to whole pixels.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)(grid.Width), (int)(grid.Height), 96, 96, PixelFormats.Pbgra32);
            rtb.Render(grid);

            PngBitmapEncoder png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(rtb));

            using (MemoryStream stream = new MemoryStream())
            {
                png.Save(stream);
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(stream))
                {
                    // The copy survives the using blocks; the stream is emptied before it is
                    // disposed.
                    System.Drawing.Bitmap v = new System.Drawing.Bitmap(bmp);
                    stream.SetLength(0);
                    return v;
                }
            }
        }

        public static System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                // Encodes to BMP in memory and copies the decoded bitmap, so the result no longer
                // depends on the stream.
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                return new System.Drawing.Bitmap(bitmap);
            }
        }

        /// <summary>
        /// Writes a copy of the image at src_filePath to des_filePath, with every pixel exactly
        /// equal to src_color, alpha included, replaced by des_color. The source bitmap stays open
        /// until the using block ends, so des_filePath has to differ from src_filePath.
        /// </summary>
        public static void ChangeMapColor(string src_filePath, System.Drawing.Color src_color, string des_filePath, System.Drawing.Color des_color)
        {
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(src_filePath))
            {
                ColorMap[] colorMap = new ColorMap[1];
                colorMap[0] = new ColorMap();
                colorMap[0].OldColor = src_color;
                colorMap[0].NewColor = des_color;

                ImageAttributes attributes = new ImageAttributes();
                attributes.SetRemapTable(colorMap);

                System.Drawing.Bitmap result = new System.Drawing.Bitmap(image.Width, image.Height);

                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result);

                System.Drawing.Rectangle rectAux = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);

                // Drawing the whole source rectangle, measured in pixels, into a rectangle of the
                // same size applies the remap table without rescaling.
                g.DrawImage(image, rectAux, 0, 0, rectAux.Width, rectAux.Height, System.Drawing.GraphicsUnit.Pixel, attributes);

                result.Save(des_filePath);

                result.Dispose();
            }
        }
    }
}
