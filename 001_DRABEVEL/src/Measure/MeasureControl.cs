using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// Which sphere list a measurement window reads: JOINT (the default) gets the body joints
    /// painted by OpenTK_Body, MARKER the marker spheres; the others name the window's own mode.
    /// </summary>
    public enum MeasureControlType
    {
        JOINT = 0,
        MARKER,
        KINECT,
        BODY,
        BONE,
        SKELTON,
        ANGLE_Y_10,
        ANALYSIS,
        ReachTest,
        立ち座り
    }

    /// <summary>
    /// A measurement window that MeasureHelper opens for the live view or a player
    /// (measureControlLive / measureControlPlay1 / measureControlPlay2) and that OpenTK_Body feeds
    /// every frame. The window members are those MeasureHelper moves, shows and closes.
    /// </summary>
    public interface MeasureControl
    {
        MeasureControlType MeasureType { get; }
        bool IsMovable { get; set; }

        void ForceUpdateFlag();
        void UpdateInfo(SpheresList sphereList);
        void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami);
        void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami);
        void RecordMaxScore(string path);
        void Reset();
        void CancelAutoStopTime();

        Window Owner { get; set; }
        WindowStartupLocation WindowStartupLocation { get; set; }
        Visibility Visibility { get; set; }
        double Top { get; set; }
        double Left { get; set; }
        double Height { get; set; }
        double Width { get; set; }
        Dispatcher Dispatcher { get; }
        event EventHandler Closed;
        void Show();
        void Hide();
        void Close();
    }
}
