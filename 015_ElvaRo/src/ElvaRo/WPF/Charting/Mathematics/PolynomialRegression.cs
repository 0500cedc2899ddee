// PolynomialRegression: MathRoutines.PolynomialRegression calls this class with the names it holds (Factors for the
// coefficients, Fit for the evaluation at many x) on this folder's Matrix (GetColumnVector, Solve, Transpose). The
// similar class in Maps/LanneRen.WPF.Charting.NET4.cs (namespace .Maps, Evaluate, no Factors) serves the map overlays.
namespace ElvaRo.WPF.Charting.Mathematics
{
	using System;

	internal class PolynomialRegression
	{
		double[] m_xValues;
		double[] m_yValues;
		double[] m_coefficients;
		int m_degree;

		/// <summary>
		/// Least-squares polynomial fit through the normal equations (AᵀA)c = Aᵀy, solved by QR.
		/// Coefficients come out in ascending power order: c[0] + c[1]x + ...
		/// </summary>
		internal PolynomialRegression(double[] xValues, double[] yValues, int degree)
		{
			// Unequal input lengths throw here, before any field is set.
			if (xValues.Length != yValues.Length) throw new IndexOutOfRangeException();
			m_xValues = xValues;
			m_yValues = yValues;
			// The degree must be set before GetPowers runs, because it sizes every row from m_degree.
			m_degree = degree;
			int dim = xValues.Length;
			// Vandermonde design matrix with one row per point and degree+1 columns. Fewer distinct x
			// values than degree+1 make AᵀA singular.
			Matrix Ab = new Matrix(dim, degree + 1);
			for (int i = 0; i < dim; i++)
			{
				Ab.SetRow(GetPowers(xValues[i]), i);
			}
			Matrix Atr = Matrix.Transpose(Ab);
			// With yValues and dim rows, the column-major constructor makes a single column vector.
			Matrix yv = new Matrix(yValues, dim);
			m_coefficients = (Atr * Ab).Solve(Atr * yv).GetColumnVector(0);
		}

		private double[] GetPowers(double x)
		{
			double[] ret = new double[m_degree + 1];

			for (int i = 0; i <= m_degree; i++)
			{
				// Math.Pow(0, 0) is 1, so the constant term holds at x = 0.
				ret[i] = System.Math.Pow(x, i);
			}

			return ret;
		}

		/// <summary>
		/// The fitted polynomial evaluated at each of xValues.
		/// </summary>
		internal double[] Fit(double[] xValues)
		{
			int trLenLocal = xValues.Length;

			// The new array starts at zero, which the += accumulation below depends on.
			double[] trOut = new double[trLenLocal];

			for (int i = 0; i < trLenLocal; i++)
			{
				double[] row = GetPowers(xValues[i]);
				for (int j = 0, len = row.Length; j < len; j++)
				{
					trOut[i] += row[j] * m_coefficients[j];
				}
			}
			return trOut;
		}

		/// <summary>
		/// The polynomial's coefficients in ascending power order.
		/// </summary>
		internal double[] Factors
		{
			get { return m_coefficients; }
		}
	}
}
