/*
 * Serializable List of Rectangle3D items, adding nothing to List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM
{
    [System.Serializable]
    public class Rectangle3DList : List<Rectangle3D>
    {
    }
}
