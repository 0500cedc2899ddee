// BarSeriesValue3DCollection: the collection behind BarSeries3D's Values dependency property (ValuesChanged,
// LoadFromCSV), in the form of the other point collections (HighLowSeriesPointCollection):
// a change of the collection keeps the owning series' point count in step, then invalidates it.
namespace ElvaRo.WPF.BindableCharting.Series3D
{
	/// <summary>
	/// Collection of the values of a BarSeries3D.
	/// </summary>
	public class BarSeriesValue3DCollection : ChildObjectCollection<BarSeriesValue3D>
	{
		public BarSeriesValue3DCollection()
		{
		}

		internal override void Collection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			BarSeries3D owner = m_ownerWeakReference.Target as BarSeries3D;
			if (owner != null)
			{
				owner.m_iActualPointCount = Count;
			}
			base.Collection_CollectionChanged(sender, e);
		}
	}
}
