using System;
using System.Collections;
using System.Security;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ElvaRo.WPF.ChartingMVVM;
namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Generic implementation of observable collection that contains objects 
	/// that are inherited of Freezable class. 
	/// Also it makes all child object owned by origin node.
	/// </summary>
	/// <typeparam name="T">
	/// Class of elements in collection. 
	/// Class must be inherited of Freezable class
	/// </typeparam>
	public class ChildObjectCollection<T> : FreezableCollection<T>
		where T : Freezable
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ChildObjectCollection class
		/// that is empty and has default initial capacity
		/// </summary>
		public ChildObjectCollection()
		{
			Handlers = new List<CollectionChangedEventHandler>();
			Owner = new WeakReference(null);
			// The collection listens to its own CollectionChanged so every single-item change is
			// forwarded to Handlers.
			TriggerCollectionChanged = this;
			TriggerCollectionChanged.CollectionChanged +=
				new NotifyCollectionChangedEventHandler(TriggerCollectionChanged_CollectionChanged);
		}

		/// <summary>
		/// Initializes a new instance of the ChildObjectCollection class 
		/// that contains elements copied from the specified collection 
		/// and has sufficient capacity to accommodate the number of elements copied.
		/// </summary>
		/// <param name="collection">
		/// The collection whose elements are copied to the new list.
		/// </param>
		public ChildObjectCollection(IEnumerable<T> collection)
			: base(collection)
		{
			TriggerCollectionChanged = this;
			TriggerCollectionChanged.CollectionChanged +=
				new NotifyCollectionChangedEventHandler(TriggerCollectionChanged_CollectionChanged);
		}

		/// <summary>
		///  Initializes a new instance of the ChildObjectCollection class
		///  that is empty and has the specified initial capacity.
		/// </summary>
		/// <param name="capacity">
		/// The number of elements that the new list can initially store.
		/// </param>
		public ChildObjectCollection(int capacity)
			: base(capacity)
		{
			TriggerCollectionChanged = this;
			TriggerCollectionChanged.CollectionChanged +=
				new NotifyCollectionChangedEventHandler(TriggerCollectionChanged_CollectionChanged);
		}

		#endregion

		#region CollectionChanged

		/// <summary>
		/// Event handler for notification of COllection changed logic
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">Event arguments</param>
		public delegate void CollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
		/// <summary>
		/// Hides the base CollectionChanged; subscribers go into Handlers and are called from
		/// TriggerCollectionChanged_CollectionChanged_Private rather than by the base class.
		/// </summary>
		public event CollectionChangedEventHandler CollectionChanged
		{
			add { Handlers.Add(value); }
			remove { Handlers.Remove(value); }
		}
		internal void TriggerCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			TriggerCollectionChanged_CollectionChanged_Private(sender, e);
		}
		#endregion

		#region internal and private member variables

		internal bool IsInBatchAddMode;
		internal int Prev_Count;
		internal INotifyCollectionChanged TriggerCollectionChanged;
		[NonSerialized]
		internal uint m_updateType;
		/// <summary>
		/// list of handlers
		/// </summary>
		internal List<CollectionChangedEventHandler> Handlers = new List<CollectionChangedEventHandler>();
		/// <summary>
		/// Object that handle the representation of its members
		/// Reference in this property is a weak reference
		/// </summary>
		internal WeakReference Owner = new WeakReference(null);

		#endregion

		#region public methods

		/// <summary>
		/// Adds elements of the specified collection to the end of the list. 
		/// Elements that are null are skipped and reported as a warning.
		/// </summary>
		/// <param name="collection">
		/// The collection whose elements should be added 
		/// to the end of the list. 
		/// The collection itself cannot be null, 
		/// but it can contain elements that are null.
		/// </param>
		public void AddRange(IList<T> collection)
		{
			if (collection == null)
			{
				return;
			}
			int count = collection.Count;
			if (count < 1)
			{
				return;
			}
			// Unsubscribes while adding so Handlers get one Add notification for the whole batch
			// instead of one per element.
			TriggerCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(TriggerCollectionChanged_CollectionChanged);
			// Only the first null index is reported; later nulls are skipped without a message.
			int FirstIndex_Of_NullArgument = -1;
			for (int i = 0; i < count; i++)
			{
				if (collection[i] != null)
				{
					base.Add(collection[i]);
				}
				else if (FirstIndex_Of_NullArgument < 0)
				{
					FirstIndex_Of_NullArgument = i;
				}
			}
			TriggerCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(TriggerCollectionChanged_CollectionChanged);
			// The event carries the whole input list, nulls included, even though the nulls were
			// not added.
			TriggerCollectionChanged_CollectionChanged_Private(
				this,
				new NotifyCollectionChangedEventArgs(
					NotifyCollectionChangedAction.Add,
					collection as IList
				   )
			   );
			if (0 <= FirstIndex_Of_NullArgument)
			{
				// The warning goes to the chart that owns the owner node, or to the owner itself
				// when that is a chart; with no live owner it is dropped.
				ChartNode node = Owner.Target as ChartNode;
				LightningChart chart = null;
				if (node != null)
				{
					chart = node.m_chart;
				}
				if (chart == null)
				{
					chart = Owner != null ? Owner.Target as LightningChart : null;
				}
				if (chart != null)
				{
					chart.HandleChartMessage(
						MessageSeverity.Warning,
						MessageType.InvalidPropertySetting,
						this,
						string.Format(
							"Element at index {0} is null.",
							FirstIndex_Of_NullArgument
						   ),
						"",
						false,
						null
					   );
				}
			}
		}

		/// <summary>
		/// Removes specified range from node collection and notifies the handlers
		/// </summary>
		/// <param name="startIndex">First index to remove.</param>
		/// <param name="stopIndex">Last index to remove.</param>
		public void RemoveRange(int startIndex, int stopIndex)
		{
			// The bounds may come in either order and are clamped to the list; e.g. (7, 2) on 5
			// items removes indices 2..4, three items.
			if (startIndex > stopIndex)
			{
				int tmp = startIndex;
				startIndex = stopIndex;
				stopIndex = tmp;
			}
			if (startIndex < 0)
			{
				startIndex = 0;
			}
			if (stopIndex > (this.Count - 1))
			{
				stopIndex = this.Count - 1;
			}
			int count = (stopIndex - startIndex + 1);
			if (count < 1)
			{
				return;
			}
			Freezable[] toRemove = new Freezable[count];
			TriggerCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(TriggerCollectionChanged_CollectionChanged);
			for (int i = 0; i < count; i++)
			{
				// Removing at the same index each time shifts the next item into place, so the
				// range is taken front to back.
				toRemove[i] = this[startIndex];
				base.RemoveAt(startIndex);
			}
			TriggerCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(TriggerCollectionChanged_CollectionChanged);
			TriggerCollectionChanged_CollectionChanged_Private(
				this,
				new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, toRemove)
			   );
		}

		/// <summary>
		/// Removes specified number of items from the beginning of the node collection.
		/// </summary>
		/// <param name="count">
		/// Number of elements to remove from the beginning of the collection.
		/// </param>
		public void RemoveFromBeginning(int count)
		{
			// Zero passes this check and still fires an empty Remove notification.
			if (count < 0)
			{
				return;
			}
			// Removing everything goes through Clear, so listeners get a Reset instead of a
			// Remove.
			if (count >= this.Count)
			{
				this.Clear();
				return;
			}
			T[] toRemove = new T[count];
			TriggerCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(TriggerCollectionChanged_CollectionChanged);
			for (int i = 0; i < count; i++)
			{
				toRemove[i] = this[0];
				base.RemoveAt(0);
			}
			TriggerCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(TriggerCollectionChanged_CollectionChanged);
			TriggerCollectionChanged_CollectionChanged_Private(
				this,
				new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, toRemove)
			   );
		}

		/// <summary>
		/// This function is convert ChildObjectCollection to standart list of T 
		/// </summary>
		/// <returns></returns>
		public List<T> ToList()
		{
			return new List<T>(this);
		}

		/// <summary>
		/// Used in producing smoother batch updates w/different sets of
		/// properties in the ChildNodeCollection
		/// </summary>
		/// <param name="action">function to proceed inside</param>
		public void ApplyDelegate(Action<IList<T>> action)
		{
			// The flag is not reset if the action throws, and the redraw is then skipped.
			IsInBatchAddMode = true;
			action(this);
			IsInBatchAddMode = false;
			NotifyChartNode(0);
		}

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
			Clear();
		}
		#endregion

		#region private methods

		internal void TriggerCollectionChanged_CollectionChanged_Private(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (var handler in Handlers)
			{
				handler(sender, e);
			}
			// Prev_Count tracks the count seen by the last notification dispatch.
			Prev_Count = this.Count;
		}

		/// <summary>
		/// Does chart redraw if owner exists and it's either ChartNode or LightningChart.
		/// </summary>
		/// <param name="flags">
		/// Flag used for determining what is changed.
		/// </param>
		internal virtual void NotifyChartNode(uint flags = 0)
		{
			// Owner is weak, so a collected owner gets no redraw request.
			if (Owner.IsAlive)
			{
				if (Owner.Target is ChartNode)
				{
					((ChartNode)Owner.Target).InvalidateChart(flags, null);
				}
				else if (Owner.Target is LightningChart)
				{
					((LightningChart)Owner.Target).InvalidateWithRefreshCount(flags);
				}
			}
		}

		internal virtual void HookCollectionChangedHandler()
		{
			Handlers.Add(new CollectionChangedEventHandler(OnCollectionChanged));
		}
		internal virtual void UnHookCollectionChangedHandler()
		{
			// A new delegate for the same instance method compares equal, so this removes the
			// handler added by HookCollectionChangedHandler.
			Handlers.Remove(new CollectionChangedEventHandler(OnCollectionChanged));
		}

		internal virtual void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ChartNode axisNodeOwner = this.Owner.Target as ChartNode;
			// A ChartNode owner takes priority; the chart path is used only when the owner is not
			// a node.
			LightningChart chartOwner = (axisNodeOwner != null ? null : this.Owner.Target as LightningChart);
			switch (e.Action)
			{
			case NotifyCollectionChangedAction.Add:
			case NotifyCollectionChangedAction.Replace:
				if (axisNodeOwner != null)
				{
					SetSubNodeOwners(e.NewItems, axisNodeOwner);
				}
				else if (chartOwner != null)
				{
					SetSubNodeOwners(e.NewItems, chartOwner);
				}
				break;

			case NotifyCollectionChangedAction.Remove:
			case NotifyCollectionChangedAction.Move:
			case NotifyCollectionChangedAction.Reset:
				break;

			default:
				// Every NotifyCollectionChangedAction value is listed above, so this is reached
				// only for an out-of-range value.
				throw new System.NotSupportedException();
			}
			// A frozen owner node gets no redraw request, while a chart owner is always asked to
			// redraw.
			if (axisNodeOwner != null
				&& !axisNodeOwner.IsDisposed)
			{
				axisNodeOwner.InvalidateChart(
					m_updateType,
					null
				   );
			}
			else if (chartOwner != null)
			{
				chartOwner.InvalidateWithRefreshCount(0u);
			}
		}

		internal void CopyItemsFromPreviousCount(ChildObjectCollection<T> array, int count)
		{
			for (int i = 0; i < count; i++)
			{
				// Assumes the target already holds at least count items; the indexer does not add.
				array[i] = this[i];
			}
		}

		internal int ChildObjectCollectionCount
		{
			get
			{
				return Count;
			}
		}

		/// <summary>
		/// This function is used for setting up Owner for all childs. 
		/// Child must be inherited of ChartNode class
		/// </summary>
		/// <param name="items"></param>
		/// <param name="owner"></param>
		protected static void SetSubNodeOwners(IList items, ChartNode owner)
		{
			// Only the first item's type is checked; a list mixing other types would fail the cast
			// inside the loop. An empty list throws on items[0].
			if (items == null
			 || !(items[0] is ChartNode))
			{
				return;
			}
			foreach (ChartNode item in items)
			{
				// Frozen items or owners keep their current owner.
				if (item != null
					&& item.m_owner != owner     // Don't define anything again
					&& !item.IsDisposed   // nothing changes
					&& !owner.IsDisposed) // nothing changes
				{
					item.SetSubNodeOwners(owner);
				}
			}
		}

		/// <summary>
		/// This function is used for setting up Owner for all childs. 
		/// </summary>
		/// <param name="items"></param>
		/// <param name="owner"></param>
		protected static void SetSubNodeOwners(IList items, LightningChart owner)
		{
			foreach (object obj in items)
			{
				ChartNode item = obj as ChartNode;
				if (item != null
					&& item.m_owner != owner     // Don't define anything again
					&& !item.IsDisposed)  // nothing changes
				{
					item.SetSubNodeOwners(owner);
				}
			}
		}
		#endregion
	} //ChildObjectCollection
} //ElvaRo.WPF.ChartingMVVM
/// <summary>
/// Plain copy of one intensity sample; the guaranteed source stores its value as Intensity.
/// </summary>
internal class IntensityPointCopy
{
    internal double X;
    internal double Y;
    internal double Value;
    internal IntensityPointCopy(double x, double y, double val)
    {
        X = x;
        Y = y;
        Value = val;
    }
	internal IntensityPointCopy(IntensityPoint ip)
	{
		X = ip.X;
		Y = ip.Y;
		Value = ip.Value;
	}
}

internal class PolarColorGridPoint
{
	internal PolarColorGridSector sector;
	internal int polarNodeIndex_X;
	internal int polarNodeIndex_Y;
	internal IntensityPointCopy firstPoint;
	internal IntensityPointCopy secondPoint;
	internal bool IsVisible;
}
internal class PolarColorGridSector
{
    internal double X;
    internal double Y;
}
