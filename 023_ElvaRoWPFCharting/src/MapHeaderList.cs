using ElvaRo.WPF.Charting.Maps;
using System;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Defines class List of Map Headers.
    /// </summary>
    [System.Serializable]
    public class MapHeaderList : List<MapHeader>
    {

    }
}
