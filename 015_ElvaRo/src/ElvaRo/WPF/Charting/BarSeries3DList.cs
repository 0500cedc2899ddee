using ElvaRo.WPF.Charting.Series3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="BarSeries3D"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class BarSeries3DList : List<BarSeries3D>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of BarSeries3D.
        /// </summary>
        public BarSeries3DList()
                : base()
        {
        }
    }
}
