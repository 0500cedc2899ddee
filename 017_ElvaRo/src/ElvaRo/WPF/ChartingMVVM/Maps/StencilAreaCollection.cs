using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    /// <summary>
    /// Collection class for contaning StencilArea objects.
    /// </summary>
    public class StencilAreaCollection : ChildObjectCollection<StencilArea>
    {
        /// <summary>
        /// Initializes a new instance of StencilAreaCollection class.
        /// </summary>
        public StencilAreaCollection()
            : base()
        {
        }
    }
}
