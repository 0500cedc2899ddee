/*
 * Serializable List of VerticalScrollBar items, adding nothing to List<T>.
 */
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
    [System.Serializable]
    public class VerticalScrollBarList : List<VerticalScrollBar>
    {
    }
}
