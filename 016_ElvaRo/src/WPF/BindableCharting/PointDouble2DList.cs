using ElvaRo.WPF.BindableCharting.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Every PointDouble2D element must be serializable for this list to save.
    /// </summary>
    [System.Serializable]
    public class PointDouble2DList : List<PointDouble2D>
    {
    }
}
