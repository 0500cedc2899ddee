using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using System.Collections.Generic;

/// <summary>
/// Values, SeriesIndices and SeriesList start as empty lists, never null, so callers can Add
/// without a null check.
/// </summary>
internal class BarGroup
{
	internal double Location;
	internal List<BarSeriesValue> Values = new List<BarSeriesValue>();
	internal List<int> SeriesIndices = new List<int>();
	internal int BarCount;
	internal int BarIndex;
	internal double BarWidth;
	internal List<BarSeries> SeriesList = new List<BarSeries>();
	// The chart's layout of the group: its centre pixel, the summed bar thickness and the summed
	// absolute values.
	internal int CenterCoord;
	internal int TotalThickness;
	internal double AbsSum;
}
