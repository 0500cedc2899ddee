/*
 * Serializable List of PointLineSeriesSmith items; it inherits everything from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class PointLineSeriesSmithList : List<PointLineSeriesSmith>
	{
	}
}
