using System.Collections.Generic;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class IntList.
    /// </summary>
    [System.Serializable]
    public class IntList : List<int> {

    }
}
