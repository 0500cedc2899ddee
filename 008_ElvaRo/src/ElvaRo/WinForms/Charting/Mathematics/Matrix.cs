// Matrix: MathRoutines.PolynomialRegression's matrix solver.
namespace ElvaRo.WinForms.Charting.Mathematics
{
	using System;
	using ElvaRo.RenderingDefinitions;

	/// <summary>
	/// Defines a rectangular matrix of doubles and provides basic matrix operations
	/// </summary>
	class Matrix
	{
		#region fields
		/// <summary>
		/// Doubles data in the matrix
		/// </summary>
		internal double[][] Values 
		{
			get
			{
				return m_aValues;
			}
		}

	    private double[][] m_aValues;

		/// <summary>
		/// Number of columns in the matrix
		/// </summary>
		internal int ColumnCount 
		{
			get
			{
				return m_iCols;
			}
		}

		/// <summary>
		/// Number of rows in the matrix
		/// </summary>
		internal int RowCount 
		{
			get
			{
				return m_iRows;
			}
		}

		private int m_iCols, m_iRows;
		#endregion

		#region constructors
		/// <summary>
		/// Constructs empty matrix with given number of rows and columns
		/// </summary>
		/// <param name="rows">Number of rows</param>
		/// <param name="columns">Number of columns</param>
		internal Matrix(int rows, int columns)
		{
			m_iCols = columns;
			m_iRows = rows;
			m_aValues = new double[rows][];
			for (int i = 0; i < rows; i++) m_aValues[i] = new double[columns];
		}

	    /// <summary>
	    /// Wraps the given array without copying it. Null leaves no rows, no columns and no
	    /// storage. The column count comes from the first row only.
	    /// </summary>
	    internal Matrix(double[][] values)
		{
			if (values != null)
			{
				m_iRows = values.Length;
				if (m_iRows > 0) m_iCols = values[0].Length;
				m_aValues = values;
			}
		}

	    /// <summary>
	    /// Deep copy sized by RowCount and ColumnCount, so callers may change the result freely.
	    /// </summary>
	    internal double[][] CloneData()
		{
			double[][] trgt = new double[m_iRows][];
			for (int j = 0; j < m_iRows; j++)
			{
				trgt[j] = new double[m_iCols];
				for (int k = 0; k < m_iCols; k++)
				{
					trgt[j][k] = m_aValues[j][k];
				}
			}
			return trgt;
		}
		#endregion

		#region methods


		/// <summary>
		/// Constructs a new matrix
		/// </summary>
		/// <param name="row">Values packed by columns. If row.length % rows is not zero, the constructor does nothing</param>
		/// <param name="rows">Number of rows in the matrix</param>
		internal Matrix(double[] row, int rows)
		{
			int length = row.Length;
			// A rows value of zero throws at the modulo.
			if (length % rows != 0) return;
			m_iCols = length / rows;
			m_iRows = rows;
			m_aValues = new double[m_iRows][];
			for (int i = 0; i < m_iRows; i++)
			{
				double[] makeRow = new double[m_iCols];
				for (int j = 0; j < m_iCols; j++)
				{
					// Column-major unpacking: with rows = 2 and {1,2,3,4}, the rows are [1,3] and
					// [2,4].
					makeRow[j] = row[i + j * m_iRows];
				}
				m_aValues[i] = makeRow;
			}
		}

		internal bool SetRow(double[] values, int rowIndex)
		{
			if (values == null)
			{
				return false;
			}
			int vector = values.Length;
			if (rowIndex < 0 || rowIndex >= m_iRows || m_aValues == null || vector != m_iCols) return false;
			// Stores the caller's array itself, so later edits to that array change the matrix.
			m_aValues[rowIndex] = values;
			return true;
		}

		internal double[] GetColumnVector(int columnIndex)
		{
			// An out-of-range index gives null instead of throwing. The result is a copy.
			if (columnIndex < 0 || columnIndex >= m_iCols) return null;
			double[] trgt = new double[m_iRows];
			for (int i = 0; i < m_iRows; i++)
				trgt[i] = m_aValues[i][columnIndex];
			return trgt;
		}

		internal static Matrix Transpose(Matrix matrix)
		{
			Matrix trgt = new Matrix(matrix.m_iCols, matrix.m_iRows);
			for (int i = 0; i < matrix.m_iRows; i++)
				for (int j = 0; j < matrix.m_iCols; j++)
					trgt.m_aValues[j][i] = matrix.m_aValues[i][j];
			return trgt;
		}

		/// <summary>
		/// Copies rows i0..i1 and columns j0..j1, both inclusive; (0,1,0,0) gives a 2x1 matrix.
		/// </summary>
		internal Matrix GetMatrix(int i0, int i1, int j0, int j1)
		{
			int rowCount = i1 - i0 + 1;
			int colCount = j1 - j0 + 1;
			double[][] vals = new double[rowCount][];
			for (int i = 0; i < rowCount; i++)
				vals[i] = new double[colCount];
			// The copy stops at the first index outside the source, and the rest of the result
			// stays zero.
			try
			{
				for (int i = i0; i <= i1; i++)
					for (int j = j0; j <= j1; j++)
						vals[i - i0][j - j0] = m_aValues[i][j];
			}
			catch (IndexOutOfRangeException) {}
			return new Matrix(vals);
		}


		/// <summary>
		/// Multiplies this matrix with another (right) matrix
		/// </summary>
		/// <param name="B">Another Matrix that is problem setup by right side</param>
		/// <returns>The Matrix, product of the multiplication. If the matrix isn't compatible with another matrix, returns null</returns>
		internal Matrix Multiply(Matrix B)
		{
			if (B == null) return null;
			// Inner sizes must match: m x n times n x p gives m x p. Any other pairing gives null.
			if (B.m_iRows != m_iCols) return null;
			double[][] vals = new double[m_iRows][];
			for (int i = 0; i < m_iRows; i++)
				vals[i] = new double[B.m_iCols];
			for (int j = 0; j < B.m_iCols; j++)
			{
				// Each column of B is copied once and then reused for every row of this matrix.
				double[] bvals = new double[m_iCols];
				for (int k = 0; k < m_iCols; k++)
					bvals[k] = B.m_aValues[k][j];
				for (int i = 0; i < m_iRows; i++)
				{
					double val = 0;
					for (int k = 0; k < m_iCols; k++)
						val += m_aValues[i][k] * bvals[k];
					vals[i][j] = val;
				}
			}
			return new Matrix(vals);
		}

		/// <summary>
		/// Multiplies this matrix with another (right) matrix
		/// </summary>
		/// <param name="m1">Base Matrix</param>
		/// <param name="m2">Another Matrix on the right side</param>
		/// <returns>The Matrix, product of the multiplication. If the matrix isn't compatible with another matrix, returns null</returns>
		public static Matrix operator *(Matrix m1, Matrix m2)
		{
			// A null left operand throws; a null right operand gives null.
			return m1.Multiply(m2);
	   }

		/// <summary>
		/// Provides a solution to a normal (n x n) system using QR decomposition
		/// </summary>
		/// <param name="B">Right hand side of the system</param>
		/// <returns>A solution MxN matrix</returns>
		internal Matrix Solve(Matrix B)
		{
			// A new decomposition is built on every call. Several right-hand sides can share one
			// by passing them as columns of B.
			QRDecomposition qr = new QRDecomposition(this);
			return qr.Solve(B);
		}
		#endregion
	}

}
