/*
 * A collection of integers that, after each change notification, tells the StencilArea behind the
 * reference mtugn, if that object is still alive, by calling mtvhe with a fixed flag value.
 */
namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    using System.Collections.Specialized;

    public class Int32ObservableCollection : ValueTypeCollection<int>
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The base notification runs first, so the owner is told only after the collection's
            // own listeners are.
            base.OnCollectionChanged(e);
            if (!mtugn.IsAlive)
            {
                return;
            }

            StencilArea stencilArea = mtugn.Target as StencilArea;
            if (stencilArea == null)
            {
                return;
            }

            stencilArea.mtvhe(16384u, null);
        }
    }
}
