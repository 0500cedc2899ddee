using System.Collections.Generic;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class PaletteStepList.
    /// </summary>
    [System.Serializable]
    public class PaletteStepList : List<PaletteStep> {

    }
}
