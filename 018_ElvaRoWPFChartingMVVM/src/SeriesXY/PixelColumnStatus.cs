// PixelColumnStatus: PointLineSeries' points reduced to pixel columns for the cursor resolver when only points are
// drawn. PointLineSeries.cs writes them (UpdatePixelColumnStatus, which fills the entries through pointers, so the
// entry is a plain struct, and GetDrawData, which collects the entries of one X range and hands each finished X range
// to the cursor solver as a DrawColumnsOnAxisRange<DrawColumn> through ToDrawColumn): an entry holds the column's
// pixel X, the first, last, smallest and largest pixel Y, the point count and the data index of the first point.
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	internal struct PixelColumnStatus
	{
		/// <summary>Pixel X of the column.</summary>
		internal float m_iOrgPixelVal;

		/// <summary>Pixel Y of the column's first point.</summary>
		internal float m_dActualMaxPixelVal;

		/// <summary>Pixel Y of the column's last point.</summary>
		internal float m_dActualMinPixelVal;

		/// <summary>Smallest pixel Y in the column.</summary>
		internal float m_dMinPixelVal;

		/// <summary>Largest pixel Y in the column.</summary>
		internal float m_dMaxPixelVal;

		/// <summary>Number of points in the column.</summary>
		internal int m_iCount;

		/// <summary>Data index of the column's first point.</summary>
		internal int m_iDataSetIndex;

		// The cursor resolver (ProgressiveSingleLineSeriesBase, lists m_aCursorResolverDataPage0/1) reads the same column
		// as a DrawColumn: same seven values in the same order.
		internal DrawColumn ToDrawColumn()
		{
			return new DrawColumn { iX = m_iOrgPixelVal, fFirstY = m_dActualMaxPixelVal, fLastY = m_dActualMinPixelVal, fMinY = m_dMinPixelVal, fMaxY = m_dMaxPixelVal, iPointsInColumn = m_iCount, iMinIndex = m_iDataSetIndex };
		}
	}
}
