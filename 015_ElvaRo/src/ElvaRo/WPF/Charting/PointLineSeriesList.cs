/*
 * A serializable List<PointLineSeries> with no members of its own, so it behaves exactly like the
 * base list.
 */
using ElvaRo.WPF.Charting.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// List of <see cref="PointLineSeries"/>.
	/// </summary>
	[System.Serializable]
	public class PointLineSeriesList : List<PointLineSeries>
	{
        public PointLineSeriesList()
                : base()
        {
        }
    }
}
