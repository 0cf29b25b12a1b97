// Replacement for the OpenCvSharp 2 C API members the Hough line finder calls (IplImage, Cv, CvSeq,
// CvMemStorage and their value types, namespace OpenCvSharp). The image work is handed on to
// OpenCvSharp4: an IplImage holds an OpenCvSharp4 Mat, and Smooth, Canny and HoughLines2 call Cv2.
using System;

namespace OpenCvSharp
{
    public enum BitDepth
    {
        U8 = 8,
        U16 = 16,
    }

    public enum SmoothType
    {
        Gaussian = 2,
    }

    public enum HoughLinesMethod
    {
        Probabilistic = 1,
    }

    public struct CvSize
    {
        public int Width;
        public int Height;
        public CvSize(int width, int height) { Width = width; Height = height; }
    }

    public struct CvPoint
    {
        public int X;
        public int Y;
        public CvPoint(int x, int y) { X = x; Y = y; }
    }

    public struct CvPoint2D32f
    {
        public float X;
        public float Y;
        public CvPoint2D32f(float x, float y) { X = x; Y = y; }
    }

    public struct CvPoint2D64f
    {
        public double X;
        public double Y;
        public CvPoint2D64f(double x, double y) { X = x; Y = y; }
    }

    public struct CvPoint3D32f
    {
        public float X;
        public float Y;
        public float Z;
        public CvPoint3D32f(float x, float y, float z) { X = x; Y = y; Z = z; }
    }

    public struct CvPoint3D64f
    {
        public double X;
        public double Y;
        public double Z;
        public CvPoint3D64f(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    // A line segment found by the probabilistic Hough transform.
    public struct CvLineSegmentPoint
    {
        public CvPoint P1;
        public CvPoint P2;
        public CvLineSegmentPoint(CvPoint p1, CvPoint p2) { P1 = p1; P2 = p2; }
    }

    // The storage a sequence was made in; OpenCvSharp4 needs none, the sequence holds its own elements,
    // so there is nothing to clear.
    public class CvMemStorage
    {
        public void Clear() { }
    }

    public class CvSeq
    {
        readonly Array elements;

        internal CvSeq(Array elements) { this.elements = elements; }

        public int Total => elements.Length;

        public T? GetSeqElem<T>(int index) where T : struct =>
            index >= 0 && index < elements.Length ? (T?)(T)elements.GetValue(index) : null;
    }

    public class IplImage
    {
        internal readonly Mat Mat;

        internal IplImage(Mat mat) { Mat = mat; }

        // Copies pixel values, row by row, into the image.
        public void CopyPixelData(ushort[] data) => Mat.SetArray(data);

        public void Smooth(IplImage dst, SmoothType type, int size1) =>
            Cv2.GaussianBlur(Mat, dst.Mat, new Size(size1, size1), 0);

        public void Canny(IplImage edges, double threshold1, double threshold2) =>
            Cv2.Canny(Mat, edges.Mat, threshold1, threshold2);

        // Probabilistic Hough transform: param1 is the least segment length, param2 the largest gap
        // joined within a segment.
        public CvSeq HoughLines2(CvMemStorage storage, HoughLinesMethod method, double rho, double theta, int threshold, double param1, double param2)
        {
            LineSegmentPoint[] found = Cv2.HoughLinesP(Mat, rho, theta, threshold, param1, param2);
            var segments = new CvLineSegmentPoint[found.Length];
            for (int i = 0; i < found.Length; i++)
                segments[i] = new CvLineSegmentPoint(new CvPoint(found[i].P1.X, found[i].P1.Y), new CvPoint(found[i].P2.X, found[i].P2.Y));
            return new CvSeq(segments);
        }
    }

    public static class Cv
    {
        public const double PI = Math.PI;

        public static IplImage CreateImage(CvSize size, BitDepth depth, int channels) =>
            new IplImage(new Mat(size.Height, size.Width, MatType.MakeType(depth == BitDepth.U16 ? MatType.CV_16U : MatType.CV_8U, channels)));

        public static CvMemStorage CreateMemStorage() => new CvMemStorage();

        // dst = src * scale, converted to dst's depth with saturation.
        public static void ConvertScale(IplImage src, IplImage dst, double scale) =>
            src.Mat.ConvertTo(dst.Mat, dst.Mat.Type(), scale);
    }
}
