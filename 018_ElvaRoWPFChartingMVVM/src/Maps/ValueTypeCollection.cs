// ValueTypeCollection<T>: an observable list of values that holds its owner weakly, so Int32ObservableCollection can
// ask a live StencilArea to redraw on change. The owner reference is named as the subclass reads it (m_wrParent);
// StencilArea's MapLayers setter sets it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
	public class ValueTypeCollection<T> : ObservableCollection<T> where T : struct
	{
		internal WeakReference m_wrParent = new WeakReference(null);

		public ValueTypeCollection()
		{
		}

		public ValueTypeCollection(IEnumerable<T> collection)
			: base(collection)
		{
		}
	}
}
