/*
 * Fits a least-squares polynomial to paired x/y samples. PolynomialFit builds a design matrix
 * whose rows hold the powers of each x, forms the normal equations (Xᵀ·X)·k = Xᵀ·y with Matrix
 * transpose and multiply, and hands them to a Householder QR decomposition. QRDecomposition
 * factors a copy of the matrix on construction, and Solve then applies the stored reflectors and
 * back-substitutes. The resulting coefficients are evaluated for single x values or for arrays.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using ElvaRo;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF;
using ElvaRo.RenderingDefinitions;

using System.Windows.Controls;


namespace ElvaRo.WPF.ChartingMVVM.Maps
{
	class Matrix
	{
		double[][] m; //[r][c]
		int m_cols;
		int m_rows;


		internal double[][] MD { get { return m; } }
		internal int Cols { get { return m_cols; } }
		internal int Rows { get { return m_rows; } }

		/// <summary>  
		/// Create r x c matrix  
		/// </summary>  
		/// <param name="r_rows">Rows</param>  
		/// <param name="c_cols">Columns</param>  
		internal Matrix( int r_rows, int c_cols )
		{
			m_cols = c_cols;
			m_rows = r_rows;
			m = new double[r_rows][];
			for( int i = 0; i < r_rows; i++ )
			{
				this.m[i] = new double[c_cols];
			}
		}


		/// <summary>
		/// Wraps the given array without copying it, taking the column count from the first row; a
		/// null array leaves a 0x0 matrix with null storage.
		/// </summary>
		internal Matrix( double[][] m )
		{
			if( m != null )
			{
				m_rows = m.Length;
				if( m_rows > 0 )
				{
					m_cols = m[0].Length;
				}
				this.m = m;
			}
		}


		internal double[][] CloneMatrix()
		{
			double[][] a = new double[m_rows][];
			for( int r = 0; r < m_rows; r++ )
			{
				a[r] = new double[m_cols];
				for( int c = 0; c < m_cols; c++ )
				{
					a[r][c] = m[r][c];
				}
			}
			return a;
		}


		/// <summary>
		/// Reads the flat array column by column, with cols becoming the row count. For example, y
		/// = {1,2,3} with cols = 3 gives a 3x1 column vector. A length that is not a multiple of
		/// cols returns early, leaving null storage and zero dimensions.
		/// </summary>
		internal Matrix( double[] m, int cols )
		{
			int vals = m.Length;

			// Can't create with incorrect properties  
			if( vals % cols != 0 ) return;

			// If properties correct, create as transpose matrix  
			m_cols = vals / cols;
			m_rows = cols;

			this.m = new double[m_rows][];
			for( int i = 0; i < this.m_rows; i++ )
			{
				// temporary property vector  
				double[] d = new double[this.m_cols];

				// Fill vector  
				for( int j = 0; j < this.m_cols; j++ )
				{
					// List as transpose!  
					d[j] = m[i + j * this.m_rows];
				}

				// add property vector to matrix  
				this.m[i] = d;
			}
		}


		/// <summary>  
		/// Assign vector on r:th row of matrix  
		/// </summary>  
		/// <param name="vector"></param>  
		/// <param name="row"></param>  
		/// <returns></returns>  
		internal bool SetRow( double[] vector, int row )
		{
			if( vector == null ) return false;
			int c = vector.Length;
			if( row < 0 || row >= this.m_rows || this.m == null || c != this.m_cols )
				return false;

			// Stores the caller's array itself, so later changes to it show through the matrix.
			this.m[row] = vector;
			return true;
		}


		/// <summary>  
		/// Get vector on c:th column of matrix  
		/// </summary>  
		/// <param name="column"></param>  
		/// <returns></returns>  
		internal double[] VectorAtColumn( int column )
		{
			if( column < 0 || column >= this.m_cols )
				return null;

			// Fill column vector  
			double[] d = new double[this.m_rows];
			for( int i = 0; i < this.m_rows; i++ )
				d[i] = this.m[i][column];

			// Return vector  
			return d;
		}


		internal static Matrix Transpose( Matrix m )
		{
			Matrix temp = new Matrix( m.m_cols, m.m_rows );
			for( int c = 0; c < m.m_rows; c++ )
			{
				for( int r = 0; r < m.m_cols; r++ )
				{
					temp.m[r][c] = m.m[c][r];
				}
			}

			return temp;
		}


		/// <summary>
		/// Bounds are inclusive. An out-of-range index stops the copy at that point, and every cell
		/// not yet copied stays zero.
		/// </summary>
		internal Matrix GetSubMatrix( int rowStart, int rowEnd, int columnStart, int columnEnd )
		{
			int rows = rowEnd - rowStart + 1;
			int cols = columnEnd - columnStart + 1;
			double[][] result = new double[rows][];
			for( int i = 0; i < rows; i++ ) result[i] = new double[cols];
			try
			{
				for( int i = rowStart; i <= rowEnd; i++ )
				{
					for( int j = columnStart; j <= columnEnd; j++ )
					{
						result[i - rowStart][j - columnStart] = m[i][j];
					}
				}
			}
			catch( IndexOutOfRangeException ) { }
			return new Matrix( result );
		}


		/// <summary>  
		/// Multiply this matrix with matrix m2  
		/// </summary>  
		/// <param name="m2">matrix 2</param>  
		/// <returns></returns>  
		internal Matrix MultiplyBy( Matrix m2 )
		{
			if( m2 == null ) return null;
			if( m2.m_rows != m_cols )
				return null;

			// multiply  
			double[][] m = new double[m_rows][];
			for( int i = 0; i < m_rows; i++ )
			{
				m[i] = new double[m2.m_cols];
			}

			// Copies column c of m2 into a vector, then takes its dot product with each row. For
			// example, 2x3 times 3x1 gives 2x1. A shape mismatch returns null instead.
			for( int c = 0; c < m2.m_cols; c++ )
			{
				double[] vector = new double[m_cols];
				for( int r1 = 0; r1 < m_cols; r1++ )
				{
					vector[r1] = m2.m[r1][c];
				}

				for( int r = 0; r < m_rows; r++ )
				{
					double val = 0;
					for( int i = 0; i < m_cols; i++ )
					{
						val += this.m[r][i] * vector[i];
					}
					m[r][c] = val;
				}
			}

			// Return object  
			return new Matrix( m );
		}


		/// <summary>
		/// Returns null when the shapes don't match, so chained products need non-null operands.
		/// </summary>
		public static Matrix operator *( Matrix m1, Matrix m2 )
		{
			return m1.MultiplyBy( m2 );
		}


		internal Matrix Solve( Matrix B )
		{
			QRDecomposition qr = new QRDecomposition( this );
			return qr.Solve( B );
		}
	}
	class PolynomialFit
	{
		double[] x; // Used x-values  
		double[] y; // Used y-values  
		int poly_order; // Order of fit used in calculation  
		double[] mK; // Polynomial coefficients ( a + bx + cx2 + ...)  



		internal double[] X { get { return x; } }
		internal double[] Y { get { return y; } }
		internal double[] MK { get { return mK; } }



		internal PolynomialFit( double[] x, double[] y, int pol_degree )
		{
			// Pairs x[i] with y[i], so unequal lengths are rejected before any matrix is built.
			if( x.Length != y.Length )
				throw new IndexOutOfRangeException();

			this.x = x;
			this.y = y;
			this.poly_order = pol_degree;

			int rows = x.Length;
			// One row per sample and degree+1 columns. For example, degree 2 and x = 3 give the
			// row [1, 3, 9].
			Matrix xm = new Matrix( rows, pol_degree + 1 );
			Matrix xmt, ym;

			for( int i = 0; i < rows; i++ )
				xm.SetRow( getPolyY( x[i] ), i );

			xmt = Matrix.Transpose( xm );
			ym = new Matrix( y, rows );

			// Resolve equation  
			this.mK = ( xmt * xm ).Solve( xmt * ym ).VectorAtColumn( 0 );
		}



		private double[] getPolyY( double x )
		{
			double[] d = new double[this.poly_order + 1];
			for( int i = 0; i <= this.poly_order; i++ )
				d[i] = Math.Pow( x, i );
			return d;
		}


		/// <summary>
		/// Sums power times coefficient. For example, mK = {1, 2} and x = 3 give 1 + 6 = 7.
		/// </summary>
		internal double CalcInterpolationValue( double x )
		{
			double[] p = getPolyY( x );
			double f = 0;
			int c = p.Length;
			for( int i = 0; i < c; i++ )
				f += p[i] * mK[i];

			return f;
		}


		internal double[] CalcInterpolationValue( double[] x )
		{
			// Get data length  
			int c = x.Length;
			double[] y = new double[c];
			// Do calculations  
			for( int i = 0; i < c; i++ )
			{
				double[] p = getPolyY( x[i] );
				int c2 = p.Length;

				// Accumulates into y[i], which the new array starts at zero.
				for( int j = 0; j < c2; j++ )
					y[i] += p[j] * mK[j];
			}
			return y;
		}


		internal int Degree
		{
			get { return this.poly_order; }
		}
	}
	/// <summary>
	/// Keeps each Householder vector on and below the diagonal of m_QR, with R above the diagonal
	/// and R's diagonal held separately in m_Rdiag.
	/// </summary>
	class QRDecomposition
	{
		private double[][] m_QR;
		private int m_m;
		private int m_n;
		private double[] m_Rdiag;


		internal QRDecomposition( Matrix A )
		{
			// Initialize.  
			m_QR = A.CloneMatrix();
			m_m = A.Rows;
			m_n = A.Cols;
			m_Rdiag = new double[m_n];

			// Main loop.  
			for( int k = 0; k < m_n; k++ )
			{
				// Compute 2-norm of k-th column.  
				double norm = 0;
				for( int i = k; i < m_m; i++ )
				{
					// Builds the 2-norm incrementally as sqrt(norm² + a²). For example, entries 3
					// then 4 give 3, then 5.
					norm = Math.Sqrt( norm * norm + m_QR[i][k] * m_QR[i][k] );
				}
				if( norm != 0.0 )
				{
					// Form k-th Householder vector.  
					if( m_QR[k][k] < 0 )
					{
						// Matching the sign of the diagonal makes the following +1.0 add
						// magnitudes rather than cancel.
						norm = -norm;
					}
					for( int i = k; i < m_m; i++ )
					{
						m_QR[i][k] /= norm;
					}
					// The diagonal entry of the Householder vector becomes 1 plus the scaled
					// original value, which is the divisor used when applying the reflector.
					m_QR[k][k] += 1.0;
					// Apply transformation to remaining columns.  
					for( int j = k + 1; j < m_n; j++ )
					{
						double s = 0.0;
						for( int i = k; i < m_m; i++ )
						{
							s += m_QR[i][k] * m_QR[i][j];
						}
						s = -s / m_QR[k][k];
						for( int i = k; i < m_m; i++ )
						{
							m_QR[i][j] += s * m_QR[i][k];
						}
					}
				}
				// A zero column leaves 0 here, and dividing by it in Solve then produces infinite
				// or NaN values.
				m_Rdiag[k] = -norm;
			}
		}

		// Least squares solution of A*X = B  

		internal Matrix Solve( Matrix B )
		{
			// Copy right hand side.  
			double[][] X = B.CloneMatrix();
			int nx = B.Cols;

			// Compute Y = transpose(Q)*B  
			for( int k = 0; k < m_n; k++ )
			{
				// Applies each stored reflector, in factorization order, to every column of the
				// right-hand side.
				for( int j = 0; j < nx; j++ )
				{
					double s = 0.0;
					for( int i = k; i < m_m; i++ )
					{
						s += m_QR[i][k] * X[i][j];
					}
					s = -s / m_QR[k][k];
					for( int i = k; i < m_m; i++ )
					{
						X[i][j] += s * m_QR[i][k];
					}
				}
			}
			// Solve R*X = Y;  
			for( int k = m_n - 1; k >= 0; k-- )
			{
				// Back-substitutes from the last row upward, dividing by R's diagonal and then
				// removing that unknown from the rows above using R's upper part in m_QR.
				for( int j = 0; j < nx; j++ )
				{
					X[k][j] /= m_Rdiag[k];
				}
				for( int i = 0; i < k; i++ )
				{
					for( int j = 0; j < nx; j++ )
					{
						X[i][j] -= X[k][j] * m_QR[i][k];
					}
				}
			}
			// Keeps only the first n rows, which hold the solution.
			return new Matrix( X ).GetSubMatrix( 0, m_n - 1, 0, nx - 1 );
		}
	}
}
