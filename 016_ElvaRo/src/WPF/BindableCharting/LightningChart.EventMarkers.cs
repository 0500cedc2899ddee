/*
 * Draws the XY view's event markers. Chart-level markers get X from their X-axis value (or 0 when
 * not axis-bound) and Y from a fixed vertical slot or from drag state; series-level markers are
 * placed by their own CalculateLocation against the series' axes. Both paths pass each marker to
 * DrawEventMarker, which renders the symbol through the rendering device, stores the symbol
 * rectangle for the current sweep page, and queues label text into a list chosen by the marker's
 * clip mode. The label texts are drawn in batches only after all symbols, each batch under its own
 * clip rectangle, and the previously active clip rectangle is put back. Series markers that act as
 * cursors also get Y-axis tick lines from DrawYAxisTicksOnMarker.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Windows.Media.Effects;

using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.EventMarkers;

using ElvaRo.RenderingDefinitions;

using ElvaRo.RenderingEngine;
using PointDouble2D = ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D;


namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt
	{
		#region Methods - Event Markers

		/// <summary>
		/// Draws the chart-level markers that are not bound to an X axis, plus the bound markers
		/// whose axis is axisX; bound markers are skipped when their axis is a different one.
		/// xAxisMin and xAxisMax give the range for value-to-pixel conversion, sweepPageIndex picks
		/// which page rectangle is stored, and ar, when given, limits when the page 0 rectangle is
		/// updated.
		/// </summary>
		void DrawChartEventMarkers(AxisX axisX, double xAxisMin, double xAxisMax, int sweepPageIndex, AxisRange ar = null)
		{
			// A null or empty list returns before anything is batched or any clip rectangle is
			// changed.
			if (this.m_viewXY.m_listChartEventMarkers == null ||
                this.m_viewXY.m_listChartEventMarkers.Count < 1) return;

			float xCoord, yCoord;

			// Texts are collected per clip layer and drawn after every symbol, so labels lie on
			// top of all marker symbols rather than between them.
			List<BatchTextDrawItem> listBatchTextsOutOfClipX = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> listBatchTextsNoClip = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> listBatchTextsInClipGraph = new List<BatchTextDrawItem>(9);

			// The clip in force on entry is saved so each layer can set its own clip and then
			// restore this one.
			RectangleRD previousClipRectRD = this.m_rd.GetClipRect();
			// Graph interior intersected with the current clip, so graph-clipped markers also stay
			// inside whatever clip the caller had set.
			RectangleRD tempClipRect = RectangleRD.Intersect(this.m_viewXY.m_drawRoundGraphRectInside, previousClipRectRD);

			// for series attached event markers
			if (this.m_viewXY.m_listChartEventMarkers != null)
			{
                foreach (ChartEventMarker em in this.m_viewXY.m_listChartEventMarkers ?? EmptyList<ChartEventMarker>.Value)
				{
					// An axis-bound marker with no axis gets its owners set again from the view
					// before its axis is read below.
					if (em.m_axisX == null && em.m_bBindToXAxis) // just in case owner has changed this (unlikely?)
						em.SetSubNodeOwners(this.m_viewXY);

					if (em.m_bVisible)
					{
						// A bound marker must belong to the axis being drawn and its value must
						// pass the range check, which also takes the marker's X-range clip flag
						// into account.
						if (em.m_bBindToXAxis)
						{
							// Jos menty out-of-range, ei piirretä
							if (axisX != em.m_axisX || 
                                !AxisX.IsValueValidOnCurrentAxisRange(axisX, 0, em.m_dXValue, em.m_bClipInsideXRange)) 
                                continue;

							xCoord = axisX.ValueToCoordNonDPI(em.m_dXValue, 
								                              xAxisMin,
								                              xAxisMax);
						}
						else
						{
							// Unbound markers start at pixel 0; their real horizontal place comes
							// from the drag fields and the offset added further down.
							xCoord = 0;
						}

						// Vertical slot in pixels. With client height 400, top margin 20 and
						// bottom margin 40, GraphTop is 20, GraphBottom is 360 and GraphCenter is
						// (400 - 40 + 20) / 2 = 190, the midpoint of 20 and 360; unknown values
						// fall back to GraphCenter.
						switch (em.m_enumVertPosition)
						{
							case ChartEventMarkerVerticalPosition.Top:
								yCoord = 0;
								break;
							case ChartEventMarkerVerticalPosition.GraphTop:
								yCoord = this.m_viewXY.m_iMarginTop;
								break;
							case ChartEventMarkerVerticalPosition.GraphCenter:
								yCoord = (this.m_iClientSizeH - this.m_viewXY.m_iMarginBottom + this.m_viewXY.m_iMarginTop) / 2f;
								break;
							case ChartEventMarkerVerticalPosition.GraphBottom:
								yCoord = this.m_iClientSizeH - this.m_viewXY.m_iMarginBottom;
								break;
							case ChartEventMarkerVerticalPosition.Bottom:
								yCoord = this.m_iClientSizeH;
								break;
							default:
								yCoord = (this.m_iClientSizeH - this.m_viewXY.m_iMarginBottom + this.m_viewXY.m_iMarginTop) / 2f;
								break;
						}

						// While dragged, the position comes from drag state instead. The offset is
						// subtracted here because it is added back for every marker further down,
						// so it is not applied twice.
						if (em.m_bDraggedByUser)
						{
							if (em.m_bBindToXAxis)
								xCoord = axisX.ValueToCoordNonDPI(em.m_pointMouseMoveValuePosition.m_X, false) - em.m_offset.m_iX;
							else
								xCoord = em.m_iDragStartItemPositionX + em.m_iMouseMoveOffsetFromDownX - em.m_offset.m_iX + em.m_iDraggedOffsetStartX;

							yCoord = em.m_iDragStartItemPositionY + em.m_iMouseMoveOffsetFromDownY - em.m_offset.m_iY + em.m_iDraggedOffsetStartY;
						}
						else
						{
                            // When not dragged, the current pixel position is turned back into
                            // axis values and kept in m_pointMouseMoveValuePosition; a drag of an
                            // axis-bound marker then starts from that value. Missing axes fall
                            // back to the view's first X and Y axis.
                            AxisX X = axisX; if (X == null) X = (this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes[0] : null;
                            AxisY Y = em.m_axisY; if (Y == null) Y = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes[0] : null;
                            double valx, valy;
                            X.CoordToValueNonDPI((int)xCoord + em.m_iDraggedOffsetStartX, out valx, em.m_bClipInsideGraph);
                            Y.CoordToValueNonDPI(yCoord, out valy);
                            em.m_pointMouseMoveValuePosition = new PointDouble2D(valx, valy);
						}
						
						// Applied after both branches; the drag branch subtracted the same offset
						// beforehand.
						xCoord += em.m_offset.m_iX;
						yCoord += em.m_offset.m_iY;

						// Three layers: graph clip uses tempClipRect and queues texts in
						// listBatchTextsNoClip; neither clip flag uses no clip and queues in
						// listBatchTextsOutOfClipX; X-range clip alone keeps the caller's clip.
						// checkVisibleRange is true whenever either flag is set, so such symbols
						// are skipped when outside the graph's horizontal margins.
						if (em.m_bClipInsideGraph)
						{
							// Layers in orders 1,3,2
							// 1. layer - clip in the range of the chart
							this.m_rd.SetClipRect(tempClipRect);
							DrawEventMarker(xCoord, yCoord, em, sweepPageIndex, ref listBatchTextsNoClip, 
                                            em.m_bClipInsideXRange || em.m_bClipInsideGraph,
                                            false, ar);
							this.m_rd.SetClipRect(previousClipRectRD);
						}
						else if (!em.m_bClipInsideXRange)
						{
							// 2. layer - no clip
							this.m_rd.SetClipRect(RectangleRD.Empty);
							DrawEventMarker(xCoord, yCoord, em, sweepPageIndex, ref listBatchTextsOutOfClipX, 
                                            em.m_bClipInsideXRange || em.m_bClipInsideGraph,
                                            false, ar);
							this.m_rd.SetClipRect(previousClipRectRD);
						}
						else
						{
							// 3. layer - x range clip
							this.m_rd.SetClipRect(previousClipRectRD);
							DrawEventMarker(xCoord, yCoord, em, sweepPageIndex, ref listBatchTextsInClipGraph, 
                                            em.m_bClipInsideXRange || em.m_bClipInsideGraph,
                                            false, ar);
						}

						// Copies the top-left of the symbol rectangle DrawEventMarker just stored
						// for this page. When ar is given and the symbol misses it, page 0's
						// rectangle keeps its older value.
						if (sweepPageIndex == 0)
						{
							em.m_iNonBindXCoordinate = (int)em.m_rectSymbolPage0.X;
							em.m_iNonBindYCoordinate = (int)em.m_rectSymbolPage0.Y;
						}
						else
						{
							em.m_iNonBindXCoordinate = (int)em.m_rectSymbolPage1.X;
							em.m_iNonBindYCoordinate = (int)em.m_rectSymbolPage1.Y;
						}
					}
				}
			}
			// Each text batch is drawn under the same clip as its symbols' layer: no clip, the
			// caller's clip, or tempClipRect. The caller's clip is active once all three are done.
			if (0 < listBatchTextsOutOfClipX.Count)
			{
				this.m_rd.SetClipRect(RectangleRD.Empty);
				this.m_rd.DrawRotatedStringBatch(listBatchTextsOutOfClipX, false);
				this.m_rd.SetClipRect(previousClipRectRD);
			}
			if (0 < listBatchTextsInClipGraph.Count)
			{
				this.m_rd.SetClipRect(previousClipRectRD);
				this.m_rd.DrawRotatedStringBatch(listBatchTextsInClipGraph, false);
			}
			if (0 < listBatchTextsNoClip.Count)
			{
				this.m_rd.SetClipRect(tempClipRect);
				this.m_rd.DrawRotatedStringBatch(listBatchTextsNoClip, false);
				this.m_rd.SetClipRect(previousClipRectRD);
			}
		}


		/// <summary>
		/// Draws the markers attached to one series. Owners are reset when invalid, and a
		/// ChartException is thrown when the series' X or Y axis cannot be resolved; the marker
		/// list and the Y solver delegate are then picked by series type before each marker is
		/// placed and drawn.
		/// </summary>
		void DrawSeriesEventMarkers(double xAxisMin, double xAxisMax, SeriesBaseXY ls, int sweepPageIndex, int pageCount) 
		{
			if(!ls.OwnerAndChartValidAndAxesNotNull(this.m_viewXY))
				ls.SetSubNodeOwners(m_viewXY);

			if(!m_viewXY.CheckAndUpdateSeriesXAxis(ls)) 
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
					"Invalid x-axis or index for series when trying to draw SeriesEventMarker.", false);
			if(!m_viewXY.CheckAndUpdateSeriesYAxis(ls)) 
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
					"Invalid y-axis or index for series when trying to draw SeriesEventMarker.", false);

			// Even after the checks pass, a series without both axes draws nothing.
			if (ls.m_axisY == null || ls.m_axisX == null) return;

			float graphSegmentTop;
			float graphSegmentHeight;
			// The Y axis segment's top and height are handed to each marker's location
			// calculation.
			ls.m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
			
			// CalculateLocation sets these through ref, so each informational message is raised at
			// most once per call however many markers trigger it.
			bool bSeriesResolverWarningGiven = false;
			bool bFollowSeriesWarningGiven = false;

			List<BatchTextDrawItem> listBatchTextsOutOfClipX = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> listBatchTextsInClipGraph = new List<BatchTextDrawItem>();

			IList<SeriesEventMarker> listMarkers = new List<SeriesEventMarker>();
			SolveYCoordAtXCoordDelegate solveYCoordDel = null;
			bool cacheRebuild = false;

			// Series types other than the three handled here keep an empty list and draw nothing.
			// A PointLineSeriesBase that is neither high-low nor progressive single line gets no
			// solver and leaves solveYCoordDel null.
			if(ls is PointLineSeriesBase) 
			{
				PointLineSeriesBase pls = ls as PointLineSeriesBase;
				if (pls.m_listSeriesEventMarkers != null) 
				{
					IList<SeriesEventMarker> rtv = pls.m_listSeriesEventMarkers;
					// The assignment inside the test copies the list and falls back to the shared
					// empty list if it is null.
					if ((listMarkers = rtv) == null)
						listMarkers = EmptyList<SeriesEventMarker>.Value;
				}
				if(ls is HighLowSeriesBase) 
				{
					solveYCoordDel = new SolveYCoordAtXCoordDelegate((ls as HighLowSeriesBase).SolveYCoordAtXCoord);
				}
				else if (ls is ProgressiveSingleLineSeriesBase)
				{
					solveYCoordDel = new SolveYCoordAtXCoordDelegate((ls as ProgressiveSingleLineSeriesBase).SolveYCoordAtXCoord);
				}
				// The points-added flag tells CalculateLocation whether its resolver data must be
				// rebuilt; StockSeries leaves it false.
				cacheRebuild = pls.m_bPointsAddedSinceCursorResolverFullUpdate;
			}
			else if(ls is BlockSeriesBase) 
			{
				BlockSeriesBase bs = ls as BlockSeriesBase;
				if (bs.m_listSeriesEventMarkers != null) 
				{
					IList<SeriesEventMarker> rtv = bs.m_listSeriesEventMarkers;
					if ((listMarkers = rtv) == null)
						listMarkers = EmptyList<SeriesEventMarker>.Value;
				}
				if(bs is SampleDataBlockSeries || bs is LiteLineSeries) 
				{
					solveYCoordDel = new SolveYCoordAtXCoordDelegate(bs.SolveYCoordAtXCoord);
				}
				else if(ls is LiteFreeformLineSeries) 
				{
					solveYCoordDel = new SolveYCoordAtXCoordDelegate(bs.SolveYCoordAtXCoord);
				}
				cacheRebuild = bs.m_bPointsAddedSinceCursorResolverFullUpdate;
			}
			else if(ls is StockSeries) 
			{
				StockSeries fs = ls as StockSeries;
				if (fs.m_listSeriesEventMarkers != null) 
				{
					IList<SeriesEventMarker> rtv = fs.m_listSeriesEventMarkers;
					if ((listMarkers = rtv) == null)
						listMarkers = EmptyList<SeriesEventMarker>.Value;
				}
				solveYCoordDel = new SolveYCoordAtXCoordDelegate(fs.SolveYCoordAtXCoord);
			}

			if(0 < listMarkers.Count) 
			{
				RectangleRD previousClipRectRD = m_rd.GetClipRect();

				// Default graph segment from client width minus margins; GetSeriesXAxisProperties
				// may change these by ref for the series' own X axis.
				int graphSegmentWidth = this.m_iClientSizeW - this.m_iMarginLeft - this.m_iMarginRight;
                float graphSegmentLeft = this.m_iMarginLeft;
                float graphSegmentRight = this.m_iClientSizeW - this.m_iMarginRight;

				AxisX lastAxisX = null;
				double axisXInterval = 0;
				double axisXValueToDrawOffsetX = 0;
				double axisXValueToDrawOffsetY = 0;

                // lastAxisX is null here and the series' X axis was checked as non-null above, so
                // the properties are read exactly once per call.
                if (ls.m_axisX != lastAxisX)
                {
                    GetSeriesXAxisProperties(ls, xAxisMin, xAxisMax, sweepPageIndex, ref graphSegmentWidth, ref graphSegmentLeft, ref graphSegmentRight,
                            out lastAxisX, ref axisXInterval, ref axisXValueToDrawOffsetX, out axisXValueToDrawOffsetY);
                }

                foreach (SeriesEventMarker em in listMarkers) 
				{
					if (em != null) 
					{
						bool secondPointExists = false;
						// Ties the marker to this series before its location is calculated.
						em.SetSubNodeOwners(ls);
						
                        float xCoord, yCoord1, yCoord2;
                        
                        // A false return means the marker is not drawn this frame. When
                        // secondPointExists is true, the same symbol and label are drawn a second
                        // time at yCoord2 with the same X.
                        if (em.CalculateLocation(solveYCoordDel, this.m_viewXY, ls, lastAxisX, xAxisMin, xAxisMax, sweepPageIndex, pageCount,
                                             graphSegmentWidth, graphSegmentLeft, graphSegmentRight, graphSegmentTop, graphSegmentHeight,
                                             axisXValueToDrawOffsetY, axisXInterval, axisXValueToDrawOffsetX,
                                             cacheRebuild, ref bSeriesResolverWarningGiven, ref bFollowSeriesWarningGiven,
                                             out secondPointExists, out xCoord, out yCoord1, out yCoord2))
                        {

							// (Don't wan't to clip? Done)
							if (!em.m_bClipInsideGraph)
							{
								// Unclipped markers draw with no clip and queue texts for an
								// unclipped batch; clipped ones keep the caller's clip for both
								// symbol and text.
								this.m_rd.SetClipRect(RectangleRD.Empty);
                                this.DrawEventMarker<SeriesMarkerPointShapeStyle>(xCoord, yCoord1, em, sweepPageIndex, ref listBatchTextsOutOfClipX, em.m_bClipInsideGraph, false);
								if (secondPointExists)
                                    this.DrawEventMarker<SeriesMarkerPointShapeStyle>(xCoord, yCoord2, em, sweepPageIndex, ref listBatchTextsOutOfClipX, em.m_bClipInsideGraph, false);
							}
							else
							{
								this.m_rd.SetClipRect(previousClipRectRD);
				                this.DrawEventMarker<SeriesMarkerPointShapeStyle>(xCoord, yCoord1, em, sweepPageIndex, ref listBatchTextsInClipGraph, em.m_bClipInsideGraph, false);
				                if (secondPointExists)
                                    this.DrawEventMarker<SeriesMarkerPointShapeStyle>(xCoord, yCoord2, em, sweepPageIndex, ref listBatchTextsInClipGraph, em.m_bClipInsideGraph, false);
							}

							// Same non-bind coordinate copy as for chart markers, from the
							// rectangle stored for this page.
							if (sweepPageIndex == 0)
							{
								em.m_iNonBindXCoordinate = (int)em.m_rectSymbolPage0.X;
								em.m_iNonBindYCoordinate = (int)em.m_rectSymbolPage0.Y;
							}
							else
							{
								em.m_iNonBindXCoordinate = (int)em.m_rectSymbolPage1.X;
								em.m_iNonBindYCoordinate = (int)em.m_rectSymbolPage1.Y;
							}
						}
					}
				}

				// The text items live only in these local lists, so each is disposed once its
				// batch has been drawn.
				if (0 < listBatchTextsOutOfClipX.Count)
				{
					this.m_rd.SetClipRect(RectangleRD.Empty);
					this.m_rd.DrawRotatedStringBatch(listBatchTextsOutOfClipX, false);
					foreach (BatchTextDrawItem txt in listBatchTextsOutOfClipX)
						txt.Dispose();
				}
				if (0 < listBatchTextsInClipGraph.Count)
				{
					this.m_rd.SetClipRect(previousClipRectRD);
					this.m_rd.DrawRotatedStringBatch(listBatchTextsInClipGraph, false);
					foreach (BatchTextDrawItem txt in listBatchTextsInClipGraph)
						txt.Dispose();
				}
				// Leaves the caller's clip in force whichever batches ran.
				this.m_rd.SetClipRect(previousClipRectRD);

				if (bSeriesResolverWarningGiven)
				{
					HandleChartMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this,
							"One or more series event markers are set as TrackSeries.\n" +
							"The tracking solver data is has became invalid with current X-axis scroll mode.\n" +
							"Define event markers with AtYValue and convert them as TrackSeries\n" +
							"When entering data review mode.",@"", false);
				}

				if (bFollowSeriesWarningGiven)
				{
					HandleChartMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this,
							@"Marker event's owner series is not trackable.",@"", false);
				}

			}
		}

		/// <summary>
		/// Renders one marker at pixel (xCoord, yCoord). NaN coordinates return at once. The symbol
		/// is drawn only when checkVisibleRange is false or its half-width span overlaps the graph
		/// between the margins; the symbol rectangle and the label are handled afterwards either
		/// way. Label texts go into listBatchTexts for later drawing, and label backgrounds are
		/// drawn right away.
		/// </summary>
		void DrawEventMarker<SYMBOL>(float xCoord,
                                     float yCoord,
                                     EventMarkerCommonBase<SYMBOL> marker,
                                     int sweepPageIndex,
                                     ref List<BatchTextDrawItem> listBatchTexts,
                                     bool checkVisibleRange,
                                     bool useExternalStencil,
                                     AxisRange ar = null
                                    ) where SYMBOL : ChartNode
		{
			if (ChartTools.IsNaN(xCoord) ||
			    ChartTools.IsNaN(yCoord)) return;

			MarkerSymbolData symbolData = marker.SymbolData;

			// Body thickness widens the flag shapes' offset computed below.
			float maxSizeX = (float)symbolData.m_dBodyThickness;

			this.m_rd.EnableAntiAlias(symbolData.m_bAntialiasing);

            Shape shape = symbolData.m_enumShape;

			// Draw Symbol
			if (!checkVisibleRange ||
				xCoord + symbolData.m_dWidth / 2 >= this.m_viewXY.m_iMarginLeft &&
				xCoord - symbolData.m_dWidth / 2 <= this.m_iClientSizeW - this.m_viewXY.m_iMarginRight)
			{
                if (shape == Shape.Bitmap)
                {
                    // A bitmap texture is created on demand when none exists or the old one was
                    // disposed, and only if a bitmap image is set.
                    if (marker.SymbolTextureID < 0 ||
                        this.m_rd.IsTextureDisposed(marker.SymbolTextureID))
                    {
                        if (symbolData.m_bitmapImage != null)
                        marker.SymbolTextureID = this.m_rd.CreateTexture(symbolData.m_bitmapImage, symbolData.m_iBitmapAlphaLevel);
                    }
                }

				int drawPointXCoord = MathRoutines.RoundToInt(xCoord);
				int drawPointYCoord = MathRoutines.RoundToInt(yCoord);

				// Highlight temporarily blends every symbol colour 50 toward the highlight
				// gradient and rebuilds the draw data with those colours. Blink uses the blink
				// gradient and increases m_iActiveEffectCount.
				if (marker.IsHighlighted())
				{
					ColorRD tempClr1 = symbolData.m_color1;
					ColorRD tempClr2 = symbolData.m_color2;
					ColorRD tempClr3 = symbolData.m_color3;
					ColorRD tempBorderClr = symbolData.m_colorBorder;
					ColorRD tempBitmapClr = symbolData.m_colorBitmapImageTint;

                    ColorRD highlightGradient = DefaultColors.SimpleHighlightGradient.ToColorRD();

                    if (marker.m_mouseHighlight == Highlight.Blink)
                    {
                        this.m_iActiveEffectCount++;
                        highlightGradient = this.m_colorBlinkGradient;
                    }

                    symbolData.m_color1 = symbolData.m_color1.CalculateGradient(highlightGradient, 50);
                    symbolData.m_color2 = symbolData.m_color2.CalculateGradient(highlightGradient, 50);
                    symbolData.m_color3 = symbolData.m_color3.CalculateGradient(highlightGradient, 50);
                    symbolData.m_colorBorder = symbolData.m_colorBorder.CalculateGradient(highlightGradient, 50);
                    symbolData.m_colorBitmapImageTint = symbolData.m_colorBitmapImageTint.CalculateGradient(highlightGradient, 50);
                    
                    PointShapeData pointShapeData = symbolData.ToPointShapeData(
                                              (ElvaRo.RenderingDefinitions.Shape)shape,
                                              marker.SymbolTextureID);

                    this.m_rd.UpdatePointShapeDrawData(ref marker.m_dd,
                                                       drawPointXCoord,
                                                       drawPointYCoord,
                                                       pointShapeData);

                    marker.m_iX = drawPointXCoord;
                    marker.m_iY = drawPointYCoord;

                    // Cursor ticks are drawn before the symbol so the symbol lies over them.
                    if (marker is SeriesEventMarker)
                        this.DrawYAxisTicksOnMarker(marker as SeriesEventMarker, symbolData, marker.m_axisY, drawPointXCoord);


                    if (marker.m_dd != null)
                    {
                        // We need texture filtering to work:
                        if (shape == Shape.Bitmap)
                        {
                            this.m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
                            this.m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                            this.m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
                        }

                        this.m_rd.DrawWithDrawData(marker.m_dd);
                    }

					// Back to source color
					symbolData.m_color1 = tempClr1;
					symbolData.m_color2 = tempClr2;
					symbolData.m_color3 = tempClr3;
					symbolData.m_colorBorder = tempBorderClr;
					symbolData.m_colorBitmapImageTint = tempBitmapClr;
					
					// The blended colours were written into the shared symbol data, so they are
					// put back and the draw data is rebuilt with the original colours; the next
					// frame then neither blends again nor keeps highlight colours in the cached
					// draw data.
					pointShapeData.color1 = tempClr1.ToArgb();
					pointShapeData.color2 = tempClr2.ToArgb();
					pointShapeData.color3 = tempClr3.ToArgb();
					pointShapeData.colorBorder = tempBorderClr.ToArgb();
                    pointShapeData.colorBitmapTint = tempBitmapClr.ToArgb();

                    this.m_rd.UpdatePointShapeDrawData(ref marker.m_dd, drawPointXCoord, drawPointYCoord, pointShapeData);
				}
				else
				{
					// Outside highlight, draw data is rebuilt only when missing, when its vertices
					// are dirty, or when the rounded position moved.
					if (marker.m_dd == null || marker.m_dd.VertexDataDirty ||
						marker.m_iX != drawPointXCoord ||
						marker.m_iY != drawPointYCoord)
					{
						PointShapeData pointShapeData = symbolData.ToPointShapeData(
                                              (ElvaRo.RenderingDefinitions.Shape)shape,
                                              marker.SymbolTextureID);

						// Unchanged shape data with existing draw data means only the position
						// moved. The old position goes in position2D with OnlyPositionChanged, and
						// the new one is passed as separate arguments.
						if (pointShapeData.Equals(marker.m_ddPSD) && marker.m_dd != null) // if not dirty and it was only position changed
						{
							pointShapeData.OnlyPositionChanged = true;
							pointShapeData.position2D.X = marker.m_iX;
							pointShapeData.position2D.Y = marker.m_iY;
						}
						else
						{
							pointShapeData.position2D.X = drawPointXCoord;
							pointShapeData.position2D.Y = drawPointYCoord;
						}

                        this.m_rd.UpdatePointShapeDrawData(ref marker.m_dd, drawPointXCoord, drawPointYCoord, pointShapeData);
						marker.m_iX = drawPointXCoord;
						marker.m_iY = drawPointYCoord;

						// The cache keeps the new position, so the next Equals test compares
						// against what is drawn now.
						marker.m_ddPSD = pointShapeData;
						marker.m_ddPSD.position2D.X = drawPointXCoord;
						marker.m_ddPSD.position2D.Y = drawPointYCoord;
					}

                    if (marker is SeriesEventMarker)
                        this.DrawYAxisTicksOnMarker(marker as SeriesEventMarker, symbolData, marker.m_axisY, drawPointXCoord);

                    if (marker.m_dd != null)
                    {
                        // We need texture filtering to work:
                        if (shape == Shape.Bitmap)
                        {
                            this.m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
                            this.m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                            this.m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
                        }

                        this.m_rd.DrawWithDrawData(marker.m_dd);

                        // The bitmap texture is unbound after drawing here; the highlight path
                        // does not do this.
                        if (shape == Shape.Bitmap) this.m_rd.SetTexture(0, -1);
                    }
				}
			}

            // Flag shapes are offset right and up from the anchor. Width 20, height 10, body
            // thickness 4 and border 1 give xDiff 12 and yDiff -5, so the rectangle's left is x +
            // 12 - 10 - 1 = x + 1 and its top is y - 5 - 5 - 1 = y - 11, size 22 by 12.
            int yDiff = -(int)(symbolData.m_dHeight / 2);
			int xDiff = (int)(symbolData.m_dWidth / 2 + maxSizeX / 2);
			float borderWidth = (float)symbolData.m_dBorderWidth;
			RectangleRD symbolRect;
            if (shape == Shape.Flag || shape == Shape.FlagLightning)
			{
				symbolRect = 
					new RectangleRD((float)(xCoord + xDiff - symbolData.m_dWidth / 2 - borderWidth),
						(float)(yCoord + yDiff - symbolData.m_dHeight / 2 - borderWidth),
						(float)(symbolData.m_dWidth + 2 * borderWidth),
						(float)(symbolData.m_dHeight + 2* borderWidth));
			}
			else
			{
                symbolRect = new RectangleRD((float)(xCoord - symbolData.m_dWidth / 2 - borderWidth),
                     (float)(yCoord - symbolData.m_dHeight / 2 - borderWidth),
                     (float)(symbolData.m_dWidth + 2 * borderWidth),
                     (float)(symbolData.m_dHeight + 2* borderWidth));
			}

            // Page 1 always stores the rectangle; page 0 does so only without ar or when the
            // rectangle intersects ar's draw rectangle.
            if (sweepPageIndex == 1)
            {
				marker.m_rectSymbolPage1 = symbolRect;
            }
            else if (ar != null)
            {
				if (symbolRect.IntersectsWith(ar.DrawRectangle))
				{
					marker.m_rectSymbolPage0 = symbolRect;
				}
            }
            else
            {
				marker.m_rectSymbolPage0 = symbolRect;
            }

			// The label anchor starts at the symbol centre and moves out by half the symbol size
			// plus the label distance. Height 10, distance 5 and y 100 give 110 for Bottom and 90
			// for Top, truncated to whole pixels.
			if ((marker.m_label != null) &&
				marker.m_label.m_bVisible)
			{
				Alignment horAlign = Alignment.Near;
				Alignment verAlign = Alignment.Center;

				float drawPointX = xCoord;
				float drawPointY = yCoord;

				float aDistance = marker.m_label.m_iDistance;

				if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					verAlign = Alignment.Far;
					drawPointY = (int)(yCoord + symbolData.m_dHeight / 2 + aDistance);
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center)
				{
					verAlign = Alignment.Center;
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top)
				{
					verAlign = Alignment.Near;
					drawPointY = (int)(yCoord - symbolData.m_dHeight / 2 - aDistance);
				}

				if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					horAlign = Alignment.Near;
					drawPointX = (int)(xCoord - symbolData.m_dWidth / 2 - aDistance);
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					horAlign = Alignment.Center;
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					horAlign = Alignment.Far;
					drawPointX = (int)(xCoord + symbolData.m_dWidth / 2 + aDistance);
				}

				// Flag labels are shifted by the same offsets as the flag symbol rectangle.
				if (shape == Shape.Flag || shape == Shape.FlagLightning)
				{
                    yDiff = -(int)(symbolData.m_dHeight / 2);
                    xDiff = (int)(symbolData.m_dWidth / 2 + maxSizeX / 2);

					drawPointY += yDiff;
					drawPointX += xDiff;
				}

				BatchTextDrawItem titleText =
					new BatchTextDrawItem(marker,
                                            null,
										marker.m_label.m_strTitleText,
										(new PointFloat(drawPointX, drawPointY)).ToRenderingType(),
										marker.m_label.m_font,
										marker.m_label.m_color,
										(ElvaRo.RenderingDefinitions.Alignment)horAlign,
										(ElvaRo.RenderingDefinitions.Alignment)verAlign,
										marker.m_label.m_dAngle,
										ref marker.m_label.m_rectTextMeasured);
				// Shadow items are added before the title, so they are drawn beneath it in the
				// batch.
				if (marker.m_label.m_shadow != null)
				{
					listBatchTexts.AddRange(marker.m_label.m_shadow.MakeShadowBatchTextDrawItems(titleText));
				}
				listBatchTexts.Add(titleText);

				// Text is measured once and the size is kept on the label; a reset to Empty forces
				// a new measurement.
				if (marker.m_label.m_rectTextMeasured == RectangleRD.Empty)
					marker.m_label.m_rectTextMeasured = m_measureString(marker.m_label.m_strTitleText, marker.m_label.m_font);

				titleText.m_rectFTextMeasured = marker.m_label.m_rectTextMeasured;

				// The background rectangle is centred on the rotated text's centre and drawn
				// rotated about its own centre by the label angle.
				PointFloat p_center = CalcCenterPointOfBatchTextDrawItem(titleText, m_measureString).ToChartType();

				RectangleRD drawRect = new RectangleRD(p_center.X - marker.m_label.m_rectTextMeasured.Width / 2,
													p_center.Y - marker.m_label.m_rectTextMeasured.Height / 2, 
													marker.m_label.m_rectTextMeasured.Width,
													marker.m_label.m_rectTextMeasured.Height);

				DrawRectFillRotatedBordered(
					drawRect,
					(new PointFloat(0.5f, 0.5f)).ToRenderingType(),
					marker.m_label.m_fill,
					false,
					RectangleRD.Empty,
					marker.m_label.m_dAngle,
					marker.m_label.m_border.m_style,
					(float)marker.m_label.m_border.m_dWidth,
					marker.m_label.m_border.m_color1,
					marker.m_label.m_border.m_color2,
                    useExternalStencil);

				// The drawn rectangle is truncated to whole pixels before the WPF draw rectangle
				// is updated from it.
				marker.m_label.m_rectDraw.X = (int)drawRect.X;
				marker.m_label.m_rectDraw.Y = (int)drawRect.Y;
				marker.m_label.m_rectDraw.Width = (int)drawRect.Width;
				marker.m_label.m_rectDraw.Height = (int)drawRect.Height;

				marker.m_label.UpdateDrawRectWPF();
			}
		}

		/// <summary>
		/// m_iDrawCenterCursorX stays at -1000 unless the marker is a cursored marker with a Y
		/// axis, in which case it becomes x. Tick lines are built from the cursor line points and
		/// drawn clipped vertically to the returned bottom and height, and horizontally to the
		/// graph inset by 1 pixel or to the X axis' active range.
		/// </summary>
		void DrawYAxisTicksOnMarker(SeriesEventMarker marker,
                                    MarkerSymbolData symbolData,
                                    AxisY axisY,
                                    int x)
		{
			marker.m_iDrawCenterCursorX = -1000;

            if (axisY != null && marker.IsCursoredMarker())
            {
                marker.m_iDrawCenterCursorX = x;
                
                float bottom, height;
                int[] subLineIndexes;
                RenderingDefinitions.PointFloat[] ps = GetCursorDrawDataLinesPoints(symbolData, axisY, x, out bottom, out height, out subLineIndexes);

                // A single sub-line index is passed as a scalar; otherwise the whole index array,
                // possibly null, is passed with index 0.
                if (subLineIndexes != null && subLineIndexes.Length == 1)
                {
                    m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined,
                                                     ref marker.m_ddCursorTicks,
                                                     ps,
                                                     true,
                                                     1,
                                                     ElvaRo.RenderingDefinitions.LinePattern.Solid,
                                                     1,
                                                     ElvaRo.RenderingDefinitions.LineAntialias.None,
                                                     subLineIndexes[0],
                                                     ElvaRo.RenderingDefinitions.LineJointMitering.Mitered,
                                                     false,
                                                     false);
                }
                else
                {
                    m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined,
                                                    ref marker.m_ddCursorTicks,
                                                    ps,
                                                    true,
                                                    1,
                                                    ElvaRo.RenderingDefinitions.LinePattern.Solid,
                                                    1,
                                                    ElvaRo.RenderingDefinitions.LineAntialias.None,
                                                    0,
                                                    ElvaRo.RenderingDefinitions.LineJointMitering.Mitered,
                                                    false,
                                                    false,
                                                    subLineIndexes);
                }

                // The caller's clip is saved here and restored once the ticks are drawn.
                RectangleRD temp = m_rd.GetClipRect();
                RectangleRD clipRect = new RectangleRD(this.m_iMarginLeft + 1, bottom, this.m_iClientSizeW - this.m_iMarginLeft - this.m_iMarginRight - 2, height);
                if (marker.m_axisX != null && marker.m_axisX.m_activeAxisRange != null)
                {
                    clipRect.X = marker.m_axisX.m_activeAxisRange.DrawRectangle.Left;
                    clipRect.Width = marker.m_axisX.m_activeAxisRange.DrawRectangle.Width;
                }

                m_rd.SetClipRect(clipRect);
                m_rd.DrawWithDrawData(marker.m_ddCursorTicks);

                m_rd.SetClipRect(temp);
            }
		}

		#endregion Methods - Event Markers
	}
}
