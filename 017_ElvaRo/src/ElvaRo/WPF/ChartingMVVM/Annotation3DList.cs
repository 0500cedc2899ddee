/*
 * Serializable List of Annotation3D items, adding no members to List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Annotations;

namespace ElvaRo.WPF.ChartingMVVM
{
    [System.Serializable]
    public class Annotation3DList : List<Annotation3D>
    {
    }

}
