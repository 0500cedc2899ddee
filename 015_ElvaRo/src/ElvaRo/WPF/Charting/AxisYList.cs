using ElvaRo.WPF.Charting.Axes;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="AxisY"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class AxisYList : List<AxisY>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of AxisY.
        /// </summary>
        public AxisYList()
                : base()
        {
        }
    }
}
