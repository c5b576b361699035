/*
 * Wraps ALGLIB one- and two-dimensional spline building behind two small interfaces: each
 * interpolator is built once from tabulated points in its constructor and then queried through
 * Get.
 */
using System;
using System.Linq;

namespace DCSMP.Numerics
{
	public class Interpolation
	{
		public Interpolation()
		{
		}

		public interface Interpolator1D
		{
			double Get(double x);
		}

		public class LinearInterpolator : Interpolator1D
		{
			alglib.spline1dinterpolant interpolant;

			public LinearInterpolator(double[] x, double[] y)
			{
				alglib.spline1dbuildlinear(x, y, out interpolant);
			}

			public double Get(double x)
			{
				return alglib.spline1dcalc(interpolant, x);
			}

		}

		public class CubicInterpolator : Interpolator1D
		{
			alglib.spline1dinterpolant interpolant;

			public CubicInterpolator(double[] x, double[] y)
			{
				alglib.spline1dbuildcubic(x, y, out interpolant);
			}

			public double Get(double x)
			{
				return alglib.spline1dcalc(interpolant, x);
			}
		}

		public interface Interpolator2D
		{
			double Get(double x, double y);
		}

		public class BicubicInterpolator : Interpolator2D
		{
			alglib.spline2dinterpolant interpolant;

			public BicubicInterpolator(double[] x, double[] y, double[,] z)
			{
				// z must have one row per y value and one column per x value, so z[i, j] is the
				// value at (x[j], y[i]); a mismatch throws before ALGLIB is called.
				if (x.Length != z.GetLength(1))
				{
					throw new ArgumentException(String.Format("X size {0} is different from Z columns {1}", x.Length, z.GetLength(1)));
				}
				if (y.Length != z.GetLength(0))
				{
					throw new ArgumentException(String.Format("Y size {0} is different from Z rows {1}", y.Length, z.GetLength(0)));
				}
				alglib.spline2dbuildbicubic(x, y, z, y.Length, x.Length, out interpolant);
			}

			public double Get(double x, double y)
			{
				return alglib.spline2dcalc(interpolant, x, y);
			}
		}

		public class BilinearInterpolator : Interpolator2D
		{
			alglib.spline2dinterpolant interpolant;

			public BilinearInterpolator(double[] x, double[] y, double[,] z)
			{
				alglib.spline2dbuildbilinear(x, y, z, y.Length, x.Length, out interpolant);
			}

			public double Get(double x, double y)
			{
				return alglib.spline2dcalc(interpolant, x, y);
			}
		}
	}
}
