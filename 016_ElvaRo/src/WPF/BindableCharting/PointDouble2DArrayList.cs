// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/PointDouble2DArrayList.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Holds one inner point list per entry, so serialization recurses into each list.
    /// </summary>
    [System.Serializable]
    public class PointDouble2DArrayList : List<PointDouble2DList>
    {
    }
}
