using ElvaRo.WPF.Charting.Axes;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="AxisX"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class AxisXList : List<AxisX>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of AxisX.
        /// </summary>
        public AxisXList()
                : base()
        {
        }
    }
}
