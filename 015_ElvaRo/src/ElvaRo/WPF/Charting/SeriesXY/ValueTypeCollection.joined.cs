// ValueTypeCollection<T>: joined from 016_ElvaRo/src/WPF/BindableCharting/SeriesXY/ValueTypeCollection.cs (015 and 023 hold
// no copy; the base of Maps/Int32ObservableCollection). The owner reference keeps 016's name m_ownerWeakReference, which the
// built Maps/StencilArea.joined.cs sets; 016's extra constructors (for its sample collections) are left out, nothing here calls them.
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
