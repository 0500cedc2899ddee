using System;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.Charting.Mathematics
{
	/// <summary>
	/// Rows are held as a jagged array; every row is expected to hold ColumnCount values.
	/// </summary>
	internal class Matrix
	{
		#region declarations

		/// <summary>An array index of the data.</summary>
		private double[][] m_aValues;

		/// <summary>m_aValues matrix's column count</summary>
		private int m_iCols;

		/// <summary>m_aValues matrix's row count</summary>
		private int m_iRows;

		#endregion

		#region Properties

		/// <summary>
		/// Read only values of the matrix array.
		/// </summary>
		internal double[][] Values
		{
			// This returns the live backing array, not a copy, so changes made through it change
			// the matrix.
			get { return m_aValues; }
		}

        /// <summary>
        /// Matrix column count.
        /// </summary>
		internal int ColumnCount
		{
			get { return m_iCols; }
		}

        /// <summary>
        /// Matrix row count.
        /// </summary>
		internal int RowCount
		{
			get { return m_iRows; }
		}

		#endregion

		#region constructor/destructor

		/// <summary>
		/// The class constructor.
		/// </summary>
		internal Matrix( int rows, int columns )
		{
			m_iCols = columns;
			m_iRows = rows;

			m_aValues = new double[rows][];

			for ( int i = 0; i < rows; i++ )
			{
				m_aValues[ i ] = new double[ columns ];
			}
		}


		//---------------------------------------------------------------------------------------------------
		/// <summary>
		/// The class constructor.
		/// </summary>
		internal Matrix( double[][] values )
		{
			if (values != null)
			{
				m_iRows = values.Length;
				// The column count is taken from the first row only; the other rows are not
				// checked, and an empty array leaves 0 rows and 0 columns.
				if (m_iRows > 0) m_iCols = (values[0]).Length;

				// The caller's array is kept as it is, so the caller and this matrix share the
				// same storage.
				m_aValues = values;
			}
		}


		//---------------------------------------------------------------------------------------------------

        /// <summary>
        /// Clones the matrix.
        /// </summary>
        /// <returns>Copy of the matrix values.</returns>
        internal double[][] CloneData()
        {
            // CloneData gives a deep copy; each row is a new array, unlike Values.
            double[][] ret = new double[m_iRows][];
            for (int i = 0; i < m_iRows; i++)
            {
                ret[i] = new double[m_iCols];
                for (int j = 0; j < m_iCols; j++)
                {
                    ret[i][j] = m_aValues[i][j];
                }
            }
            return ret;
        }
        
        //---------------------------------------------------------------------------------------------------

		/// <summary>
		/// The class constructor.
		/// </summary>
		/// <param name="row">Values in column order.</param>
		/// <param name="rows">Row count.</param>
		internal Matrix(double[] row, int rows)
		{
			// allowed only to numbered divisable by input rows

			int cols   = row.Length;

			// If the length is not a whole multiple of rows, the constructor returns with no data
			// array and 0 by 0 dimensions. A rows value of 0 throws DivideByZeroException here.
			if (cols%rows != 0) return;

			m_iCols = cols/rows;
			m_iRows = rows;

			// Create a new matrix array
			m_aValues = new double[m_iRows][];

			// Load the values
			for (int i = 0; i < m_iRows; i++)
			{
				double[] helpRow = new double[m_iCols];
				for (int j = 0; j < m_iCols; j++)
				{
					// The input is in column order, so element (i, j) is at i + j*rows. For
					// example, with 6 values and 2 rows, (1, 2) reads index 1 + 2*2 = 5.
					helpRow[j] = row[i+j*m_iRows];
				}

				m_aValues[i] = helpRow;
			}
		}

		#endregion

		#region -= matrix operations

        //---------------------------------------------------------------------------------------------------

        /// <summary>Sets the row vector in index.</summary>
        /// <param name="values">Row vector to set.</param>
        /// <param name="rowIndex">Row index where to set.</param>
        /// <returns>True if the row was set.</returns>
        internal bool SetRow(double[] values, int rowIndex)
        {
            if (values == null)
                return false;
            int len = values.Length;
            if (!(rowIndex >= 0 && rowIndex < this.m_iRows && this.m_aValues != null && len == m_iCols))
                return false;

            // The caller's array becomes the row itself, not a copy.
            m_aValues[rowIndex] = values;

            return true;
        }

        //---------------------------------------------------------------------------------------------------

        /// <summary>Gets the column vector in specified index.</summary>
        /// <param name="columnIndex">Index of column where to get values.</param>
        /// <returns>Column values.</returns>
        internal double[] GetColumnVector(int columnIndex)
        {
            // An index out of range returns null instead of throwing.
            if (columnIndex < 0 || columnIndex >= m_iCols) return null;
            
            double[] vector = new double[m_iRows];
            for ( int i = 0; i < m_iRows; i++)
                vector[i] = m_aValues[i][columnIndex];
            return vector;
        }

		//---------------------------------------------------------------------------------------------------

		/// <summary>
		/// Returns the transpose Matrix -matrix.
		/// </summary>
		/// <param name="matrix">Matrix to transpose.</param>
		internal static Matrix Transpose(Matrix matrix)
		{

			// The result has swapped dimensions, so a 2x3 input gives a 3x2 result where (k, j) =
			// (j, k).
			Matrix solve = new Matrix(matrix.m_iCols, matrix.m_iRows);

			for ( int j = 0; j < matrix.m_iRows; j++)
			{
				for ( int k = 0; k < matrix.m_iCols; k++)
				{
					solve.m_aValues[k][j] = matrix.m_aValues[j][k];
				}
			}
			
			return solve;
		}

		//---------------------------------------------------------------------------------------------------

		/// <summary>
		/// gets the matrix's sub matrix.
		/// </summary>
		/// <param name="i0">First row index.</param>
		/// <param name="i1">Last row index.</param>
		/// <param name="j0">First column index.</param>
		/// <param name="j1">Last column index.</param>
		internal Matrix GetMatrix(int i0, int i1, int j0, int j1)
		{
			// Both bounds are inclusive. For example, i0 = 1 and i1 = 3 give 3 rows.
			int rows  = i1-i0+1;
			int cols  = j1-j0+1;

			double[][] subMatrix = new double[rows][];
			for (int j = 0; j < rows; j++)
			{
				subMatrix[j] = new double[cols];
			}

			// Out-of-range indices stop the copy partway through; cells not reached stay 0 and the
			// full-size matrix is still returned.
			try
			{
				for (int i = i0; i <= i1; i++)
				{
					for (int j = j0; j <= j1; j++)
					{
						subMatrix[i-i0][j-j0] = this.m_aValues[i][j];
					}
				}
			}
			catch (IndexOutOfRangeException)
			{
			}

			return new Matrix(subMatrix);
		}


        //---------------------------------------------------------------------------------------------------


		/// <summary>
		/// Calc this matrix multiplied by B.
		/// </summary>
		/// <param name="B">Values to multiply by.</param>
		/// <returns>this multiplied by B</returns>
		internal Matrix Multiply(Matrix B)
		{
			if ( B == null )
			{
				return null;
			}

			// The inner dimensions must agree (A is m x n, B is n x p); otherwise null is
			// returned, and the * operator passes that null on.
			if ( B.m_iRows != this.m_iCols )
			{
				return null;
			}

			double[][] X = new double[this.m_iRows][];
			for (int j = 0; j < this.m_iRows; j++)
			{
				X[j] = new double[B.m_iCols];
			}

			// Each column of B is copied once into a contiguous buffer and then reused for every
			// row of A, so the inner loop reads two flat arrays. A 2x3 times 3x4 gives 2x4.
			double[] Bcolj = new double[this.m_iCols];

			for ( int j = 0; j < B.m_iCols; j++)
			{
				for ( int k = 0; k < this.m_iCols; k++)
				{
					Bcolj[k] = B.m_aValues[k][j];
				}

				for (int i = 0; i < this.m_iRows; i++)
				{
					double[] Arowi = this.m_aValues[i];

					double s = 0;
					for ( int k = 0; k < this.m_iCols; k++)
					{
						s += Arowi[k]*Bcolj[k];
					}
					X[i][j] = s;
				}
			}
			return new Matrix(X);
		}

		//---------------------------------------------------------------------------------------------------

		public static Matrix operator*(Matrix m1, Matrix m2)
		{
			// A null left operand throws NullReferenceException; a null right operand gives null.
			return m1.Multiply(m2);

		}

        //---------------------------------------------------------------------------------------------------

		/// <summary>Ax = B</summary>
		/// <param name="B">Right-hand side.</param>
		/// <returns>Solution x.</returns>
		internal Matrix Solve(Matrix B)
		{
			// The solution is computed through QR decomposition of this matrix, with B as the
			// right-hand side.
			QRDecomposition qrd = new QRDecomposition(this);
			return qrd.Solve(B);
		}

		#endregion
	}
}
