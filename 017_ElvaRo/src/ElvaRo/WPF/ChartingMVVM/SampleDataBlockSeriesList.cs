/*
 * Serializable List of SampleDataBlockSeries items; all behaviour comes from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class SampleDataBlockSeriesList : List<SampleDataBlockSeries>
	{
	}
}
