/*
 * Collection of PointDouble2D children whose changes are flagged as series setup changes. It works
 * only under a live PolygonSeries owner, copying Count into that owner's m_iActualPointCount
 * before base handling; any other owner throws NotImplementedException.
 */
using System;
using System.Collections.Specialized;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	public class PointDouble2DCollection
		: ChildObjectCollection<PointDouble2D>
	{
		public PointDouble2DCollection()
		{
			this.m_uiFlagsForCollectionChange = Events.EvtCmnFlags.IncSeriesSetupChange;
		}

		internal override void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			PolygonSeries owner = m_ownerWeakReference.Target as PolygonSeries;
			if(owner == null)
			{
				throw new NotImplementedException("PointDouble2DCollection is currently only for PolygonSeries.");
			}
			else
			{
				owner.m_iActualPointCount = Count;
			}
			base.Collection_CollectionChanged(sender, e);
		}
	}
}
