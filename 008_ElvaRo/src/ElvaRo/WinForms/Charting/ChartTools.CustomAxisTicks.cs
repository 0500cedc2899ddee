// ChartTools' custom axis tick helpers that AxisBase.UpdateSortedCustomAxisTickList calls.
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting
{
    public partial class ChartTools
    {
        /// <summary>
        /// sorted becomes a new list of source's ticks in ascending value order (NaN values last). The ticks stay owned by
        /// source.
        /// </summary>
        internal static void SortCustomAxisTicks(CustomAxisTickList source, ref CustomAxisTickList sorted)
        {
            List<CustomAxisTick> list = new List<CustomAxisTick>(source);
            list.Sort((tick1, tick2) =>
                double.IsNaN(tick1.m_dValue) ? (double.IsNaN(tick2.m_dValue) ? 0 : 1)
                : double.IsNaN(tick2.m_dValue) ? -1 : tick1.m_dValue.CompareTo(tick2.m_dValue));
            sorted = new CustomAxisTickList();
            foreach (CustomAxisTick tick in list)
            {
                sorted.Add(tick);
            }
        }

        /// <summary>
        /// The ticks of the sorted list that draw a tick mark (style TickAndGrid or Tick), in the same order.
        /// </summary>
        internal static CustomAxisTickList CheckValidityOfTicks(CustomAxisTickList sorted)
        {
            return FilterCustomAxisTicks(sorted, CustomTickStyle.Tick);
        }

        /// <summary>
        /// The ticks of the sorted list that draw a grid line (style TickAndGrid or Grid), in the same order.
        /// </summary>
        internal static CustomAxisTickList CheckValidityOfGrids(CustomAxisTickList sorted)
        {
            return FilterCustomAxisTicks(sorted, CustomTickStyle.Grid);
        }

        private static CustomAxisTickList FilterCustomAxisTicks(CustomAxisTickList sorted, CustomTickStyle style)
        {
            CustomAxisTickList list = new CustomAxisTickList();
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
