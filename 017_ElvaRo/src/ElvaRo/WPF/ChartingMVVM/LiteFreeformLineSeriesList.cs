/*
 * Serializable List of LiteFreeformLineSeries items, adding nothing to List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class LiteFreeformLineSeriesList : List<LiteFreeformLineSeries>
	{
	}
}
