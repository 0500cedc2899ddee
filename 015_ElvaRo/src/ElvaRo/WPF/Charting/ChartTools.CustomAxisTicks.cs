// ChartTools' custom axis tick helpers: AxisBase.UpdateSortedCustomAxisTickList calls these three, LightningChart.Draw3DAxis
// draws ticks from the tick list and the 3D walls draw grid lines from the grid list. FixDoubleValueToRange is called
// by AxisBase.CoerceMajorDiv.
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting
{
    public partial class ChartTools
    {
        internal static void FixDoubleValueToRange(ref double value, double min, double max)
        {
            if (value < min)
                value = min;
            else if (value > max)
                value = max;
        }

        /// <summary>
        /// sorted becomes a new list of source's ticks in ascending value order (NaN values last). The ticks stay owned by
        /// source.
        /// </summary>
        internal static void SortCustomAxisTicks(CustomAxisTickCollection source, ref CustomAxisTickCollection sorted)
        {
            List<CustomAxisTick> list = new List<CustomAxisTick>(source);
            list.Sort((tick1, tick2) =>
                double.IsNaN(tick1.m_dValue) ? (double.IsNaN(tick2.m_dValue) ? 0 : 1)
                : double.IsNaN(tick2.m_dValue) ? -1 : tick1.m_dValue.CompareTo(tick2.m_dValue));
            sorted = new CustomAxisTickCollection();
            foreach (CustomAxisTick tick in list)
            {
                sorted.Add(tick);
            }
        }

        /// <summary>
        /// The ticks of the sorted list that draw a tick mark (style TickAndGrid or Tick), in the same order.
        /// </summary>
        internal static CustomAxisTickCollection CheckValidityOfTicks(CustomAxisTickCollection sorted)
        {
            return FilterCustomAxisTicks(sorted, CustomTickStyle.Tick);
        }

        /// <summary>
        /// The ticks of the sorted list that draw a grid line (style TickAndGrid or Grid), in the same order.
        /// </summary>
        internal static CustomAxisTickCollection CheckValidityOfGrids(CustomAxisTickCollection sorted)
        {
            return FilterCustomAxisTicks(sorted, CustomTickStyle.Grid);
        }

        private static CustomAxisTickCollection FilterCustomAxisTicks(CustomAxisTickCollection sorted, CustomTickStyle style)
        {
            CustomAxisTickCollection list = new CustomAxisTickCollection();
            foreach (CustomAxisTick tick in sorted)
            {
                if (tick.m_style == CustomTickStyle.TickAndGrid || tick.m_style == style)
                {
                    list.Add(tick);
                }
            }
            return list;
        }
    }
}
