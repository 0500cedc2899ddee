using System.Collections.Generic;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class ClipAreaList.
    /// </summary>
    [System.Serializable]
    public class ClipAreaList : List<ClipArea> {

    }
}
