/*
 * Draws the horizontal bar series that belong to one X axis through the GDI path, working through
 * the view's Y axes one at a time. For each Y axis it collects the visible, non-empty bar series
 * bound to both that X axis and that Y axis, and builds bar groups from them. It then positions
 * the groups and fills each series' rectangle list, nauan.fbhix. Drawing runs in three passes:
 * shadows for every collected series, then bar bodies with their labels, then the labels that were
 * held back for stacked bars. Holding those labels back puts them over every bar of the same Y
 * axis. The method also writes shared state: axisY.navde and axisX.navbj/navbk are set from the
 * groups, and each series' fill list, highlight flag and label rectangle are touched and partly
 * restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingEngines.Gdi;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// LanneRen serves as a .NET platform for all the charting requirements.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode
    {
        #region Methods

        /// <summary>
        /// segmentArea is optional; when it is given, its oqoit left and right edges replace the
        /// left margin and lmtct as the horizontal limits for culling labels. A visible bar series
        /// whose X or Y axis index the view does not contain stops the whole draw with a
        /// ChartException.
        /// </summary>
        private void DrawBarSeriesHorizontalGdi(AxisX axisX, RectangleRD graphArea, Lcal segmentArea = null)
        {
            float segmentTop = graphArea.Left;

            // Layered is used when the view has no axis layout object; the layout decides later
            // whether shadows, bars and labels are clipped to a series' own Y segment.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            lmtlq.dyckt(new RectangleRD(0f, 0f, (float)lmtct, (float)lmtcs), 0.0, ColorRD.White, ColorRD.White, 0.0);
            int yAxisCount = (m_viewXY.m_listYAxes == null) ? 0 : m_viewXY.m_listYAxes.Count;
            // For SVG file output, the segment or graph clip is set after the clip-area calls
            // (dyckf, dycke) instead of before them; every other destination sets it first. The
            // shadow pass and the bar pass both follow this order.
            bool setClipFirst = m_dcGDI.botgm != global::ElvaRo.Common.InternalEnums.Destination.FileSVG;

            // Each pass of this loop only handles series whose natkq is this axisY, so a series is
            // collected, laid out and drawn once, under the Y axis it references.
            for (int axisIndex = 0; axisIndex < yAxisCount; axisIndex++)
            {
                AxisY axisY = m_viewXY.m_listYAxes[axisIndex];
                List<BarSeries> seriesList = new List<BarSeries>();
                float segmentHeight;
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                // Holds the length of the longest m_aValues among collected series; e.g. series
                // with 4, 7 and 5 values give 7, which BuildBarGroups receives as the group count
                // bound.
                int maxValueCount = 0;
                // This is the X coordinate of value 0, computed once per Y axis and passed to the
                // LayoutHorizontalBarGroups layout.
                float zeroCoord = axisX.ValueToCoord(0.0, true);
                // opjyy writes this flag by reference for each candidate series; a series for
                // which it comes back true is not collected and gets no rectangles this call.
                bool isEmpty = false;

                int barSeriesCount = (m_viewXY.m_listBarSeries == null) ? 0 : m_viewXY.m_listBarSeries.Count;
                for (int seriesIndex = 0; seriesIndex < barSeriesCount; seriesIndex++)
                {
                    BarSeries barSeries = m_viewXY.m_listBarSeries[seriesIndex];
                    if (barSeries.m_bVisible)
                    {
                        // ChangeParentChartNode runs for every visible series, before the axis
                        // checks and before natkp and natkq are compared.
                        barSeries.ChangeParentChartNode(m_viewXY);
                        if (!m_viewXY.ContainsXAxisIndex(barSeries))
                        {
                            // This X-index check runs for every visible series, including those
                            // drawn against another X axis; the Y-index check below only runs for
                            // series on axisX.
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(89371), false);
                        }

                        if (barSeries.natkp == axisX)
                        {
                            if (!m_viewXY.ContainsYAxisIndex(barSeries))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(89429), false);
                            }

                            if (barSeries.natkq == axisY)
                            {
                                barSeries.opjyy(ref isEmpty);
                                if (!isEmpty)
                                {
                                    // The rectangle list is cleared before layout, so rectangles
                                    // from an earlier draw cannot reach the shadow, bar or label
                                    // passes below.
                                    barSeries.nauan.fbhix.Clear();
                                    seriesList.Add(barSeries);
                                    int valueCount = barSeries.m_aValues.Length;
                                    if (valueCount > maxValueCount)
                                    {
                                        maxValueCount = valueCount;
                                    }
                                }
                            }
                        }
                    }
                }

                List<BarGroup> barGroups = new List<BarGroup>();
                // When BuildBarGroups yields no groups, no layout runs and no rectangles are produced for
                // this axis.
                int groupCount = BuildBarGroups(seriesList, maxValueCount, ref barGroups);
                // These two fields are reset for each Y axis and set only when groups exist. With
                // several Y axes, the values left after the loop come from the last Y axis, and
                // they are null if that axis had no groups.
                axisX.navbj = null;
                axisX.navbk = null;
                if (0 < groupCount)
                {
                    axisY.navde = barGroups;
                    // bottomY is lmtcs minus the bottom margin; e.g. lmtcs 400 with
                    // m_iMarginBottom 30 gives 370. SetBarGroupCentersY uses it to place the group
                    // centres, and its returned groupSize feeds the layout, so the centres must be
                    // set before LayoutHorizontalBarGroups runs.
                    int bottomY = lmtcs - m_viewXY.m_iMarginBottom;
                    int groupSize = SetBarGroupCentersY(axisY, groupCount, barGroups, bottomY);
                    LayoutHorizontalBarGroups(axisX, axisY, groupCount, zeroCoord, barGroups, groupSize, segmentArea);
                    axisX.navbj = barGroups[0];
                    axisX.navbk = barGroups[barGroups.Count - 1];
                }

                // The graph area edges are cached for the overlap tests used by shadow and label
                // culling.
                float areaLeft = graphArea.Left;
                float areaRight = graphArea.Right;
                float areaTop = graphArea.Top;
                float areaBottom = graphArea.Bottom;

                // This first pass draws shadows only, for all series of this Y axis, before any
                // bar body. When m_bApplyZIndex is set, both passes use the same m_iZIndex order;
                // LINQ OrderBy is stable, so series with equal z keep their list order.
                foreach (BarSeries series in m_viewXY.m_bApplyZIndex ? seriesList.OrderBy((BarSeries s) => s.m_iZIndex).ToList() : seriesList)
                {
                    int rectCount = series.nauan.fbhix.Count;
                    // Because of the axis check above, natkq here equals axisY; segmentTop and
                    // segmentHeight now hold that axis' segment.
                    series.natkq.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    DrawDataGdi clipArea = null;
                    if (series.m_aClipAreas != null)
                    {
                        clipArea = MakeClipAreasDrawDataGdi(series, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                    }

                    if (series.m_shadow.m_bVisible)
                    {
                        // The rectangle returned by dyckz is held here and passed back to dycla
                        // once the shadows are drawn, so the clip set below does not carry into
                        // the next series.
                        RectangleRD previousClip = lmtlq.dyckz();
                        RectangleRD[] shadowRects = new RectangleRD[rectCount];
                        for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
                        {
                            RectangleRD rect = series.nauan.fbhix[rectIndex];
                            // A shadow is kept when the span covered by the bar and its shifted
                            // copy overlaps the graph area on both axes. Example: bar Left 10,
                            // Right 50, offset X 5, areaLeft 52: Math.Max(55, 50) = 55 is not
                            // below 52, so the shadow is kept.
                            if (!(Math.Max(rect.Right + series.m_shadow.m_offset.m_iX, rect.Right) < areaLeft
                                || areaRight < Math.Min(rect.Left, rect.Left + series.m_shadow.m_offset.m_iX)
                                || Math.Max(rect.Bottom, rect.Bottom + series.m_shadow.m_offset.m_iY) < areaTop
                                || areaBottom < Math.Min(rect.Top, rect.Top + series.m_shadow.m_offset.m_iY)))
                            {
                                shadowRects[rectIndex].X = rect.X + series.m_shadow.m_offset.m_iX;
                                shadowRects[rectIndex].Y = rect.Y + series.m_shadow.m_offset.m_iY;
                                shadowRects[rectIndex].Width = rect.Width;
                                shadowRects[rectIndex].Height = rect.Height;
                            }
                            else
                            {
                                // A rejected shadow gets zero width rather than being dropped. The
                                // array keeps one entry per bar, so index i still matches
                                // fbhix[i]; its other fields keep the default zero of a new array.
                                shadowRects[rectIndex].Width = 0f;
                            }
                        }

                        DrawDataGdi shadowData = lmtlq.dyclj(shadowRects, series.m_shadow.color, series.m_shadow.color, Direction.None, 0f, series.m_shadow.color);
                        RectangleRD shadowClip;
                        // Shadows are narrowed to the series' Y segment only in the Stacked
                        // layout, while bars and labels are also narrowed in Segmented; the
                        // segment rectangle is intersected with the graph area so it never reaches
                        // outside it.
                        if (series.m_bLimitYToStackSegment && yAxesLayout == YAxesLayout.Stacked)
                        {
                            RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                            segmentRect.Intersect(graphArea);
                            shadowClip = segmentRect;
                        }
                        else
                        {
                            shadowClip = graphArea;
                        }

                        if (setClipFirst)
                        {
                            lmtlq.dycla(shadowClip);
                        }

                        if (clipArea != null)
                        {
                            lmtlq.dyckf(clipArea);
                            lmtlq.dycke();
                        }

                        if (!setClipFirst)
                        {
                            lmtlq.dycla(shadowClip);
                        }

                        // The shadow DrawDataGdi built above uses the shadow colour for every
                        // colour argument and Direction.None.
                        lmtlq.dyckj(shadowData, true);
                        lmtlq.dycla(previousClip);
                    }
                    else
                    {
                        // A series without a visible shadow gets nauam set to null during this
                        // pass.
                        series.nauam = null;
                    }
                }

                // These five lists run in parallel: entry i in each describes one label held back
                // until every series of this Y axis has drawn its bars. Labels are held back only
                // when stacking is not None and the horizontal alignment is not BarCenter.
                List<List<BatchTextDrawItem>> deferredTexts = new List<List<BatchTextDrawItem>>();
                List<BarSeries> deferredSeries = new List<BarSeries>();
                List<RectangleRD> deferredBounds = new List<RectangleRD>();
                List<RectangleRD> deferredClips = new List<RectangleRD>();
                List<bool> deferredRestoreClip = new List<bool>();

                foreach (BarSeries series in m_viewXY.m_bApplyZIndex ? seriesList.OrderBy((BarSeries s) => s.m_iZIndex).ToList() : seriesList)
                {
                    float seriesTop;
                    series.natkq.GetGraphSegmentTopAndHeight(out seriesTop, out segmentHeight);
                    DrawDataGdi clipArea = null;
                    if (series.m_aClipAreas != null)
                    {
                        // The clip areas come from the X axis range and the series' own Y segment,
                        // read just above into seriesTop and segmentHeight.
                        clipArea = MakeClipAreasDrawDataGdi(series, axisX.m_dMinimum, axisX.m_dMaximum, seriesTop, segmentHeight);
                    }

                    // The current clip is saved here and handed back to dycla after all of this
                    // series' bars and labels are drawn.
                    RectangleRD previousClip = lmtlq.dyckz();
                    bool highlighted = series.IsHighlighted();
                    if (highlighted)
                    {
                        series.m_clrBorderBuffered.CalculateGradient(ColorRD.Black, 50.0);
                    }

                    // natjj records whether the series was drawn highlighted in this pass.
                    series.natjj = highlighted;
                    int rectCount = series.nauan.fbhix.Count;
                    if (0 < rectCount)
                    {
                        // The fill list is grown to one fill per rectangle, each made by
                        // Fill.HandleFill from the series fill; e.g. 5 rectangles with 3 fills add
                        // 2.
                        while (series.nauan.fbhiz.Count < rectCount)
                        {
                            series.nauan.fbhiz.Add(Fill.HandleFill(series.m_fill, true));
                        }

                        // When fills outnumber rectangles, rknub is called with the index of the
                        // first surplus fill and the surplus count.
                        if (series.nauan.fbhiz.Count > series.nauan.fbhix.Count)
                        {
                            for (int fillIndex = series.nauan.fbhix.Count; fillIndex < series.nauan.fbhiz.Count; fillIndex++)
                            {
                                series.rknub(series.nauan.fbhix.Count, series.nauan.fbhiz.Count - series.nauan.fbhix.Count);
                            }
                        }

                        // The original colours are saved before highlighting tints the per-bar
                        // fills, then written back after DrawStacks draws. This keeps the tint from
                        // carrying into the next draw.
                        int fillCount = series.nauan.fbhiz.Count;
                        ColorRD color1 = series.m_fill.m_color;
                        ColorRD color2 = series.m_fill.m_colorGradient;
                        ColorRD backColor = series.m_fill.m_bitmapFill.m_imageTintColor;
                        GradientFill gradientFillType = series.m_fill.m_enumGradientFillType;
                        if (highlighted)
                        {
                            // In Blink mode, lmtcq is incremented once for each highlighted series
                            // drawn. Every per-bar fill is then mixed 50 percent toward lmtby, and
                            // each fill also takes the series' gradient type.
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                lmtcq++;
                                for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                                {
                                    series.nauan.fbhiz[fillIndex].m_color = color1.CalculateGradient(lmtby, 50.0);
                                    series.nauan.fbhiz[fillIndex].m_colorGradient = color2.CalculateGradient(lmtby, 50.0);
                                    series.nauan.fbhiz[fillIndex].m_bitmapFill.m_imageTintColor = backColor.CalculateGradient(lmtby, 50.0);
                                    series.nauan.fbhiz[fillIndex].m_enumGradientFillType = gradientFillType;
                                }
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                // In Simple mode, every per-bar fill is mixed 50 percent toward
                                // DefaultColors.SimpleHighlightGradient instead.
                                for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                                {
                                    series.nauan.fbhiz[fillIndex].m_color = color1.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    series.nauan.fbhiz[fillIndex].m_colorGradient = color2.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    series.nauan.fbhiz[fillIndex].m_bitmapFill.m_imageTintColor = backColor.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    series.nauan.fbhiz[fillIndex].m_enumGradientFillType = gradientFillType;
                                }
                            }
                        }

                        RectangleRD seriesClip;
                        // Bars are clipped to the series' Y segment, cut to the graph area, when
                        // the series limits Y to its segment and the layout is Stacked or
                        // Segmented; otherwise they are clipped to the whole graph area.
                        if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                            segmentRect.Intersect(graphArea);
                            seriesClip = segmentRect;
                        }
                        else
                        {
                            seriesClip = graphArea;
                        }

                        if (setClipFirst)
                        {
                            lmtlq.dycla(seriesClip);
                        }

                        if (clipArea != null)
                        {
                            lmtlq.dyckf(clipArea);
                            lmtlq.dycke();
                        }

                        if (!setClipFirst)
                        {
                            lmtlq.dycla(seriesClip);
                        }

                        // DrawStacks receives the rectangle list and the fill list together, which
                        // is why the fill count was matched to the rectangle count above. It also
                        // gets the series border width, the buffered border colour and an inner
                        // border.
                        DrawStacks(series.nauan.fbhix, series.nauan.fbhiz, 0, (float)series.m_dBorderWidth, series.m_clrBorderBuffered, false, BorderType.Inner);
                        if (highlighted)
                        {
                            // Only the colours changed by highlighting are written back; the
                            // gradient type copied into each fill is left as set.
                            series.m_fill.m_color = color1;
                            series.m_fill.m_colorGradient = color2;
                            for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                            {
                                series.nauan.fbhiz[fillIndex].m_color = color1;
                                series.nauan.fbhiz[fillIndex].m_colorGradient = color2;
                                series.nauan.fbhiz[fillIndex].m_bitmapFill.m_imageTintColor = backColor;
                            }
                        }
                    }

                    // The label loop visits every rectangle, but bars narrower than one pixel get
                    // no label.
                    for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
                    {
                        RectangleRD barRect = series.nauan.fbhix[rectIndex];
                        if (barRect.Width < 1f)
                        {
                            continue;
                        }

                        // fbhja maps a rectangle to the value whose label it shows, and a negative
                        // entry means the rectangle's own index. E.g. rectIndex 3 with fbhja[3] =
                        // 1 labels m_aValues[1]; with -1 it labels m_aValues[3].
                        int labelIndex = series.nauan.fbhja[rectIndex];
                        if (labelIndex < 0)
                        {
                            labelIndex = rectIndex;
                        }

                        // A label is skipped when the label style is hidden or the value's Text is
                        // null or empty.
                        if (!(series.m_labelStyle.m_bVisible && series.m_aValues[labelIndex].Text != null && series.m_aValues[labelIndex].Text.Length > 0))
                        {
                            continue;
                        }

                        double value = series.m_aValues[labelIndex].Value;
                        Alignment horizontalAlign = Alignment.Center;
                        Alignment verticalAlign = Alignment.Center;
                        // If the vertical alignment matches none of the five modes below, labelY
                        // stays 0 and the label is vertically centred on it.
                        int labelX = 0;
                        float labelY = 0f;
                        bool limitToSegment = false;

                        // BarTop anchors the label to the bar's top edge: outside, it moves up by
                        // the distance with Near alignment; inside, it moves down with Far. An
                        // Outer border adds its width. E.g. Y 100.4, distance 4, Outer width 2,
                        // outside: 100 - 4 - 2 = 94.
                        if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
                        {
                            labelY = MathRoutines.RoundToInt(barRect.Y);
                            if (series.m_labelStyle.m_bOutside)
                            {
                                verticalAlign = Alignment.Near;
                                labelY -= series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else
                            {
                                verticalAlign = Alignment.Far;
                                labelY += series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                        }
                        else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                        {
                            // The label is centred on the bar's middle row; e.g. Y 100 and height
                            // 20 give 110.
                            labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2f);
                            verticalAlign = Alignment.Center;
                        }
                        else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                        {
                            // BarBottom mirrors BarTop from the bottom edge: outside moves down
                            // with Far, inside moves up with Near.
                            labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height);
                            if (series.m_labelStyle.m_bOutside)
                            {
                                verticalAlign = Alignment.Far;
                                labelY += series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else
                            {
                                verticalAlign = Alignment.Near;
                                labelY -= series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                        }
                        else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                        {
                            // StackSegmentTop anchors the label to the Y segment's top instead of
                            // the bar. It sets limitToSegment, so the current clip is saved before
                            // the label and restored after it.
                            limitToSegment = true;
                            labelY = segmentTop;
                            if (series.m_labelStyle.m_bOutside)
                            {
                                verticalAlign = Alignment.Near;
                                labelY -= series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else
                            {
                                verticalAlign = Alignment.Far;
                                labelY += series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                        }
                        else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                        {
                            limitToSegment = true;
                            // StackSegmentBottom anchors the label to the segment's bottom edge,
                            // segmentTop + segmentHeight, with the same outside and inside rules
                            // as BarBottom.
                            labelY = segmentTop + segmentHeight;
                            if (series.m_labelStyle.m_bOutside)
                            {
                                verticalAlign = Alignment.Far;
                                labelY += series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else
                            {
                                verticalAlign = Alignment.Near;
                                labelY -= series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                        }

                        bool deferLabel = false;
                        if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                        {
                            // BarCenter places the label at the bar's horizontal middle; e.g. X 40
                            // and width 60 give 70.
                            labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2f);
                            horizontalAlign = Alignment.Center;
                        }
                        else
                        {
                            bool atBarStart;
                            if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
                            {
                                // Without stacking, which end is used depends on the alignment,
                                // axis reversal and the value's sign. E.g. BarLeft on a
                                // non-reversed axis uses barRect.X for 5 but the far end for -5,
                                // since a negative bar grows the other way.
                                atBarStart = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.natkp.m_bReversed && 0.0 <= value)
                                    || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && series.natkp.m_bReversed && value < 0.0)
                                    || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.natkp.m_bReversed && 0.0 <= value)
                                    || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && !series.natkp.m_bReversed && value < 0.0);
                            }
                            else
                            {
                                // With stacking the value's sign is ignored, and the label is held
                                // back for the deferred pass.
                                atBarStart = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.natkp.m_bReversed)
                                    || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.natkp.m_bReversed);
                                deferLabel = true;
                            }

                            if (atBarStart)
                            {
                                // At the bar's start, an outside label moves left by the distance
                                // with Near alignment, and an inside label moves right with Far.
                                // Border widths are truncated to int here, while the vertical code
                                // adds them as float.
                                labelX = MathRoutines.RoundToInt(barRect.X);
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    horizontalAlign = Alignment.Near;
                                    labelX -= series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    horizontalAlign = Alignment.Far;
                                    labelX += series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelX += (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else
                            {
                                // At the bar's end, the rules mirror the start: outside moves
                                // right with Far, inside moves left with Near.
                                labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width);
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    horizontalAlign = Alignment.Far;
                                    labelX += series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelX += (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    horizontalAlign = Alignment.Near;
                                    labelX -= series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                        }

                        // The style offset is added last, after alignment and distance, so it
                        // shifts the label in every mode.
                        labelX += series.m_labelStyle.m_offset.m_iX;
                        labelY += series.m_labelStyle.m_offset.m_iY;
                        // lmtlu is only a default; the clip saved here is handed back to dycla
                        // only when limitToSegment is set.
                        RectangleRD restoreClip = lmtlu;
                        if (limitToSegment)
                        {
                            restoreClip = lmtlq.dyckz();
                        }

                        List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
                        // Labels use the style font at 90 percent size; e.g. size 10 gives 9.
                        SharedFont labelFont = new SharedFont(series.m_labelStyle.m_font, series.m_labelStyle.m_font.Size * 0.9f);
                        // m_rectText is replaced by the measured text size so the text item (which
                        // takes it by reference) and labelBounds use it. The saved value is
                        // written back at the end of the visible-label branch.
                        RectangleRD savedBoundingRect = series.m_labelStyle.m_rectText;
                        series.m_labelStyle.m_rectText = lmtgt(series.m_aValues[labelIndex].Text, labelFont);
                        BatchTextDrawItem textItem = new BatchTextDrawItem(series, null, series.m_aValues[labelIndex].Text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont, series.m_labelStyle.m_color, (ElvaRo.RenderingDefinitions.Alignment)horizontalAlign, (ElvaRo.RenderingDefinitions.Alignment)verticalAlign, series.m_labelStyle.m_dAngle, ref series.m_labelStyle.m_rectText);
                        textItem.m_rectFTextMeasured = lmtgt(series.m_aValues[labelIndex].Text, labelFont);
                        ElvaRo.RenderingDefinitions.PointFloat labelCenter = ibimb(textItem, lmtgt);
                        // labelBounds is a box of the measured size centred on the point from
                        // ibimb; e.g. centre (200, 50) with a 40 by 12 box gives (180, 44, 40,
                        // 12).
                        RectangleRD labelBounds = new RectangleRD(labelCenter.X - series.m_labelStyle.m_rectText.Width / 2f, labelCenter.Y - series.m_labelStyle.m_rectText.Height / 2f, series.m_labelStyle.m_rectText.Width, series.m_labelStyle.m_rectText.Height);
                        float rightLimit = lmtct;
                        float leftLimit = m_viewXY.m_iMarginLeft;
                        if (segmentArea != null)
                        {
                            leftLimit = segmentArea.oqoit.Left;
                            rightLimit = segmentArea.oqoit.Right;
                        }

                        // A label is culled when it lies right of rightLimit, ends left of 0,
                        // starts left of leftLimit, or falls fully above or below the graph area.
                        // E.g. with leftLimit 60, a label whose Left is 55 is culled even though
                        // most of it is visible.
                        if (!(labelBounds.Right < 0f || rightLimit < labelBounds.Left || labelBounds.Left < leftLimit || labelBounds.Bottom < areaTop || areaBottom < labelBounds.Top))
                        {
                            if (deferLabel)
                            {
                                // Deferred entries store the series, box, saved clip and restore
                                // flag now; the text items are added at the matching index further
                                // down, in the same branch.
                                deferredSeries.Add(series);
                                deferredBounds.Add(labelBounds);
                                deferredClips.Add(restoreClip);
                                deferredRestoreClip.Add(limitToSegment);
                            }
                            else
                            {
                                // The label background is clipped to its own box, cut to the
                                // series' Y segment when the series limits Y to it, and drawn with
                                // its centre as pivot at the label angle.
                                if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                {
                                    RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                                    segmentRect.Intersect(labelBounds);
                                    lmtlq.dycla(segmentRect);
                                }
                                else
                                {
                                    lmtlq.dycla(labelBounds);
                                }

                                DrawRectFillRotatedBorderedGDI(labelBounds, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.natrc, series.m_labelStyle.m_dAngle, ChartExtensions.ToBorderKind(series.m_labelStyle.m_border.m_style), (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.m_color1, series.m_labelStyle.m_border.m_color2);
                            }

                            // Shadow text items go before the label's own item in the batch.
                            if (series.m_labelStyle.m_shadow != null)
                            {
                                textItems.AddRange(series.m_labelStyle.m_shadow.CreateShadowStackItems(textItem));
                            }

                            textItems.Add(textItem);
                            if (deferLabel)
                            {
                                deferredTexts.Add(textItems);
                            }
                            else
                            {
                                // The text batch is clipped to the graph area, or to the segment
                                // within it, which is wider than the clip used for the label box.
                                if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                {
                                    RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                                    segmentRect.Intersect(graphArea);
                                    lmtlq.dycla(segmentRect);
                                }
                                else
                                {
                                    lmtlq.dycla(graphArea);
                                }

                                lmtlq.dyckv(textItems);
                            }

                            series.m_labelStyle.m_rectText = savedBoundingRect;
                        }

                        if (limitToSegment)
                        {
                            lmtlq.dycla(restoreClip);
                        }
                    }

                    // After all labels of the series, the clip saved at the start of this series
                    // is restored and the series' draw data is released with FreeDrawData(false).
                    lmtlq.dycla(previousClip);
                    series.FreeDrawData(false);
                }

                // The deferred pass repeats the immediate label sequence: clip to the box and draw
                // the background, clip to the graph or segment area and draw the text, then
                // restore the clip if needed.
                int deferredCount = deferredSeries.Count;
                for (int deferredIndex = 0; deferredIndex < deferredCount; deferredIndex++)
                {
                    BarSeries series = deferredSeries[deferredIndex];
                    // If natkq is still null after ChangeParentChartNode, segmentTop keeps the value left by the
                    // previous iteration.
                    if (series.natkq == null)
                    {
                        series.ChangeParentChartNode(m_viewXY);
                    }

                    // The segment is read from the series' own Y axis when natkq is set, so
                    // segment-limited clips match that axis.
                    if (series.natkq != null)
                    {
                        series.natkq.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    }

                    RectangleRD labelBounds = deferredBounds[deferredIndex];
                    List<BatchTextDrawItem> textItems = deferredTexts[deferredIndex];
                    bool restore = deferredRestoreClip[deferredIndex];
                    RectangleRD restoreClip = deferredClips[deferredIndex];
                    if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                    {
                        RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                        segmentRect.Intersect(labelBounds);
                        lmtlq.dycla(segmentRect);
                    }
                    else
                    {
                        lmtlq.dycla(labelBounds);
                    }

                    DrawRectFillRotatedBorderedGDI(labelBounds, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.natrc, series.m_labelStyle.m_dAngle, ChartExtensions.ToBorderKind(series.m_labelStyle.m_border.m_style), (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.m_color1, series.m_labelStyle.m_border.m_color2);
                    if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                    {
                        RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                        segmentRect.Intersect(graphArea);
                        lmtlq.dycla(segmentRect);
                    }
                    else
                    {
                        lmtlq.dycla(graphArea);
                    }

                    lmtlq.dyckv(textItems);
                    // The clip saved for segment-anchored labels is restored only for entries that
                    // were flagged when deferred.
                    if (restore)
                    {
                        lmtlq.dycla(restoreClip);
                    }
                }
            }
        }

        #endregion Methods
    }
}
