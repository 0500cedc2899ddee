// The bar group, also named taspz and jjkuc (AxisY/AxisX first/last group, LanneRen.BarLayout CalculateBarRectangles, LightningChart.BarSeries/.26).
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// The bars of all bar series that stand at one location, laid out together as a group.
    /// </summary>
    internal class BarGroupData
    {
        /// <summary>Location of the group on the category axis.</summary>
        internal double m_dLocation;

        /// <summary>The bar values of the group, with their index in their series and the series.</summary>
        internal List<BarSeriesValue> m_listValues = new List<BarSeriesValue>();

        internal List<int> m_listValueIndexes = new List<int>();

        internal List<BarSeries> m_listBarSeries = new List<BarSeries>();

        /// <summary>Sum of the absolute values, for stacking.</summary>
        internal double m_dAbsValuesSum;

        /// <summary>Thickness of the group in pixels.</summary>
        internal int m_iBarsThicknessSum;

        /// <summary>Pixel coordinate of the group centre.</summary>
        internal int m_iCenterCoord;
    }
}
