// Replacement for the OpenCvSharp 2 C++ API points the Hough line finder names in full
// (OpenCvSharp.CPlusPlus.Point and Point2f); OpenCvSharp4 holds their successors as OpenCvSharp.Point/Point2f.
namespace OpenCvSharp.CPlusPlus
{
    public struct Point
    {
        public int X;
        public int Y;
        public Point(int x, int y) { X = x; Y = y; }
    }

    public struct Point2f
    {
        public float X;
        public float Y;
        public Point2f(float x, float y) { X = x; Y = y; }
    }
}
