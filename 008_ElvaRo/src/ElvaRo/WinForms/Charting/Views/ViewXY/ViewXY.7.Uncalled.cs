// Uncalled members of ViewXY.7.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// nothing in any part calls HandleYAxesUserInteraction (by name or by a nih** declaration-order name) and it runs on names declared nowhere (naton, AxisY.navcg). ActivateBandInteraction is back in
// ViewXY.7.cs: ViewXY.6 calls it as HandleAnySeriesHitInXYView (= 016 HandleBandResize).
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	public partial class ViewXY : View2D
    {
		/// <summary>
		/// Returns true when some Y axis is active or a dragged series can be dropped on one, and
		/// returns false at once without natiy.
		/// </summary>
		private bool HandleYAxesUserInteraction(UserInteractiveDeviceEventArgs deviceState, UserInteractiveDeviceEventType eventType, bool tracking)
		{
			if (m_Chart == null)
			{
				return false;
			}
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			if (m_listYAxes != null)
			{
				foreach (AxisY listYAxis in m_listYAxes)
				{
					// An axis is skipped only when it is naton and idle.
					if (naton != (object)listYAxis || listYAxis.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
					{
						listYAxis.ProcessUserInteraction(deviceState, eventType, gtaws.apoit, true, tracking, false);
						if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is SeriesBaseXY)
						{
							SeriesBaseXY seriesBaseXY = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as SeriesBaseXY;
							if (seriesBaseXY.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
							{
								if (listYAxis.m_bAllowSeriesDragDrop && listYAxis.navcg == Axes.AxisXYBase.OverlapState.RectLine && listYAxis != seriesBaseXY.natkq)
								{
									flag2 = true;
								}
								else
								{
									flag3 = true;
								}
							}
						}
						if (listYAxis.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
						{
							// With several active axes, the last one in the list ends up in
							// natom.asmbq.
							m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = listYAxis;
							flag = true;
							if (listYAxis.nauxu != 0 || listYAxis.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
							{
								if (m_map != null)
								{
									m_map.naupz = true;
								}
							}
						}
					}
				}
			}
			// One axis that accepts the dragged series is enough for the hand cursor, even if
			// others refuse it.
			if (flag2)
			{
				SetChartCursor(MouseCursors.Hand);
				flag = true;
			}
			else if (flag3)
			{
				Double2 lmtfd = m_Chart.lmtfd;
				int num = (int)lmtfd.X;
				int num2 = (int)lmtfd.Y;
				if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is ConstantLine)
				{
					if (m_Chart.IsPositionOver(num, num2))
					{
						SetChartCursor(MouseCursors.HSplit);
					}
				}
				else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is Band)
				{
					if (m_Chart.IsPositionOver(num, num2))
					{
						(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as Band).SetProperCursor();
					}
				}
				else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is UserInteractiveObject)
				{
					UserInteractiveObject userInteractiveObject = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
					// The No cursor is set only during a drag and only when it is not already
					// shown; a series gets it only if its dragging is disabled.
					if (userInteractiveObject.m_eInteraction == UserInteractiveObject.InteractionState.Drag && m_Chart.Cursor != MouseCursors.No)
					{
						if (userInteractiveObject is SeriesBaseXY)
						{
							if ((userInteractiveObject as SeriesBaseXY).m_bDisableDragging)
							{
								SetChartCursor(MouseCursors.No);
							}
						}
						else
						{
							SetChartCursor(MouseCursors.No);
						}
					}
				}
			}
			return flag;
		}

    }
}
