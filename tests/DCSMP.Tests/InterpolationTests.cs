/*
 * Checks the interpolators in DCSMP.Numerics. The linear and cubic splines pass through their
 * knots but differ between them. The bilinear one averages a cell's corners at its centre, and the
 * bicubic one reproduces the grid values. Swapping x and y against the layout of z throws.
 */
using System;
using DCSMP.Numerics;
using Xunit;

namespace DCSMP.Tests
{
    public class InterpolationTests
    {
        private static readonly double[] X = { 0, 1, 2, 4 };
        private static readonly double[] Y = { 1, 3, 2, 6 };

        [Fact]
        public void OneDimensionalSplinesPassThroughTheirPoints()
        {
            var linear = new Interpolation.LinearInterpolator(X, Y);
            var cubic = new Interpolation.CubicInterpolator(X, Y);

            for (int i = 0; i < X.Length; i++)
            {
                Assert.Equal(Y[i], linear.Get(X[i]), 9);
                Assert.Equal(Y[i], cubic.Get(X[i]), 9);
            }
            // Halfway between (2, 2) and (4, 6) the line gives 4; the cubic curve bends away from
            // that value.
            Assert.Equal(4, linear.Get(3), 9);
            Assert.NotEqual(4, cubic.Get(3), 3);
        }

        [Fact]
        public void TwoDimensionalSplines()
        {
            double[] x = { 0, 1, 2 };
            double[] y = { 10, 20 };
            double[,] z = { { 1, 2, 4 }, { 3, 8, 5 } };
            var bilinear = new Interpolation.BilinearInterpolator(x, y, z);
            var bicubic = new Interpolation.BicubicInterpolator(x, y, z);

            // Point (1.5, 15) is the centre of the cell with corners 2, 4, 8 and 5, so each corner
            // is weighted one quarter.
            Assert.Equal((2 + 4 + 8 + 5) / 4.0, bilinear.Get(1.5, 15), 9);
            Assert.Equal(8, bilinear.Get(1, 20), 9);
            for (int r = 0; r < y.Length; r++)
            {
                for (int c = 0; c < x.Length; c++)
                {
                    Assert.Equal(z[r, c], bicubic.Get(x[c], y[r]), 9);
                }
            }
            // Swapped, z's 2 rows by 3 columns no longer match 3 y values by 2 x values.
            Assert.Throws<ArgumentException>(() => new Interpolation.BicubicInterpolator(y, x, z));
        }
    }
}
