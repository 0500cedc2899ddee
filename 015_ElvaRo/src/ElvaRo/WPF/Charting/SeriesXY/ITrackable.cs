// ITrackable: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/SeriesXY/ITrackable.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// ITrackable: declared nowhere; written from its callers. The XY series that a LineSeriesCursor can
// track (line, sample, high-low series) implement it; the cursor's TrackLineSeries and SolveYValue
// delegates receive a series through it, and a series that is not ITrackable is passed as null.
namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// Series that a line series cursor can track.
	/// </summary>
	public interface ITrackable
	{
	}
}
