using System.Collections.Generic;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class ColorList.
    /// </summary>
    [System.Serializable]
    public class ColorList : List<Color> {

    }
}
