using ElvaRo.WPF.Charting.Views.ViewPie3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class PieSliceList.
    /// </summary>
    [System.Serializable]
    public class PieSliceList : List<PieSlice> {

    }
}
