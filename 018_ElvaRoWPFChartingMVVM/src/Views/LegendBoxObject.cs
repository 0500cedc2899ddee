using RD1=ElvaRo.RenderingDefinitions;
using C1=ElvaRo.WPF.ChartingMVVM;
using VwT=ElvaRo.WPF.ChartingMVVM.Views;
using IL=System.Runtime.Serialization;
using TD1=ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.Windows;

using SWF = System.Windows.Forms;
namespace ElvaRo.WPF.ChartingMVVM.Views
{
	/// <summary>
	/// One legend entry: the series, slice or sector it stands for, plus its hit boxes in container
	/// coordinates.
	/// </summary>
	[Serializable()]
	public class LegendBoxObject : IDisposable
	{
		internal RD1::RectangleRD m_rectLegendBoxTitleText = RD1::RectangleRD.Empty;
		internal RD1::RectangleRD m_rectLegendCheckBox = RD1::RectangleRD.Empty;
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

		#region Legend mouse handling
		// The chart fills m_rectLegendCheckBox/m_rectLegendBoxTitleText when it draws the entry; the legend box's mtxgb
		// (visibility changed) and mtxgc (title state changed) tell the views what the event did.
		private static bool IsInside(RD1::RectangleRD rect, int x, int y)
		{
			return rect != RD1::RectangleRD.Empty && x >= rect.X && x <= rect.Right && y >= rect.Y && y <= rect.Bottom;
		}

		/// <summary> Pointer moved: the owner's title-hover flag follows the title text box. </summary>
		internal bool IsOverOnMove(int x, int y, LegendBoxBase legendBox, ViewBase view)
		{
			bool inside = IsInside(m_rectLegendBoxTitleText, x, y);
			C1.UserInteractiveObject owner = m_obj as C1.UserInteractiveObject;
			if (owner != null)
				owner.m_bMoveOverTitle = inside;
			if (!inside)
				return false;
			legendBox.m_obj = m_obj;
			legendBox.mtxgc = m_obj;
			return true;
		}

		/// <summary> Button down on the check box or title: the entry is remembered as pressed. </summary>
		internal bool HandleDeviceButtonClickedOnLegendBox(int x, int y, LegendBoxBase legendBox, ViewBase view)
		{
			if (!IsInside(m_rectLegendCheckBox, x, y) && !IsInside(m_rectLegendBoxTitleText, x, y))
				return false;
			legendBox.m_objMouseDown = m_obj;
			return true;
		}

		/// <summary> Button down on the title text, when the box shows no check boxes. </summary>
		internal bool HandleDeviceButtonClickedOnLegendBoxNoCheckBox(int x, int y, LegendBoxBase legendBox, ViewBase view)
		{
			if (!IsInside(m_rectLegendBoxTitleText, x, y))
				return false;
			legendBox.m_objMouseDown = m_obj;
			return true;
		}

		/// <summary> Release on the pressed entry's check box or title: its visibility is to toggle. </summary>
		internal bool HandleDeviceButtonUpOnLegendBox(int x, int y, LegendBoxBase legendBox, ViewBase view)
		{
			if (!IsInside(m_rectLegendCheckBox, x, y) && !IsInside(m_rectLegendBoxTitleText, x, y))
				return false;
			// Set only for the entry that was pressed; cleared otherwise (the polar view tests it without clearing first).
			legendBox.mtxgb = (legendBox.m_objMouseDown == m_obj) ? m_obj : null;
			legendBox.m_objMouseDown = null;
			legendBox.m_bNeedRedraw = true;
			return true;
		}

		/// <summary> Release on the pressed entry's title text: its title is marked as clicked. </summary>
		internal bool HandleDeviceButtonUpOnLegendBoxNoCheckboxes(int x, int y, LegendBoxBase legendBox, ViewBase view)
		{
			if (!IsInside(m_rectLegendBoxTitleText, x, y))
				return false;
			legendBox.mtxgc = (legendBox.m_objMouseDown == m_obj) ? m_obj : null;
			legendBox.m_objMouseDown = null;
			return true;
		}
		#endregion
		
	}
}
