/*
 * Draws the event markers of an XY view, both chart-level markers (bound to an X axis or placed
 * freely) and markers attached to series, and then the view's legend boxes.
 * CheckEventMarkerPositions and DrawSeriesEventMarkers each work out a pixel position for every
 * marker and pick a scissor rectangle from the marker's clipping flags. They then pass the marker
 * to AddShapeEventMarker, which draws the shape, records its hit rectangle and queues its label
 * text into a list chosen by the caller. After all shapes are drawn, each text list is drawn in
 * one batch under the scissor its shapes used, and its entries are disposed. The renderer's
 * scissor is state shared by every path, so each path saves it first and sets it back after
 * changing it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region EVENT_MARKERS

        /// <summary>
        /// Set the position of the event markers.
        /// </summary>
        /// <param name="axisX">Horizontal axis</param>
        /// <param name="scrollMin">Axis minimum</param>
        /// <param name="scrollMax">Axis maximum</param>
        /// <param name="iSegmentIndex"></param>
        /// <param name="supersampleScissor"></param>
        private void CheckEventMarkerPositions(AxisX axisX, double scrollMin, double scrollMax, int iSegmentIndex, ScissorRegion supersampleScissor = null)
        {
            // With no chart markers the method returns before touching the scissor, and no
            // marker's m_iUserX/m_iUserY is updated.
            if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1) return;
            float x3;
            float y;
            // Local copy of the axis scroll position, read only by the sweeping visibility test
            // further down.
            double m_dScrollPos = axisX.m_dScrollPos;
            // Labels are queued here rather than drawn at once, so all text is drawn after all
            // shapes. There is one list per scissor mode: listTextPos for no clipping (empty
            // scissor), listTextPosScissored for the chart-area scissor, and listTextPosNone for
            // the scissor saved on entry.
            List<ChartTools.CharacterRangePos> listTextPos = new List<ChartTools.CharacterRangePos>();
            List<ChartTools.CharacterRangePos> listTextPosScissored = new List<ChartTools.CharacterRangePos>();
            List<ChartTools.CharacterRangePos> listTextPosNone = new List<ChartTools.CharacterRangePos>(9);

            // Saved so that every branch below can put the caller's scissor back after changing
            // it.
            RectangleRD rcSaveScissor = m_rd.GetScissor();
            RectangleRD rcChartPlusScissor = RectangleRD.FromRectangle(m_viewXY.m_rcChartArea, rcSaveScissor);
            // Continue processing all event markers.
            if (m_viewXY.m_listChartEventMarkers != null)
            {
                foreach (ChartEventMarker em in m_viewXY.m_listChartEventMarkers)
                {
                    // A marker that is bound to the X axis but has no axis yet is linked to the
                    // view first, so the axis test on the next lines sees its real axis.
                    if (null == em.AxisX && em.m_bBindToXAxis) em.SetLink(m_viewXY); // For inheriting objects.
                    if (!em.m_bVisible) continue;
                    if (em.m_bBindToXAxis)
                    {
                        // Markers bound to an X axis other than axisX are skipped, so each call
                        // handles only the markers of the axis it was given. Markers whose value
                        // fails AxisX.IsValueInAxisX under their clip flag are skipped as well.
                        if (em.AxisX != axisX || !AxisX.IsValueInAxisX(axisX, 0, em.m_dXValue, em.m_bClipInsideXRange)) continue;
                        x3 = axisX.GetXPosition(em.m_dXValue, scrollMin, scrollMax);
                    }
                    else
                    {
                        // Free markers start at x = 0; their real x comes from the
                        // block-interaction branch and the offset added below.
                        x3 = 0;
                    }
                    // Y
                    switch (em.m_enumVertPosition)
                    {
                        // Vertical anchor in pixels. Top is 0, GraphTop is the top margin,
                        // GraphBottom is mturb minus the bottom margin, and Bottom is mturb.
                        case ChartEventMarkerVerticalPosition.Top:
                            y = 0;
                            break;
                        case ChartEventMarkerVerticalPosition.GraphTop:
                            y = m_viewXY.m_iMarginTop;
                            break;
                        case ChartEventMarkerVerticalPosition.GraphCenter:
                            // Midpoint between the top margin and mturb minus the bottom margin.
                            // For example, mturb = 400, top margin 30 and bottom margin 50 give
                            // (400 - 50 + 30) / 2 = 190, halfway between 30 and 350.
                            y = (float)mturb - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop;
                            y /= 2;
                            break;
                        case ChartEventMarkerVerticalPosition.GraphBottom:
                            y = (float)mturb - m_viewXY.m_iMarginBottom;
                            break;
                        case ChartEventMarkerVerticalPosition.Bottom:
                            y = (float)mturb;
                            break;
                        default:
                            // Any other enum value falls back to the GraphCenter position.
                            y = (float)mturb - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop;
                            y /= 2;
                            break;
                    }
                    // With m_bBlockInteraction set, the anchor computed above is replaced by the
                    // marker's stored position. The offset is subtracted here and added back after
                    // the branch, so it cancels out. An axis-bound marker lands on the pixel of
                    // its stored m_ptPosition X value. A free marker lands at its original
                    // position plus width (or height) plus its X/Y offset.
                    if (em.m_bBlockInteraction)
                    {
                        if (em.m_bBindToXAxis)
                        {
                            x3 = axisX.GetXPosition(em.m_ptPosition.m_X, false, null) - em.m_offset.m_iX;
                        }
                        else
                        {
                            x3 = em.m_iXOriginal + em.m_iWidth - em.m_offset.m_iX + em.m_iXOffset;
                        }
                        y = em.m_iYOriginal + em.m_iHeight - em.m_offset.m_iY + em.m_iYOffset;                        
                    }
                    else
                    {
                        // Calculate pointXY at the pixel position.
                        double scrollMin2;
                        // Otherwise the computed pixel is turned back into data values and stored
                        // in m_ptPosition, which the block-interaction branch reads on a later
                        // pass. Despite their names, scrollMin2 and scrollMax2 hold the X and Y
                        // data values.
                        double scrollMax2;
                        // Falls back to the view's first X or Y axis when no axis was passed or
                        // the marker has no Y axis of its own.
                        AxisX axX = axisX ?? (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null);
                        AxisY axY = em.AxisY ?? (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null);
                        axX.GetPositionScaled((int) x3 + em.m_iXOffset, out scrollMin2, em.m_bClipInsideGraph);
                        axY.GetPositionScaled(y, out scrollMax2);
                        em.m_ptPosition = new PointDouble2D(scrollMin2, scrollMax2);
                    }
                    // The marker offset is applied after the data position has been derived, so
                    // m_ptPosition does not include the offset.
                    x3 += em.m_offset.m_iX;
                    y += em.m_offset.m_iY;
                    // Three clipping modes. Clip-inside-graph draws under the chart-area scissor,
                    // no clipping draws under an empty scissor, and X-range-only clipping keeps
                    // the caller's scissor.
                    if (em.m_bClipInsideGraph)
                    {
                        // Check scroll position.
                        if (axisX.ScrollMode == XAxisScrollMode.Sweeping)
                        {
                            // SweepingGap is a percentage. After the marker's X value, the marker
                            // stays visible while the scroll position is within the axis range
                            // times (1 - gap). For example, a range of 0..10 with a 20 % gap gives
                            // dVal1 = 8, so a marker at 3 is drawn while the scroll position is
                            // between 3 and 11.
                            double dGap = axisX.SweepingGap / 100.0;
                            double dVal1 = (scrollMax - scrollMin) * (1.0 - dGap);
                            double dVal2 = em.m_dXValue;
                            double dVal3 = dVal2 + dVal1;
                            if (m_dScrollPos >= dVal2 && m_dScrollPos <= dVal3)
                            {
                                // The chart-area scissor is set only around the shape drawing and
                                // then set back; its queued text is drawn later under the same
                                // rectangle.
                                m_rd.SetScissor(rcChartPlusScissor);
                                AddShapeEventMarker(x3, y, em, iSegmentIndex, ref listTextPosScissored,
                                                    em.m_bClipInsideXRange || em.m_bClipInsideGraph, false, supersampleScissor);
                                m_rd.SetScissor(rcSaveScissor);
                            }
                        }
                        else
                        {
                            m_rd.SetScissor(rcChartPlusScissor);
                            AddShapeEventMarker(x3, y, em, iSegmentIndex, ref listTextPosScissored,
                                                em.m_bClipInsideXRange || em.m_bClipInsideGraph, false, supersampleScissor);
                            m_rd.SetScissor(rcSaveScissor);
                        }
                    }
                    else if (!em.m_bClipInsideXRange)
                    {
                        // An empty scissor turns clipping off, so the marker can be drawn over the
                        // margins.
                        m_rd.SetScissor(RectangleRD.Empty);
                        AddShapeEventMarker(x3, y, em, iSegmentIndex, ref listTextPos,
                                            em.m_bClipInsideXRange || em.m_bClipInsideGraph, false, supersampleScissor);
                        m_rd.SetScissor(rcSaveScissor);
                    }
                    else
                    {
                        // Only clipping to the X range: the caller's scissor stays in force, so
                        // nothing needs restoring afterwards.
                        m_rd.SetScissor(rcSaveScissor);
                        AddShapeEventMarker(x3, y, em, iSegmentIndex, ref listTextPosNone,
                                            em.m_bClipInsideXRange || em.m_bClipInsideGraph, false, supersampleScissor);
                    }

                    // Exposes the drawn top-left corner. Segment 0 uses m_rcPosition and every
                    // other segment uses m_rcPosition2. AddShapeEventMarker may leave m_rcPosition
                    // unchanged when a supersample scissor does not meet the shape, and then the
                    // previous value is read here.
                    if (iSegmentIndex == 0)
                    {
                        em.m_iUserX = (int)em.m_rcPosition.X;
                        em.m_iUserY = (int)em.m_rcPosition.Y;
                    }
                    else
                    {
                        em.m_iUserX = (int)em.m_rcPosition2.X;
                        em.m_iUserY = (int)em.m_rcPosition2.Y;
                    }
                }
            }
            // Execute all DrawText.
            if (0 < listTextPos.Count)
            {
                m_rd.SetScissor(RectangleRD.Empty);
                m_rd.DrawString(listTextPos, false);
                m_rd.SetScissor(rcSaveScissor);
				foreach(ChartTools.CharacterRangePos c3 in listTextPos) 
                    c3.Dispose();
            }
            if (0 < listTextPosNone.Count)
            {
                // Drawn under the saved scissor, which is already the current one at the end of
                // the shapes loop in every path, so no restore follows.
                m_rd.SetScissor(rcSaveScissor);
                m_rd.DrawString(listTextPosNone, false);
	            foreach(ChartTools.CharacterRangePos c3 in listTextPosNone) 
                    c3.Dispose();
            }
            if (0 < listTextPosScissored.Count)
            {
                m_rd.SetScissor(rcChartPlusScissor);
                m_rd.DrawString(listTextPosScissored, false);
                m_rd.SetScissor(rcSaveScissor);
	            foreach(ChartTools.CharacterRangePos c3 in listTextPosScissored) 
                    c3.Dispose();
            }
        }

        #region SERIES_MARKERS
        /// <summary>
        /// Draws the event markers of one series. The series type selects the marker list and a
        /// data resolver, each marker's positions come from SeriesEventMarker.CalculatePositions,
        /// and the shapes and labels go through AddShapeEventMarker. Problems found while
        /// positioning are reported once at the end.
        /// </summary>
        private void DrawSeriesEventMarkers(double scrollMin, double scrollMax, SeriesBaseXY series, int iSegmentIndex, int iSegsXVisible)
        {
            // Links the series to this view when needed, so the axis-link checks that follow test
            // it against this view.
            if (!series.IsLinkedToViewXY(m_viewXY)) 
                series.SetLink(m_viewXY);
            // A series whose X or Y axis index does not fit the view aborts drawing with a
            // ChartException.
            if (m_viewXY.ViewXY_IsSeriesLinkedToAxisXCheck(series) == false)
                throw new ChartException(
                    this, MessageType.InvalidAxisIndexForSeries,
                    "Execution error", false);
            if (!m_viewXY.ViewXY_IsSeriesLinkedToAxisYCheck(series))
                throw new ChartException(
                    this, MessageType.InvalidAxisIndexForSeries,
                    "Execution error", false);

            // Without both axes there is nothing to position against, so the method returns before
            // any scissor change.
            if (series.AxisY == null || series.AxisX == null) return;
            float iSegTop, iSegAreaHeight;
            // Segment top and height of the series' Y axis, handed to CalculatePositions for
            // vertical placement.
            series.AxisY.GetGraphSegmentTopAndHeight(out iSegTop, out iSegAreaHeight);

            // These flags are set by CalculatePositions across all markers and turn into at most
            // one notification each after the loop.
            bool bInvalidDataForResolver = false;
            bool bSeriesNotTrackable = false;
            List<ChartTools.CharacterRangePos> listTextPos = new List<ChartTools.CharacterRangePos>();
            List<ChartTools.CharacterRangePos> listTextPosClipped = new List<ChartTools.CharacterRangePos>();

            // Starts as an empty list, so series types not matched below draw no markers.
            IList<SeriesEventMarker> list = new List<SeriesEventMarker>();
            HighLowBlockDataResolver blockResolver = null;
            bool bIsLine = false;
            // Point-line series supply their own marker list. Only high-low and progressive
            // single-line kinds get a HighLowBlockDataResolver; for other kinds blockResolver
            // stays null.
            if (series is PointLineSeriesBase)
            {
                PointLineSeriesBase ps = (series as PointLineSeriesBase);
                if (ps.m_listSeriesEventMarkers != null) list = ps.m_listSeriesEventMarkers;
                if (series is HighLowSeriesBase)
                {
                    blockResolver = new HighLowBlockDataResolver((series as HighLowSeriesBase).ProgressiveLimit);
                }
                else if (series is ProgressiveSingleLineSeriesBase)
                {
                    blockResolver = new HighLowBlockDataResolver((series as ProgressiveSingleLineSeriesBase).ProgressiveLimit);
                }
                bIsLine = ps.IsLine;
            }
            else if (series is BlockSeriesBase)
            {
                BlockSeriesBase bs = (series as BlockSeriesBase);
                if (bs.m_listSeriesEventMarkers != null) list = bs.m_listSeriesEventMarkers;
                // For block series, a resolver is created only for the sample-data block, lite
                // line and lite freeform types. Each uses the series' ProgressiveLimit.
                if (series is SampleDataBlockSeries || series is LiteLineSeries)
                {
                    blockResolver = new HighLowBlockDataResolver(bs.ProgressiveLimit);
                }
                else if (series is LiteFreeformLineSeries)
                {
                    blockResolver = new HighLowBlockDataResolver(bs.ProgressiveLimit);
                }
                
                bIsLine = bs.IsLine;
            }
            else if (series is StockSeries)
            {
                // Stock series always get a resolver, and bIsLine stays false for them.
                StockSeries stockSeries = (series as StockSeries);
                if (stockSeries.m_listSeriesEventMarkers != null)
                    list = stockSeries.m_listSeriesEventMarkers;
                blockResolver = new HighLowBlockDataResolver(stockSeries.ProgressiveLimit);
            }

            if (list.Count > 0 )
            {
                // The scissor in force on entry serves as the clip rectangle for clipped markers,
                // and it is also the scissor left set on return.
                RectangleRD rcChart = m_rd.GetScissor();
                int iYSpace = GetSeriesPanelYSpaceToAxisPlot();
                float iGridX1 = mtuyw;
                float iGridYSpace = mturc - mtuyy;
                AxisX axisXLast = null;
                double scrollMinLast = 0, scrollMaxLast = 0, graphAreaWidthLast = 0;
                // CalculateSupersampleData fills the X axis, scroll range and graph-area width
                // that are then passed to CalculatePositions for every marker. It may also adjust
                // iYSpace, iGridX1 and iGridYSpace.
                if (series.AxisX != axisXLast)
                {
                    CalculateSupersampleData(series, scrollMin, scrollMax, iSegmentIndex, ref iYSpace,
                        ref iGridX1, ref iGridYSpace, out axisXLast, ref scrollMinLast, ref scrollMaxLast,
                        out graphAreaWidthLast);
                }
                foreach (SeriesEventMarker marker in list)
                {
                    if (null != marker)
                    {
                        bool bMarkerClipped = false;
                        // The marker is linked to the series on every pass before its positions
                        // are calculated.
                        marker.SetLink(series);
                        float x, yLineEnd, yMarkerCenter;
                        // A false result skips the marker entirely, leaving its user position
                        // unchanged. When bMarkerClipped comes back true, a second shape is drawn
                        // at yLineEnd as well as at yMarkerCenter.
                        if (marker.CalculatePositions(blockResolver, m_viewXY, series, axisXLast, scrollMin, scrollMax, iSegmentIndex, iSegsXVisible,
                                                     iYSpace, iGridX1, iGridYSpace,
                                                     iSegTop, iSegAreaHeight, graphAreaWidthLast, scrollMinLast,
                                                     scrollMaxLast, bIsLine, ref bInvalidDataForResolver,
                                                     ref bSeriesNotTrackable, out bMarkerClipped, out x,
                                                     out yMarkerCenter, out yLineEnd))
                        {
                            // Markers that are not clipped to the graph are drawn under an empty
                            // scissor and queue their text for unclipped drawing. Clipped ones use
                            // rcChart and the clipped list.
                            if (!marker.m_bClipInsideGraph)
                            {
                                m_rd.SetScissor(RectangleRD.Empty);
                                AddShapeEventMarker(x, yMarkerCenter, marker, iSegmentIndex, ref listTextPos, marker.m_bClipInsideGraph, false);
                                if (bMarkerClipped) AddShapeEventMarker(x, yLineEnd, marker, iSegmentIndex, ref listTextPos, marker.m_bClipInsideGraph, false);
                            }
                            else
                            {
                                m_rd.SetScissor(rcChart);
                                AddShapeEventMarker(x, yMarkerCenter, marker, iSegmentIndex, ref listTextPosClipped, marker.m_bClipInsideGraph, false);
                                if (bMarkerClipped) AddShapeEventMarker(x, yLineEnd, marker, iSegmentIndex, ref listTextPosClipped, marker.m_bClipInsideGraph, false);
                            }                            
                            // Same rule as for chart markers: m_rcPosition for segment 0,
                            // m_rcPosition2 for any other segment.
                            if (iSegmentIndex == 0)
                            {
                                marker.m_iUserX = (int)marker.m_rcPosition.X;
                                marker.m_iUserY = (int)marker.m_rcPosition.Y;
                            }
                            else
                            {
                                marker.m_iUserX = (int)marker.m_rcPosition2.X;
                                marker.m_iUserY = (int)marker.m_rcPosition2.Y;
                            }
                        }
                    }
                }
                // Text is drawn after all shapes of the series, under the same scissor as its
                // shapes, then disposed.
                if (0 < listTextPos.Count)
                {
                    m_rd.SetScissor(RectangleRD.Empty);
                    m_rd.DrawString(listTextPos, false);
					foreach(ChartTools.CharacterRangePos c3 in listTextPos)
                        c3.Dispose();
                }
                if (0 < listTextPosClipped.Count)
                {
                    m_rd.SetScissor(rcChart);
                    m_rd.DrawString(listTextPosClipped, false);
					foreach(ChartTools.CharacterRangePos c3 in listTextPosClipped)
                        c3.Dispose();
                }
                // Puts back the scissor this method found on entry.
                m_rd.SetScissor(rcChart);
                if (bInvalidDataForResolver)
                {
                    // At most one notice per call, however many markers hit resolver data
                    // problems.
                    NotifyMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker,
						this, "Execution error", "", false, null);
                }
                if (bSeriesNotTrackable)
                {
                    NotifyMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable,
                            this, "String00233", "", false, null);
                }
            }
        }

        #endregion SERIES_MARKERS

        /// <summary>
        /// Draws one marker shape at pixel (x, y), stores its bounding rectangle for hit testing,
        /// and queues its label into listTextPos. The label's background frame is drawn right away,
        /// but its text is left for the caller to draw. Both chart and series markers pass through
        /// here.
        /// </summary>
        private void AddShapeEventMarker<TSelected>(float x, float y, EventMarkerCommonBase<TSelected> marker, int iSegmentIndex,
                                                    ref List<ChartTools.CharacterRangePos> listTextPos,
                                                    bool clipInsideGraph, bool highlightCloseToPoint, ScissorRegion supersampleScissor = null)
            where TSelected : ChartNode
        {
            // A NaN coordinate skips everything: nothing is drawn, no rectangle is stored and no
            // label is queued.
            if (ChartTools.IsNaN(x) || ChartTools.IsNaN(y)) return;
            ShapeParams shapeParams = marker.m_shapeParams;
            // The outline width is used only to widen the flag offset computed below.
            float fOutlineOffsetExtra = (float)shapeParams.m_dOutlineWidth;
            m_rd.SetAntialiasing(shapeParams.m_bAntialiasing);
            Shape markerShape = shapeParams.ShapeEnum;
            int xHalSizeIncOutlineClip, yHalfSizeIncOutline;
            float fBoundsMargin;
            // The shape is drawn when clipping is off, or when its horizontal extent overlaps
            // [left margin, mturc - right margin]. With width 10 and left margin 50, x = 46 gives
            // 51 ≥ 50 and is drawn, while x = 44 gives 49 and is not. The rectangle and label
            // below are computed either way.
            if (!clipInsideGraph
                || (((x + shapeParams.Width / 2.0) >= m_viewXY.m_iMarginLeft)
                && ((x - shapeParams.Width / 2.0) <= mturc - m_viewXY.m_iMarginRight)))
            {
                if (markerShape == Shape.Bitmap)
                {
                    // The bitmap texture is created when the marker has none yet (negative id) or
                    // when m_rd.GetValidate returns true for the current id. It needs an image,
                    // and the new id is kept on the marker for reuse.
                    if (marker.m_iBitmapTextureId < 0 || m_rd.GetValidate(marker.m_iBitmapTextureId))
                    {
                        if(shapeParams.BitmapImage != null)
                            marker.m_iBitmapTextureId = m_rd.CreateTexture(
                                shapeParams.BitmapImage, shapeParams.m_BitmapIsRelativeToClientArea);
                    }
                }
                // Render shape.

                int x0Sh = MathRoutines.RoundToInt(x);
                // Shapes are placed on whole pixels. The rounded pair is also the key for the
                // texture cache below.
                int y0Sh = MathRoutines.RoundToInt(y);
                // Highlight path: the five shape colours are mixed 50 % with the highlight colour,
                // the shape is built and rendered, and then the original colours are written back
                // to both shapeParams and p. DrawShape is then called again with the original
                // colours.
                if (marker.IsHighlighted())
                {
                    // Highlight mode: mouse-over or blink.
                    ColorRD oldColorFillingOuter = shapeParams.ColorFillingOuter;
                    ColorRD oldColorBkgOuter = shapeParams.ColorBkgOuter;
                    ColorRD oldColorBkgInner = shapeParams.ColorBkgInner;
                    ColorRD oldColorFillingInner = shapeParams.ColorFillingInner;
                    ColorRD oldColorOutline = shapeParams.ColorOutline;

                    ColorRD newColorHighlight = RenderTools.ToColorRD(DefaultColors.HighlightColor);
                    // Blink uses mtuqh instead of the default highlight colour and increments
                    // mtuqz on every highlighted draw.
                    if (marker.m_mouseHighlight == Highlight.Blink)
                    {
                        mtuqz++;
                        newColorHighlight = mtuqh;
                    }

                    shapeParams.ColorFillingOuter = shapeParams.ColorFillingOuter.MixWithOpacity(newColorHighlight, 50);
                    shapeParams.ColorBkgOuter = shapeParams.ColorBkgOuter.MixWithOpacity(newColorHighlight, 50);
                    shapeParams.ColorBkgInner = shapeParams.ColorBkgInner.MixWithOpacity(newColorHighlight, 50);
                    shapeParams.ColorFillingInner = shapeParams.ColorFillingInner.MixWithOpacity(newColorHighlight, 50);
                    shapeParams.ColorOutline = shapeParams.ColorOutline.MixWithOpacity(newColorHighlight, 50);                    
                    var p = RenderTools.CalculateShape(shapeParams, (ShapeRD)markerShape, marker.m_iBitmapTextureId);                    
                    m_rd.DrawShape(ref marker.m_oTextureData, x0Sh, y0Sh, p);
                    // Saved so the cache test in the normal path compares against the last drawn
                    // pixel.
                    marker.m_iPointerHorizPosSaved = x0Sh;
                    marker.m_iPointerVertPosSaved = y0Sh;
                    if (marker is SeriesEventMarker seriesMarker)
                    {
                        // The pointer line is drawn before the shape texture is rendered.
                        DrawSeriesEventMarkerPointerLine(seriesMarker, shapeParams, marker.AxisY, x0Sh);
                    }
                    if (marker.m_oTextureData != null)
                    {
                        if (markerShape == Shape.Bitmap)
                        {
                            // Bitmap shapes use linear min and mag filtering with no mip
                            // filtering.
                            m_rd.SetTextureStates(0, SamplerState.MinFilter, TextureFilter.Linear);
                            m_rd.SetTextureStates(0, SamplerState.MagFilter, TextureFilter.Linear);
                            m_rd.SetTextureStates(0, SamplerState.MipFilter, TextureFilter.None);
                        }
                        m_rd.RenderTextureRD(marker.m_oTextureData);
                    }
                    shapeParams.ColorFillingOuter = oldColorFillingOuter;
                    shapeParams.ColorBkgOuter = oldColorBkgOuter;
                    shapeParams.ColorBkgInner = oldColorBkgInner;
                    shapeParams.ColorFillingInner = oldColorFillingInner;
                    shapeParams.ColorOutline = oldColorOutline;

                    p.ColorFillingOuter = oldColorFillingOuter.ToArgb();
                    p.ColorBkgOuter = oldColorBkgOuter.ToArgb();
                    p.ColorBkgInner = oldColorBkgInner.ToArgb();
                    p.ColorFillingInner = oldColorFillingInner.ToArgb();
                    p.ColorOutline = oldColorOutline.ToArgb();

                    m_rd.DrawShape(ref marker.m_oTextureData, x0Sh, y0Sh, p);
                }
                else
                {
                    // The shape is rebuilt only when there is no texture data, the data is marked
                    // dirty, or the pixel position changed since the last draw. Otherwise the
                    // cached texture is rendered as it is.
                    if (marker.m_oTextureData == null || marker.m_oTextureData.m_bDirtyRedraw
                        || marker.m_iPointerHorizPosSaved != x0Sh || marker.m_iPointerVertPosSaved != y0Sh)
                    {
                        var p = RenderTools.CalculateShape(shapeParams, (ShapeRD)markerShape, marker.m_iBitmapTextureId);
                        // If only size or position differ from the cached parameters and texture
                        // data exists, p is flagged as checked and keeps the previously saved
                        // position. A real change uses the new pixel instead.
                        if(p.EqualsShapeWithoutSizeOrPosition(marker.m_cachedSerParsRD) && marker.m_oTextureData != null)
                        {
                            p.m_bCheckedForUpdates = true;
                            p.m_ptPosition.X = marker.m_iPointerHorizPosSaved;
                            p.m_ptPosition.Y = marker.m_iPointerVertPosSaved;
                        }
                        else
                        {
                            p.m_ptPosition.X = x0Sh;
                            p.m_ptPosition.Y = y0Sh;
                        }
                        m_rd.DrawShape(ref marker.m_oTextureData, x0Sh, y0Sh,  p);
                        marker.m_iPointerHorizPosSaved = x0Sh;
                        marker.m_iPointerVertPosSaved = y0Sh;
                        // The cached parameters store the new pixel position, so the next
                        // comparison starts from where the shape now is.
                        marker.m_cachedSerParsRD = p;
                        marker.m_cachedSerParsRD.m_ptPosition.X = x0Sh;
                        marker.m_cachedSerParsRD.m_ptPosition.Y = y0Sh;
                    }

                    if (marker is SeriesEventMarker seriesMarker)
                    {
                        DrawSeriesEventMarkerPointerLine(seriesMarker, shapeParams, marker.AxisY, x0Sh);
                    }

                    if (marker.m_oTextureData != null)
                    {
                        if (markerShape == Shape.Bitmap)
                        {
                            m_rd.SetTextureStates(0, SamplerState.MinFilter, TextureFilter.Linear);
                            m_rd.SetTextureStates(0, SamplerState.MagFilter, TextureFilter.Linear);
                            m_rd.SetTextureStates(0, SamplerState.MipFilter, TextureFilter.None);
                        }
                        m_rd.RenderTextureRD(marker.m_oTextureData);
                        // Only the bitmap case changed the texture stage, so only it is reset.
                        if (markerShape == Shape.Bitmap)
                        {
                            // Reset texture stage to cancel the effect of SetTextureStates earlier.
                            m_rd.SetTexture(0, -1);
                        }
                    }
                }
            }
            // Calculate clipped shape rectangle for supersample scissoring.
            xHalSizeIncOutlineClip = -(int)(shapeParams.Height / 2.0);
            yHalfSizeIncOutline = (int)(shapeParams.Width / 2.0 + fOutlineOffsetExtra / 2.0);
            fBoundsMargin = (float)shapeParams.m_dBoundsMargin;
            RectangleRD rcShape;
            if (markerShape == Shape.Flag || markerShape == Shape.FlagLightning)
            {
                rcShape = new RectangleRD(
                    (float)(x + yHalfSizeIncOutline - shapeParams.Width / 2.0 - fBoundsMargin),
                    (float)(y + xHalSizeIncOutlineClip - shapeParams.Height / 2.0 - fBoundsMargin),
                    (float)(shapeParams.Width + 2.0 * fBoundsMargin),
                    (float)(shapeParams.Height + 2.0 * fBoundsMargin));
            }
            else
            {
                rcShape = new RectangleRD(
                    (float)(x - shapeParams.Width / 2.0 - fBoundsMargin),
                    (float)(y - shapeParams.Height / 2.0 - fBoundsMargin),
                    (float)(shapeParams.Width + 2.0 * fBoundsMargin),
                    (float)(shapeParams.Height + 2.0 * fBoundsMargin));
            }            
            // Segment 1 always updates m_rcPosition2, and every other segment updates
            // m_rcPosition. For series markers bClipInsideXRange stays true, so with a supersample
            // scissor the rectangle is stored only if it meets that scissor.
            if (iSegmentIndex == 1)
            {
                marker.m_rcPosition2 = rcShape;
            }
            else
            {
                bool bClipInsideXRange = true;
                if (marker is ChartEventMarker chartMarker)
                {
                    bClipInsideXRange = chartMarker.m_bClipInsideXRange;
                }
                if (supersampleScissor != null & bClipInsideXRange)
                {
                    if (rcShape.AreIntersecting(supersampleScissor.m_rect))
                        marker.m_rcPosition = rcShape;
                }
                else
                {
                    marker.m_rcPosition = rcShape;
                }
            }

            // Calculate and/or add marker label.
            if (marker.m_label != null && marker.m_label.m_bVisible)
            {                
                Alignment alignmentVertical = Alignment.Center;
                Alignment alignmentHorizontal = Alignment.Near;
                float xText = x;
                float yText = y;
                float distanceToText = marker.m_label.m_iDistance;
                if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
                {
                    alignmentVertical = Alignment.Far;
                    yText = (int)(y + shapeParams.Height / 2.0 + distanceToText);
                }
                else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center)
                {
                    alignmentVertical = Alignment.Center;
                }
                else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top)
                {
                    alignmentVertical = Alignment.Near;
                    yText = (int)(y - shapeParams.Height / 2.0 - distanceToText);
                }
                if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
                {
                    alignmentHorizontal = Alignment.Near;
                    xText = (int)(x - shapeParams.Width / 2.0 - distanceToText);
                }
                else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
                {
                    alignmentHorizontal = Alignment.Center;
                }
                else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
                {
                    alignmentHorizontal = Alignment.Far;
                    xText = (int)(x + shapeParams.Width / 2.0 + distanceToText);
                }

                //Flag rotation handling
                if (markerShape == Shape.Flag || markerShape == Shape.FlagLightning)
                {
                    xHalSizeIncOutlineClip = -(int)(shapeParams.Height / 2.0);
                    yHalfSizeIncOutline = (int)(shapeParams.Width / 2.0 + fOutlineOffsetExtra / 2.0);
                    yText += xHalSizeIncOutlineClip;
                    xText += yHalfSizeIncOutline;
                }
                ChartTools.CharacterRangePos txtPosRange = new ChartTools.CharacterRangePos(marker, 
                    null, marker.m_label.m_strTitleText, new PointFloat(xText, yText), marker.m_label.m_fontStyle, 
                    marker.m_label.TextColor, (AlignmentRD)alignmentHorizontal, (AlignmentRD)alignmentVertical, marker.m_label.m_dAngle, ref marker.m_label.m_fontBmp);
                // Shadow copies are added to the list before the main text.
                if (marker.m_label.m_shadow != null) listTextPos.AddRange(marker.m_label.m_shadow.GetShadowFromOriginal(txtPosRange));
                listTextPos.Add(txtPosRange);
                // The text size is measured once through mtuvd and cached on the label. A label
                // keeps its old measurement until m_fontBmp is Empty again.
                if (marker.m_label.m_fontBmp == RectangleRD.Empty)
                {
                    marker.m_label.m_fontBmp = mtuvd.Invoke(marker.m_label.m_strTitleText, marker.m_label.m_fontStyle);
                }
                // txtPosRange was built before measuring, so it is given the measured value here.
                txtPosRange.fontBmp = marker.m_label.m_fontBmp;

                PointFloat textCenter = CalculateTextCenter(txtPosRange, mtuvd);
                // The background frame is centred on the computed text centre with the measured
                // text size. It is drawn now, before the deferred text batch, so it ends up under
                // the text.
                RectangleRD rc = new RectangleRD(textCenter.X - marker.m_label.m_fontBmp.Width / 2f, textCenter.Y - marker.m_label.m_fontBmp.Height / 2f, marker.m_label.m_fontBmp.Width, marker.m_label.m_fontBmp.Height);
                DrawFilledFrameRect(rc, new PointFloat(0.5f, 0.5f),
                                    marker.m_label.m_fill, false, RectangleRD.Empty, marker.m_label.m_dAngle,
                                    marker.m_label.m_border.m_style, (float)marker.m_label.m_border.m_dWidth,
                                    marker.m_label.m_border.Color, marker.m_label.m_border.EndColor, highlightCloseToPoint);
                // Stored as whole pixels for label hit testing, then UpdateHighlight is called
                // with the new boundary.
                marker.m_label.m_rcTextBoundary.X = (int)rc.X;
                marker.m_label.m_rcTextBoundary.Y = (int)rc.Y;
                marker.m_label.m_rcTextBoundary.Width = (int)rc.Width;
                marker.m_label.m_rcTextBoundary.Height = (int)rc.Height;
                marker.m_label.UpdateHighlight();
            }
        }

        /// <summary>
        /// Draws the vertical pointer line of a series marker at pixel x and records its position
        /// in m_iPointerLinePos.
        /// </summary>
        private void DrawSeriesEventMarkerPointerLine(SeriesEventMarker marker, ShapeParams shapeParams, AxisY axisY, int x)
        {
            // -1000 marks "no pointer line" whenever the Y axis is missing or the line is hidden.
            marker.m_iPointerLinePos = -1000;
            if (axisY != null && marker.IsPointerLineVisible())
            {
                marker.m_iPointerLinePos = x;
                float fTop, fHeight;
                int[] colors;
                PointFloat[] points = CalculatePointerLine(shapeParams, axisY, x, out fTop, out fHeight, out colors);
                // A single colour uses the uniform-colour DrawLines overload; otherwise the
                // colours array is passed as per-vertex colours.
                if (colors != null && colors.Length == 1)
                {
                    m_rd.DrawLines(PrimitiveTypeRD.LineList, ref marker.m_oPointerLineData, points, true, 1f, LinePatternRD.Solid, 1,
                                   AntialiasingRD.None, colors[0], BlendModeRD.Normal, false, false, true);
                }
                else
                {
                    m_rd.DrawLines(PrimitiveTypeRD.LineList, ref marker.m_oPointerLineData, points, true, 1f, LinePatternRD.Solid, 1,
                                   AntialiasingRD.None, 0, BlendModeRD.Normal, false, false, colors, true);
                }
                RectangleRD rcSaveScissor = m_rd.GetScissor();
                // Clip rectangle for the line. Horizontally it spans from mtuyw + 1 for
                // GetSeriesPanelYSpaceToAxisPlot pixels, and vertically it covers fTop to fTop +
                // fHeight from CalculatePointerLine.
                RectangleRD rcLineScissor = new RectangleRD((float)(mtuyw + 1), fTop, (float)GetSeriesPanelYSpaceToAxisPlot(), fHeight);
                if (marker.AxisX != null && marker.AxisX.m_scissorRegion != null)
                {
                    // When the marker's X axis has its own scissor region, that region's
                    // horizontal span replaces the default one.
                    rcLineScissor.X = marker.AxisX.m_scissorRegion.m_rect.Left;
                    rcLineScissor.Width = marker.AxisX.m_scissorRegion.m_rect.Width;
                }
                m_rd.SetScissor(rcLineScissor);
                m_rd.RenderTextureRD(marker.m_oPointerLineData);
                m_rd.SetScissor(rcSaveScissor);
            }
        }
        #endregion EVENT_MARKERS
       
        /// <summary>
        /// Draws every legend box of the XY view, but only when at least one of them is visible.
        /// The chart area is put back afterwards if legend drawing changed it.
        /// </summary>
        internal void DrawLegendBoxXYes()
        {
            if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1) return;
            // Set when any legend box is visible. With none visible, the method returns before
            // changing antialiasing or the scissor.
            bool a = false;;
			if(m_viewXY.m_listLegendBoxes != null)
      {
		  foreach(LegendBoxXY b in m_viewXY.m_listLegendBoxes) {
			  if(b.m_bVisible) {
			  a=true; break;
			}
          }
			}
            if (!a) return;
            // The chart area is saved because drawing the legend boxes can change m_rcChartArea.
            RectangleRD rcSavedChartRect = m_viewXY.m_rcChartArea;
            m_rd.SetAntialiasing(false);
            // Get maximum width and height of the legend boxes.
            CalcLegendBoxMaxWidthAndHeight();
            // DrawLegendBoxXY is called for every index, after the shared maximum size has been
            // computed once.
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                DrawLegendBoxXY(i);
            }
            // If the chart area was changed, the saved rectangle is restored and sent to the
            // renderer again through SetChartArea.
            if (rcSavedChartRect != m_viewXY.m_rcChartArea)
            {
                m_viewXY.m_rcChartArea = rcSavedChartRect;
                m_rd.SetChartArea(m_viewXY.m_rcChartArea, 0.0, ColorRD.White, ColorRD.White, ref mtuyl);
            }

            // Remove fixed scissoring.
            m_rd.SetScissor(RectangleRD.Empty);
        }
  }
}
