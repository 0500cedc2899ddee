/*
 * Chart node that tracks one active child item and passes device updates down to it. Setting
 * ActiveItem turns off the hot spot of the previous item and turns it on for the new one.
 * Assigning the same item again does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using ElvaRo.WinForms.Charting.Collections;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Class UserInteractiveObject.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	public class UserInteractiveObjectInt : ChartNode
	{
		#region Fields (2)

		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag = null;

		object m_oItem = null;

		#endregion

		#region Constructors and Destructors (2)

		internal UserInteractiveObjectInt()
		{
		}

		internal UserInteractiveObjectInt(IChartNode owner)
			:
			base(owner)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// On the disposing path the setter runs, so the previous item loses its hot spot
				// before the reference is dropped.
				ActiveItem = null;
			}
			m_oItem = null;
			Tag = null;

			base.Dispose(disposing);
		}

		#endregion

		#region Methods (1)

		internal virtual bool ONUpdateUserInteractiveDevice()
		{
			// base
			if (ActiveItem is UserInteractiveObjectInt)
			{
				return (ActiveItem as UserInteractiveObjectInt).ONUpdateUserInteractiveDevice();
			}
			return false;

		}

		#endregion

		internal object ActiveItem
		{
			get
			{
				return m_oItem;
			}
			set
			{
				// Leaving early avoids turning the hot spot off and back on for the same item.
				if (value == m_oItem)
				{
					return;
				}

				// release
				if (m_oItem is IHighlightingItemInt)
				{
					(ActiveItem as IHighlightingItemInt).SetHotSpot(false);
				}

				// The old item is released before the new one is stored, so at most one item per
				// node holds the hot spot through this setter.
				m_oItem = value;

				// set
				if (m_oItem is IHighlightingItemInt)
				{
					(ActiveItem as IHighlightingItemInt).SetHotSpot(true);
				}
			}
		}
	}
}
