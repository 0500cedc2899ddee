namespace ElvaRo.WPF.BindableCharting.Maps
{
    using System.Collections.Specialized;
    using ElvaRo.WPF.BindableCharting.SeriesXY;

    public class Int32ObservableCollection : ValueTypeCollection<int>
    {
        /// <summary>
        /// After the base notification, asks the owning StencilArea to refresh, but only while it
        /// is still alive; otherwise nothing more happens.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (!m_ownerWeakReference.IsAlive)
            {
                return;
            }

            StencilArea stencilArea = m_ownerWeakReference.Target as StencilArea;
            if (stencilArea == null)
            {
                return;
            }

            // 16384u is the flag passed to InvalidateChart; the second argument is null.
            stencilArea.InvalidateChart(16384u, null);
        }
    }
}
