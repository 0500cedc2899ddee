using RD1=ElvaRo.RenderingDefinitions;
using C1=ElvaRo.WPF.Charting;
using VwT=ElvaRo.WPF.Charting.Views;
using IL=System.Runtime.Serialization;
using TD1=ElvaRo.WPF.Charting.TypeConverters;
using System;
using System.Windows;

using SWF = System.Windows.Forms;
namespace ElvaRo.WPF.Charting.Views
{
	/// <summary>
	/// One legend entry: the series, slice or sector it stands for, plus its hit boxes in container
	/// coordinates.
	/// </summary>
	[Serializable()]
	public class LegendBoxObject : IDisposable
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rcGraphixSymbol;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rcLayout;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rect_LegendBoxSample;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rect_LegendBoxSampleBorder;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rectLegendCheckBox = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rectLegendBoxTitleText = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;

		[NonSerialized]
		internal object m_obj;

		/// <summary>
		/// Set during layout; not serialized, so an entry must be laid out again before hit tests
		/// match.
		/// </summary>
		[NonSerialized]
		internal RD1::RectangleRD m_rectObjectBox = RD1::RectangleRD.Empty;

		/// <summary>
		/// Title box rect in cotainer coordinates
		/// </summary>
		[NonSerialized]
		internal RD1::RectangleRD m_rectTitleBox = RD1::RectangleRD.Empty;

		internal LegendBoxObject(object obj)
		{
			m_obj = obj;
		}
		[IL::OnDeserialized()]
		protected void OnDeserialized(IL::StreamingContext context)
		{
			// Clears the boxes after deserialization so stale positions are never hit-tested
			// before the next layout.
			m_rectObjectBox = RD1::RectangleRD.Empty;
			m_rectTitleBox = RD1::RectangleRD.Empty;
		}
		
		#region IDisposable Pattern Members
		/// <summary>
		/// Dispose code.
		/// </summary>
		/// <param name="disposing">True if Dispose()-method was called, false if destructor was called.</param>
		protected virtual void Dispose(bool disposing)
		{
            // Only drops the reference; the referenced object is not disposed here, as this entry
            // does not own it.
            m_obj = null;
		}
		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			System.GC.SuppressFinalize(this); 
			Dispose(true);
		}
		#endregion
		
		#region Mouse handling
		// The legend entry hit tests the views call.
		private static bool IsInside(RD1::RectangleRD rect, int x, int y)
		{
			return rect != RD1::RectangleRD.Empty && x >= rect.X && x <= rect.Right && y >= rect.Y && y <= rect.Bottom;
		}

		/// <summary>
		/// Button down on the entry's check box or title: the entry is remembered as pressed, so the
		/// release on the same entry toggles it.
		/// </summary>
		internal bool HandleButtonDownOrClickCheckBoxAndTitle(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase view)
		{
			if (!IsInside(m_rectLegendCheckBox, xMouse, yMouse) && !IsInside(m_rectLegendBoxTitleText, xMouse, yMouse))
				return false;
			parElement.m_objMouseDown = m_obj;
			return true;
		}

		/// <summary>
		/// Button down on the entry's title text, when the box shows no check boxes.
		/// </summary>
		internal bool HandleButtonDownOrClickTitleText(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase view)
		{
			if (!IsInside(m_rectLegendBoxTitleText, xMouse, yMouse))
				return false;
			parElement.m_objMouseDown = m_obj;
			return true;
		}

		/// <summary>
		/// Release on the entry that was pressed: marks its visibility as changed; the view toggles it.
		/// </summary>
		internal bool HandleButtonUpCheckBoxAndTitle(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase view)
		{
			if (!IsInside(m_rectLegendCheckBox, xMouse, yMouse) && !IsInside(m_rectLegendBoxTitleText, xMouse, yMouse))
				return false;
			if (parElement.m_objMouseDown == m_obj)
				parElement.m_seriesVisibleStateChanged = m_obj;
			parElement.m_objMouseDown = null;
			parElement.m_bNeedRedraw = true;
			return true;
		}

		/// <summary>
		/// Release on the title text of the entry that was pressed: marks its title as clicked.
		/// </summary>
		internal bool HandleButtonUpTitle(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase view)
		{
			if (!IsInside(m_rectLegendBoxTitleText, xMouse, yMouse))
				return false;
			if (parElement.m_objMouseDown == m_obj)
				parElement.m_seriesTitleMouseStateChanged = m_obj;
			parElement.m_objMouseDown = null;
			return true;
		}

		/// <summary>
		/// Pointer moved over the entry's title text: the entry becomes the one under the pointer.
		/// </summary>
		internal bool HandlePositionMoveTitle(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase view)
		{
			// The owner's title-hover flag follows the pointer: the views compare it before and after this call to raise
			// their series title mouse-over events.
			bool inside = IsInside(m_rectLegendBoxTitleText, xMouse, yMouse);
			UserInteractiveObject owner = m_obj as UserInteractiveObject;
			if (owner != null)
				owner.m_bMoveOverTitle = inside;
			if (!inside)
				return false;
			parElement.m_obj = m_obj;
			parElement.m_seriesTitleMouseStateChanged = m_obj;
			return true;
		}
		#endregion
	}
}
