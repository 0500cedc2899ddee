using System;

namespace ElvaRo.WPF.Charting
{	
	#region UserInteractiveObjectInt(internal)

	/// <summary>
	/// Object which user has interacted with the mouse.
	/// </summary>
	[Serializable]
	public class UserInteractiveObjectInt : ChartNode
	{
		private object m_oItem;
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[System.ComponentModel.Description("Tag. Freely assignable object.")]
		public object Tag;

		internal object Item
		{
			get { return m_oItem; }
			// When the item changes, the old item's highlight is switched off before the new one's
			// is switched on, so at most one item held here stays highlighted. Assigning the same
			// reference again does nothing.
			set
			{
				if (value == m_oItem) return;
				if (m_oItem is IHighlightingItemInt)
					(Item as IHighlightingItemInt).SetHover(false);
				m_oItem = value;
				if (m_oItem is IHighlightingItemInt)
					(Item as IHighlightingItemInt).SetHover(true);
			}
		}

		/// <summary>
		/// Determines whether the mouse event is handled or not.
		/// </summary>
		internal bool m_bMouseEventHandled = true;

		#region Life cycle

		/// <summary>
		/// Constructs a new UserInteractiveObjectInt instance.
		/// </summary>
		public UserInteractiveObjectInt()
		{	
		}

		internal UserInteractiveObjectInt(IChartNode owner)
			: base(owner)
		{	
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{	
				// Setting the property, rather than the field, clears the highlight on the current
				// item. This happens only when disposing is true.
				Item = null;
			}
			m_oItem = null;
			Tag = null;
			base.Dispose(disposing);
		}

		#endregion Life cycle


		/// <summary>
		/// Raises the item's user interactive device events. Forwards to the hovered item when it is itself a
		/// wrapper; false when nothing handles it (ViewBase calls it, UserInteractiveObject and DraggableObject
		/// override it).
		/// </summary>
		internal virtual bool InvokeEvent()
		{
			if (Item is UserInteractiveObjectInt)
				return (Item as UserInteractiveObjectInt).InvokeEvent();
			return false;
		}

		internal virtual bool Pickable()
		{
			// Pickable delegates to the nested item when that item is itself a
			// UserInteractiveObjectInt. Any other item, or null, gives false.
			return ( ( Item is UserInteractiveObjectInt ) && ( Item as UserInteractiveObjectInt ).Pickable() );
		}
	}

	#endregion
}
