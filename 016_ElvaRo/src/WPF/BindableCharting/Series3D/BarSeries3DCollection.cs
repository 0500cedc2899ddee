using System.Collections.ObjectModel;

namespace ElvaRo.WPF.BindableCharting.Series3D
{
    /// <summary>
    /// Collection of <see cref="BarSeries3D"/>.
    /// </summary>
    public class BarSeries3DCollection : ChildObjectCollection<BarSeries3D>
    {
        /// <summary>
        /// Create new <see cref="BarSeries3DCollection"/>.
        /// </summary>
        public BarSeries3DCollection()
        {
            // Every new collection starts with this flag value; the base class reads
            // CollectionFlags, so changing it changes collection behavior.
            m_uiFlagsForCollectionChange = 2048u;
        }
    }
}
