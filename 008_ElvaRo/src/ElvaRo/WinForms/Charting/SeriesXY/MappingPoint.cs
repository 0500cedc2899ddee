// MappingPoint: one screen column of a progressive line series kept for cursor tracking, read in
// ProgressiveSingleLineSeriesBase.cs (SolveFromCoordBlock): X, the Y of the line and the top Y of the column, the data index
// of its first point and its point count.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
	internal struct MappingPoint
	{
		/// <summary>X of the column.</summary>
		internal float X;

		/// <summary>Y of the line in the column.</summary>
		internal float Y;

		/// <summary>Top Y of the column.</summary>
		internal float YTop;

		/// <summary>Data index of the first point in the column.</summary>
		internal int segmentIndex;

		/// <summary>Number of points in the column.</summary>
		internal int PointCount;
	}
}
