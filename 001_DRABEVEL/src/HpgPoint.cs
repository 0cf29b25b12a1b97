/*
 * A 3D point or vector of doubles that converts to and from the Kinect CameraSpacePoint and
 * converts implicitly to several OpenCvSharp point types. It also supplies component-wise
 * arithmetic, length and distance, dot and cross products, the angle between vectors, four-point
 * interpolation and text formatting.
 */
using Microsoft.Kinect;
using OpenCvSharp;

namespace DRABEVEL
{
	[System.Serializable()]
	public struct HpgPoint
	{
		public double X;
		public double Y;
		public double Z;

		public HpgPoint(double _x, double _y, double _z)
		{
			X = _x;
			Y = _y;
			Z = _z;
		}

		/// <summary>
		/// Widens float coordinates to double; GetSkeleton narrows them back to float.
		/// </summary>
		public HpgPoint(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public HpgPoint(HpgPoint p)
		{
			X = p.X;
			Y = p.Y;
			Z = p.Z;
		}

		public HpgPoint(CameraSpacePoint p)
		{
			X = p.X;
			Y = p.Y;
			Z = p.Z;
		}

		public CameraSpacePoint GetSkeleton()
		{
			CameraSpacePoint p = new CameraSpacePoint();

			p.X = (float)X;
			p.Y = (float)Y;
			p.Z = (float)Z;

			return p;
		}

		public bool IsZero()
		{
			return ((X == 0) && (Y == 0) && (Z == 0));
		}

		/// <summary>
		/// Drops Z and truncates X and Y toward zero, e.g. 2.9 becomes 2 and -2.9 becomes -2.
		/// </summary>
		public static implicit operator CvPoint(HpgPoint _p)
		{
			return new CvPoint((int)_p.X, (int)_p.Y);
		}

		public static implicit operator CvPoint2D32f(HpgPoint _p)
		{
			return new CvPoint2D32f((float)_p.X, (float)_p.Y);
		}

		public static implicit operator CvPoint2D64f(HpgPoint _p)
		{
			return new CvPoint2D64f(_p.X, _p.Y);
		}

		public static implicit operator CvPoint3D32f(HpgPoint _p)
		{
			return new CvPoint3D32f((float)_p.X, (float)_p.Y, (float)_p.Z);
		}

		public static implicit operator CvPoint3D64f(HpgPoint _p)
		{
			return new CvPoint3D64f(_p.X, _p.Y, _p.Z);
		}

		/// <summary>
		/// Each coordinate is rounded to a whole number with no decimals.
		/// </summary>
		public string Cood()
		{
			return X.ToString("0.") + ", " + Y.ToString("0.") + ", " + Z.ToString("0.");
		}

		public string Angle()
		{
			return HpgAngle.Normalize(this.X, -90).ToString("0.") + ", " +
					HpgAngle.Normalize(this.Y, -90).ToString("0.") + ", " +
					HpgAngle.Normalize(this.Z, -90).ToString("0.");
		}

		#region + - * / = 該当関数
		/// <summary>
		/// The scalar is applied to every component: (1,2,3) + 1 gives (2,3,4).
		/// </summary>
		public static HpgPoint operator +(HpgPoint p, double d)
		{
			return new HpgPoint(p.X + d, p.Y + d, p.Z + d);
		}

		public static HpgPoint operator -(HpgPoint p, double d)
		{
			return new HpgPoint(p.X - d, p.Y - d, p.Z - d);
		}

		public static HpgPoint operator *(HpgPoint p, double d)
		{
			return new HpgPoint(p.X * d, p.Y * d, p.Z * d);
		}

		public static HpgPoint operator /(HpgPoint p, double d)
		{
			return new HpgPoint(p.X / d, p.Y / d, p.Z / d);
		}

		public static HpgPoint operator +(HpgPoint p, HpgPoint d)
		{
			return new HpgPoint(p.X + d.X, p.Y + d.Y, p.Z + d.Z);
		}

		public static HpgPoint operator -(HpgPoint p, HpgPoint d)
		{
			return new HpgPoint(p.X - d.X, p.Y - d.Y, p.Z - d.Z);
		}
		#endregion + - * / = 該当関数

		public static double Distance(HpgPoint _p, HpgPoint _d)
		{
			return ((_p - _d).Distance());
		}

		public double Distance(HpgPoint _p)
		{
			return ((this - _p).Distance());
		}

		public double Distance()
		{
			return (System.Math.Pow((X * X + Y * Y + Z * Z), 0.5));
		}

		/// <summary>
		/// Overwrites this point with a value between _p2 and _p3, using weights -1, 9, 9, -1 over
		/// 16. E.g. components 0, 1, 2 and 3 give (9 × 3 - 3) / 16 = 1.5.
		/// </summary>
		public void CalcSpline(HpgPoint _p1, HpgPoint _p2, HpgPoint _p3, HpgPoint _p4)
		{
			this.X = ((_p2.X + _p3.X) * 9 - (_p1.X + _p4.X)) / 16;
			this.Y = ((_p2.Y + _p3.Y) * 9 - (_p1.Y + _p4.Y)) / 16;
			this.Z = ((_p2.Z + _p3.Z) * 9 - (_p1.Z + _p4.Z)) / 16;
		}

		public string ToString(string _fmt)
		{
			return ("(" + X.ToString(_fmt) + "," + Y.ToString(_fmt) + "," + Z.ToString(_fmt) + ")");
		}

		public static HpgPoint Cross(HpgPoint src1, HpgPoint src2)
		{
			return new HpgPoint(
				src1.Y * src2.Z - src1.Z * src2.Y,
				src1.Z * src2.X - src1.X * src2.Z,
				src1.X * src2.Y - src1.Y * src2.X);
		}

		public static double Product(HpgPoint vl, HpgPoint vr)
		{
			return (vl.X * vr.X + vl.Y * vr.Y + vl.Z * vr.Z);
		}

		/// <summary>
		/// Degrees from 0 to 180 between two vectors, taken from acos of the normalised dot
		/// product. Returns 0 instead of dividing when either vector has zero length.
		/// </summary>
		public static double Angle(HpgPoint src1, HpgPoint src2)
		{
			HpgPoint p;

			p = src1;
			double l1 = System.Math.Pow((p.X * p.X + p.Y * p.Y + p.Z * p.Z), 0.5);

			p = src2;
			double l2 = System.Math.Pow((p.X * p.X + p.Y * p.Y + p.Z * p.Z), 0.5);

			if ((l1 == 0) || (l2 == 0))
			{
				return (0);
			}

			double cos_a = Product(src1, src2) / (l1 * l2);
			double r = System.Math.Acos(cos_a);

			double a = r * 180.0 / System.Math.PI;

			return (a);
		}
	}
}
