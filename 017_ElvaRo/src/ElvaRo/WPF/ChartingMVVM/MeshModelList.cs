/*
 * Serializable List of MeshModel items, adding nothing to List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM
{
    [System.Serializable]
    public class MeshModelList : List<MeshModel>
    {
    }
}
