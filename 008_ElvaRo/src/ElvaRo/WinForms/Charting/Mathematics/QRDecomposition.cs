// QRDecomposition: MathRoutines.PolynomialRegression's matrix solver.
namespace ElvaRo.WinForms.Charting.Mathematics
{
	using System;
	using ElvaRo.RenderingDefinitions;
	/// <summary>
	/// Performs QR decomposition for matrices.
	/// </summary>
	internal class QRDecomposition
	{
		/// <summary>
		/// The reflection vectors are kept on and below the diagonal and R above it. m_aRdiag holds
		/// R's diagonal separately.
		/// </summary>
		private double[][] m_aQR;
		private double[] m_aRdiag;

		/// <summary>
		/// Performs Q, R (orthogonal-upper) decomposition for the given MxN matrix A
		/// </summary>
		/// <param name="A">Matrix to perform decomposition for</param>
		internal QRDecomposition(Matrix A)
		{
			// Works on a copy, so A is unchanged. A must have at least one row.
			m_aQR = A.CloneData();
			int m = m_aQR.Length;
			int n = m_aQR[0].Length;
			m_aRdiag = new double[n];

			for (int k = 0; k < n; k++)
			{

				double nrm = 0;
				for (int i = k; i < m; i++)
				{
					// Builds the 2-norm of column k from row k downward.
					nrm = Math.Sqrt((nrm * nrm) + (m_aQR[i][k] * m_aQR[i][k]));
				}

				// A zero column skips the reflection and leaves a zero on R's diagonal.
				if (nrm != 0)
				{
					// The sign follows the diagonal entry, so adding 1 below cannot cancel it.
					if (m_aQR[k][k] < 0) nrm = -nrm;
					for (int i = k; i < m; i++)
					{
						m_aQR[i][k] /= nrm;
					}
					m_aQR[k][k] += 1;

					for (int j = k + 1; j < n; j++)
					{
						double s = 0;
						for (int i = k; i < m; i++)
						{
							s += m_aQR[i][k] * m_aQR[i][j];
						}
						s = -s / m_aQR[k][k];
						for (int i = k; i < m; i++)
						{
							m_aQR[i][j] += s * m_aQR[i][k];
						}
					}
				}
				m_aRdiag[k] = -nrm;
			}
		}

		/// <summary>
		/// Obtains the solution Y for the system AY = B where A is the original matrix used in decomposition <br />
		/// </summary>
		/// <param name="B">Right hand side of AY = B. This must have as many rows as A</param>
		/// <returns>The Solution Y in system AY = B. Matrix has as many rows as A has columns and as many columns as B</returns>
		internal Matrix Solve(Matrix B)
		{
			int bColCount = B.ColumnCount;
			double[][] vals = B.CloneData();
			int m = m_aQR.Length;
			int n = m_aQR[0].Length;

			for (int k = 0; k < n; k++)
			{
				for (int j = 0; j < bColCount; j++)
				{
					double s = 0;
					for (int i = k; i < m; i++)
					{
						s += m_aQR[i][k] * vals[i][j];
					}
					s = -s / m_aQR[k][k];
					for (int i = k; i < m; i++)
					{
						vals[i][j] += s * m_aQR[i][k];
					}
				}
			}
			for (int k = n - 1; k >= 0; k--)
			{
				for (int j = 0; j < bColCount; j++)
				{
					// A zero diagonal entry of R (rank-deficient A) gives infinities or NaN here.
					vals[k][j] /= m_aRdiag[k];
				}
				for (int i = 0; i < k; i++)
				{
					for (int j = 0; j < bColCount; j++)
					{
						vals[i][j] -= vals[k][j] * m_aQR[i][k];
					}
				}
			}

			Matrix mtx = new Matrix(vals);
			// Keeps only the first n rows, which hold the least-squares solution. The remaining
			// rows hold residual terms.
			return mtx.GetMatrix(0, n - 1, 0, bColCount - 1);
		}
	}

}
