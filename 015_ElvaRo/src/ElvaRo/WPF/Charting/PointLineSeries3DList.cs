using ElvaRo.WPF.Charting.Series3D;
using System.Collections.Generic;

#pragma warning disable 1591

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// All <see cref="PointLineSeries3D"/>s contained in a chart.
    /// </summary>
    [System.Serializable]
	public class PointLineSeries3DList : List<PointLineSeries3D>
	{
        /// <summary>
        /// Starts empty and adds no members; warning 1591 is disabled above, so missing XML docs
        /// raise no warning.
        /// </summary>
        public PointLineSeries3DList()
                : base()
        {
        }
    }
}
