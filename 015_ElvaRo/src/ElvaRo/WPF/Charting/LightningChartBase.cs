/*
 * Draws two kinds of XY chart overlay, value-range bands and annotations, through two renderers:
 * m_rd for the chart itself and m_rdGDI for tooltip output. Each band method turns the band's
 * begin and end values into screen coordinates, clamps them and builds one rectangle. Where the
 * band has clip areas, a stencil is set up first; the rectangle is then filled, the title is drawn
 * or dropped, and the stencil is torn down. DrawAnnotationXY works on one part (0 or 1) of an
 * annotation: it binds parent and axes, checks visibility, rebuilds draw data, picks a clip mask,
 * then draws shadow, arrow, fill, border, text and handles. The stencil steps run in a fixed
 * order: clear, draw the base shape, subtract shapes, draw, disable.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws a band whose value range lies on the Y axis, so it runs across the graph width
        /// between two vertical positions. The same routine serves chart drawing (drawToChart true,
        /// through m_rd) and tooltip drawing (through m_rdGDI).
        /// </summary>
        private void DrawYAxisBand(ElvaRo.WPF.Charting.SeriesXY.Band band, bool drawToChart, ElvaRo.WPF.Charting.Axes.AxisX xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter area, double minimum, double maximum, int partIndex, ElvaRo.RenderingDefinitions.RectangleRD graphClip, AxisRange segment, bool setClipFirst, ElvaRo.WPF.Charting.Axes.AxisY yAxis, ElvaRo.RenderingDefinitions.RectangleRD tooltipClip)
        {
            // segTop and segHeight come from the band's own Y axis, even though the coordinate
            // conversion below runs on the yAxis parameter; the clip-area data at 180 gets the
            // same pair.
            float segTop;
            float segHeight;
            band.m_axisY.GetGraphSegmentTopAndHeight(out segTop, out segHeight);
            float bottom;
            float top;
            // The XOR chooses which value becomes top. With a non-reversed axis, Begin 10 and End
            // 20, the condition is false and End feeds top. Reversing the axis, or swapping the
            // values, flips the choice; doing both restores it.
            if (yAxis.m_bReversed ^ band.m_dValueEnd < band.m_dValueBegin)
            {
                top = yAxis.ValueToCoord(band.m_dValueBegin, segTop, segHeight);
                bottom = yAxis.ValueToCoord(band.m_dValueEnd, segTop, segHeight);
            }
            else
            {
                top = yAxis.ValueToCoord(band.m_dValueEnd, segTop, segHeight);
                bottom = yAxis.ValueToCoord(band.m_dValueBegin, segTop, segHeight);
            }
            // Only top is floored, at -rbixc; bottom is handled by the branch that follows.
            if (top < -rbixc) top = -rbixc;
            // A bottom above top is not swapped but forced to 0. For example, top 50 and bottom 30
            // give bottom 0.
            if (bottom < top)
            {
                bottom = 0;
            }
            else if (bottom < 0) bottom = 0;

            // When top lies past rbixc, the band collapses to rbixc..rbixc+1, so a one-unit sliver
            // remains.
            if (rbixc < top)
            {
                top = rbixc; bottom = top + 1;
            }
            if (rbixc < bottom) bottom = rbixc + 1;

            // Only one of two adjustments applies: clamping to the stack segment, or passing both
            // edges through MathRoutines.rblfn.
            if (band.m_bLimitYToStackSegment)
            {
                // The edges are clamped to segTop..segTop+segHeight. With segTop 100 and segHeight
                // 200, a top of 80 becomes 100 and a bottom of 350 becomes 300.
                if (top < segTop) top = segTop;
                if (segTop + segHeight < bottom) bottom = segTop + segHeight;
            }
            else
            {
                top = (float)MathRoutines.rblfn(top);
                bottom = (float)MathRoutines.rblfn(bottom);
            }

            // The height counts both edge rows. Top 10 and bottom 20 give 11.
            float height = bottom - top + 1;

            float left;
            float right;

            bool reversed = xAxis.m_bReversed;

            // The border width is truncated through int: a border of 2.7 becomes 2. DrawXAxisBand
            // keeps the fraction.
            float borderWidth = (int)band.m_dBorderWidth;

            // Within this block, left and right feed only band.m_fCoordTotalRightBottom. The
            // rectangle built at 129 takes its horizontal extent from rbixo, rbixd and rbixp
            // instead.
            if (segment != null)
            {
                float gap = 0;
                var hasScaleBreak = xAxis.HasScaleBreaksInRange(partIndex);
                // A negative ScaleBreakIndex means the segment has no break, and gap stays 0.
                if (0 <= segment.ScaleBreakIndex)
                {
                    gap = (float)xAxis.m_listScaleBreaks[segment.ScaleBreakIndex].m_dGap;
                }
                // The non-short-circuit & evaluates both operands. This branch runs when the
                // band's 2D data is flagged invalid and the axis part has scale breaks. It spans
                // from the coordinate stored by the previous call to the edge of the active range,
                // widened by the gap.
                if (!band.m_bDraw2dDataValid & hasScaleBreak)
                {
                    if (reversed)
                    {
                        left = xAxis.m_activeAxisRange.DrawRectangle.Left - gap - 0.5f;
                        right = band.m_fCoordTotalRightBottom;
                    }
                    else
                    {
                        left = band.m_fCoordTotalRightBottom;
                        right = xAxis.m_activeAxisRange.DrawRectangle.Right + gap;
                    }
                }
                else if (hasScaleBreak)
                {
                    if (reversed)
                    {
                        left = segment.DrawRectangle.Left - gap - 0.5f;
                        right = segment.DrawRectangle.Right;
                    }
                    else
                    {
                        left = segment.DrawRectangle.Left;
                        right = segment.DrawRectangle.Right + gap;
                    }
                }
                else
                {
                    // Without scale breaks, part 0 uses the primary range rectangle and any other
                    // part uses the secondary one.
                    if (partIndex == 0)
                    {
                        left = xAxis.m_rectPrimaryRange.Left;
                        right = xAxis.m_rectPrimaryRange.Right;
                    }
                    else
                    {
                        left = xAxis.m_rectSecondaryRange.Left;
                        right = xAxis.m_rectSecondaryRange.Right;
                    }
                }
                // The edge reached is stored, truncated, for the next call on this band. A
                // reversed axis stores the left edge, otherwise the right one. For example, a
                // right edge of 412.8 is stored as 412.
                if (reversed)
                {
                    band.m_fCoordTotalRightBottom = (int)left;
                }
                else
                {
                    band.m_fCoordTotalRightBottom = (int)right;
                }
            }
            // The flag is cleared on every call. A later call for this band with scale breaks
            // therefore takes the stored-coordinate branch at 79, unless the flag was set in
            // between.
            band.m_bDraw2dDataValid = false;

            // The rectangle's horizontal extent does not depend on the band values. With rbixo 40,
            // rbixd 800 and rbixp 20, it gives X 41 and width 738, ending at 779.
            band.rbnbm = new ElvaRo.RenderingDefinitions.RectangleRD(rbixo + 1, top, rbixd - rbixp - (rbixo) - 2, height);
            // rbnbm is cut to m_viewXY.rblup only when auto title placement is on both for the
            // chart and for this band's title.
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
            {
                band.rbnbm.Intersect(m_viewXY.rblup);
            }

            // fillRect grows vertically by the border width on each side. titleRect is taken from
            // it at this point.
            ElvaRo.RenderingDefinitions.RectangleRD fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(band.rbnbm.X, top - borderWidth, band.rbnbm.Width, height + borderWidth * 2);
            ElvaRo.RenderingDefinitions.RectangleRD titleRect = fillRect;
            ElvaRo.RenderingDefinitions.RectangleRD.Intersect(fillRect, m_viewXY.rblup);
            // Y and Height are put back from titleRect, and the rectangle is widened by the border
            // on each side. With a border of 2, X drops by 2 and Width grows by 4.
            fillRect.Y = titleRect.Y;
            fillRect.Height = titleRect.Height;
            fillRect.X -= borderWidth;
            fillRect.Width += borderWidth * 2;

            // The fill renderers take parallel lists, so rects[0] is paired with fills[0].
            System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> rects = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>();
            rects.Add(fillRect);

            System.Collections.Generic.List<ElvaRo.WPF.Charting.Fill> fills = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Fill>();
            fills.Add(band.m_fill);
            // When setClipFirst is set, the tooltip clip goes onto m_rdGDI before any stencil
            // work, in either drawing mode. Otherwise the tooltip path sets it later, at 200.
            if (setClipFirst)
            {
                m_rdGDI.SetClipRect(tooltipClip);
            }
            // A null list and an empty list are treated alike: no stencil is used.
            bool hasClipAreas = (band.m_aClipAreas != null && 0 < band.m_aClipAreas.Count);
            if (hasClipAreas)
            {
                if (drawToChart)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD[] tmpRects = rects.ToArray();
                    // The stencil rectangle is enlarged only when a visible, non-empty title
                    // exists. tmpRects feeds only the stencil, so the drawn band keeps its size.
                    if (band.m_title != null && band.m_title.m_bVisible && !string.IsNullOrEmpty(band.m_title.m_strTitleText))
                    {
                        var textSize = band.m_title.m_rectTextMeasured;
                        // The title's measured size is cached on the title. A cached height below
                        // 1 counts as not yet measured and triggers a new measurement.
                        if (textSize.Height < 1)
                        {
                            textSize = m_rd.MeasureString(band.m_title.m_strTitleText, band.m_title.m_font);
                            band.m_title.m_rectTextMeasured = textSize;
                        }
                        // If the band is shorter than twice the text height, it grows upward by
                        // the shortfall and downward by the shortfall plus 4. For example, height
                        // 10 and text height 12 give a shortfall of 14, so Y moves up 14 and
                        // height becomes 42.
                        if (tmpRects[0].Height < textSize.Height * 2)
                        {
                            var resizeY = textSize.Height * 2 - tmpRects[0].Height;
                            tmpRects[0].Y -= resizeY;
                            tmpRects[0].Height += resizeY * 2 + 4;
                        }
                    }
                    // The order matters: clear the stencil, mark the rectangles, then cut the clip
                    // areas out. Drawing after this is limited to the marked area minus the clip
                    // areas.
                    m_rd.ClearStencil(rbjad, 0);

                    var titleClip = m_rd.MakeRectListDrawData(tmpRects, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White,
                                                ElvaRo.RenderingDefinitions.Direction.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.White);
                    m_rd.DrawDataAsStencil(titleClip);
                    // Each stencil draw data is disposed right after use; none is kept on the
                    // band.
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(titleClip);

                    var seriesClip = CreateClipAreaData(band, minimum, maximum, segTop, segHeight);
                    m_rd.ClearDataFromStencil(seriesClip);
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(seriesClip);
                }
                else
                {
                    // The tooltip path builds its clip with MakeClipAreasDrawDataGDI instead of rbjue. Its open/close
                    // pair is on m_rdGDI, not m_rd.
                    var tmpClip = MakeClipAreasDrawDataGDI(band, minimum, maximum, segTop, segHeight);
                    // The tooltip stencil starts from rbjfz, excludes the clip shapes, and is
                    // applied before the fill is drawn.
                    m_rdGDI.ClearStencil();
                    m_rdGDI.AddDrawDataToStencil(rbjfz);
                    m_rdGDI.ExcludeDrawDataFromStencil(tmpClip);
                    m_rdGDI.ApplyStencil();
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(tmpClip);
                }
            }
            else
            {
                // Without clip areas, any earlier m_aClipAreasInternal value is reset to null.
                band.m_aClipAreasInternal = null;
            }
            if (!drawToChart && !setClipFirst)
            {
                m_rdGDI.SetClipRect(tooltipClip);
            }
            if (drawToChart)
            {
                // The chart path passes hasClipAreas to the fill routine; the tooltip path always
                // passes false.
                RenderFillRectangles(rects, fills, 0, borderWidth, band.m_color_BorderRD, hasClipAreas);
            }
            else
            {
                DrawRectListColorFilledGDI(rects, fills, 0, borderWidth, band.m_color_BorderRD, false);
            }

            // A hidden title is removed from the auto label locator, so it no longer takes part in
            // label placement.
            if (band.m_title.m_bVisible)
            {
                RenderBandTitle(band, partIndex, graphClip, titleRect, drawToChart);
            }
            else
            {
                m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
            }

            // This teardown mirrors the setup at 153. Without it, the stencil would stay active
            // for whatever is drawn next.
            if (hasClipAreas)
            {
                if (drawToChart)
                {
                    m_rd.ClearStencil(rbjad, 0);
                    m_rd.DisableStencil();
                }
                else
                {
                    m_rdGDI.ClearStencil();
                    m_rdGDI.DisableStencil();
                }
            }
            // The graph clip is restored on the renderer that drew the band.
            if (drawToChart)
            {
                m_rd.SetClipRect(graphClip);
            }
            else
            {
                m_rdGDI.SetClipRect(graphClip);
            }
        }
        /// <summary>
        /// Draws a band whose values lie on the X axis, so it spans vertically between two
        /// horizontal positions. It also records the clipped rectangle in the band's in-range or
        /// out-of-range list, and returns early, after removing the title, when the band is
        /// off-screen.
        /// </summary>
        private void DrawXAxisBand(ElvaRo.WPF.Charting.SeriesXY.Band band, bool drawToChart, ElvaRo.WPF.Charting.Axes.AxisX xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter area, double minimum, double maximum, int partIndex, ElvaRo.RenderingDefinitions.RectangleRD graphClip, AxisRange segment, bool setClipFirst, ElvaRo.RenderingDefinitions.RectangleRD tooltipClip)
        {
            // The scale factor comes from the first page settings of the axis segments and is
            // passed to every coordinate conversion below.
            var graphScale = xAxis.m_segments.PageSettings0.XFactor;

            float graphLeft = rbjex;
            float graphRight = rbixd - rbjez;

            int graphWidth = GetGraphWidth();

            // A segment replaces the default horizontal span. The right edge is the smaller of the
            // graph right and the segment right plus 0.5, truncated. With graph right 780 and
            // segment right 600.2, it becomes 600.
            if (segment != null)
            {
                graphLeft = (int)segment.DrawRectangle.Left;
                graphRight = (int)((graphRight < segment.DrawRectangle.Right) ? graphRight : segment.DrawRectangle.Right + 0.5f);
                graphWidth = (int)(graphRight - graphLeft);
            }

            float start;
            float end;

            // By default the band covers the full rblup height. GetBandSegmentTopAndHeight narrows it only for bands
            // limited to a stack segment, and only when the Y axes exist and are not layered.
            float seg_top = m_viewXY.rblup.Top;
            float seg_height = m_viewXY.rblup.Height;
            if (band.m_bLimitYToStackSegment)
            {
                if ((m_viewXY.AxisLayout.YAxesLayout != YAxesLayout.Layered) && m_viewXY.YAxes != null && m_viewXY.YAxes.Count > 0)
                {
                    GetBandSegmentTopAndHeight(band, ref seg_top, ref seg_height);
                }
            }

            // This is the same XOR pairing as in DrawYAxisBand. On a non-reversed axis with Begin
            // 5 and End 15, start comes from 5 and end from 15.
            if (xAxis.m_bReversed ^ band.m_dValueEnd < band.m_dValueBegin)
            {
                start = (float)xAxis.ValueToCoordInSegment(minimum, xAxis.LogClamp(minimum), xAxis.LogClamp(maximum),
                                          band.m_dValueEnd, graphScale, graphWidth, graphLeft, graphRight);

                end = (float)xAxis.ValueToCoordInSegment(minimum, xAxis.LogClamp(minimum), xAxis.LogClamp(maximum),
                                          band.m_dValueBegin, graphScale, graphWidth, graphLeft, graphRight);
            }
            else
            {
                start = (float)xAxis.ValueToCoordInSegment(minimum, xAxis.LogClamp(minimum), xAxis.LogClamp(maximum),
                                        band.m_dValueBegin, graphScale, graphWidth, graphLeft, graphRight);

                end = (float)xAxis.ValueToCoordInSegment(minimum, xAxis.LogClamp(minimum), xAxis.LogClamp(maximum),
                                          band.m_dValueEnd, graphScale, graphWidth, graphLeft, graphRight);
            }

            // Start is floored at -1. An end before start, or below 0, is forced to 0. A start
            // past rbixd collapses the band to rbixd..rbixd+1.
            if (start < -1)
                start = -1;

            if (end < start)
            {
                end = 0;
            }
            else if (end < 0) end = 0;

            if (rbixd < start)
            {
                start = rbixd;
                end = start + 1;
            }
            if (rbixd < end) end = rbixd + 1;

            // A band wholly outside the margins is not drawn. For example, with rbixd 800 and
            // right margin 30, a start of 775 exceeds 770, so the title is removed and the method
            // returns.
            if (end < m_viewXY.m_iMarginLeft || rbixd - m_viewXY.m_iMarginRight < start)
            {
                m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
                return;
            }

            float borderWidth = (float)band.m_dBorderWidth;

            // The rectangle includes the border on all four sides: with a border of 2, width is
            // end - start + 5.
            ElvaRo.RenderingDefinitions.RectangleRD bandRect = new ElvaRo.RenderingDefinitions.RectangleRD(start - borderWidth, seg_top - borderWidth, end - start + 1 + borderWidth * 2, seg_height + borderWidth * 2);
            // The graph-clip cut is used only for the emptiness test at 321.
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
            {
                bandRect.Intersect(graphClip);
            }
            if (bandRect.Width <= 0 || bandRect.Height <= 0)
            {
                m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
                return;
            }

            // The rectangle is rebuilt without the cut, so the fill, the stencil and the title use
            // the full band extent.
            bandRect = new ElvaRo.RenderingDefinitions.RectangleRD(start - borderWidth, seg_top - borderWidth, end - start + 1 + borderWidth * 2, seg_height + borderWidth * 2);

            System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> rects = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>();
            rects.Add(bandRect);

            System.Collections.Generic.List<ElvaRo.WPF.Charting.Fill> fills = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Fill>();
            fills.Add(band.m_fill);

            if (setClipFirst)
            {
                m_rdGDI.SetClipRect(tooltipClip);
            }

            bool hasClipAreas = (band.m_aClipAreas != null && 0 < band.m_aClipAreas.Count);

            if (hasClipAreas)
            {
                if (drawToChart)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD[] tmpRects = rects.ToArray();
                    if (band.m_title != null && band.m_title.m_bVisible && !string.IsNullOrEmpty(band.m_title.m_strTitleText))
                    {
                        var textSize = band.m_title.m_rectTextMeasured;
                        // Here the cache test looks at Width rather than Height.
                        if (textSize.Width < 1)
                        {
                            textSize = m_rd.MeasureString(band.m_title.m_strTitleText, band.m_title.m_font);
                            band.m_title.m_rectTextMeasured = textSize;
                        }
                        // If the band is narrower than twice the text height, it grows by the
                        // shortfall on each side, with an extra 4 on the left. For example, width
                        // 10 and text height 12 give a shortfall of 14, so X moves left 18 and
                        // width becomes 38.
                        if (tmpRects[0].Width < textSize.Height * 2)
                        {
                            var resizeX = textSize.Height * 2 - tmpRects[0].Width;
                            tmpRects[0].X -= resizeX + 4;
                            tmpRects[0].Width += resizeX * 2;
                        }
                    }

                    m_rd.ClearStencil(rbjad, 0);

                    var titleClip = m_rd.MakeRectListDrawData(tmpRects, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White,
                                                ElvaRo.RenderingDefinitions.Direction.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.White);
                    m_rd.DrawDataAsStencil(titleClip);
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(titleClip);

                    // Inside the clip-area path, GetBandSegmentTopAndHeight runs whether or not the band is limited to
                    // its stack segment. The clip is therefore built from the segment-narrowed
                    // range.
                    GetBandSegmentTopAndHeight(band, ref seg_top, ref seg_height);

                    var seriesClip = CreateClipAreaData(band, minimum, maximum, seg_top, seg_height);
                    m_rd.ClearDataFromStencil(seriesClip);
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(seriesClip);
                }
                else
                {
                    // The tooltip path narrows to the band's segment in the same way before
                    // building its GDI clip.
                    GetBandSegmentTopAndHeight(band, ref seg_top, ref seg_height);

                    var tmpClip = MakeClipAreasDrawDataGDI(band, minimum, maximum, seg_top, seg_height);
                    m_rdGDI.ClearStencil();
                    m_rdGDI.AddDrawDataToStencil(rbjfz);
                    m_rdGDI.ExcludeDrawDataFromStencil(tmpClip);
                    m_rdGDI.ApplyStencil();
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(tmpClip);
                }
            }
            else
            {
                band.m_aClipAreasInternal = null;
            }
            if (!drawToChart && !setClipFirst)
            {
                m_rdGDI.SetClipRect(tooltipClip);
            }
            if (drawToChart)
            {
                // The border width is passed as the raw double cast to float, without truncation.
                RenderFillRectangles(rects, fills, 0, (float)band.m_dBorderWidth, band.m_color_BorderRD, hasClipAreas);
            }
            else
            {
                DrawRectListColorFilledGDI(rects, fills, 0, (float)band.m_dBorderWidth, band.m_color_BorderRD, false);
            }
            // tmp is taken before the graph-clip intersection and is the rectangle handed to
            // RenderBandTitle.
            ElvaRo.RenderingDefinitions.RectangleRD tmp = bandRect;
            bandRect.Intersect(graphClip);
            // Part 0 adds the clipped rectangle to m_rectsInActiveRange; any other part adds it to
            // m_rectsOutOfActiveRange.
            if (partIndex == 0)
            {
                band.m_rectsInActiveRange.Add(bandRect);
            }
            else
            {
                band.m_rectsOutOfActiveRange.Add(bandRect);
            }

            if (band.m_title.m_bVisible)
            {
                RenderBandTitle(band, partIndex, graphClip, tmp, drawToChart);
            }
            else
            {
                m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
            }

            if (hasClipAreas)
            {
                if (drawToChart)
                {
                    m_rd.ClearStencil(rbjad, 0);
                    m_rd.DisableStencil();
                }
                else
                {
                    m_rdGDI.ClearStencil();
                    m_rdGDI.DisableStencil();
                }
            }
        }

        /// <summary>
        /// Builds a stencil for an annotation only when a clip exists. The base is rbjem for
        /// annotations limited inside the graph margins, otherwise m_ddFillWholeArea, with the clip
        /// cut out. The result tells the caller whether a DisableStencil call is owed.
        /// </summary>
        bool ApplyStencilOnAnnotation(ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation, global::ElvaRo.RenderingEngine.DrawData clip)
        {
            if (clip != null)
            {
                m_rd.ClearStencil(rbjad, 0);
                if (annotation.m_bLimitInsideGraphMargins)
                {
                    m_rd.DrawDataAsStencil(rbjem);
                }
                else
                {
                    m_rd.DrawDataAsStencil(m_ddFillWholeArea);
                }
                m_rd.ClearDataFromStencil(clip);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Either non-null argument means a stencil may have been set during arrow drawing, so it
        /// is disabled. Two nulls leave the stencil state untouched.
        /// </summary>
        void DisableAnnotationStencil(global::ElvaRo.RenderingEngine.DrawData area, global::ElvaRo.RenderingEngine.DrawData clip)
        {
            if (area != null || clip != null)
            {
                m_rd.DisableStencil();
            }
        }
        /// <summary>
        /// Draws one part of an XY annotation and returns bounds unchanged once drawing runs. It
        /// returns RectangleRD.Empty when the annotation is not visible for this part, or when a
        /// segment check rejects it.
        /// </summary>
        private ElvaRo.RenderingDefinitions.RectangleRD DrawAnnotationXY(double xCoord, double yCoord, int partIndex, int drawPass, ElvaRo.RenderingDefinitions.RectangleRD bounds, ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation, AxisRange segment = null)
        {
            // The parent, text style and axes are re-bound on every call before anything reads
            // them. The axes come from the stored assign indices through rbnxs and rbnxr.
            if (!annotation.OwnerAndChartValid(m_viewXY))
                annotation.SetNewParent(m_viewXY);

            if (annotation.m_textStyle != null)
            {
                annotation.m_textStyle.SetNewParent(annotation);
            }
            if (annotation.m_axisX == null)
            {
                annotation.rbnxs(annotation.m_iAssignXAxisIndex);
            }
            if (annotation.m_axisY == null)
            {
                annotation.rbnxr(annotation.m_iAssignYAxisIndex);
            }

            if (!annotation.rbqvg(partIndex, drawPass, segment))
            {
                //! The annotation is not visible. Don't draw it and release any resources that might have been allocated for it previously.
                annotation.FreeDrawData(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            }

            if (segment != null)
            {
                // A negative bounds width triggers an overlap test, which annotations limited
                // inside the graph margins fail outright. Otherwise the annotation's rectangle is
                // centred on its location. For example, centre (100,50) and size 40x20 give
                // (80,40,40,20). The rectangle must meet the primary range (part 0) or the
                // secondary range (part 1), with the rotation angle taken into account.
                if (bounds.Width < 0)
                {
                    if (annotation.m_bLimitInsideGraphMargins)
                    {
                        return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    }
                    ElvaRo.RenderingDefinitions.PointFloat segmentCenter = annotation.GetLocationCoordinate(segment.Minimum, segment.Maximum, 0);
                    ElvaRo.RenderingDefinitions.SizeFloat segmentSize = annotation.GetSizeInScreenCoordinates(segment.Minimum, segment.Maximum, 0);
                    ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(segmentCenter.X - segmentSize.Width / 2, segmentCenter.Y - segmentSize.Height / 2, segmentSize.Width, segmentSize.Height);
                    if (annotation.m_axisX != null)
                    {
                        if (partIndex == 0 && !MathRoutines.RectangleIntersect(segmentRect, annotation.m_dAngle, annotation.m_axisX.m_rectPrimaryRange, 0))
                        {
                            return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                        }
                        if (partIndex == 1 && !MathRoutines.RectangleIntersect(segmentRect, annotation.m_dAngle, annotation.m_axisX.m_rectSecondaryRange, 0))
                        {
                            return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                        }
                    }
                }
                // With a segment, draw data is rebuilt on every call. AxisValuesBoundaries sizing
                // passes the segment itself; other sizing passes its minimum and maximum. Without
                // a segment, draw data is rebuilt only when this part's dirty flag is set.
                if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                {
                    annotation.RebuildDrawData(segment, partIndex, false);
                }
                else
                {
                    annotation.RebuildDrawData(segment.Minimum, segment.Maximum, partIndex);
                }
            }
            else if (annotation.m_aIsDrawDataDirty[partIndex])
            {
                annotation.RebuildDrawData(xCoord, yCoord, partIndex);
            }

            Axes.AxisX xAxis = null;
            var clipOnBreak = false;
            var scrollMode = XAxisScrollMode.None;
            if (annotation.m_axisX != null)
            {
                xAxis = annotation.m_axisX;
                scrollMode = xAxis.m_enumScrollMode;
                // Clipping at scale breaks needs all four conditions: breaks in range, the
                // annotation flag, part 0, and no scroll mode.
                clipOnBreak = xAxis.HasScaleBreaksInRange(partIndex) && annotation.m_bClipOnScaleBreak && partIndex == 0 && scrollMode == XAxisScrollMode.None;
            }

            ElvaRo.RenderingDefinitions.RectangleRD drawArea;
            ElvaRo.RenderingDefinitions.RectangleRD arrowArea;

            // The default clip is the whole area, 0,0 to rbixd,rbixc, shared by the body and the
            // arrow.
            drawArea = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, rbixd, rbixc);
            arrowArea = drawArea;

            global::ElvaRo.RenderingEngine.DrawData fillClip = null;
            // With an X axis in None or Scrolling mode, and no break clipping, a margin-limited
            // annotation uses the primary range rectangle as its clip and gets no mask. Every
            // other case goes to CreateAnnotationClipMask, which may also rewrite drawArea and
            // arrowArea.
            if (xAxis != null && ((scrollMode == XAxisScrollMode.None) || (scrollMode == XAxisScrollMode.Scrolling)))
            {
                if (!clipOnBreak && annotation.m_bLimitInsideGraphMargins)
                {
                    drawArea = xAxis.m_rectPrimaryRange;
                    arrowArea = drawArea;
                }
                else
                {
                    fillClip = CreateAnnotationClipMask(partIndex, drawPass, annotation, segment, clipOnBreak, ref drawArea, ref arrowArea, true);
                }
            }
            else
            {
                fillClip = CreateAnnotationClipMask(partIndex, drawPass, annotation, segment, clipOnBreak, ref drawArea, ref arrowArea, true);
            }

            ElvaRo.RenderingDefinitions.PointFloat center;
            ElvaRo.RenderingDefinitions.SizeFloat size;
            ElvaRo.RenderingDefinitions.PointFloat textPoint1;
            ElvaRo.RenderingDefinitions.PointFloat textPoint2;
            global::ElvaRo.RenderingEngine.DrawData shadowArea = null;
            global::ElvaRo.RenderingEngine.DrawData arrowLine = null;
            global::ElvaRo.RenderingEngine.DrawData arrowHead1 = null;
            global::ElvaRo.RenderingEngine.DrawData arrowHead2 = null;
            global::ElvaRo.RenderingEngine.DrawData fillArea = null;
            global::ElvaRo.RenderingEngine.DrawData borderLine = null;
            global::ElvaRo.RenderingEngine.DrawData roundedArea = null;
            global::ElvaRo.RenderingEngine.DrawData firstHandle = null;
            global::ElvaRo.RenderingEngine.DrawData edgeHandle = null;
            global::ElvaRo.RenderingEngine.DrawData[] edgeHandles = null;
            global::ElvaRo.RenderingEngine.DrawData lastHandle = null;

            // Each part keeps its own geometry and draw data. Any partIndex other than 0 reads the
            // set with suffix 1.
            if (partIndex == 0)
            {
                center = annotation.m_pnRenderLocationCoord0;
                size = annotation.m_renderFillSize0;

                textPoint1 = annotation.m_pnTextLocation0;
                textPoint2 = annotation.m_pnTextAnchor0;

                shadowArea = annotation.m_ddShadowFillStencil0;
                arrowLine = annotation.m_ddArrowLineDrawData0;
                arrowHead1 = annotation.m_ddArrowBeginTip0;
                arrowHead2 = annotation.m_ddArrowEndTip0;

                fillArea = annotation.m_ddFillStencil0;

                borderLine = annotation.m_ddBorder0;

                roundedArea = annotation.m_ddBorderFill0;

                firstHandle = annotation.m_ddSelectedStateTargetNib0;
                edgeHandle = annotation.m_ddSelectedStateRotationNib0;
                edgeHandles = annotation.m_aSelectedStateResizeNibsDD0;
                lastHandle = annotation.m_ddSelectedStateAnchorNib0;
            }
            else
            {
                center = annotation.m_pnRenderLocationCoord1;
                size = annotation.m_renderFillSize1;

                textPoint1 = annotation.m_pnTextLocation1;
                textPoint2 = annotation.m_pnTextAnchor1;

                shadowArea = annotation.m_ddShadowFillStencil1;
                arrowLine = annotation.m_ddArrowLineDrawData1;
                arrowHead1 = annotation.m_ddArrowBeginTip1;
                arrowHead2 = annotation.m_ddArrowEndTip1;

                fillArea = annotation.m_ddFillStencil1;

                borderLine = annotation.m_ddBorder1;

                roundedArea = annotation.m_ddBorderFill1;

                firstHandle = annotation.m_ddSelectedStateTargetNib1;
                edgeHandle = annotation.m_ddSelectedStateRotationNib1;
                edgeHandles = annotation.m_aSelectedStateResizeNibsDD1;
                lastHandle = annotation.m_ddSelectedStateAnchorNib1;
            }

            // The shadow is skipped for Arrow style. It is the body rectangle moved by the shadow
            // offset. For example, centre (100,50), size 40x20 and offset (3,4) give
            // (83,44,40,20). It is filled in solid colour inside the shadow stencil, minus the
            // clip.
            if (annotation.m_style != AnnotationStyle.Arrow && annotation.m_shadow.m_bVisible && shadowArea != null)
            {
                ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - size.Width / 2 + annotation.m_shadow.m_offset.m_iX, center.Y - size.Height / 2 + annotation.m_shadow.m_offset.m_iY, size.Width, size.Height);

                m_rd.SetClipRect(drawArea);

                m_rd.EnableAntiAlias(true);
                m_rd.ClearStencil(rbjad, 0);
                m_rd.DrawDataAsStencil(shadowArea);
                m_rd.ClearDataFromStencil(fillClip);

                // The temporary Fill exists only for this one shadow fill and is disposed at 649.
                ElvaRo.WPF.Charting.Fill fill = new ElvaRo.WPF.Charting.Fill(null);

                fill.m_color = annotation.m_shadow.m_color;
                fill.m_enumGradientFillType = ElvaRo.WPF.Charting.GradientFill.Solid;

                FillShape(shadowRect, annotation.m_pnRenderFillAnchor.ToChartType(), fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, ElvaRo.WPF.Charting.BorderType.None, 0, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);

                m_rd.DisableStencil();
                m_rd.EnableAntiAlias(false);

                fill.Dispose();
            }

            // The arrow uses arrowArea, which can differ from drawArea after
            // CreateAnnotationClipMask. Anti-aliasing follows the arrow line style.
            if (arrowLine != null)
            {
                m_rd.SetClipRect(arrowArea);

                var arrowAntialiased = annotation.m_lineStyleArrow.m_enumAntiAliasing != (int)LineAntialias.None;
                if (arrowAntialiased)
                    m_rd.EnableAntiAlias(true);

                // For filled styles, the body's fill area is also cut from the stencil, so the
                // arrow line and heads are not drawn over the body.
                if ((annotation.IsFilledStyle()) && fillArea != null)
                {
                    m_rd.ClearStencil(rbjad, 0);
                    if (annotation.m_bLimitInsideGraphMargins)
                    {
                        m_rd.DrawDataAsStencil(rbjem);
                    }
                    else
                    {
                        m_rd.DrawDataAsStencil(m_ddFillWholeArea);
                    }
                    m_rd.ClearDataFromStencil(fillArea);
                    if (fillClip != null)
                    {
                        m_rd.ClearDataFromStencil(fillClip);
                    }
                }
                else
                {
                    if (fillClip != null)
                    {
                        ApplyStencilOnAnnotation(annotation, fillClip);
                    }
                }

                m_rd.DrawWithDrawData(arrowLine);
                if (arrowHead1 != null)
                {
                    m_rd.DrawWithDrawData(arrowHead1);
                }
                if (arrowHead2 != null)
                {
                    m_rd.DrawWithDrawData(arrowHead2);
                }

                DisableAnnotationStencil(fillArea, fillClip);

                if (arrowAntialiased)
                    m_rd.EnableAntiAlias(false);
            }

            // The body, border, text and handles are drawn unless clipOnBreak holds and rbquy is
            // false.
            m_rd.SetClipRect(drawArea);
            if (!clipOnBreak || annotation.rbquy)
            {
                if (fillArea != null)
                {
                    // Arrow style never shows a border here. Anti-aliasing is on only while the
                    // stencil shape is drawn, and only when no border will be drawn over its edge.
                    var borderVisible = annotation.m_bBorderVisible;
                    if (annotation.m_style == AnnotationStyle.Arrow)
                    {
                        borderVisible = false;
                    }
                    if (!borderVisible)
                    {
                        m_rd.EnableAntiAlias(true);
                    }
                    m_rd.ClearStencil(rbjad, 0);
                    m_rd.DrawDataAsStencil(fillArea);
                    // With a visible border, the rounded styles also add roundedArea to the
                    // stencil.
                    if (borderVisible)
                    {
                        if (roundedArea != null)
                        {
                            if (annotation.m_style == AnnotationStyle.RoundedCallout || annotation.m_style == AnnotationStyle.RoundedRectangle || annotation.m_style == AnnotationStyle.RoundedRectangleArrow)
                            {
                                m_rd.DrawDataAsStencil(roundedArea);
                            }
                        }
                    }
                    if (!borderVisible)
                    {
                        m_rd.EnableAntiAlias(false);
                    }

                    var annotationFill = annotation.m_fill;
                    var fillStyle = annotationFill.m_enumStyle;
                    // A fill style of None, or a style that is not filled, skips the fill. The
                    // else branch then writes back the unchanged style.
                    if (fillStyle != RectFillStyle.None && annotation.IsFilledStyle())
                    {
                        if (fillStyle == RectFillStyle.Bitmap)
                        {
                            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                        }

                        ElvaRo.RenderingDefinitions.RectangleRD fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height);

                        // A centred bitmap is drawn in two steps. The style is switched to
                        // ColorOnly for FillShape, the bitmap is drawn afterwards as a rotated
                        // textured rectangle, and the original style is put back at 773.
                        var centeredBitmap = fillStyle == RectFillStyle.Bitmap && annotationFill.m_bitmapFill != null && annotationFill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Center;
                        if (centeredBitmap == true)
                        {
                            annotationFill.m_enumStyle = RectFillStyle.ColorOnly;
                        }

                        // The clip is cut from the fill stencil just before the fill, so the body
                        // is masked by both its own shape and the clip.
                        m_rd.ClearDataFromStencil(fillClip);
                        FillShape(fillRect, annotation.m_pnRenderFillAnchor.ToChartType(), annotationFill, true, drawArea, annotation.m_dAngle, ElvaRo.WPF.Charting.BorderType.None, 0, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);

                        if (centeredBitmap == true)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD bitmapArea;
                            if (partIndex == 0)
                            {
                                bitmapArea = annotation.m_rectMainBox0;
                            }
                            else
                            {
                                bitmapArea = annotation.m_rectMainBox1;
                            }
                            ElvaRo.RenderingDefinitions.RectangleRD bitmapRect = new ElvaRo.RenderingDefinitions.RectangleRD((int)bitmapArea.Left, (int)bitmapArea.Top, (int)bitmapArea.Width, (int)bitmapArea.Height);

                            // A negative texture handle means none has been created yet. The
                            // texture is made once from the bitmap data and alpha, then reused.
                            if (annotationFill.m_bitmapFill.m_texture < 0)
                            {
                                annotationFill.m_bitmapFill.m_texture = m_rd.CreateTexture(annotationFill.m_bitmapFill.m_bitmapData, annotationFill.m_bitmapFill.m_iImageAlpha);
                            }
                            rbizs = m_rd.DrawRotatedTexturedRect(bitmapRect, bitmapArea, annotationFill.m_bitmapFill.m_texture, (ElvaRo.RenderingDefinitions.BitmapFillLayout)annotationFill.m_bitmapFill.m_enumLayout, annotationFill.m_bitmapFill.m_iImageWidth, annotationFill.m_bitmapFill.m_iImageHeight, annotationFill.m_bitmapFill.m_imageTintColor, annotation.m_dAngle, 0f);
                        }

                        annotationFill.m_enumStyle = fillStyle;

#pragma warning disable 618
                        // A highlight overlay is drawn when the annotation is selected with an
                        // interaction state, or highlighted by code, and its highlight mode is
                        // Blink or Simple.
                        if (((annotation.m_interactionState != (int)Highlight.None && annotation.m_bSelected) || annotation.m_bIsHighlightedByCode) && (annotation.m_mouseHighlight == Highlight.Blink || annotation.m_mouseHighlight == Highlight.Simple))
#pragma warning restore 618
                        {
                            ElvaRo.RenderingDefinitions.ColorRD highlightColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
#pragma warning disable 618
                            if (annotation.m_mouseHighlight == Highlight.Blink)
#pragma warning restore 618
                            {
                                // Blink takes rbiwi as the colour and advances rbixa on each draw;
                                // Simple uses the default highlight gradient colour.
                                highlightColor = rbiwi;
                                rbixa++;
                            }
#pragma warning disable 618
                            else if (annotation.m_mouseHighlight == Highlight.Simple)
#pragma warning restore 618
                            {
                                highlightColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                            }
                            ElvaRo.WPF.Charting.Fill highlightFill = new ElvaRo.WPF.Charting.Fill(null);
                            // The overlay colour gets alpha 100 out of 255, so the fill beneath
                            // stays visible.
                            highlightFill.m_color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, highlightColor);
                            highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
                            highlightFill.m_enumGradientFillType = GradientFill.Solid;

                            FillShape(fillRect, annotation.m_pnRenderFillAnchor.ToChartType(), highlightFill, true, drawArea, annotation.m_dAngle, ElvaRo.WPF.Charting.BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);

                            highlightFill.Dispose();
                        }
                    }
                    else
                    {
                        annotationFill.m_enumStyle = fillStyle;
                    }
                    // The fill stencil is disabled before the border is drawn, so the border is
                    // not limited to the fill shape.
                    m_rd.DisableStencil();
                }

                // The border is drawn only for non-Arrow styles that have border draw data.
                // Anti-aliasing follows the border line style and is switched off afterwards only
                // if it was switched on.
                if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow)
                {
                    if (borderLine != null)
                    {
                        var borderAntialiased = annotation.m_lineStyleBorder.m_enumAntiAliasing != (int)LineAntialias.None;
                        m_rd.EnableAntiAlias(borderAntialiased);

                        DrawAnnotationBorder(partIndex, annotation, borderLine, fillClip);

                        if (borderAntialiased)
                            m_rd.EnableAntiAlias(false);
                    }
                }

                if (!clipOnBreak || annotation.rbquy)
                {
                    // The text is limited by the clip only when a mask exists; the returned flag
                    // decides whether the stencil is disabled afterwards.
                    if (annotation.m_textStyle.m_bVisible)
                    {
                        var textClipped = ApplyStencilOnAnnotation(annotation, fillClip);

                        RenderAnnotationText(annotation, textPoint1, textPoint2);

                        if (textClipped)
                        {
                            m_rd.DisableStencil();
                        }
                    }
                }
                // Handles appear while the annotation is selected or the mouse is over it. They
                // are drawn with anti-aliasing and the same clip stencil as the text.
                if (annotation.m_bSelected || annotation.m_eMouseOverState != global::ElvaRo.WPF.Charting.Annotations.AnnotationBase.MouseOverState.None)
                {
                    m_rd.EnableAntiAlias(true);
                    var handlesClipped = ApplyStencilOnAnnotation(annotation, fillClip);
                    m_rd.SetClipRect(drawArea);
                    if (firstHandle != null)
                    {
                        RenderAnnotationTargetNib(annotation, ref firstHandle, 50);
                    }
                    m_rd.SetClipRect(drawArea);
                    DrawAnnotationEndHandles(annotation, ref edgeHandle, edgeHandles, 50);
                    if (lastHandle != null)
                    {
                        RenderAnnotationAnchorNib(annotation, ref lastHandle, 50);
                    }

                    if (handlesClipped)
                    {
                        m_rd.DisableStencil();
                    }

                    m_rd.EnableAntiAlias(false);
                }
            }

            // Margin-limited annotations leave the renderer with an Empty clip rectangle after
            // drawing.
            if (annotation.m_bLimitInsideGraphMargins)
            {
                m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
            }

            // fillClip is created on each call, and no return lies between its creation and this
            // point, so it is disposed here.
            if (fillClip != null)
            {
                fillClip.Dispose();
            }

            return bounds;
        }

        // The band's stack segment (the three band-clip callers above use it): the segment
        // of the band's own Y axis, as Band's mouse drag reads it; with no axis the full graph values stay.
        private void GetBandSegmentTopAndHeight(ElvaRo.WPF.Charting.SeriesXY.Band band, ref float segmentTop, ref float segmentHeight)
        {
            if (band.m_axisY != null)
            {
                band.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            }
        }
    }
}
