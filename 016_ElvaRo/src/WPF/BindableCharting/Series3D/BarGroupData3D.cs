// BarGroupData3D: the 3D counterpart of SeriesXY/BarGroupData, the values of all 3D bar series that stand at one
// location (LightningChart.MeshAndBars3D GetGroupedBarSeries3D builds it, BarSeries3D reads it).
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting.Series3D
{
	/// <summary>
	/// The bars of all 3D bar series at one location, laid out together as a group.
	/// </summary>
	internal class BarGroupData3D
	{
		/// <summary>X location of the group (the X value, or the group index in indexed modes).</summary>
		internal double m_dX;

		/// <summary>Sum of the absolute Y values, for stacking.</summary>
		internal double m_dYAbsValuesSum;

		/// <summary>Sum of the widths of the bars in the group.</summary>
		internal double m_dBarWidthSum;

		/// <summary>The values of the group, in the order they were added.</summary>
		internal List<BarSeriesValue3D> m_listSeriesValues = new List<BarSeriesValue3D>();
	}
}
