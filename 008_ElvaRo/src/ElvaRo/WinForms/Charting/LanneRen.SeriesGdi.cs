/*
 * Draws the series of an XY view through the renderer held in lmtlq: event markers of a single
 * series, stock series, point-line series and block series. Each drawing method starts from an
 * X-axis clip rectangle (navbl when drawIndex is 0, navbm otherwise). It narrows that rectangle to
 * the Y segment when the series limits Y to its segment and the layout is Stacked or Segmented,
 * and to the current X-axis segment on the primary draw. When a series has clip areas, they are
 * combined with a base region through a dyckd, dyckc, dyckf, dycke sequence, and clipAfter decides
 * whether the rectangle clip is set before or after that sequence. Stock and line series overwrite
 * some of their own fields before generating coordinates and put them back afterwards. Block
 * series are built in two phases: data for every series is generated into per-series arrays and
 * handed to the renderer in one dycmh call, then each series gets its clip and line settings and
 * is drawn at once or queued for one final dycmf call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;
using DrawData = ElvaRo.RenderingEngine.DrawData;
using DrawDataGdi = ElvaRo.RenderingEngines.Gdi.DrawDataGdi;
using MultiSeriesCommonProperties = ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties;


namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode
	{

		/// <summary>
		/// Draws one event marker of a series as lines built by GetCursorDrawDataLinesPoints,
		/// clipped vertically to the returned top and height. Horizontally the clip covers the
		/// graph area, or the marker's axis segment when one is set. The renderer's clip is saved
		/// before drawing and put back afterwards, so callers keep their own clip.
		/// </summary>
		private void DrawSeriesEventMarker(SeriesEventMarker marker, MarkerSymbolData markerData, Axes.AxisY axisY, int axisIndex)
		{
			// -1000 is the value a marker keeps when it is not drawn, either because axisY is null
			// or because rspvp() returns false; a drawn marker stores axisIndex here instead.
			marker.sqdeb = -1000;
			if ( axisY != null && marker.rspvp() )
			{
				marker.sqdeb = axisIndex;
				float top;
				float height;
				int[] colorIndices;
				// Besides the points, the call returns the vertical extent used for the clip below
				// and the color indices that choose between a single-color and a multi-color path.
				ElvaRo.RenderingDefinitions.PointFloat[] points = this.GetCursorDrawDataLinesPoints(markerData, axisY, axisIndex, out top, out height, out colorIndices);
				DrawDataGdi path = null;
                // With exactly one color index the path is built in one color by dycko; otherwise
                // dyckp receives the whole index array and fills path through its ref parameter.
                if( colorIndices != null && colorIndices.Length == 1 )
                {
                    path = this.lmtlq.dycko( points, true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, colorIndices[ 0 ], ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false );
                }
                else
                {
                    this.lmtlq.dyckp( points, true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, colorIndices[ 0 ], ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false, colorIndices, ref path );
                }
			    // The current clip is kept so it can be restored once the marker is drawn; without
			    // it the marker's narrow clip would stay active for later drawing.
			    ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.lmtlq.dyckz();
                // The clip starts one pixel right of lmtkp and is ibitf() wide; for example lmtkp
                // 40, top 10 and height 100 give a rectangle at X 41, Y 10, height 100.
                ElvaRo.RenderingDefinitions.RectangleRD clip = new ElvaRo.RenderingDefinitions.RectangleRD( (float) ( this.lmtkp + 1 ), top, (float) this.ibitf(), height );
				if ( marker.natkp != null && marker.natkp.navbu != null)
				{	//clip to axis segment
					// Only the horizontal extent is replaced by the axis segment's oqoit; the
					// vertical extent stays at top and height from the points call.
					clip.X = marker.natkp.navbu.oqoit.Left;
					clip.Width = marker.natkp.navbu.oqoit.Width;
				}
				this.lmtlq.dycla(clip);
                this.lmtlq.dyckj( path, true );
                this.lmtlq.dycla(previousClip);
                // The path belongs to this method and is disposed once it has been drawn under the
                // marker clip.
                path.Dispose();
			}
		}

        /// <summary>
        /// Draws the stock series assigned to axisX. The method is called with behindLineSeries
        /// true or false, and only series whose m_bBehindLineSeries matches are drawn in that call.
        /// Each tick draws a high-low stick, then either a candle body or the open and close side
        /// ticks. It returns without drawing when there is no renderer or no stock series.
        /// </summary>
        private void DrawStockSeries( ElvaRo.WinForms.Charting.Axes.AxisX axisX, double minimum, double maximum, int drawIndex, double rangeOffset, int rangeMode, bool behindLineSeries )
        {
            if( this.lmtlq == null )
            {
                return;
            }
			//series rendering
			int neSeriesCount = this.m_viewXY.m_listStockStickSeries.Count;
			if( neSeriesCount < 1 )
			{
                return;
			}
			//render all ticks
			ElvaRo.RenderingDefinitions.RectangleRD neSecondaryClipRegion;
			// The primary draw (drawIndex 0) uses navbl as the base clip, any other draw index
			// uses navbm.
			if ( drawIndex == 0 )
			{
				neSecondaryClipRegion = axisX.navbl;
			}
			else
			{
				neSecondaryClipRegion = axisX.navbm;
			}
			// neClipped is true when the X axis has a broken scale for this draw index; only then
			// is the clip narrowed to the current axis segment below.
			bool neClipped = axisX.IsBrokenScale( drawIndex );
            // This region is the base combined with a series' clip areas in the stencil sequence
            // inside the tick loop.
            DrawDataGdi neClipGdiRegion = this.lmtlq.dyckt( neSecondaryClipRegion, 0d, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0d );
            // Without an axis layout the Y axes are treated as Layered, so no Y-segment clipping
            // takes place.
            YAxesLayout neYAxesLayout = YAxesLayout.Layered;
            if(this.m_viewXY.m_axisLayout != null)
		    {
			    neYAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
		    }
			// clipAfter is false only when rendering to an SVG file; in that case the rectangle
			// clip is set after the clip-area stencil instead of before it.
			bool clipAfter = !(this.m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
			//generate ordered enumerable
			IList<ElvaRo.WinForms.Charting.SeriesXY.StockSeries> neOrderedSeries = new List<ElvaRo.WinForms.Charting.SeriesXY.StockSeries>(neSeriesCount);
			//if apparently needed, order first by z-index
			if(this.m_viewXY.m_bApplyZIndex)
			{
				// OrderBy is a stable sort, so series with equal m_iZIndex keep their order from
				// m_listStockStickSeries.
				foreach(ElvaRo.WinForms.Charting.SeriesXY.StockSeries neOrderedSeriesCandidate in this.m_viewXY.m_listStockStickSeries.OrderBy(s => s.m_iZIndex))
				{
					if(behindLineSeries == neOrderedSeriesCandidate.m_bBehindLineSeries)
					{
						neOrderedSeries.Add(neOrderedSeriesCandidate);
					}
				}
			}
			else
			{
				foreach(ElvaRo.WinForms.Charting.SeriesXY.StockSeries neOrderedSeriesCandidate in this.m_viewXY.m_listStockStickSeries)
				{
					if(behindLineSeries == neOrderedSeriesCandidate.m_bBehindLineSeries)
					{
						neOrderedSeries.Add(neOrderedSeriesCandidate);
					}
				}
			}

			foreach ( StockSeries neSeries in neOrderedSeries )
			{
                if ( neSeries.m_bVisible &&
					(object) neSeries.natkp == (object) axisX && 
					neSeries.natkq != null &&
					neSeries.m_bBehindLineSeries == behindLineSeries &&
                    neSeries.naukq != 0 )
				{
                    // IndexOf gives -1 when the series' Y axis is not in m_listYAxes, and such a
                    // series is skipped by the check below.
                    int neYIndex = this.m_viewXY.m_listYAxes==null ? -1 : this.m_viewXY.m_listYAxes.IndexOf( neSeries.natkq );
                    // In the Layered layout the index is forced to 0, so the series is drawn even
                    // when its Y axis was not found in the list.
                    if ( this.m_viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Layered )
                    {
                        // Layered view mode is used, and all Y axes are on top of each other.
						neYIndex = 0;
                    }
                    if ( neYIndex >= 0 )
                    {
                        neSeries.natkq.GetGraphSegmentTopAndHeight( out float maSegmentTop, out float maSegmentHeight );

                        // Calculate clip area.
                        ElvaRo.RenderingDefinitions.RectangleRD flclip = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                        ElvaRo.RenderingDefinitions.RectangleRD eqclip = neSecondaryClipRegion;
                        // On the primary draw of a broken scale, the clip is cut to the current
                        // axis segment, but only when navbn points inside yxkhn; an index outside
                        // that list leaves the clip unchanged.
                        if ( ( drawIndex == 0 ) && neClipped && ( axisX.navbn >= 0 ) && ( axisX.navbn < axisX.navbq.yxkhn.Count ) )
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD esclip = axisX.navbq.yxkhn[ axisX.navbn ].oqoit;
                            esclip.Intersect( eqclip );
                            eqclip = esclip;
                        }

                        // Get 2D data.
                        double neTimeRangeMaxModified = neSeries.naulj;
                        neSeries.naulj = minimum;
                        int neUseLog10X = neSeries.naull;
                        neSeries.naull = -1;
                        ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] rgndCoordinates = neSeries.evlxa( minimum, maximum, this.lmtct, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, 0, minimum, 0, 0.0 );
                        neSeries.naulj = neTimeRangeMaxModified;
                        neSeries.naull = neUseLog10X;
                        // A null coordinate array draws no ticks, but event markers and
                        // FreeDrawData still run for the series.
                        if ( rgndCoordinates != null )
                        {
                            // The up and down colors are read once before the tick loop; every
                            // tick takes its stick and body colors from these saved values.
                            ElvaRo.RenderingDefinitions.ColorRD originalUp = neSeries.naukn;
                            ElvaRo.RenderingDefinitions.ColorRD originalDown = neSeries.nauko;
                            ElvaRo.RenderingDefinitions.ColorRD originalFillUp = neSeries.m_fillUp.m_color;
                            ElvaRo.RenderingDefinitions.ColorRD originalFillDown = neSeries.m_fillDown.m_color;
                            ElvaRo.RenderingDefinitions.ColorRD originalBrushUp = neSeries.m_fillUp.m_colorGradient;
                            ElvaRo.RenderingDefinitions.ColorRD originalBrushDown = neSeries.m_fillDown.m_colorGradient;

							// One LineStyle is reused for every stick of this series and is
							// disposed after the loop.
							LineStyle lineStyle = new LineStyle(null);

							// Get y position and height.
							if ( neSeries.m_bLimitYToStackSegment )
                            {
                                // The Y-segment clip applies only to Stacked or Segmented layouts;
                                // for example, a segment at top 200 with height 150 cuts eqclip
                                // down to the band from Y 200 to 350.
                                if ( ( neYAxesLayout == YAxesLayout.Stacked ) || ( neYAxesLayout == YAxesLayout.Segmented ) )
                                {
                                    flclip = new ElvaRo.RenderingDefinitions.RectangleRD( eqclip.Left, maSegmentTop, eqclip.Width, maSegmentHeight );
                                    flclip.Intersect( eqclip );
                                    eqclip = flclip;
                                }
                            }

                            DrawDataGdi neClippingRegion = null;
                            if ( neSeries.m_aClipAreas != null )
                            {
                                // The clip-area region covers the series' clip areas for minimum
                                // to maximum inside the Y segment; it stays null when the series
                                // has none.
                                neClippingRegion = this.MakeClipAreasDrawDataGdi( neSeries, minimum, maximum, maSegmentTop, maSegmentHeight );
                            }

                            for ( int tick = 0 ; tick < rgndCoordinates.Length ; tick ++ )
                            {
								ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates pc = rgndCoordinates[tick];
                                // A tick whose close is above its open is drawn in the up color,
                                // any other tick in the down color.
                                lineStyle.natja = rgndCoordinates[tick].CloseAboveOpen ? originalUp : originalDown;
                                lineStyle.m_dWidth = neSeries.m_iStickWidth;
                                DrawDataGdi hlPath = this.lmtlq.dyckn( new ElvaRo.RenderingDefinitions.PointFloat[ 2 ] { pc.High, pc.Low }, true, lineStyle, false );

                                // The clip is set again for every tick, because the drawing calls
                                // between ticks are not shown to leave it unchanged.
                                if(clipAfter)
								{
									this.lmtlq.dycla(eqclip);
								}

								// dyckd, dyckc with the base region, dyckf with the clip areas and
								// dycke run in this order whenever the series has clip areas.
								if(neClippingRegion != null)
								{
									this.lmtlq.dyckd();
									this.lmtlq.dyckc(neClipGdiRegion);
									this.lmtlq.dyckf( neClippingRegion );
									this.lmtlq.dycke();
								}
								if(!clipAfter)
								{
									this.lmtlq.dycla(eqclip);
								}

								// The high-low stick is drawn before the body, so the body covers
								// the stick inside the open-close range.
								this.lmtlq.dyckj(hlPath, true);
                                // CandleStick and OptimizedCandleStick draw a filled body from
                                // pc.Range; every other style draws the side ticks in the branches
                                // further down.
                                if ( ( neSeries.m_style == StockStyle.CandleStick ) || ( neSeries.m_style == StockStyle.OptimizedCandleStick ) )
                                {
                                    // Draw candlestick body.
                                    ElvaRo.RenderingDefinitions.PointFloat pfBody = new ElvaRo.RenderingDefinitions.PointFloat( (float) 0.5, (float) 0.5 );
                                    // Get fill - optimized to do change color requiring new renders.
                                    Fill fillBody = rgndCoordinates[ tick ].CloseAboveOpen ? neSeries.m_fillUp : neSeries.m_fillDown;
                                    // The fill's current colors are kept so they can be put back
                                    // after the body is drawn, while the body itself uses the
                                    // colors saved before the loop.
                                    ElvaRo.RenderingDefinitions.ColorRD fillBodyColor = fillBody.m_color;
                                    ElvaRo.RenderingDefinitions.ColorRD fillBodyBrushColor = fillBody.m_colorGradient;
                                    fillBody.m_color = rgndCoordinates[ tick ].CloseAboveOpen ? originalFillUp : originalFillDown;
                                    fillBody.m_colorGradient = rgndCoordinates[ tick ].CloseAboveOpen ? originalBrushUp : originalBrushDown;
                                    if ( neSeries.m_style == StockStyle.CandleStick )
                                    {
										// CandleStick draws the body with the series border, while
										// OptimizedCandleStick passes BorderType.None and width 0.
										DrawRectFillRotatedBorderedGDI(pc.Range, pfBody, fillBody, false, m_viewXY.natrc, 0d, ChartExtensions.ToBorderKind(neSeries.m_border.m_style), (float)neSeries.m_border.m_dWidth, neSeries.m_border.m_color1, neSeries.m_border.m_color2);
                                    }
                                    else
                                    {
                                        DrawRectFillRotatedBorderedGDI(pc.Range, pfBody, fillBody, false, m_viewXY.natrc, 0d, ElvaRo.RenderingDefinitions.BorderType.None, 0f, neSeries.m_border.m_color1, neSeries.m_border.m_color2);
                                    }
                                    fillBody.m_color = fillBodyColor;
                                    fillBody.m_colorGradient = fillBodyBrushColor;
                                }
                                else if(rgndCoordinates[tick].CloseAboveOpen)
								{
									//1. Draw the left side line to the minimum edge of the High-Low line
									ElvaRo.RenderingDefinitions.PointFloat topPoint = new ElvaRo.RenderingDefinitions.PointFloat(pc.Range.Left, pc.Range.Bottom);
									// On a reversed X axis the open tick starts from Range.Right
									// instead, so the two ticks swap sides.
									if(axisX.m_bReversed){topPoint.X = pc.Range.Right;}

									ElvaRo.RenderingDefinitions.PointFloat lowPoint = new ElvaRo.RenderingDefinitions.PointFloat(pc.Low.X ,pc.Range.Bottom);
									hlPath = this.lmtlq.dyckn(new ElvaRo.RenderingDefinitions.PointFloat[2]{topPoint,lowPoint}, true, lineStyle, false);
									this.lmtlq.dyckj(hlPath, true);

									topPoint = new ElvaRo.RenderingDefinitions.PointFloat(pc.Low.X ,pc.Range.Top);
									lowPoint = new ElvaRo.RenderingDefinitions.PointFloat(pc.Range.Right ,pc.Range.Top);
									if(axisX.m_bReversed){lowPoint.X = pc.Range.Left;}
									hlPath = this.lmtlq.dyckn(new ElvaRo.RenderingDefinitions.PointFloat[2]{topPoint,lowPoint}, true, lineStyle, false);
									this.lmtlq.dyckj(hlPath, true);
								}
								else
								{
									// Close below open draws the open tick at Range.Top, from the
									// range edge to High.X, and the close tick at Range.Bottom,
									// from Low.X to the other edge.
									ElvaRo.RenderingDefinitions.PointFloat topPoint = new ElvaRo.RenderingDefinitions.PointFloat(pc.Range.Left, pc.Range.Top);
									if(axisX.m_bReversed){topPoint.X = pc.Range.Right;}

									ElvaRo.RenderingDefinitions.PointFloat lowPoint = new ElvaRo.RenderingDefinitions.PointFloat(pc.High.X , pc.Range.Top);
									hlPath = this.lmtlq.dyckn(new ElvaRo.RenderingDefinitions.PointFloat[2]{topPoint,lowPoint}, true, lineStyle, false);
									this.lmtlq.dyckj(hlPath, true);

									topPoint = new ElvaRo.RenderingDefinitions.PointFloat(pc.Low.X , pc.Range.Bottom);
									lowPoint = new ElvaRo.RenderingDefinitions.PointFloat(pc.Range.Right , pc.Range.Bottom);
									if(axisX.m_bReversed){lowPoint.X = pc.Range.Left;}
									hlPath = this.lmtlq.dyckn(new ElvaRo.RenderingDefinitions.PointFloat[2]{topPoint,lowPoint}, true, lineStyle, false);
									this.lmtlq.dyckj(hlPath, true);
								}
                            }
							lineStyle.Dispose();
                        }
						//Draw series specific graphs to visible area.
						DrawSeriesEventMarkers(axisX.m_dMinimum, axisX.m_dMaximum, neSeries, 0);

                        // Free draw data, if there is any.
                        neSeries.FreeDrawData( false );
                    }
                }
            }
		}

		/// <summary>
		/// Draws the point-line series that GetLineSeriesOfAxisX returns for axisX: error bars
		/// first, then line clusters, then points, then event markers. Each layer is drawn under
		/// the same clip rectangle and clip-area region. Fields of the series that are overwritten
		/// while data is generated are saved beforehand and restored afterwards.
		/// </summary>
		private void DrawLineSeries( ElvaRo.WinForms.Charting.Axes.AxisX axisX, double minimum, double maximum, int drawIndex, double rangeOffset, int rangeMode )
		{
			if( this.lmtlq == null )
			{
				return;
			}
			//series rendering
			IList<ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase> listSerieses = this.m_viewXY.GetLineSeriesOfAxisX( axisX );

			//render all ticks
			ElvaRo.RenderingDefinitions.RectangleRD currentClipRegion, secondaryClipArea, segmentArea;
            // The clip active on entry becomes the base region for the clip-area stencil of every
            // series drawn here.
            currentClipRegion = this.lmtlq.dyckz();
			DrawDataGdi neClipGdiRegion = this.lmtlq.dyckt( currentClipRegion, 0d, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0d );
            YAxesLayout neYAxesLayout = YAxesLayout.Layered;
            if(this.m_viewXY.m_axisLayout != null)
		    {
			    neYAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
		    }
			//Clear clip region
			ElvaRo.RenderingDefinitions.RectangleRD clearRegion = drawIndex == 0 ? axisX.navbl : axisX.navbm;
			// The renderer clip is set to lmtlu before any series is drawn.
			this.lmtlq.dycla(this.lmtlu);
			bool clipAfter = !(this.m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
			foreach ( PointLineSeriesBase series in listSerieses )
			{
                // Hidden series, series without both axis indices, and series whose nauip is true
                // are skipped.
                if ( series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0 && series.nauip == false )
                {
                    // Pre-initalize to avoid memory leaking on exceptions.
                    if ( series.opjyo( this.m_viewXY ) == false )
                    {
                        series.ChangeParentChartNode( this.m_viewXY );
                    }
                    // An axis index that the view does not contain stops drawing with a
                    // ChartException instead of drawing against a missing axis.
                    if ( m_viewXY.ContainsXAxisIndex( series ) == false )
                        throw new ChartException( this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(88128), false );
                    if ( m_viewXY.ContainsYAxisIndex( series ) == false )
                        throw new ChartException( this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(88966), false );

                    if ( series.natkp != null )
                    {
                        ElvaRo.WinForms.Charting.Axes.AxisY asyAxisY = series.natkq;
                        if ( asyAxisY != null )
                        {
                            secondaryClipArea = clearRegion;

                            // Get y position and height.
                            asyAxisY.GetGraphSegmentTopAndHeight( out float maSegmentTop, out float maSegmentHeight );

                            // Limit to segment area.
                            if ( series.m_bLimitYToStackSegment )
                            {
                                if ( ( neYAxesLayout == YAxesLayout.Stacked ) || ( neYAxesLayout == YAxesLayout.Segmented ) )
                                {
                                    // The segment band spans the whole natrc width horizontally
                                    // and only the Y segment vertically; intersecting it with the
                                    // current clip keeps the tighter bounds of both.
                                    segmentArea = new ElvaRo.RenderingDefinitions.RectangleRD( this.m_viewXY.natrc.Left, maSegmentTop, this.m_viewXY.natrc.Width, maSegmentHeight );
                                    segmentArea.Intersect( secondaryClipArea );
                                    secondaryClipArea = segmentArea;
                                }
                            }

                            // Limit to axis segment.
                            if ( drawIndex == 0 )
                            {
                                // Only the primary draw is cut to the current X-axis segment, and
                                // only when navbn is a valid index into yxkhn.
                                int tickCount = axisX.navbq.yxkhn.Count;
                                if ( ( axisX.navbn >= 0 ) && ( axisX.navbn < tickCount ) )
                                {
                                    Lcal axisSegment = axisX.navbq.yxkhn[ axisX.navbn ];

                                    ElvaRo.RenderingDefinitions.RectangleRD axisSegmentArea = axisSegment.oqoit;

                                    // A series continuous over a scale break widens the segment by
                                    // the break's gap so its line can cross the gap. For example,
                                    // X 100 and width 200 with a gap of 8 give width 208, and on a
                                    // reversed axis X moves to 92.
                                    if ( series.m_bContinuousOverScaleBreak && axisSegment.oqois >= 0 )
                                    {
                                        float patch = (float) axisX.navcc[ axisSegment.oqois ].m_dGap;
                                        axisSegmentArea.Width += patch;
                                        if ( axisX.m_bReversed )
                                        {
                                            axisSegmentArea.X -= patch;
                                        }
                                    }

                                    axisSegmentArea.Intersect( secondaryClipArea );
                                    secondaryClipArea = axisSegmentArea;
                                }
                            }

                            // A series whose clip has no width is skipped entirely, including its
                            // event markers and the clip reset at the end.
                            if ( secondaryClipArea.Width <= 0 )
                            {
                                continue;
                            }

							//Handle clip areas
							DrawDataGdi neClippingRegion = null;
							if(series.m_aClipAreas != null)
							{
								neClippingRegion = this.MakeClipAreasDrawDataGdi(series, minimum, maximum, maSegmentTop, maSegmentHeight);
							}
                            bool seriesHasErrorBars = false;
							FreeformPointLineSeries freefromSeries = null;
							// Only PointLineSeries and FreeformPointLineSeries can carry error
							// bars; either X or Y errors switched on enables them.
							if(series is PointLineSeries)
							{
								PointLineSeries plSeries = series as PointLineSeries;
                                seriesHasErrorBars = plSeries.m_errorBarSettings.m_bShowXError || plSeries.m_errorBarSettings.m_bShowYError;
							}
							else if(series is FreeformPointLineSeries)
							{
								freefromSeries = series as FreeformPointLineSeries;
                                seriesHasErrorBars = freefromSeries.m_errorBarSettings.m_bShowXError || freefromSeries.m_errorBarSettings.m_bShowYError;
							}
							// Render data column X error-bars to this space.
                            if ( seriesHasErrorBars && ( series.natwq > 0 ) )
                            {
                                // Error-bar geometry is built for minimum to maximum and drawn
                                // under the same clip as the line.
                                List<DrawDataGdi> neErrorBarPaths = CreateErrorBarGeometries(series, minimum, maximum, 0, minimum, 0);
								if(clipAfter)
								{
									this.lmtlq.dycla(secondaryClipArea);
								}
								if(neClippingRegion != null)
								{
									this.lmtlq.dyckd();
									this.lmtlq.dyckc(neClipGdiRegion);
									this.lmtlq.dyckf( neClippingRegion );
									this.lmtlq.dycke();
								}
								if(!clipAfter)
								{
									this.lmtlq.dycla(secondaryClipArea);
								}
								this.lmtlq.dycjx(neErrorBarPaths);
								// After drawing under clip areas, dyckd runs once more on the
								// renderer.
								if(neClippingRegion != null)
								{
									this.lmtlq.dyckd();
								}
                            }

							// Render data column line
							if ( series.m_bLineVisible && ( series.natwq > 0 ) )
							{
								// Save these values, as they are restored after line drawing.
								bool isSecondaryXAxis = axisX.IsBrokenScale( drawIndex );
								double maxRangeOriginal = series.nauiy;
								int useLog10Y = series.nauci;
								int ignoreErrorBars = 0;
								if(freefromSeries != null)
								{
									// A freeform series has m_iLineStartIndex0 set to 0 for line
									// generation; its value is kept in ignoreErrorBars and written
									// back later.
									ignoreErrorBars = freefromSeries.m_iLineStartIndex0;
									freefromSeries.m_iLineStartIndex0 = 0;
								}
								// Use raw Y-values.
								series.nauci = -1;
								series.nauiy = minimum;
								// Needed to generate processed & sorted Y-data.
								series.IsDataBreakingEnabled();
								int dataIndexOffset = 0;
								// On the primary draw, a series with an empty nauiq starts its
								// data with an offset of 1.
								if ( drawIndex == 0 )
								{
									if ( series.nauiq.Count == 0 )
									{
										dataIndexOffset = 1;
									}
								}
								// optimizationWasApplied is true only when the series has a custom
								// coloring handler and is a FreeformPointLineSeries,
								// PointLineSeries or SampleDataSeries.
								bool optimizationWasApplied = series.HasCustomColoringHandler() && ( ( series is FreeformPointLineSeries ) || ( series is PointLineSeries ) || ( series is SampleDataSeries ) );
                                List<int[]> base2dOperationalIndexMapping = null;
                                List<int[]> base2dColorIndexMapping = null;
								// uqrxm returns the line split into clusters, with optional
								// per-cluster index and color mappings that are used by the
								// coloring step below.
								List<ElvaRo.RenderingDefinitions.PointFloat[]> neLineSource = series.uqrxm( minimum, maximum, this.lmtct, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, drawIndex, rangeOffset, dataIndexOffset, 0.0, optimizationWasApplied, out base2dOperationalIndexMapping, out base2dColorIndexMapping, true );
                                // No line data draws no line; the points, markers and clean-up
                                // below still run.
                                if ( neLineSource == null )
                                {
                                    neLineSource = new List<ElvaRo.RenderingDefinitions.PointFloat[]>();
                                }

								if(clipAfter)
								{
									this.lmtlq.dycla(secondaryClipArea);
								}
								if(neClippingRegion != null)
								{
									this.lmtlq.dyckd();
									this.lmtlq.dyckc(neClipGdiRegion);
									this.lmtlq.dyckf( neClippingRegion );
									this.lmtlq.dycke();
								}
								if(!clipAfter)
								{
									this.lmtlq.dycla(secondaryClipArea);
								}

                                for ( int i2 = 0 ; i2 < neLineSource.Count ; i2 ++ )
                                {
									ElvaRo.RenderingDefinitions.PointFloat[] newClusterSource = neLineSource[ i2 ];
                                    // A null cluster or one with fewer than two points draws
                                    // nothing.
                                    if ( newClusterSource != null && newClusterSource.Length>=2 )
									{
										float originalLineWidth = (float)series.m_lineStyle.m_dWidth;
										// Without GDI line compression, the line width is scaled
										// to the space per point pair. targetWidth is the smaller
										// of nauim minus nauil and nauio minus nauin, divided by
										// half the point count, then capped at the original width
										// and floored at 0.05; for example target 100 with 400
										// points gives 0.5.
										if(this.m_renderOptions != null && this.m_renderOptions.m_renderOptionsViewXY != null && !this.m_renderOptions.m_renderOptionsViewXY.m_bGDILineSeriesCompression && m_bTriggerGDIRender && newClusterSource.Length != 0)
										{
                                            float targetWidth = series.nauim - series.nauil;
											if((series.nauio - series.nauin) < targetWidth)
											{
												targetWidth = series.nauio - series.nauin;
											}
											series.m_lineStyle.m_dWidth = targetWidth / (newClusterSource.Length / 2.0);
											if(originalLineWidth < series.m_lineStyle.m_dWidth)
											{
												series.m_lineStyle.m_dWidth = originalLineWidth;
											}
											if(series.m_lineStyle.m_dWidth < 0.05)
											{
												series.m_lineStyle.m_dWidth = 0.05;
											}
										}
										bool forceOff = true;
										bool forceOn = true;
                                        int[] inputIndices = null;
                                        int[] inputColorIndices = null;
                                        // A cluster uses the index mappings only when the mapping
                                        // list has an entry for its position.
                                        if ( ( base2dOperationalIndexMapping != null ) && ( base2dOperationalIndexMapping.Count >= ( i2 + 1 ) ) )
                                        {
                                            inputIndices = base2dOperationalIndexMapping[i2];
                                            inputColorIndices = base2dColorIndexMapping[i2];
                                        }

                                        // Custom coloring may replace the cluster and its index
                                        // arrays through ref; a non-null result sends the cluster
                                        // through the multi-color path.
                                        int[] isNanEtc = series.ApplyCustomColoringAndShaping(ref newClusterSource, drawIndex, forceOff, forceOn, ref inputIndices, ref inputColorIndices);
                                        DrawDataGdi neNewWLPath = null;
										if(isNanEtc != null)
										{
											// intoNonClearPath is fixed to false, so the points go
											// through Tools2D.SegmentsToLines and the indices
											// through Tools2D.IndicesToLines before dyckp.
											bool intoNonClearPath = false;
											this.lmtlq.dyckp(intoNonClearPath ? newClusterSource : Tools2D.SegmentsToLines(newClusterSource), false, (float)series.m_lineStyle.m_dWidth, ChartExtensions.ToLineDash(series.m_lineStyle.m_enumPattern), series.m_lineStyle.m_iPatternScale, ElvaRo.RenderingDefinitions.LineAntialias.Normal, series.m_lineStyle.natjm, ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false, intoNonClearPath ? isNanEtc : Tools2D.IndicesToLines(isNanEtc), ref neNewWLPath);
										}
										else
										{
											neNewWLPath = this.lmtlq.dyckn(newClusterSource, false, series.m_lineStyle, false);
										}

										// The scaled line width is put back only when a path was
										// created and drawn.
										if(neNewWLPath != null)
										{
											this.lmtlq.dyckj(neNewWLPath, true);
											// Restore.
											series.m_lineStyle.m_dWidth = originalLineWidth;
											neNewWLPath.Dispose();
										}
										// Restore rendering properties.
										if ( isSecondaryXAxis == false )
										{
											series.nauiy = maxRangeOriginal;
											series.nauci = useLog10Y;
											if(freefromSeries != null)
											{
												freefromSeries.m_iLineStartIndex0 = ignoreErrorBars;
											}
										}
                                    }
                                }
                            }

							// dyckg runs after the line layer, before the points are drawn.
							this.lmtlq.dyckg();

							// Render data column points
							if ( series.m_bPointsVisible && ( series.natwq > 0 ) )
							{
								// Backup value, decrease processing, as we are ONLY operating over the points here.
								double seriesHighlightOriginalMaxRange = series.nauif;
								int seriesHighlightOriginalLogarithm = series.nauii;
								series.nauif = minimum;
								series.nauii = -1;
								// Ignore first segment on primary axis, as to also allow showing point if start ends exactly to minimum.
								if(series is FreeformPointLineSeries)
								{
									(series as FreeformPointLineSeries).m_iPointStartIndex0 = 0;
								}
								int[] newPointsInsideAxis = null;
								// Point data comes back together with newPointsInsideAxis, which
								// is passed on to dycld with the points.
								ElvaRo.RenderingDefinitions.PointFloat[] pointsSource = series.GetRenderData(minimum, maximum, this.lmtct, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, 0, minimum, 1, series.nauja, out newPointsInsideAxis);

								//Set clipping
								if(clipAfter)
								{
									this.lmtlq.dycla(secondaryClipArea);
								}
								if(neClippingRegion != null)
								{
									this.lmtlq.dyckd();
									this.lmtlq.dyckc(neClipGdiRegion);
									this.lmtlq.dyckf( neClippingRegion );
									this.lmtlq.dycke();
								}
								if(!clipAfter)
								{
									this.lmtlq.dycla(secondaryClipArea);
								}

                                // Series that do not implement IPerPointColoredSeries pass the
                                // default PointColoringTarget.
                                PointColoringTarget neIgnoreRegionFill = default(PointColoringTarget);
                                if ( series is IPerPointColoredSeries )
                                {
                                    neIgnoreRegionFill = ( series as IPerPointColoredSeries ).PointColoringTaget;
                                }

                                // The points path lives only for this draw; the using block
                                // disposes it after dyckj.
                                using ( var neNewPointsPath = this.lmtlq.dycld( pointsSource, ChartExtensions.ToShapeStyleData( series.m_pointStyle ), neIgnoreRegionFill, newPointsInsideAxis ) )
                                {
                                    this.lmtlq.dyckj( neNewPointsPath, true );
                                }
                                // Restore for safety.
                                series.nauii = seriesHighlightOriginalLogarithm;
								series.nauif = seriesHighlightOriginalMaxRange;
							}

							//Release clip
							DrawData.Dispose(neClippingRegion);

							//Draw series specific graphs to visible area.
							DrawSeriesEventMarkers(minimum, maximum, series, 0);

							// Set all to zero.
							this.lmtlq.dyckd();
							this.lmtlq.dyckg();

							// Set visible range.
							series.m_stat.VisibleXMin = minimum;
                        }
                    }
                }
			}
			// The base region built from the entry clip is released once every series has been
			// drawn.
			DrawData.Dispose(neClipGdiRegion);
		}

        /// <summary>
        /// Draws block series in two phases. First, data for every series is generated into
        /// per-series arrays and passed to the renderer by dycmh. Then each series gets its clip, Y
        /// limits and line width in lmtll. When needToInitializeRenderingElements is true each
        /// series is drawn right away; otherwise the settings are stored and one dycmf call with
        /// index -1 draws them all.
        /// </summary>
        private void DrawBlockSeries( List<BlockSeriesBase> seriesList, ElvaRo.WinForms.Charting.Axes.AxisX axisX, double minimum, double maximum, int drawIndex, int rangeMode )
        {
            bool needToInitializeRenderingElements = false;
            long neBlockCount;
            // When UpdateXYSeries returns false nothing is drawn; it also reports whether
            // rendering elements need initializing and the block count.
            if ( this.m_viewXY.UpdateXYSeries<BlockSeriesBase>( minimum, maximum, this.lmtlq, drawIndex, rangeMode, seriesList, out needToInitializeRenderingElements, out neBlockCount ) == false )
            {
                return;
            }

			// Define clip regions.
			ElvaRo.RenderingDefinitions.RectangleRD neDefaultClip;
			// As in the other methods, the primary draw uses navbl as the default clip and any
			// other draw uses navbm.
			if(drawIndex == 0)
			{
				neDefaultClip = axisX.navbl;
			}
			else
			{
				neDefaultClip = axisX.navbm;
			}
            YAxesLayout neYAxesLayout = YAxesLayout.Layered;
            if(this.m_viewXY.m_axisLayout != null)
		    {
			    neYAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
		    }
			// dyclz is set to the opposite of the value dycly reports, and is set back to false at
			// the end of the method.
			this.lmtlq.dyclz(!this.lmtlq.dycly());
			var graphWidth = this.ibitf();
			bool reversed = axisX.m_bReversed;
            int seriesCount = seriesList.Count;
            // Initialize color caches.
            if ( (this.lmtll == null) || (this.lmtll.AllStartIndex.GetLength(0) != seriesCount) )
            {
                this.lmtll = new MultiSeriesCommonProperties( seriesCount );
            }
            // Initialize result caches.
            ElvaRo.RenderingDefinitions.ColorRD[] blockColors = new ElvaRo.RenderingDefinitions.ColorRD[ seriesCount ];
            float[][] blockValues = new float[ seriesCount ][];
            double[][,] blockRanges = new double[ seriesCount ][,];
            float[][][] blockData = new float[ seriesCount ][][];
            float[][][,] blockGrids = new float[ seriesCount ][][,];
            double[][][,] blockValueGrids = new double[ seriesCount ][][,];
            GDIMultiseriesProperties renderSettings = new GDIMultiseriesProperties( seriesCount );
            bool initialize = true;
            // Generate points
            if ( this.m_viewXY.m_bUseMultithreadingForBlockSeries )
            {
				#region multithreaded data generation
				// Each iteration fills the renderSettings entries and lmtll.Color at its own
				// index, so the parallel loop writes separate slots of those arrays.
				System.Threading.Tasks.Parallel.For( 0, seriesCount, SM.DefaultParallelOptions, (int index) =>
				{
					seriesList[index].naucg = true;
					seriesList[index].uwnvs( minimum, maximum, drawIndex, rangeMode, ref blockColors, ref blockValues, ref blockRanges, ref blockData, ref blockGrids, ref blockValueGrids, graphWidth, reversed, this.lmtll, true/*gpu drawing*/, index, initialize );
					float neYAxisPos, neYAxisHeight;
					seriesList[index].natkq.GetGraphSegmentTopAndHeight( out neYAxisPos, out neYAxisHeight );
					this.lmtll.Color[index] = seriesList[index].natja;
					renderSettings.LimitStyle[index] = seriesList[index].m_eLimitYToSegment;
					renderSettings.SegmentHeight[index] = neYAxisHeight;
					renderSettings.SegmentTop[index] = neYAxisPos;
					renderSettings.XAxis[index] = seriesList[index].natkp;
					renderSettings.YAxis[index] = seriesList[index].natkq;
					renderSettings.XAxisMin[index] = minimum;
					renderSettings.XAxisMax[index] = maximum;
				});
				#endregion
            }
            else
            {
                #region single-threaded data generation
                // This loop does the same work as the parallel branch, series by series in order;
                // both branches need to stay in step.
                for ( int index = 0 ; index < seriesCount ; index ++ )
                {
					seriesList[index].naucg = true;
                    seriesList[index].uwnvs( minimum, maximum, drawIndex, rangeMode, ref blockColors, ref blockValues, ref blockRanges, ref blockData, ref blockGrids, ref blockValueGrids, graphWidth, reversed, this.lmtll, true/*gpu drawing*/, index, initialize );
                    float neYAxisPos, neYAxisHeight;
                    seriesList[index].natkq.GetGraphSegmentTopAndHeight( out neYAxisPos, out neYAxisHeight );
                    this.lmtll.Color[index] = seriesList[index].natja;
                    renderSettings.LimitStyle[index] = seriesList[index].m_eLimitYToSegment;
                    renderSettings.SegmentHeight[index] = neYAxisHeight;
                    renderSettings.SegmentTop[index] = neYAxisPos;
                    renderSettings.XAxis[index] = seriesList[index].natkp;
                    renderSettings.YAxis[index] = seriesList[index].natkq;
                    renderSettings.XAxisMin[index] = minimum;
                    renderSettings.XAxisMax[index] = maximum;
                }
                #endregion
            }
            // Define clipping type.
            bool clipAfter = !(this.m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
            // Transfer to GPU and generate rendering.
            DrawData rendererResult = null;
            // All generated block data goes to the renderer in this single call, and
            // rendererResult is then used by every later dycmf call.
            this.lmtlq.dycmh( ref rendererResult, blockRanges, blockData, blockValueGrids, this.lmtll, renderSettings );

			// Draw using bufferized, sorted and preprocessed data.
			int neIndex = -1;
			// neIndex is the series' position in seriesList, the order used when the data was
			// generated, also when z-ordering sorts the draw order.
			IList<SeriesXY.BlockSeriesBase> sortedSeries = this.m_viewXY.m_bApplyZIndex ? seriesList.OrderBy( s => s.m_iZIndex ).ToList<SeriesXY.BlockSeriesBase>() : seriesList;
            
            foreach ( ElvaRo.WinForms.Charting.SeriesXY.BlockSeriesBase ser in sortedSeries )
			{
				// IndexOf maps the sorted series back to its data slot.
				neIndex = seriesList.IndexOf( ser );
				if ( ( ser.m_bVisible ) && ( ser.m_iAssignXAxisIndex >= 0 ) && ( ser.m_iAssignYAxisIndex >= 0 ) )
				{
					// Check Do draw block if allowed and there is something to draw.
					if ( ( ser.nauaz >= 1 ) || ser.inhwj(minimum, maximum) )
					{
						// Get Y axis & segment.
						ElvaRo.WinForms.Charting.Axes.AxisY builtAxisY = ser.natkq;
						if ( ( builtAxisY != null ) && ( ser.natkp != null ) )
						{
							// Get current tick.
							int tickCount = axisX.navbq.yxkhn.Count;
							// axisSegment is null when navbn does not point into yxkhn, and the
							// default clip is used instead.
							Lcal axisSegment = ( ( axisX.navbn >= 0 ) && ( axisX.navbn < tickCount ) ) ? axisX.navbq.yxkhn[ axisX.navbn ] : null;

							// Initial clip value is X-axis segment area.
							ElvaRo.RenderingDefinitions.RectangleRD neSecondaryClipRegion = axisSegment != null ? axisSegment.oqoit : neDefaultClip;
							if ( ( axisX.navbn >= 0 ) && ( axisX.navbn < tickCount ) )
							{
								neSecondaryClipRegion.Intersect( neDefaultClip );
							}
							// Initial clip value is X-axis tick area.
							ElvaRo.RenderingDefinitions.RectangleRD flclip = neDefaultClip;
							// Get Y segment size, if axes are stacked.
							if ( 1 < ser.nauaz )
							{
								builtAxisY.GetGraphSegmentTopAndHeight( out float maSegmentTop, out float maSegmentHeight );

								// Apply new primary clip, if visible axis is limited to have y-range from y-segment.
								if ( ser.m_eLimitYToSegment == LimitYToSegment.Clip )
								{
									if ( ( neYAxesLayout == YAxesLayout.Stacked ) || ( neYAxesLayout == YAxesLayout.Segmented ) )
									{
										// Calculate clip area.
										ElvaRo.RenderingDefinitions.RectangleRD eqclipShell = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

                                        // The segment band spans natrc, or only the axis segment's
                                        // width when the border renders behind series and a
                                        // segment exists.
                                        if ( !m_viewXY.Border.m_RenderBehindSeries || axisSegment == null )
                                        {
                                            eqclipShell = new ElvaRo.RenderingDefinitions.RectangleRD( this.m_viewXY.natrc.Left, maSegmentTop, this.m_viewXY.natrc.Width, maSegmentHeight );
                                        }
                                        else
                                        {
                                            eqclipShell = new ElvaRo.RenderingDefinitions.RectangleRD(axisSegment.oqoit.X, maSegmentTop, axisSegment.oqoit.Width, maSegmentHeight);
                                        }

                                        eqclipShell.Intersect( neDefaultClip );
										flclip = eqclipShell;
									}
								}
								// Apply new secondary clip.
								if ( drawIndex == 0 )
								{
									// On the primary draw the clip is further cut to the current
									// axis segment.
									if ( ( axisX.navbn >= 0 ) && ( axisX.navbn < tickCount ) )
									{
										ElvaRo.RenderingDefinitions.RectangleRD eqclipShell = axisSegment.oqoit;
										eqclipShell.Intersect( flclip );
										flclip = eqclipShell;
									}
								}
								// A series whose clip has no width is neither drawn nor queued.
								if ( 0 >= flclip.Width )
								{
									continue;
								}
								if ( needToInitializeRenderingElements && clipAfter )
								{
									this.lmtlq.dycla(flclip);
								}

								DrawDataGdi neClippingRegion = null;
								if(ser.m_aClipAreas != null)
								{
									neClippingRegion = this.MakeClipAreasDrawDataGdi( ser, minimum, maximum, maSegmentTop, maSegmentHeight);
									// When drawing at once, the clip areas go into the stencil
									// (clear color lmtfs, fill m_ddFillChartStencilGDI) and the
									// region is released immediately. On the deferred path the
									// region is kept in ClipAreas instead.
									if( needToInitializeRenderingElements )
									{
                                        this.lmtlq.dycmc( this.lmtfs );
                                        this.lmtlq.dycka( this.m_ddFillChartStencilGDI );
										this.lmtlq.dyckf( neClippingRegion );
                                        this.lmtlq.dycke();
										object clippingRegionToRelease = neClippingRegion;
										DrawData.DisposeAndNull(ref clippingRegionToRelease);
									}
								}
								if ( needToInitializeRenderingElements && !clipAfter )
								{
									this.lmtlq.dycla(flclip);
								}

								//Prepare everything for rendering.
								double hlSegmentYMin = double.MinValue, hlSegmentYMax = double.MaxValue;
								// ClampToSegment limits values to the Y axis's m_dMinimum and
								// m_dMaximum; every other mode passes the full double range.
								if( ser.m_eLimitYToSegment == LimitYToSegment.ClampToSegment )
								{
									hlSegmentYMin = ser.natkq.m_dMinimum;
									hlSegmentYMax = ser.natkq.m_dMaximum;
								}
								this.lmtll.YAxisMinMax[neIndex, 0] = hlSegmentYMin;
								this.lmtll.YAxisMinMax[neIndex, 1] = hlSegmentYMax;

								float neGPUBlockLineWidth = (float)ser.m_dLineWidth;
								// A highlighted series is drawn 2 pixels wider, for example width
								// 1 becomes 3.
								if ( ser.IsHighlighted() )
									neGPUBlockLineWidth += 2;

								this.lmtll.LineWidth[neIndex] = neGPUBlockLineWidth;
								
								//Add to gpu render chain
								if ( needToInitializeRenderingElements )
								{
									// The series is drawn right away, using its own index into
									// lmtll.
									this.lmtlq.dycmf( rendererResult, this.lmtll, clipAfter, neIndex);
								}
								else //store values for rendering after all series are processed
								{
									// The deferred path stores this series' clip rectangle and
									// clip region, and sets the fill and stencil clear color that
									// all deferred series share.
									this.lmtll.ClipRects[ neIndex ] = flclip;
									this.lmtll.ClipAreas[ neIndex ] = neClippingRegion;
									this.lmtll.Fill = this.lmtke;
									this.lmtll.StencilClearColor = this.lmtfs;
								}

								if ( ser.m_aClipAreas != null )
								{
                                    this.lmtlq.dyckg();
								}

								// If frame rendering...
								if ( needToInitializeRenderingElements )
								{
									this.DrawSeriesEventMarkers( minimum, maximum, ser, drawIndex );
								}
							}
						}
					}
				}
			}
			// All queued series are drawn in one dycmf call, with index -1 instead of a single
			// series index.
			if ( !needToInitializeRenderingElements )
			{
                this.lmtlq.dycmf( rendererResult, this.lmtll, clipAfter, -1 );
			}
			// The default clip, the dyclz flag and counter-clockwise culling are set before
			// returning to the caller.
			this.lmtlq.dycla( neDefaultClip );
			this.lmtlq.dyclz( false );
            this.lmtlq.dycme( ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.CounterClockwise );
		}
	}

}
