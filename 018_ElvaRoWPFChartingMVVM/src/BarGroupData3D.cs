// BarGroupData3D, also named tasqa (LightningChart.Bars3DAndPie CreateBarGroups3D builds the groups; BarSeries3D reads them through
// BarSeriesValue3D.m_status).
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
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
