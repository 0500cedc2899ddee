/*
 * Serializable List of FreeformPointLineSeries items, with no members beyond List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class FreeformPointLineSeriesList : List<FreeformPointLineSeries>
	{
	}
}
