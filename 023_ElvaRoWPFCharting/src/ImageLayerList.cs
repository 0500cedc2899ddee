using ElvaRo.WPF.Charting.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class ImageLayerList.
    /// </summary>
    [System.Serializable]
    public class ImageLayerList : List<ImageLayer> {

    }
}
