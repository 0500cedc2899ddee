/*
 * Serializable List of Polygon3D items; all behaviour comes from List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM
{
    [System.Serializable]
    public class Polygon3DList : List<Polygon3D>
    {
    }

}
