/*
 * Axis-aligned rectangle built from two corners. Normal swaps coordinates so P1 holds the smaller
 * X and Y, which keeps Width and Height non-negative; Z is not used.
 */
using OpenCvSharp;

namespace DRABEVEL
{
	public class HpgRect
	{
		private HpgPoint P1;
		private HpgPoint P2;

		public HpgRect()
		{
		}

		public HpgRect(HpgPoint _p1, HpgPoint _p2)
		{
			P1 = new HpgPoint(_p1.X, _p1.Y, _p1.Z);
			P2 = new HpgPoint(_p2.X, _p2.Y, _p2.Z);

			this.Normal();
		}

		private void Normal()
		{
			if (P1.X > P2.X)
			{
				double x = P1.X;
				P1.X = P2.X;
				P2.X = x;
			}

			if (P1.Y > P2.Y)
			{
				double y = P1.Y;
				P1.Y = P2.Y;
				P2.Y = y;
			}
		}

		public double Width()
		{
			return (P2.X - P1.X) ;
		}

		public double Height()
		{
			return (P2.Y - P1.Y) ;
		}
	}
}
