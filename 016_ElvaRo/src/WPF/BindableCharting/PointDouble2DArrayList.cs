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
