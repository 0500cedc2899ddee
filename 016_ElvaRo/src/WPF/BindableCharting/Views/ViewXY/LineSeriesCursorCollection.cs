using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Collection of LineSeriesCursors. A plain wrapper around ChildObjectCollection just to have a human readable type name in the XAML.
    /// </summary>
    public class LineSeriesCursorCollection : ChildObjectCollection<LineSeriesCursor>
    {
        /// <summary>
        /// Collection of LineSeriesCursors. A plain wrapper around ChildObjectCollection just to have a human readable type name in the XAML.
        /// </summary>
        public LineSeriesCursorCollection()
        {
            // Nothing here.
        }
    }
}
