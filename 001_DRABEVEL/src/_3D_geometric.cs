/*
 * Static OpenGL immediate-mode helpers that draw primitives for a 3D skeleton view (sphere, line,
 * cylinder, cone, arrow, rectangle, box, arcs, text labels) and do the vector math behind joint
 * angles and floor distance. Each drawing method pushes the modelview matrix, sets colour and
 * often alpha blending, emits vertices between GL.Begin and GL.End, then restores what it changed,
 * so a current GL context is needed. The three plane-angle calculators take two difference vectors
 * and call DrawArc_On_BasicPlaneAngle with painting off, so measuring and drawing an arc share one
 * angle routine. That routine returns radians, which RadianToDegree turns into degrees. The floor
 * helpers take a Kinect floor clip plane as four coefficients.
 */
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DRABEVEL
{
    /// <summary>
    /// Holds only static members and keeps no state between calls, so every call depends only on
    /// its arguments and the current GL state.
    /// </summary>
    class _3D_geometric
    {
        private const int CACHE_SIZE = 240;

        /// <summary>
        /// Draw a filled sphere.
        /// </summary>
        public static void Sphere(System.Drawing.Color color, float x, float y, float z, float radio, ushort sectors, byte transparencyLevel = 255)
        {
            // The push here pairs with the pop at the end, so the translation to (x, y, z) does
            // not leak into later drawing.
            GL.PushMatrix();
            GL.Enable(EnableCap.Blend);
            // Standard alpha blending makes a transparencyLevel below 255 show the sphere as
            // translucent. Blending is switched off again before the pop.
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            // Byte colour components are mapped by GL from 0–255 to 0–1, so transparencyLevel 128
            // gives roughly half opacity.
            GL.Color4(color.R, color.G, color.B, transparencyLevel);
            GL.Translate(x, y, z);
            float PI = (float)Math.PI;
            float _2PI = 2.0f * PI;

            float i, j, x2, y2, zr1, zr2;
            float _u = 0.0f, _v = 1.0f;
            // The texture u coordinate advances once per longitude slice and v drops once per
            // latitude band. The longitude loop runs about 2·sectors times, so u spans 0 to 1. For
            // example, sectors = 4 gives stepZ = π/4, 4 bands and 8 slices, with u stepping 0.125
            // and v stepping −0.25 from 1 down to 0.
            float stepU = 0.5f / sectors, stepV = -1.0f / sectors; // step size
            // One angular step serves both the polar angle i and the azimuth j, so the mesh has
            // sectors bands from pole to pole and twice that many slices around.
            float stepZ = (float)(Math.PI / sectors);
            float x0, y0;
            float x1, y1;
            float z1 = 0.0f;
            float zr0;
            float x3, z3;

            // i is the polar angle measured from the +Y pole (y = radius at i = 0) down to the −Y
            // pole. j sweeps the full circle around Y.
            for (i = 0.0f; i < PI; i += stepZ)
            {
                for (j = 0.0f; j < _2PI; j += stepZ)
                {
                    // Spherical coordinates with Y as the pole axis: x = r·sin i·sin j, y = r·cos
                    // i, z = r·sin i·cos j. The four blocks give the quad corners at (i, j),
                    // (i+step, j), (i+step, j+step) and (i, j+step).
                    z1 = (float)(radio * Math.Sin(i) * Math.Cos(j));
                    x0 = (float)((radio) * Math.Sin(i) * Math.Sin(j));
                    y0 = (float)((radio) * Math.Cos(i));

                    zr1 = (float)(radio * Math.Sin(i + stepZ) * Math.Cos(j));
                    x1 = (float)((radio) * Math.Sin(i + stepZ) * Math.Sin(j));
                    y1 = (float)((radio) * Math.Cos(i + stepZ));

                    zr2 = (float)(radio * Math.Sin(i + stepZ) * Math.Cos(j + stepZ));
                    x2 = (float)((radio) * Math.Sin(i + stepZ) * Math.Sin(j + stepZ));
                    y2 = (float)((radio) * Math.Cos(i + stepZ));

                    zr0 = (float)(radio * Math.Sin(i) * Math.Cos(j + stepZ));
                    x3 = (float)((radio) * Math.Sin(i) * Math.Sin(j + stepZ));
                    z3 = (float)(radio * Math.Cos(i));

                    // Each quad gets one normal along the direction of its (i, j) corner, scaled
                    // to length 1.5 rather than 1, and set before Begin.
                    GL.Normal3(1.5 * Math.Sin(i) * Math.Sin(j), 1.5 * Math.Cos(i), 1.5 * Math.Sin(i) * Math.Cos(j));

                    // Each quad is split into two triangles, corners (0, 1, 2) and (0, 2, 3), so
                    // all six vertices go into one Triangles batch per quad.
                    GL.Begin(PrimitiveType.Triangles);
                    GL.TexCoord2(_u, _v);
                    GL.Vertex3(x0, y0, z1);

                    GL.TexCoord2(_u, _v + stepV);
                    GL.Vertex3(x1, y1, zr1);

                    GL.TexCoord2(_u + stepU, _v + stepV);
                    GL.Vertex3(x2, y2, zr2);

                    GL.TexCoord2(_u, _v);
                    GL.Vertex3(x0, y0, z1);

                    GL.TexCoord2(_u + stepU, _v + stepV);
                    GL.Vertex3(x2, y2, zr2);

                    GL.TexCoord2(_u + stepU, _v);
                    // z3 holds radius·cos i, the height term, so it goes in the y slot of the
                    // fourth corner.
                    GL.Vertex3(x3, z3, zr0);
                    GL.End();

                    _u += stepU;
                }
                // After each latitude band, v moves down one step and u returns to the left edge
                // of the texture.
                _v += stepV;
                _u = 0f;
            }
            GL.Disable(EnableCap.Blend);
            GL.PopMatrix();
        }

        /// <summary>
        /// Draw a straight line.
        /// </summary>
        public static void Line(System.Drawing.Color color, float p1_x, float p1_y, float p1_z, float p2_x, float p2_y, float p2_z, byte transparencyLevel = 255, int width = 10)
        {
            // Line width is in pixels and is reset to 1 at the end, so later lines are not drawn
            // thick.
            GL.LineWidth(width);
            //The default is 10 with setting (3, 0xAAAA)
            GL.LineStipple(3, 0xAAAA);
            // Stippling is switched on only for this one segment and off again right after End.
            GL.Enable(EnableCap.LineStipple);
            // No blending is enabled here, so the alpha byte only takes effect if the caller
            // already has blending on.
            GL.Color4(color.R, color.G, color.B, transparencyLevel);
            GL.Begin(PrimitiveType.Lines);
            GL.Vertex3(p1_x, p1_y, p1_z);
            GL.Vertex3(p2_x, p2_y, p2_z);
            GL.End();
            GL.Disable(EnableCap.LineStipple);
            GL.LineWidth(1f);
        }

        /// <summary>
        /// Draw a filled cylinder.
        /// </summary>
        public static void Cylinder(System.Drawing.Color color, float p1_x, float p1_y, float p1_z, float p2_x, float p2_y, float p2_z, double _r, ushort sections, byte transparencyLevel = 255)
        {
            // length of line between p1 and p2
            double distance_x = p2_x - p1_x;
            // The components of p2 − p1 form the cylinder axis, which also drives the rotation
            // below.
            double distance_y = p2_y - p1_y;
            double distance_z = p2_z - p1_z;
            // distance is the cylinder length. The shape is built centred on the origin from
            // −distance/2 to +distance/2 along local Y.
            var distance = Math.Sqrt(distance_x * distance_x + distance_y * distance_y + distance_z * distance_z);

            // Returning before any GL call leaves the matrix stack and blend state untouched for a
            // zero-length segment.
            if (distance == 0)
                return; // lengthless line

            // angle of rotation (polar)
            var theta = Math.Acos(distance_z / distance) * 180.0 / Math.PI;

            // theta, computed above, is the angle in degrees between +Z and the axis. For example,
            // p1 = (0,0,0), p2 = (0,0,2) gives 0, and p2 = (1,0,0) gives 90.
            GL.PushMatrix();
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.Color4(color.R, color.G, color.B, transparencyLevel);

            // distance by axis between two endings
            var addi_x = (p1_x + p2_x);
            // The sums halved below give the midpoint of the two ends. For example, p1 = (0,0,0)
            // and p2 = (2,4,0) give a centre of (1,2,0).
            var addi_y = (p1_y + p2_y);
            var addi_z = (p1_z + p2_z);

            //trans to angle and distance
            var centro_x = addi_x / 2.0f;
            var centro_y = addi_y / 2.0f;
            var centro_z = addi_z / 2.0f;

            GL.Translate(centro_x, centro_y, centro_z);

            // (−dy, dx, 0) is +Z crossed with the axis, so rotating theta about it turns +Z onto
            // the p1→p2 direction.
            GL.Rotate(theta, -distance_y, distance_x, 0.0);
            // GL applies the last-specified transform first. Vertices are rotated 90° about X
            // (local +Y becomes +Z), then tilted onto the axis, then moved to the midpoint.
            GL.Rotate(90.0f, 1.0f, 0.0f, 0.0f);

            // (X, Y) is a point on the unit circle. Each step rotates it by a 2×2 rotation matrix
            // instead of calling sin and cos per vertex.
            var X = 1.0d;
            var Y = 0.0d;
            var Temp = 0.0d;
            
            // 360/sections degrees converted to radians, i.e. 2π/sections. For example, sections =
            // 8 gives π/4.
            var rotationangle = 360.0 / sections / 180 * Math.PI;
            var cosInterval = Math.Cos(rotationangle);
            var sinInterval = Math.Sin(rotationangle);

            // Top
            GL.Normal3(0.0d, 1.0d, 0.0d);
            GL.Begin(PrimitiveType.TriangleFan);
            GL.Vertex3(0.0d, distance / 2.0d, 0.0d);

            // The point is rotated before it is emitted, and sections + 1 vertices are emitted.
            // The first rim vertex is at one step and the last at 2π plus one step, which lands on
            // the first again and closes the fan.
            for (int i = 0; i <= sections; ++i)
            {
                Temp = X;
                X = X * cosInterval - Y * sinInterval;
                Y = Temp * sinInterval + Y * cosInterval;
                GL.Vertex3(_r * X, distance / 2.0d, _r * Y);
            }
            GL.End();

            // The rim point is reset so the side strip starts at the same angle as the top fan.
            X = 1.0d;
            Y = 0.0d;

            // Side
            GL.Begin(PrimitiveType.QuadStrip);
            // The counter only counts sections + 1 steps, and the rotation goes the same way as
            // the top. Each step emits a bottom and a top vertex with the outward normal (X, 0,
            // Y).
            for (int i = sections; i >= 0; --i)
            {
                Temp = X;
                X = X * cosInterval - Y * sinInterval;
                Y = Temp * sinInterval + Y * cosInterval;
                GL.Normal3(X, 0.0, Y);
                GL.Vertex3(_r * X, -distance / 2.0, _r * Y);
                GL.Vertex3(_r * X, distance / 2.0, _r * Y);
            }
            GL.End();

            X = 1.0d;
            Y = 0.0d;

            // Bottom
            GL.Normal3(0.0d, -1.0d, 0.0d);
            GL.Begin(PrimitiveType.TriangleFan);
            GL.Vertex3(0.0d, -distance / 2.0d, 0.0d);
            // The bottom cap repeats the top-cap walk at −distance/2 around its own centre vertex,
            // with a downward normal.
            for (int i = sections; i >= 0; --i)
            {
                Temp = X;
                X = X * cosInterval - Y * sinInterval;
                Y = Temp * sinInterval + Y * cosInterval;
                GL.Vertex3(_r * X, -distance / 2.0, _r * Y);
            }
            GL.End();

            GL.Disable(EnableCap.Blend);
            GL.PopMatrix();
        }

        /// <summary>
        /// Draw a filled cylinder.
        /// </summary>
        public static void Cylinder(System.Drawing.Color color, Vector3 p1, Vector3 p2, double r, ushort sections, byte transparencyLevel = 255)
        {
            // Forwards the vector components to the float overload, so both share the zero-length
            // early return.
            Cylinder(color, p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z, r, sections, transparencyLevel);
        }

        /// <summary>
        /// Returns a vector perpendicular to v by crossing v with the cardinal axis along which v
        /// has the smallest absolute component, which keeps the cross product away from zero for a
        /// non-zero v. The result is not normalised.
        /// </summary>
        static Vector3 Prep(Vector3 v)
        {
            // Ties keep the earlier axis, because both tests use a strict less-than.
            float minValue = Math.Abs(v.X);
            Vector3 cardinalAxis = new Vector3(1, 0, 0);
            if (Math.Abs(v.Y) < minValue)
            {
                minValue = Math.Abs(v.Y);
                cardinalAxis = new Vector3(0, 1, 0);
            }
            if (Math.Abs(v.Z) < minValue)
            {
                cardinalAxis = new Vector3(0, 0, 1);
            }
            // For example, v = (0,0,1) picks (1,0,0) and returns (0,1,0).
            return Vector3.Cross(v, cardinalAxis);
        }

        /// <summary>
        /// Draws a cone with apex a and base centre a − d·h, so d points from the base toward the
        /// apex. The base ring has n points and radius rd times the length of the perpendicular
        /// vector built from d. n must be at least 1, because pts[0] is read after the loop.
        /// </summary>
        public static void drawCone(Vector3 d, Vector3 a, double h,
            double rd, Int16 n, System.Drawing.Color color, byte transparencyLevel = 255)
        {
            double toRad = 2.0 * Math.PI / 360.0;
            // The base centre is found by stepping back from the apex along d by h. For example, a
            // = (0,0,1), d = (0,0,1), h = 1 gives (0,0,0).
            var hb = a + Vector3.Multiply(d, (float)-h);

            // e1 and e2 span the base plane. For d = (0,0,1), e1 = (0,1,0) and e2 = e1 × d =
            // (1,0,0), both unit length, so the ring radius is exactly rd.
            var e1 = Prep(d);
            var e2 = Vector3.Cross(e1, d);
            // 2π/n radians. For example, n = 4 places ring points along e1, e2, −e1 and −e2.
            var angleStep = 360.0 / n * toRad;  //Convert degree in radian

            List<Vector3> pts = new List<Vector3>();
            for (int i = 0; i < n; ++i)
            {
                double angle_i = angleStep * i;
                // Each ring point is base centre + rd·(e1·cos + e2·sin).
                var p = hb + Vector3.Multiply(Vector3.Multiply(e1, (float)Math.Cos(angle_i)) + Vector3.Multiply(e2, (float)Math.Sin(angle_i)), (float)rd);
                pts.Add(p);
            }

            GL.PushMatrix();
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.Color4(color.R, color.G, color.B, transparencyLevel);

            // The side surface is a fan from the apex through every ring point, with pts[0]
            // repeated to close the last triangle.
            GL.Begin(PrimitiveType.TriangleFan);
            GL.Vertex3(a.X, a.Y, a.Z);
            for (int i = 0; i < n; i++)
            {
                GL.Vertex3(pts[i].X, pts[i].Y, pts[i].Z);
            }
            GL.Vertex3(pts[0].X, pts[0].Y, pts[0].Z);
            GL.End();
            // The base is a second fan around hb that walks the ring in reverse, so its winding is
            // opposite to the side fan.
            GL.Begin(PrimitiveType.TriangleFan);
            GL.Vertex3(hb.X, hb.Y, hb.Z);
            for (int i = n - 1; i >= 0; i--)
            {
                GL.Vertex3(pts[i].X, pts[i].Y, pts[i].Z);
            }
            // After the reverse walk ends at pts[0], repeating pts[n − 1] closes the base back to
            // where it began.
            GL.Vertex3(pts[n - 1].X, pts[n - 1].Y, pts[n - 1].Z);
            GL.End();

            GL.Disable(EnableCap.Blend);
            GL.PopMatrix();
        }

        /// <summary>
        /// Draw an arc from spherical linear interpolation. 
        /// </summary>
        public static void Arc_slerp(OpenTK.Vector3 PCenter, OpenTK.Vector3 P1, OpenTK.Vector3 P2, double angle, float radius)
        {
            // Only directions from PCenter are kept, since both offsets are normalised, and the
            // arc is drawn at the given radius around PCenter.
            OpenTK.Vector3 PC1 = new OpenTK.Vector3(P1.X - PCenter.X, P1.Y - PCenter.Y, P1.Z - PCenter.Z);
            OpenTK.Vector3 PC2 = new OpenTK.Vector3(P2.X - PCenter.X, P2.Y - PCenter.Y, P2.Z - PCenter.Z);
            PC2 = new OpenTK.Vector3(Math.Abs(PC2.X), Math.Abs(PC2.Y), Math.Abs(PC2.Z));
            PC1.Normalize();
            PC2.Normalize();

            GL.PushMatrix();
            GL.Color3(System.Drawing.Color.Orange);
            GL.LineWidth(3f);
            GL.PointSize(2f);

            GL.Begin(PrimitiveType.Lines);
            double i = 0;
            // i runs from 0.01 to about 1.01 in 0.01 steps. Each pass adds one Lines pair from
            // parameter i − 0.01 to i, so the roughly 100 segments join end to end.
            for (i = 0.01; i <= 1.01; i = i + 0.01)
            {
                // Spherical interpolation weights sin((1−t)Ω)/sin Ω and sin(tΩ)/sin Ω, with angle
                // in radians as Ω. angle must not be 0 or a multiple of π, because sin(angle) is
                // the divisor.
                double SinR1I = Math.Sin((1 - i) * angle) / Math.Sin(angle);
                double SinRI = Math.Sin(i * angle) / Math.Sin(angle);

                double SinR1IP0 = Math.Sin((1 - (i - 0.01)) * angle) / Math.Sin(angle);
                double SinR1P1 = Math.Sin((i - 0.01) * angle) / Math.Sin(angle);
                // PC2 takes the (1−t) weight, so the arc starts at PC2 and ends at PC1. For
                // example, angle = π/2 and t = 0.5 gives weights of about 0.707 each. The arc ends
                // exactly on the unit vectors only when angle equals the angle between them.
                OpenTK.Vector3 dest1 = OpenTK.Vector3.Multiply(PC2, (float)SinR1IP0) + OpenTK.Vector3.Multiply(PC1, (float)SinR1P1);
                OpenTK.Vector3 dest2 = OpenTK.Vector3.Multiply(PC2, (float)SinR1I) + OpenTK.Vector3.Multiply(PC1, (float)SinRI);
                GL.Vertex3(PCenter + OpenTK.Vector3.Multiply(dest1, radius));
                GL.Vertex3(PCenter + OpenTK.Vector3.Multiply(dest2, radius));
            }
            GL.End();

            GL.LineWidth(1f);
            GL.PointSize(1f);
            GL.PopMatrix();
        }

        /// <summary>
        /// Draw an arc from simple linear interpolation. 
        /// </summary>
        public static OpenTK.Vector3 Arc_line(OpenTK.Vector3 PCenter, OpenTK.Vector3 P1, OpenTK.Vector3 P2, double angle, float radius, int seg)
        {
            // Offsets from the centre are normalised, so Pu1 and Pu2 below lie one unit from
            // PCenter.
            OpenTK.Vector3 PC1 = new OpenTK.Vector3(P1.X - PCenter.X, P1.Y - PCenter.Y, P1.Z - PCenter.Z);
            OpenTK.Vector3 PC2 = new OpenTK.Vector3(P2.X - PCenter.X, P2.Y - PCenter.Y, P2.Z - PCenter.Z);
            PC1.Normalize();
            PC2.Normalize();
            // Pu1 and Pu2 are the two directions turned into points on the unit sphere around
            // PCenter.
            var Pu1 = new OpenTK.Vector3(PCenter + PC1);
            var Pu2 = new OpenTK.Vector3(PCenter + PC2);
            // The chord from Pu1 to Pu2 is measured, normalised, and split into seg equal steps.
            OpenTK.Vector3 Vu1u2 = new OpenTK.Vector3(Pu2.X - Pu1.X, Pu2.Y - Pu1.Y, Pu2.Z - Pu1.Z);
            double distance = Math.Sqrt(Math.Pow(Vu1u2.X, 2L) + Math.Pow(Vu1u2.Y, 2L) + Math.Pow(Vu1u2.Z, 2L));
            Vu1u2.Normalize();
            // For example, perpendicular directions give a chord of √2 ≈ 1.414, so seg = 10 yields
            // steps of about 0.141.
            float stepDis = (float)distance / seg;

            GL.PushMatrix();
            GL.Color3(System.Drawing.Color.Orange);
            GL.LineWidth(3f);
            GL.PointSize(3f);

            GL.Begin(PrimitiveType.Points);
            // angle is compared here as degrees. Above 170° the chord passes close to the centre,
            // and projecting chord points outward spreads them out around the middle.
            if (angle > 170)
            {
                // Extra points from chord fraction 0.25 to 0.75. For example, seg = 10 gives a
                // step of distance/40 and loop 10..30, i.e. 21 points 0.025 apart.
                stepDis = (float)distance / (seg * 4);
                for (int loop = seg; loop <= seg * 3; loop++)
                {
                    OpenTK.Vector3 dest = new OpenTK.Vector3(Pu1 + Vu1u2 * (stepDis * loop));
                    OpenTK.Vector3 tmpDest = new OpenTK.Vector3((dest.X - PCenter.X), (dest.Y - PCenter.Y), (dest.Z - PCenter.Z));
                    tmpDest.Normalize();
                    OpenTK.Vector3 Point = new OpenTK.Vector3(PCenter + tmpDest * radius);
                    GL.Vertex3(Point);
                }
                // The normal step is restored for the main pass that follows.
                stepDis = (float)distance / seg;
            }

            // loop starts at 1, so Pu1 itself is not drawn and the last point lands on Pu2. Each
            // chord point is pushed out to the radius by normalising its offset, so spacing is
            // even along the chord, not in angle.
            for (int loop = 1; loop <= seg; loop++)
            {
                OpenTK.Vector3 dest = new OpenTK.Vector3(Pu1 + Vu1u2 * (stepDis * loop));
                OpenTK.Vector3 tmpDest = new OpenTK.Vector3((dest.X - PCenter.X), (dest.Y - PCenter.Y), (dest.Z - PCenter.Z));
                tmpDest.Normalize();
                OpenTK.Vector3 Point = new OpenTK.Vector3(PCenter + tmpDest * radius);
                GL.Vertex3(Point);
            }
            GL.End();

            GL.LineWidth(1f);
            GL.PointSize(1f);
            GL.PopMatrix();

            // The chord midpoint, projected outward to radius + 0.5, gives the point where the
            // caller can place a label beside the arc.
            stepDis = (float)distance / 2;
            OpenTK.Vector3 ArcPoint = new OpenTK.Vector3(Pu1 + Vu1u2 * stepDis);
            OpenTK.Vector3 tmpArcPoint = new OpenTK.Vector3((ArcPoint.X - PCenter.X), (ArcPoint.Y - PCenter.Y), (ArcPoint.Z - PCenter.Z));
            tmpArcPoint.Normalize();
            OpenTK.Vector3 textShow = new OpenTK.Vector3(PCenter + tmpArcPoint * (radius + 0.5f));

            return textShow;
        }

        /// <summary>
        /// Callculate the horizontal angle.
        /// </summary>
        public static double Calculate_HorizontalPlaneAngle(OpenTK.Vector3 p1, OpenTK.Vector3 p2, OpenTK.Vector3 p3, OpenTK.Vector3 p4, double limitChange = Math.PI, AngleDirection angleDirection = AngleDirection.RightHandThread)
        {
            // The pivot at the origin and the two difference vectors make the angle depend only on
            // the directions p1→p2 and p3→p4, not on where they sit.
            OpenTK.Vector3 pivot = new OpenTK.Vector3(0.0f, 0.0f, 0.0f);
            OpenTK.Vector3 p2_1 = p2 - p1;
            OpenTK.Vector3 p4_3 = p4 - p3;

            // Plane code 3 swaps Y and Z inside the shared routine, so the angle is taken in the
            // X–Z plane. Painting is off, so nothing is drawn and the radius argument only matters
            // for drawing.
            if (angleDirection == AngleDirection.RightHandThread)
                return RadianToDegree(DrawArc_On_BasicPlaneAngle(pivot, p2_1, p4_3, MainWindow.axisLength, 3, 30, limitChange, right: true, paint: false));

            // The left-hand variant swaps which vector is the start and sets right to false, which
            // measures the turn the other way round.
            return RadianToDegree(DrawArc_On_BasicPlaneAngle(pivot, p4_3, p2_1, MainWindow.axisLength, 3, 30, limitChange, right: false, paint: false));
        }

        /// <summary>
        /// Callculate the frontal angle.
        /// </summary>
        public static double Caluculate_FrontalPlaneAngle(OpenTK.Vector3 p1, OpenTK.Vector3 p2, OpenTK.Vector3 p3, OpenTK.Vector3 p4, double limitChange = Math.PI, AngleDirection angleDirection = AngleDirection.RightHandThread)
        {
            // Same set-up as the horizontal angle, but plane code 1 keeps X and Y, so the angle is
            // taken in the X–Y plane.
            OpenTK.Vector3 pivot = new OpenTK.Vector3(0.0f, 0.0f, 0.0f);
            OpenTK.Vector3 p2_1 = p2 - p1;
            OpenTK.Vector3 p4_3 = p4 - p3;

            // Here the right-hand case passes p4_3 first, the reverse of the horizontal and
            // sagittal calculators.
            if (angleDirection == AngleDirection.RightHandThread)
                return RadianToDegree(DrawArc_On_BasicPlaneAngle(pivot, p4_3, p2_1, MainWindow.axisLength, 1, 30, limitChange, right: true, paint: false));

            return RadianToDegree(DrawArc_On_BasicPlaneAngle(pivot, p2_1, p4_3, MainWindow.axisLength, 1, 30, limitChange, right: false, paint: false));
        }

        /// <summary>
        /// Callculate the sagittal angle.
        /// </summary>
        public static double Caluculate_SagittalPlaneAngle(OpenTK.Vector3 p1, OpenTK.Vector3 p2, OpenTK.Vector3 p3, OpenTK.Vector3 p4, double limitChange = Math.PI, AngleDirection angleDirection = AngleDirection.RightHandThread)
        {
            // Plane code 2 swaps X and Z inside the shared routine, so the angle is taken in the
            // Z–Y plane.
            OpenTK.Vector3 pivot = new OpenTK.Vector3(0.0f, 0.0f, 0.0f);
            OpenTK.Vector3 p2_1 = p2 - p1;
            OpenTK.Vector3 p4_3 = p4 - p3;

            // Right-hand order is p2_1 then p4_3, matching the horizontal calculator.
            if (angleDirection == AngleDirection.RightHandThread)
                return RadianToDegree(DrawArc_On_BasicPlaneAngle(pivot, p2_1, p4_3, MainWindow.axisLength, 2, 30, limitChange, right: true, paint: false));

            return RadianToDegree(DrawArc_On_BasicPlaneAngle(pivot, p4_3, p2_1, MainWindow.axisLength, 2, 30, limitChange, right: false, paint: false));
        }

        /// <summary>
        /// Convert radians to angles
        /// </summary>
        /// <param name="angle">angle measure(Radian)</param>
        public static double RadianToDegree(double angle)
        {
            // For example, π/2 becomes 90 and −π becomes −180.
            return (angle * (180.0 / Math.PI));
        }

        /// <summary>
        /// Caluculate the angles necessary to create the geometric figure.
        /// </summary>
        public static double DrawArc_On_BasicPlaneAngle(OpenTK.Vector3 pC, OpenTK.Vector3 p_1, OpenTK.Vector3 p_2, double radius, byte plane, int num_point = 30, double limitChange = Math.PI, bool right = true, bool paint = true)
        {
            // plane chooses which two coordinates become the working X and Y. 1 keeps (x, y), 2
            // puts z in X, and any other value puts z in Y. The left-out coordinate sits in the
            // working Z and is used again only to place painted points.
            OpenTK.Vector3 PC1, PP1, PP2;
            if (plane == 1)
            {
                PC1 = new OpenTK.Vector3(pC.X, pC.Y, pC.Z);
                PP1 = new OpenTK.Vector3(p_1.X, p_1.Y, p_1.Z);
                PP2 = new OpenTK.Vector3(p_2.X, p_2.Y, p_2.Z);
            }
            else if (plane == 2)
            {
                PC1 = new OpenTK.Vector3(pC.Z, pC.Y, pC.X);
                PP1 = new OpenTK.Vector3(p_1.Z, p_1.Y, p_1.X);
                PP2 = new OpenTK.Vector3(p_2.Z, p_2.Y, p_2.X);
            }
            else
            {
                PC1 = new OpenTK.Vector3(pC.X, pC.Z, pC.Y);
                PP1 = new OpenTK.Vector3(p_1.X, p_1.Z, p_1.Y);
                PP2 = new OpenTK.Vector3(p_2.X, p_2.Z, p_2.Y);
            }

            // Atan2 is called with x first, so angles are measured from the working +Y axis toward
            // +X, in (−π, π]. For example, (0,1) gives 0, (1,0) gives π/2 and (0,−1) gives π.
            double startAngle = Math.Atan2(PP1.X - PC1.X, PP1.Y - PC1.Y);
            double endAngle = Math.Atan2(PP2.X - PC1.X, PP2.Y - PC1.Y);
            double angle;
            // For the right-hand turn, a non-positive end angle adds a full turn. For example,
            // start π/2 and end −π/2 give π + (−π/2) + (π − π/2) = π, and start 0 and end π/2 give
            // π/2.
            if (right)
            {
                if (endAngle > 0)
                    angle = endAngle - startAngle;
                else
                    angle = Math.PI + endAngle + (Math.PI - startAngle);
            }
            else
            {
                // The left-hand turn tests the start angle's sign instead of the end angle's, then
                // uses the same two formulas.
                if (startAngle < 0)
                    angle = endAngle - startAngle;
                else
                    angle = Math.PI + endAngle + (Math.PI - startAngle);
            }

            OpenTK.Vector2d Start, End;
            Start = new OpenTK.Vector2d(PP1.X - PC1.X, PP1.Y - PC1.Y);
            End = new OpenTK.Vector2d(PP2.X - PC1.X, PP2.Y - PC1.Y);

            // When the turn exceeds limitChange (default π), the other way round is taken and the
            // start and end vectors are swapped for drawing.
            if (Math.Abs(angle) > limitChange)
            {
                // For example, angle = 3π/2 with limit π gives 1·(3π/2 − 2π) = −π/2, so results
                // can be negative.
                angle = Math.Sign(angle) * (Math.Abs(angle) - Math.PI * 2);
                var a = endAngle;
                endAngle = startAngle;
                startAngle = a;
                Start = new OpenTK.Vector2d(PP2.X - PC1.X, PP2.Y - PC1.Y);
                End = new OpenTK.Vector2d(PP1.X - PC1.X, PP1.Y - PC1.Y);
            }

            // Unit vectors are needed so the interpolated points below sit at radius from the
            // centre.
            Start.Normalize();
            End.Normalize();

            if (paint)
            {
                GL.PushMatrix();
                GL.Color3(System.Drawing.Color.Orange);
                GL.LineWidth(3f);
                GL.PointSize(3f);

                GL.Begin(PrimitiveType.Points);
                double i = 0;
                // num_point = 30 gives a step of about 0.034, so about 30 points run from 0.01 to
                // 1.01.
                double CIP = 1.01 / num_point;
                for (i = 0.01; i <= 1.01; i = i + CIP)
                {
                    // Same spherical weights as Arc_slerp. End gets the (1−t) weight, so points
                    // run from End toward Start. A zero angle makes sin(angle) zero and the points
                    // invalid.
                    double SinR1I = Math.Sin((1 - i) * angle) / Math.Sin(angle);
                    double SinRI = Math.Sin(i * angle) / Math.Sin(angle);

                    OpenTK.Vector2d dest = OpenTK.Vector2d.Multiply(End, (float)SinR1I) + OpenTK.Vector2d.Multiply(Start, (float)SinRI);
                    OpenTK.Vector3d Punto3d;
                    // The 2D point is mapped back through the same coordinate swap used at the
                    // top, and the left-out coordinate is taken from the centre.
                    if (plane == 1)
                    {
                        Punto3d = new OpenTK.Vector3d(PC1.X + OpenTK.Vector2d.Multiply(dest, radius).X, PC1.Y + OpenTK.Vector2d.Multiply(dest, radius).Y, PC1.Z);
                    }
                    else if (plane == 2)
                    {
                        // For plane 2 the working X holds the original z, so the offset goes back
                        // into z and the centre's original x is kept.
                        Punto3d = new OpenTK.Vector3d(PC1.Z, PC1.Y + OpenTK.Vector2d.Multiply(dest, radius).Y, PC1.X + OpenTK.Vector2d.Multiply(dest, radius).X);
                    }
                    else
                    {
                        Punto3d = new OpenTK.Vector3d(PC1.X + OpenTK.Vector2d.Multiply(dest, radius).X, PC1.Z, PC1.Y + OpenTK.Vector2d.Multiply(dest, radius).Y);
                    }
                    GL.Vertex3(Punto3d);
                }
                GL.End();

                GL.LineWidth(1f);
                GL.PointSize(1f);
                GL.PopMatrix();
            }

            // Signed radians, before any degree conversion, whether or not anything was painted.
            return angle;
        }

        /// <summary>
        /// Draws only the Z part of the offset: a segment from origen to the point with origen's X
        /// and Y and destino's Z.
        /// </summary>
        public static void DrawDistantLineZ(OpenTK.Vector3 origen, OpenTK.Vector3 destino, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami)
        {
            // Replacing only Z keeps the segment parallel to the Z axis.
            OpenTK.Vector3 distanzaZ = new OpenTK.Vector3(origen.X, origen.Y, destino.Z);

            GL.PushMatrix();
            GL.Color3(System.Drawing.Color.Orange);
            GL.LineWidth(3f);

            GL.Begin(PrimitiveType.Lines);
            GL.Vertex3(origen);
            GL.Vertex3(distanzaZ);
            GL.End();

            GL.LineWidth(1f);
            GL.PopMatrix();
        }

        /// <summary>
        /// Callculate the normal vector of the triangle given by 3 points.
        /// </summary>
        private static OpenTK.Vector3 CalculateVectorNormal(OpenTK.Vector3 fVert1, OpenTK.Vector3 fVert2, OpenTK.Vector3 fVert3)
        {
            OpenTK.Vector3 CrossProduct;

            double Qx, Qy, Qz, Px, Py, Pz;

            // Q is edge v1→v2 and P is edge v1→v3. The cross product below is P × Q, not Q × P,
            // and is not normalised.
            Qx = fVert2.X - fVert1.X;
            Qy = fVert2.Y - fVert1.Y;
            Qz = fVert2.Z - fVert1.Z;
            Px = fVert3.X - fVert1.X;
            Py = fVert3.Y - fVert1.Y;
            Pz = fVert3.Z - fVert1.Z;

            // For example, v1 = 0, v2 = (1,0,0), v3 = (0,1,0) gives (0,0,−1), the negative of the
            // usual counter-clockwise normal.
            CrossProduct = new OpenTK.Vector3(((float)Py * (float)Qz - (float)Pz * (float)Qy),
                                           ((float)Pz * (float)Qx - (float)Px * (float)Qz),
                                           ((float)Px * (float)Qy - (float)Py * (float)Qx)
                                           );
            return CrossProduct;
        }

        /// <summary>
        /// Straight-line distance between two points. For example, (0,0,0) and (3,4,0) give 5.
        /// </summary>
        public static double CheckDistant(OpenTK.Vector3 point1, OpenTK.Vector3 point2)
        {
            // Math.Pow with exponent 2 squares each difference, and the sum is then square-rooted.
            return Math.Sqrt(Math.Pow(point2.X - point1.X, 2L) + Math.Pow(point2.Y - point1.Y, 2L) + Math.Pow(point2.Z - point1.Z, 2L));
        }

        /// <summary>
        /// Callculate the distant from a point and a plane
        /// </summary>
        public static float Distant_Floor(OpenTK.Vector3 _3DPoint, Microsoft.Kinect.Vector4 floorClipPlane)
        {
            // The plane is A·x + B·y + C·z + D = 0, with X, Y, Z, W holding A, B, C, D.
            float fA = floorClipPlane.X;
            float fB = floorClipPlane.Y;
            float fC = floorClipPlane.Z;
            float fD = floorClipPlane.W;
            float fTDistance;
            float fSigma_X;
            float fSigma_Y;
            float fSigma_Z;
            float fSigma_Delta;
            float fSigma_X2;
            float fSigma_Y2;
            float fSigma_Z2;
            float fSigma_Sum;
            fSigma_X = fA * _3DPoint.X;
            fSigma_Y = fB * _3DPoint.Y;
            fSigma_Z = fC * _3DPoint.Z;
            fSigma_Delta = fD;
            fSigma_X2= fA * fA;
            fSigma_Y2 = fB * fB;
            fSigma_Z2 = fC * fC;
            fSigma_Sum= fSigma_X2 + fSigma_Y2 + fSigma_Z2;
            // Signed value: positive on the side the plane normal points toward. For example,
            // plane (0,1,0,1) and point (0,0.5,2) give (0.5 + 1)/1 = 1.5.
            fTDistance = fSigma_X + fSigma_Y + fSigma_Z + fSigma_Delta;
            // Dividing by the normal's length makes the result a true distance even for an
            // unnormalised plane. A, B and C all zero give a float division by zero.
            fTDistance /= (float)Math.Sqrt(fSigma_Sum);
            return fTDistance;
        }

        /// <summary>
        /// Callculate the error angle.
        /// </summary>
        public static OpenTK.Vector3 AngleCorrect_Floor(OpenTK.Vector3 point, Microsoft.Kinect.Vector4 floorClipPlane)
        {
            // The x-axis construction below divides by the plane's Z coefficient, so a zero Z
            // returns a copy of the point unchanged.
            if (floorClipPlane.Z == 0.0f)
            {
                return new OpenTK.Vector3(point.X, point.Y, point.Z);
            }

            // The plane normal (A, B, C) becomes the new Y axis.
            var yaxis = new OpenTK.Vector3(floorClipPlane.X, floorClipPlane.Y, floorClipPlane.Z);

            // (0, 1, −B/C) dots with the normal to B − B = 0, so this axis is perpendicular to it.
            var xaxis = new OpenTK.Vector3(0.0f, 1.0f, -floorClipPlane.Y / floorClipPlane.Z);
            xaxis.Normalize();
            // Flipping the axis when C is positive fixes its direction for that side of the plane.
            if (floorClipPlane.Z > 0.0f)
            {
                xaxis *= -1.0f;
            }

            // Crossing the normal with the x axis gives a third axis perpendicular to both.
            var zaxis = OpenTK.Vector3.Cross(yaxis, xaxis);

            // OpenTK's Matrix4 constructor takes rows, so the three axes become the rows of the
            // rotation, in z, y, x order.
            OpenTK.Matrix4 rotation = new OpenTK.Matrix4(
                    zaxis.X, zaxis.Y, zaxis.Z, 0.0f,
                    yaxis.X, yaxis.Y, yaxis.Z, 0.0f,
                    xaxis.X, xaxis.Y, xaxis.Z, 0.0f,
                    0.0f, 0.0f, 0.0f, 1.0f
            );
            OpenTK.Matrix4 worldTranslation = new OpenTK.Matrix4(
                    1.0f, 0.0f, 0.0f, 0.0f,
                    0.0f, 1.0f, 0.0f, -floorClipPlane.W,
                    0.0f, 0.0f, 1.0f, 0.0f,
                    0.0f, 0.0f, 0.0f, 1.0f
            );
            OpenTK.Matrix4 transform = worldTranslation * rotation;

            // The point is passed with a w of 0 and transformed by the combined matrix.
            var vertexPos = new OpenTK.Vector4(point.X, point.Y, point.Z, 0.0f);
            vertexPos = OpenTK.Vector4.Transform(transform, vertexPos);

            OpenTK.Vector3 correctedPoint = new OpenTK.Vector3(vertexPos.X, vertexPos.Y, vertexPos.Z);
            return correctedPoint;

        }

        /// <summary>
        /// Callculate the angle.
        /// </summary>
        public static double CalculateAngle(OpenTK.Vector3 pivotPoint, OpenTK.Vector3 Point1, OpenTK.Vector3 Point2)
        {
            // Returns the unsigned angle at pivotPoint between the two arms in degrees, from 0 to
            // 180. For example, pivot (0,0,0) with (1,0,0) and (0,1,0) gives 90.
            try
            {
                var A = OpenTK.Vector3.Normalize(Point1 - pivotPoint);
                var B = OpenTK.Vector3.Normalize(Point2 - pivotPoint);

                return ((float)(Math.Acos(OpenTK.Vector3.Dot(A, B)) * (180.0 / Math.PI)));
            }
            catch (Exception ex)
            {
                // An exception is logged at Debug level and the method falls through to return 0.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }

            return 0;
        }

        /// <summary>
        /// Draws a text label at pos that is counter-rotated against the given view angles. A new
        /// text texture is built and disposed on every call.
        /// </summary>
        public static void DrawText(OpenTK.Vector3 pos, string text, System.Drawing.Color color, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami, int fontSize = 24, string fontFamily = null)
        {
            GL.PushMatrix();
            GL.Translate(pos.X, pos.Y, pos.Z);
            // 360 − (a mod 360) is the same rotation as −a. For example, 30 gives 330, and −30
            // gives 390 because C#'s % keeps the sign.
            float test = 360 - (currentAngleX % 360);
            GL.Rotate(test, 0.0f, 1.0f, 0.0f);
            test = 360 - (currentAngleY % 360);
            GL.Rotate(test, 1.0f, 0.0f, 0.0f);

            // With depth testing off the label draws over the scene. It is turned back on
            // afterwards whatever its earlier state was.
            GL.Disable(EnableCap.DepthTest);

            _2DTextDisplay text2Dtexture;
            // fontSize is only passed on when a fontFamily is given. Otherwise the constructor's
            // own defaults apply.
            if (fontFamily == null)
                text2Dtexture = new _2DTextDisplay(
                    new System.Drawing.Size(resolution_w, resolution_h),
                    new System.Drawing.Size(410, 50),
                    color);
            else
                text2Dtexture = new _2DTextDisplay(
                    new System.Drawing.Size(resolution_w, resolution_h),
                    new System.Drawing.Size(410, 50),
                    color, fontSize, fontFamily);

            // The texture is disposed straight after drawing, so nothing is kept between frames.
            text2Dtexture.AddLine(text, new System.Drawing.PointF(0f, 0f), 0);
            text2Dtexture.Draw3D(0.0, 0.0, 0.0, kagami, 5, 0.6);
            text2Dtexture.Dispose();

            GL.Enable(EnableCap.DepthTest);
            GL.PopMatrix();
        }

        /// <summary>
        /// Same counter-rotated label as DrawText, but with a smaller 85×30 white texture placed
        /// beside the point.
        /// </summary>
        public static void DrawText2(OpenTK.Vector3 pos, string text, System.Drawing.Color color, float currentAngleX, float currentAngleY, int resolution_w, int resolution_h, bool kagami)
        {
            GL.PushMatrix();
            GL.Translate(pos.X, pos.Y, pos.Z);
            float test = 360 - (currentAngleX % 360);
            GL.Rotate(test, 0.0f, 1.0f, 0.0f);
            test = 360 - (currentAngleY % 360);
            GL.Rotate(test, 1.0f, 0.0f, 0.0f);

            GL.Disable(EnableCap.DepthTest);
            _2DTextDisplay text2Dtexture;
            text2Dtexture = new _2DTextDisplay(
                new System.Drawing.Size(resolution_w, resolution_h),
                new System.Drawing.Size(85, 30),
                System.Drawing.Color.White);
            text2Dtexture.AddLine(text, new System.Drawing.PointF(0f, 0f), 0);
            // kagami flips the sign of the horizontal offset, so the label sits 0.20 to one side
            // or the other.
            if (kagami)
                text2Dtexture.Draw3D(0.20, -0.2, 0, kagami, 1, 0.6);
            else
                text2Dtexture.Draw3D(-0.20, -0.2, 0, kagami, 1, 0.6);
            text2Dtexture.Dispose();
            GL.Enable(EnableCap.DepthTest);
            GL.PopMatrix();
        }

        /// <summary>
        /// Built like Cylinder from PStart to PEnd, plus a cone on the PEnd end. Local +Y maps onto
        /// the PStart→PEnd direction, so the top cap sits at PEnd.
        /// </summary>
        public static void Arrow(System.Drawing.Color color, OpenTK.Vector3 PStart, OpenTK.Vector3 PEnd, double r, ushort sections, byte transparencyLevel = 255)
        {
            // length of line between p1 and p2
            OpenTK.Vector3 direction = PEnd - PStart;
            double distance_x = direction.X;
            double distance_y = direction.Y;
            double distance_z = direction.Z;
            var distance = Math.Sqrt(distance_x * distance_x + distance_y * distance_y + distance_z * distance_z);

            if (distance == 0)
                return; // lengthless line

            // angle of rotation (polar)
            var theta = Math.Acos(distance_z / distance) * 180.0 / Math.PI;

            GL.PushMatrix();
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.Color4(color.R, color.G, color.B, transparencyLevel);

            // center between two endings
            OpenTK.Vector3 center = (PStart + PEnd) / 2.0f;
            double centro_x = center.X;
            double centro_y = center.Y;
            double centro_z = center.Z;

            GL.Translate(centro_x, centro_y, centro_z);

            // Same two-step rotation as Cylinder: local +Y to +Z, then +Z onto the segment
            // direction.
            GL.Rotate(theta, -distance_y, distance_x, 0.0);
            GL.Rotate(90.0f, 1.0f, 0.0f, 0.0f);

            var X = 1.0d;
            var Y = 0.0d;
            var Temp = 0.0d;

            var rotationangle = 360.0 / sections / 180 * Math.PI;
            var cosInterval = Math.Cos(rotationangle);
            var sinInterval = Math.Sin(rotationangle);


            // Top
            GL.Normal3(0.0d, 1.0d, 0.0d);
            GL.Begin(PrimitiveType.TriangleFan);
            GL.Vertex3(0.0d, distance / 2.0d, 0.0d);

            for (int i = 0; i <= sections; ++i)
            {
                Temp = X;
                X = X * cosInterval - Y * sinInterval;
                Y = Temp * sinInterval + Y * cosInterval;
                GL.Vertex3(r * X, distance / 2.0d, r * Y);
            }
            GL.End();

            X = 1.0d;
            Y = 0.0d;

            // Side
            GL.Begin(PrimitiveType.QuadStrip);
            for (int i = sections; i >= 0; --i)
            {
                Temp = X;
                X = X * cosInterval - Y * sinInterval;
                Y = Temp * sinInterval + Y * cosInterval;
                GL.Normal3(X, 0.0, Y);
                GL.Vertex3(r * X, -distance / 2.0, r * Y);
                GL.Vertex3(r * X, distance / 2.0, r * Y);
            }
            GL.End();

            X = 1.0d;
            Y = 0.0d;

            // Bottom
            GL.Normal3(0.0d, -1.0d, 0.0d);
            GL.Begin(PrimitiveType.TriangleFan);
            GL.Vertex3(0.0d, -distance / 2.0d, 0.0d);
            for (int i = sections; i >= 0; --i)
            {
                Temp = X;
                X = X * cosInterval - Y * sinInterval;
                Y = Temp * sinInterval + Y * cosInterval;
                GL.Vertex3(r * X, -distance / 2.0, r * Y);
            }
            GL.End();

            X = 1.0d;
            Y = 0.0d;


            // Face
            GL.Begin(PrimitiveType.TriangleFan);
            // The tip sits distance/10 beyond PEnd. For example, distance 1 puts it at local y =
            // 0.6, while the shaft ends at 0.5.
            GL.Vertex3(0.0d, distance / 2.0d + distance / 10.0d, 0.0d);
            for (int i = sections; i >= 0; --i)
            {
                Temp = X;
                X = X * cosInterval - Y * sinInterval;
                Y = Temp * sinInterval + Y * cosInterval;
                // The head base ring has radius 2r at distance/10 below PEnd, so the head is
                // distance/5 long and overlaps the shaft. For example, r = 0.05 gives a ring
                // radius of 0.1 at y = 0.4.
                GL.Vertex3(r * 2 * X, distance / 2.0 - distance / 10.0, r * 2 * Y);
            }
            GL.End();

            GL.Disable(EnableCap.Blend);
            GL.PopMatrix();
        }

        /// <summary>
        /// Forwards to the float overload, with size.X as width and size.Y as height.
        /// </summary>
        public static void Plane(System.Drawing.Color color, OpenTK.Vector3 pos, OpenTK.Vector2 size, byte transparencyLevel = 255)
        {
            Plane(color, pos.X, pos.Y, pos.Z, size.X, size.Y, transparencyLevel);
        }

        /// <summary>
        /// Draws an axis-aligned rectangle in the XY plane at z = posZ, centred on (posX, posY).
        /// </summary>
        public static void Plane(System.Drawing.Color color, float posX, float posY, float posZ, float width, float height, byte transparencyLevel = 255)
        {
            // Blending is switched on and left on. The blend function in force is whatever was set
            // last, for example by the other draw methods.
            GL.PolygonMode(MaterialFace.Front, PolygonMode.Fill);
            GL.Enable(EnableCap.Blend);

            GL.PushMatrix();
            GL.Translate(posX, posY, posZ);
            GL.Color4(color.R, color.G, color.B, transparencyLevel);
            GL.Begin(PrimitiveType.Quads);
            GL.Vertex3(-width / 2, -height / 2, 0.0f);
            GL.Vertex3(-width / 2, +height / 2, 0.0f);
            GL.Vertex3(+width / 2, +height / 2, 0.0f);
            GL.Vertex3(+width / 2, -height / 2, 0.0f);
            GL.End();
            GL.PopMatrix();
        }

        /// <summary>
        /// Draws a box between the given bounds: translucent filled faces first, then the same
        /// faces again as opaque outlines.
        /// </summary>
        public static void Cube(System.Drawing.Color color, float min_X, float max_X, float min_Y, float max_Y, float min_Z, float max_Z, byte transparencyLevel = 255)
        {
            // Vertical face: corners vary in X/Z between pos and pos2, and Y runs from pos.Y to
            // pos2.Y. For example, (max_X, max_Y, min_Z) and (min_X, min_Y, min_Z) give the z =
            // min_Z face.
            void Plane(OpenTK.Vector3 pos, OpenTK.Vector3 pos2)
            {
                GL.Vertex3(pos.X, pos.Y, pos.Z);
                GL.Vertex3(pos2.X, pos.Y, pos2.Z);
                GL.Vertex3(pos2.X, pos2.Y, pos2.Z);
                GL.Vertex3(pos.X, pos2.Y, pos.Z);
            }

            // Horizontal face at height pos.Y spanning the X and Z ranges of the two points.
            void Plane_H(OpenTK.Vector3 pos, OpenTK.Vector3 pos2)
            {
                GL.Vertex3(pos.X, pos.Y, pos.Z);
                GL.Vertex3(pos.X, pos.Y, pos2.Z);
                GL.Vertex3(pos2.X, pos.Y, pos2.Z);
                GL.Vertex3(pos2.X, pos.Y, pos.Z);
            }



            GL.PushMatrix();

            GL.PolygonMode(MaterialFace.Front, PolygonMode.Fill);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);


            GL.Translate(0, 0, 0);
            GL.Color4(color.R, color.G, color.B, transparencyLevel);

            // The fill pass uses offset (1, 1) and the outline pass (−1, −1), so they differ in
            // depth offset.
            GL.PolygonOffset(1f, 1f);
            GL.Begin(PrimitiveType.Quads);
            Plane(new OpenTK.Vector3(max_X, max_Y, min_Z), new OpenTK.Vector3(min_X, min_Y, min_Z));
            Plane(new OpenTK.Vector3(max_X, min_Y, min_Z), new OpenTK.Vector3(max_X, max_Y, max_Z));
            Plane(new OpenTK.Vector3(min_X, max_Y, min_Z), new OpenTK.Vector3(min_X, min_Y, max_Z));
            Plane(new OpenTK.Vector3(min_X, max_Y, max_Z), new OpenTK.Vector3(max_X, min_Y, max_Z));

            Plane_H(new OpenTK.Vector3(max_X, max_Y, min_Z), new OpenTK.Vector3(min_X, max_Y, max_Z));
            Plane_H(new OpenTK.Vector3(min_X, min_Y, min_Z), new OpenTK.Vector3(max_X, min_Y, max_Z));
            GL.End();

            // Polygon mode switches to outlines for the second pass over the same six faces.
            GL.PolygonOffset(-1f, -1f);
            GL.PolygonMode(MaterialFace.Front, PolygonMode.Line);

            // Outlines are always fully opaque, whatever transparencyLevel is.
            GL.Color4(color.R, color.G, color.B, byte.MaxValue);
            GL.Begin(PrimitiveType.Quads);
            Plane(new OpenTK.Vector3(max_X, max_Y, min_Z), new OpenTK.Vector3(min_X, min_Y, min_Z));
            Plane(new OpenTK.Vector3(max_X, min_Y, min_Z), new OpenTK.Vector3(max_X, max_Y, max_Z));
            Plane(new OpenTK.Vector3(min_X, max_Y, min_Z), new OpenTK.Vector3(min_X, min_Y, max_Z));
            Plane(new OpenTK.Vector3(min_X, max_Y, max_Z), new OpenTK.Vector3(max_X, min_Y, max_Z));

            Plane_H(new OpenTK.Vector3(max_X, max_Y, min_Z), new OpenTK.Vector3(min_X, max_Y, max_Z));
            Plane_H(new OpenTK.Vector3(min_X, min_Y, min_Z), new OpenTK.Vector3(max_X, min_Y, max_Z));
            GL.End();

            GL.PopMatrix();

            // Front faces go back to fill mode, so later polygons are not drawn as outlines.
            GL.PolygonMode(MaterialFace.Front, PolygonMode.Fill);
        }

        /// <summary>
        /// Display the angle and pivotal point of the angle calculated from the skeleton.
        /// </summary>
        public static void Draw_PointCoordinate(OpenTK.Vector3 point, string name, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami, _2DTextDisplay_ClipBoardManage textDisplay_ClipBoardManage = null)
        {
            // Labels a point with its coordinates, counter-rotated like DrawText.
            GL.PushMatrix();
            GL.Translate(point.X, point.Y, point.Z);
            float test = 360 - (angleX % 360);
            GL.Rotate(test, 0.0f, 1.0f, 0.0f);
            test = 360 - (angleY % 360);
            GL.Rotate(test, 1.0f, 0.0f, 0.0f);

            GL.Disable(EnableCap.DepthTest);

            // N3 gives three decimals with culture-specific separators, for example "X:1.235".
            string text = "X:" + String.Format("{0:N3}", point.X) + " Y:" + String.Format("{0:N3}", point.Y) + " Z:" + String.Format("{0:N3}", point.Z);

            _2DTextDisplay text2Dtexture;
            text2Dtexture = new _2DTextDisplay(
                new System.Drawing.Size(resolution_w, resolution_h),
                new System.Drawing.Size(400, 30),
                System.Drawing.Color.White);
            text2Dtexture.AddLine(text, new System.Drawing.PointF(0f, 0f), 0);
            // kagami chooses which side of the point the label sits on, ±0.5.
            var xChange = (kagami) ? 0.5 : -0.5; // X change
            text2Dtexture.Draw3D(0.0 + xChange, -0.5, 0, kagami, 4.70, 0.6);
            // When a manager is given, the full-precision coordinates are added under a
            // resource-text prefix and the name. TryFindResource must find
            // "Clipboard_PointCoordinates", because its result is used with ToString directly.
            if (textDisplay_ClipBoardManage != null)
                textDisplay_ClipBoardManage.Add(Application.Current.TryFindResource("Clipboard_PointCoordinates").ToString() + name + Environment.NewLine +
                        "   X: " + point.X.ToString() + Environment.NewLine +
                        "   Y: " + point.Y.ToString() + Environment.NewLine +
                        "   Z: " + point.Z.ToString() + Environment.NewLine);
            text2Dtexture.Dispose();
            GL.Enable(EnableCap.DepthTest);
            GL.PopMatrix();
        }

        /// <summary>
        /// Picks the order in which the angle calculators pass their two vectors and the turn
        /// direction given to the shared arc routine.
        /// </summary>
        public enum AngleDirection : int
        {
            RightHandThread = 0,
            LeftHandThread = 1
        }
    }
}
