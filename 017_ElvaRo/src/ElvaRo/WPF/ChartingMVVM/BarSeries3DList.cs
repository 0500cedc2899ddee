/*
 * Serializable List of BarSeries3D items; it inherits everything from List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Series3D;

namespace ElvaRo.WPF.ChartingMVVM
{
    [System.Serializable]
    public class BarSeries3DList : List<BarSeries3D>
    {
    }
}
