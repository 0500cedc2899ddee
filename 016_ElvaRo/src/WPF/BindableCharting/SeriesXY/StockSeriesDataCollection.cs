/*
 * Keeps the owning StockSeries' data count in step with the collection and sets 32u as the flag
 * for collection changes.
 */
using System.Collections.Specialized;
 

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
  /// <summary>
  /// Specialized ChildObjectCollection for StockSeriesData instances.
  /// </summary>
  public class StockSeriesDataCollection : ChildObjectCollection<StockSeriesData>
  {
    public StockSeriesDataCollection()
    {
      m_uiFlagsForCollectionChange = 32u;
    }


    /// <summary>
    /// The owner's count is updated before the base handling runs, so the base sees the new count.
    /// </summary>
    internal override void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      (m_ownerWeakReference.Target as StockSeries).m_iActualDataCount = this.Count;
      base.Collection_CollectionChanged(sender, e);
    }

  }
}
