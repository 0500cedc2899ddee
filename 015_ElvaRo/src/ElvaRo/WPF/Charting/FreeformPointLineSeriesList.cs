/*
 * Defines a serializable list of FreeformPointLineSeries that adds nothing to List<T>; its
 * constructor starts it empty.
 */
using ElvaRo.WPF.Charting.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// List of <see cref="FreeformPointLineSeries"/>.
	/// </summary>
	[System.Serializable]
	public class FreeformPointLineSeriesList : List<FreeformPointLineSeries>
	{
        public FreeformPointLineSeriesList()
                : base()
        {
        }
    }
}
