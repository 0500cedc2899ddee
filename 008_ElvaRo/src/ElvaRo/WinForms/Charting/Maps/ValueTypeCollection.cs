// ValueTypeCollection<T>: the base of Int32ObservableCollection (a stencil area's map layer indices): an observable list of
// values that holds its owner weakly in m_wrParent, so the subclass can ask a live owner to redraw on change.
using System;
using System.Collections.ObjectModel;

namespace ElvaRo.WinForms.Charting.Maps
{
	public class ValueTypeCollection<T> : ObservableCollection<T> where T : struct
	{
		internal WeakReference m_wrParent = new WeakReference(null);
	}
}
