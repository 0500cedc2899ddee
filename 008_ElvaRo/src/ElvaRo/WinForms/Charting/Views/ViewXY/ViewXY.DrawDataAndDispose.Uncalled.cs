// ViewXY.DrawDataAndDispose: members that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY.DrawDataAndDispose.cs
// (nothing calls them by their names or by the nih** names that 008's callers use for ViewXY's methods in declaration order; they read members declared nowhere). Kept out of the build; the README lists this file.
// FreeDrawDataSegmentationAxisX/Y stand in ViewXY.DrawDataAndDispose.cs again with 016 ViewXY.DrawDataAndSegments.cs FreeSeriesDrawDataOfAxisY/X bodies (the zoom apply step calls them); these are their first-commit bodies.
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
public partial class ViewXY : View2D
{
		internal void ClearAllTriggeringData()
		{
			if (m_listXAxes != null)
			{
				foreach (AxisX axisX in m_listXAxes)
				{
					if (axisX.m_triggering != null)
					{
						// Buffers go back to the shared pool and the references are cleared, so no
						// axis keeps using a returned buffer.
						RenderingVariables.ReleaseBuffer(axisX.m_triggering.m_arrTriggeringValues);
						RenderingVariables.ReleaseBuffer(axisX.m_triggering.m_arrIntTriggeringValuesForLabels);
						axisX.m_triggering.m_arrTriggeringValues = null;
						axisX.m_triggering.m_arrIntTriggeringValuesForLabels = null;
					}
				}
			}
		}

		private void FreeDrawDataSegmentationAxisX(AxisY dataSegmentationAxis)
		{
			IList<SeriesBaseXY> seriesInSegment = GetSeriesOfAxisY(dataSegmentationAxis);
			foreach (SeriesBaseXY series in seriesInSegment)
			{
				series.FreeDrawData(false);
			}

			if (Utils.ChartEngineActive(m_engine))
			{
				m_engine.NeedsClearAxisAreas = true;
			}

			// Update auto label locations after chart changes
			if (m_autoLabelLocator != null)
				m_autoLabelLocator.m_bRecalculate = true;
		}

		private void FreeDrawDataSegmentationAxisY(AxisX axis, bool bExceptRealtimeShiftables)
		{
			IList<SeriesBaseXY> seriesInSegment = GetSeriesOfAxisX(axis);
			foreach (SeriesBaseXY series in seriesInSegment)
			{
				// When asked, real-time shiftable series keep their draw data, and all other
				// series on the axis are freed.
				if (!(series is IRealtimeShiftable && bExceptRealtimeShiftables))
				{
					series.FreeDrawData(false);
				}
			}

			if (Utils.ChartEngineActive(m_engine))
			{
				m_engine.NeedsClearAxisAreas = true;
			}

			// Update auto label locations after chart changes
			if (m_autoLabelLocator != null)
				m_autoLabelLocator.m_bRecalculate = true;
		}
// GetSegmentBoundsFromDrawData overrides View2D's empty virtual, which nothing calls; SeriesBaseXY.UpdateLastMinMaxIndexes is declared in no part.
		internal override void GetSegmentBoundsFromDrawData()
		{
			base.GetSegmentBoundsFromDrawData();

			foreach (var series in GetAll2DSeries())
			{
				series.UpdateLastMinMaxIndexes();
			}
		}

// --- moved members end ---
}
}
