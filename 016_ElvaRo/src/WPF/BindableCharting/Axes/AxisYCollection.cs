/*
 * Holds the Y axes of an XY view. After every change to the collection, the owning view rechecks
 * which Y axes its series and annotations point to.
 */
using System.Collections.Specialized;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

namespace ElvaRo.WPF.BindableCharting.Axes
{
	public class AxisYCollection : ChildObjectCollection<AxisY>
	{
		public AxisYCollection()
		{
			m_uiFlagsForCollectionChange = 1024;
		}
		internal override void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The owner is held through a weak reference, so the collection does not keep the view
			// alive.
			var owner = m_ownerWeakReference.Target as ViewXY;
			base.Collection_CollectionChanged(sender, e);
			// The base handling runs first, so the view sees the updated axis list when it
			// rechecks.
			owner.CheckAndUpdateSeriesYAxis();
			owner.CheckAnnotationsYAxes();
		}
	}
}
