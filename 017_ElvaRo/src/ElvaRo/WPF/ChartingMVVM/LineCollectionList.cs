/*
 * Serializable List of LineCollection items, with no members beyond List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class LineCollectionList : List<LineCollection>
	{
	}
}
