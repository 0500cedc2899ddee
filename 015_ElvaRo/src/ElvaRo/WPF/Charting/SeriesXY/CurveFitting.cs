// CurveFitting: the least-squares polynomial fit behind PointLineSeries' regression line (PointLineSeries.CreateRegressionCoefficients):
// made from the X and Y values and the order (1 for a line fit), it leaves the fitted factors in m_aFactors,
// m_aFactors[i] being the factor of x^i, which GetRegressionFactors hands out. The factors solve
// the normal equations by Gaussian elimination with partial pivoting; an order above the number
// of points less one is lowered to it, and with no points or a singular system m_aFactors stays
// null.
using System;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	internal class CurveFitting
	{
		/// <summary>Fitted factors, lowest power first; null when no fit could be made.</summary>
		internal double[] m_aFactors;

		internal CurveFitting(double[] x, double[] y, int order)
		{
			if (x == null || y == null)
				return;
			int count = Math.Min(x.Length, y.Length);
			if (count < 1 || order < 0)
				return;
			if (order > count - 1)
				order = count - 1;
			int n = order + 1;

			// Normal equations: A[r, c] = sum x^(r+c), B[r] = sum y x^r.
			double[] powerSums = new double[2 * order + 1];
			double[,] a = new double[n, n + 1];
			for (int i = 0; i < count; i++)
			{
				double p = 1.0;
				for (int k = 0; k < powerSums.Length; k++)
				{
					powerSums[k] += p;
					if (k < n)
						a[k, n] += y[i] * p;
					p *= x[i];
				}
			}
			for (int r = 0; r < n; r++)
				for (int c = 0; c < n; c++)
					a[r, c] = powerSums[r + c];

			for (int col = 0; col < n; col++)
			{
				int pivot = col;
				for (int r = col + 1; r < n; r++)
					if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
						pivot = r;
				if (a[pivot, col] == 0.0)
					return;
				if (pivot != col)
					for (int c = col; c <= n; c++)
					{
						double t = a[col, c];
						a[col, c] = a[pivot, c];
						a[pivot, c] = t;
					}
				for (int r = col + 1; r < n; r++)
				{
					double f = a[r, col] / a[col, col];
					for (int c = col; c <= n; c++)
						a[r, c] -= f * a[col, c];
				}
			}

			double[] factors = new double[n];
			for (int r = n - 1; r >= 0; r--)
			{
				double sum = a[r, n];
				for (int c = r + 1; c < n; c++)
					sum -= a[r, c] * factors[c];
				factors[r] = sum / a[r, r];
			}
			m_aFactors = factors;
		}
	}
}
