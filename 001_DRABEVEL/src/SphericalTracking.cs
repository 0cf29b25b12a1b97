/*
 * Tracks a stream of 3D points moving over a sphere and keeps a fitted center and radius for them.
 * Add filters incoming points by their spacing into a queue of at most 100. Once at least four
 * points are queued, Add refits the sphere with Minimizer.GetCenter, starting from the previous
 * fit. Paint draws the queued points, the center and two reference planes with OpenGL under the
 * lock it shares with Clear. GetAngle turns a pair of marker positions into two angles, in
 * degrees, relative to a given center.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using Microsoft.Kinect;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace DRABEVEL
{
	class SphericalTracking:Traking
	{
		// Alpha: 水平回転角度
		// Beta: 垂直回転角度
		private float angleAlpha = 0;
		private float angleBeta = 0;

		/// <summary>
		/// Points accepted by Add, oldest first; Add trims the queue to 100 entries.
		/// </summary>
		private Queue<TrakingPoint> TrackingQueue = new Queue<TrakingPoint>();
		/// <summary>
		/// Starting guess for the first fit; every later fit starts from the previous result.
		/// </summary>
		private Vector3 sphereCenter = new Vector3(1.0f, 1.0f, 10.0f);
		private float radius = 1.0f;

		class TriangleLine {
			public int startPointIdx = -1;
			public int endPointIdx = -1;
		}

		class Triangle {
			public int[] lineIndices = new int[3];
			public int lineIdx0;
			public int lineIdx1;
			public int lineIdx2;

			/// <summary>
			/// Returns the first of this triangle's lineIdx0..2 that also appears among the other
			/// triangle's three, or -1 when none is shared. lineIndices is not consulted.
			/// </summary>
			public int GetSharedLine(Triangle triangle)
			{
				if(lineIdx0 == triangle.lineIdx0 || lineIdx0 == triangle.lineIdx1 || lineIdx0 == triangle.lineIdx2)
				{
					return lineIdx0;
				}

				if (lineIdx1 == triangle.lineIdx0 || lineIdx1 == triangle.lineIdx1 || lineIdx1 == triangle.lineIdx2)
				{
					return lineIdx1;
				}

				if (lineIdx2 == triangle.lineIdx0 || lineIdx2 == triangle.lineIdx1 || lineIdx2 == triangle.lineIdx2)
				{
					return lineIdx2;
				}

				return -1;
			}
		}

		private List<List<TriangleLine>> triangleLineList = new List<List<TriangleLine>>();
		private List<List<Triangle>> triangleList = new List<List<Triangle>>();

		public SphericalTracking() : base(25) { }

		/// <summary>
		/// The base always receives 25. The parameter only sets this class's
		/// numOfPosibleTrakingPoint and how many lists and initial points are added here.
		/// </summary>
		public SphericalTracking(
				System.Drawing.Color color_sphere,
				System.Drawing.Color color_line,
				int numOfPosibleTrakingPoint = 25) : base(25)
		{
			LineColor = color_line;
			SphereColor = color_sphere;
			this.numOfPosibleTrakingPoint = numOfPosibleTrakingPoint;
			for (int i = 0; i < numOfPosibleTrakingPoint; i++)
			{
				// Each pass replaces TrackingQueue with a new empty queue, so the constructor ends
				// with one empty queue whatever the count.
				TrackingQueue = new Queue<TrakingPoint>();

				List<TrakingPoint> list = new List<TrakingPoint>();
				TrakingList.Add(list);
				IniTrakingPoint.Add(new Vector3(-1000, -1000, -1000));
			}
		}

		public void Clear()
		{
			// Rebuilds the per-point lists and initial points as the constructor does and empties
			// the point queue, all under the lock Paint takes, so a draw cannot see them half
			// rebuilt.
			lock(thisLock){
				IniTrakingPoint.Clear();

				for (int i = 0; i < TrakingList.Count; i++)
				{
					TrakingList[i].Clear();
				}

				TrakingList.Clear();

				TrackingQueue.Clear();
				TrackingQueue.Clear();

				for (int i = 0; i < numOfPosibleTrakingPoint; i++)
				{
					TrackingQueue = new Queue<TrakingPoint>();

					List<TrakingPoint> list = new List<TrakingPoint>();
					TrakingList.Add(list);
					IniTrakingPoint.Add(new Vector3(-1000, -1000, -1000));
				}
			}
		}

		public void ResetAngle()
		{
			// With both angles back at zero, the next GetAngle call stores fresh starting angles.
			angleAlpha = 0;
			angleBeta = 0;
		}

		/// <summary>
		/// 特定の3点から中心位置と面の法線を得る
		/// </summary>
		private void GetCenterAndNormal(Vector3 p0, Vector3 p1, Vector3 p2, out Vector3 center, out Vector3 normal)
		{
			// With a = p1 − p0 and b = p2 − p0, this is the circumcenter p0 + ((|a|²b − |b|²a) ×
			// (a×b)) / (2|a×b|²), the point equidistant from all three. Collinear points give a
			// zero normal and no finite center.
			Vector3 line0 = p1 - p0;
			Vector3 line1 = p2 - p0;
			Vector3 line2 = p2 - p1;

			normal = Vector3.Cross(line0, line1);
			Vector3 tmp = line0.LengthSquared * line1 - line1.LengthSquared * line0;
			center = p0 + Vector3.Cross(tmp, normal) / (2 * normal.LengthSquared);

			normal = Vector3.Normalize(normal);
		}

		/// <summary>
		/// 二つの球から交線を求める
		/// </summary>
		private Vector3 GetIntersection(Vector3 center0, Vector3 normal0, Vector3 center1, Vector3 normal1)
		{
			// Solves c0 + t·normal0 = c1 + s·normal1 for t. Crossing both sides with normal1 gives
			// t·(normal1×normal0) = normal1×(c1−c0), so |t| = |n|/|m|, with the sign set by
			// whether n and m point the same way. Parallel normals make m zero.
			Vector3 n = Vector3.Cross(normal1, center1 - center0);
			Vector3 m = Vector3.Cross(normal1, normal0);
			float n_len = n.Length;
			float m_len = m.Length;

			if(Vector3.Dot(n,m) > 0)
			{
				return center0 + (n_len / m_len) * normal0;
			}
			else
			{
				return center0 - (n_len / m_len) * normal0;
			}
		}

		public List<Vector3> GetSpherePoints()
		{
			List<Vector3> ret = new List<Vector3>();

			foreach (TrakingPoint tk in TrackingQueue)
			{
				ret.Add(tk.point);
			}

			return ret;
		}

		public void GetSphereCenter(out Vector3 center, out float radius)
		{
			center = sphereCenter;
			radius = this.radius;
		}

		public Vector2 GetAngle(Vector3 markerP0, Vector3 markerP1, Vector3 center)
		{
			// Each angle below is atan2(|u×v|, u·v) in degrees, which runs from 0 to 180 and
			// carries no sign.
			Vector3 vecMarker = markerP1 - markerP0;
			Vector3 vecMarkerVerProj = new Vector3(vecMarker.X, vecMarker.Y, 0).Normalized();
			Vector3 vecMarkerMid = (markerP1 +  markerP0) / 2;
			Vector3 vecMarkerMidFromCenter = vecMarkerMid - center;
			Vector3 vecMarkerMidVerFromCenter = new Vector3(vecMarkerMidFromCenter.X, vecMarkerMidFromCenter.Y, 0).Normalized();

			Vector3 unitZ = Vector3.UnitZ;

			// Vertical angle between the marker direction and the center-to-midpoint direction,
			// both flattened onto XY; for example, markers lying along X directly above the center
			// give 90.
			float verAngle = (float)MathHelper.RadiansToDegrees(Math.Atan2(Vector3.Cross(vecMarkerMidVerFromCenter, vecMarkerVerProj).Length, Vector3.Dot(vecMarkerMidVerFromCenter, vecMarkerVerProj)));
			float vecSphere0Angle = (float)MathHelper.RadiansToDegrees(Math.Atan2(Vector3.Cross(vecMarkerMidFromCenter, unitZ).Length, Vector3.Dot(vecMarkerMidFromCenter, unitZ)));
			float vecMarkerAngle = (float)MathHelper.RadiansToDegrees(Math.Atan2(Vector3.Cross(vecMarker, unitZ).Length, Vector3.Dot(vecMarker, unitZ)));

			// Horizontal angle: the marker's angle from +Z minus the midpoint's angle from +Z,
			// both measured from the given center.
			float horAngle = vecMarkerAngle - vecSphere0Angle;

			// Each field stores the first value seen while it is zero; the returned pair is always
			// the current one.
			if(angleAlpha == 0)
			{
				angleAlpha = verAngle;
			}
			if(angleBeta == 0)
			{
				angleBeta = horAngle;
			}

			return new Vector2(verAngle, horAngle);
		}

		public void Add(List<Vector3> newTrakingPointList, List<int> index)
		{
			bool trackingUpdate = false;
			bool queueAdded = false;
			for (int i = 0; i < newTrakingPointList.Count; i++)
			{
				float diff = 0;
				TrakingPoint tk = new TrakingPoint()
				{
					point = new Vector3(newTrakingPointList[i]),
				};

				// On a queue, LastOrDefault returns the most recently enqueued point, so spacing
				// is measured from the last accepted point rather than the last input.
				if(TrackingQueue.Count > 0) {
					diff = (TrackingQueue.LastOrDefault().point - tk.point).Length;
				}

				// Accepts only the first point or one that lies between 0.5 and 1.0 (exclusive)
				// from the last accepted point. For example, with the last point at (0,0,0),
				// (0.7,0,0) is kept while (0.3,0,0) and (2,0,0) are dropped.
				if (TrackingQueue.Count == 0 || (diff > 0.5f && diff < 1.0f))
				{
					TrackingQueue.Enqueue(tk);
					queueAdded = true;
				}
				// Drops the oldest point so at most 100 points feed the fit.
				if (TrackingQueue.Count > 100)
				{
					TrackingQueue.Dequeue();
				}
			}
			// A sphere has four unknowns (center and radius), so four points is the minimum for a
			// fit, and a refit runs only when this call accepted a point.
			if (queueAdded && TrackingQueue.Count >= 4)
			{
				GetCenterMinimized(TrackingQueue);
			}

			if (trackingUpdate)
			{
				JumpFrame = false;
			}
		}

		private void GetCenterMinimized(Queue<TrakingPoint> points)
		{
			List<double[]> points2 = new List<double[]>();

			foreach (TrakingPoint point in points)
			{
				TrakingPoint tp = point;
				points2.Add(new double[] { tp.point.X, tp.point.Y, tp.point.Z });
			}

			double[] initParams = new double[] { sphereCenter.X, sphereCenter.Y, sphereCenter.Z, radius };

			double newSphereCenterX, newSphereCenterY, newSphereCenterZ, newSphereRadius;
			// Uses damping 0.1 with the default tolerance and the 500-iteration cap. The radius
			// can come back negative because the fit only uses its square.
			Minimizer.GetCenter(points2, initParams, 0.1, 
					out newSphereCenterX, out newSphereCenterY, out newSphereCenterZ, out newSphereRadius);

			sphereCenter = new Vector3((float)newSphereCenterX, (float)newSphereCenterY, (float)newSphereCenterZ);
			radius = (float)newSphereRadius;
		}

		public void Paint2D(
				DrawingContext dc, 
				CoordinateMapper mapper, 
				Microsoft.Kinect.Vector4 floorClipPlane,
				int resolution_w, int resolution_h, bool kagami)
		{

			CameraSpacePoint[] _CSP = new CameraSpacePoint[10];
			ColorSpacePoint[] _CSPP = new ColorSpacePoint[10];
			mapper.MapCameraPointsToColorSpace(_CSP, _CSPP);
		}

		public void Paint(
				bool trackingMode,
				bool angleVisible,
				bool pointsVisible,
				bool centerVisible
				)
		{
			lock (thisLock) { 
				GL.PushMatrix ();
				GL.Color3 (SphereColor);
				GL.PointSize ((float)SizePoint);

				// Line mode draws the spheres and planes below as wireframes; Fill is restored
				// before the lock is released.
				GL.PolygonMode (MaterialFace.FrontAndBack, PolygonMode.Line);

				// 軌跡の表示
				Vector3 center;
				float radius;
				GetSphereCenter(out center, out radius);

				if (pointsVisible){
					foreach (TrakingPoint tk in TrackingQueue)
					{
						Vector3 point = tk.point;
						GL.Color3(SphereColor);
						_3D_geometric.Sphere(SphereColor, point.X, point.Y, point.Z, SizeSphere, 5, 255);
					}
				}
				// Red center marker at three times the point-sphere size. It is shown only once
				// four points are queued, which is when a fit has run.
				if (TrackingQueue.Count >= 4 & centerVisible)
				{
					Vector3 c = center;
					_3D_geometric.Sphere(System.Drawing.Color.Red, c.X, c.Y, c.Z, SizeSphere * 3, 20, 255);
				}
				// Reference planes: a blue one at the center, then an orange one turned 90° about
				// Y around the same center. The orange one sits inside its own push/pop so the
				// translation and rotation stay local.
				if (!trackingMode & angleVisible)
				{
					_3D_geometric.Plane(System.Drawing.Color.Blue, center, new Vector2(10, 10), 100);
					GL.PushMatrix();

					GL.Translate(center.X, center.Y, center.Z);
					GL.Rotate(90, 0, 1, 0);

					_3D_geometric.Plane(System.Drawing.Color.Orange, Vector3.Zero, new Vector2(10, 10), 100);
					GL.PopMatrix();
				}

				GL.PopMatrix ();
				GL.PolygonMode (MaterialFace.FrontAndBack, PolygonMode.Fill);
			}
		}
	}
}
