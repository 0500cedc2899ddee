/*
 * Holds the points of an AreaSeries and writes its Count into the owning series on each collection
 * change. It can also trim leading points by X.
 */
namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
  public class AreaSeriesPointCollection : ChildObjectCollection<AreaSeriesPoint>
  {
    public AreaSeriesPointCollection() : base()
    {
      m_uiFlagsForCollectionChange = 0x00000020;
    }

    /// <summary>
    /// Updates the owner's actual point count, reached through the weak reference, before the base
    /// handler runs.
    /// </summary>
    internal override void Collection_CollectionChanged(
      object sender,
      System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      (m_ownerWeakReference.Target as AreaSeries).m_iActualPointCount = Count;
      base.Collection_CollectionChanged(sender, e);
    }

    /// <summary>
    /// Removes all data points before specified X value.
    /// </summary>
    public void RemoveAllBefore(double xValue)
    {
      int removeCount = -1;
      for (int i = 0; i < Count; i++)
      {
        // The loop stops at the first point with X >= xValue, so later points below xValue are
        // kept.
        if (this[i].X >= xValue)
        {
          break;
        }
        removeCount++;
      }
      if (removeCount > -1)
      {
        RemoveRange(0, removeCount);
      }
    }
  }
}
