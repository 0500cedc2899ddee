namespace ElvaRo.WPF.BindableCharting.Views.ViewXY {
	public partial class ViewXY : ElvaRo.WPF.BindableCharting.Views.View2D
	{
		//
		// ViewXY functions.
		//

		#region ViewXY-functions
		/// <summary>
		/// Handles the button down
		/// </summary>
		/// <param name="eventArguments">Event arguments.</param>
		/// <param name="eventType">Event type.</param>
		/// <param name="chart">Chart.</param>
		/// <returns>True if this object handled the button down event, False otherwise.</returns>
		protected override bool DeviceButtonDown(ElvaRo.WPF.BindableCharting.UserInteractiveDeviceEventArgs eventArguments, ElvaRo.WPF.BindableCharting.UserInteractiveDeviceEventType eventType, LightningChart chart) {
			#region Validate
			// Without a chart there is nothing to hit-test, so the press is reported as unhandled.
			if (m_chart == null) {
				return false;
			}
			#endregion

			// Call handles check before anything else.
			base.DeviceButtonDown(eventArguments, eventType, chart);

			// Reset mouse left button down outside of chart check.
			bool bOverGraph = !this.m_bUserInteractiveDeviceIsOverGraph;

			// Reset panning threshold check.
			m_bPanThresholdExceeded = false;

			// Reset start position flag of zooming info.
			m_zoomingInfo.StartPositionSet = false;

			#region Main title
			if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction) {
				// Check if mouse button down was on this object.
				if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, m_chart.m_title)) {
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
			ElvaRo.RenderingDefinitions.Double2 d2UserInteractiveDeviceEventCoord = m_chart.m_d2UserInteractiveDeviceEventCoord;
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
						if (iEventCoordX >= legendBoxCur.m_borderRect.X && iEventCoordX <= legendBoxCur.m_borderRect.Right && iEventCoordY >= legendBoxCur.m_borderRect.Y && iEventCoordY <= legendBoxCur.m_borderRect.Bottom) {
							System.Collections.Generic.IList<ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY> listSeries = this.GetAll2DSeries();
							legendBoxCur.m_seriesVisibleStateChanged = null;
							legendBoxCur.m_seriesTitleMouseStateChanged = null;
							// Get the series.
							if (legendBoxCur.m_bShowCheckboxes) {
								foreach (ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY serCur in listSeries) {
									if (serCur.HandleButtonDownOrClickCheckBoxAndTitle(iEventCoordX, iEventCoordY, legendBoxCur, this)) {
										return true;
									}
								}
							}
							else {
								foreach (ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY serCur in listSeries) {
									if (serCur.HandleButtonDownOrClickTitleText(iEventCoordX, iEventCoordY, legendBoxCur, this)) {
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
			int iAnnotationCount = m_chart.m_listDrawedAnnotations.Count;
			#region Annotations in front
			// Annotations are checked in three passes split by m_bBehind and m_bRenderBehindAxes.
			// This pass takes only those with neither flag set, so they win over every other
			// object except the main title, scroll bars and legends. While zooming, no annotation
			// pass runs, so a zoom drag is not taken by an annotation.
			if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iAnnotationCount) {
				for (int i = iAnnotationCount - 1; 0 <= i; i--) {
					ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY annotXYCur = m_chart.m_listDrawedAnnotations[i];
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
			int iSeriesTitleCount = m_listSeriesTitles.Count;
			if (0 < iSeriesTitleCount) {
				for (int i = iSeriesTitleCount - 1; 0 <= i; i--) {
					if (m_listSeriesTitles[i].m_titleRelated != null) {
						ElvaRo.WPF.BindableCharting.Titles.TitleBase titleCur = m_listSeriesTitles[i].m_titleRelated as ElvaRo.WPF.BindableCharting.Titles.TitleBase;
						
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
						ElvaRo.WPF.BindableCharting.Titles.TitleBase titleCur = m_listPolygonSeriesTitles[i].m_titleRelated as ElvaRo.WPF.BindableCharting.Titles.TitleBase;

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
						ElvaRo.WPF.BindableCharting.Titles.TitleBase titleCur = m_listBandTitles[i].m_titleRelated as ElvaRo.WPF.BindableCharting.Titles.TitleBase;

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
						ElvaRo.WPF.BindableCharting.Titles.TitleBase titleAxCur = m_listYAxes[i].m_title;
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
						ElvaRo.WPF.BindableCharting.Titles.TitleBase titleAxCur = m_listYAxes[i].m_units;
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
						ElvaRo.WPF.BindableCharting.Titles.TitleBase titleAxCur = m_listXAxes[i].m_title;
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
						ElvaRo.WPF.BindableCharting.Titles.TitleBase titleAxCur = m_listXAxes[i].m_units;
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
			if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iAnnotationCount) {
				for (int i = iAnnotationCount - 1; 0 <= i; i--) {
					ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY annotXYCur = m_chart.m_listDrawedAnnotations[i];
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
			System.Collections.Generic.IList<ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY> listHitTestedSeries = this.GetHitTestSeries();
			foreach (ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY serCur in listHitTestedSeries) {
				System.Collections.Generic.IList<ElvaRo.WPF.BindableCharting.EventMarkers.SeriesEventMarker> listSEM = null;
				if (serCur is ElvaRo.WPF.BindableCharting.SeriesXY.BlockSeriesBase) {
					listSEM = (serCur as ElvaRo.WPF.BindableCharting.SeriesXY.BlockSeriesBase).m_listSeriesEventMarkers;
				}
				else if (serCur is ElvaRo.WPF.BindableCharting.SeriesXY.PointLineSeriesBase) {
					listSEM = (serCur as ElvaRo.WPF.BindableCharting.SeriesXY.PointLineSeriesBase).m_listSeriesEventMarkers;
				}
				else if (serCur is ElvaRo.WPF.BindableCharting.SeriesXY.StockSeries) {
					listSEM = (serCur as ElvaRo.WPF.BindableCharting.SeriesXY.StockSeries).m_listSeriesEventMarkers;
				}
				else if (serCur is ElvaRo.WPF.BindableCharting.SeriesXY.HighLowSeriesBase) {
					listSEM = (serCur as ElvaRo.WPF.BindableCharting.SeriesXY.HighLowSeriesBase).m_listSeriesEventMarkers;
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
			foreach (ElvaRo.WPF.BindableCharting.Axes.AxisY axCur in m_listYAxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisY>.Value) {
				// m_iLastValidDiff is cleared on every axis before its hit test, so a new drag
				// starts with no remaining difference from an earlier one. Axes after the one that
				// takes the press are not cleared.
				axCur.m_iLastValidDiff = 0;
				// Check if mouse button down was on this object.
				if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, axCur)) {
					return true;
				}
			}
			foreach (ElvaRo.WPF.BindableCharting.Axes.AxisX axCur in m_listXAxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisX>.Value) {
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
			System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY> listNotResizeableSeries = new System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY>(listHitTestedSeries.Count);
			ElvaRo.WPF.BindableCharting.SeriesXY.Band resizeableSeries = null;
			ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY draggableSeries = null;
			// Every hit-tested series gets HandleDeviceButtonDownAction, so several can change
			// state on one press. A Band hit on its resize edge, whose state is not MouseOver,
			// takes priority. It stops the loop at once, so later series are not processed.
			foreach (ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY serCur in listHitTestedSeries) {
				if (HandleDeviceButtonDownAction(eventArguments, bOverGraph, serCur)) {
					bSerieFound = true;

					// Save resizeable object.
					if (resizeableSeries == null &&
						serCur is ElvaRo.WPF.BindableCharting.SeriesXY.Band &&
						(serCur as ElvaRo.WPF.BindableCharting.SeriesXY.Band).m_bMouseOverResizeEdge &&
						serCur.m_interactionState != UserInteractiveObject.InteractionState.IdleOver) {
						resizeableSeries = serCur as ElvaRo.WPF.BindableCharting.SeriesXY.Band;
						break;
					}

					// Save draggable object.
					if (draggableSeries == null) {
						draggableSeries = serCur;
					}
					if (serCur.m_interactionState == UserInteractiveObject.InteractionState.Selecting) {
						if (m_chart.m_chartManager != null) {
							m_chart.m_chartManager.StartSeriesDrag(m_chart, this, serCur);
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
				foreach (ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY serCur in listHitTestedSeries) {
					if (serCur != resizeableSeries) {
						SetInteractiveObjectToIdle(serCur);
					}
				}
				return true;
			}
			// Handle draggable iobjects.
			if (draggableSeries != null) {
				foreach (ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY serCur in listHitTestedSeries) {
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
			if (m_mousedObject.Item is ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY) {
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
			if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iAnnotationCount) {
				for (int i = iAnnotationCount - 1; 0 <= i; i--) {
					ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY annotXYCur = m_chart.m_listDrawedAnnotations[i];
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
			bool bLeftButton = eventArguments.IsButtonPressed(ElvaRo.WPF.BindableCharting.UserInteractiveDeviceButton.Primary);
			bool bMiddleButton = eventArguments.IsButtonPressed(ElvaRo.WPF.BindableCharting.UserInteractiveDeviceButton.Tertiary);
			bool bRightButton = eventArguments.IsButtonPressed(ElvaRo.WPF.BindableCharting.UserInteractiveDeviceButton.Secondary);
			bool bContainsShift = m_zoomPanOptions.m_bShiftEnabled && (m_chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0;
			bool bContainsCtrl = m_zoomPanOptions.m_bCtrlEnabled && (m_chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0;

			// Check if point at cursor is object within the buffers.
			GetItemUnderMouse(eventArguments);

			#region Map
			// If map item was hit, set it to ViewXY Map m_pointerOver.
			if (m_map != null && m_map.m_mouseOverMapItem != null && bLeftButton) {
				m_map.OnMouseDownOnMapItem(m_map.m_mouseOverMapItem, m_map.m_iMouseOverMapItemLayer);
			}
			#endregion

			// Check if shift or ctrl should be used.
			if ((bLeftButton | bRightButton) && (bContainsShift | bContainsCtrl)) {
				m_mousedObject.Item = null;
				// Assume that mouse was started to drag inside the area of the chart.
				if (iEventCoordX > m_iMarginLeft && iEventCoordX < m_chart.m_iClientSizeW - m_iMarginRight && iEventCoordY > m_iMarginTop && iEventCoordY < m_chart.m_iClientSizeH - m_iMarginBottom) {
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
						ZoomPanState = ZoomPanState2D.Zooming;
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
			if ((m_zoomPanOptions.m_mouseButtonActionLeft == ElvaRo.WPF.BindableCharting.UserInteractiveDeviceButtonAction.Zoom & bLeftButton) || (m_zoomPanOptions.m_mouseButtonActionMiddle == ElvaRo.WPF.BindableCharting.UserInteractiveDeviceButtonAction.Zoom & bMiddleButton) || (m_zoomPanOptions.m_mouseButtonActionRight == ElvaRo.WPF.BindableCharting.UserInteractiveDeviceButtonAction.Zoom & bRightButton)) {
				m_mousedObject.Item = null;
				// Unlike the modifier and pan checks, the left and top margin lines count as
				// inside here.
				if (iEventCoordX >= m_iMarginLeft && iEventCoordX < m_chart.m_iClientSizeW - m_iMarginRight && iEventCoordY >= m_iMarginTop && iEventCoordY < m_chart.m_iClientSizeH - m_iMarginBottom) {
					bool bStartZooming = true;
					// The map-powered annotation is not interactive by default. Interaction is
					// turned on only for this one hit test and then reset, along with its
					// selection. If it takes the press, zoom does not start, but the press is
					// still consumed.
					if (m_chart.m_annotationMapPowered != null) {
						// Handle (check) map powered annotation since it takes interaction to enter/exit the map.
						ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY annotationMapPowered = m_chart.m_annotationMapPowered;
						annotationMapPowered.m_bUserInteraction = true;
						var bTemp = HandleDeviceButtonDownAction(eventArguments, bOverGraph, annotationMapPowered);
						if (bTemp) {
							bStartZooming = false;
						}
						annotationMapPowered.m_bUserInteraction = false;
						annotationMapPowered.m_bSelected = false;
						annotationMapPowered.m_eSelectedState = ElvaRo.WPF.BindableCharting.Annotations.AnnotationBase.SelectedState.Idle;
					}

					// The cross cursor and the Zooming state are set only when no map annotation
					// took the press.
					if (bStartZooming) {
						SetChartCursor(MouseCursors.Cross);
						ZoomPanState = ZoomPanState2D.Zooming;
					}

					// Mouse was pressed in chart, reset zoom rectangles.
					m_rectZoom = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
					m_rectZoomOut = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

					// Handled by Zooming.
					return true;
				}
			}

			// Check if pan should be executed.
			if ((m_zoomPanOptions.m_mouseButtonActionLeft == ElvaRo.WPF.BindableCharting.UserInteractiveDeviceButtonAction.Pan & bLeftButton) || (m_zoomPanOptions.m_mouseButtonActionMiddle == ElvaRo.WPF.BindableCharting.UserInteractiveDeviceButtonAction.Pan & bMiddleButton) || (m_zoomPanOptions.m_mouseButtonActionRight == ElvaRo.WPF.BindableCharting.UserInteractiveDeviceButtonAction.Pan & bRightButton)) {
				m_mousedObject.Item = null;
				// Assume that mouse was started to drag inside the area of the chart.
				if (iEventCoordX > m_iMarginLeft && iEventCoordX < m_chart.m_iClientSizeW - m_iMarginRight && iEventCoordY > m_iMarginTop && iEventCoordY < m_chart.m_iClientSizeH - m_iMarginBottom) {
					// The start point is saved before the axes and the map begin panning, so the
					// map is given the same origin as the axes.
					m_pointPanStart = (new PointInt(iEventCoordX, iEventCoordY)).ToRenderingType();
					this.StartPanning(iEventCoordX, iEventCoordY);
					ZoomPanState = ZoomPanState2D.Panning;

					#region Map
					if (m_map != null) {
						m_map.StartPan(m_pointPanStart);
					}
					#endregion

					// Handled by Panning.
					return true;
				}
			}
			// No object, zoom or pan took the press, so the caller may handle it.
			return false;
		}

		/// <summary>
		/// Start panning.
		/// </summary>
		/// <param name="startX">Start coordinate X.</param>
		/// <param name="startY">Start coordinate Y.</param>
		/// <param name="touch">Touch bool.</param>
		internal void StartPanning(int startX, int startY, bool touch = false) {
			// A touch start is stored in the touch-down fields. A pointer start goes to the device
			// down coordinate, and the other pair of fields is left unchanged.
			if (m_chart != null) {
				if (touch) {
					m_chart.m_fTouchDownX = startX;
					m_chart.m_fTouchDownY = startY;
				}
				else {
					m_chart.m_d2UserInteractiveDeviceDownEventCoord = new ElvaRo.RenderingDefinitions.Double2(startX, startY);
				}
			}

			// XAxis panning
			foreach (var axCur in m_listXAxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisX>.Value) {
				// Every X axis and then every Y axis receives the same start point. A null axis
				// list is treated as empty.
				axCur.StartPanning(this, startX, startY);
			}
			// YAxis panning
			foreach (var axCur in m_listYAxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisY>.Value) {
				axCur.StartPanning(this, startX, startY);
			}
		}

		/// <summary>
		/// Updates axis min ja max values with current values.
		/// </summary>
		internal void UpdatePanStartAxisMinMax() {
			// Update pan start min & max.
			foreach (var axCur in m_listXAxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisX>.Value) {
				// The current range of each axis becomes the new pan reference. Later pan offsets
				// are then measured from here and not from the original press.
				axCur.m_dPanStartMin = axCur.m_dMinimum;
				axCur.m_dPanStartMax = axCur.m_dMaximum;
			}
			foreach (var axCur in m_listYAxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisY>.Value) {
				axCur.m_dPanStartMin = axCur.m_dMinimum;
				axCur.m_dPanStartMax = axCur.m_dMaximum;
			}
		}
		#endregion
	}
}
