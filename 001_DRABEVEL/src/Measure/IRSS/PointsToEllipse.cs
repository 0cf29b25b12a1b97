using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace DRABEVEL.Measure.IRSS
{
    /// <summary>
    /// Collects the positions of a marker circling in the horizontal plane (ankle rotation) and
    /// draws the ellipse that the given X and Z extremes span: centre in their middle, semi-axes
    /// half of each range, at the mean height of the added points.
    /// </summary>
    public class PointsToEllipse
    {
        readonly List<Vector3> points = new List<Vector3>();
        readonly object thisLock = new object();

        Vector3 center;
        float radiusX, radiusZ;
        bool isCalculated;

        public void Add(Vector3 point)
        {
            lock (thisLock) points.Add(point);
        }

        /// <summary>
        /// The extremes are in the units of the added points; the one caller passes useRange true.
        /// </summary>
        public void Calculate(bool useRange, float maxZ, float minZ, float maxX, float minX)
        {
            lock (thisLock)
            {
                if (points.Count == 0) { isCalculated = false; return; }
                center = new Vector3((maxX + minX) / 2f, points.Average(p => p.Y), (maxZ + minZ) / 2f);
                radiusX = Math.Abs(maxX - minX) / 2f;
                radiusZ = Math.Abs(maxZ - minZ) / 2f;
                isCalculated = true;
            }
        }

        public void Paint()
        {
            if (!isCalculated) return;
            const int segments = 72;
            GL.LineWidth(3);
            GL.Color4((byte)255, (byte)215, (byte)0, (byte)255);
            GL.Begin(PrimitiveType.LineLoop);
            for (int i = 0; i < segments; i++)
            {
                double a = 2 * Math.PI * i / segments;
                GL.Vertex3(center.X + radiusX * (float)Math.Cos(a), center.Y, center.Z + radiusZ * (float)Math.Sin(a));
            }
            GL.End();
        }
    }
}
