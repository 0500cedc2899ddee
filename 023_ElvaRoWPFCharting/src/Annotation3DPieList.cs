using ElvaRo.WPF.Charting.Annotations;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class Annotation3DPieList.
    /// </summary>
    [System.Serializable]
    public class Annotation3DPieList : List<Annotation3DPie> {

    }
}
