// PixelColumn and ColumnGroup<T>: the line series' data reduced to screen pixel columns, read in PointLineSeriesBase.cs
// (ConvertColumnsToRenderData, AddColumnPoints, the nearest-point search): each column keeps the first, last, top and bottom Y
// of the points that fall on its X, their count and the index of the first; a group is a run of
// columns between its left and right X.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
	internal struct PixelColumn
	{
		/// <summary>X of the column.</summary>
		internal float X;

		/// <summary>Y of the first point in the column.</summary>
		internal float YFirst;

		/// <summary>Y of the last point in the column.</summary>
		internal float YLast;

		/// <summary>Smallest Y in the column.</summary>
		internal float YTop;

		/// <summary>Largest Y in the column.</summary>
		internal float YBottom;

		/// <summary>Number of points in the column.</summary>
		internal int PointCount;

		/// <summary>Data index of the first point in the column.</summary>
		internal int FirstDataIndex;
	}

	internal class ColumnGroup<T>
	{
		/// <summary>The group's columns, left to right.</summary>
		internal T[] Items;

		/// <summary>X of the group's first column.</summary>
		internal float Left;

		/// <summary>X of the group's last column.</summary>
		internal float Right;
	}
}
