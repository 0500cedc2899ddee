// Uncalled members of ViewXY.7.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// nothing in any part calls ActivateBandInteraction or HandleYAxesUserInteraction (by name or by a nih** declaration-order name), and both run on names declared nowhere (naton, Band.nauab, SeriesBaseXY.natjq, AxisY.navcg).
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
		/// The band takes over natom.asmbq only if nothing is active, the band is resizing or nauab
		/// is set. The series it replaces is added to dragReceivers first, so it is set idle below.
		/// </summary>
		private void ActivateBandInteraction(List<SeriesBaseXY> dragReceivers, Band band, SeriesBaseXY dataPoinSel, UserInteractiveObject.InteractionState seriesSelState)
		{
			if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null || band.m_eInteraction == UserInteractiveObject.InteractionState.Resize || band.nauab)
			{
				if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem != band && m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is SeriesBaseXY && !dragReceivers.Contains(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as SeriesBaseXY))
				{
					dragReceivers.Add(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as SeriesBaseXY);
				}
				m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = band;
			}
			// Every receiver except naton goes idle, and any bands among them have nauab cleared.
			foreach (SeriesBaseXY item in dragReceivers)
			{
				if ((object)item != naton)
				{
					SetInteractiveObjectToIdle(item);
					if (item is Band)
					{
						(item as Band).nauab = false;
					}
				}
			}
			// dataPoinSel goes idle unless it is the band or naton; if its natjq is still not Idle
			// afterwards, it takes seriesSelState.
			if ((object)dataPoinSel != band && (object)dataPoinSel != naton)
			{
				SetInteractiveObjectToIdle(dataPoinSel);
				if (dataPoinSel.natjq != UserInteractiveObject.InteractionState.Idle)
				{
					dataPoinSel.natjq = seriesSelState;
				}
			}
		}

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
