/*
 * Draws the per-axis XY content of the chart through the m_rdGDI renderer: the Y-axis line of a
 * series event marker, stock series, point-line series and block series. Each render method first
 * picks the primary or secondary X range by renderPass (0 or any other value). It can then narrow
 * the clip to the series' Y segment in stacked or segmented layouts and to the current visible
 * scale-break section. Series clip areas are cut out with a stencil built from a full-area
 * rectangle. Series fields that hold the incremental build position are set to start at minimum
 * before coordinates are generated and put back afterwards. Block series are gathered into shared
 * per-series arrays, optionally in parallel, uploaded once, and drawn either per series or in one
 * batch, depending on the m_bIsInHDRMode flag from rblyo.
 */
#region Using directives.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Interop;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.Linq;

using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Primitives;
using ElvaRo.Licensing;

#endregion

namespace ElvaRo.WPF.Charting
{	
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode
	{
        #region Internal auxiliary rendering functions
        /// <summary>
        /// Draws the marker's horizontal line for the Y axis at index, clipped vertically to that
        /// axis's graph segment. The line is drawn only when axisY is set and rbpil() returns true.
        /// In that case rbpij records index; otherwise it holds -1000.
        /// </summary>
        void rbkan(SeriesEventMarker eventMarker, BaseChartData seriesData, AxisY axisY, int index)
        {
            // Reset on every call so that a marker which is not drawn this time does not keep the
            // index from an earlier draw.
            eventMarker.rbpij = -1000;
            if (axisY != null && eventMarker.rbpil())
            {
                eventMarker.rbpij = index;
                
                float flSegmentTop, flSegmentHeight;
                int[] pointFigures;

                // Builds the line points and also returns the segment top and height used for the
                // clip rectangle below, plus the figure list that splits the points into strips.
                PointFloat[] aPoints = CreateAxisYLinePoints(seriesData, axisY, index, out flSegmentTop, out flSegmentHeight, out pointFigures);
                SceneRenderPointFiguresData pointFiguresData = null;
                // A single figure uses the plain overload. Several figures pass the whole
                // pointFigures array, and the draw data is filled through the ref parameter.
                if (pointFigures != null && pointFigures.Length == 1)
                {
                    pointFiguresData = m_rdGDI.MakeLineDrawData(aPoints, true, 1.0f, RenderMode.LineStrip, 1, DataUploadMethod.UploadStagedImmutableLimitedLifetime, pointFigures[0], Usage.WriteOnly, false, false);
                }
                else
                {
                    m_rdGDI.MakeLineDrawData(aPoints, true, 1.0f, RenderMode.LineStrip, 1, DataUploadMethod.UploadStagedImmutableLimitedLifetime, pointFigures[0], Usage.WriteOnly, false, false, pointFigures, ref pointFiguresData);
                }

                // The current clip is saved so that it can be put back after drawing, and later
                // drawing is not confined to this segment.
                RectangleRD rdPrev = m_rdGDI.GetClipRect();
                // Default clip: horizontally from rbjex + 1 over the graph width, vertically the Y
                // segment returned above.
                RectangleRD rdOver = new RectangleRD(this.rbjex + 1, flSegmentTop, this.GetGraphWidth(), flSegmentHeight);
                // When the marker's X axis has an active range, that range's draw rectangle
                // replaces the horizontal extent, so the line stays inside that range only.
                if (eventMarker.m_axisX != null && eventMarker.m_axisX.m_activeAxisRange != null)
                {
                    rdOver.X = eventMarker.m_axisX.m_activeAxisRange.DrawRectangle.Left;
                    rdOver.Width = eventMarker.m_axisX.m_activeAxisRange.DrawRectangle.Width;
                }
                m_rdGDI.SetClipRect(rdOver);
                m_rdGDI.DrawWithDrawData(pointFiguresData, true);
                m_rdGDI.SetClipRect(rdPrev);
                // The draw data is made fresh on every call, so it is disposed as soon as it has
                // been drawn.
                pointFiguresData.Dispose();
            }
        }
        
        /// <summary>
        /// Renders the stock series that belong to axisX, either the group marked as behind line
        /// series or the rest, as behindLineSeries selects. Each visible point becomes a high-low
        /// stick followed by a candle body or open/close ticks. Each series is clipped to its pass
        /// range, its scale-break section and its Y segment, with clip areas removed through the
        /// stencil.
        /// </summary>
        void rbkao(AxisX axisX, double minimum, double maximum, int renderPass, double xOffset, int sectionIndex, bool behindLineSeries)
        {
            // Without a renderer there is nothing to draw into.
            if (m_rdGDI == null)
            {
                return;
            }

            // Returns early when the view has no stock series at all, so no draw data or lists are
            // built.
            int m_iSeriesCount = m_viewXY.m_listStockStickSeries.Count;
            if (m_iSeriesCount < 1)
            {
                return;
            }

            RectangleRD rectDefaultRenderArea;
            // renderPass 0 draws into the primary X range. Any other value draws into the
            // secondary range.
            if (renderPass == 0)
            {
                rectDefaultRenderArea = axisX.m_rectPrimaryRange;
            }
            else
            {
                rectDefaultRenderArea = axisX.m_rectSecondaryRange;
            }

            // Whether scale breaks fall in this pass's range. Only then is the clip narrowed to
            // the current visible section below.
            bool flag4 = axisX.HasScaleBreaksInRange(renderPass);
            // A rectangle over the whole pass area. It is the base that each stencil starts from
            // before a series' clip areas are subtracted.
            SceneRenderPointFiguresData pointFiguresData1 = m_rdGDI.MakeRectangle(rectDefaultRenderArea, 0.0, ColorRD.White, ColorRD.White, 0.0);
            // Layered is the fallback when the view has no axis layout object. Only Stacked and
            // Segmented enable the per-segment clipping below.
            YAxesLayout yAxesLayout_temp = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout_temp = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Any destination other than Normal counts as the optimal path. It only changes
            // whether the clip rectangle is set before or after the stencil is built, and both
            // orders end with the same clip.
            bool flagOptimalRendering = rbjfw.m_destination != RenderQuality.Normal;

            //Render stock stick series
            IList<StockSeries> m_listStockStickSeriesToRender = new List<StockSeries>( m_iSeriesCount );
            // With z-index on, the series are sorted ascending by m_iZIndex, so higher values draw
            // later and land on top. LINQ orderby is stable, so equal z-indexes keep their list
            // order.
            if ( m_viewXY.m_bApplyZIndex )
            {
                foreach ( StockSeries stockSeries in from stockSeries in m_viewXY.m_listStockStickSeries
                                                     orderby stockSeries.m_iZIndex
                                                     select stockSeries )
                {
                    if ( behindLineSeries == stockSeries.m_bBehindLineSeries )
                    {
                        m_listStockStickSeriesToRender.Add( stockSeries );
                    }
                }
            }
            else
            {
                foreach ( StockSeries stockSeries in m_viewXY.m_listStockStickSeries )
                {
                    if ( behindLineSeries == stockSeries.m_bBehindLineSeries )
                    {
                        m_listStockStickSeriesToRender.Add( stockSeries );
                    }
                }
            }
            // A series is drawn only if it is visible, bound to this X axis, has a Y axis, matches
            // the behind-line flag and has at least one data point.
            foreach (StockSeries stockSeries in m_listStockStickSeriesToRender)
			{
                if ( stockSeries.m_bVisible
                    && stockSeries.m_axisX == axisX
                    && stockSeries.m_axisY != null
                    && stockSeries.m_bBehindLineSeries == behindLineSeries && stockSeries.m_iDataCount != 0)
				{
					//Get AxisY index.
					int iAxisYIndex = ( m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf( stockSeries.m_axisY ) : -1 );
					//Override AxisY index for layered Y axis layout.
					if ( m_viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Layered )
					{
						// In the layered layout every series passes the index check below, even
						// when its Y axis is not in m_listYAxes, which would otherwise give -1 and
						// skip the series.
						iAxisYIndex = 0;
					}
					//Check that the AxisY index is within plausible limits (the assigned Y axis is on the Y axis list).
					if ( iAxisYIndex >= 0 )
					{
                        float m_flSegmentTopTemp, m_flSegmentHeightTemp;
                        // The segment top and height serve both the stack-segment clip and the
                        // clip-area figures built for this series.
                        stockSeries.m_axisY.GetGraphSegmentTopAndHeight(out m_flSegmentTopTemp, out m_flSegmentHeightTemp);
                        RectangleRD rectInitialSerieGraphArea = rectDefaultRenderArea;
                        RectangleRD defaultRenderArea = rectDefaultRenderArea;
                        // On the primary pass with scale breaks and a valid visible-section index,
                        // the clip becomes the section's draw rectangle intersected with the pass
                        // area. For example, area X 50–550 and section 300–550 give a clip of
                        // 300–550.
                        if (renderPass == 0 & flag4 && 0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < axisX.m_segments.ListVisibleRangePage0.Count)
                        {
                            RectangleRD rgClip = axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0].DrawRectangle;
                            rgClip.Intersect(defaultRenderArea);
                            defaultRenderArea = rgClip;
                        }

                        // m_dBuiltToX and m_iFirstCoordinateIndex are set to minimum and -1 so
                        // that GetPointCoordinates builds from the start of the range. The saved
                        // values are put back right after, so the series' incremental state
                        // survives this render.
                        double Xsave = stockSeries.m_dBuiltToX;
                        stockSeries.m_dBuiltToX = minimum;
                        int iPointMarkersIndexOffsetSave = stockSeries.m_iFirstCoordinateIndex;
                        stockSeries.m_iFirstCoordinateIndex = -1;
                        StockSeriesPointCoordinates[] stockSeriesPointCoordinatesArray = stockSeries.
                            GetPointCoordinates(minimum, maximum, this.rbixd, 
                            m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, minimum, 0, 0);
                        stockSeries.m_dBuiltToX = Xsave;
                        stockSeries.m_iFirstCoordinateIndex = iPointMarkersIndexOffsetSave;
                        // A null result means there is nothing to draw for this series. The event
                        // markers are still drawn and the draw data is still freed below.
                        if (stockSeriesPointCoordinatesArray != null)
                        {
                            //Save original values.
                            ColorRD colorSave = stockSeries.m_colorStickUp;
                            // The stick and body colors are read once here. The body colors are
                            // written into the fill for each candle and then reset, so the fills
                            // end each point as they started.
                            ColorRD color1Save = stockSeries.m_colorStickDown;
                            ColorRD bodyUpColorSave = stockSeries.m_fillUp.m_color;
                            ColorRD bodyDownColorSave = stockSeries.m_fillDown.m_color;
                            ColorRD uniformBodyColorUpSave = stockSeries.m_fillUp.m_colorGradient;
                            ColorRD uniformBodyColorDownSave = stockSeries.m_fillDown.m_colorGradient;
                            // One line style is reused for every point, with its color and width
                            // reassigned per point. It is disposed once after the loop.
                            LineStyle m_lineStyleStockStick = new LineStyle(null);

                            // When the series is limited to its stack segment in a Stacked or
                            // Segmented layout, the clip is cut to the Y axis segment. For
                            // example, an area from top 0 with height 600 and a segment from top
                            // 200 with height 200 leave rows 200–400.
                            if (stockSeries.m_bLimitYToStackSegment)
                            {
                                if (yAxesLayout_temp == YAxesLayout.Stacked || yAxesLayout_temp == YAxesLayout.Segmented)
                                {
                                    rectInitialSerieGraphArea = new RectangleRD(defaultRenderArea.Left, m_flSegmentTopTemp,
                                        defaultRenderArea.Width, m_flSegmentHeightTemp);
                                    rectInitialSerieGraphArea.Intersect(defaultRenderArea);
                                    defaultRenderArea = rectInitialSerieGraphArea;
                                }
                            }

                            // When clip areas are set, their figures are subtracted from the
                            // stencil for every point. This keeps the series from being drawn
                            // inside those areas.
                            SceneRenderPointFiguresData clipPointFigures = null;
                            if (stockSeries.m_aClipAreas != null)
                            {
                                clipPointFigures = rbkbj(stockSeries, minimum, maximum, m_flSegmentTopTemp, m_flSegmentHeightTemp);
                            }

                            // For each point, the high-low stick is drawn first, then either the
                            // candle body or the two bar ticks.
                            for (int i = 0; i < stockSeriesPointCoordinatesArray.Length; i++)
                            {
                                //get point
                                StockSeriesPointCoordinates stockPointTemp = stockSeriesPointCoordinatesArray[i];
                                
                                //clone line style
                                m_lineStyleStockStick.m_color = (stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? colorSave : color1Save);
                                // The stick width comes from m_iStickWidth. The color above is the
                                // up color when the close is above the open, and the down color
                                // otherwise.
                                m_lineStyleStockStick.m_dWidth = stockSeries.m_iStickWidth;

                                // The stick is a two-point line from the High coordinate to the
                                // Low coordinate.
                                PointFloat[] line3Points = new PointFloat[] { stockPointTemp.High.ToChartType(), stockPointTemp.Low.ToChartType() };
                                SceneRenderPointFiguresData lineStockStickPointFiguresData = m_rdGDI.MakeLineDrawData(line3Points.ToRenderingType(), true, m_lineStyleStockStick, false);
                                
                                // On the optimal path the clip is set before the stencil is built.
                                // On the Normal path it is set after, just before the draw.
                                if (flagOptimalRendering)
                                {
                                    m_rdGDI.SetClipRect(defaultRenderArea);
                                }

                                if (clipPointFigures != null)
                                {
                                    // The stencil is rebuilt for every point: cleared, filled with
                                    // the full-area rectangle, the clip figures removed, then
                                    // applied.
                                    m_rdGDI.ClearStencil();
                                    m_rdGDI.AddDrawDataToStencil(pointFiguresData1);
                                    m_rdGDI.ExcludeDrawDataFromStencil(clipPointFigures);
                                    m_rdGDI.ApplyStencil();
                                }
                                
                                if (!flagOptimalRendering)
                                {
                                    m_rdGDI.SetClipRect(defaultRenderArea);
                                }
                                m_rdGDI.DrawWithDrawData(lineStockStickPointFiguresData, true);
                                
                                // Both candle styles draw a filled body over Range. Any other
                                // style draws bar ticks instead.
                                if ( stockSeries.m_style == StockStyle.CandleStick ||
                                 stockSeries.m_style == StockStyle.OptimizedCandleStick )
                                {
                                    #region Renders Candle Stick
                                    // Half-pixel offset passed with the body rectangle to
                                    // RenderBorderedFill.
                                    PointFloat adjPoint = new PointFloat(0.5f, 0.5f);
                                    // The up or down fill is picked by CloseAboveOpen. Its colors
                                    // are saved so they can be reset once the body is drawn.
                                    Fill BodyFill = stockPointTemp.CloseAboveOpen ? stockSeries.m_fillUp : stockSeries.m_fillDown;
                                    ColorRD BodyBackColorSave = BodyFill.m_color;
                                    ColorRD BodyColorSave = BodyFill.m_colorGradient;
                                    BodyFill.m_color =( stockPointTemp.CloseAboveOpen ? bodyUpColorSave : bodyDownColorSave);
                                    BodyFill.m_colorGradient = ( stockPointTemp.CloseAboveOpen ? uniformBodyColorUpSave : uniformBodyColorDownSave);
                                    // CandleStick draws the body with the series border.
                                    // OptimizedCandleStick draws it with BorderType.None, and its
                                    // border width is ignored.
                                    if ( stockSeries.m_style == StockStyle.CandleStick )
                                    {
                                        RenderBorderedFill(stockPointTemp.Range, adjPoint, BodyFill, false, m_viewXY.rblup,0.0, 
                                            stockSeries.m_border.m_style, (float)stockSeries.m_border.m_dWidth, 
                                            stockSeries.m_border.m_color1, stockSeries.m_border.m_color2);
                                        
                                    }
                                    else
                                    {
                                        RenderBorderedFill( stockPointTemp.Range, adjPoint, BodyFill, false, m_viewXY.rblup,0.0, 
                                            BorderType.None, 0.0f, stockSeries.m_border.m_color1, stockSeries.m_border.m_color2 );
                                    }
                                    // The fill's own colors are put back, so the shared Fill
                                    // object is unchanged for the next point.
                                    BodyFill.m_color = BodyBackColorSave;
                                    BodyFill.m_colorGradient = BodyColorSave;
                                    #endregion
                                }
                                else if (stockPointTemp.CloseAboveOpen)
                                {
                                    #region Renders Bar Stock LeftTicks
                                    // The left tick starts at Range.Left. On a reversed axis it
                                    // starts at Range.Right, so the tick mirrors along with the
                                    // data. It ends at the stick's X, taken from Low.
                                    PointFloat m_ptLeftTickStock0 = new PointFloat(stockPointTemp.Range.Left ,stockPointTemp.Range.Bottom);
                                    if (axisX.m_bReversed)
                                    {
                                        m_ptLeftTickStock0.X = stockPointTemp.Range.Right;
                                    }
                                    PointFloat m_ptLeftTickStock1 = new PointFloat(stockPointTemp.Low.X, stockPointTemp.Range.Bottom);
                                    line3Points = new PointFloat[] { m_ptLeftTickStock0, m_ptLeftTickStock1 };
                                    lineStockStickPointFiguresData = m_rdGDI.MakeLineDrawData(line3Points.ToRenderingType(), true, m_lineStyleStockStick, false);
                                    m_rdGDI.DrawWithDrawData(lineStockStickPointFiguresData, true);
                                    #endregion

                                    #region Renders Bar Stock rightTicks
                                    // The right tick runs from the stick's X to Range.Right, or to
                                    // Range.Left on a reversed axis.
                                    PointFloat m_ptRightTickStock0 = new PointFloat(stockPointTemp.Low.X, stockPointTemp.Range.Top);
                                    PointFloat m_ptRightTickStock1 = new PointFloat(stockPointTemp.Range.Right, stockPointTemp.Range.Top);
                                    if (axisX.m_bReversed)
                                    {
                                        m_ptRightTickStock1.X = stockPointTemp.Range.Left;
                                    }
                                    line3Points = new PointFloat[] { m_ptRightTickStock0, m_ptRightTickStock1 };
                                    lineStockStickPointFiguresData = m_rdGDI.MakeLineDrawData(line3Points.ToRenderingType(), true, m_lineStyleStockStick, false);
                                    m_rdGDI.DrawWithDrawData(lineStockStickPointFiguresData, true);
                                    #endregion
                                }
                                else
                                {
                                    #region Renders Bar Stock LeftTicks
                                    // Down bar: the left tick is on the top edge of Range and ends
                                    // at the X of the High coordinate.
                                    PointFloat m_ptLeftTickStock0 = new PointFloat(stockPointTemp.Range.Left ,stockPointTemp.Range.Top);
                                    if (axisX.m_bReversed)
                                    {
                                        m_ptLeftTickStock0.X = stockPointTemp.Range.Right;
                                    }
                                    PointFloat m_ptLeftTickStock1 = new PointFloat( stockPointTemp.High.X, stockPointTemp.Range.Top );
                                    line3Points = new PointFloat[]{m_ptLeftTickStock0, m_ptLeftTickStock1};
                                    lineStockStickPointFiguresData = m_rdGDI.MakeLineDrawData( line3Points.ToRenderingType(), true, m_lineStyleStockStick, false );
                                    m_rdGDI.DrawWithDrawData( lineStockStickPointFiguresData, true ); 
                                    #endregion

                                    #region Renders Bar Stock rightTicks
                                    // The right tick is on the bottom edge and runs from the
                                    // stick's X to the far side of Range.
                                    PointFloat m_ptRightTickStock0 = new PointFloat( stockPointTemp.Low.X, stockPointTemp.Range.Bottom );
                                    PointFloat m_ptRightTickStock1 = new PointFloat( stockPointTemp.Range.Right, stockPointTemp.Range.Bottom );
                                    if (axisX.m_bReversed)
                                    {
                                        m_ptRightTickStock1.X = stockPointTemp.Range.Left;
                                    }
                                    line3Points = new PointFloat[]{m_ptRightTickStock0, m_ptRightTickStock1};
                                    lineStockStickPointFiguresData = m_rdGDI.MakeLineDrawData( line3Points.ToRenderingType(), true, m_lineStyleStockStick, false );
                                    m_rdGDI.DrawWithDrawData( lineStockStickPointFiguresData, true ); 
                                    #endregion 
                                }
                            }
                            // The shared line style is released once, after every point has used
                            // it.
                            m_lineStyleStockStick.Dispose();
                        }
                        // Event markers use the axis's full minimum and maximum rather than the
                        // method arguments. They are drawn after the series, so they appear over
                        // its sticks.
                        DrawSeriesEventMarkers(axisX.m_dMinimum, axisX.m_dMaximum, stockSeries, 0);
                        stockSeries.FreeDrawData(false);
					}
				}
			}
        }

        /// <summary>
        /// Renders every point-line series of axisX in a fixed order: error bars, then the line,
        /// then the point shapes, then the event markers. Each step uses the series' clip rectangle
        /// and the stencil built from its clip areas. Series with invalid axis assignments raise a
        /// ChartException instead of being skipped.
        /// </summary>
        void rbkap(AxisX axisX, double minimum, double maximum, int renderPass, double xOffset, int sectionIndex)
        {
            if (m_rdGDI == null)
            {
                return;
            }
            
            // The series come in the order returned by GetLineSeriesOfAxisX. No z-index sorting is
            // applied here.
            IList<PointLineSeriesBase> m_listPointLineSeriesToRender = m_viewXY.GetLineSeriesOfAxisX(axisX);
            // The clip in force on entry sets the size of the base stencil rectangle. It is read
            // before the clip is replaced by rbjgb.
            RectangleRD rectDefaultRenderArea = m_rdGDI.GetClipRect();
            SceneRenderPointFiguresData notSpecifiedPointFiguresData = m_rdGDI.MakeRectangle(rectDefaultRenderArea, 0.0, ColorRD.White, ColorRD.White, 0.0);
            YAxesLayout yAxesLayout_temp = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout_temp = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // renderPass 0 selects the primary range and any other value the secondary range.
            // Per-series clips are cut from this rectangle.
            RectangleRD defaultRenderArea = renderPass == 0 ? axisX.m_rectPrimaryRange : axisX.m_rectSecondaryRange;
            // rbjgb is the clip for the whole method. The per-series rdTemp replaces it before
            // each drawing step.
            m_rdGDI.SetClipRect(rbjgb);

            bool flagOptimalRendering = rbjfw.m_destination != RenderQuality.Normal;

            foreach (PointLineSeriesBase pointLineSeriesBase in m_listPointLineSeriesToRender)
            {
                if (pointLineSeriesBase.m_bVisible)
                {
                    // A negative X or Y axis index means the series is not assigned, so it is
                    // skipped rather than reported.
                    if (!(pointLineSeriesBase.m_iAssignXAxisIndex < 0 || pointLineSeriesBase.m_iAssignYAxisIndex < 0))
                    {
                        if (!pointLineSeriesBase.m_bCancelRendering)
                        {
                            // When CanHighlight is false for this view, the series is re-parented
                            // to m_viewXY before its axes are resolved.
                            if (!pointLineSeriesBase.CanHighlight(m_viewXY))
                            {
                                pointLineSeriesBase.SetNewParent(m_viewXY);
                            }
                            // Axis resolution runs X first, then Y. A failure of either stops the
                            // whole render with a localized ChartException.
                            if (!m_viewXY.AssignSeriesXAxis((SeriesBaseXY)pointLineSeriesBase))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Localization.GetString(78264), false);
                            }
                            if (!m_viewXY.AssignSeriesYAxis((SeriesBaseXY)pointLineSeriesBase))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Localization.GetString(78202), false);
                            }
                            if (pointLineSeriesBase.m_axisX != null)
                            {
                                AxisY seriesAxisY = pointLineSeriesBase.m_axisY;
                                if (seriesAxisY != null)
                                {
                                    RectangleRD rdTemp = defaultRenderArea;
                                    float m_flSegmentTopTemp, m_flSegmentHeightTemp;
                                    seriesAxisY.GetGraphSegmentTopAndHeight(out m_flSegmentTopTemp, out m_flSegmentHeightTemp);
                                    // Stack-segment limiting here takes its horizontal extent from
                                    // m_viewXY.rblup rather than the pass area. The intersection
                                    // with the pass area then keeps it inside the pass range.
                                    if (pointLineSeriesBase.m_bLimitYToStackSegment)
                                    {
                                        if (yAxesLayout_temp == YAxesLayout.Stacked || yAxesLayout_temp == YAxesLayout.Segmented)
                                        {
                                            RectangleRD rdSegment = new RectangleRD(m_viewXY.rblup.Left, m_flSegmentTopTemp,
                                                m_viewXY.rblup.Width, m_flSegmentHeightTemp);
                                            rdSegment.Intersect(defaultRenderArea);
                                            rdTemp = rdSegment;
                                        }
                                    }
                                    // On the primary pass with a valid section index, the clip
                                    // becomes the section rectangle rbkzt. For a series drawn
                                    // continuously over a break with break index rbkzs >= 0, the
                                    // clip is widened by the break gap. For example, a section at
                                    // X 100–300 with a gap of 20 gives 100–320, or 80–300 on a
                                    // reversed axis.
                                    if (renderPass == 0)
                                    {
                                        int count = axisX.m_segments.ListVisibleRangePage0.Count;
                                        if (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < count)
                                        {
                                            RenderAreaRect sectionArea = axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
                                            RectangleRD rgClip = sectionArea.rbkzt;
                                            if (pointLineSeriesBase.m_bContinuousOverScaleBreak && 0 <= sectionArea.rbkzs)
                                            {
                                                float flGap = (float)axisX.m_listScaleBreaks[sectionArea.rbkzs].m_dGap;
                                                rgClip.Width += flGap;
                                                if (axisX.m_bReversed)
                                                {
                                                    rgClip.X -= flGap;
                                                }
                                            }
                                            rgClip.Intersect(rdTemp);
                                            rdTemp = rgClip;
                                        }
                                    }
                                    // A zero or negative width means the series lies outside the
                                    // visible clip. Everything for it is skipped, including
                                    // markers and the VisibleXMin update.
                                    if (rdTemp.Width > 0)
                                    {
                                        SceneRenderPointFiguresData clipPointFigures = null;
                                        if (pointLineSeriesBase.m_aClipAreas != null)
                                        {
                                            clipPointFigures = rbkbj(pointLineSeriesBase, minimum, maximum, m_flSegmentTopTemp, m_flSegmentHeightTemp);
                                        }

                                        #region Render error bars
                                        // Only PointLineSeries and FreeformPointLineSeries carry
                                        // error bar settings. freeformSeries is kept for the
                                        // stick-state save and restore below.
                                        bool flagShowErrorBars = false;
                                        FreeformPointLineSeries freeformSeries = null;
                                        if (pointLineSeriesBase is PointLineSeries)
                                        {
                                            PointLineSeries temp = (PointLineSeries)pointLineSeriesBase;
                                            flagShowErrorBars = temp.m_errorBarSettings.m_bShowXError ||
                                                temp.m_errorBarSettings.m_bShowYError;
                                        }
                                        else if (pointLineSeriesBase is FreeformPointLineSeries)
                                        {
                                            freeformSeries = (FreeformPointLineSeries)pointLineSeriesBase;
                                            flagShowErrorBars = freeformSeries.m_errorBarSettings.m_bShowXError ||
                                                freeformSeries.m_errorBarSettings.m_bShowYError;
                                        }
                                        // Error bars are drawn before the line and the points, so
                                        // those appear above them. The stencil is cleared
                                        // afterwards so the line step starts from a fresh stencil.
                                        if (flagShowErrorBars && pointLineSeriesBase.m_iPointCount > 0)
                                        {
                                            List<SceneRenderPointFiguresData> pointFiguresData = CreateErrorBarPrimitives(pointLineSeriesBase, minimum, maximum, 0, minimum, 0);
                                            if (flagOptimalRendering)
                                            {
                                                m_rdGDI.SetClipRect(rdTemp);
                                            }
                                            if (clipPointFigures != null)
                                            {
                                                m_rdGDI.ClearStencil();
                                                m_rdGDI.AddDrawDataToStencil(notSpecifiedPointFiguresData);
                                                m_rdGDI.ExcludeDrawDataFromStencil(clipPointFigures);
                                                m_rdGDI.ApplyStencil();
                                            }
                                            if (!flagOptimalRendering)
                                            {
                                                m_rdGDI.SetClipRect(rdTemp);
                                            }
                                            m_rdGDI.DrawWithDrawData(pointFiguresData);
                                            if (clipPointFigures != null)
                                            {
                                                m_rdGDI.ClearStencil();
                                            }
                                        }
                                        #endregion

                                        if (pointLineSeriesBase.m_bLineVisible && pointLineSeriesBase.m_iPointCount > 0)
                                        {
                                            // Holds whether scale breaks are in range for this
                                            // pass. When it is false, the saved line-start state
                                            // is put back after each drawn polyline. When it is
                                            // true, the state stays as this render left it.
                                            bool m_bAxisIsVertical = axisX.HasScaleBreaksInRange(renderPass);
                                            // rbnuo and rbneh, plus rbnhv for freeform series, are
                                            // saved. They are then set to minimum, -1 and 0, so
                                            // that GetLineCoordinates builds the line from the
                                            // start of the range.
                                            double dLineStartXSave = pointLineSeriesBase.rbnuo;
                                            int iLineStartPointsIndexSave = pointLineSeriesBase.rbneh;
                                            int savedStickValue = 0;
                                            if (freeformSeries != null)
                                            {
                                                savedStickValue = freeformSeries.rbnhv;
                                                freeformSeries.rbnhv = 0;
                                            }

                                            pointLineSeriesBase.rbneh = -1;
                                            pointLineSeriesBase.rbnuo = minimum;
                                            pointLineSeriesBase.IsDataBreakingEnabled();
                                            // Passed as 1 only on the primary pass when rbnug is
                                            // empty, and as 0 otherwise.
                                            int m_iSplitPointsTemp = 0;
                                            if (renderPass == 0)
                                            {
                                                if (pointLineSeriesBase.rbnug.Count == 0)
                                                {
                                                    m_iSplitPointsTemp = 1;
                                                }
                                            }

                                            List<int[]> m_pointFiguresList = null;

                                            List<PointFloat[]> pointsData = pointLineSeriesBase.GetLineCoordinates(minimum, maximum,
                                                this.rbixd, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 
                                                renderPass, xOffset, 
                                                m_iSplitPointsTemp, 0, false,
                                                out m_pointFiguresList, true);

                                            // With no coordinates, the loop moves to the next
                                            // series. This series then gets no point shapes, event
                                            // markers, stencil disable or VisibleXMin update.
                                            if (pointsData == null)
                                            {
                                                continue;
                                            }
                                            if (flagOptimalRendering)
                                            {
                                                m_rdGDI.SetClipRect(rdTemp);
                                            }
                                            if (clipPointFigures != null)
                                            {
                                                m_rdGDI.ClearStencil();
                                                m_rdGDI.AddDrawDataToStencil(notSpecifiedPointFiguresData);
                                                m_rdGDI.ExcludeDrawDataFromStencil(clipPointFigures);
                                                m_rdGDI.ApplyStencil();
                                            }
                                            if (!flagOptimalRendering)
                                            {
                                                m_rdGDI.SetClipRect(rdTemp);
                                            }
                                            // Each returned point list is drawn as its own
                                            // polyline. Lists with fewer than two points cannot
                                            // form a line and are skipped.
                                            for (int i1 = 0; i1 < pointsData.Count; i1++)
                                            {
                                                PointFloat[] aPoints = pointsData[i1];
                                                if (aPoints != null && aPoints.Length >= 2)
                                                {
                                                    float m_flLineWidthCurrent = (float)pointLineSeriesBase.m_lineStyle.m_dWidth;
                                                    // With GDI line compression off during a GDI render,
                                                    // the width shrinks for dense data. The smaller of
                                                    // the two extents is divided by half the point
                                                    // count, capped at the style width and floored at
                                                    // 0.05. For extents 400 and 300 with 1200 points:
                                                    // 300/600 = 0.5, and with a style width of 2 the
                                                    // result stays 0.5. With 20000 points the result
                                                    // would be 0.03, which becomes 0.05.
                                                    if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null &&
                                                        m_renderOptions.m_renderOptionsViewXY.m_bGDILineSeriesCompression == false &&
                                                        m_bTriggerGDIRender && aPoints.Length != 0)
                                                    {
                                                        float flMin = (float)(pointLineSeriesBase.rbnuc - pointLineSeriesBase.rbnub);
                                                        if (((float)(pointLineSeriesBase.rbnue - pointLineSeriesBase.rbnud)) < flMin)
                                                        {
                                                            flMin = (float)(pointLineSeriesBase.rbnue - pointLineSeriesBase.rbnud);
                                                        }
                                                        pointLineSeriesBase.m_lineStyle.m_dWidth = (double)(flMin / (((float)aPoints.Length) / 2.0));
                                                        if (m_flLineWidthCurrent < pointLineSeriesBase.m_lineStyle.m_dWidth)
                                                        {
                                                            pointLineSeriesBase.m_lineStyle.m_dWidth = m_flLineWidthCurrent;
                                                        }
                                                        if (pointLineSeriesBase.m_lineStyle.m_dWidth < 0.05)
                                                        {
                                                            pointLineSeriesBase.m_lineStyle.m_dWidth = 0.05;
                                                        }
                                                    }
                                                    // The line is drawn and its draw data disposed. The
                                                    // style width is put back to its original value
                                                    // afterwards, so the scaling above does not build up
                                                    // across frames.
                                                    SceneRenderPointFiguresData finalPointFiguresData = m_rdGDI.MakeLineDrawData(aPoints.ToRenderingType(), false, pointLineSeriesBase.m_lineStyle, true);
                                                    if (finalPointFiguresData != null)
                                                    {
                                                        m_rdGDI.DrawWithDrawData(finalPointFiguresData, true);
                                                        pointLineSeriesBase.m_lineStyle.m_dWidth = m_flLineWidthCurrent;
                                                        finalPointFiguresData.Dispose();
                                                    }
                                                    if (!m_bAxisIsVertical)
                                                    {
                                                        pointLineSeriesBase.rbnuo = dLineStartXSave;
                                                        pointLineSeriesBase.rbneh = iLineStartPointsIndexSave;
                                                        if (freeformSeries != null)
                                                        {
                                                            freeformSeries.rbnhv = savedStickValue;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The stencil is turned off after the line step. The point
                                        // step builds its own stencil if it needs one.
                                        m_rdGDI.DisableStencil();

                                        if (pointLineSeriesBase.m_bPointsVisible && pointLineSeriesBase.m_iPointCount > 0)
                                        {
                                            // rbntv and rbnty are saved and set to minimum and -1,
                                            // so that point coordinates build from the start of
                                            // the range. For freeform series, rbnhx is also
                                            // zeroed.
                                            double dLineStartXSave = pointLineSeriesBase.rbntv;
                                            int iLineStartPointsIndexSave = pointLineSeriesBase.rbnty;
                                            pointLineSeriesBase.rbntv = minimum;
                                            pointLineSeriesBase.rbnty = -1;
                                            if (pointLineSeriesBase is FreeformPointLineSeries)
                                            {
                                                ((FreeformPointLineSeries)pointLineSeriesBase).rbnhx = 0;
                                            }
                                            int[] pointFigures;
                                            // Returns the screen positions of the points and the
                                            // figure indices that group them for the shape draw.
                                            PointFloat[] points = pointLineSeriesBase.GetPointCoordinates(minimum, maximum,
                                                 this.rbixd, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 
                                                 0, minimum, 
                                                 1, (double)pointLineSeriesBase.rbnuq, out pointFigures);
                                            if (flagOptimalRendering)
                                            {
                                                m_rdGDI.SetClipRect(rdTemp);
                                            }
                                            if (clipPointFigures != null)
                                            {
                                                m_rdGDI.ClearStencil();
                                                m_rdGDI.AddDrawDataToStencil(notSpecifiedPointFiguresData);
                                                m_rdGDI.ExcludeDrawDataFromStencil(clipPointFigures);
                                                m_rdGDI.ApplyStencil();
                                            }
                                            if (!flagOptimalRendering)
                                            {
                                                m_rdGDI.SetClipRect(rdTemp);
                                            }
                                            // Series that implement per-point coloring choose
                                            // their own coloring target. All others color the
                                            // point fill.
                                            PointColoringTarget pointColoringTaget = pointLineSeriesBase is IPerPointColoredSeries ? (PointColoringTarget)(pointLineSeriesBase as IPerPointColoredSeries).PointColoringTaget : PointColoringTarget.PointFill;
                                            SceneRenderPointFiguresData finalPointFiguresData = m_rdGDI.MakeShapeListDrawData(points, PointStyleSpec.rbhug(pointLineSeriesBase.m_pointStyle), pointColoringTaget, pointFigures);
                                            m_rdGDI.DrawWithDrawData(finalPointFiguresData, true);
                                            // The saved point-build state is put back once the
                                            // shapes have been drawn.
                                            pointLineSeriesBase.rbnty = iLineStartPointsIndexSave;
                                            pointLineSeriesBase.rbntv = dLineStartXSave;
                                        }

                                        DirectXEngine.rbgkz(clipPointFigures);
                                        // Event markers come after the line and the points. The
                                        // stencil is then cleared and disabled, so the next series
                                        // starts without this series' clip areas.
                                        DrawSeriesEventMarkers(minimum, maximum, pointLineSeriesBase, 0);
                                        m_rdGDI.ClearStencil();
                                        m_rdGDI.DisableStencil();
                                        // Records minimum as the series' visible X start, but only
                                        // for series that reached this point.
                                        pointLineSeriesBase.m_stat.VisibleXMin = minimum;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders the given block series for axisX in two phases. First, per-series parameters are
        /// computed into shared arrays, in parallel or sequentially, and uploaded through
        /// UpdateMultiSeriesDrawData into one buffer. Then each drawable series gets its clip, Y
        /// clamp and line width. In HDR mode each series is drawn at once; otherwise everything is
        /// stored in rbjft and drawn in one batch at the end.
        /// </summary>
        void rbkaq(List<BlockSeriesBase> blockSeries, AxisX axisX, double minimum, double maximum, int renderPass, int sectionIndex)
        {
            // The dkamq fields hold the arguments and the per-series output arrays that rbkom
            // reads for each index when the parallel path is used.
            dkamq sharedState = new dkamq();//Used instead of local variables which are accessed from closure and cause extra heap memory allocation.
            sharedState.rbkma = blockSeries;
            sharedState.rbkoa = minimum;
            sharedState.rbkob = maximum;
            sharedState.rbkmb = renderPass;
            sharedState.rbkoc = sectionIndex;
            sharedState.rbewe = this;

            bool m_bIsInHDRMode = false;
            long m_llAlpha = 0L;
            // rblyo decides whether there is anything to draw. It also reports the HDR mode and
            // alpha. When it returns false, nothing is drawn and the anti-alias state is not
            // touched.
            if (!m_viewXY.rblyo<BlockSeriesBase>(sharedState.rbkoa, sharedState.rbkob, m_rdGDI, sharedState.rbkmb, sharedState.rbkoc, sharedState.rbkma, out m_bIsInHDRMode, out m_llAlpha))
            {
                return;
            }
            RectangleRD RenderArea5;
            // renderPass 0 uses the primary X range and any other value the secondary range. The
            // clip is set back to this rectangle at the end.
            if (sharedState.rbkmb == 0)
            {
                RenderArea5 = axisX.m_rectPrimaryRange;
            }
            else
            {
                RenderArea5 = axisX.m_rectSecondaryRange;
            }
            YAxesLayout yAxesLayout_temp = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout_temp = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Flips the current anti-alias state for the block draw. It is turned off
            // unconditionally at the end.
            m_rdGDI.EnableAntiAlias(!m_rdGDI.AntiAliasActive());
            // Graph width and axis reversal are stored once in the shared state, so the per-series
            // computation reads the same values for every series.
            sharedState.rbkoi = GetGraphWidth();
            sharedState.rbkoj = axisX.m_bReversed;

            //General parameters for individual series
            int m_iNumOfSeries = sharedState.rbkma.Count;
            // rbjft is reused between calls and rebuilt only when it is missing or sized for a
            // different series count. For example, 3 series followed by 4 rebuilds it, while 4
            // again reuses it together with its earlier contents.
            if (rbjft == null || rbjft.VbSpace.GetLength(0) != m_iNumOfSeries)
            {
                rbjft = new BlockSeriesSceneData(m_iNumOfSeries);
            }
            // Every array has one slot per series, indexed by the series' position in blockSeries.
            sharedState.rbewu = new ColorRD[m_iNumOfSeries];//each series has exactly one unique color.
            sharedState.rbkod = new float[m_iNumOfSeries][];
            sharedState.rbkoe = new double[m_iNumOfSeries][,];
            sharedState.rbkof = new float[m_iNumOfSeries][][];
            sharedState.rbkog = new float[m_iNumOfSeries][][,];
            sharedState.rbkoh = new double[m_iNumOfSeries][][,];
            sharedState.rbkol = new BlockSeriesSerieCommonData(m_iNumOfSeries);
            sharedState.rbkok = true;

            #region series params
            // The parallel path hands each index to sharedState.rbkom, using CPool.rbegm as the
            // parallel options. The sequential loop below works inline, one series at a time.
            if (m_viewXY.m_bUseMultithreadingForBlockSeries)
            {
                Parallel.For(0, m_iNumOfSeries, CPool.rbegm, new Action<int>(sharedState.rbkom));
            }
            else
            {
                for (int i2 = 0; i2 < m_iNumOfSeries; i2++)
                {
                    sharedState.rbkma[i2].rbnef = true;
                    // rbnef is set first. rbnsq then fills slot i2 of the shared arrays through
                    // the ref parameters.
                    sharedState.rbkma[i2].rbnsq(sharedState.rbkoa, sharedState.rbkob, sharedState.rbkmb, sharedState.rbkoc, ref sharedState.rbewu, ref sharedState.rbkod, ref sharedState.rbkoe, ref sharedState.rbkof, ref sharedState.rbkog, ref sharedState.rbkoh, sharedState.rbkoi, sharedState.rbkoj, rbjft, true, i2, sharedState.rbkok);
                    //More general parameters (previously booleans with "validity" checks inside functions, but since they are same for whole series, do it once, here -> upper)
                    float m_flSegmentTop, m_flSegmentHeight;
                    // The segment comes from the series' rbkqf. It is stored in rbkol with the
                    // limit mode, rbkqe, rbkqf and the X range, so that later steps need no
                    // per-call checks.
                    sharedState.rbkma[i2].rbkqf.GetGraphSegmentTopAndHeight(out m_flSegmentTop, out m_flSegmentHeight);
                    rbjft.Color[i2] = sharedState.rbkma[i2].m_color;
                    sharedState.rbkol.rblcj[i2] = sharedState.rbkma[i2].m_eLimitYToSegment;
                    sharedState.rbkol.rblcg[i2] = m_flSegmentHeight;
                    sharedState.rbkol.rblcf[i2] = m_flSegmentTop;
                    sharedState.rbkol.rbipw[i2] = sharedState.rbkma[i2].rbkqe;
                    sharedState.rbkol.rbipx[i2] = sharedState.rbkma[i2].rbkqf;
                    sharedState.rbkol.rblch[i2] = sharedState.rbkoa;
                    sharedState.rbkol.rblci[i2] = sharedState.rbkob;
                }
            }

            bool flagOptimalRendering = rbjfw.m_destination != RenderQuality.Normal;

            // Starts as null. UpdateMultiSeriesDrawData fills it from the collected arrays, and it
            // serves every later draw call in this method.
            DirectXEngine m_blockSeriesDataBuffer = null;
            m_rdGDI.UpdateMultiSeriesDrawData(ref m_blockSeriesDataBuffer, sharedState.rbkoe, sharedState.rbkof, sharedState.rbkoh, rbjft, sharedState.rbkol);
            #endregion

            // Counts every series the loop visits, skipped ones included, so the index follows the
            // iteration order.
            int iSeriesIndex = -1;
            // With z-index on, the series are iterated sorted by m_iZIndex into a list. Otherwise
            // they are iterated in list order.
            foreach (BlockSeriesBase currSerie in m_viewXY.m_bApplyZIndex ? ( from series in sharedState.rbkma let zindex = series.m_iZIndex orderby zindex select series ).ToList() : sharedState.rbkma)
            {
                iSeriesIndex++;
                if (currSerie.m_bVisible && currSerie.m_iAssignXAxisIndex >= 0 && currSerie.m_iAssignYAxisIndex >= 0)
                {
                    // Goes on only when rbncy is at least 1 or rbjxe reports true for the range.
                    // The drawing step below additionally needs rbncy above 1.
                    if ( currSerie.rbncy >= 1 || currSerie.rbjxe( sharedState.rbkoa, sharedState.rbkob ))
                    {
                        AxisY seriesAxisY = currSerie.m_axisY;
                        if (seriesAxisY != null && currSerie.m_axisX != null)
                        {
                            //We assume that SerieYAxis belongs to the series we are rendering.
                            RenderAreaRect rrectInitial = axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
                            // Number of visible sections on page 0, used to check
                            // m_iVisibleRangeIndex0 before the section rectangle is applied.
                            int sectionCount = axisX.m_segments.ListVisibleRangePage0.Count;

                            RectangleRD TempRect1 = RenderArea5;
                            if (1 < currSerie.rbncy)// render to each particular section (if in sectioned x scroll mode)
                            {
                                float flSegmentTopTemp, flSegmentHeightTemp;
                                seriesAxisY.GetGraphSegmentTopAndHeight(out flSegmentTopTemp, out flSegmentHeightTemp);

                                // In Clip mode with a Stacked or Segmented layout, the clip is the
                                // Y axis segment. Its horizontal extent comes from rblup, or from
                                // the section rectangle when the view border is drawn behind the
                                // series. The result is then cut to the pass area.
                                if (currSerie.m_eLimitYToSegment == LimitYToSegment.Clip)
                                {
                                    if (yAxesLayout_temp == YAxesLayout.Stacked || yAxesLayout_temp == YAxesLayout.Segmented)
                                    {
                                        RectangleRD rdSegment = default(RectangleRD);
                                        if (!m_viewXY.Border.m_RenderBehindSeries)
                                        {
                                            rdSegment = new RectangleRD(m_viewXY.rblup.Left, flSegmentTopTemp, m_viewXY.rblup.Width, flSegmentHeightTemp);//render segment before rendering axis
                                        }
                                        else
                                        {
                                            rdSegment = new RectangleRD(rrectInitial.rbkzt.X, flSegmentTopTemp, rrectInitial.rbkzt.Width, flSegmentHeightTemp);//if border is behind series, slices has to be visible too
                                        }
                                        rdSegment.Intersect(RenderArea5);
                                        TempRect1 = rdSegment;
                                    }
                                }
                                // On the primary pass with a valid section index, the clip is
                                // further cut to the section rectangle rbkzt.
                                if (sharedState.rbkmb == 0 && 0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < sectionCount)
                                {
                                    RectangleRD rgClip = rrectInitial.rbkzt;
                                    rgClip.Intersect(TempRect1);
                                    TempRect1 = rgClip;
                                }

                                // A series whose clip has no width is skipped. Its slots in rbjft
                                // keep whatever values they held before.
                                if (TempRect1.Width > 0)
                                {
                                    // In HDR mode the clip is set before or after the stencil,
                                    // depending on flagOptimalRendering. Outside HDR mode no clip
                                    // is set here; the rectangle is stored in rbjft instead.
                                    if (m_bIsInHDRMode && flagOptimalRendering)
                                    {
                                        m_rdGDI.SetClipRect(TempRect1);
                                    }

                                    object obTemp;
                                    SceneRenderPointFiguresData clipPointFigures = null;
                                    if (currSerie.m_aClipAreas != null)
                                    {
                                        clipPointFigures = rbkbj(currSerie, sharedState.rbkoa, sharedState.rbkob, flSegmentTopTemp,
                                            flSegmentHeightTemp);
                                        // In HDR mode the stencil is cleared to rbjad, rbjfz is
                                        // drawn into it, the clip figures are removed and the
                                        // stencil is applied. The figures are then passed by
                                        // reference to DirectXEngine.rbiae.
                                        if (m_bIsInHDRMode)
                                        {
                                            m_rdGDI.ClearStencil(rbjad);

                                            m_rdGDI.DrawDataAsStencil(rbjfz);
                                            m_rdGDI.ExcludeDrawDataFromStencil(clipPointFigures);
                                            m_rdGDI.ApplyStencil();
                                            obTemp = clipPointFigures;
                                            DirectXEngine.rbiae(ref obTemp);
                                        }
                                    }
                                    if (m_bIsInHDRMode && !flagOptimalRendering)
                                    {
                                        m_rdGDI.SetClipRect(TempRect1);
                                    }

                                    // By default the Y range has no bound. ClampToSegment bounds
                                    // it to the series' Y axis minimum and maximum.
                                    double d3temp = double.MinValue;
                                    double d4temp = double.MaxValue;
                                    if (currSerie.m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
                                    {
                                        d3temp = currSerie.m_axisY.m_dMinimum;
                                        d4temp = currSerie.m_axisY.m_dMaximum;
                                    }
                                    rbjft.YAxisMinMax[iSeriesIndex, 0] = d3temp;
                                    rbjft.YAxisMinMax[iSeriesIndex, 1] = d4temp;
                                    float flLineWidthTemp = (float)currSerie.m_dLineWidth;
                                    // A highlighted series is drawn 2 units wider. For example, a
                                    // width of 1.5 becomes 3.5.
                                    if (currSerie.IsHighlighted())
                                    {
                                        flLineWidthTemp += 2;
                                    }
                                    rbjft.LineWidth[iSeriesIndex] = flLineWidthTemp;
                                    // HDR mode draws this series' slot at once. Otherwise its clip
                                    // rectangle, clip figures, fill and stencil clear color go
                                    // into rbjft for the batched draw after the loop.
                                    if (m_bIsInHDRMode)
                                    {
                                        m_rdGDI.RenderMultiSeriesDrawData(m_blockSeriesDataBuffer, rbjft, flagOptimalRendering, iSeriesIndex);
                                    }
                                    else
                                    {
                                        rbjft.ClipRects[iSeriesIndex] = TempRect1;
                                        rbjft.ClipAreas[iSeriesIndex] = clipPointFigures;
                                        rbjft.Fill = rbjem;
                                        rbjft.StencilClearColor = rbjad;
                                    }

                                    //Restore clipping
                                    if (currSerie.m_aClipAreas != null)
                                    {
                                        // The stencil is turned off whenever the series has clip
                                        // areas, so the next series does not inherit them.
                                        m_rdGDI.DisableStencil();
                                    }

                                    // Event markers are drawn per series only in HDR mode. The
                                    // batched path draws none here.
                                    if (m_bIsInHDRMode)
                                    {
                                        DrawSeriesEventMarkers(sharedState.rbkoa, sharedState.rbkob, currSerie, sharedState.rbkmb);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Outside HDR mode every series is drawn in one call. The index -1 is passed instead
            // of a single slot.
            if (!m_bIsInHDRMode)
            {
                m_rdGDI.RenderMultiSeriesDrawData(m_blockSeriesDataBuffer, rbjft, flagOptimalRendering, -1);
            }
            // Sets the clip back to the pass area, since the HDR path may have left a per-series
            // rectangle in force.
            m_rdGDI.SetClipRect(RenderArea5);

            // Anti-aliasing is turned off and the render state is reset with counter-clockwise
            // culling, so later drawing does not inherit the block series settings.
            m_rdGDI.EnableAntiAlias(false);
            m_rdGDI.SetRenderState(RenderDefaults.rbglp, Cull.CounterClockwise);
        }

        #endregion
	}
}
