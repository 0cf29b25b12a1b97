using OpenCvSharp;

namespace DRABEVEL
{
    public class HpgHoughParam
    {
        public bool widht_Activated = false;
        /// <summary>
        /// These defaults apply to every new instance; the probabilistic Hough method returns line
        /// segments rather than infinite lines.
        /// </summary>
        public HoughLinesMethod method = HoughLinesMethod.Probabilistic;
        public int threshold = 5;
        public double length = 5;
        public double distance = 5;
        public double near = 10;

        /// <summary>
        /// Point-to-point distance limits; the shape detection keeps pairs between 750 and 5000.
        /// </summary>
        public int minDistance = 750;                          //Min Size Point2 Distans
        public int maxDistance = 5000;                         //Max Size Point2 Distans
        public int minSize = 5;                                //Min Size Rectangle Size
        public int widht = 5000;                               //Draw max widht
    }
}
