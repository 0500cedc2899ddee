// ITrackable: the XY series that a LineSeriesCursor can track (line, sample, high-low series) implement it; the cursor's
// TrackLineSeries and SolveYValue delegates receive a series through it, and a series that is not ITrackable is passed as null.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Series that a line series cursor can track.
	/// </summary>
	public interface ITrackable
	{
	}
}
