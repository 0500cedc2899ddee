/*
 * Renders the high-low series bound to one X axis through the renderer m_rdGDI, and sends bar
 * series to a drawing routine by bar orientation. DrawHighLowSeriesOfAxis asks each series for
 * segments and builds six primitive lists from them: fills, reverse fills, low and high lines, and
 * low and high points. It then picks a clip rectangle from the axis graph rectangle, a stacked Y
 * segment or a scale-break page. It draws fills first, then lines, points and event markers. When
 * either of the series flags mtzze or mtzzf is set, the fill shapes become a clip mask, and
 * FillHighLowLimits paints band rectangles through it; SVG file output instead recolours and draws
 * the primitives. Clip state is restored per series and finally reset to the full client area.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

#pragma warning disable 109, 628, 628, 108, 465


namespace ElvaRo.WPF.ChartingMVVM
{
    //Visual chart component

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
    {
        /// <summary>
        /// Draws every high-low series on axisX within the visible X range minimum to maximum.
        /// rectangleIndex selects which graph rectangle of the axis is used, and forceDraw draws
        /// series even when they are hidden.
        /// </summary>
        private void DrawHighLowSeriesOfAxis(AxisX axisX, double minimum, double maximum, int rectangleIndex, double offset, int index, bool forceDraw)
        {
            // Without a renderer there is nothing to draw into, so the method returns before
            // touching any series.
            if (m_rdGDI == null)
            {
                return;
            }
            IList<HighLowSeriesBase> highLowSeries = m_viewXY.GetHighLowSeriesOfAxisX(axisX);
            if (highLowSeries.Count <= 0)
            {
                return;
            }
            ElvaRo.RenderingDefinitions.RectangleRD graphRect;
            // A rectangleIndex of 0 selects axisX.mudcp; any other value selects axisX.mudcq.
            if (rectangleIndex == 0)
            {
                graphRect = axisX.mudcp;
            }
            else
            {
                graphRect = axisX.mudcq;
            }
            // Layered is assumed when the view has no axis layout object.
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (HighLowSeriesBase series in highLowSeries)
            {
                if (series != null)
                {
                    series.SetSubNodeOwners(m_viewXY);
                }
                // forceDraw lets hidden series be drawn; series without a Y axis or with
                // m_bCancelRendering set are skipped either way.
                if (!series.m_bVisible && !forceDraw)
                {
                    continue;
                }
                if (series.m_axisY == null || series.m_bCancelRendering)
                {
                    continue;
                }
                if (!series.muant(m_viewXY))
                {
                    series.SetSubNodeOwners(m_viewXY);
                }
                // A series whose X or Y axis cannot be checked and updated aborts the whole draw
                // with a ChartException, rather than being skipped.
                if (!m_viewXY.CheckAndUpdateSeriesXAxis((SeriesBaseXY)series))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(74432), false);
                }
                if (!m_viewXY.CheckAndUpdateSeriesYAxis((SeriesBaseXY)series))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(74240), false);
                }
                int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.m_axisY) : -1;
                // In Layered layout the index is forced to 0, so a series whose Y axis is missing
                // from m_listYAxes is still drawn. In the other layouts such a series gets -1 and
                // is skipped.
                if (layout == YAxesLayout.Layered)
                {
                    yAxisIndex = 0;
                }
                if (yAxisIndex < 0)
                {
                    continue;
                }
                bool reversed = series.m_axisX.m_bReversed;
                // Primitives are gathered across all segments so each kind is drawn in one batch
                // later. This keeps fills beneath lines, and lines beneath points.
                List<RenderPrimitive> fills = new List<RenderPrimitive>();
                List<RenderPrimitive> reverseFills = new List<RenderPrimitive>();
                List<RenderPrimitive> lowLines = new List<RenderPrimitive>();
                List<RenderPrimitive> highLines = new List<RenderPrimitive>();
                List<RenderPrimitive> lowPoints = new List<RenderPrimitive>();
                List<RenderPrimitive> highPoints = new List<RenderPrimitive>();
                // The series splits the visible range into segments using the client width, the
                // left and right margins and offset.
                List<HighLowSeriesBase.jmokf> segments = series.mtzzp(minimum, maximum, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, offset, 1, 0d);
                for (int segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++)
                {
                    global::ElvaRo.RenderingDefinitions.DrawColumnForArea[] points = segments[segmentIndex].muaag;
                    // A segment with no column data adds no fills or lines, but the point block
                    // below still runs for it.
                    if (points != null)
                    {
                        List<RenderPrimitive> segmentReverseFills = null;
                        // CreateHighLowFill returns the normal fills and passes the
                        // reverse-direction fills out separately, each with its own colour. mtzyz
                        // and mtzyy are the same two values FillHighLowLimits later uses as band Y
                        // limits.
                        List<RenderPrimitive> segmentFills = m_rdGDI.CreateHighLowFill(points, series.mtzyz, series.mtzyy, reversed, series.mtzze || series.mtzzf, series.m_fill.m_color, series.m_fillReverse.m_color, out segmentReverseFills);
                        fills.AddRange(segmentFills);
                        reverseFills.AddRange(segmentReverseFills);
                        if (series.m_bLineVisible || series.m_bLineVisibleLow)
                        {
                            bool highLineVisible = series.m_bLineVisible;
                            bool lowLineVisible = series.m_bLineVisibleLow;
                            // The returned list holds the low line at index 0 and the high line at
                            // index 1. An entry is null when that line is not produced.
                            List<RenderPrimitive> lines = m_rdGDI.CreateWickLines(points, lowLineVisible, highLineVisible, series.m_lineStyleLow, series.m_lineStyle);
                            if (lines[0] != null)
                            {
                                lowLines.Add(lines[0]);
                            }
                            if (lines[1] != null)
                            {
                                highLines.Add(lines[1]);
                            }
                        }
                    }
                    // Point positions are computed only when at least one point kind is visible
                    // and at least one point style exists.
                    if ((series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow) && (series.m_pointStyleHigh != null || series.m_pointStyleLow != null))
                    {
                        ElvaRo.RenderingDefinitions.PointFloat[] lowPositions = null;
                        int[] colorIndices = null;
                        // mtzzr returns the high point positions and passes the low positions and
                        // per-point colour indices out.
                        ElvaRo.RenderingDefinitions.PointFloat[] highPositions = series.mtzzr(minimum, maximum, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, offset, 1, out lowPositions, 0d, out colorIndices);
                        if (highPositions != null)
                        {
                            // An AreaSeries never gets low points, even when m_bPointsVisibleLow
                            // is set.
                            PointShapeStyle lowStyle = series.m_bPointsVisibleLow ? (series is AreaSeries ? null : series.m_pointStyleLow) : null;
                            PointShapeStyle highStyle = series.m_bPointsVisibleHigh ? series.m_pointStyleHigh : null;
                            // The cast requires every series here to implement
                            // IPerPointColoredSeries; otherwise it throws InvalidCastException.
                            PointColoringTarget coloringTarget = series != null ? (PointColoringTarget)((IPerPointColoredSeries)series).PointColoringTaget : default(PointColoringTarget);
                            if (lowStyle != null)
                            {
                                lowPoints.Add(m_rdGDI.CreatePoints(lowPositions, ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(lowStyle), coloringTarget, colorIndices));
                            }
                            if (highStyle != null)
                            {
                                highPoints.Add(m_rdGDI.CreatePoints(highPositions, ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(highStyle), coloringTarget, colorIndices));
                            }
                        }
                    }
                }
                float segmentTop;
                float segmentHeight;
                // The Y axis segment top and height feed both the stacked clip below and the
                // clip-area mask.
                series.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                ElvaRo.RenderingDefinitions.RectangleRD clipRect = graphRect;
                // With stacked or segmented Y axes, the clip can shrink to the series' own
                // segment. For example, graph (50,20,400,300) with segment top 170 and height 150
                // gives clip (50,170,400,150).
                if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                {
                    ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                    segmentRect.Intersect(graphRect);
                    clipRect = segmentRect;
                }
                // On rectangle 0, when mudds allows it and mudcr is a valid index into
                // ListVisibleRangePage0, the clip becomes that scale-break page instead.
                if (rectangleIndex == 0 && axisX.mudds(rectangleIndex) && 0 <= axisX.mudcr && axisX.mudcr < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
                {
                    global::tasqq scaleBreakSegment = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.mudcr];
                    ElvaRo.RenderingDefinitions.RectangleRD segmentBounds = scaleBreakSegment.DrawRectangle;
                    // A continuous series is widened by the break gap so it reaches across the
                    // break. For example, X=100 and width 200 with gap 10 become width 210; on a
                    // reversed axis X also moves to 90.
                    if (series.m_bContinuousOverScaleBreak && 0 <= scaleBreakSegment.ScaleBreakIndex)
                    {
                        float gap = (float)axisX.muddg[scaleBreakSegment.ScaleBreakIndex].m_dGap;
                        segmentBounds.Width += gap;
                        if (axisX.m_bReversed)
                        {
                            segmentBounds.X -= gap;
                        }
                    }
                    // Intersecting with the graph rectangle keeps the widened page from spilling
                    // outside the plot.
                    segmentBounds.Intersect(graphRect);
                    clipRect = segmentBounds;
                }
                RenderPrimitive mask = null;
                // Clip areas of the series become a mask geometry that is cut out of the limit
                // fills and, later, out of lines and points.
                if (series.m_aClipAreas != null)
                {
                    mask = CreateClipAreaGeometry(series, minimum, maximum, segmentTop, segmentHeight);
                }
                bool limitFill = series.mtzzf || series.mtzze;
                // Every destination except an SVG file sets the clip rectangle before building
                // clip paths; SVG sets it afterwards.
                bool clipBeforeMask = m_dcGDI.Item != ElvaRo.Common.InternalEnums.Destination.FileSVG;
                if (0 < fills.Count)
                {
                    if (!limitFill)
                    {
                        m_rdGDI.SetClipRect(clipRect);
                        m_rdGDI.DrawPrimitives(fills);
                    }
                    else
                    {
                        if (clipBeforeMask)
                        {
                            m_rdGDI.SetClipRect(clipRect);
                        }
                        // Here the fill shapes become the clip path minus the mask.
                        // FillHighLowLimits then paints full-width rectangles that appear only
                        // inside those shapes.
                        m_rdGDI.ResetClipPaths();
                        AddToMask(fills);
                        if (mask != null)
                        {
                            m_rdGDI.AddExcludedRegion(mask);
                        }
                        m_rdGDI.ApplyClipPaths();
                        if (clipBeforeMask)
                        {
                            FillHighLowLimits(series, false);
                        }
                        else
                        {
                            // For SVG output the fills are instead drawn directly, each with a
                            // solid brush in the series fill colour.
                            m_rdGDI.SetClipRect(clipRect);
                            foreach (RenderPrimitive fill in fills)
                            {
                                fill.FillBrush = new System.Drawing.SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(series.m_fill.m_color));
                            }
                            m_rdGDI.DrawPrimitives(fills);
                        }
                    }
                }
                // The clip saved during the limit path is restored whenever limitFill is set, even
                // if there were no fills.
                if (limitFill)
                {
                    m_rdGDI.RestoreClipRect();
                }
                if (0 < reverseFills.Count)
                {
                    if (!limitFill)
                    {
                        m_rdGDI.SetClipRect(clipRect);
                        m_rdGDI.DrawPrimitives(reverseFills);
                    }
                    else
                    {
                        if (clipBeforeMask)
                        {
                            m_rdGDI.SetClipRect(clipRect);
                        }
                        m_rdGDI.ResetClipPaths();
                        AddToMask(reverseFills);
                        if (mask != null)
                        {
                            m_rdGDI.AddExcludedRegion(mask);
                        }
                        m_rdGDI.ApplyClipPaths();
                        if (clipBeforeMask)
                        {
                            // Passing true makes FillHighLowLimits choose m_fillReverse, unless
                            // the Y axis is reversed.
                            FillHighLowLimits(series, true);
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(clipRect);
                            foreach (RenderPrimitive reverseFill in reverseFills)
                            {
                                reverseFill.FillBrush = new System.Drawing.SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(series.m_fillReverse.m_color));
                            }
                            m_rdGDI.DrawPrimitives(reverseFills);
                        }
                    }
                }
                if (limitFill)
                {
                    m_rdGDI.RestoreClipRect();
                }
                if (clipBeforeMask)
                {
                    m_rdGDI.SetClipRect(clipRect);
                }
                // Lines and points are clipped to the whole client area with the mask excluded, so
                // they do not draw inside the series clip areas.
                if (mask != null)
                {
                    RenderPrimitive maskArea = m_rdGDI.CreateRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH), 0d, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0d);
                    m_rdGDI.ResetClipPaths();
                    m_rdGDI.AddClipRegion(maskArea);
                    m_rdGDI.AddExcludedRegion(mask);
                    m_rdGDI.ApplyClipPaths();
                }
                if (!clipBeforeMask)
                {
                    m_rdGDI.SetClipRect(clipRect);
                }
                // Low lines are drawn before high lines, and low points before high points, so
                // high elements overlay low ones.
                if (0 < lowLines.Count)
                {
                    m_rdGDI.DrawPrimitives(lowLines);
                }
                if (0 < highLines.Count)
                {
                    m_rdGDI.DrawPrimitives(highLines);
                }
                if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                {
                    if (0 < lowPoints.Count)
                    {
                        m_rdGDI.DrawPrimitives(lowPoints);
                    }
                    if (0 < highPoints.Count)
                    {
                        m_rdGDI.DrawPrimitives(highPoints);
                    }
                }
                // Event markers come last, under whatever clip is active at this point.
                RenderSeriesEventMarkers(minimum, maximum, series, 0);
            }
            // After all series, the clip is restored and then reset to the full client size, so
            // later drawing is not limited to the last series' clip.
            m_rdGDI.RestoreClipRect();
            m_rdGDI.SetClipRect(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH));
        }

        /// <summary>
        /// Paints band colours across the rounded graph rectangle, bounded by the Y limits mtzyz
        /// and mtzyy. It is called only while the fill shapes are the active clip path, so the
        /// paint shows only inside the fills.
        /// </summary>
        private void FillHighLowLimits(HighLowSeriesBase series, bool reverse)
        {
            float limitY1 = series.mtzyz;
            float limitY2 = series.mtzyy;
            int left = (int)m_viewXY.m_drawRoundGraphRect.Left;
            int top = (int)m_viewXY.m_drawRoundGraphRect.Top;
            int right = (int)m_viewXY.m_drawRoundGraphRect.Right;
            int bottom = (int)m_viewXY.m_drawRoundGraphRect.Bottom;
            ElvaRo.RenderingDefinitions.ColorRD highlightColor = series.m_colorSimpleHighlight;
            // A Blink highlight also increments m_iActiveEffectCount each time this runs; any
            // other highlight mode uses m_colorSimpleHighlight.
            bool highlighted = series.IsHighlighted();
            if (highlighted)
            {
                // Blink increments m_iActiveEffectCount on every call and uses amwyg instead of anceo.
                if (series.m_mouseHighlight == Highlight.Blink)
                {
                    m_iActiveEffectCount++;
                    highlightColor = m_colorFillBlinkOnHighLowSeries;
                }
                else
                {
                    highlightColor = series.m_colorSimpleHighlight;
                }
            }
            // The band spans the smaller limit to the larger one. For example, limits 200 and 120
            // give top 120 and height 80.
            float fillTop = limitY1 < limitY2 ? limitY1 : limitY2;
            float fillHeight = Math.Abs(limitY1 - limitY2);
            if (series.m_bUseLimits)
            {
                ElvaRo.RenderingDefinitions.RectangleRD limitRect = new ElvaRo.RenderingDefinitions.RectangleRD(left, (int)fillTop, right - left, (int)fillHeight);
                // The XOR swaps the fill on a reversed Y axis. Reverse fills there use m_fill, and
                // normal fills use m_fillReverse.
                if (series.m_axisY.m_bReversed ^ reverse)
                {
                    FillRectangle(limitRect, series.m_fillReverse, false);
                }
                else
                {
                    FillRectangle(limitRect, series.m_fill, false);
                }
                // A highlight overlays the whole graph rectangle in one solid colour; the
                // temporary Fill is disposed right after use.
                if (highlighted)
                {
                    Fill highlightFill = new Fill(null);
                    highlightFill.m_color = highlightColor;
                    highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
                    highlightFill.m_enumGradientFillType = GradientFill.Solid;
                    FillRectangle(m_viewXY.m_drawRoundGraphRect, highlightFill, false);
                    highlightFill.Dispose();
                }
                // On a reversed Y axis the exceed colour covers from limitY2 down to the bottom,
                // and the deceed colour covers from the top to limitY1. The 0.5 and 1 offsets let
                // the bands overlap their edges by half a pixel.
                if (series.m_axisY.m_bReversed)
                {
                    m_rdGDI.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(left, limitY2 - 0.5f, right - left, bottom - limitY2 + 1f), series.m_colorExceed);
                    m_rdGDI.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(left, top, right - left, limitY1 - top + 0.5f), series.m_colorDeceed);
                    return;
                }
                // Unreversed example with top 20, limitY2 120, limitY1 200 and bottom 320: exceed
                // covers Y 20 to 120.5, and deceed starts at 199.5 with height 121.
                m_rdGDI.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(left, top, right - left, limitY2 - top + 0.5f), series.m_colorExceed);
                m_rdGDI.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(left, limitY1 - 0.5f, right - left, bottom - limitY1 + 1f), series.m_colorDeceed);
                return;
            }
            // Without limits, the whole graph area gets the chosen fill and no highlight or exceed
            // and deceed bands.
            ElvaRo.RenderingDefinitions.RectangleRD areaRect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, right - left, bottom - top);
            if (series.m_axisY.m_bReversed ^ reverse)
            {
                FillRectangle(areaRect, series.m_fillReverse, false);
                return;
            }
            FillRectangle(areaRect, series.m_fill, false);
        }

        /// <summary>
        /// The three AddToMask overloads forward a rectangle, a shape list or a single shape to the
        /// renderer's clip region. They are used to build the masks above.
        /// </summary>
        private void AddToMask(ElvaRo.RenderingDefinitions.RectangleRD rect)
        {
            m_rdGDI.AddClipRegion(rect);
        }

        private void AddToMask(List<RenderPrimitive> shapes)
        {
            m_rdGDI.AddClipRegion(shapes);
        }

        private void AddToMask(RenderPrimitive shape)
        {
            m_rdGDI.AddClipRegion(shape);
        }

        /// <summary>
        /// Draws nothing when there are no bar series. Horizontal bars go to RenderBarSeries and
        /// vertical bars to DrawBarSeriesGDI; any other orientation draws nothing.
        /// scaleBreakSegment is passed on as given, null by default.
        /// </summary>
        private void DrawBarSeriesOfAxis(AxisX axisX, ElvaRo.RenderingDefinitions.RectangleRD graphRect, global::tasqq scaleBreakSegment = null)
        {
            if (m_viewXY.m_listBarSeries == null || m_viewXY.m_listBarSeries.Count < 1)
            {
                return;
            }
            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
            {
                RenderBarSeries(axisX, graphRect, scaleBreakSegment);
                return;
            }
            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
            {
                DrawBarSeriesGDI(axisX, graphRect, scaleBreakSegment);
            }
        }
    }
}
