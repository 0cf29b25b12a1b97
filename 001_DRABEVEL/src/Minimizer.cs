/*
 * Fits a sphere to 3D points by damped Gauss-Newton, in the Levenberg-Marquardt style with a fixed
 * damping λ, over the four parameters x, y, z and r. GetCenter wraps the inputs as MathNet vectors
 * and then repeats Iteration. Each iteration builds a finite-difference Jacobian of every point's
 * residual, solves (JᵀJ + λI)·dx = Jᵀ(−f) and adds dx to the parameters. The loop ends when the
 * sum of squared residuals from GetError falls to eMin or the iteration cap is reached.
 */
using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Factorization;
using OpenTK;

namespace DRABEVEL
{
	class Minimizer
	{
		/// <summary>
		/// Forward difference with step 1e-6 on parameter vIdx. The step goes into a copy, so v
		/// itself is left unchanged for the caller's next column.
		/// </summary>
		private static double Deriv(Vector<double> c, Vector<double> v, int vIdx)
		{
			Vector<double> vNew = MathNet.Numerics.LinearAlgebra.CreateVector.DenseOfVector(v);
			double t = 0.000001;
			vNew[vIdx] = vNew[vIdx] + t;

			double funct0 = Func(c, v);
			double funct1 = Func(c, vNew);

			return (funct1 - funct0) / t;
		}

		/// <summary>
		/// Residual of one point c against v = (x, y, z, r): squared distance to the center minus
		/// r². For example, c = (2,0,0) and v = (0,0,0,1) give 4 − 1 = 3, and zero means c lies on
		/// the sphere. Because only r² appears, r can converge to a negative value.
		/// </summary>
		private static double Func(Vector<double> c, Vector<double> v)
		{
			return Math.Pow(c[0] - v[0], 2) + Math.Pow(c[1] - v[1], 2) + Math.Pow(c[2] - v[2], 2) - Math.Pow(v[3], 2);
		}

		/// <summary>
		/// Rows follow the points and columns follow the parameters, so n points and four
		/// parameters give an n×4 matrix.
		/// </summary>
		private static Matrix<double> CreateJacobiMatrix(
				List<Vector<double>> c, 
				Vector<double> v)
		{
			int cCount = c.Count; 
			int vCount = v.Count;
			Matrix<double> ret = MathNet.Numerics.LinearAlgebra.CreateMatrix.Dense<double>(cCount, vCount);

			for (int i = 0; i < cCount; i++) 
			{ 
				for (int j = 0; j < vCount; j++)
				{
					ret[i, j] = Deriv(c[i], v, j);
				}
			}
			return ret;
		} 

		private static Matrix<double> CreateHessian(Matrix<double> J)
		{
			Matrix<double> hessian = J.Transpose() * J;
			return hessian;
		}

		private static Matrix<double> CreateLambda(int size, double lambda)
		{
			Matrix<double> Lambda = MathNet.Numerics.LinearAlgebra.CreateMatrix.DenseIdentity<double>(size, size) * lambda;
			return Lambda;
		}

		/// <summary>
		/// Returns null when J is null or lambda is zero. Otherwise it adds λ to the diagonal of
		/// JᵀJ, and a positive λ keeps the result invertible even when JᵀJ is singular.
		/// </summary>
		private static Matrix<double> CreateA(Matrix<double> J, double lambda)
		{
			if (J == null || lambda == 0.0f)
			{
				return null;
			}

			Matrix<double> hessian = CreateHessian(J);
			Matrix<double> lambdaMat = CreateLambda(hessian.ColumnCount, lambda);

			if (lambdaMat.ColumnCount != hessian.ColumnCount || lambdaMat.RowCount != hessian.RowCount)
			{
				return null;
			}

			return hessian + lambdaMat;
		}
    
		/// <summary>
		/// Right-hand side Jᵀ(−f): the negated residuals mapped into parameter space, matching A
		/// from CreateA.
		/// </summary>
		private static Vector<double> CreateB(Matrix<double> J, List<Vector<double>> c, Vector<double> v)
		{
			int cCount = c.Count; 
			Vector<double> func = MathNet.Numerics.LinearAlgebra.CreateVector.Dense<double>(cCount);

			for (int i = 0; i < cCount; i++) 
			{
				func[i] = -Func(c[i], v);
			}

			Vector<double> b = J.Transpose() * func;
			return b;
		}
    
		private static Vector<double> CalculateX(List<Vector<double>> c, Vector<double> v, double lambda)
		{
			Matrix<double> J = CreateJacobiMatrix(c, v);
			Matrix<double> A = CreateA(J, lambda);
			Vector<double> b = CreateB(J, c, v);

			// Solves the 4×4 system for the parameter step. λ is the only control on the step
			// size.
			Vector<double> x = A.Solve(b);
			return x;
    }

    private static Vector<double> Iteration(List<Vector<double>> c, Vector<double> v, double lambda)
    {
			Vector<double> diffV = CalculateX(c, v, lambda);
			return v + diffV;
    }
    
    private static double GetError(List<Vector<double>> c, Vector<double> v)
    {
			double sum = 0;
			int cCount = c.Count; 
			for (int i = 0; i < cCount; i++) 
			{
				sum += Math.Pow(Func(c[i], v), 2);
			}
			return sum;
    }

		public static void GetCenter(
				List<double[]> points, 
				double[] initParams, 
				double lambda, 
				out double x, out double y, out double z, out double r,
				double eMin=0.001, 
				int iterations = 500)
		{
			// Init
			List<Vector<double>> p = new List<Vector<double>>();

			int pointsCount = points.Count;
			for (int i = 0; i < pointsCount ; i++) 
			{
				p.Add(MathNet.Numerics.LinearAlgebra.CreateVector.Dense(points[i]));
			}

			Vector<double> v = MathNet.Numerics.LinearAlgebra.CreateVector.Dense(initParams);
			
			double e = GetError(p, v);
			
			// Minimize
			int currentIter = 0;
			// Stops once the error is at most eMin (default 0.001) or after `iterations` steps
			// (default 500). Each step is accepted as computed, whether or not it lowers the
			// error.
			while (e > eMin && currentIter < iterations)
			{
				v = Iteration(p, v, lambda);
				currentIter++; 
				e = GetError(p, v);
			}

			// Results come out in the order of initParams: center x, y, z, then r.
			x = v[0];
			y = v[1];
			z = v[2];
			r = v[3];
		}
	}
}
