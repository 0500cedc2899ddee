/*
 * Handles a pointer button press on the XY view by hit-testing interactive objects in a fixed
 * priority order and returning true as soon as one of them takes the press. The order runs from
 * chart title, scroll bars, legend boxes and front annotations, through titles, axes and series
 * event markers, to axes and series, and ends with cursors and annotations placed behind
 * everything. If nothing takes the press, the zoom/pan options, the pressed buttons and the
 * modifier keys decide whether a zoom or pan starts. The zoom or pan mode is recorded in ujtvj.
 * rovmy stores the press position on nvjeq and passes it to every axis, and rovmz copies each axis
 * range into its start fields.
 */
using ElvaRo.WinForms.Charting.Zooming;
using System;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Returns true when some object or a zoom/pan start consumed the press, and false
		/// otherwise. Within most groups the list is walked from last to first, so later entries
		/// win over earlier ones at the same spot.
		/// </summary>
		protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// Without nvjeq there is nothing to hit-test, so the method returns before even the
			// base View2D handling runs.
			if (nvjeq == null)
			{
				return false;
			}

			// Handle all that View2D does.
			base.DeviceButtonDown(eventArguments, eventType, chart);

			// Computed once and passed unchanged to every handler below.
			bool bOutsideGraph = (m_bUserInteractiveDeviceIsOverGraph == false);

			//reset pan button switcher
			nvjmf = false;
			nvjln.cglkz = false;

            //chart title
            if (nvjeq.m_title != null && nvjeq.m_title.m_bVisible &&
                nvjeq.m_title.m_bUserInteraction &&
                HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, nvjeq.m_title))
            {
                return true;
            }

            // 0. Scroll bars
            bool handleHScrollBar = HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bOutsideGraph);
			// Both scroll-bar handlers are called before either result is checked, so horizontal
			// and vertical bars each see the press.
			bool handleVScrollBar = HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bOutsideGraph);
			if (handleHScrollBar || handleVScrollBar)
			{
				return true;
			}

			// Mouse position.
			Double2 mousePosition = nvjeq.oapef;
			// Truncated toward zero for the integer bounds tests below, e.g. 10.7 becomes 10.
			int nMouseX = (int)mousePosition.X;
			int nMouseY = (int)mousePosition.Y;


			// 1. Legend Boxes.
            int nNumberOfLegendboxes, nAnnotationCount, nCountOfSeries, nSeriesIdx, nYAxisCount, nYAxisIdx, nXAxisCount,
                nXAxisIdx, nNumOfCursors, nCursorIdx, nNumOfChartEventMarkers, nEventMarkerIdx;
            IList<SeriesBaseXY> seriesInThisGraph;
            Band band;
            SeriesBaseXY seriesBaseXY = null;
			bool anyHijacked;
			LegendBoxXY legendBox;
            IList<SeriesBaseXY> allSeries2;
			if ((m_listLegendBoxes != null) && (0 < m_listLegendBoxes.Count))
			{
				// The same counter is reused later for annotation indices.
				for (nNumberOfLegendboxes = m_listLegendBoxes.Count - 1; 0 <= nNumberOfLegendboxes; nNumberOfLegendboxes--)
				{
					// Null entries, hidden boxes and boxes with user interaction off are skipped
					// entirely.
					legendBox = m_listLegendBoxes[nNumberOfLegendboxes];
					if ((legendBox != null) && legendBox.m_bVisible &&
						legendBox.m_bUserInteraction)
					{
						// Check if legend box item was clicked.
						if ((nMouseX >= legendBox.nvjhs.X) &&
								(nMouseX <= (legendBox.nvjhs.Right)) &&
								(nMouseY >= legendBox.nvjhs.Y) &&
								(nMouseY <= (legendBox.nvjhs.Bottom)))
						{
							// Mouse cursor is on top of legend box. Check individual items.
							// -------------------------------------------------------------
							allSeries2 = GetAll2DSeries();
							// Reset.
							legendBox.nvjhw = null;
							// Both fields are cleared before the items are tested, so a stale
							// value from an earlier press cannot survive a press inside the box.
							legendBox.nvjhx = null;
							//series has checkboxes
							if (legendBox.m_bShowCheckboxes)
								foreach (SeriesBaseXY seriesBaseXY2 in allSeries2)
								{
									// The cast requires every series from GetAll2DSeries to derive
									// from LegendBoxObject. The enluq check is used with
									// checkboxes and enlur without them.
									if (((LegendBoxObject)seriesBaseXY2).enluq(nMouseX, nMouseY, legendBox, this))
									{
										return true;
									}
								}
							else//series doesn't have checkboxes
								foreach (SeriesBaseXY seriesBaseXY2 in allSeries2)
								{
									if (((LegendBoxObject)seriesBaseXY2).enlur(nMouseX, nMouseY, legendBox, this))
									{
										return true;
									}
								}
						}
						//handle scroll bars
						if (HandleDeviceButtonDownOnLegendBoxScrollBars(legendBox, eventArguments, eventType, bOutsideGraph))
						{
							return true;
						}
						if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, legendBox))
						{
							return true;
						}
					}
				}
			}

			// 2. Annotations - those that are not rendered behind the axes.
			// -------------------------------------------------------------
			nAnnotationCount = nvjeq.oapjb.Count;
			// While ujtvj equals rqlxg.alfdn, the value set when zooming starts, no annotation
			// pass runs at all.
			if ((ujtvj != rqlxg.alfdn) && (0 < nAnnotationCount))
			{
				for (nNumberOfLegendboxes = (nAnnotationCount - 1); 0 <= nNumberOfLegendboxes; nNumberOfLegendboxes--)
				{
					AnnotationXY annotation = nvjeq.oapjb[nNumberOfLegendboxes];
					// This pass takes only annotations with both m_bBehind and m_bRenderBehindAxes
					// false. The two later passes take exactly one flag set and both flags set, so
					// each visible annotation is tested in only one pass.
					if (annotation.m_bVisible && (annotation.m_bBehind == false) &&
						(annotation.m_bRenderBehindAxes == false))
					{
						if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, annotation))
						{
							return true;
						}
					}
				}
			}


			// The fppvy of each entry in nvjjn, nvjlo and nvjlr is passed to the handler after an
			// "as TitleBase" conversion.
			nCountOfSeries = nvjjn.Count;
			if (0 < nCountOfSeries)
			{
				for (nSeriesIdx = nCountOfSeries - 1; 0 <= nSeriesIdx; nSeriesIdx--)
				{
					if (nvjjn[nSeriesIdx].fppvy != null)
					{
						TitleBase theTitle = (nvjjn[nSeriesIdx].fppvy as TitleBase);
						if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, theTitle))
						{
							return true;
						}
					}
				}
			}
			nYAxisCount = nvjlo.Count;
			if (0 < nYAxisCount)
			{
				for (nYAxisIdx = nYAxisCount - 1; 0 <= nYAxisIdx; nYAxisIdx--)
				{
					if (nvjlo[nYAxisIdx].fppvy != null)
					{
						TitleBase theTitle = (nvjlo[nYAxisIdx].fppvy as TitleBase);
						if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, theTitle))
						{
							return true;
						}
					}
				}
			}
			nXAxisCount = nvjlr.Count;
			if (0 < nXAxisCount)
			{
				for (nXAxisIdx = nXAxisCount - 1; 0 <= nXAxisIdx; nXAxisIdx--)
				{
					if (nvjlr[nXAxisIdx].fppvy != null)
					{
						TitleBase theTitle = (nvjlr[nXAxisIdx].fppvy as TitleBase);
						if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, theTitle))
						{
							return true;
						}
					}
				}
			}

			// Y axis titles and x axis titles that are placed on the sides.
			int yAxisCount = (m_listYAxes != null) ? m_listYAxes.Count : 0;
			// All Y axis titles are tested before any Y axis units, so a title overlapping another
			// axis's units wins.
			if (0 < yAxisCount)
			{
				for (nYAxisIdx = yAxisCount - 1; 0 <= nYAxisIdx; nYAxisIdx--)
				{
					if ((m_listYAxes[nYAxisIdx] != null) && m_listYAxes[nYAxisIdx].m_bVisible &&
						(m_listYAxes[nYAxisIdx].m_title != null))
					{
						TitleBase theTitle = m_listYAxes[nYAxisIdx].m_title;
						if (theTitle.m_bVisible && theTitle.m_bUserInteraction &&
							HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, theTitle))
						{
							return true;
						}
					}
				}
				for (nYAxisIdx = yAxisCount - 1; 0 <= nYAxisIdx; nYAxisIdx--)
				{
					if ((m_listYAxes[nYAxisIdx] != null) && m_listYAxes[nYAxisIdx].m_bVisible &&
						(m_listYAxes[nYAxisIdx].m_units != null))
					{
						TitleBase theTitle = m_listYAxes[nYAxisIdx].m_units;
						if (theTitle.m_bVisible && theTitle.m_bUserInteraction &&
							HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, theTitle))
						{
							return true;
						}
					}
				}
			}

			// Same two-pass scheme for X axes: titles first, then units.
			int xAxisCount = (m_listXAxes != null) ? m_listXAxes.Count : 0;
			if (0 < xAxisCount)
			{
				for (nXAxisIdx = xAxisCount - 1; 0 <= nXAxisIdx; nXAxisIdx--)
				{
					if ((m_listXAxes[nXAxisIdx] != null) && m_listXAxes[nXAxisIdx].m_bVisible &&
						(m_listXAxes[nXAxisIdx].m_title != null))
					{
						TitleBase theTitle = m_listXAxes[nXAxisIdx].m_title;
						if (theTitle.m_bVisible && theTitle.m_bUserInteraction &&
							HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, theTitle))
						{
							return true;
						}
					}
				}
				for (nXAxisIdx = xAxisCount - 1; 0 <= nXAxisIdx; nXAxisIdx--)
				{
					if ((m_listXAxes[nXAxisIdx] != null) && m_listXAxes[nXAxisIdx].m_bVisible &&
						(m_listXAxes[nXAxisIdx].m_units != null))
					{
						TitleBase theTitle = m_listXAxes[nXAxisIdx].m_units;
						if (theTitle.m_bVisible && theTitle.m_bUserInteraction &&
							HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, theTitle))
						{
							return true;
						}
					}
				}
			}

			//if behind of series and axes
			if ((ujtvj != rqlxg.alfdn) && (0 < nAnnotationCount))
			{
				// 2. Annotations - those that are rendered behind the axes (but in front of the series).
				for (nNumberOfLegendboxes = (nAnnotationCount - 1); 0 <= nNumberOfLegendboxes; nNumberOfLegendboxes--)
				{
					AnnotationXY annotation = nvjeq.oapjb[nNumberOfLegendboxes];
					if (annotation.m_bVisible &&
						(annotation.m_bBehind ^ annotation.m_bRenderBehindAxes))
					{
						if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, annotation))
						{
							return true;
						}
					}
				}
			}

			// 3. Cursors
			// ----------
			nNumOfCursors = (m_listCursors != null) ? m_listCursors.Count : 0;
			// Cursors run first to last, unlike the other groups, and only cursors not marked
			// m_bBehind are tested here. Behind cursors are tested after the series.
			for (nCursorIdx = 0; nCursorIdx < nNumOfCursors; nCursorIdx++)
			{
				if (m_listCursors[nCursorIdx].m_bBehind == false)
				{
					if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, m_listCursors[nCursorIdx]))
					{
						return true;
					}
				}
			}

			nNumOfChartEventMarkers = (m_listChartEventMarkers != null) ? m_listChartEventMarkers.Count : 0;
			// Each marker is tested before its label, and the label only when it is visible.
			for (nEventMarkerIdx = (nNumOfChartEventMarkers - 1); 0 <= nEventMarkerIdx; nEventMarkerIdx--)
			{
				// Event markers, front.
				if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, m_listChartEventMarkers[nEventMarkerIdx]))
				{
					return true;
				}

				// Event markers, front - handle label (is separate object)
				if (m_listChartEventMarkers[nEventMarkerIdx].m_label != null)
				{
					if (m_listChartEventMarkers[nEventMarkerIdx].m_label.m_bVisible &&
						HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, m_listChartEventMarkers[nEventMarkerIdx].m_label))
					{
						return true;
					}
				}
			}




			// 4. Series
			// ---------

			seriesInThisGraph = rovpj();
			IList<EventMarkers.SeriesEventMarker> seriesEventMarkers;
			int nLegndMkrIdx;
			foreach (SeriesBaseXY seriesBaseXY3 in seriesInThisGraph)
			{
				seriesEventMarkers = null;

				//Series Event markers, front
				if (seriesBaseXY3 is BlockSeriesBase)
				{
					seriesEventMarkers = (seriesBaseXY3 as BlockSeriesBase).m_listSeriesEventMarkers;
				}
				else if (seriesBaseXY3 is PointLineSeriesBase)
				{
					seriesEventMarkers = (seriesBaseXY3 as PointLineSeriesBase).m_listSeriesEventMarkers;
				}
				else if (seriesBaseXY3 is StockSeries)
				{
					seriesEventMarkers = (seriesBaseXY3 as StockSeries).m_listSeriesEventMarkers;
				}
				else if (seriesBaseXY3 is HighLowSeriesBase)
				{
					seriesEventMarkers = (seriesBaseXY3 as HighLowSeriesBase).m_listSeriesEventMarkers;
				}

				if (seriesEventMarkers != null)
				{
					for (nLegndMkrIdx = (seriesEventMarkers.Count - 1); 0 <= nLegndMkrIdx; nLegndMkrIdx--)
					{
						if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, seriesEventMarkers[nLegndMkrIdx]))
						{
							return true;
						}

						if ((seriesEventMarkers[nLegndMkrIdx].m_label != null) && seriesEventMarkers[nLegndMkrIdx].m_label.m_bVisible)
						{
							if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, seriesEventMarkers[nLegndMkrIdx].m_label))
							{
								return true;
							}
						}
					}
				}
			}

			// Order in which these will be checked: Y axes first, then X axes.

			IList<AxisY> yAxes = m_listYAxes;
            // Each axis has nvkvb reset to 0 before its own test. Once a hit returns, axes after
            // it keep their old value. All Y axes are reset and tested before any X axis.
            foreach (AxisY axisY in yAxes ?? global::tcwyt<AxisY>.nknce)
            {
                axisY.nvkvb = 0;
                if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, axisY))
                {
                    return true;
                }
            }

            IList<AxisX> xAxes = m_listXAxes;
            foreach (AxisX axisX in xAxes ?? global::tcwyt<AxisX>.nknce)
            {
                axisX.nvkvb = 0;
                if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, axisX))
                {
                    return true;
                }
            }

			anyHijacked = false;
			band = null;
			seriesBaseXY = null;
			// Unlike the earlier loops, every series is offered the press even after a hit. The
			// loop stops early only for a Band whose nvjui is set and whose state nvjff is not
			// zero.
			foreach (SeriesBaseXY seriesBaseXY4 in seriesInThisGraph)
			{
				if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, seriesBaseXY4))
				{
					anyHijacked = true;
					if ((band == null) && (seriesBaseXY4 is Band && ((seriesBaseXY4 as Band).nvjui && seriesBaseXY4.nvjff != 0)))
					{
						band = seriesBaseXY4 as Band;
						break;
					}
					if (seriesBaseXY == null)
					{
						seriesBaseXY = seriesBaseXY4;
					}
					// Every hit series in the Selecting state is reported to the chart manager
					// through eynmp, not only the first.
					if (seriesBaseXY4.nvjff == UserInteractiveObject.InteractionState.Selecting && nvjeq.m_chartManager != null)
						nvjeq.m_chartManager.eynmp(nvjeq, this, seriesBaseXY4);
				}
			}
			// A qualifying Band wins: every other series, including one recorded earlier as
			// seriesBaseXY, is set back to idle.
			if (band != null)
			{
				foreach (SeriesBaseXY seriesBaseXY4 in seriesInThisGraph)
				{
					if (seriesBaseXY4 != band)
					{
						ViewBase.SetInteractiveObjectToIdle(seriesBaseXY4);
					}
				}
				return true;
			}
			// Otherwise the first series that took the press stays active and all others are set
			// idle.
			if (seriesBaseXY != null)
			{
				foreach (SeriesBaseXY seriesBaseXY4 in seriesInThisGraph)
				{
					if (seriesBaseXY4 != seriesBaseXY)
					{
						ViewBase.SetInteractiveObjectToIdle(seriesBaseXY4);
					}
				}
				return true;
			}
			if (anyHijacked)
			{
				return true;
			}
			// A series already held in nvjjj.njfqu keeps the press, so behind cursors, behind
			// annotations and zoom/pan are not reached.
			if (nvjjj.njfqu is SeriesBaseXY)
			{
				return true;
			}


			//if behind of series and axes
			for (int i = 0; i < nNumOfCursors; i++)
			{
				if (m_listCursors[i].m_bBehind == true)
				{
					if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, m_listCursors[i]))
					{
						return true;
					}
				}
			}

			if (ujtvj != rqlxg.alfdn && 0 < nAnnotationCount)
			{
				// 2. Annotations - those that are rendered behind the axes, behind the series.
				for (int ii = (nAnnotationCount - 1); 0 <= ii; ii--)
				{
					AnnotationXY annotation = nvjeq.oapjb[ii];
					if (annotation.m_bVisible && annotation.m_bBehind && annotation.m_bRenderBehindAxes)
					{
						if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, annotation))
						{
							return true;
						}
					}
				}
			}

			// 4. Empty chart area, zoom or pan.
			// --------------------------------------------
			bool bAspectRatioZoomEnabled = (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != 0);
			bool bPrimaryButtonPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			bool bTertiaryButtonPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
			bool bSecondaryButtonPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
			//if modifier keys enabled
			bool shiftKeyPressed = (m_zoomPanOptions.m_bShiftEnabled && ((nvjeq.qbtxg() & global::tcwxw.rbjmq) != 0));
			bool ctrlKeyPressed = (m_zoomPanOptions.m_bCtrlEnabled && ((nvjeq.qbtxg() & global::tcwxw.rbjmp) != 0));

			// Called for every press that reaches this point, before the map and zoom/pan
			// handling.
			rovns(eventArguments);
			// Map double click.
			if ((m_map != null && m_map.nvkjn != null) & bPrimaryButtonPressed)
			{
				m_map.sqrzb(m_map.nvkjn, m_map.m_iMouseOverMapItemLayer);
			}

			// Modifier zoom: Shift selects X, Ctrl selects Y. The primary button zooms by
			// m_dZoomFactor and the secondary by its reciprocal, e.g. factor 2 gives 2 or 0.5.
			if ((bSecondaryButtonPressed || bPrimaryButtonPressed) && (shiftKeyPressed || ctrlKeyPressed))
			{
				// njfqu is cleared even when the press then falls outside the plot area.
				nvjjj.njfqu = null;
				// Is mouse cursor (in client coordinate space) inside chart area?
				if (nMouseX > m_iMarginLeft &&
						(nMouseX < (nvjeq.oapci - m_iMarginRight)) &&
						(nMouseY > m_iMarginTop) &&
						(nMouseY < (nvjeq.oapch - m_iMarginBottom)))
				{
					bool bXZoom = false;
					bool bYZoom = false;
					// if aspectRatio is on, then we zoom on both
					if (bAspectRatioZoomEnabled)
					{
						bXZoom = true;
						bYZoom = true;
					}
					if (shiftKeyPressed)
					{
						bXZoom = true;
					}
					if (ctrlKeyPressed)
					{
						bYZoom = true;
					}

					if (bXZoom | bYZoom)
					{
						// Enter zooming mode.
						ujtvj = rqlxg.alfdn;
						// The zoom is applied at once around m_pnMouseDownCoord. nvjix and nvjiy
						// are then emptied.
						rovoq(m_pnMouseDownCoord, bPrimaryButtonPressed ? m_zoomPanOptions.m_dZoomFactor : 1 / m_zoomPanOptions.m_dZoomFactor, bXZoom, bYZoom, false, false);
						nvjix = RectangleRD.Empty;
						nvjiy = RectangleRD.Empty;
						return true;
					}
				}
			}

			// Button-zoom applies when any button's configured action is Zoom and that button is
			// pressed.
			if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom && bPrimaryButtonPressed ||
					m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom && bTertiaryButtonPressed ||
					m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom && bSecondaryButtonPressed)
			{
				nvjjj.njfqu = null;

				// Is mouse cursor (in client coordinate space) inside chart area?
				if (nMouseX >= m_iMarginLeft && nMouseX < (nvjeq.oapci - m_iMarginRight) && nMouseY >= m_iMarginTop && nMouseY < (nvjeq.oapch - m_iMarginBottom))
				{
					bool bSetCursor = true;

					// nvjeq.oapjm is made interactive only for this one hit test, then restored
					// with nvjfi false and nvkxr set to hfrih.
					if (nvjeq.oapjm != null)
					{
						AnnotationXY spiral = nvjeq.oapjm;
						spiral.m_bUserInteraction = true;
						if (HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, spiral))
						{
							// When that annotation takes the press, the cross cursor is not set
							// and ujtvj is not switched to zooming, but the press is still
							// consumed.
							bSetCursor = false;
						}
						spiral.m_bUserInteraction = false;
						spiral.nvjfi = false;
						spiral.nvkxr = AnnotationBase.gksxy.hfrih;
					}

					if (bSetCursor)
					{
						SetChartCursor(MouseCursors.Cross);
						ujtvj = rqlxg.alfdn;
					}

					nvjix = RectangleRD.Empty;
					nvjiy = RectangleRD.Empty;
					return true;
				}
			}

			// Panning uses the same button-to-action mapping with the Pan action and the strict
			// area test.
			if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan && bPrimaryButtonPressed ||
				m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan && bTertiaryButtonPressed ||
				m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan && bSecondaryButtonPressed)
			{
				nvjjj.njfqu = null;
				// Is mouse cursor inside chart area?
				if (nMouseX > m_iMarginLeft &&
						(nMouseX < (nvjeq.oapci - m_iMarginRight)) &&
						(nMouseY > m_iMarginTop) &&
						(nMouseY < (nvjeq.oapch - m_iMarginBottom)))
				{
					// The start point is kept for the map. rovmy, called with storeSeparately
					// false, writes the position into nvjeq.oapee and gives it to every axis
					// before ujtvj is switched to alfdr.
					m_pointPanStart = new PointInt(nMouseX, nMouseY);
					rovmy(nMouseX, nMouseY, false);
					ujtvj = rqlxg.alfdr;

					if (m_map != null)
					{
						m_map.sqrzt(m_pointPanStart);
					}

					return true;
				}
			}

			// Reached only when no object took the press and neither zoom nor pan started.
			return false;
		}



		/// <summary>
		/// With storeSeparately the coordinates go into nvjeq.oapgi and oapgj; otherwise they go
		/// together into nvjeq.oapee. The axes are updated even when nvjeq is null, X axes before Y
		/// axes.
		/// </summary>
		internal void rovmy(int x, int y, bool storeSeparately = false)
		{
			if (nvjeq != null)
			{
				if (storeSeparately)
				{
					nvjeq.oapgi = x;
					nvjeq.oapgj = y;
				}
				else
				{
					nvjeq.oapee = new Double2(x, y);
				}
			}

			IList<AxisX> xAxes = m_listXAxes;
            // tcwyt<AxisX>.nknce is iterated in place of a null axis list, so a missing list does
            // not throw here.
            foreach (AxisX axisX in xAxes ?? global::tcwyt<AxisX>.nknce)
            {
                axisX.svngg(this, x, y);
            }

            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY axisY in yAxes ?? global::tcwyt<AxisY>.nknce)
            {
                axisY.svngg(this, x, y);
            }
        }

		/// <summary>
		/// Reset pointers to start min max, so axis know that zooming/panning has started.
		/// </summary>
		internal void rovmz()
		{
			// The range is captured as it stands at call time, e.g. an axis from 0 to 100 gets
			// nvkuw 0 and nvkux 100. Both lists are handled, X before Y.
			IList<AxisX> xAxes = m_listXAxes;
            foreach (AxisX axisX in xAxes ?? global::tcwyt<AxisX>.nknce)
            {
                axisX.nvkuw = axisX.m_dMinimum;
                axisX.nvkux = axisX.m_dMaximum;
            }

            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY axisY in yAxes ?? global::tcwyt<AxisY>.nknce)
            {
                axisY.nvkuw = axisY.m_dMinimum;
                axisY.nvkux = axisY.m_dMaximum;
            }
        }

    }
}
