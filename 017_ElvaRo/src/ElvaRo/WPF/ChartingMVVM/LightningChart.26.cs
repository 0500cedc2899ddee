/*
 * Builds and submits the draw calls for several kinds of XY chart content: stacked event markers
 * on an X axis, stock series drawn as candlesticks or bars, point-line series with error bars,
 * lines and point markers, and block series sent as one batch. The stock, line and block methods
 * choose a base clip rectangle from the X axis assignment index (mudcp for index 0, mudcq
 * otherwise). They may narrow it to the Y axis segment band and to the current X axis stack, then
 * drive mtuzw in a fixed order: build a segment (mttdo), set the clip (mttdv), optionally combine
 * clip areas (mttdh/mttdf/mttdj/mttdi), draw (mttde) and reset. Scroll-state fields on a series
 * are overwritten with the current range start while its geometry is computed, then put back, so
 * one stack's draw does not shift another's. Each draw path ends by calling mtvuq and resetting
 * the clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using System.Collections;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl
    {
        #region Stack Marker DrawData
        /// <summary>
        /// Prepares draw data for EventMarker on XAxis, being Stacked marker.
        /// </summary>
        /// <param name="ma"></param>
        /// <param name="axisX"></param>
        /// <param name="axisY"></param>
        /// <param name="stackIndex"></param>
        private void mtvul(ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker ma, jjkuw axisX, AxisY axisY, int stackIndex)
        {
            // The marker gets -1000 before any check, so every early return below leaves that
            // value on it rather than the index from an earlier pass.
            ma.mucdp = -1000;
            // Invalid axis for drawing?
            if (axisY == null)
                return;
            //markers are hidden
            if (!ma.mucdr())
                return;

            // The real stack index is stored only after the axis and visibility checks pass.
            ma.mucdp = stackIndex;
            float markerTop;
            float markerHeight;
            int[] ids;
            // Besides the screen points, mtvjl returns the vertical band (top and height) used for
            // the clip below, and the id of each point.
            PointFloat[] points = mtvjl(axisX, axisY, stackIndex, out markerTop, out markerHeight, out ids);
            // With no ids there is nothing to draw, so the marker is put back to -1000 and nothing
            // reaches mtuzw.
            if (ids == null || ids.Length == 0)
            {
                ma.mucdp = -1000;
                return;
            }
            jjkqy segment = null;
            
            // A single id uses the overload that returns the segment. Several ids pass the whole
            // array and get the segment back by ref, with ids[0] as the first id. For example, ids
            // {7} takes the first branch, while ids {3, 4, 5} takes the second with 3 as the first
            // id.
            if (ids != null && ids.Length == 1)
            {
                segment = mtuzw.mttdo(points, true, 1, jjkmw.mtsiy, 1, jjkmx.mtrbe, ids[0], jjkna.mtskj, false, false);
            }
            else
            {
                mtuzw.mttdo(points, true, 1, jjkmw.mtsiy, 1, jjkmx.mtrbe, ids[0], jjkna.mtskj, false, false,
                    ids, ref segment);
            }


            // The current clip is saved so it can be restored after the marker draw; otherwise
            // later draws would stay clipped to the marker's band.
            RectangleRD clipOld = mtuzw.mttdu();
            // By default the clip starts one pixel right of mtuyw, takes its width from mtvnn()
            // and covers the marker band from markerTop down by markerHeight.
            RectangleRD clip = new RectangleRD(mtuyw + 1, markerTop, mtvnn(), markerHeight);
            // When the marker's mtwmv has a mudcy, the clip's horizontal extent is replaced with
            // that object's mtwyo left and width, and the vertical band is kept.
            if (ma.mtwmv != null && ma.mtwmv.mudcy != null)
            {
                clip.X = ma.mtwmv.mudcy.mtwyo.Left;
                clip.Width = ma.mtwmv.mudcy.mtwyo.Width;
            }

            // The order of set clip, draw, then restore the old clip keeps the marker clip from
            // leaking into the next draw call.
            mtuzw.mttdv(clip);
            mtuzw.mttde(segment, true);
            mtuzw.mttdv(clipOld);
            segment.Dispose();
        }
        #endregion Stack Marker DrawData


        #region StockSeries Draw (1x 0 and 1x 1)
        /// <summary>
        /// Prepares draw data used in draw call.
        /// </summary>
        /// <param name="axisX"></param>
        /// <param name="scrollRangeStart"></param>
        /// <param name="scrollRangeEnd"></param>
        /// <param name="stackIndex"></param>
        /// <param name="graphForceToValueStart"></param>
        /// <param name="wheelScrollX"></param>
        /// <param name="isInFront"></param>
        private void mtvum(AxisX axisX, double scrollRangeStart, double scrollRangeEnd, int stackIndex, double graphForceToValueStart, int wheelScrollX, bool isInFront)
        {
            // Chart not yet properly initialized?
            if (mtuzw == null)
                return;

            // With no stock series in the view, the method returns before any clip segment is
            // built.
            int stockSeriesCount = this.m_viewXY.m_listStockStickSeries.Count;
            if (stockSeriesCount < 1)
                return;

            // Choose axis clipping rectangle
            RectangleRD rectAxisXClip;
            // Stack index 0 clips to the axis' mudcp rectangle; any other index uses mudcq.
            if (stackIndex == 0)
                rectAxisXClip = axisX.mudcp;
            else
                rectAxisXClip = axisX.mudcq;

            // mudds is evaluated once for this stack index and later decides whether the extra X
            // stack clip is applied.
            bool rightAxis = axisX.mudds(stackIndex);

            // The axis clip rectangle is turned into a clip segment. It serves as the base that a
            // series' own clip areas are combined with.
            jjkqy segmentClip = mtuzw.mttdq(rectAxisXClip, 0, ColorRD.White, ColorRD.White, 0);

            // Without an axis layout object, the layout is treated as Layered.
            YAxesLayout layout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
                layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            // This flag sets the order of clipping. When true, the rectangle clip is set before
            // the clip areas are combined; when false, it is set after.
            bool clipCalculatedToSegment = (mtuzv.mttbd != jjkrr.mttnl);

            // Apply Z-index
            IList<StockSeries> seriesByZ = new List<StockSeries>(stockSeriesCount);
            // With Z-index enabled, the series are sorted ascending by mtwfg, and OrderBy keeps
            // list order for equal keys. In both branches a series is kept only when its
            // m_bBehindLineSeries equals isInFront, so each call draws one of the two groups.
            if (this.m_viewXY.m_bApplyZIndex)
                foreach (var si in this.m_viewXY.m_listStockStickSeries.OrderBy(x => x.mtwfg))
                {
                    if (isInFront == si.m_bBehindLineSeries)
                        seriesByZ.Add(si);
                }
            else
                foreach (var si in this.m_viewXY.m_listStockStickSeries)
                {
                    if (isInFront == si.m_bBehindLineSeries)
                        seriesByZ.Add(si);
                }


            // A series is skipped when it is hidden, is assigned to a different X axis, has no Y
            // axis, or has a muapd of 0.
            foreach (var stockSeries in seriesByZ)
            {
                if (!stockSeries.m_bVisible)
                    continue;
                if (stockSeries.mtwmv != axisX || stockSeries.mtwmw == null)
                    continue;
                if (stockSeries.m_bBehindLineSeries != isInFront)
                    continue;
                if (stockSeries.muapd == 0)
                    continue;

                // IndexOf returns -1 when the Y axis is not in the list, and -1 is also used when
                // the list is null. The Layered layout forces the index to 0, so in that layout
                // such a series is still drawn.
                int yAxisIndex = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.IndexOf(stockSeries.mtwmw) : -1;
                if (m_viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) //All stock axis is assigned to 1.
                    yAxisIndex = 0;
                if (yAxisIndex < 0)
                    continue;

                // The top and height of the Y axis' graph segment give the vertical band for the
                // optional Y clip and for the series' clip areas.
                stockSeries.mtwmw.GetGraphSegmentTopAndHeight(out float markerTop, out float markerHeight);
                RectangleRD segmentClipNoX = rectAxisXClip;
                RectangleRD rectYSegmentClip = segmentClipNoX;

                // Add extra X clip for stack axes
                if (stackIndex == 0 && rightAxis && 0 <= axisX.mudcr && axisX.mudcr < axisX.mudcu.mtwxz.Count)
                {
                    // This applies only for stack index 0, with the axis on the right, and when
                    // mudcr is a valid index into mudcu.mtwxz. The stack's rectangle is combined
                    // with the axis clip through mtsnm and then replaces it.
                    RectangleRD rectXStackClip = axisX.mudcu.mtwxz[axisX.mudcr].mtwyo;
                    rectXStackClip.mtsnm(segmentClipNoX);
                    segmentClipNoX = rectXStackClip;
                }

                // muapx and muapz are swapped to the range start and -1 so that mtzzr computes
                // coordinates from this range. They are restored right after, so the series' own
                // scroll state is unchanged for later stacks.
                StockSeries stockSeries2 = stockSeries;
                double xAxisAssingOld = stockSeries2.muapx;
                stockSeries2.muapx = scrollRangeStart;
                int indexFirstOld = stockSeries2.muapz;
                stockSeries2.muapz = -1;

                // mtzzr returns one coordinate set per visible stock item between scrollRangeStart
                // and scrollRangeEnd, using the chart margins.
                StockSeriesPointCoordinates[] drawPoints = stockSeries2.mtzzr(scrollRangeStart, scrollRangeEnd, this.mturc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, scrollRangeStart, 0, 0);
                stockSeries2.muapx = xAxisAssingOld;
                stockSeries2.muapz = indexFirstOld;


                // A null result skips the drawing, but mtvuq and FreeDrawData below still run for
                // the series.
                if (drawPoints != null)
                {
                    // Change colours to target states.
                    ColorRD fillUpIdle = stockSeries.muapa;
                    ColorRD fillDownIdle = stockSeries.muapb;
                    // The mouse-over and selected colours are read from both fills before the
                    // loop. The candlestick branch writes them back into the fill for each point,
                    // so they must be captured first.
                    ColorRD fillUpMouseOver = stockSeries.m_fillUp.mtsnw;
                    ColorRD fillDownMouseOver = stockSeries.m_fillDown.mtsnw;
                    ColorRD fillUpSelected = stockSeries.m_fillUp.mtuot;
                    ColorRD fillDownSelected = stockSeries.m_fillDown.mtuot;

                    // A single LineStyle is reused for every wick and tick. Its colour and width
                    // are reset for each point.
                    LineStyle lineStyle = new LineStyle(null);

                    //New clip
                    if (stockSeries.m_bLimitYToStackSegment)
                    {
                        // The Y band clip applies only in the Stacked and Segmented layouts; in
                        // Layered the X clip is left unchanged.
                        if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                        {
                            // For example, with an X clip at left 50 and width 400, and a band top
                            // of 120 with height 80, this builds (50, 120, 400, 80) and then
                            // combines it with the X clip through mtsnm.
                            rectYSegmentClip = new RectangleRD(segmentClipNoX.Left, markerTop, segmentClipNoX.Width, markerHeight);
                            rectYSegmentClip.mtsnm(segmentClipNoX);
                            segmentClipNoX = rectYSegmentClip;
                        }
                    }

                    // A second clip segment is built through mtvvh only when the series defines
                    // clip areas. Otherwise only the rectangle clip applies.
                    jjkqy segmentClip2 = null;
                    if (stockSeries.m_aClipAreas != null)
                        segmentClip2 = mtvvh(stockSeries, scrollRangeStart, scrollRangeEnd, markerTop, markerHeight);

                    for (int i = 0; i < drawPoints.Length; i++)
                    {
                        StockSeriesPointCoordinates pc = drawPoints[i];

                        // The wick is coloured with the up or down idle colour depending on
                        // CloseAboveOpen, and its width comes from m_iStickWidth.
                        lineStyle.mtsnw = drawPoints[i].CloseAboveOpen ? fillUpIdle : fillDownIdle;
                        lineStyle.m_dWidth = stockSeries.m_iStickWidth;


                        // The wick is a single line from the High point to the Low point.
                        var segmentStick = mtuzw.mttdo(new PointFloat[] { pc.High, pc.Low }, true, lineStyle, false);

                        // When clipCalculatedToSegment is true the rectangle is set here, before
                        // the clip areas. Otherwise it is set at the later check, after them.
                        // Exactly one of the two runs for each point.
                        if (clipCalculatedToSegment) //Normalize x
                            mtuzw.mttdv(segmentClipNoX);

                        if (segmentClip2 != null)
                        {
                            // mttdh, mttdf with the axis clip segment, mttdj with the series clip
                            // areas, then mttdi, is the sequence used throughout this file to
                            // combine the two clips.
                            mtuzw.mttdh();
                            mtuzw.mttdf(segmentClip);
                            mtuzw.mttdj(segmentClip2);
                            mtuzw.mttdi();
                        }

                        if (!clipCalculatedToSegment) //Clip Y to segment rect
                            mtuzw.mttdv(segmentClipNoX);


                        mtuzw.mttde(segmentStick, true);

                        // Both candlestick styles draw a body over the wick. CandleStick passes
                        // the series border, while OptimizedCandleStick passes BorderType.None
                        // with width 0.
                        if (stockSeries.m_style == StockStyle.CandleStick || stockSeries.m_style == StockStyle.OptimizedCandleStick)
                        {
                            // The point (0.5, 0.5) is passed to mtvvq as the fill's centre,
                            // together with the item's Range rectangle.
                            PointFloat center = new PointFloat(0.5f, 0.5f);

                            // The body uses the up or down Fill. Its two colour fields are saved,
                            // set to the values captured before the loop, used in mtvvq, and then
                            // set back to the saved values.
                            Fill stickFill = drawPoints[i].CloseAboveOpen ? stockSeries.m_fillUp : stockSeries.m_fillDown;
                            ColorRD fillStateColor1 = stickFill.mtsnw;
                            ColorRD fillStateColor2 = stickFill.mtuot;

                            stickFill.mtsnw = drawPoints[i].CloseAboveOpen ? fillUpMouseOver : fillDownMouseOver;
                            stickFill.mtuot = drawPoints[i].CloseAboveOpen ? fillUpSelected : fillDownSelected;

                            if (stockSeries.m_style == StockStyle.CandleStick)
                                mtvvq(pc.Range, center, stickFill, false, m_viewXY.mtxxn, 0.0, stockSeries.m_border.m_style, (float)stockSeries.m_border.m_dWidth, stockSeries.m_border.mtubx, stockSeries.m_border.mtuby);
                            else
                                mtvvq(pc.Range, center, stickFill, false, m_viewXY.mtxxn, 0.0, BorderType.None, 0, stockSeries.m_border.mtubx, stockSeries.m_border.mtuby);

                            stickFill.mtsnw = fillStateColor1;
                            stickFill.mtuot = fillStateColor2;

                        }
                        else
                        {
                            //bar chart

                            if (drawPoints[i].CloseAboveOpen)
                            {
                                // For a bar, a rising item draws a tick at Range.Bottom from
                                // Range.Left to the wick X, and a tick at Range.Top from the wick
                                // X to Range.Right.
                                PointFloat pointf1 = new PointFloat((float)pc.Range.Left, pc.Range.Bottom);
                                // On a reversed axis the outer end of each tick is taken from the
                                // opposite side of Range, so the ticks swap sides.
                                if (axisX.m_bReversed)
                                    pointf1.X = (float)pc.Range.Right;
                                PointFloat pointf2 = new PointFloat(pc.Low.X, pc.Range.Bottom);
                                segmentStick = mtuzw.mttdo(new PointFloat[] { pointf1, pointf2 }, true, lineStyle, false);
                                mtuzw.mttde(segmentStick, true);
                                PointFloat pointf3 = new PointFloat(pc.Low.X, (float)pc.Range.Top);
                                PointFloat pointf4 = new PointFloat((float)pc.Range.Right, (float)pc.Range.Top);
                                if (axisX.m_bReversed)
                                    pointf4.X = (float)pc.Range.Left;
                                segmentStick = mtuzw.mttdo(new PointFloat[] { pointf3, pointf4 }, true, lineStyle, false);
                                mtuzw.mttde(segmentStick, true);
                            }
                            else
                            {
                                // A falling item draws the tick at Range.Top on the left side and
                                // the tick at Range.Bottom on the right side, again swapped on a
                                // reversed axis.
                                PointFloat pointf3 = new PointFloat((float)pc.Range.Left, (float)pc.Range.Top);
                                if (axisX.m_bReversed)
                                    pointf3.X = (float)pc.Range.Right;
                                PointFloat pointf4 = new PointFloat(pc.High.X, (float)pc.Range.Top);
                                segmentStick = mtuzw.mttdo(new PointFloat[] { pointf3, pointf4 }, true, lineStyle, false);
                                mtuzw.mttde(segmentStick, true);
                                PointFloat pointf1 = new PointFloat(pc.Low.X, (float)pc.Range.Bottom);
                                PointFloat pointf2 = new PointFloat((float)pc.Range.Right, (float)pc.Range.Bottom);
                                if (axisX.m_bReversed)
                                    pointf2.X = (float)pc.Range.Left;
                                segmentStick = mtuzw.mttdo(new PointFloat[] { pointf1, pointf2 }, true, lineStyle, false);
                                mtuzw.mttde(segmentStick, true);
                            }
                        }
                    }

                    // The shared LineStyle is disposed once, after all items of the series.
                    lineStyle.Dispose();
                }

                // mtvuq is passed the axis minimum and maximum, and the series' draw data is freed
                // after each series that passed the skip checks.
                mtvuq(axisX.m_dMinimum, axisX.m_dMaximum, stockSeries, 0);
                stockSeries.FreeDrawData(false);
            }
        }
        /// <summary>
        /// Draw lines. In between layers we have to update previously draw call.
        /// </summary>
        /// <param name="axisX"></param>
        /// <param name="graphForceToValueStart"></param>
        /// <param name="graphForceToValueStop"></param>
        /// <param name="axisXAssingIndex"></param>
        /// <param name="graphForceToValueDiff"></param>
        /// <param name="scrollRangeStart"></param>
        private void mtvun(AxisX axisX, double graphForceToValueStart, double graphForceToValueStop, int axisXAssingIndex, double graphForceToValueDiff, int scrollRangeStart)
        {
            // Chart not yet properly initialized?
            if (mtuzw == null)
                return;

            // Retrieve common stuff outside loops
            IList<PointLineSeriesBase> lineSeries = this.m_viewXY.GetLineSeriesOfAxisX(axisX);

            // Limit drawing to viewport size
            RectangleRD rectProtect = mtuzw.mttdu();

            // Prepare vertices buffer for clipping
            jjkqy segmentClip = mtuzw.mttdq(rectProtect, 0, ColorRD.White, ColorRD.White, 0);

            // Determine which clip rectangle to use for Y segmentation
            YAxesLayout layout = YAxesLayout.Layered;
            // Without an axis layout object, the layout is treated as Layered, as in the stock
            // pass.
            if (this.m_viewXY.m_axisLayout != null)
                layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;

            RectangleRD rectAxisXClip;
            // X axis assignment index 0 clips to mudcp; any other index uses mudcq.
            if (axisXAssingIndex == 0)
                rectAxisXClip = axisX.mudcp;
            else
                rectAxisXClip = axisX.mudcq;

            // Must use a valid protect rectangle.
            mtuzw.mttdv(this.mtvaa);

            // This flag sets the clip order as in the stock pass: the rectangle is set before the
            // clip-area combine when it is true, and after when it is false.
            bool clipCalculatedToSegment = (mtuzv.mttbd != jjkrr.mttnl);

            // A series is skipped when it is hidden, has a negative X or Y assignment index, or
            // has muajw set.
            foreach (PointLineSeriesBase ls in lineSeries)
            {
                if (!ls.m_bVisible)
                    continue;
                if (ls.m_iAssignXAxisIndex < 0 || ls.m_iAssignYAxisIndex < 0)
                    continue;

                if (ls.muajw) //Make sure not hidden somewhere
                    continue;

                // When muant reports that the series is not current for this view, muegn is called
                // before any geometry is read.
                if (!ls.muant(m_viewXY)) //update picture if needed
                    ls.muegn(m_viewXY);

                // A failed mtybr or mtybs check throws, which aborts the draw of this and every
                // remaining series on this X axis.
                if (!m_viewXY.mtybr(ls))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(95665), false);
                if (!m_viewXY.mtybs(ls))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(95731), false);

                if (ls.mtwmv == null)
                    continue;

                AxisY axisY = ls.mtwmw;
                if (axisY == null)
                    continue;

                // Each series starts from the X axis clip and narrows it by its own settings.
                RectangleRD rectYSegmentClip = rectAxisXClip;

                axisY.GetGraphSegmentTopAndHeight(out float markerTop, out float markerHeight);

                //Y Segment limiter clip
                if (ls.m_bLimitYToStackSegment)
                {
                    if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                    {
                        // The Y band spans mtxxn horizontally rather than the X clip. Combining it
                        // with the X clip through mtsnm afterwards keeps it inside the axis.
                        RectangleRD segment = new RectangleRD(m_viewXY.mtxxn.Left, markerTop, m_viewXY.mtxxn.Width, markerHeight);
                        segment.mtsnm(rectAxisXClip);
                        rectYSegmentClip = segment;
                    }
                }

                // Add extra X clip for stack axes
                if (axisXAssingIndex == 0)
                {
                    // The stack clip applies only for assignment index 0 and only when mudcr
                    // indexes an existing stack.
                    int axisStackCount = axisX.mudcu.mtwxz.Count;
                    if (0 <= axisX.mudcr && axisX.mudcr < axisStackCount)
                    {
                        jjkut axisXStack = axisX.mudcu.mtwxz[axisX.mudcr];

                        RectangleRD rectXStackClip = axisXStack.mtwyo;

                        // Take ContinuousOver-option into account.
                        if (ls.m_bContinuousOverScaleBreak)
                        {
                            // Adjust to area left of scale-break.
                            if (0 <= axisXStack.mtwyn)
                            {
                                // With ContinuousOverScaleBreak, the stack clip is widened by the
                                // gap of the stack's scale break so the line continues across it.
                                // For example, a stack at X 100 with width 200 and a gap of 10
                                // becomes width 210. On a reversed axis its X also moves to 90, so
                                // the extra width is on the left.
                                float gapWidth = (float)axisX.muddg[axisXStack.mtwyn].m_dGap;
                                rectXStackClip.Width += gapWidth;
                                if (axisX.m_bReversed)
                                    rectXStackClip.X -= gapWidth;
                            }
                        }

                        rectXStackClip.mtsnm(rectYSegmentClip);
                        rectYSegmentClip = rectXStackClip;
                    }
                }

                // Finalize clip area to actual clip rectangle.
                if (rectYSegmentClip.Width <= 0)
                    continue;

                // A series with clip areas gets a second clip segment from mtvvh; it is null
                // otherwise, and the combine steps below are skipped.
                jjkqy segmentComplexClip = null;

                if (ls.m_aClipAreas != null)
                    segmentComplexClip = mtvvh(ls, graphForceToValueStart, graphForceToValueStop, markerTop, markerHeight);


                // Draw error bars.
                bool showErrorBarsForSeries = false;
                // Error bars are drawn when the X or the Y error flag is set. The freeform cast is
                // kept because its mtzvp is handled in the line pass.
                FreeformPointLineSeries plsf = null;
                if (ls is PointLineSeries)
                {
                    PointLineSeries pls = ls as PointLineSeries;
                    showErrorBarsForSeries = pls.m_errorBarSettings.m_bShowXError || pls.m_errorBarSettings.m_bShowYError;
                }
                else if (ls is FreeformPointLineSeries)
                {
                    plsf = ls as FreeformPointLineSeries;
                    showErrorBarsForSeries = plsf.m_errorBarSettings.m_bShowXError || plsf.m_errorBarSettings.m_bShowYError;
                }

                if (showErrorBarsForSeries)
                {
                    // Error bars, lines and markers all require mtrbu to be positive.
                    if (ls.mtrbu > 0)
                    {
                        // mtvup returns a list of segments that is drawn in one mttde call.
                        List<jjkqy> segmentsError = mtvup(ls, graphForceToValueStart, graphForceToValueStop, 0, graphForceToValueStart, 0);

                        if (clipCalculatedToSegment)
                        {
                            //Clip Y area to segment
                            mtuzw.mttdv(rectYSegmentClip);
                        }

                        if (segmentComplexClip != null)
                        {
                            mtuzw.mttdh();
                            mtuzw.mttdf(segmentClip);
                            mtuzw.mttdj(segmentComplexClip);
                            mtuzw.mttdi();
                        }

                        if (!clipCalculatedToSegment)
                            mtuzw.mttdv(rectYSegmentClip);

                        mtuzw.mttde(segmentsError);

                        // After the error bars, mttdh is called so the line pass below can set up
                        // the combined clip again from the start.
                        if (segmentComplexClip != null)
                            mtuzw.mttdh();
                    }
                }

                // Draw line curve
                if (ls.m_bLineVisible && ls.mtrbu > 0)
                {
                    // mudds decides, for this assignment index, whether the series' swapped scroll
                    // state is put back after the draw.
                    bool rightAxis = axisX.mudds(axisXAssingIndex);

                    // The series' scroll origin, first index and, for freeform series, the
                    // extra-point count are swapped out for this draw. They are restored only
                    // when the axis is not on the right.
                    double lsXAxisAssingOldStackOffsetCorrected = ls.muakf;
                    int lsIndexFirstPointOldStackOffsetCorrected = ls.mtzrn;
                    int extraPointsRendered = 0;

                    //Make FreeFormLinear Start point to be correctly on clip line
                    if (plsf != null)
                    {
                        // For a freeform series, mtzvp is saved and zeroed before muejo computes
                        // the polyline.
                        extraPointsRendered = plsf.mtzvp;
                        plsf.mtzvp = 0;
                    }


                    // mtzrn is reset to -1 and muakf is moved to the range start before mualb
                    // runs, so the polyline is computed for this range.
                    ls.mtzrn = -1;
                    ls.muakf = graphForceToValueStart;
                    ls.mualb();

                    // One earlier point is requested only for assignment index 0 when muajx is
                    // empty.
                    int scrollEarlierPointCount = 0;
                    if (axisXAssingIndex == 0 && ls.muajx.Count == 0)
                        scrollEarlierPointCount = 1;

                    List<int[]> drawPointIds = null;
                    // muejo returns a list of polylines for the range, each drawn as its own
                    // segment below.
                    List<PointFloat[]> segments = ls.muejo(graphForceToValueStart, graphForceToValueStop, this.mturc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, axisXAssingIndex, graphForceToValueDiff, scrollEarlierPointCount, 0, false, out drawPointIds, true);

                    // A null result restores the swapped state (when not on the right axis) and
                    // becomes an empty list, so the clip and marker steps still run.
                    if (segments == null)
                    {
                        if (!rightAxis)
                        {
                            ls.muakf = lsXAxisAssingOldStackOffsetCorrected;
                            ls.mtzrn = lsIndexFirstPointOldStackOffsetCorrected;
                            if (plsf != null)
                                plsf.mtzvp = extraPointsRendered;
                        }
                        segments = new List<PointFloat[]>();
                    }

                    if (clipCalculatedToSegment)
                    {
                        //Clip y area to segment
                        mtuzw.mttdv(rectYSegmentClip);
                    }



                    if (segmentComplexClip != null)
                    {
                        mtuzw.mttdh();
                        mtuzw.mttdf(segmentClip);
                        mtuzw.mttdj(segmentComplexClip);
                        mtuzw.mttdi();
                    }

                    if (!clipCalculatedToSegment)
                    {
                        mtuzw.mttdv(rectYSegmentClip);
                    }


                    // Paths that are null or have fewer than two points cannot form a line and are
                    // skipped.
                    for (int j = 0; j < segments.Count; j++)
                    {
                        PointFloat[] path = segments[j];
                        if (path == null) continue;
                        if (path.Length < 2) continue;

                        // The configured width is saved because the GDI branch overwrites m_dWidth
                        // for this path.
                        float lineWidth = (float)ls.m_lineStyle.m_dWidth;
                        // This adjustment applies only under GDI rendering without line
                        // compression. The width becomes the smaller view span divided by half the
                        // path length, capped at the configured width and floored at 0.05. For
                        // example, spans of 400 and 300 give 300; a 1000-point path then gives
                        // 0.6, a configured 2 keeps 0.6, and a 20000-point path gives 0.03, raised
                        // to 0.05.
                        if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null)
                            if (!m_renderOptions.m_renderOptionsViewXY.m_bGDILineSeriesCompression && m_bTriggerGDIRender && path.Length > 0)
                            {
                                float viewWidth = ls.muajt - ls.muajs;

                                if ((ls.muajv - ls.muaju) < viewWidth)
                                    viewWidth = (ls.muajv - ls.muaju);

                                ls.m_lineStyle.m_dWidth = viewWidth / (path.Length / 2d);

                                if (lineWidth < ls.m_lineStyle.m_dWidth)
                                    ls.m_lineStyle.m_dWidth = lineWidth;

                                if (ls.m_lineStyle.m_dWidth < 0.05)
                                    ls.m_lineStyle.m_dWidth = 0.05;
                            }

                        var lineSegment = mtuzw.mttdo(path, false, ls.m_lineStyle, true);
                        if (lineSegment != null)
                        {
                            mtuzw.mttde(lineSegment, true);
                            ls.m_lineStyle.m_dWidth = lineWidth;
                            lineSegment.Dispose();
                        }

                        //Restore if changed
                        if (!rightAxis)
                        {
                            ls.muakf = lsXAxisAssingOldStackOffsetCorrected;
                            ls.mtzrn = lsIndexFirstPointOldStackOffsetCorrected;

                            if (plsf != null)
                                plsf.mtzvp = extraPointsRendered;
                        }
                    }
                }


                // The clip is reset between the line pass and the marker pass.
                mtuzw.mttdk();


                // Draw markers
                if (ls.m_bPointsVisible && ls.mtrbu > 0)
                {
                    // muajm and muajp are swapped to the range start and -1 for the marker
                    // computation, and restored after the draw.
                    double prevAssignAxisX = ls.muajm;
                    int prevFreeFirst = ls.muajp;

                    ls.muajm = graphForceToValueStart;
                    ls.muajp = -1;

                    // For a freeform series mtzvr is zeroed before the marker points are computed.
                    if (ls is FreeformPointLineSeries)
                        (ls as FreeformPointLineSeries).mtzvr = 0;

                    int[] pointIds;
                    PointFloat[] points = ls.mtzzr(graphForceToValueStart, graphForceToValueStop, mturc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, graphForceToValueStart, 1, ls.muakh, out pointIds);

                    if (clipCalculatedToSegment)
                    {
                        //Clip area
                        mtuzw.mttdv(rectYSegmentClip);
                    }

                    if (segmentComplexClip != null)
                    {
                        mtuzw.mttdh();
                        mtuzw.mttdf(segmentClip);
                        mtuzw.mttdj(segmentComplexClip);
                        mtuzw.mttdi();
                    }

                    if (!clipCalculatedToSegment)
                    {
                        mtuzw.mttdv(rectYSegmentClip);
                    }

                    // The coloring target defaults to Fill; a series implementing
                    // IPerPointColoredSeries supplies its own.
                    PointColoringTarget pointColoringTarget = PointColoringTarget.Fill;
                    if (ls is IPerPointColoredSeries)
                        pointColoringTarget = (ls as IPerPointColoredSeries).PointColoringTaget;

                    // mttdy turns the points, the point style converted by jjkrh.mttlk, the
                    // coloring target and the point ids into one segment, which is then drawn.
                    mtuzw.mttde(mtuzw.mttdy(points, jjkrh.mttlk(ls.m_pointStyle), pointColoringTarget, pointIds), true);

                    //Restore ls values?
                    ls.muajp = prevFreeFirst;
                    ls.muajm = prevAssignAxisX;
                }

                // The clip-area segment goes to jjksk.mtsbk once all layers of this series have
                // been drawn.
                jjksk.mtsbk(segmentComplexClip);

                mtvuq(graphForceToValueStart, graphForceToValueStop, ls, 0);

                mtuzw.mttdh();

                mtuzw.mttdk(); //unclip

                // VisibleXMin records the range start that this series was drawn from.
                ls.m_stat.VisibleXMin = graphForceToValueStart;
            }
        }
        /// <summary>
        /// Prepares draw data used in draw call.
        /// </summary>
        /// <param name="series"></param>
        /// <param name="axisX"></param>
        /// <param name="graphForceToValueStart"></param>
        /// <param name="graphForceToValueStop"></param>
        /// <param name="axisXAssingIndex"></param>
        /// <param name="axisIndex"></param>
        private void mtvuo(List<BlockSeriesBase> series, AxisX axisX, double graphForceToValueStart, double graphForceToValueStop, int axisXAssingIndex, int axisIndex)
        {
            bool tmpDitherState;
            long glContextTag;
            // mtybm decides whether block drawing proceeds at all. It also yields the dither
            // state, which chooses between immediate per-series submission and one batched call at
            // the end.
            if (!m_viewXY.mtybm(graphForceToValueStart, graphForceToValueStop, mtuzw, axisXAssingIndex, axisIndex, series, out tmpDitherState, out glContextTag))
            {
                return;
            }

            RectangleRD clipRect;
            if (axisXAssingIndex == 0)
                clipRect = axisX.mudcp;
            else
                clipRect = axisX.mudcq;

            YAxesLayout layout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
                layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;

            // mtten is set to the negation of mttem here and set to false again before returning.
            mtuzw.mtten(!mtuzw.mttem());

            // The graph area left edge and the reversal flag are passed to every series' muahu
            // call.
            int graphAreaLeft = mtvnn();
            bool axisXReversed = axisX.m_bReversed;

            int seriesCount = series.Count;
            // mtuzs persists between calls. It is rebuilt only when the first dimension of mtsoz
            // does not match the series count, for example when going from 3 series to 4.
            if (mtuzs == null || mtuzs.mtsoz.GetLength(0) != seriesCount)
                mtuzs = new jjkod(seriesCount);



            // muahu fills these per-series arrays by ref, one slot per list position, and mtteu
            // then consumes them together.
            ColorRD[] fillStateColors = new ColorRD[seriesCount];
            float[][] drawDataXMinMax = new float[seriesCount][];
            double[][,] drawDataSpanResult = new double[seriesCount][,];
            float[][][] drawDataPositions1 = new float[seriesCount][][];
            float[][][,] drawDataPositions2 = new float[seriesCount][][,];
            double[][][,] drawDataSpans = new double[seriesCount][][,];

            AxisValueBuffer groupingData = new AxisValueBuffer(seriesCount);

            bool xAssignAsFreePos = true;

            // Every series in list order, including hidden ones, fills its slot so that the array
            // indexes match list positions.
            for (int bLine = 0; bLine < seriesCount; bLine++)
            {
                var currentSeries = series[bLine];
                currentSeries.mtzrl = true;
                currentSeries.muahu(graphForceToValueStart, graphForceToValueStop, axisXAssingIndex, axisIndex, ref fillStateColors, ref drawDataXMinMax, ref drawDataSpanResult, ref drawDataPositions1, ref drawDataPositions2, ref drawDataSpans, graphAreaLeft, axisXReversed, mtuzs, true, bLine, xAssignAsFreePos);

                //Y axis clip segment for clipping
                currentSeries.mtwmw.GetGraphSegmentTopAndHeight(out float markerTop, out float markerHeight);

                mtuzs.mtpzj[bLine] = currentSeries.mtsnw;

                //clip area
                groupingData.m_limitYToSegment[bLine] = currentSeries.m_eLimitYToSegment;
                // The segment height is stored in m_coordsY and the segment top in m_coordsX.
                groupingData.m_coordsY[bLine] = markerHeight;
                groupingData.m_coordsX[bLine] = markerTop;

                groupingData.m_axesX[bLine] = currentSeries.mtwmv;
                groupingData.m_axesY[bLine] = currentSeries.mtwmw;

                // m_valuesX holds the range start and m_valuesY the range stop for each series.
                groupingData.m_valuesX[bLine] = graphForceToValueStart;
                groupingData.m_valuesY[bLine] = graphForceToValueStop;
            }

            bool clipCalculatedToSegment = (mtuzv.mttbd != jjkrr.mttnl);



            jjksk segmentWest = null;
            // mtteu builds one shared segment from the batched arrays of all series, which the
            // mttes calls below draw.
            mtuzw.mtteu(ref segmentWest, drawDataSpanResult, drawDataPositions1, drawDataSpans, mtuzs, groupingData);


            //BlockSeries draw calls
            int linesDrawOrder = -1;
            // With Z-index enabled the series are drawn in ascending mtwfh order; otherwise in
            // list order.
            var seriesByZ = m_viewXY.m_bApplyZIndex ? series.OrderBy(x => x.mtwfh).ToList() : series;


            foreach (var si in seriesByZ)
            {
                // The slot is the series' list position, taken before the visibility checks, so
                // the indexes match the batch arrays.
                linesDrawOrder = series.IndexOf(si);


                if (!si.m_bVisible)
                    continue;
                if (si.m_iAssignXAxisIndex < 0 || si.m_iAssignYAxisIndex < 0)
                    continue;

                // A series with mtzqe below 1 is skipped unless mtvrc accepts the range.
                if (si.mtzqe < 1 && !si.mtvrc(graphForceToValueStart, graphForceToValueStop))
                    continue;

                AxisY axisY = si.mtwmw;
                if (axisY == null || si.mtwmv == null)
                    continue;

                // The stack is read only when mudcr is in range. The intersection is
                // applied only when the index is in range.
                jjkut stackX = (0 <= axisX.mudcr && axisX.mudcr < axisX.mudcu.mtwxz.Count) ? axisX.mudcu.mtwxz[axisX.mudcr] : null;

                // Without a valid stack, the X axis clip rectangle stands in for the stack
                // rectangle.
                RectangleRD rectAxisXStack = stackX != null ? stackX.mtwyo : clipRect;

                // This holds the number of stacks and is used as the upper bound for mudcr.
                int axisXStackStart = axisX.mudcu.mtwxz.Count;
                if (0 <= axisX.mudcr && axisX.mudcr < axisXStackStart)
                    rectAxisXStack.mtsnm(clipRect);


                RectangleRD rectYSegmentClip = clipRect;

                // The clip setup and submission run only when mtzqe exceeds 1.
                if (1 < si.mtzqe)
                {
                    axisY.GetGraphSegmentTopAndHeight(out float markerTop, out float markerHeight);

                    if (si.m_eLimitYToSegment == LimitYToSegment.Clip)
                    {
                        if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                        {
                            RectangleRD segment = new RectangleRD();
                            // The band normally spans mtxxn. When the border renders behind the
                            // series and a stack exists, it spans the stack rectangle instead.
                            if (!m_viewXY.Border.m_RenderBehindSeries || stackX == null)
                                segment = new RectangleRD(m_viewXY.mtxxn.Left, markerTop, m_viewXY.mtxxn.Width, markerHeight);
                            else
                                segment = new RectangleRD(stackX.mtwyo.X, markerTop, stackX.mtwyo.Width, markerHeight);
                            segment.mtsnm(clipRect);
                            rectYSegmentClip = segment;
                        }
                    }

                    // Add extra X clip for stack axes
                    if (axisXAssingIndex == 0 && 0 <= axisX.mudcr && axisX.mudcr < axisXStackStart)
                    {
                        // stackX is non-null here because the same index check chose it above.
                        RectangleRD rectXStackClip = stackX.mtwyo;
                        rectXStackClip.mtsnm(rectYSegmentClip);
                        rectYSegmentClip = rectXStackClip;
                    }

                    // Finalize clip area to actual clip rectangle.
                    if (rectYSegmentClip.Width <= 0)
                        continue;

                    // With the dither state, the rectangle clip is applied now. Without it, the
                    // rectangle is stored in mtuzs for the batched call.
                    if (tmpDitherState && clipCalculatedToSegment)
                    {
                        mtuzw.mttdv(rectYSegmentClip);
                    }

                    jjkqy segmentClip = null;

                    if (si.m_aClipAreas != null)
                    {
                        segmentClip = mtvvh(si, graphForceToValueStart, graphForceToValueStop, markerTop, markerHeight);
                        if (tmpDitherState)
                        {
                            // With the dither state, the clip areas are combined at once using
                            // mtuuc and mtuzy. The segment is then passed by ref as an object to
                            // jjksk.mttrk.
                            mtuzw.mttdh(mtuuc);
                            mtuzw.mttdg(mtuzy);
                            mtuzw.mttdj(segmentClip);
                            mtuzw.mttdi();
                            object segmentClipRef = segmentClip;
                            jjksk.mttrk(ref segmentClipRef);
                        }
                    }

                    if (tmpDitherState && !clipCalculatedToSegment)
                    {
                        mtuzw.mttdv(rectYSegmentClip);
                    }


                    // ClampToSegment limits the series to its Y axis minimum and maximum. Any
                    // other mode stores the full double range in the series' mtsos row.
                    double minimum = System.Double.MinValue;
                    double maximum = System.Double.MaxValue;
                    if (si.m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
                    {
                        minimum = si.mtwmw.m_dMinimum;
                        maximum = si.mtwmw.m_dMaximum;
                    }

                    mtuzs.mtsos[linesDrawOrder, 0] = minimum;
                    mtuzs.mtsos[linesDrawOrder, 1] = maximum;

                    float lineWidth = (float)si.m_dLineWidth;

                    // A highlighted series is drawn 2 units wider, so a width of 1.5 becomes 3.5.
                    if (si.IsHighlighted())
                        lineWidth += 2;

                    mtuzs.mtqaa[linesDrawOrder] = lineWidth;

                    // With the dither state, this series is drawn now by its slot index. Otherwise
                    // its clip data is recorded and drawn in the single call after the loop.
                    if (tmpDitherState)
                    {
                        mtuzw.mttes(segmentWest, mtuzs, clipCalculatedToSegment, linesDrawOrder);
                    }
                    else
                    {
                        mtuzs.mtspf[linesDrawOrder] = rectYSegmentClip;
                        mtuzs.mtspg[linesDrawOrder] = segmentClip;
                        mtuzs.mtspk = mtuyl;
                        mtuzs.mtspl = mtuuc;
                    }


                    // A series with clip areas has the clip reset after its submission.
                    if (si.m_aClipAreas != null)
                    {
                        mtuzw.mttdk();
                    }


                    if (tmpDitherState)
                    {
                        // mtvuq runs per series only with the dither state.
                        mtvuq(graphForceToValueStart, graphForceToValueStop, si, axisXAssingIndex);
                    }
                }
            }

            if (!tmpDitherState)
            {
                // Without the dither state, all recorded series are drawn in one mttes call, with
                // -1 in place of a slot index.
                mtuzw.mttes(segmentWest, mtuzs, clipCalculatedToSegment, -1);
            }

            // "Un-clip" by setting protection rectangle to graph area.
            mtuzw.mttdv(clipRect);
            // Resetting mtten and the culling state through mtter leaves mtuzw in a known state
            // for the next draw.
            mtuzw.mtten(false);
            mtuzw.mtter(jjklw.mtsca, Cull.CounterClockwise);
        }
        #endregion StockSeries Draw (1x 0 and 1x 1)

    }
}
