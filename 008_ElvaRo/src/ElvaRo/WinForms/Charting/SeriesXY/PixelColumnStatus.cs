// PixelColumnStatus and PixelColumnStatusSet<T>: PointLineSeries' points reduced to pixel columns
// for the cursor resolver when only points are drawn, declared in no part. Written from their
// writers in PointLineSeries.cs (UpdatePixelColumnStatus, which fills the entries through
// pointers, so the entry is a plain struct, and GetDrawData, which stores the finished entries of
// one X range as a set): an entry holds the column's pixel X, the first, last, smallest and
// largest pixel Y, the point count and the data index of the first point.
namespace ElvaRo.WinForms.Charting.SeriesXY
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

	internal class PixelColumnStatusSet<T>
	{
		/// <summary>The columns, left to right.</summary>
		internal T[] m_aStatuses;

		/// <summary>Smallest X of the range.</summary>
		internal float m_fMinX;

		/// <summary>Largest X of the range.</summary>
		internal float m_fMaxX;
	}
}
