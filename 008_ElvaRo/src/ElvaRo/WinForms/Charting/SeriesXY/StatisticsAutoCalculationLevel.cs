// StatisticsAutoCalculationLevel: declared in no part (PointLineSeries.AddPoints, joined from 017, compares the chart's
// m_enumStatAutoCalcLevel with .Off, as 015's and 017's copies do, and nothing sets it in any flavour). Written from those callers,
// as 015 SeriesXY/StatisticsAutoCalculationLevel.cs: only the member they name; the chart's field keeps its default, Off.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// How far the chart calculates series statistics by itself when points are added.
	/// </summary>
	internal enum StatisticsAutoCalculationLevel
	{
		/// <summary>No automatic statistics: an append that does not invalidate the chart skips the next draw-data update.</summary>
		Off = 0
	}
}
