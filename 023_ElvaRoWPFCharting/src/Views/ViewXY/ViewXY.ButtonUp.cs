using ElvaRo.Common.InternalEnums;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;

namespace ElvaRo.WPF.Charting.Views.ViewXY {
	#region ViewXY

	public partial class ViewXY : View2D {

		#region Internal Methods
		/// <summary>
		/// DeviceButtonUp message
		/// </summary>
		/// <param name="eventArguments">Event parameters</param>
		/// <param name="eventType">Event type</param>
		/// <param name="chart"></param>
		/// <returns></returns>
		protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart) {
			// Without rjleg nothing can be routed, so the release is reported as not handled.
			if(m_Chart == null) {
				return false;
			}

			// the mouse starts from outside the graph ?
			bool bWasOutOfRange = !m_bUserInteractiveDeviceIsOverGraph;

			bool canSelect = true;
			bool ret = false;
			if(ZoomPanStateInternal != ZoomPanState.RectangleZooming) {
				#region GRAPH TITLE CHECK
				// the title is checked here to respect the layering order
				if(m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
					HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, m_Chart.m_title);
				#endregion
			} // if(ZoomPanStateInternal != ZoomPanState.RectangleZooming)

			// this must be checked first because if we zoom inside the scrollbar we don't have
			// to zoom inside the chart...
			#region TOP AND BOTTOM HORIZONTAL SCROLLBARS CHECK
			HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret);
			#endregion

			#region LEFT AND RIGHT VERTICAL SCROLLBARS CHECK
			HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret);
			#endregion

			// Casting to int truncates toward zero; for example 10.7 becomes 10 before hit
			// testing.
			Double2 mousePosition = m_Chart.rjped;
			int mouseX = (int)mousePosition.X;
			int mouseY = (int)mousePosition.Y;

			#region LEGEND BOXES CHECK

			if(ZoomPanStateInternal != ZoomPanState.RectangleZooming) {
				
				if(m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count) {

					#region check if the series checkbox or series title of a legend box was clicked
					// Boxes are walked last to first, the same reverse walk the titles use for
					// layering order.
					for(int a = m_listLegendBoxes.Count - 1; 0<=a; a--) {
						LegendBoxXY legendBox = m_listLegendBoxes[a];
						if(legendBox != null && legendBox.m_bVisible && legendBox.m_bUserInteraction) {
							// The hit test includes the Right and Bottom edges.
							if(mouseX >= legendBox.m_rectLegendBox.X && mouseX <= legendBox.m_rectLegendBox.Right && mouseY >= legendBox.m_rectLegendBox.Y && mouseY <= legendBox.m_rectLegendBox.Bottom) {

								IList<SeriesBaseXY> listSeries = GetAll2DSeries();

								// reset the drawing
								legendBox.m_seriesTitleMouseStateChanged = null;
								legendBox.m_seriesVisibleStateChanged = null;
								if(legendBox.m_bShowCheckboxes) {
									foreach(SeriesBaseXY serie in listSeries) {
										if(((ILegendBoxObjectContainer)serie).getLegendBoxObject().HandleButtonUpCheckBoxAndTitle(mouseX, mouseY, legendBox, this)) {
											// rjruc was set to null just above, so visibility
											// flips only if rjrxg set rjruc again during this hit
											// test.
											if (legendBox.m_seriesVisibleStateChanged != null) {
												serie.m_bVisible = !serie.m_bVisible;
											}
											// A bar series also needs FreeAllBarSeriesDrawData after its visibility
											// toggles.
											if(serie is BarSeries) {
												FreeAllBarSeriesDrawData();
											}
											serie.FreeDrawData(false);
											// The first series hit ends the whole release; later
											// boxes and every later handler are skipped.
											return true;
										}
									}
								}
								else {
									// With m_bMoveFromSeriesTitle set, series-title hits are not
									// tested here.
									if (!legendBox.m_bMoveFromSeriesTitle) {
										foreach(SeriesBaseXY serie in listSeries) {
											if(((ILegendBoxObjectContainer)serie).getLegendBoxObject().HandleButtonUpTitle(mouseX, mouseY, legendBox, this)) {
												return true;
											}
										}
									}
								}
							}
							
							// check title and scrollbars of the legend box
							HandleDeviceButtonUpOnLegendBoxScrollBars(legendBox, eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret);
							
							HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, legendBox);
						}
					}
					#endregion	
				}

			} // if(ZoomPanStateInternal != ZoomPanState.RectangleZooming)
			#endregion


			#region GRAPH ANNOTATIONS CHECK
			int countAnnotation = m_Chart.m_listDrawedAnnotations.Count;
			// Only annotations that are neither behind nor rendered behind axes are checked at
			// this point; the behind-axes ones come later, after the titles.
			if(ZoomPanStateInternal == default && countAnnotation > 0) {
				HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, countAnnotation, false, false);
			}
			#endregion

			#region AXES OTHER TITLES

			// the titles are checked here to respect the layering order
			int countTitles = m_listGraphSurfaces.Count;
			if(ZoomPanStateInternal != ZoomPanState.RectangleZooming && 0 < countTitles) {
				for(int i = countTitles -1; 0 <=i; i--) { // must be like this to respect layering order
					if(m_listGraphSurfaces[i].m_titleRelated != null) {
						HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, m_listGraphSurfaces[i].m_titleRelated as TitleBase);
					}
				}
			}
			int _2bottomTitles = m_listPolygonSeriesTitles.Count;
			if(ZoomPanStateInternal != ZoomPanState.RectangleZooming && 0 < _2bottomTitles) {
				for(int i = _2bottomTitles - 1; 0 <= i; i--) { // must be like this to respect layering order
					if(m_listPolygonSeriesTitles[i].m_titleRelated != null) {
						HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, m_listPolygonSeriesTitles[i].m_titleRelated as TitleBase);
					}
				}
			}
			int rightTitles = m_listBandTitles.Count;
			if(ZoomPanStateInternal != ZoomPanState.RectangleZooming && 0 < rightTitles) {
				for(int i = rightTitles - 1; 0 <= i; i--) { // must be like this to respect layering order
					if(m_listBandTitles[i].m_titleRelated != null) {
						HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, m_listBandTitles[i].m_titleRelated as TitleBase);
					}
				}
			}
			#endregion

			#region  AXES TITLE AND MEASUREMENT UNIT TITLE

			// Y AXIS
			int countYAxes = m_listYAxes != null ? m_listYAxes.Count : 0;
			if(ZoomPanStateInternal != ZoomPanState.RectangleZooming && 0 < countYAxes) {
				// Titles
				for(int i = countYAxes - 1; i >= 0; i--) {
					// A hidden axis skips its title even if the title itself is visible.
					if(m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null) {
						TitleBase title = m_listYAxes[i].m_title;
						if(title.m_bVisible && title.m_bUserInteraction) {
							HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, title);
						}
					}
				}
				// Unit titles
				for(int i = countYAxes - 1; i >= 0; i--) {
					if(m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null) {
						TitleBase unitTitle = m_listYAxes[i].m_units;
						if(unitTitle.m_bVisible && unitTitle.m_bUserInteraction) {
							HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, unitTitle);
						}
					}
				}
			}

			// X AXIS

			int countXAxes = m_listXAxes != null ? m_listXAxes.Count : 0;
			if(ZoomPanStateInternal != ZoomPanState.RectangleZooming && countXAxes > 0) {
				// Titles
				for(int i = countXAxes - 1; 0 <= i; i--) {
					if(m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null) {
						TitleBase title = m_listXAxes[i].m_title;
						if(title.m_bVisible && title.m_bUserInteraction) {
							HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, title);
						}
					}
				}
				// Unit titles
				for(int i = countXAxes - 1; 0 <= i; i--) {
					if(m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null) {
						TitleBase unitTitle = m_listXAxes[i].m_units;
						if(unitTitle.m_bVisible && unitTitle.m_bUserInteraction) {
							HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, unitTitle);
						}
					}
				}
			}
			#endregion

			// CLICK ON THE GRAPH
			if(ZoomPanStateInternal == default) {

				// These must be checked here. If cursors and annotations are checked with point lining series, the layering is not correct.
				#region GRAPH ANNOTATIONS CHECK
				HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, countAnnotation, false, true);
				#endregion

				#region CURSORS
				int countCursors = m_listCursors != null ? m_listCursors.Count : 0;
				if(0 < countCursors) {
					for (int i = 0; i < countCursors; i++) {// this must not be ordered backwards so that the previous cursor receives the DeviceButtonUp message
						if (!m_listCursors[i].m_bBehind) {
							HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, m_listCursors[i]);
						}
					}
				}
				#endregion

				// A series that forbids dragging is dropped from m_seriesDragged before the axes, so the
				// axis loop runs in its normal, non-drop form.
				if(m_seriesDragged != null)
					if(m_seriesDragged.m_bDisableDragging)
						m_seriesDragged = null;
				#region point-line series PRE AXES

				List<SeriesBaseXY> pointLineSeries = GetSeriesTopmostFirst();
				#endregion
				#region x/y axes
				List<AxisXYBase> axes = new List<AxisXYBase>(20);
				axes.AddRange(m_listYAxes);
				axes.AddRange(m_listXAxes);
				if(m_seriesDragged == null) {
					for (int i = 0; i < axes.Count; i++) {
						AxisXYBase axis = axes[i];
						if(axis == null || !axis.m_bVisible)
							continue;
						// ret becomes true when the axis already held in mibMouseOn.Item is visited,
						// even if rjxkk reports nothing.
						ret |= mibMouseOn.Item == axis;
						bool tmp = axis.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bWasOutOfRange, false);
						if (tmp) {
							// Only the first axis that reports a hit while canSelect is true
							// becomes mibMouseOn.Item; later hits are set idle instead.
							if (canSelect) {
								mibMouseOn.Item = axis;
							}
							else {
								SetInteractiveObjectToIdle(axis);
							}
							canSelect = false;
							ret = true;
						}
						// rjvww is set on every visible axis, hit or not.
						axis.rjvww = true;
					}

					#region chart event markers
					HandleChartEventMarkersDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret);
					#endregion

					#region point-line series and bubble series AFTER AXES
					HandleSeriesEventMarkersDeviceButtonUp(eventArguments, eventType, pointLineSeries, bWasOutOfRange, ref canSelect, ref ret);
					#endregion

					// Once something has handled the release, only the behind-and-behind-axes
					// annotations still get it; rjsgi and the behind cursors are skipped.
					if(ret) {
						HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, countAnnotation, true, true);
						return true;
					}
				}
				else {
					for(int i = 0; i < axes.Count; i++) {
						AxisXYBase axis = axes[i];
						if(axis != null) {
							axis.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bWasOutOfRange, false);
							// The drop completes on the first axis, Y before X, whose rjwfv is
							// kerfj.rjwgy and that allows series drag-drop. Returning here means
							// later axes never get rjxkk.
							if(axis.m_eDragDropState == AxisXYBase.DragDropState.SeriesOver && axis.m_bAllowSeriesDragDrop) {
								// FreeAllLegendBoxIconData and the OnPropertyChanged notification run only when the target index
								// differs; the manager call and the reset below run even when it
								// is unchanged.
								if(i < m_listYAxes.Count && m_seriesDragged.m_iAssignYAxisIndex != i) {
									m_seriesDragged.AssignYAxisIndex = i;
									FreeAllLegendBoxIconData();
									m_seriesDragged.m_interactionState = UserInteractiveObject.InteractionState.Idle;
									((IChartNodeInt)m_Chart).OnPropertyChanged(this, m_seriesDragged, 1u, "");
								}
								if(m_Chart.m_chartManager != null)
									m_Chart.m_chartManager.OnSeriesDrop(m_Chart, this, m_seriesDragged);
								m_seriesDragged.m_interactionState = UserInteractiveObject.InteractionState.Idle;
								m_seriesDragged.FreeDrawData(false);
								m_seriesDragged = null;
								mibMouseOn.Item = axis;
								HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, countAnnotation, true, true);
								return true;// for sure
							}
							else if(axis.m_enumMouseActionState != default) {
								HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, countAnnotation, true, true);
								return true;
							}
						}
					}
					// assign new graph...
					if(m_Chart.m_chartManager != null) {
						// No axis took the dropped series, so the manager gets it with the release
						// point; without a manager m_seriesDragged stays set.
						m_Chart.m_chartManager.OnSeriesDragMove(m_Chart, this, m_seriesDragged, new PointFloatXY((float)mouseX, (float)mouseY));
						m_seriesDragged = null;
					}

					#region chart event markers
					HandleChartEventMarkersDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret);
					#endregion

					#region point-line series and bubble series AFTER AXES
					HandleSeriesEventMarkersDeviceButtonUp(eventArguments, eventType, pointLineSeries, bWasOutOfRange, ref canSelect, ref ret);
					#endregion

					#region CURSORS
					if(ret) {
						if(ZoomPanStateInternal != ZoomPanState.RectangleZooming && 0 < countCursors) {
							for (int i = 0; i < countCursors; i++) {// this must not be ordered backwards so that the previous cursor receives the DeviceButtonUp message
								if (m_listCursors[i].m_bBehind) {
									HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, m_listCursors[i]);
								}
							}
						}
						if(m_seriesDragged != null) {
							HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, m_seriesDragged);
							// The dragged series becomes the selected object, and whatever was
							// selected before is set idle.
							if(mibMouseOn.Item != null && mibMouseOn.Item != m_seriesDragged) {
								SetInteractiveObjectToIdle(mibMouseOn.Item as UserInteractiveObject);
								m_seriesDragged.m_enumPrevState = UserInteractiveObject.InteractionState.Selected;
								m_seriesDragged.m_interactionState = UserInteractiveObject.InteractionState.Release;
							}
							mibMouseOn.Item = m_seriesDragged;
						}
						else
							HandleSeriesDeviceButtonClicked(eventArguments, eventType, bWasOutOfRange, ref canSelect, pointLineSeries);
						HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, countAnnotation, true, true);
						return true;
					}
					#endregion
				}
				#endregion

				#region SERIES TITLES

				// |= keeps any earlier handled result rather than overwriting it.
				ret |= HandleSeriesDeviceButtonClicked(eventArguments, eventType, bWasOutOfRange, ref canSelect, pointLineSeries);
				if (ZoomPanStateInternal != ZoomPanState.RectangleZooming && 0 < countCursors) {
					for (int i = 0; i < countCursors; i++) {
						if (m_listCursors[i].m_bBehind) {
							HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, m_listCursors[i]);
						}
					}
				}

				HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref ret, countAnnotation, true, true);

				if(ret) {
					return true;
				}
				#endregion

			}

			#region ZOOM MESSAGE HANDLING
			else if(ZoomPanStateInternal == ZoomPanState.RectangleZooming) {


				if( (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom) || 
					(m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom) || 
					(m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom) ) {
					bool limitedX1 = false, limitedX2 = false, limitedY1 = false, limitedY2 = false;
					if(m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph) {
						// since the rectangle zoom may not be able to complete the whole width or height
						// (the rectangle can be smaller than the whole graph area), we modify the point
						// to handle a situation in which we want to extend the zoom "out" of the graph area...
						ClampToGraphArea(ref mouseX, ref mouseY, out limitedX1, out limitedX2, out limitedY1, out limitedY2);
					}
					// The zoom rectangle runs from the press coordinates to the release point,
					// which rjsgy may already have clamped.
					ActionChart(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, mouseX, mouseY, limitedX1, limitedX2, limitedY1, limitedY2);
					SetInteractiveObjectToIdle(mibMouseOn.Item as UserInteractiveObject);

					ret = true;

				}

				// These resets run even when no button action is Zoom, so this state always ends
				// at ZoomPanState.None.
				m_rectZoom = RectangleRD.Empty;
				m_rectZoomOut = RectangleRD.Empty;
				ZoomPanStateInternal = ZoomPanState.None;
				m_zoomingInfo.Reset();
			}
			#endregion
			else if(ZoomPanStateInternal == ZoomPanState.Panning) {
				// clear rectangule selection also in map
				if(m_map != null)
					m_map.ResetPanning();

				ZoomPanStateInternal = ZoomPanState.None;
				// rjsfg is a one-shot flag: it is cleared here and forces a true result once.
				if(rjsfg) {
					rjsfg = false;
					return true;
				}
			}
			return ret;
		}

		#region HandleChartEventMarkersDeviceButtonUp
		/// <summary>
		/// Checks if ChartEventMarkers are updated
		/// </summary>
		private void HandleChartEventMarkersDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bWasOutOfRange, ref bool canSelect, ref bool handled) {
			// chart event markers
			int arrChartEventsCount = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
			// Each marker is followed by its label, and both share canSelect and handled, so after
			// one claims the selection the rest see canSelect false.
			for(int i = arrChartEventsCount - 1; 0 <= i; i--) {
				if(m_listChartEventMarkers[i].m_bVisible) {
					HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref handled, m_listChartEventMarkers[i]);
					// A label is handled only when its marker is visible.
					if(m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
						HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref handled, m_listChartEventMarkers[i].m_label);
				}
			}
		}
		#endregion

		#region HandleAnnotationsDeviceButtonUp
		/// <summary>
		/// Only annotations whose two flags both match are handled, so each call covers one layer.
		/// </summary>
		private void HandleAnnotationsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bWasOutOfRange, ref bool canSelect, ref bool handled, int annotationCount, bool behind, bool renderBehindAxes) {
			// clicking on this view is handled before, because if we're clicking inside the graph and a series
			// won't handle the event, we would be forwarding the event to the underlying window...
			// normally this wouldn't be a problem, but it is, since if the WPFChart is on top of a WinFormsView
			// (for example) we would get the WinFormsView clicked, which means we would loose the focus...
			if(annotationCount > 0) {
				for (int i = annotationCount - 1; 0 <= i; i--) {
					// annotationCount was read before the handlers ran, so rjleg.rjpiy must not
					// shrink during this method.
					AnnotationXY annotation = m_Chart.m_listDrawedAnnotations[i];
					if(annotation.m_bVisible && annotation.m_bBehind == behind && annotation.m_bRenderBehindAxes == renderBehindAxes)
						HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref handled, annotation);
				}
			}
		}
		#endregion

		#region HandleSeriesEventMarkersDeviceButtonUp
		private void HandleSeriesEventMarkersDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, List<SeriesBaseXY> pointLineSeries, bool bWasOutOfRange, ref bool canSelect, ref bool handled) {
			// pointLineSeries must not be null.
			if(0 < pointLineSeries.Count) {
				foreach(SeriesBaseXY series in pointLineSeries) {
					IList<SeriesEventMarker> eventMarkers = null;
					// The first matching type wins, and a series of any other type contributes no
					// markers.
					if(series is BlockSeriesBase) {
						eventMarkers = (series as BlockSeriesBase).m_listSeriesEventMarkers;
					}
					else if(series is PointLineSeriesBase) {
						eventMarkers = (series as PointLineSeriesBase).m_listSeriesEventMarkers;
					}
					else if(series is StockSeries) {
						eventMarkers = (series as StockSeries).m_listSeriesEventMarkers;
					}
					else if(series is HighLowSeriesBase) {
						eventMarkers = (series as HighLowSeriesBase).m_listSeriesEventMarkers;
					}
					if(eventMarkers != null) {
						for(int j = eventMarkers.Count - 1; 0 <= j; j--) {
							if(eventMarkers[j].m_bVisible)
								HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref handled, eventMarkers[j]);
							// Unlike chart event markers, a visible label is handled even when its
							// marker is hidden.
							if(eventMarkers[j].m_label != null && eventMarkers[j].m_label.m_bVisible)
								HandleDeviceButtonUpAction(eventArguments, eventType, bWasOutOfRange, ref canSelect, ref handled, eventMarkers[j].m_label);
						}
					}
				}
			}
		}
		#endregion

		#endregion

	}

	#endregion
}
