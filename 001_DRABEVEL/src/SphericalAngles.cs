/*
 * Static helpers that express the turn from vector A to vector B as a horizontal angle about the Y
 * axis and a vertical angle measured from +Y, both in radians, and that rotate a vector by such a
 * pair. GetSphericalAngles pairs GetHorizontalAngle, which compares projections on the XZ plane,
 * with GetVerticalAngle, which compares each vector's angle from +Y.
 */
using System.Windows.Forms;
using System;
using MathNet.Numerics;
using OpenTK.Graphics.OpenGL;
using OpenTK;

namespace DRABEVEL
{
	class SphericalAngles
	{
		/// <summary>
		/// Zeroes X and flips Z to non-negative before normalizing. When Z is zero, X is first
		/// moved into Z so its size is not lost when X is cleared.
		/// </summary>
		static private Vector3 ProjectToYZ(Vector3 vector)
		{
			Vector3 retVector = vector;
			if (retVector.Z == 0)
			{
				retVector = new Vector3(retVector.Z, retVector.Y, retVector.X);
			}
			retVector.X = 0;
			if (retVector.Z < 0)
			{
				retVector.Z *= -1;
			}

			retVector.Normalize();
			return retVector;
		}

		static private Vector3 ProjectToXZ(Vector3 vector)
		{
			Vector3 retVector = vector;
			// A vector along Y has no XZ direction, so +X stands in to avoid normalizing a zero
			// vector.
			if (retVector.X == 0 && retVector.Z == 0)
			{
				retVector = Vector3.UnitX;
			}
			retVector.Y = 0;
			retVector.Normalize();
			return retVector;
		}

		static private float GetVerticalAngle(Vector3 vectorA, Vector3 vectorB)
		{
			float angle = 0;
			float floorAngB = Vector3.CalculateAngle(vectorA, Vector3.UnitY);
			float floorAngD = Vector3.CalculateAngle(vectorB, Vector3.UnitY);
			// Positive when A leans further from +Y than B; for example, A horizontal (π/2) and B
			// straight up (0) give π/2.
			angle = floorAngB - floorAngD;
			return angle;
		}

		static private float GetHorizontalAngle(Vector3 vectorA, Vector3 vectorB)
		{
			float angle = 0;
			Vector3 vectorP = ProjectToXZ (vectorA);
			Vector3 vectorD = ProjectToXZ (vectorB);
			angle = Vector3.CalculateAngle(vectorP, vectorD);
			// The sign comes from the Y of the cross product: A = +X and B = +Z give a cross of
			// (0,−1,0), so the angle becomes −π/2.
			float cross = Vector3.Cross(vectorP, vectorD).Y;
			if (cross < 0)
			{
				angle *= -1;
			}
			return angle;
		}

		static public Vector2 GetSphericalAngles(Vector3 vectorA, Vector3 vectorB)
		{
		  // For R3 vector。球面座標上の水平角度と垂直角度
		  Vector2 ret;
			float horizontal = 0;
			float vertical = 0;

			horizontal = GetHorizontalAngle(vectorA, vectorB);
		  vertical = GetVerticalAngle(vectorA, vectorB);

			ret = new Vector2 (horizontal, vertical);

		  return ret;
		}

		static public Vector3 RotateAroundHorizontalVertical(Vector3 vectorA, Vector2 angleVector)
		{
			float angleH = angleVector.X;
			float angleV = angleVector.Y;

		  Vector3 projVector = vectorA;
		  projVector.Y = 0;
		 
		  Matrix4 mVectical, mHorizontal;
		  mVectical = mHorizontal = Matrix4.Identity;

		  // ベクトルに垂直なベクトルを得る
		  Vector3 roteAxis = Vector3.Cross(Vector3.UnitY, vectorA);
		  // The axis UnitY×A is zero when A is parallel to Y, and then the vertical turn is
		  // skipped.
		  if (roteAxis != Vector3.Zero) mVectical = Matrix4.CreateFromAxisAngle(roteAxis, angleV);
		  mHorizontal = Matrix4.CreateFromAxisAngle(-Vector3.UnitY, angleH);

		  // W = 0 treats the vector as a direction, so any translation in the matrices is ignored.
		  return (mHorizontal * mVectical * new Vector4(vectorA, 0)).Xyz;
		}
	}
}
