using ElvaRo.WPF.Charting.Maps;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Defines class StencilAreaList.
    /// </summary>
    [System.Serializable]
    public class StencilAreaList : List<StencilArea>
    {

    }
}
