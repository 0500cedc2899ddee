/*
 * Serializable List of AxisX items, adding no members to List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Axes;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
    [System.Serializable]
    public class AxisXList : List<AxisX>
    {
    }
}
