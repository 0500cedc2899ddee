// StatisticsAutoCalculationLevel: PointLineSeries.AddPoints compares the chart's m_enumStatAutoCalcLevel with .Off, and
// nothing sets it. Only the member it names; the chart's field keeps its default, Off.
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
