// ValueTypeCollection<T>: an observable list of values that holds its owner weakly (m_ownerWeakReference, as in
// ChildObjectCollection<T>), so a subclass can ask a live owner to redraw on change. The constructors are the ones
// SampleDoubleCollection and SampleSingleCollection call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	public class ValueTypeCollection<T> : ObservableCollection<T> where T : struct
	{
		internal WeakReference m_ownerWeakReference = new WeakReference(null);

		public ValueTypeCollection()
		{
		}

		public ValueTypeCollection(IEnumerable<T> collection)
			: base(collection)
		{
		}

		public ValueTypeCollection(List<T> list)
			: base(list)
		{
		}
	}
}
