// ViewXY's series-axis check, which the chart calls under the scrambled names anapy/anapz
// (AxisCheckAndUpdateHelper, CheckAndUpdateSeriesXAxis/YAxis() and (series)).
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY
    {
        /// <summary>
        /// Matches a series to an axis in listAxis. With no axis object but a valid index, it takes
        /// the axis at that index. With an axis object and a non-negative index, it rewrites the
        /// index to the axis's current position and returns false if the axis is no longer in the
        /// list. With an axis object and a negative index, it keeps the axis. Returns false on a
        /// null or empty list or a null series.
        /// </summary>
        private bool AxisCheckAndUpdateHelper<T>(IList<T> listAxis, SeriesBaseXY ls, ref T axis, ref int assignIndex) where T : AxisXYBase
        {
            if (listAxis == null || listAxis.Count == 0 || ls == null)
            {
                return false;
            }
            var axisCount = listAxis.Count;
            //assign case
            if (axis == null && 0 <= assignIndex && assignIndex < axisCount)
            {
                axis = listAxis[assignIndex];
                return true;
            }
            if (axis != null)
            {
                if (0 <= assignIndex)
                {
                    assignIndex = listAxis.IndexOf(axis);
                    if (axis is AxisX)
                    {
                        // The dependency property is updated with SetCurrentValue so the new index
                        // is recorded without replacing a binding.
                        ls.SetCurrentValue(SeriesBaseXY.AssignXAxisIndexProperty, assignIndex);
                    }
                    else if (axis is AxisY)
                    {
                        ls.SetCurrentValue(SeriesBaseXY.AssignYAxisIndexProperty, assignIndex);
                    }
                    if (0 <= assignIndex)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else if (0 <= assignIndex && assignIndex < axisCount)
            {
                // This branch is only reached when axis is null, and the first check already
                // handles that case with the same condition, so this branch is never taken. It
                // reads the Y index even when matching X axes.
                axis = listAxis[ls.m_iAssignYAxisIndex];
                return true;
            }
            return false;
        }
        internal bool CheckAndUpdateSeriesXAxis()
        {
            bool ret = false;
            foreach (var ls in GetAll2DSeries())
            {
                ret |= CheckAndUpdateSeriesXAxis(ls);
            }
            return ret;
        }
        internal bool CheckAndUpdateSeriesYAxis()
        {
            bool ret = false;
            foreach (var ls in GetAll2DSeries())
            {
                ret |= CheckAndUpdateSeriesYAxis(ls);
            }
            return ret;
        }
        internal bool CheckAndUpdateSeriesXAxis(SeriesBaseXY ls)
        {
            return this.AxisCheckAndUpdateHelper<AxisX>(m_listXAxes, ls, ref ls.m_axisX, ref ls.m_iAssignXAxisIndex);
        }
        internal bool CheckAndUpdateSeriesYAxis(SeriesBaseXY ls)
        {
            return this.AxisCheckAndUpdateHelper<AxisY>(m_listYAxes, ls, ref ls.m_axisY, ref ls.m_iAssignYAxisIndex);
        }
    }
}
