// Stand-in for the ALGLIB library: only the 1D and 2D spline members that
// DCSMP.Numerics.Interpolation calls. The 1D splines are handed on to MathNet.Numerics; the 2D
// ones interpolate on the grid z[row = index in y, column = index in x].
using System;
using MathNet.Numerics.Interpolation;

public static class alglib
{
    public class spline1dinterpolant
    {
        internal IInterpolation spline;
    }

    public class spline2dinterpolant
    {
        internal double[] x;
        internal double[] y;
        internal double[,] z;
        internal bool cubic;
        internal IInterpolation[] rows;
    }

    public static void spline1dbuildlinear(double[] x, double[] y, out spline1dinterpolant s)
    {
        s = new spline1dinterpolant { spline = LinearSpline.Interpolate(x, y) };
    }

    public static void spline1dbuildcubic(double[] x, double[] y, out spline1dinterpolant s)
    {
        s = new spline1dinterpolant { spline = CubicSpline.InterpolateNatural(x, y) };
    }

    public static double spline1dcalc(spline1dinterpolant s, double x)
    {
        return s.spline.Interpolate(x);
    }

    /// <summary>
    /// m is the number of rows (y values), n the number of columns (x values).
    /// </summary>
    public static void spline2dbuildbilinear(double[] x, double[] y, double[,] z, int m, int n, out spline2dinterpolant s)
    {
        s = new spline2dinterpolant { x = x, y = y, z = z };
    }

    /// <summary>
    /// One cubic spline along x a row; spline2dcalc then runs a cubic spline along y through
    /// their values at the x asked for.
    /// </summary>
    public static void spline2dbuildbicubic(double[] x, double[] y, double[,] z, int m, int n, out spline2dinterpolant s)
    {
        var rows = new IInterpolation[m];
        for (int i = 0; i < m; i++)
        {
            var row = new double[n];
            for (int j = 0; j < n; j++)
            {
                row[j] = z[i, j];
            }
            rows[i] = CubicSpline.InterpolateNatural(x, row);
        }
        s = new spline2dinterpolant { x = x, y = y, z = z, cubic = true, rows = rows };
    }

    public static double spline2dcalc(spline2dinterpolant s, double x, double y)
    {
        if (s.cubic)
        {
            var column = new double[s.rows.Length];
            for (int i = 0; i < column.Length; i++)
            {
                column[i] = s.rows[i].Interpolate(x);
            }
            return CubicSpline.InterpolateNatural(s.y, column).Interpolate(y);
        }
        int c = Cell(s.x, x);
        int r = Cell(s.y, y);
        double tx = (x - s.x[c]) / (s.x[c + 1] - s.x[c]);
        double ty = (y - s.y[r]) / (s.y[r + 1] - s.y[r]);
        return (1 - ty) * ((1 - tx) * s.z[r, c] + tx * s.z[r, c + 1])
               + ty * ((1 - tx) * s.z[r + 1, c] + tx * s.z[r + 1, c + 1]);
    }

    /// <summary>
    /// Index of the cell [v[i], v[i + 1]] that holds p; outside the grid the edge cell extrapolates.
    /// </summary>
    private static int Cell(double[] v, double p)
    {
        int i = 0;
        while (i < v.Length - 2 && p > v[i + 1])
        {
            i++;
        }
        return i;
    }
}
