// ValueTypeCollection<T>: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/Maps/ValueTypeCollection.cs (written there
// from its subclass), adapted to this flavour's callers: the owner reference is m_ownerWeakReference (as in
// ChildObjectCollection<T>), and the constructors are the ones SampleDoubleCollection and SampleSingleCollection call.
// An observable list of values that holds its owner weakly, so a subclass can ask a live owner to redraw on change.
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
