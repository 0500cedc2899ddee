// PixelColumnStatus: PointLineSeries' points reduced to pixel columns for the cursor resolver when only points
// are drawn; PointLineSeries hands each finished X range to the cursor solver as a
// LineSeriesLineSegment<LineSeriesAxisPoint>. Its writers in PointLineSeries.cs are UpdatePixelColumnStatus, which
// fills the entries through pointers, so the entry is a plain struct, and GetDrawData, which collects the entries
// of one X range. An entry holds the column's pixel X, the first, last, smallest and largest pixel Y, the point
// count and the data index of the first point.
namespace ElvaRo.WPF.Charting.SeriesXY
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
	}
}
