using ElvaRo.WPF.Charting.Series3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="WaterfallSeries3D"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class WaterfallSeries3DList : List<WaterfallSeries3D>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of WaterfallSeries3D.
        /// </summary>
        public WaterfallSeries3DList()
                : base()
        {
        }
    }
}
