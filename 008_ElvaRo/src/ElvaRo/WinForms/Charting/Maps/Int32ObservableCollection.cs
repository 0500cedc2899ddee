using System.Collections.Specialized;
using System.Windows.Threading;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Implementation of base class ValueTypeCollection<int>.
    /// </summary>
    public class Int32ObservableCollection : ValueTypeCollection<int>
    {
        /// <summary>
        /// Overridden CollectionChanged.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // The parent is held weakly, so a collected parent gets no redraw request and the
            // change still notifies listeners through the base call.
            if (!m_wrParent.IsAlive)
            {
                return;
            }

            StencilArea parent = m_wrParent.Target as StencilArea;
            if (parent == null)
            {
                return;
            }
            parent.InvalidateChart(1 << 14, null);

        }
    }
}
