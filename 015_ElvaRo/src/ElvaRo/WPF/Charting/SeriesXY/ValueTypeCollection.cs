// ValueTypeCollection<T>: the base of Maps/Int32ObservableCollection. The owner reference is m_ownerWeakReference,
// which Maps/StencilArea.Polygons.cs sets.
// An observable list of values that holds its owner weakly, so a subclass can ask a live owner to redraw on change.
using System;
using System.Collections.ObjectModel;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	public class ValueTypeCollection<T> : ObservableCollection<T> where T : struct
	{
		internal WeakReference m_ownerWeakReference = new WeakReference(null);
	}
}
