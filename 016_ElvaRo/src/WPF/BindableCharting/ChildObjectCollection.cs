/*
 * A FreezableCollection of chart child objects that sends its change notifications to its own
 * handler list. The owner, a ChartNode or a LightningChart, is held weakly. The base collection's
 * change event feeds InvokeCollectionChanged, which runs every handler in
 * m_collectionChangedHandlers. The bulk methods AddRange, RemoveRange and RemoveFromBeginning
 * unhook that feed while they work, then raise one combined event. Collection_CollectionChanged,
 * once added by SubscribeToCollectionChanged, passes ownership to new items and asks the owner to
 * redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting
{
    public class ChildObjectCollection<T> : FreezableCollection<T> where T : Freezable
    {
        /// <summary>
        /// Casting to INotifyCollectionChanged reaches the base class's interface event, which the
        /// public CollectionChanged below hides; every constructor wires that event to the
        /// forwarding handler.
        /// </summary>
        public ChildObjectCollection() { m_thisAsINotifyCollectionChanged = this; m_thisAsINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged); }
        public delegate void CollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
        internal List<CollectionChangedEventHandler> m_collectionChangedHandlers = new List<CollectionChangedEventHandler>();
        /// <summary>
        /// Handlers go into a plain list, so the same handler added twice runs twice, and Remove
        /// takes out only one copy.
        /// </summary>
        public event CollectionChangedEventHandler CollectionChanged
        {
            add { m_collectionChangedHandlers.Add(value); }
            remove { m_collectionChangedHandlers.Remove(value); }
        }
        internal bool m_bIgnoreChangedCallback = false;
        internal int m_iPreviousCount = 0;
        /// <summary>
        /// The target starts as null, so owner lookups and InvalidateChart do nothing until an
        /// owner is stored.
        /// </summary>
        internal WeakReference m_ownerWeakReference = new WeakReference(null);
        internal INotifyCollectionChanged m_thisAsINotifyCollectionChanged = null;
        /// <summary>
        /// Passed as the flags argument when a ChartNode owner is invalidated in
        /// Collection_CollectionChanged.
        /// </summary>
        [NonSerialized] internal uint m_uiFlagsForCollectionChange = 0;
        internal void ChildObjectCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvokeCollectionChanged(sender, e);
        }

        public ChildObjectCollection(IEnumerable<T> collection) : base(collection) { m_thisAsINotifyCollectionChanged = this; m_thisAsINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged); }

        public ChildObjectCollection(int capacity) : base(capacity) { m_thisAsINotifyCollectionChanged = this; m_thisAsINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged); }

        public void AddRange(IList<T> collection)
        {
            if (collection == null) { return; }
            int count = collection.Count;
            if (count < 1) { return; }
            m_thisAsINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged);
            int resultIndex = -1;
            for (int i = 0; i < count; i++)
            {
                if (collection[i] == null)
                {
                    // Only the first null's index is kept. For example, with [a, null, b, null], a
                    // and b are added and the warning names index 1.
                    if (resultIndex < 0) { resultIndex = i; }
                }
                else
                { Add(collection[i]); }
            }
            m_thisAsINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged);
            InvokeCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, collection as IList));
            if (0 <= resultIndex)
            {
                var owner = m_ownerWeakReference.Target as ChartNode;
                LightningChart chart = null;
                if (owner != null) { chart = owner.m_chart; }
                // If the owner is not a ChartNode, or the node has no chart, the owner itself is
                // tried as a LightningChart.
                if (chart == null) { chart = m_ownerWeakReference?.Target as LightningChart; }
                chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, String.Format("Trying to add 'null' to collection at index: {0}.", resultIndex));
            }
        }

        public void RemoveRange(int startIndex, int stopIndex)
        {
            // The bounds may come in either order, and both are clamped to the collection. With
            // Count 5, RemoveRange(3, 10) gives indices 3 to 4, count 2. With an empty collection,
            // stopIndex becomes -1, count becomes 0 and the method returns.
            if (startIndex > stopIndex)
            {
                int temp = startIndex;
                startIndex = stopIndex;
                stopIndex = temp;
            }
            if (startIndex < 0) { startIndex = 0; }
            if (stopIndex > (Count - 1)) { stopIndex = Count - 1; }
            int count = stopIndex - startIndex + 1;
            if (count < 1) { return; }
            Freezable[] removedItems = new Freezable[count];
            m_thisAsINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged);
            for (int i = 0; i < count; i++)
            {
                // Removing at startIndex each time works because later items shift down into that
                // slot.
                removedItems[i] = this[startIndex];
                RemoveAt(startIndex);
            }
            m_thisAsINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged);
            InvokeCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems));
        }

        public void RemoveFromBeginning(int count)
        {
            if (count >= 0)
            {
                // A count of Count or more uses Clear, which is not unhooked, so handlers get the
                // base collection's own notification instead of a Remove event. Negative counts do
                // nothing.
                if (count >= Count)
                { Clear(); return; }
                T[] removedItems = new T[count];
                m_thisAsINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged);
                for (int i = 0; i < count; i++)
                {
                    removedItems[i] = this[0];
                    RemoveAt(0);
                }
                m_thisAsINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged);
                InvokeCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems));
            }
        }

        public List<T> ToList() { return new List<T>(this); }
        /// <summary> The items that match, in order (List.FindAll's semantics; View3D filters its surface series lists with it). </summary>
        internal List<T> FindAll(Predicate<T> match) { List<T> list = new List<T>(); foreach (T item in this) { if (match(item)) { list.Add(item); } } return list; }
        /// <summary>
        /// m_bIgnoreChangedCallback is true only while action runs. One InvalidateChart with flags
        /// 0 follows.
        /// </summary>
        public void ApplyDelegate(Action<IList<T>> action)
        {
            m_bIgnoreChangedCallback = true;
            action(this);
            m_bIgnoreChangedCallback = false;
            InvalidateChart();
        }

        /// <summary>
        /// Handlers run in the order they were added. m_iPreviousCount then holds the count as it
        /// stood after the last notification.
        /// </summary>
        internal void InvokeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var handler in m_collectionChangedHandlers)
            { handler(sender, e); }
            m_iPreviousCount = Count;
        }
        /// <summary>
        /// A collected owner, or a target that is neither type, makes this a no-op.
        /// </summary>
        internal virtual void InvalidateChart(uint flags = 0) { if (m_ownerWeakReference.IsAlive) { if (m_ownerWeakReference.Target is ChartNode) { (m_ownerWeakReference.Target as ChartNode).InvalidateChart(flags); } else if (m_ownerWeakReference.Target is LightningChart) { (m_ownerWeakReference.Target as LightningChart).InvalidateChart(flags); } } }
        internal virtual void SubscribeToCollectionChanged() { m_collectionChangedHandlers.Add(new CollectionChangedEventHandler(Collection_CollectionChanged)); }
        /// <summary>
        /// A new delegate for the same instance and method compares equal, so this removes the one
        /// that was added earlier.
        /// </summary>
        internal virtual void UnsubscribeFromCollectionChanged() { m_collectionChangedHandlers.Remove(new CollectionChangedEventHandler(Collection_CollectionChanged)); }
        internal virtual void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var owner = m_ownerWeakReference.Target as ChartNode;
            // chart is set only when the owner is not a ChartNode, so a disposed ChartNode owner
            // gets no redraw at all.
            LightningChart chart = owner != null ? null : m_ownerWeakReference.Target as LightningChart;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    if (owner != null) { SetSubNodeOwners(e.NewItems, owner); }
                    else if (chart != null) { SetSubNodeOwners(e.NewItems, chart); }
                    // Add and Replace give the new items their owner, then fall through to the
                    // same redraw that the other actions use.
                    goto case NotifyCollectionChangedAction.Remove;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    if ((owner != null) && !owner.IsDisposed) { owner.InvalidateChart(m_uiFlagsForCollectionChange); }
                    else if (chart != null) { chart.RequestRenderingWpf(); }
                    break;
                // All five defined actions are handled above, so this is reached only by values
                // outside the enum.
                default: throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Indexer assignment replaces existing slots, so destination must already hold at least
        /// length items.
        /// </summary>
        internal void CopyItems(ChildObjectCollection<T> destination, int length) { for (int i = 0; i < length; i++) { destination[i] = this[i]; } }
        internal int Length { get { return Count; } }
        /// <summary>
        /// Disposes the items that are disposable and empties the collection.
        /// </summary>
        internal void DisposeAllAndClear()
        {
            foreach (T item in this)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            // Items are disposed while still in the collection, and the Clear notification arrives
            // afterwards.
            Clear();
        }
        protected static void SetSubNodeOwners(IList items, ChartNode owner)
        {
            // The first item's type decides whether the whole list is walked. Items already owned
            // by owner, and disposed items, are skipped, and nothing is done if owner is disposed.
            if (items != null && items[0] is ChartNode)
            {
                foreach (ChartNode item in items)
                {
                    if ((item != null) && (item.m_owner != owner) && !item.IsDisposed && !owner.IsDisposed) { item.SetSubNodeOwners(owner); }
                }
            }
        }
        /// <summary>
        /// Each element is checked on its own here, so items that are not ChartNode are skipped
        /// instead of the whole list.
        /// </summary>
        protected static void SetSubNodeOwners(IList items, LightningChart owner)
        {
            foreach (object obj in items)
            { ChartNode item = obj as ChartNode; if ((item != null) && (item.m_owner != owner) && !item.IsDisposed) { item.SetSubNodeOwners(owner); } }
        }
    }
}
