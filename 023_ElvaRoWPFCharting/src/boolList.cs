using System.Collections.Generic;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class boolList.
    /// </summary>
    [System.Serializable]
    public class boolList : List<bool> {

    }
}
