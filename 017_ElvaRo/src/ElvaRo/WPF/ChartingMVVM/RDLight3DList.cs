/*
 * Internal serializable List of RDLight3D, usable only inside its assembly.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM
{
    [System.Serializable]
    class RDLight3DList : List<RDLight3D>
    {
    }

}
