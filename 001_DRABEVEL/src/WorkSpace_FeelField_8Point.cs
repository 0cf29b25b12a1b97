using System;
using System.Windows;

namespace DRABEVEL
{
    /// <summary>
    /// Tool window of the eight-point field placing on a played recording. While it is open
    /// (Activated) the placed 2D points of player 1 are kept when another file is opened;
    /// IsKagami tells whether they were placed on the mirrored image.
    /// </summary>
    public class WorkSpace_FeelField_8Point : Window
    {
        public static bool Activated = false;
        public static bool IsKagami = true;

        public WorkSpace_FeelField_8Point()
        {
            Loaded += (s, e) => Activated = true;
            Closed += (s, e) => Activated = false;
        }
    }
}
