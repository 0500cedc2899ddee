// CoordinateEntry and CoordinateBlock<T>: the screen coordinates of a high-low or area series kept for cursor tracking, read in
// HighLowSeriesBase.cs (the nearest-value search and ApplyCoordinateEntry): an entry holds one X column with its four
// corner Ys (Y0..Y3), the sign of its direction (high above low or not), the data index of its
// first point and its point count; a block is a run of entries, sorted by X, between StartX and EndX.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
	internal struct CoordinateEntry
	{
		/// <summary>X of the column.</summary>
		internal float X;

		/// <summary>Corner Ys: Y0 and Y1 bound one side, Y2 and Y3 the other.</summary>
		internal float Y0;
		internal float Y1;
		internal float Y2;
		internal float Y3;

		/// <summary>0 or above when the high value lies above the low value, negative otherwise.</summary>
		internal int Direction;

		/// <summary>Data index of the first point in the column.</summary>
		internal int MinIndex;

		/// <summary>Number of points in the column.</summary>
		internal int PointCount;
	}

	internal class CoordinateBlock<T>
	{
		/// <summary>X of the block's first entry.</summary>
		internal float StartX;

		/// <summary>X of the block's last entry.</summary>
		internal float EndX;

		/// <summary>The entries, sorted by X (descending on a reversed axis).</summary>
		internal T[] Entries;
	}
}
