/*
 * Serializable List of PointLineSeries3D items, adding nothing to List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Series3D;

namespace ElvaRo.WPF.ChartingMVVM
{
    [System.Serializable]
    public class PointLineSeries3DList : List<PointLineSeries3D>
    {
    }
}
