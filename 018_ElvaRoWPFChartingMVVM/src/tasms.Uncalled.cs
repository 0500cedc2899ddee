// Out of the build: a first-commit class of tasms.cs, kept verbatim. SegmentRangePrimitive is called by nothing in 017/018 and its
// segment array is typed tasjy, declared in no part.
internal class SegmentRangePrimitive : RenderPrimitive
{
	internal tasjy[] Segments; internal int SegmentCount; internal int FirstIndex; internal int StartIndex; internal int EndIndex; internal int UsedCount; internal int Offset; internal bool IsChanged = true, IsReset; internal int Marker;

	public SegmentRangePrimitive(tasjy[] segments, int startIndex, int endIndex)
		: base(PrimitiveKind.SeriesData)
	{
		this.SetRange(segments, startIndex, endIndex, true);
	}
	public void SetRange(tasjy[] segments, int startIndex, int endIndex, bool reset)
	{
		IsReset = reset;
		// FirstIndex is only moved on a reset; later non-reset calls keep the earlier starting
		// point.
		if (IsReset) FirstIndex = startIndex;
		// IsChanged is true whenever the array reference or either index differs from the last
		// call, or a reset was requested, even when the range itself is unchanged.
		IsChanged = Segments != segments || StartIndex != startIndex || EndIndex != endIndex || IsReset;
		Segments = segments; StartIndex = startIndex; EndIndex = endIndex; SegmentCount = Segments.Length;
		CalculateUsedCount();
	}
	internal void CalculateUsedCount()
	{
		// Non-wrapped range counts both ends inclusively, so start 2 and end 5 gives 4.
		if (StartIndex <= EndIndex) UsedCount = EndIndex - StartIndex + 1;
		else
		{
			System.Diagnostics.Debugger.Break();
			// Wrapped range over the circular segment buffer: with 10 segments, start 8 and end 1
			// gives 1 + 1 + 10 - 8 = 4 used segments (8, 9, 0, 1).
			UsedCount = EndIndex + 1 + SegmentCount - StartIndex;
		}
	}
	protected override void Dispose(bool disposing)
	{
		Segments = null;
		base.Dispose(disposing);
	}
}
