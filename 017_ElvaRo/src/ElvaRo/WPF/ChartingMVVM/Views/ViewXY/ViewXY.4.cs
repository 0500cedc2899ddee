/*
 * Routes one pointer-move event on an XY chart view to the first chart element that claims it. In
 * Normal state, the object already held in m_uiobjCurrent gets the move first; then front
 * annotations, the title, scroll bars, legend boxes (which also drive series highlighting), the
 * interactive annotation, axes, other annotations, headers, axis titles and units, cursors and
 * event markers are tried in that order. In ZoomRectangle state an XOR preview rectangle is drawn;
 * in Pan state the axes are panned once a threshold is crossed. Whatever is left goes to the
 * series hit test, then behind cursors and behind annotations, and finally to the zoom/pan handler
 * and map hover highlighting. A return of true means the move was consumed, so the order of the
 * blocks decides which element wins where elements overlap.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using System.Windows;
using ElvaRo.Licensing;
using ElvaRo.Drivers;
using ElvaRo.DrawingUtils;
using ElvaRo.Utils;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Utils;
using ElvaRo.WPF.ChartingMVVM.Exceptions;
using ElvaRo.WPF.ChartingMVVM.ChartAreaFill;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Cursor;
using ElvaRo.WPF.ChartingMVVM.Legend;
using ElvaRo.WPF.ChartingMVVM.ImageAndShape;
using ElvaRo.WPF.ChartingMVVM.ChartOperations;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.UserSourceControls;
using ElvaRo.WPF.ChartingMVVM.ScrollBarControl;
using ElvaRo.WPF.ChartingMVVM.AutoCursorOptions;
using ElvaRo.WPF.ChartingMVVM.ChartEventMarkers;
using ElvaRo.WPF.ChartingMVVM.ChartPalette;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>XY graph view. Allows super-fast data visualization in XY graph.</summary>
	public partial class ViewXY : View2D	 
	{
		/// <summary>
		/// Method to be called when device is moved.
		/// </summary>
		protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart )	
		{
			// Without a chart or its renderer nothing can be hit-tested or drawn, so the move is
			// reported as unhandled.
			if(m_chart == null || m_chart.m_rd == null)
				return(false);

			// Base view handling runs before any XY-specific routing; its return value is not used
			// here.
			base.UserInteractiveDeviceMoved(eventArguments,  eventType, chart);

			// This is the negation of the field, and it is the over-graph flag passed to most
			// handlers below; the front and middle annotation passes pass false instead.
			bool bMouseOverGraph = !m_bUserInteractiveDeviceIsOverGraph;

			// Pointer coordinates are truncated to whole pixels, e.g. (120.7, 45.2) becomes (120,
			// 45), and these integers are used for every hit test and zoom/pan calculation below.
			Double2 dev = m_chart.m_pointUserInteractiveDeviceCoord;
			int iMouseCoordX = (int)dev.X;
			int iMouseCoordY = (int)dev.Y;

			// When MoveOnSameCoordinate reports this pixel as a repeat, all routing is skipped and
			// the move counts as unhandled.
			if(MoveOnSameCoordinate(iMouseCoordX,iMouseCoordY))
				return(false);

			// Holds the object that is already being manipulated; later blocks skip it with "!=
			// moved", and the series hit test treats it as hit without calling its handler again.
			UserInteractiveObject moved = null;

			// The annotation count is read once and shared by all three annotation passes, each of
			// which walks from the highest index down.
			int iSize = m_chart.m_annotations.Count;

			bool bprocessed;
			List<AxisXYBase> exes;

			// Normal state runs priority routing, where each block returns true as soon as a
			// handler accepts the move.
			if(m_state == View2D.States.Normal)
			{
				//current object handling:
				if (m_uiobjCurrent.m_object == null && m_chart.ChartManager != null)
				{
					SeriesBaseXY crv = m_chart.ChartManager.m_activeSeries;
					if(eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary) && crv != null)
					{
						m_uiobjCurrent.m_object	= crv;
					}
				}
				// A current object in an active state (not Idle, IdleOver or Release) keeps
				// receiving moves before any other element is hit-tested.
				if (m_uiobjCurrent.m_object is UserInteractiveObject)
				{
					UserInteractiveObject uio1 = m_uiobjCurrent.m_object as UserInteractiveObject;
					if(uio1.m_eState != UserInteractiveObject.InteractionState.IdleOver && uio1.m_eState != UserInteractiveObject.InteractionState.Idle 
						          && uio1.m_eState != UserInteractiveObject.InteractionState.Release)
					{
						moved = uio1;
						// When the handler rejects the move, the object is released from
						// m_uiobjCurrent and normal routing continues.
						if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, uio1))
						{
							if (m_uiobjCurrent.m_object is SeriesBaseXY)
							{	
								SeriesBaseXY sb = m_uiobjCurrent.m_object as SeriesBaseXY;
								
								// m_seriesDragged is set only while the series is in Drag state
								// and is cleared otherwise.
								if(sb.m_eState == UserInteractiveObject.InteractionState.Drag)
								{
									m_seriesDragged = sb;
								}
								else
								{
									m_seriesDragged = null;
								}
								// When a chart manager exists, it moves a dragged series itself
								// and routing ends, so HandleSeriesDrag does not run for that
								// move.
								if (m_chart.m_chartManager != null && m_seriesDragged!=null)
								{
									m_chart.m_chartManager.DragSeries(m_chart,this,sb,new PointInt(iMouseCoordX, iMouseCoordY));
									return true;
								}
                          
								// The view's drag hook runs first, and the default drag handling
								// runs only when that hook returns false.
								if(!HandleSeriesDrag(eventArguments, eventType, bMouseOverGraph))
								{
									HandleSeriesDragDefault( eventArguments, eventType, bMouseOverGraph );
								}
							}
							else if(m_uiobjCurrent.m_object is AxisXYBase)
							{
								AxisXYBase ax = m_uiobjCurrent.m_object as AxisXYBase;
								// Indicate change of axis if map is open
                                if (ax.m_dragAction == AxisXYBase.DragAction.ResizeMinimum)
                                {
									if (m_map != null)
									{
										m_map.m_bRefreshNeeded = true;
									}

                                    if (ax.m_scaleType == AxisScaleType.Linear)
                                        ax.m_bTemporaryLogClamp = false;
                                    else
                                        ax.m_bTemporaryLogClamp = (ax.m_dMinimum <= ax.m_dZeroLogClamp);
                                }
                                else if (ax.m_dragAction == AxisXYBase.DragAction.ResizeMaximum
                                    || ax.m_dragAction == AxisXYBase.DragAction.Scroll)
                                {
									if (m_map != null)
									{
										m_map.m_bRefreshNeeded = true;
									}
									// Resizing the maximum or scrolling invalidates the automatic
									// label locator; the minimum-resize branch does not.
									m_autoLabelLocator.Invalidate();
								}
							}
							// Any move that the current object accepts ends routing, whatever the
							// type of that object.
							return true;
						}
						else
						{
							m_uiobjCurrent.m_object = null;
						}
					}
					else
					{
						// An Idle object is released here; IdleOver and Release keep it current
						// without handling the move.
						if(uio1.m_eState == UserInteractiveObject.InteractionState.Idle)
						{
							m_uiobjCurrent.m_object = null;
						}
					}
				}

				//Annotations in front
				for (int i=iSize-1;i>=0;i-- )	
				{
					AnnotationXY bckg = m_chart.m_annotations[i];
					if (bckg.m_bVisible && !bckg.m_bBehind && !bckg.m_bRenderBehindAxes || m_uiobjCurrent.m_object == bckg)
					{
						if(HandleDeviceMoveAction( eventArguments, false, bckg ))
						{
							return true;
						}
					}
				}

				//Title
				if(m_chart.m_title!=null){
					// The title is tried only when it is visible and interactive, and not when it
					// already took the move above.
					if(m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction && moved != m_chart.m_title)
					{
						if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, m_chart.m_title ))
						{
							return true;
						}
					}
				}

				//Scroll bars have priority over axes:
				bool bScrollBarX =  HandleHorizontalScrollBarsDeviceMove(eventArguments, bMouseOverGraph, moved);
				bool bScrollBarY =  HandleVerticalScrollBarsDeviceMove(eventArguments, bMouseOverGraph, moved);
				if (bScrollBarX || bScrollBarY)
				{
					return true;
				}

				//Legendboxes
				if(m_listLegendBoxes != null && m_listLegendBoxes.Count > 0)
				{
					// Legend boxes are walked last to first, and each box's hover references are
					// cleared on every move before its hit testing.
					for(int i = m_listLegendBoxes.Count - 1; 0<=i; i-- )
					{
						LegendBoxXY box = m_listLegendBoxes[i] as LegendBoxXY;
						if(box!=null)
						{
							box.hoveredObj = null;
							box.hoveredObj2 = null;

							if ((box.m_bVisible && box.m_bUserInteraction) && moved!=box)
							{
								bool updateHighlightingNeeded=false;
								bool bSelectionFound = false;
								// When title-state updates are enabled, every 2D series is checked
								// for whether the pointer lies inside its legend entry in this
								// box.
								if (box.LegendBoxTitleStateUpdateEnabled())
								{
									IList<SeriesBaseXY> maprimitsetnon2d = GetAll2DSeries();

									bprocessed=false;
									// The selected segment index is set to -1 for the duration of
									// the scan and then restored, so entry tests and highlighting
									// calls see no selected segment.
									int bakselectedsegmentindex = m_chart.m_iSelectedSegmentIndex;
									m_chart.m_iSelectedSegmentIndex = -1;
									box.m_bSeriesHighlighted = false;
									// Only the first entry containing the pointer is highlighted
									// (bprocessed) and all others are unhighlighted. A
									// notification fires only for series whose flag changed, so
									// moving from entry A to entry B yields two notifications: B
									// on and A off.
									foreach (SeriesBaseXY sb in maprimitsetnon2d)
									{
										LegendBoxObject lb = (LegendBoxObject) sb;
										bool oldhighlightingstatus=false;
										bool newhighlightingstatus=false;
										SeriesBaseXY sbase = lb.LegendBoxSeriesObject as SeriesBaseXY;
										if (sbase!=null)
										{
											oldhighlightingstatus = sbase.m_bLegendBoxHighlighted;
										    if (!bprocessed && lb.IsPointInEntry(iMouseCoordX, iMouseCoordY, box, this))
											{
												((IHighlightingItemInt) sbase).SetLegendBoxHighlighting(true ); // box-specific
												updateHighlightingNeeded=true;
												bprocessed=true;
												bSelectionFound=true;

											}
											else
											{
                                                ((IHighlightingItemInt)sbase).SetLegendBoxHighlighting(false); // box-specific
												if (oldhighlightingstatus != sbase.m_bLegendBoxHighlighted)
												    updateHighlightingNeeded=true;
											}
											newhighlightingstatus = sbase.m_bLegendBoxHighlighted;
										}

										if (oldhighlightingstatus!=newhighlightingstatus)
										{
										   OnSeriesHighlightingChanged(newhighlightingstatus, sbase);
										}
									}						
        
									m_chart.m_iSelectedSegmentIndex = bakselectedsegmentindex;
                                    // A hit records the previous state, marks the box as
                                    // highlighting a series, makes the box current if nothing is,
                                    // and ends routing.
                                    if (bSelectionFound)
									{										
										box.m_ePreviousState = box.m_eState;

										box.m_bSeriesHighlighted=true;
										if(m_uiobjCurrent.m_object == null)
										{
											m_uiobjCurrent.m_object = box;
										}

										return(true);
									}
								}

								// A box that highlighted a series earlier and is now Idle clears
								// the legend highlighting of every 2D series.
								if (box.m_bSeriesHighlighted && box.m_eState==UserInteractiveObject.InteractionState.Idle)
								{
									// Request de-highlighting.
									foreach (SeriesBaseXY mb in GetAll2DSeries())
									{
										SeriesBaseXY sbase = ((LegendBoxObject) mb).LegendBoxSeriesObject as SeriesBaseXY;
										if (sbase!=null)
										{
											((IHighlightingItemInt) sbase).SetLegendBoxHighlighting(false); // box-specific
										}
									}

                                    box.m_bSeriesHighlighted = false;
								}

								//Handle scrollbars
								if (HandleDeviceMoveOnLegendBoxScrollBars(box,eventArguments, bMouseOverGraph))
								{
									if(updateHighlightingNeeded)
									{
										box.m_bRedrawNeeded = true;
									}
						
									return true;
								}

								//Handle the actions.
								if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, box ))
								{
									if(updateHighlightingNeeded)
									{
										box.m_bRedrawNeeded = true;
									}
									return true;
								}
								else if(updateHighlightingNeeded)
								{
									return true;
								}
							}
						}
					}
				}

				//Interactive annotation
				if(m_chart.m_interactiveAnnotation != null)
				{
					// The interactive annotation is made interactive only for this call.
					// Afterwards interaction and highlighting are switched off again, and when the
					// move is not accepted its state is forced to Idle.
					AnnotationXY annInteractive = m_chart.m_interactiveAnnotation;
					annInteractive.m_bUserInteraction = true;
					if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, annInteractive ))
					{
						annInteractive.m_bUserInteraction = false;
						annInteractive.m_bHighlighted = false;
						return true;
					}
					annInteractive.m_bUserInteraction = false;
					annInteractive.m_bHighlighted = false;
					annInteractive.m_eState = UserInteractiveObject.InteractionState.Idle;
				}
                
				//Axes
				exes = new List<AxisXYBase>(20);
				exes.AddRange(m_listYAxes); 
				exes.AddRange(m_listXAxes); 
				for(int i = 0; i < exes.Count; i++)	
				{
					AxisXYBase ax = exes[i];
                    if (ax!=null)	
					{
						if (ax.m_bVisible && moved!=ax)
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, ax ))
							{
								if(ax.m_dragAction!=AxisXYBase.DragAction.None && m_map!=null)
									m_map.m_bRefreshNeeded=true;
								return true;
							}
						}
					}
				}
								
				//Annotations
				for (int i=iSize-1;i>=0;i-- )	
				{
					AnnotationXY bckg = m_chart.m_annotations[i];
					if((bckg.m_bVisible && (bckg.m_bBehind ^ bckg.m_bRenderBehindAxes)) && moved != bckg)
					{
						if(HandleDeviceMoveAction( eventArguments, false, bckg ))
						{
							return true;
						}
					}
				}

				//Headers
				for(int ball = m_EX_AxisHeadersTopToBottom.Count - 1; 0<=ball; ball--)	
				{
					if (m_EX_AxisHeadersTopToBottom[ball].m_headerTitle != null)
					{
						TitleBase tb = m_EX_AxisHeadersTopToBottom[ball].m_headerTitle as TitleBase;
						if(tb.m_bVisible && tb != moved)
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, tb ))
							{
								return true;
							}
						}
					}
				}
				for(int ball = m_EX_AxisHeaders.Count - 1; 0<=ball; ball--)	
				{
					if (m_EX_AxisHeaders[ball].m_headerTitle != null)
					{
						TitleBase tb = m_EX_AxisHeaders[ball].m_headerTitle  as TitleBase;
						if(tb.m_bVisible && tb != moved)
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, tb ))
							{
								return true;
							}
						}
					}
				}
				for(int ball = m_EX_Y_AxisHeaders.Count - 1; 0<=ball; ball--)	
				{
					if (m_EX_Y_AxisHeaders[ball].m_headerTitle != null)
					{
						TitleBase tb = m_EX_Y_AxisHeaders[ball].m_headerTitle  as TitleBase;
						if(tb.m_bVisible && tb != moved)
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, tb ))
							{
								return true;
							}
						}
					}
				}

				// On Y axes, all axis titles are tried before any units, and the X axes follow in
				// the same pattern. Only visible axes count, and only titles or units that are
				// visible and have user interaction enabled.
				int yaxes_count = (m_listYAxes != null) ? m_listYAxes.Count : 0;
				if(yaxes_count > 0)
				{
					for(int i_n = yaxes_count - 1; i_n >= 0; i_n--)	
					{
						if(m_listYAxes[i_n] != null && m_listYAxes[i_n].m_bVisible)
						{
							if(m_listYAxes[i_n].m_title != null)
							{
								TitleBase title_n = m_listYAxes[i_n].m_title;
								if(title_n.m_bVisible && title_n.m_bUserInteraction  && title_n != moved)
								{
									if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, title_n ))
									{
										return true;
									}
								}
							}
						}
					}
					for(int i_n = yaxes_count - 1; i_n >= 0; i_n--)	
					{
						if(m_listYAxes[i_n] != null && m_listYAxes[i_n].m_bVisible)
						{
							if(m_listYAxes[i_n].m_units != null)
							{
								TitleBase units_n = m_listYAxes[i_n].m_units;
								if(units_n.m_bVisible && units_n.m_bUserInteraction  && units_n != moved)
								{
									if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, units_n ))
									{
										return true;
									}
								}
							}
						}
					}
				}

				int xaxes_count = (m_listXAxes != null) ? m_listXAxes.Count : 0;
				if(xaxes_count > 0)
				{
					for(int i_n = xaxes_count - 1; i_n >= 0; i_n--)	
					{
						if(m_listXAxes[i_n] != null && m_listXAxes[i_n].m_bVisible)
						{
							if(m_listXAxes[i_n].m_title != null)
							{
								TitleBase title_n = m_listXAxes[i_n].m_title;
								if(title_n.m_bVisible && title_n.m_bUserInteraction  && title_n != moved)
								{
									if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, title_n ))
									{
										return true;
									}
								}
							}
						}
					}
					for(int i_n = xaxes_count - 1; i_n >= 0; i_n--)	
					{
						if(m_listXAxes[i_n] != null && m_listXAxes[i_n].m_bVisible)
						{
							if(m_listXAxes[i_n].m_units != null)
							{
								TitleBase units_n = m_listXAxes[i_n].m_units;
								if(units_n.m_bVisible && units_n.m_bUserInteraction  && units_n != moved)
								{
									if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, units_n ))
									{
										return true;
									}
								}
							}
						}
					}
				}

				//Cursor
				if(m_uiobjCurrent.m_object is LineSeriesCursor)
				{
					LineSeriesCursor cur1 = m_uiobjCurrent.m_object as LineSeriesCursor;
					if(cur1.m_bVisible && cur1 != moved)
					{
                        if(!cur1.m_bBehind && HandleDeviceMoveAction(eventArguments, bMouseOverGraph, cur1))
						{
							return true;
						}
					}
				}
				else
				{
					int iCnt1 = (m_listCursors != null) ? m_listCursors.Count : 0;
					for(int ci = 0; ci < iCnt1; ci++)
					{
						LineSeriesCursor cur = m_listCursors[ci];
						if(cur.m_bVisible && cur != moved)
						{
                            if (!cur.m_bBehind && HandleDeviceMoveAction(eventArguments, bMouseOverGraph, cur))
							{
								return true;
							}
						}
					}
				}

				//Chart event markers+labels
				for(int ie = ((m_listChartEventMarkers != null) ? m_listChartEventMarkers.Count : 0) - 1; ie >= 0 ; ie-- )
				{
					if(m_listChartEventMarkers[ie].m_bVisible && m_listChartEventMarkers[ie] != moved) 
					{
						if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, m_listChartEventMarkers[ie] ))
						{
							return true;
						}
						else if (m_listChartEventMarkers[ie].m_label != null && m_listChartEventMarkers[ie].m_label.m_bVisible)
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, m_listChartEventMarkers[ie].m_label ))
							{
								return true;
							}
						}
					}
				}
				foreach (DigitalLineSeries sb in m_listDigitalLineSeries)
				{
					for(int ie = ((sb.m_listSeriesEventMarkers != null) ? sb.m_listSeriesEventMarkers.Count : 0) - 1; ie >= 0 ; ie-- )
					{
						if(sb.m_listSeriesEventMarkers[ie].m_bVisible && sb.m_listSeriesEventMarkers[ie] != moved) 
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie] ))
							{
								return true;
							}
							else if (sb.m_listSeriesEventMarkers[ie].m_label != null && sb.m_listSeriesEventMarkers[ie].m_label.m_bVisible)
							{
								if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie].m_label ))
								{
									return true;
								}
							}
						}
					}
				}
				foreach (LiteFreeformLineSeries sb in m_listLiteFreeformLineSeries)
				{
					for(int ie = ((sb.m_listSeriesEventMarkers != null) ? sb.m_listSeriesEventMarkers.Count : 0) - 1; ie >= 0 ; ie-- )
					{
						if(sb.m_listSeriesEventMarkers[ie].m_bVisible && sb.m_listSeriesEventMarkers[ie] != moved) 
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie] ))
							{
								return true;
							}
							else if (sb.m_listSeriesEventMarkers[ie].m_label != null && sb.m_listSeriesEventMarkers[ie].m_label.m_bVisible)
							{
								if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie].m_label ))
								{
									return true;
								}
							}
						}
					}
				}
                foreach (LiteLineSeries sb in m_listLiteLineSeries)
				{
					for(int ie = ((sb.m_listSeriesEventMarkers != null) ? sb.m_listSeriesEventMarkers.Count : 0) - 1; ie >= 0 ; ie-- )
					{
						if(sb.m_listSeriesEventMarkers[ie].m_bVisible && sb.m_listSeriesEventMarkers[ie] != moved) 
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie] ))
							{
								return true;
							}
							else if (sb.m_listSeriesEventMarkers[ie].m_label != null && sb.m_listSeriesEventMarkers[ie].m_label.m_bVisible)
							{
								if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie].m_label ))
								{
									return true;
								}
							}
						}
					}
				}
				foreach (SampleDataBlockSeries sb in m_listSampleDataBlockSeries)
				{
					for(int ie = ((sb.m_listSeriesEventMarkers != null) ? sb.m_listSeriesEventMarkers.Count : 0) - 1; ie >= 0 ; ie-- )
					{
						if(sb.m_listSeriesEventMarkers[ie].m_bVisible && sb.m_listSeriesEventMarkers[ie] != moved) 
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie] ))
							{
								return true;
							}
							else if (sb.m_listSeriesEventMarkers[ie].m_label != null && sb.m_listSeriesEventMarkers[ie].m_label.m_bVisible)
							{
								if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie].m_label ))
								{
									return true;
								}
							}
						}
					}
				}
				foreach (PointLineSeriesBase sb in GetAllLineSeries())
				{
					for(int ie = ((sb.m_listSeriesEventMarkers != null) ? sb.m_listSeriesEventMarkers.Count : 0) - 1; ie >= 0 ; ie-- )
					{
						if(sb.m_listSeriesEventMarkers[ie].m_bVisible && sb.m_listSeriesEventMarkers[ie] != moved) 
						{
							if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie] ))
							{
								return true;
							}
							else if (sb.m_listSeriesEventMarkers[ie].m_label != null && sb.m_listSeriesEventMarkers[ie].m_label.m_bVisible)
							{
								if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie].m_label ))
								{
									return true;
								}
							}
						}
					}
				}
				// For stock and high-low series, the marker label is tried whenever it exists,
				// with no visibility check on the label.
				foreach (StockSeries sb in m_listStockStickSeries) 
				{
				    for(int ie = sb.m_listSeriesEventMarkers.Count - 1; 0<=ie; ie--)
				    {
					    if(sb.m_listSeriesEventMarkers[ie].m_bVisible && sb.m_listSeriesEventMarkers[ie] != moved) 
					    {
						    if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie] ))
						    {
							    return true;
						    }
						    else if (sb.m_listSeriesEventMarkers[ie].m_label != null)
						    {
							    if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie].m_label ))
							    {
								    return true;
							    }
						    }
					    }
				    }
			    }
				foreach (HighLowSeriesBase sb in GetAllHighLowSeries()) 
				{
				    for(int ie = ((sb.m_listSeriesEventMarkers != null) ? sb.m_listSeriesEventMarkers.Count : 0) - 1; ie >= 0 ; ie-- )
				    {
					    if(sb.m_listSeriesEventMarkers[ie].m_bVisible && sb.m_listSeriesEventMarkers[ie] != moved) 
					    {
						    if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie] ))
						    {
							    return true;
						    }
						    else if (sb.m_listSeriesEventMarkers[ie].m_label != null)
						    {
							    if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, sb.m_listSeriesEventMarkers[ie].m_label ))
							    {
								    return true;
							    }
						    }
					    }
				    }
			    }
			}
			// While the distance from the press point stays below the threshold on the axes the
			// zoom mode uses, nothing is drawn but the move counts as handled. In horizontal mode
			// with a threshold of 4, pressing at X=100 and moving to X=103 returns without a
			// rectangle.
			if(m_state == View2D.States.ZoomRectangle)
			{
				m_zoomRectState.m_eHit = ViewXY.ZoomRectangleHit.None;

				RectangleZoomMode rzMode = m_zoomPanOptions.m_rectangleZoomMode;

				switch (rzMode)
				{
					case RectangleZoomMode.HorizontalAndVertical:
						// For combined zooming, falling short of the threshold on either axis is
						// enough to wait.
						if (Math.Abs(m_pnMouseDownCoord.X - iMouseCoordX) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX || Math.Abs(m_pnMouseDownCoord.Y - iMouseCoordY) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
							return true;
						break;
					case RectangleZoomMode.Horizontal:
						if (Math.Abs(m_pnMouseDownCoord.X - iMouseCoordX) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX)
							return true;
						break;
					case RectangleZoomMode.Vertical:
						if (Math.Abs(m_pnMouseDownCoord.Y - iMouseCoordY) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
							return true;
						break;					
				}

				// CalculateZoomRectangle fills m_zoomRectState with the hit kind and the min/max
				// corners; a None hit means there is no rectangle to show.
				CalculateZoomRectangle(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iMouseCoordX, iMouseCoordY);

				if(m_zoomRectState.m_eHit == ViewXY.ZoomRectangleHit.None)
					return true;
			
				int iMinimumX = m_zoomRectState.m_iMinX;
				int iMinimumY = m_zoomRectState.m_iMinY;				
				int iMaximumX = m_zoomRectState.m_iMaxX;
				int iMaximumY = m_zoomRectState.m_iMaxY;
		
				m_pointMouseZoomCurrent.X = iMouseCoordX;
				m_pointMouseZoomCurrent.Y = iMouseCoordY;

				// A right-to-left drag not set to zoom in draws the zoom-out preview: two
				// diagonals from corner pairs (min-max and (minX,maxY)-(maxX,minY)) plus a closed
				// five-point border, both drawn as XOR line lists.
				if (m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.RectangleZoomIn && m_zoomRectState.m_eHit == ViewXY.ZoomRectangleHit.RightToLeft)
				{
					//Zoom out rectangle:
					PointFloat [] rectXORZoomOut = { //For helper lines
						new PointFloat(iMinimumX,iMinimumY)    ,  
						new PointFloat(iMaximumX,iMaximumY)    , 
						new PointFloat(iMinimumX,iMaximumY)    , 
						new PointFloat(iMaximumX,iMinimumY)    
					};

					PointFloat [] rectXORZoomOut_2 = { //For borders
						new PointFloat(iMinimumX,iMinimumY)    ,  
						new PointFloat(iMaximumX,iMinimumY)    , 
						new PointFloat(iMaximumX,iMaximumY)    , 	
						new PointFloat(iMinimumX,iMaximumY)    , 
						new PointFloat(iMinimumX,iMinimumY)    
					};                            
					
					m_chart.m_rd.DrawXorLines(LineTypeRD.LineList, ref m_pointXORZoomOut, 
						rectXORZoomOut, true, (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
						PatternRD.FromLinePattern(m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern), m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale, 
						(AntiAliasingRD)m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
						m_zoomPanOptions.m_zoomOutRectLine.m_color.ToColorRD(), m_zoomPanOptions.m_zoomOutRectLine.m_renderSettings, true, false, true);

					m_chart.m_rd.DrawXorLines(LineTypeRD.LineList, ref m_pointXOR, 
						rectXORZoomOut_2, false, (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
						PatternRD.FromLinePattern(m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern), m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale, 
						(AntiAliasingRD)m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
						m_zoomPanOptions.m_zoomOutRectLine.m_color.ToColorRD(), m_zoomPanOptions.m_zoomOutRectLine.m_renderSettings, true, false, true);

					// The plain rectangle is cleared, and the zoom-out area is stored as x=minX,
					// y=the smaller Y, width maxX-minX and height the absolute Y difference.
					m_rectPreviousXOR = RectangleRD.Empty;
                
					m_rectPreviousImBigger = new RectangleRD(rectXORZoomOut_2[0].X,
                        Math.Min(rectXORZoomOut[0].Y,rectXORZoomOut[1].Y),
                        rectXORZoomOut[1].X - rectXORZoomOut[0].X,
						Math.Abs(rectXORZoomOut[1].Y - rectXORZoomOut[0].Y));
				}
				else
				{
					m_rectPreviousImBigger = RectangleRD.Empty;

					// A zero-height rectangle produces no preview unless the Y axes are layered.
					if (iMinimumY == iMaximumY && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
					{								
						m_rectPreviousXOR = RectangleRD.Empty;
						m_rectPreviousImBigger = RectangleRD.Empty;
						
						return true; //No proper zoom rectangle => no zoom action
					}

					m_rectPreviousXOR = new RectangleRD((float)iMinimumX, (float)iMinimumY, (float)(iMaximumX - iMinimumX), (float)(iMaximumY - iMinimumY));						

					// The previous XOR rectangle handle is disposed before the new one replaces
					// it.
					if (m_pointXOR != null)
					{
						m_pointXOR.Dispose();
					}

					m_pointXOR = m_chart.m_rd.DrawXorRectangle(m_rectPreviousXOR, false, (float)m_zoomPanOptions.m_zoomRectLine.m_dWidth,
							PatternRD.FromLinePattern(m_zoomPanOptions.m_zoomRectLine.m_enumPattern), m_zoomPanOptions.m_zoomRectLine.m_iPatternScale, 
							(AntiAliasingRD)m_zoomPanOptions.m_zoomRectLine.m_enumAntiAliasing,
							m_zoomPanOptions.m_zoomRectLine.m_color.ToColorRD(), m_zoomPanOptions.m_zoomRectLine.m_renderSettings);
				}
				
				((IChartNodeInt) m_chart).NotifyChanged(this,this,0,"");
				return true;
			}
			if(m_state == View2D.States.Pan)
			{
				// X difference is start minus current and Y difference is current minus start.
				// Starting at (200,150) with the pointer at (180,160) gives iDiff_x 20 and iDiff_y
				// 10.
				int iDiff_x = m_pointPanStart.X - iMouseCoordX;
				int iDiff_y = iMouseCoordY - m_pointPanStart.Y;
				int iDiffAbs_x = iDiff_x;
				if(iDiff_x < 0)
					iDiffAbs_x = -iDiff_x;
				int iDiffAbs_y = iDiff_y;
				if(iDiff_y < 0)
					iDiffAbs_y = -iDiff_y;

				//Pan:
				if(m_bPanDragged || iDiffAbs_x >= m_zoomPanOptions.m_iMousePanThreshold || iDiffAbs_y >= m_zoomPanOptions.m_iMousePanThreshold)
				{
					m_bPanDragged = true;

					// do not use 'Cast' method when collections contains different derived classes
					List<AxisX> xaxes = (m_listXAxes != null) ? new List<AxisX>(m_listXAxes) : null;
					List<AxisY> yaxes = (m_listYAxes != null) ? new List<AxisY>(m_listYAxes) : null;

					PanAxes(iDiff_x,iDiff_y,xaxes,yaxes,false);
					
					// These direction flags are passed to the map's Pan in the argument order
					// shown, together with the pointer coordinates.
					bool bY_PanEnabled = (m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal);
					bool bX_PanEnabled = (m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Vertical);
					if(m_map != null)
					{
						m_map.Pan(iMouseCoordX,bY_PanEnabled,iMouseCoordY,bX_PanEnabled);
					}

					UpdateAfterPan();
					// UpdateAfterPan always runs, but range notifications and the refresh are
					// skipped while a delayed zoom/pan is in progress.
					if(!m_bPerformingDelayedZoom_Pan)
					{
						NotifyAxisRangesChanged();
						RefreshAfterPan();
					}

					if (m_map!=null)
						m_map.m_mouseOverMapItem = null;
					
					return true;
				}
			}

            //Check all series						
			List<SeriesBaseXY> list_of_all_series = GetSeriesForHitTest();
			bool s_b_any = false;
            List<SeriesBaseXY> reserve_list = new List<SeriesBaseXY>(list_of_all_series.Count);
            Band band = null;
            SeriesBaseXY primary_srs = null;
			for (int i=0; i < list_of_all_series.Count; i++)
			{
				SeriesBaseXY series = list_of_all_series[i];
				if (series.m_bVisible)
				{ 
					if(series == moved || HandleDeviceMoveAction(eventArguments, bMouseOverGraph, series))
					{
						s_b_any = true;
						if (primary_srs == null)
						{							
						    primary_srs = series;
							if (moved == null)	
							{
								moved = series;
							}
						}
						if(band == null && series is Band && (series as Band).m_bMouseOverArea)	
						{
							band = series as Band;
							if (moved == null)	
							{
								moved = series;
							}
						}

						if (series != primary_srs && series != band)
						{
							if (series.m_eState != UserInteractiveObject.InteractionState.Idle)
								reserve_list.Add(series);
						}
					}
				}
			}
            // A band takes precedence: SetSeriesStatesForBand receives the reserve list, the band
            // and the primary series with IdleOver as the target state.
            if (band != null)
            {
                SetSeriesStatesForBand(reserve_list, band, primary_srs,UserInteractiveObject.InteractionState.IdleOver);
			    return true;
            }
			else if (primary_srs != null)
			{
                // Otherwise the primary series becomes current if nothing is, reserved series
                // other than m_seriesHeld are set idle, and the primary series is forced Idle when
                // another object is current.
                if (m_uiobjCurrent.m_object == null)
                {
                    m_uiobjCurrent.m_object = primary_srs;
                }
				foreach(SeriesBaseXY ser in reserve_list)
				{
					if (ser != m_seriesHeld)
					{
						SetInteractiveObjectToIdle(ser);
					}
				}
                if (primary_srs != m_uiobjCurrent.m_object)
                {
                    primary_srs.m_eState = UserInteractiveObject.InteractionState.Idle;
                }
				return true;
			}
			else if (s_b_any)
				return true;

			// Cursors flagged behind are tried only after the series, using the same
			// current-cursor rule as the front cursors.
			if(m_uiobjCurrent.m_object is LineSeriesCursor)
			{
				LineSeriesCursor cur1 = m_uiobjCurrent.m_object as LineSeriesCursor;
				if(cur1.m_bVisible && cur1 != moved)
				{
                    if(cur1.m_bBehind && HandleDeviceMoveAction(eventArguments, bMouseOverGraph, cur1))
					{
						return true;
					}
				}
			}
			else
			{
				int iCnt1 = (m_listCursors != null) ? m_listCursors.Count : 0;
				for(int ci = 0; ci < iCnt1; ci++)
				{
					LineSeriesCursor cur = m_listCursors[ci];
					if(cur.m_bVisible && cur != moved)
					{
                        if(cur.m_bBehind && HandleDeviceMoveAction(eventArguments, bMouseOverGraph, cur))
						{
							return true;
						}
					}
				}
			}

			//Annotations (drawn over graph, BEHIND axes)
			for (int i=iSize-1; 0<=i; i-- )	
			{
				AnnotationXY ann = m_chart.m_annotations[i];
				if((ann.m_bVisible && ann.m_bBehind && ann.m_bRenderBehindAxes) && moved != ann)
				{
					if(HandleDeviceMoveAction( eventArguments, bMouseOverGraph, ann ))
					{
						return true;
					}
				}
			}

			// The map item hovered before the zoom/pan handler runs is captured, since the handler
			// may change m_mouseOverMapItem.
			MapItem mapp = m_map != null ? m_map.m_mouseOverMapItem : null;
			bool bret1 = HandleZoomPanDeviceMove(eventArguments); // ZOOM/PAN handling
                      
			// Hovering a different item unhighlights the old one and highlights the new one, a
			// first hover highlights, and losing the hover unhighlights; all use the current layer
			// index. Staying on the same item changes nothing.
			if (m_map!=null)
			{    if (m_map.m_mouseOverMapItem != null)
				{
					if (mapp!=null && mapp != m_map.m_mouseOverMapItem)
						{
							m_map.UnhighlightMapItem(mapp,m_map.m_iMouseOverMapItemLayer);
							m_map.HighlightMapItem(m_map.m_mouseOverMapItem,m_map.m_iMouseOverMapItemLayer);
							return bret1;
						}
					else
					{
						if (mapp == null)
						{
							m_map.HighlightMapItem(m_map.m_mouseOverMapItem,m_map.m_iMouseOverMapItemLayer);
							return bret1;
						}
					}
				}
				else if (mapp!=null)
					 m_map.UnhighlightMapItem(mapp,m_map.m_iMouseOverMapItemLayer);
			}
			// The zoom/pan handler's result decides whether the move counts as handled.
			return (bret1);
		}
	}
}
