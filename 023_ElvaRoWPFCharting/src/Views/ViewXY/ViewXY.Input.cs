// ViewXY pointer input: DeviceButtonDown, UserInteractiveDeviceMoved and CheckMouseMoveXAxis (the X counterpart of
// HandleYAxesInteraction); they start and move a zoom or pan drag.
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.EventMarkers;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    public partial class ViewXY : View2D
    {
		/// <summary>
		/// Handles the button down
		/// </summary>
		/// <param name="eventArguments">Event arguments.</param>
		/// <param name="eventType">Event type.</param>
		/// <param name="chart">Chart.</param>
		/// <returns>True if this object handled the button down event, False otherwise.</returns>
		protected override bool DeviceButtonDown(ElvaRo.WPF.Charting.UserInteractiveDeviceEventArgs eventArguments, ElvaRo.WPF.Charting.UserInteractiveDeviceEventType eventType, LightningChart chart) {
			#region Validate
			// Without a chart there is nothing to hit-test, so the press is reported as unhandled.
			if (m_Chart == null) {
				return false;
			}
			#endregion

			// Call handles check before anything else.
			base.DeviceButtonDown(eventArguments, eventType, chart);

			// Reset mouse left button down outside of chart check.
			bool bOverGraph = !this.m_bUserInteractiveDeviceIsOverGraph;

			// Reset panning threshold check.
			rjsfg = false;

			// Reset start position flag of zooming info.
			m_zoomingInfo.StartPositionSet = false;

			#region Main title
			if (m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction) {
				// Check if mouse button down was on this object.
				if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, m_Chart.m_title)) {
					return true;
				}
			}
			#endregion

			#region Scroll bars
			// Both scroll bar handlers run before the result is checked, so a vertical bar is
			// still processed when a horizontal one has already taken the press.
			bool bHorizontalHandled = this.HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bOverGraph);
			// If one Y-axis scroll bar is clicked, it already handled the check.
			bool bVerticalHandled = this.HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bOverGraph);
			if (bHorizontalHandled || bVerticalHandled) {
				return true;
			}
			#endregion

			// Get event coordinate of the chart.
			ElvaRo.RenderingDefinitions.Double2 d2UserInteractiveDeviceEventCoord = m_Chart.rjped;
			int
				iEventCoordX = (int) d2UserInteractiveDeviceEventCoord.X,
				iEventCoordY = (int) d2UserInteractiveDeviceEventCoord.Y;
			
			#region Legend boxes
			if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count) {
				// Legend boxes are walked from last to first, so a later entry wins where boxes
				// overlap. The same reverse order is used for annotations, titles and markers.
				for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--) {
					LegendBoxXY legendBoxCur = m_listLegendBoxes[i];
					if (legendBoxCur != null && legendBoxCur.m_bVisible && legendBoxCur.m_bUserInteraction) {
						// If mouse was pressed above a legend box, check if a series visibility should be toggled.
						if (iEventCoordX >= legendBoxCur.m_rectLegendBox.X && iEventCoordX <= legendBoxCur.m_rectLegendBox.Right && iEventCoordY >= legendBoxCur.m_rectLegendBox.Y && iEventCoordY <= legendBoxCur.m_rectLegendBox.Bottom) {
							System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> listSeries = this.GetAll2DSeries();
							legendBoxCur.m_seriesVisibleStateChanged = null;
							legendBoxCur.m_seriesTitleMouseStateChanged = null;
							// Get the series.
							if (legendBoxCur.m_bShowCheckboxes) {
								foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY serCur in listSeries) {
									if (((ILegendBoxObjectContainer)serCur).getLegendBoxObject().HandleButtonDownOrClickCheckBoxAndTitle(iEventCoordX, iEventCoordY, legendBoxCur, this)) {
										return true;
									}
								}
							}
							else {
								foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY serCur in listSeries) {
									if (((ILegendBoxObjectContainer)serCur).getLegendBoxObject().HandleButtonDownOrClickTitleText(iEventCoordX, iEventCoordY, legendBoxCur, this)) {
										return true;
									}
								}
							}
						}

						// Check if the object can be panned.
						if (HandleDeviceButtonDownOnLegendBoxScrollBars(legendBoxCur, eventArguments, eventType, bOverGraph)) {
							return true;
						}

						// Check if mouse button down was on the object's edge or inside it.
						if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, legendBoxCur)) {
							return true;
						}
					}
				}
			}
			#endregion

			// Find the number of annotations.
			int iAnnotationCount = m_Chart.m_listDrawedAnnotations.Count;
			#region Annotations in front
			// Annotations are checked in three passes split by m_bBehind and m_bRenderBehindAxes.
			// This pass takes only those with neither flag set, so they win over every other
			// object except the main title, scroll bars and legends. While zooming, no annotation
			// pass runs, so a zoom drag is not taken by an annotation.
			if (ZoomPanStateInternal != ZoomPanState.RectangleZooming && 0 < iAnnotationCount) {
				for (int i = iAnnotationCount - 1; 0 <= i; i--) {
					ElvaRo.WPF.Charting.Annotations.AnnotationXY annotXYCur = m_Chart.m_listDrawedAnnotations[i];
					if (annotXYCur.m_bVisible && !annotXYCur.m_bBehind && !annotXYCur.m_bRenderBehindAxes) {
						// Check if mouse button down was on this object.
						if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, annotXYCur)) {
							return true;
						}
					}
				}
			}
			#endregion
			
			#region Series titles
			// Find the number of series titles.
			int iSeriesTitleCount = m_listGraphSurfaces.Count;
			if (0 < iSeriesTitleCount) {
				for (int i = iSeriesTitleCount - 1; 0 <= i; i--) {
					if (m_listGraphSurfaces[i].m_titleRelated != null) {
						ElvaRo.WPF.Charting.Titles.TitleBase titleCur = m_listGraphSurfaces[i].m_titleRelated as ElvaRo.WPF.Charting.Titles.TitleBase;
						
						// Check if mouse button down was on this object.
						if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, titleCur)) {
							return true;
						}
					}
				}
			}
			// Handle titles of PolygonSerie3Ds.
			int iSeriesTitle3Count = m_listPolygonSeriesTitles.Count;
			if (0 < iSeriesTitle3Count) {
				for (int i = iSeriesTitle3Count - 1; 0 <= i; i--) {
					if (m_listPolygonSeriesTitles[i].m_titleRelated != null) {
						ElvaRo.WPF.Charting.Titles.TitleBase titleCur = m_listPolygonSeriesTitles[i].m_titleRelated as ElvaRo.WPF.Charting.Titles.TitleBase;

						// Check if mouse button down was on this object.
						if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, titleCur)) {
							return true;
						}
					}
				}
			}
			// Handle titles of Bands.
			int iBandTitleCount = m_listBandTitles.Count;
			if (0 < iBandTitleCount) {
				for (int i = iBandTitleCount - 1; 0 <= i; i--) {
					if (m_listBandTitles[i].m_titleRelated != null) {
						ElvaRo.WPF.Charting.Titles.TitleBase titleCur = m_listBandTitles[i].m_titleRelated as ElvaRo.WPF.Charting.Titles.TitleBase;

						// Check if mouse button down was on this object.
						if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, titleCur)) {
							return true;
						}
					}
				}
			}
			#endregion
			// Find the number of Y axes.
			int iYAxisCount = (m_listYAxes == null ? 0 : m_listYAxes.Count);

			#region Axis titles
			if (0 < iYAxisCount) {
				// Handle titles of Y-axes.
				for (int i = iYAxisCount - 1; i >= 0; i--) {
					if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null) {
						ElvaRo.WPF.Charting.Titles.TitleBase titleAxCur = m_listYAxes[i].m_title;
						if (titleAxCur.m_bVisible && titleAxCur.m_bUserInteraction) {
							// Check if mouse button down was on this object.
							if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, titleAxCur)) {
								return true;
							}
						}
					}
				}
				// Handle units of Y-axes.
				for (int i = iYAxisCount - 1; i >= 0; i--) {
					if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null) {
						ElvaRo.WPF.Charting.Titles.TitleBase titleAxCur = m_listYAxes[i].m_units;
						if (titleAxCur.m_bVisible && titleAxCur.m_bUserInteraction) {
							// Check if mouse button down was on this object.
							if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, titleAxCur)) {
								return true;
							}
						}
					}
				}
			}

			// Find the number of X axes.
			int iXAxisCount = (m_listXAxes == null ? 0 : m_listXAxes.Count);
			if (0 < iXAxisCount) {
				// Handle titles of X-axes.
				for (int i = iXAxisCount - 1; i >= 0; i--) {
					if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null) {
						ElvaRo.WPF.Charting.Titles.TitleBase titleAxCur = m_listXAxes[i].m_title;
						if (titleAxCur.m_bVisible && titleAxCur.m_bUserInteraction) {
							// Check if mouse button down was on this object.
							if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, titleAxCur)) {
								return true;
							}
						}
					}
				}
				// Handle units of X-axes.
				for (int i = iXAxisCount - 1; i >= 0; i--) {
					if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null) {
						ElvaRo.WPF.Charting.Titles.TitleBase titleAxCur = m_listXAxes[i].m_units;
						if (titleAxCur.m_bVisible && titleAxCur.m_bUserInteraction) {
							// Check if mouse button down was on this object.
							if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, titleAxCur)) {
								return true;
							}
						}
					}
				}
			}
			#endregion
			#region Annotations
			if (ZoomPanStateInternal != ZoomPanState.RectangleZooming && 0 < iAnnotationCount) {
				for (int i = iAnnotationCount - 1; 0 <= i; i--) {
					ElvaRo.WPF.Charting.Annotations.AnnotationXY annotXYCur = m_Chart.m_listDrawedAnnotations[i];
					// The XOR picks annotations with exactly one of the two flags set. They are
					// hit-tested after axis titles but before cursors and series. Annotations with
					// both flags set wait for the last pass, after series and the cursors that are
					// behind.
					if (annotXYCur.m_bVisible && annotXYCur.m_bBehind ^ annotXYCur.m_bRenderBehindAxes) {
						// Check if mouse button down was on this object.
						if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, annotXYCur)) {
							return true;
						}
					}
				}
			}
			#endregion
			#region Cursors & event markers
			// First check cursors that are in front of the series.
			int iCursorCount = (m_listCursors == null ? 0 : m_listCursors.Count);
			// Cursors are walked in list order, not in reverse, so the first cursor in the list
			// wins where cursors overlap. Only cursors not marked m_bBehind are tested here. The
			// others wait until after series.
			for (int i = 0; i < iCursorCount; i++) {
				if (!m_listCursors[i].m_bBehind) {
					// Check if mouse button down was on this object.
					if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, m_listCursors[i])) {
						return true;
					}
				}
			}

			// Check chart event markers.
			for (int i = ((m_listChartEventMarkers == null ? 0 : m_listChartEventMarkers.Count) - 1); i >= 0; i--) {
				// Check if mouse button down over chart event marker line.
				if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, m_listChartEventMarkers[i])) {
					return true;
				}

				// Check if mouse button down over ChartEventMarker label.
				if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible) {
					// Check if mouse button down was on this object.
					if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, m_listChartEventMarkers[i].m_label)) {
						return true;
					}
				}
			}
			#endregion

			#region SeriesEventMarkers
			// Retrieve series and event markers.
			System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> listHitTestedSeries = this.GetSeriesTopmostFirst();
			foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY serCur in listHitTestedSeries) {
				System.Collections.Generic.IList<ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker> listSEM = null;
				if (serCur is ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase) {
					listSEM = (serCur as ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase).m_listSeriesEventMarkers;
				}
				else if (serCur is ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase) {
					listSEM = (serCur as ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase).m_listSeriesEventMarkers;
				}
				else if (serCur is ElvaRo.WPF.Charting.SeriesXY.StockSeries) {
					listSEM = (serCur as ElvaRo.WPF.Charting.SeriesXY.StockSeries).m_listSeriesEventMarkers;
				}
				else if (serCur is ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase) {
					listSEM = (serCur as ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase).m_listSeriesEventMarkers;
				}
				if (listSEM != null) {
					for (int i = (int)(listSEM.Count - 1); 0 <= i; i--) {
						// Check if mouse button down over SeriesEventMarker line.
						if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, listSEM[i])) {
							return true;
						}

						// Check if mouse button down over SeriesEventMarker label.
						if (listSEM[i].m_label != null && listSEM[i].m_label.m_bVisible) {
							// Check if mouse button down was on this object.
							if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, listSEM[i].m_label)) {
								return true;
							}
						}
					}
				}
			}
			#endregion
			#region YAxes. XAxes
			foreach (ElvaRo.WPF.Charting.Axes.AxisY axCur in m_listYAxes ?? System.Linq.Enumerable.Empty<ElvaRo.WPF.Charting.Axes.AxisY>()) {
				// m_iLastValidDiff is cleared on every axis before its hit test, so a new drag
				// starts with no remaining difference from an earlier one. Axes after the one that
				// takes the press are not cleared.
				axCur.m_iLastValidDiff = 0;
				// Check if mouse button down was on this object.
				if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, axCur)) {
					return true;
				}
			}
			foreach (ElvaRo.WPF.Charting.Axes.AxisX axCur in m_listXAxes ?? System.Linq.Enumerable.Empty<ElvaRo.WPF.Charting.Axes.AxisX>()) {
				axCur.m_iLastValidDiff = 0;
				// Check if mouse button down was on this object.
				if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, axCur)) {
					return true;
				}
			}
			#endregion
			#region Series
			// Check if mouse button down was on some series.
			bool bSerieFound = false;
			System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> listNotResizeableSeries = new System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY>(listHitTestedSeries.Count);
			ElvaRo.WPF.Charting.SeriesXY.Band resizeableSeries = null;
			ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY draggableSeries = null;
			// Every hit-tested series gets HandleDeviceButtonDownAction, so several can change
			// state on one press. A Band hit on its resize edge, whose state is not MouseOver,
			// takes priority. It stops the loop at once, so later series are not processed.
			foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY serCur in listHitTestedSeries) {
				if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, serCur)) {
					bSerieFound = true;

					// Save resizeable object.
					if (resizeableSeries == null &&
						serCur is ElvaRo.WPF.Charting.SeriesXY.Band &&
						(serCur as ElvaRo.WPF.Charting.SeriesXY.Band).m_bMouseOverHorizEnd &&
						serCur.m_interactionState != UserInteractiveObject.InteractionState.IdleOver) {
						resizeableSeries = serCur as ElvaRo.WPF.Charting.SeriesXY.Band;
						break;
					}

					// Save draggable object.
					if (draggableSeries == null) {
						draggableSeries = serCur;
					}
					if (serCur.m_interactionState == UserInteractiveObject.InteractionState.Selecting) {
						if (m_Chart.m_chartManager != null) {
							m_Chart.m_chartManager.OnSeriesDragStart(m_Chart, this, serCur);
						}
					}
					// Save other objects that can be dragged.
					if (serCur != draggableSeries && serCur != resizeableSeries) {
						listNotResizeableSeries.Add(serCur);
					}
				}
			}
			// Handle resizeable iobjects.
			if (resizeableSeries != null) {
				// Only one series may stay active. Every other series, including ones that reacted
				// in the loop, is set back to idle so that no two objects respond to the same
				// drag.
				foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY serCur in listHitTestedSeries) {
					if (serCur != resizeableSeries) {
						SetInteractiveObjectToIdle(serCur);
					}
				}
				return true;
			}
			// Handle draggable iobjects.
			if (draggableSeries != null) {
				foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY serCur in listHitTestedSeries) {
					if (serCur != draggableSeries) {
						SetInteractiveObjectToIdle(serCur);
					}
				}
				return true;
			}
			if (bSerieFound) {
				return true;
			}

			// Check if mouse down was on series.
			if (mibMouseOn.Item is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) {
				return true;
			}
			#endregion
			#region Cursors & event markers
			// Check other cursors.
			for (int i = 0; i < iCursorCount; i++) {
				// Cursors marked m_bBehind get their turn only after all series, so a series drawn
				// over them takes the press first.
				if (m_listCursors[i].m_bBehind) {
					// Check if mouse button down was on cursor.
					if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, m_listCursors[i])) {
						return true;
					}
				}
			}
			#endregion
			#region Annotations
			if (ZoomPanStateInternal != ZoomPanState.RectangleZooming && 0 < iAnnotationCount) {
				for (int i = iAnnotationCount - 1; 0 <= i; i--) {
					ElvaRo.WPF.Charting.Annotations.AnnotationXY annotXYCur = m_Chart.m_listDrawedAnnotations[i];
					// This is the last annotation pass: both flags set, so these lose to series
					// and to the cursors that are behind. Changing any of the three flag tests
					// moves annotations between priority levels.
					if (annotXYCur.m_bVisible && annotXYCur.m_bBehind && annotXYCur.m_bRenderBehindAxes) {
						// Check if mouse button down was on this object.
						if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, annotXYCur)) {
							return true;
						}
					}
				}
			}
			#endregion

			// Check if zoom (of points) should be executed.
			bool bKeepAspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
			bool bLeftButton = eventArguments.IsButtonPressed(ElvaRo.WPF.Charting.UserInteractiveDeviceButton.Primary);
			bool bMiddleButton = eventArguments.IsButtonPressed(ElvaRo.WPF.Charting.UserInteractiveDeviceButton.Tertiary);
			bool bRightButton = eventArguments.IsButtonPressed(ElvaRo.WPF.Charting.UserInteractiveDeviceButton.Secondary);
			bool bContainsShift = m_zoomPanOptions.m_bShiftEnabled && (m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0;
			bool bContainsCtrl = m_zoomPanOptions.m_bCtrlEnabled && (m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0;

			// Check if point at cursor is object within the buffers.
			MouseOverForMap(eventArguments);

			#region Map
			// If map item was hit, set it to ViewXY Map m_pointerOver.
			if (m_map != null && m_map.m_mouseOverItem != null && bLeftButton) {
				m_map.OnButtonDownOnMapItem(m_map.m_mouseOverItem, m_map.m_iMouseOverMapItemLayer);
			}
			#endregion

			// Check if shift or ctrl should be used.
			if ((bLeftButton | bRightButton) && (bContainsShift | bContainsCtrl)) {
				mibMouseOn.Item = null;
				// Assume that mouse was started to drag inside the area of the chart.
				if (iEventCoordX > m_iMarginLeft && iEventCoordX < m_Chart.rbixd - m_iMarginRight && iEventCoordY > m_iMarginTop && iEventCoordY < m_Chart.rbixc - m_iMarginBottom) {
					bool bX = false, bY = false;
					if (bKeepAspectRatio) {
						// Maintain aspect ratio.
						bX = bY = true;
					}
					// With Shift the X axes zoom, and with Ctrl the Y axes zoom. Holding both
					// zooms both, as the aspect ratio setting also does.
					if (bContainsShift) {
						bX = true;
					}
					if (bContainsCtrl) {
						bY = true;
					}
					if (bX | bY) {
						// Set zooming state to true.
						ZoomPanStateInternal = ZoomPanState.RectangleZooming;
						// The primary button zooms by the factor and the secondary by its
						// reciprocal. For example, a factor of 2 zooms in with 2 and out with 0.5.
						// A factor of 0 would divide by zero on the secondary button.
						DoZoomByFactor(m_pnMouseDownCoord, bLeftButton ? m_zoomPanOptions.m_dZoomFactor : 1 / m_zoomPanOptions.m_dZoomFactor, bX, bY, false, false);
						// Both zoom rectangles are cleared, so no rectangle from an earlier drag
						// is drawn or applied.
						m_rectZoom = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
						m_rectZoomOut = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

						// Handled by Zooming.
						return true;
					}
				}
			}

			// Check if zoom should be executed.
			if ((m_zoomPanOptions.m_mouseButtonActionLeft == ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction.Zoom & bLeftButton) || (m_zoomPanOptions.m_mouseButtonActionMiddle == ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction.Zoom & bMiddleButton) || (m_zoomPanOptions.m_mouseButtonActionRight == ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction.Zoom & bRightButton)) {
				mibMouseOn.Item = null;
				// Unlike the modifier and pan checks, the left and top margin lines count as
				// inside here.
				if (iEventCoordX >= m_iMarginLeft && iEventCoordX < m_Chart.rbixd - m_iMarginRight && iEventCoordY >= m_iMarginTop && iEventCoordY < m_Chart.rbixc - m_iMarginBottom) {
					bool bStartZooming = true;
					// The map-powered annotation is not interactive by default. Interaction is
					// turned on only for this one hit test and then reset, along with its
					// selection. If it takes the press, zoom does not start, but the press is
					// still consumed.
					if (m_Chart.m_annotationMapPowered != null) {
						// Handle (check) map powered annotation since it takes interaction to enter/exit the map.
						ElvaRo.WPF.Charting.Annotations.AnnotationXY annotationMapPowered = m_Chart.m_annotationMapPowered;
						annotationMapPowered.m_bUserInteraction = true;
						var bTemp = HandleDeviceButtonDownAction(eventArguments, bOverGraph, annotationMapPowered);
						if (bTemp) {
							bStartZooming = false;
						}
						annotationMapPowered.m_bUserInteraction = false;
						annotationMapPowered.m_bSelected = false;
						annotationMapPowered.m_eSelectedState = ElvaRo.WPF.Charting.Annotations.AnnotationBase.SelectedState.Idle;
					}

					// The cross cursor and the Zooming state are set only when no map annotation
					// took the press.
					if (bStartZooming) {
						SetChartCursor(MouseCursors.Cross);
						ZoomPanStateInternal = ZoomPanState.RectangleZooming;
					}

					// Mouse was pressed in chart, reset zoom rectangles.
					m_rectZoom = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
					m_rectZoomOut = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

					// Handled by Zooming.
					return true;
				}
			}

			// Check if pan should be executed.
			if ((m_zoomPanOptions.m_mouseButtonActionLeft == ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction.Pan & bLeftButton) || (m_zoomPanOptions.m_mouseButtonActionMiddle == ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction.Pan & bMiddleButton) || (m_zoomPanOptions.m_mouseButtonActionRight == ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction.Pan & bRightButton)) {
				mibMouseOn.Item = null;
				// Assume that mouse was started to drag inside the area of the chart.
				if (iEventCoordX > m_iMarginLeft && iEventCoordX < m_Chart.rbixd - m_iMarginRight && iEventCoordY > m_iMarginTop && iEventCoordY < m_Chart.rbixc - m_iMarginBottom) {
					// The start point is saved before the axes and the map begin panning, so the
					// map is given the same origin as the axes.
					m_pointPanStart = new PointInt(iEventCoordX, iEventCoordY);
					this.StartPanning(iEventCoordX, iEventCoordY);
					ZoomPanStateInternal = ZoomPanState.Panning;

					#region Map
					if (m_map != null) {
						m_map.SetPanningStart(m_pointPanStart);
					}
					#endregion

					// Handled by Panning.
					return true;
				}
			}
			// No object, zoom or pan took the press, so the caller may handle it.
			return false;
		}
        #region UserInteraction

        /// <summary>
        /// Routes one pointer move through the view's hit-test chain in a fixed priority order. The
        /// object currently being held goes first, then foreground annotations, title, scroll bars,
        /// legend boxes, map legend, axes, behind-axes annotations, titles, foreground cursors and
        /// event markers. Zoom and pan follow, then series, background cursors, background
        /// annotations and map items. The first handler that claims the move ends processing with
        /// true, so moving a block changes which object wins when several overlap.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without the chart or its rendering device nothing can be hit-tested or drawn, so the
            // move is reported as unhandled.
            if (m_Chart == null || m_Chart.m_rd == null) return false;
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

            // True when the pointer was not over the graph before this move, i.e. the move enters
            // the graph. Handlers receive it so they can treat the first move differently.
            bool bUserInteractionStart = !m_bUserInteractiveDeviceIsOverGraph;
            // Coordinates are truncated toward zero, e.g. 12.9 becomes 12 and -0.5 becomes 0.
            Double2 d2MouseLocation = m_Chart.rjped;
            PointInt pnMouseLocation = new PointInt((int) d2MouseLocation.X, (int) d2MouseLocation.Y);

            #region Ignore same mouse move event
            // A move that reports the same integer coordinate as the previous one is dropped, so
            // hover events and redraws are not repeated for sub-pixel jitter.
            if (MoveOnSameCoordinate(pnMouseLocation.X, pnMouseLocation.Y))
                return false;
            #endregion
            #region Cache mouse designated object, annotation count
            UserInteractiveObject mouseDesignatedObject = null;
            //XY-annotation
            int nAnnotationCount = m_Chart.m_listDrawedAnnotations.Count;
            #endregion
            #region Mouse over actions in mouse wheel zooming OFF viewing mode
            // Check mouse moves only when mouse wheel zooming is not active (e.g. user is not holding mouse wheel pressed for zooming)
            if (ZoomPanStateInternal == ZoomPanState.None)
            {
                // ***** Highlighting logic *****
                // Previous series
                if (mibMouseOn.Item == null && m_Chart.ChartManager != null)
                {
                    // A series drag started through the chart manager is adopted as the moused
                    // object while the primary button is held. This lets the drag continue even if
                    // the pointer has left the series.
                    SeriesBaseXY seriesDraggedCandidate = m_Chart.ChartManager.m_seriesUnderDragging;
                    if (eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary)
                        && seriesDraggedCandidate != null)
                    {
                        mibMouseOn.Item = seriesDraggedCandidate;
                    }
                }
                #region Custom items retreived from mousedObject

                if (mibMouseOn.Item is UserInteractiveObject)
                {
                    UserInteractiveObject uio = mibMouseOn.Item as UserInteractiveObject;
                    // Any state other than Idle, IdleOver or Release means the object is actively
                    // held, e.g. being dragged or resized. It gets the move before any other
                    // object is hit-tested.
                    if (uio.m_interactionState != UserInteractiveObject.InteractionState.IdleOver
                        && uio.m_interactionState != UserInteractiveObject.InteractionState.Idle
                        && uio.m_interactionState != UserInteractiveObject.InteractionState.Release)
                    {
                        // Recorded so the later hit tests skip this object and do not handle the
                        // same move twice.
                        mouseDesignatedObject = uio;
                        if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, uio))
                        {
                            if (mibMouseOn.Item is SeriesBaseXY)
                            {
                                SeriesBaseXY seriesDraggedCandidate = mibMouseOn.Item as SeriesBaseXY;
                                // A series counts as dragged only while it is in the Drag state.
                                // Other active states leave m_seriesDragged null and fall through
                                // to the axis checks.
                                m_seriesDragged = seriesDraggedCandidate.m_interactionState
                                                                         == UserInteractiveObject.InteractionState.Drag
                                                      ? seriesDraggedCandidate
                                                      : null;
                                if (m_Chart.m_chartManager != null && m_seriesDragged != null)
                                {
                                    // A copy of the location is passed, so the manager cannot
                                    // change pnMouseLocation.
                                    m_Chart.m_chartManager.OnSeriesDragCursor(m_Chart, this, seriesDraggedCandidate, new PointInt(pnMouseLocation.X, pnMouseLocation.Y));
                                }
                                else if (HandleYAxesInteraction(eventArguments, eventType, bUserInteractionStart) == false)
                                {
                                    CheckMouseMoveXAxis(eventArguments, eventType, bUserInteractionStart);
                                }
                            }
                            else if (mibMouseOn.Item is AxisXYBase)
                            {
                                AxisXYBase axeXYIBCandidate = (mibMouseOn.Item as AxisXYBase);
                                if (axeXYIBCandidate.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingAxis)
                                {
                                    // An axis drag changes the visible range, so a map in the view
                                    // has to rebuild its draw data.
                                    if (m_map != null)
                                        m_map.rbose = true;
                                    // Linear axes always update while panned. A logarithmic axis
                                    // skips the update while its minimum is at or below
                                    // m_dZeroLogClamp. Example: with a clamp of 1e-10 and a
                                    // minimum of 0 the update is skipped.
                                    if (axeXYIBCandidate.m_scaleType == ScaleType.Linear)
                                        axeXYIBCandidate.m_bDontUpdateOnPan = false;
                                    else
                                        axeXYIBCandidate.m_bDontUpdateOnPan = axeXYIBCandidate.m_dMinimum <= axeXYIBCandidate.m_dZeroLogClamp;
                                }
                                else if (axeXYIBCandidate.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMinNib || axeXYIBCandidate.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMaxNib)
                                {
                                    if (m_map != null)
                                        m_map.rbose = true;
                                    // Dragging a min or max nib changes the scale, so label
                                    // positions are recomputed fully rather than incrementally.
                                    m_autoLabelLocator.FullRecalculatePositions();
                                }
                            }
                            // The held object consumed the move, and nothing below it is tested.
                            return true;
                        }
                        else
                        {
                            // The handler released the object, so it stops being the moused object
                            // and the normal hit-test chain below runs.
                            mibMouseOn.Item = null;
                        }
                    }
                    else if (uio.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        // An object that has gone back to Idle no longer owns the pointer.
                        mibMouseOn.Item = null;
                    }
                }

                #endregion
                #region XY-annotation
                // Mouse over actions for ViewXY Annotations
                for (int i = nAnnotationCount - 1; 0 <= i; --i)
                {
                    AnnotationXY annotationXY = m_Chart.m_listDrawedAnnotations[i];

                    // The moused annotation is tested even when hidden or rendered behind, so a
                    // started interaction is not lost when those flags change mid-drag.
                    if ((annotationXY.m_bVisible && !annotationXY.m_bBehind && !annotationXY.m_bRenderBehindAxes) || annotationXY == mibMouseOn.Item)
                    {
                        // The start flag is always false for annotations, so entering the graph
                        // over an annotation is not treated as an interaction start.
                        if (HandleDeviceMoveAction(eventArguments, false, annotationXY))
                            return true;
                    }
                }
                #endregion
                #region Title
                // The title is skipped when it is the held object, because it was already handled
                // above.
                if (m_Chart.m_title != null && m_Chart.m_title.Visible && m_Chart.m_title.m_bUserInteraction && (m_Chart.m_title != mouseDesignatedObject) && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_Chart.m_title))
                    return true;
                // Check also that chart title(s) are taken into account
                #endregion

                #region LegendBoxXY
                var bScrollRelated = HandleHorizontalScrollBarsDeviceMove(eventArguments, bUserInteractionStart, mouseDesignatedObject);
                // Both scroll bar handlers are called before either result is tested, so
                // horizontal and vertical bars both update their hover state on every move.
                bool bScrollBarRelated = HandleVerticalScrollBarsDeviceMove(eventArguments, bUserInteractionStart, mouseDesignatedObject);
                if (bScrollRelated || bScrollBarRelated)
                    return true;

                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    // Walked backwards so the legend box added last, which is drawn on top, has
                    // priority.
                    for (int i = m_listLegendBoxes.Count - 1;
                         0 <= i;
                         --i)
                    {
                        LegendBoxXY legendBox = m_listLegendBoxes[i];
                        if (legendBox != null)
                        {
                            // Event delegates are cleared on every move. They are set only by
                            // handling during this move.
                            legendBox.m_seriesVisibleStateChanged = null;
                            legendBox.m_seriesTitleMouseStateChanged = null;
                            if (legendBox.m_bVisible
                                && legendBox.m_bUserInteraction
                                && (legendBox != mouseDesignatedObject))
                            {
                                var bChanged = false;
                                // Title highlighting runs only when the legend box enables it.
                                // Otherwise a highlight left over from an earlier move is cleared
                                // in the else-branch.
                                if (legendBox.LegendBoxTitleStateUpdateEnabled())
                                {
                                    IList<SeriesBaseXY> listSeries = GetAll2DSeries();
                                    var bIsAnyTitleHighlighted = false;
                                    // m_iUpdateCount is forced to -1 while highlight flags
                                    // change and restored afterwards. Example: with a saved count
                                    // of 2, the value is -1 inside the loop and 2 again after it.
                                    var oldBeginEndCount = m_Chart.m_iUpdateCount;
                                    m_Chart.m_iUpdateCount = -1;
                                    legendBox.m_bHasInternallyHighlightedTitle = false;
                                    foreach (var so in listSeries)
                                    {
                                        var so2 = (LegendBoxObject) so;
                                        bool prevMover = false, newMover = false;
                                        var owner = so2.m_obj as SeriesBaseXY;
                                        if (owner != null)
                                        {
                                            prevMover = owner.m_bMoveOverTitle;
                                            // Only the first series whose title is under the
                                            // pointer is highlighted. Every later series is
                                            // unhighlighted even if its title also matches, so at
                                            // most one title is lit.
                                            if (!bIsAnyTitleHighlighted && so2.HandlePositionMoveTitle(pnMouseLocation.X, pnMouseLocation.Y, legendBox, this))
                                            {
                                                ((IHighlightingItemInt) owner).SetLegendbox(true);
                                                bChanged = true;
                                                bIsAnyTitleHighlighted = true;
                                            }
                                            else
                                            {
                                                ((IHighlightingItemInt) owner).SetLegendbox(false);
                                                // A change in a series' title-hover flag marks the
                                                // legend box as changed even though no title is
                                                // highlighted now.
                                                if (prevMover != owner.m_bMoveOverTitle)
                                                    bChanged = true;
                                            }
                                            newMover = owner.m_bMoveOverTitle;
                                        }
                                        // The on/off event is raised only on a transition, not on
                                        // every move over the same title.
                                        if (prevMover != newMover)
                                            UpdateLegendBoxSeriesState(newMover, owner);
                                    }
                                    m_Chart.m_iUpdateCount = oldBeginEndCount;
                                    if (bIsAnyTitleHighlighted)
                                    {
                                        //Remember old one
                                        legendBox.m_enumPrevState = legendBox.m_interactionState;
                                        legendBox.m_bHasInternallyHighlightedTitle = true;

                                        // The legend box becomes the moused object only if nothing
                                        // else already owns the pointer.
                                        if (mibMouseOn.Item == null)
                                        {
                                            mibMouseOn.Item = legendBox;
                                        }
                                        // A highlighted title consumes the move before scroll bars
                                        // or the legend box body are tested.
                                        return true;
                                    }
                                }
                                else if (legendBox.m_bHasInternallyHighlightedTitle
                                         && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                                {
                                    // Clearing Title HL
                                    foreach (var sc2 in GetAll2DSeries())
                                    {
                                        var sc = (LegendBoxObject) sc2;
                                        var owner = sc.m_obj as SeriesBaseXY;
                                        if (owner != null)
                                        {
                                            ((IHighlightingItemInt) owner).SetLegendbox(false);
                                        }
                                    }
                                    legendBox.m_bHasInternallyHighlightedTitle = false;
                                }

                                // Legend box scroll bars are tested before the box body, so they
                                // win inside the box. A title highlight change requests a redraw
                                // on any path that claims the move.
                                if (HandleDeviceMoveOnLegendBoxScrollBars(legendBox, eventArguments, bUserInteractionStart))
                                {
                                    if (bChanged) legendBox.m_bCurrentStateChanged = true;
                                    return true;
                                }
                                else if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, legendBox))
                                {
                                    if (bChanged) legendBox.m_bCurrentStateChanged = true;
                                    return true;
                                }
                                else if (bChanged)
                                {
                                    // A hover change alone is enough to claim the move, so the
                                    // legend box gets redrawn and lower objects are not
                                    // hit-tested.
                                    return true;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Mouse over action for Map
                #region Map legend
                if (m_Chart.m_annotationMapPowered != null) {
                    AnnotationXY annotationMapPowered = m_Chart.m_annotationMapPowered;
                    // User interaction is enabled only for this hit test and switched off again on
                    // both paths. The map legend therefore never stays interactive or selected
                    // between moves.
                    annotationMapPowered.m_bUserInteraction = true;
                    if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, annotationMapPowered))
                    {
                        annotationMapPowered.m_bUserInteraction = false;
                        annotationMapPowered.m_bSelected = false;
                        return true;
                    }
                    else
                    {
                        annotationMapPowered.m_bUserInteraction = false;
                        annotationMapPowered.m_bSelected = false;
                        // On a miss the state is forced back to Idle, so no hover state carries
                        // over to the next move.
                        annotationMapPowered.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                    }
                }
                #endregion
                #endregion

                #region AxisXYBase
                // Y axes are tested before X axes, so a Y axis wins where the two overlap. The
                // capacity of 20 is only the initial size, and more axes still fit.
                List<AxisXYBase> axesXYIB_candidates = new List<AxisXYBase>(20);
                axesXYIB_candidates.AddRange(m_listYAxes);
                axesXYIB_candidates.AddRange(m_listXAxes);

                for (int i = 0; i < axesXYIB_candidates.Count; i++)
                {
                    AxisXYBase axisXYBase = axesXYIB_candidates[i];
                    if (axisXYBase != null && axisXYBase.m_bVisible)
                    {
                        if (axisXYBase != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, axisXYBase))
                        {
                            // A hit that starts an axis action also marks the map for a draw-data
                            // rebuild, because the axis range may change.
                            if (axisXYBase.m_enumMouseActionState != AxisXYBase.AxisAction.Idle && m_map != null)
                                m_map.rbose = true;
                            return true;
                        }
                    }
                }
                #endregion

                #region RenderBehindAxes annotations
                for (int i = nAnnotationCount - 1;
                     0 <= i;
                     --i)
                {
                    var annotationXY = m_Chart.m_listDrawedAnnotations[i];
                    // Matches annotations where exactly one of m_bBehind and m_bRenderBehindAxes
                    // is set. Both set is handled in the background pass near the end, and neither
                    // set in the first pass.
                    if (annotationXY.m_bVisible && (annotationXY.m_bBehind != annotationXY.m_bRenderBehindAxes))
                    {
                        if (annotationXY != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, false, annotationXY))
                            return true;
                    }
                }
                #endregion
                #region SeriesTitle
                var nCountSeriesTitles = m_listGraphSurfaces.Count;
                for (int i = nCountSeriesTitles - 1;
                     0 <= i;
                     i--)
                {
                    // Entries without a related title are skipped.
                    if (m_listGraphSurfaces[i].m_titleRelated != null)
                    {
                        var title = m_listGraphSurfaces[i].m_titleRelated as TitleBase;
                        if (title.Visible
                            && title != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                        {
                            return true;
                        }
                    }
                }
                #endregion

                #region SeriesPolygonTitles
                var nCountPolygonSeriesTitles = m_listPolygonSeriesTitles.Count;
                for (int i = nCountPolygonSeriesTitles - 1;
                     0 <= i;
                     i--)
                {
                    if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                    {
                        var title = m_listPolygonSeriesTitles[i].m_titleRelated as TitleBase;
                        if (title.Visible
                            && title != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                        {
                            return true;
                        }
                    }
                }
                #endregion

                #region BandTitle
                var nBandTitlesCount = m_listBandTitles.Count;
                for (int i = nBandTitlesCount - 1;
                     0 <= i;
                     i--)
                {
                    if (m_listBandTitles[i].m_titleRelated != null)
                    {
                        var title = m_listBandTitles[i].m_titleRelated as TitleBase;
                        if (title.Visible
                            && title != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                        {
                            return true;
                        }
                    }
                }
                #endregion

                #region YAxis Title and Units

                // A null axis list counts as zero axes, so both loops are skipped.
                var yAxisCount = (m_listYAxes != null ? m_listYAxes.Count : 0);
                for (int i = yAxisCount - 1;
                     i >= 0;
                     --i)
                {
                    // Visible axes with an interactive title are tested before units, so a title
                    // wins over overlapping units on any Y axis.
                    if (m_listYAxes[i] != null)
                    {
                        if (m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                        {
                            var title = m_listYAxes[i].m_title;
                            if (title.Visible && title.m_bUserInteraction
                                && title != mouseDesignatedObject
                                && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                                return true;
                        }
                    }
                }

                for (int i = yAxisCount - 1;
                     i >= 0;
                     --i)
                {
                    if (m_listYAxes[i] != null)
                    {
                        if (m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                        {
                            var title = m_listYAxes[i].m_units;
                            if (title.Visible && title.m_bUserInteraction
                                && title != mouseDesignatedObject
                                && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                                return true;
                        }
                    }
                }

                #endregion
                #region XAxis Title and Units

                // X axis titles and units are tested after all Y axis titles and units.
                int nXAxisCount = (m_listXAxes != null ? m_listXAxes.Count : 0);
                for (int i = nXAxisCount - 1;
                     i >= 0;
                     --i)
                {
                    if (m_listXAxes[i] != null)
                    {
                        if (m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                        {
                            var title = m_listXAxes[i].m_title;
                            if (title.Visible && title.m_bUserInteraction
                                && title != mouseDesignatedObject
                                && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                                return true;
                        }
                    }
                }

                for (int i = nXAxisCount - 1;
                     i >= 0;
                     --i)
                {
                    if (m_listXAxes[i] != null)
                    {
                        if (m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                        {
                            var title = m_listXAxes[i].m_units;
                            if (title.Visible && title.m_bUserInteraction
                                && title != mouseDesignatedObject
                                && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                                return true;
                        }
                    }
                }

                #endregion

                #region LineSeriesCursor
                // While a cursor is the moused object only that cursor is tested, so dragging it
                // cannot pass to another cursor under the pointer. Here only foreground cursors
                // (m_bBehind false) are handled. Cursors drawn behind are tested later, after the
                // series.
                if (mibMouseOn.Item is LineSeriesCursor)
                {
                    LineSeriesCursor lsc = mibMouseOn.Item as LineSeriesCursor;
                    if (lsc.Visible && lsc != mouseDesignatedObject
                        && lsc.m_bBehind == false
                        && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, lsc)
                        )
                    {
                        return true;
                    }
                }
                else
                {
                    var listCursors = m_listCursors;
                    var count = listCursors != null ? listCursors.Count : 0;
                    // Cursors are tested in list order, so the first matching cursor wins.
                    for (var i = 0; i < count; i++)
                    {
                        var cursor = m_listCursors[i];
                        if (cursor.Visible && cursor != mouseDesignatedObject
                            && cursor.m_bBehind == false
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, cursor))
                        {
                            return true;
                        }
                    }
                }
                #endregion

                #region Event Markers

                // Iterate backwards, so that topmost object has priority
                for (int i = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count - 1 : -1; i >= 0; --i)
                {
                    // A marker is tested before its label, so the marker wins where they overlap.
                    if (m_listChartEventMarkers[i].Visible && m_listChartEventMarkers[i] != mouseDesignatedObject)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_listChartEventMarkers[i]))
                            return true;
                        if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_listChartEventMarkers[i].m_label))
                            return true;
                    }
                }

                // Series event markers follow chart-level markers. Within each series the last
                // marker has priority.
                foreach (var digitalLineSeries in m_listDigitalLineSeries)
                {
                    for (int i = digitalLineSeries.m_listSeriesEventMarkers != null ? digitalLineSeries.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (digitalLineSeries.m_listSeriesEventMarkers[i].Visible && digitalLineSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, digitalLineSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if (digitalLineSeries.m_listSeriesEventMarkers[i].m_label != null && digitalLineSeries.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, digitalLineSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                foreach (var liteFreeformLineSeries in m_listLiteFreeformLineSeries)
                {
                    for (int i = liteFreeformLineSeries.m_listSeriesEventMarkers != null ? liteFreeformLineSeries.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (liteFreeformLineSeries.m_listSeriesEventMarkers[i].Visible && liteFreeformLineSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, liteFreeformLineSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if (liteFreeformLineSeries.m_listSeriesEventMarkers[i].m_label != null && liteFreeformLineSeries.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, liteFreeformLineSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                foreach (var m_listLiteLineSeries in m_listLiteLineSeries)
                {
                    for (int i = m_listLiteLineSeries.m_listSeriesEventMarkers != null ? m_listLiteLineSeries.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (m_listLiteLineSeries.m_listSeriesEventMarkers[i].Visible && m_listLiteLineSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_listLiteLineSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if (m_listLiteLineSeries.m_listSeriesEventMarkers[i].m_label != null && m_listLiteLineSeries.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_listLiteLineSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                foreach (var sampleDataBlockSeries in m_listSampleDataBlockSeries)
                {
                    for (int i = sampleDataBlockSeries.m_listSeriesEventMarkers != null ? sampleDataBlockSeries.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (sampleDataBlockSeries.m_listSeriesEventMarkers[i].Visible && sampleDataBlockSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, sampleDataBlockSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if (sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_label != null && sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }
                foreach (var pointLineSeriesBase in GetAllLineSeries())
                {
                    for (int i = pointLineSeriesBase.m_listSeriesEventMarkers != null ? pointLineSeriesBase.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (pointLineSeriesBase.m_listSeriesEventMarkers[i].Visible && pointLineSeriesBase.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, pointLineSeriesBase.m_listSeriesEventMarkers[i]))
                                return true;
                            if (pointLineSeriesBase.m_listSeriesEventMarkers[i].m_label != null && pointLineSeriesBase.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, pointLineSeriesBase.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                foreach (var stockSeries in m_listStockStickSeries)
                {
                    for (int i = stockSeries.m_listSeriesEventMarkers.Count - 1;
                         0 <= i;
                         --i)
                    {
                        if (stockSeries.m_listSeriesEventMarkers[i].Visible && stockSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, stockSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if ((stockSeries.m_listSeriesEventMarkers[i].m_label != null) && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, stockSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                foreach (var highLowSeriesBase in GetAllHighLowSeries())
                {
                    for (int i = highLowSeriesBase.m_listSeriesEventMarkers != null ? highLowSeriesBase.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (highLowSeriesBase.m_listSeriesEventMarkers[i].Visible && highLowSeriesBase.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, highLowSeriesBase.m_listSeriesEventMarkers[i]))
                                return true;
                            if (highLowSeriesBase.m_listSeriesEventMarkers[i].m_label != null && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, highLowSeriesBase.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                #endregion
            }
            #endregion

            #region Mouse over actions during mouse wheel zooming of view has been activated.

            // Rectangle zoom: the zoom state is reset to Idle on every move and recomputed from
            // the press point and the current point.
            if (ZoomPanStateInternal == ZoomPanState.RectangleZooming)
            {
                m_zoomingInfo.ZoomState = ViewXY.ZoomState.Idle;
                switch (m_zoomPanOptions.m_rectangleZoomMode)
                {
                    case RectangleZoomMode.HorizontalAndVertical:
                        //in case mouse has moved less than threshold value to the left we don't zoom
                        if (Math.Abs(m_pnMouseDownCoord.X - pnMouseLocation.X) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX
                            //in case mouse has moved less than threshold value to the top we don't zoom either
                            || Math.Abs(m_pnMouseDownCoord.Y - pnMouseLocation.Y) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                            return true;
                        else goto default;

                    case RectangleZoomMode.Horizontal:
                        // Only the horizontal distance counts in horizontal mode.
                        if (Math.Abs(m_pnMouseDownCoord.X - pnMouseLocation.X) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX)
                            return true;
                        else goto default;

                    case RectangleZoomMode.Vertical:
                        // Only the vertical distance counts in vertical mode.
                        if (Math.Abs(m_pnMouseDownCoord.Y - pnMouseLocation.Y) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                            return true;
                        else goto default;

                    case RectangleZoomMode.AboutXYZoomOrigin:
                    default:
                        UpdateZoomRectangle(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, pnMouseLocation.X, pnMouseLocation.Y);
                        // Idle after the calculation means the drag produces no zoom, so nothing
                        // is drawn.
                        if (m_zoomingInfo.ZoomState == ViewXY.ZoomState.Idle)
                            return true;
                        //get the latest method feedback values
                        int nMinX = m_zoomingInfo.MinX;
                        int nMaxX = m_zoomingInfo.MaxX;
                        int nMinY = m_zoomingInfo.MinY;
                        int nMaxY = m_zoomingInfo.MaxY;

                        // The current corner is stored for the zoom that runs when the button is
                        // released.
                        m_pointMouseZoomCurrent.X = pnMouseLocation.X;
                        m_pointMouseZoomCurrent.Y = pnMouseLocation.Y;

                        //Zooming out
                        if ((m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.RectangleZoomIn)
                            && m_zoomingInfo.ZoomState == ViewXY.ZoomState.ZoomingOut)
                        {
                            // The four points form two line segments, one per diagonal, drawing a
                            // cross. Example: min (10,20) and max (50,80) give segments
                            // (10,20)-(50,80) and (10,80)-(50,20).
                            PointFloat[] pntCross = new PointFloat[]
                            {
                                new PointFloat(nMinX, nMinY),
                                new PointFloat(nMaxX, nMaxY),
                                new PointFloat(nMinX, nMaxY),
                                new PointFloat(nMaxX, nMinY)
                            };
                            // Five points close the outline by returning to the first corner.
                            PointFloat[] pntRect = new PointFloat[]
                            {
                                new PointFloat(nMinX, nMinY),
                                new PointFloat(nMaxX, nMinY),
                                new PointFloat(nMaxX, nMaxY),
                                new PointFloat(nMinX, nMaxY),
                                new PointFloat(nMinX, nMinY)
                            };
                            m_Chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref m_ddZoomRectCross, pntCross,
                                                          true, (float) m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                                                          (LinePattern) m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                                                          m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                                                          (LineAntialias) m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                                                          m_zoomPanOptions.m_zoomOutRectLine.m_color.ToArgb(), m_zoomPanOptions.m_zoomOutRectLine.m_dashStyle,
                                                          true, false);
                            m_Chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref m_ddZoomRect, pntRect, false,
                                                          (float) m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                                                          (LinePattern) m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                                                          m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                                                          (LineAntialias) m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                                                          m_zoomPanOptions.m_zoomOutRectLine.m_color.ToArgb(), m_zoomPanOptions.m_zoomOutRectLine.m_dashStyle,
                                                          true, false);
                            // Only one of m_rectZoom and m_rectZoomOut is non-empty at a time,
                            // which tells later code whether the drag zooms in or out.
                            m_rectZoom = RectangleRD.Empty;
                            // Example: min (10,20) and max (50,80) give a rectangle at (10,20)
                            // with width 40 and height 60.
                            m_rectZoomOut = new RectangleRD(pntRect[0].X, Math.Min(pntCross[0].Y, pntCross[1].Y),
                                                            pntCross[1].X - pntCross[0].X,
                                                            Math.Abs(pntCross[1].Y - pntCross[0].Y));
                        }
                            //Zooming in
                        else
                        {
                            m_rectZoomOut = RectangleRD.Empty;
                            // A zero-height rectangle is skipped except with layered Y axes.
                            if (nMinY == nMaxY && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
                            {
                                // Just return because division by zero results empty zooming rectangle bottom line.
                                // This happens when a region smaller than one pixel is zoomed.
                                m_rectZoom = RectangleRD.Empty;
                                m_rectZoomOut = RectangleRD.Empty;
                                return true; // Dont do anything - have to return here.
                            }
                            else
                            {
                                // Example: min (10,20) and max (50,80) give a rectangle at (10,20)
                                // of size 40 by 60.
                                m_rectZoom = new RectangleRD(nMinX, nMinY, nMaxX - nMinX, nMaxY - nMinY);
                                if (m_ddZoomRect != null)
                                {
                                    // The previous outline's draw data is disposed before it is
                                    // replaced, so its rendering resources are not kept.
                                    m_ddZoomRect.Dispose();
                                }
                                m_ddZoomRect = m_Chart.m_rd.MakeBorderRectDrawData(m_rectZoom, false,
                                                                                   (float)
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_dWidth,
                                                                                   (LinePattern)
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_enumPattern,
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_iPatternScale,
                                                                                   (LineAntialias)
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_enumAntiAliasing,
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_color.ToArgb(),
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_dashStyle);
                            }
                        }
                        ((IChartNodeInt) m_Chart).OnPropertyChanged(this, this, 0u, "");
                        // During zooming nothing else is hit-tested.
                        return true;
                }
            }
            #endregion

            #region Mouse over actions when scale translation(when mouse panning) has been activated.

            if (ZoomPanStateInternal == ZoomPanState.Panning)
            {
                //do scale translation
                int iDiffX = m_pointPanStart.X - pnMouseLocation.X;
                int iDiffY = pnMouseLocation.Y - m_pointPanStart.Y;

                // check if movements are positive (ignore signs)
                int iDiffX2 = iDiffX;
                if (iDiffX < 0)
                    iDiffX2 = -iDiffX;
                int iDiffY2 = iDiffY;
                if (iDiffY < 0)
                    iDiffY2 = -iDiffY;

                // The flag latches: once the threshold has been passed, later small moves keep
                // panning. Example: with a threshold of 5, a first move of 3 px does not pan, but
                // after a 6 px move a following 1 px move does.
                if (rjsfg || iDiffX2 >= m_zoomPanOptions.m_iMousePanThreshold || iDiffY2 >= m_zoomPanOptions.m_iMousePanThreshold)
                {
                    rjsfg = true;
                    // Copies of the axis lists are passed, so DoPan works on a fixed set of axes.
                    var listXAxes = m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null;
                    var listYAxes = m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null;
                    PanHelper(iDiffX, iDiffY, listXAxes, listYAxes, false);

                    if (m_map != null)
                    {
                        bool bScrollX = m_zoomPanOptions.m_panDirection == PanDirection.Both ||
                                           m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;

                        bool bScrollY = m_zoomPanOptions.m_panDirection == PanDirection.Both ||
                                         m_zoomPanOptions.m_panDirection == PanDirection.Vertical;

                        // The map is panned only along the directions the options allow.
                        m_map.CountPanning(pnMouseLocation.X, bScrollX, pnMouseLocation.Y, bScrollY);
                    }

                    // Panning is applied before the event is raised. A cancel only skips applying
                    // the new axis limits and the Panned event.
                    fireEvent_fireBeforePanning();
                    if (rjsew == false)
                    {
                        KeepInsideGraphCoordinates(); 
                        fireEvent_fireLayoutPanned();
                    }

                    // Hover on map items is cleared while panning, so the item does not stay
                    // marked after the view moves.
                    if (m_map != null)
                        m_map.m_mouseOverItem = null;
                    // A pan below the threshold does not return here, so hover testing below still
                    // runs while the button is held.
                    return true;
                }
            }
            #endregion

            #region Mouse over actions for late series HL
            // Series are tested after the overlaid objects, so annotations, axes and markers win
            // over series at the same point. The held object counts as hit without testing it
            // again.
            var listSeriesToHL = GetSeriesTopmostFirst();
            bool bSomethingHighlighted = false;
            var listSeriesOfInterest = new List<SeriesBaseXY>(listSeriesToHL.Count);
            Band hitTestedAndResizableBand = null;
            SeriesBaseXY hitTestedSeriesCandidate = null;
            for (int i = 0; i < listSeriesToHL.Count; i++)
            {
                SeriesBaseXY sor = listSeriesToHL[i];
                if (sor.m_bVisible)
                {
                    if (sor == mouseDesignatedObject || HandleDeviceMoveAction(eventArguments, bUserInteractionStart, sor))
                    {
                        bSomethingHighlighted = true;
                        // The first series hit becomes the candidate, and it also becomes the
                        // designated object if nothing is held.
                        if (hitTestedSeriesCandidate == null)
                        {
                            hitTestedSeriesCandidate = sor;
                            if (mouseDesignatedObject == null)
                            {
                                mouseDesignatedObject = sor;
                            }
                        }
                        // A band whose resize edge is under the pointer takes precedence and is
                        // handled as a resize.
                        if (hitTestedAndResizableBand == null
                            && sor is Band && (sor as Band).m_bMouseOverHorizEnd)
                        {
                            hitTestedAndResizableBand = sor as Band;
                            if (mouseDesignatedObject == null)
                            {
                                mouseDesignatedObject = sor;
                            }
                        }
                        // Other hit series that are not Idle are collected so their hover state
                        // can be dropped.
                        if (sor != hitTestedSeriesCandidate
                            && sor != hitTestedAndResizableBand
                            && sor.m_interactionState != UserInteractiveObject.InteractionState.Idle
                            )
                            listSeriesOfInterest.Add(sor);
                    }
                }
            }
            if (hitTestedAndResizableBand != null)
            {
                SetBandActive(listSeriesOfInterest, hitTestedAndResizableBand, hitTestedSeriesCandidate, UserInteractiveObject.InteractionState.IdleOver);
                return true;
            }

            if (hitTestedSeriesCandidate != null)
            {
                if (mibMouseOn.Item == null)
                    mibMouseOn.Item = hitTestedSeriesCandidate;
                // Every other hovered series except the previously moused one goes back to Idle,
                // so only one series stays highlighted.
                foreach (var sor in listSeriesOfInterest)
                {
                    if (sor != m_mibMouseOnPrevious)
                        ViewBase.SetInteractiveObjectToIdle(sor);
                }
                // A candidate that is not the moused object is forced Idle, so it does not stay
                // highlighted behind the owner.
                if (hitTestedSeriesCandidate != mibMouseOn.Item)
                    hitTestedSeriesCandidate.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                return true;
            }
            // A hit on a series that is not the candidate still claims the move.
            if (bSomethingHighlighted)
                return true;
            #endregion

            #region LineSeriesCursor
            if (mibMouseOn.Item is LineSeriesCursor)
            {
                LineSeriesCursor lsc = mibMouseOn.Item as LineSeriesCursor;
                // Second cursor pass, after series, for cursors drawn behind (m_bBehind true).
                if (lsc.Visible && lsc != mouseDesignatedObject
                    && lsc.m_bBehind == true
                    && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, lsc)
                    )
                {
                    return true;
                }
            }
            else
            {
                var listCursors = m_listCursors;
                var count = listCursors != null ? listCursors.Count : 0;
                for (var i = 0; i < count; i++)
                {
                    var cursor = listCursors[i];
                    if (cursor.Visible
                        && cursor != mouseDesignatedObject
                        && cursor.m_bBehind == true
                        && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, cursor))
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region Background annotations
            for (int i = nAnnotationCount - 1;
                 0 <= i;
                 --i)
            {
                var annotationXY = m_Chart.m_listDrawedAnnotations[i];

                // Annotations with both behind flags set are drawn beneath everything, so they are
                // tested last.
                if (annotationXY.m_bVisible && annotationXY.m_bBehind && annotationXY.m_bRenderBehindAxes)
                {
                    if (annotationXY != mouseDesignatedObject && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, annotationXY))
                        return true;
                }
            }
            #endregion

            // The previous map hover item is captured before GetItemUnderMouse, because that call
            // may replace it.
            MapItem prevMouseOverMapItem = (m_map != null ? m_map.m_mouseOverItem : null);
            bool retVal = MouseOverForMap(eventArguments);
            if (m_map != null)
            {
                if (m_map.m_mouseOverItem != null)
                {
                    // When the hovered map item changes, the old item gets its off event before
                    // the new item gets its on event.
                    if (prevMouseOverMapItem != null && prevMouseOverMapItem != m_map.m_mouseOverItem)
                    {
                        m_map.OnOverOffMapItem(prevMouseOverMapItem, m_map.m_iMouseOverMapItemLayer);
                        m_map.OnOverOnMapItem(m_map.m_mouseOverItem, m_map.m_iMouseOverMapItemLayer);
                        return retVal;
                    }
                    else if (prevMouseOverMapItem == null)
                    {
                        m_map.OnOverOnMapItem(m_map.m_mouseOverItem, m_map.m_iMouseOverMapItemLayer);
                        return retVal;
                    }
                }
                else if (prevMouseOverMapItem != null)
                {
                    // Leaving every map item raises only the off event, and the method returns the
                    // hit-test result.
                    m_map.OnOverOffMapItem(prevMouseOverMapItem, m_map.m_iMouseOverMapItemLayer);
                }
            }
            return retVal;
        }

        #endregion

        private bool CheckMouseMoveXAxis(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (m_Chart == null)
                return false;
            bool bInteractionChanged = false;
            bool bSeriesDragging = false;
            bool bNotSeriesDragging = false;
            IList<AxisX> xaxes = m_listXAxes;
            if (xaxes != null)
            {
                foreach (var axis in xaxes)
                {
                    // Same rule as the Y-axis pass: skip an axis only when it is the previous
                    // moused object and idle.
                    if (m_mibMouseOnPrevious != axis || axis.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        axis.InteractiveDeviceStateChanged(eventArguments, eventType,
                            global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false /*bDrillResult*/);
                        if (mibMouseOn.Item is SeriesBaseXY)
                        {
                            SeriesBaseXY series = mibMouseOn.Item as SeriesBaseXY;
                            if (series.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                            {
                                // The drop is valid only on an axis other than the series' current
                                // X axis.
                                if (axis.m_bAllowSeriesDragDrop && axis.m_eDragDropState == AxisXYBase.DragDropState.SeriesOver &&
                                    axis != series.m_axisX)
                                    bSeriesDragging = true;
                                else
                                    bNotSeriesDragging = true;
                            }
                        }
                        if (axis.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            mibMouseOn.Item = axis;
                            bInteractionChanged = true;
                            if (axis.m_enumMouseActionState != AxisXYBase.AxisAction.Idle ||
                                axis.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                            {
                                if (m_map != null)
                                    m_map.rbose = true;
                            }
                        }
                    }
                }
            }
            if (bSeriesDragging)
            {
                SetChartCursor(MouseCursors.Hand);
                bInteractionChanged = true;
            }
            else if (bNotSeriesDragging)
            {
                Double2 pos = m_Chart.rjped;
                int iCoordX = (int)pos.X;
                int iCoordY = (int)pos.Y;
                if (mibMouseOn.Item is ConstantLine)
                {
                    if (m_Chart.IsPositionOver(iCoordX, iCoordY))
                        SetChartCursor(MouseCursors.HSplit);
                }
                else if (mibMouseOn.Item is Band)
                {
                    if (m_Chart.IsPositionOver(iCoordX, iCoordY))
                    {
                        Band band = mibMouseOn.Item as Band;
                        band.SetProperCursor();
                    }
                }
                else
                {
                    UserInteractiveObject uo = mibMouseOn.Item as UserInteractiveObject;
                    if (uo != null && uo.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        if (uo is SeriesBaseXY)
                        {
                            if ((uo as SeriesBaseXY).m_bDisableDragging)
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
            return bInteractionChanged;
        }

    }
}
