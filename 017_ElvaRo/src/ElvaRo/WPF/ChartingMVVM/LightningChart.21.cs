/*
 * Draws the bar series of the XY view that belong to one X axis, handling each Y axis in turn. For
 * each Y axis it collects the visible, non-excluded bar series bound to that X/Y pair. It then
 * lets mtviu, mtvip and mtvil lay out slots and bar rectangles, and runs three passes over the
 * collected series: shadows, bar fills with borders, and value labels. Labels aligned to BarTop or
 * BarBottom while stacking is on are queued in parallel lists and drawn after every bar of the
 * axis, so later bars cannot cover them. The renderer m_rd holds a current clip that each pass
 * changes and then writes back to the clip read at entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// When resetBarRects is true, each collected series has its rectangle list and value-index
        /// list emptied before layout. A non-null xRange replaces the axis minimum and maximum as
        /// the X span handed to layout and to the clip-mask builder mtvoc.
        /// </summary>
        private void RenderBarSeries(AxisX axisX, RectangleRD graphArea, bool resetBarRects, jjkut xRange = null)
        {
            // Filled again for every Y axis by GetGraphSegmentTopAndHeight. They feed the zero
            // level, the segment clip rectangle and segment-relative label placement.
            float segmentTop = 0f;
            float segmentHeight = 0f;
            double xMin = axisX.m_dMinimum;
            double xMax = axisX.m_dMaximum;
            // With xRange given, its mtsha/mtshb bounds are used everywhere below instead of the
            // axis's own minimum and maximum.
            if (xRange != null)
            {
                xMin = xRange.mtsha;
                xMax = xRange.mtshb;
            }
            // The renderer's clip at entry. It is written back after each shadow draw and after
            // each series' labels, so one series' clip changes do not carry over to the next.
            RectangleRD originalClip = m_rd.mttdu();
            // A null Y-axis list counts as zero axes, so the method then draws nothing.
            int yAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
            for (int yAxisIndex = 0; yAxisIndex < yAxisCount; yAxisIndex++)
            {
                AxisY axisY = m_viewXY.m_listYAxes[yAxisIndex];
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                List<BarSeries> barsOfAxis = new List<BarSeries>();
                int maxValueCount = 0;
                // Value 0 converted through mucxg within this axis's segment. It is passed to
                // mtvil as the level bars are laid out from.
                float zeroLevel = axisY.mucxg(0d, segmentTop, segmentHeight);
                // Set by muaob for each candidate series. When it reads true, that series is left
                // out of layout and of every drawing pass.
                bool excluded = false;

                int barSeriesCount = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;
                // Collection pass: the series kept here are the only ones laid out and drawn for
                // this Y axis.
                for (int seriesIndex = 0; seriesIndex < barSeriesCount; seriesIndex++)
                {
                    BarSeries series = m_viewXY.m_listBarSeries[seriesIndex];
                    // Hidden series are skipped entirely. They get no axis checks, no layout and
                    // no drawing.
                    if (series.m_bVisible)
                    {
                        if (!series.muant(m_viewXY))
                        {
                            series.muegn(m_viewXY);
                        }
                        // This check runs before the X-axis match, so any visible series failing
                        // mtybr aborts the whole render with a ChartException, even if it belongs
                        // to another X axis.
                        if (!m_viewXY.mtybr(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(94502), false);
                        }
                        // Only series whose mtwmv is the X axis being drawn go on; the second axis
                        // check and its exception apply only to them.
                        if (series.mtwmv == axisX)
                        {
                            if (!m_viewXY.mtybs(series))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(94561), false);
                            }
                            // Series on another Y axis, or with a null value array, are skipped
                            // for this axis.
                            if (series.mtwmw == axisY && series.m_aValues != null)
                            {
                                series.muaob(ref excluded);
                                if (!excluded)
                                {
                                    barsOfAxis.Add(series);
                                    // Clears mtwys, the bar rectangles, and mtwyv, the
                                    // per-rectangle value indices, so layout rebuilds them from
                                    // scratch.
                                    if (resetBarRects)
                                    {
                                        series.mtzpn(graphArea);
                                        series.mtzpf.mtwys.Clear();
                                        series.mtzpf.mtwyv.Clear();
                                    }
                                    // Tracks the longest value array among kept series. For
                                    // example, lengths 3, 5 and 4 give maxValueCount 5, which is
                                    // passed to mtviu.
                                    int valueCount = series.m_aValues.Length;
                                    if (valueCount > maxValueCount)
                                    {
                                        maxValueCount = valueCount;
                                    }
                                }
                            }
                        }
                    }
                }

                List<jjkuc> barPositions = new List<jjkuc>();
                // mtviu fills barPositions and returns the number of slots; a result of 0 means no
                // column width and no bar layout for this axis.
                int slotCount = mtviu(barsOfAxis, maxValueCount, ref barPositions, xMin, xMax);
                // Cleared first so an axis that gets no slots this time keeps no first/last
                // entries from an earlier render.
                axisY.mudcn = null;
                axisY.mudco = null;
                if (0 < slotCount)
                {
                    axisY.mudht = barPositions;
                    // The integer column width from mtvip depends on the slot count and positions.
                    // mtvil then uses it with the segment bounds and zero level.
                    int columnWidth = mtvip(axisX, slotCount, barPositions, xRange);
                    mtvil(axisX, segmentTop, segmentHeight, axisY, columnWidth, slotCount, zeroLevel, barPositions);
                    // Holds the first and last laid-out positions on the Y axis; they are only set
                    // when at least one slot exists.
                    axisY.mudcn = barPositions[0];
                    axisY.mudco = barPositions[barPositions.Count - 1];
                }
                // Graph-area edges cached for the off-area tests on shadows and labels.
                float areaLeft = graphArea.Left;
                float areaRight = graphArea.Right;
                float areaTop = graphArea.Top;
                float areaBottom = graphArea.Bottom;
                // Layered is assumed when no axis layout object exists. Only Stacked or Segmented
                // layouts, together with m_bLimitYToStackSegment, confine drawing to the axis
                // segment.
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                {
                    yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                }

                // Shadow pass. With m_bApplyZIndex, series are drawn in ascending ZIndex; OrderBy
                // is stable, so equal ZIndex values keep collection order.
                foreach (BarSeries series in m_viewXY.m_bApplyZIndex ? barsOfAxis.OrderBy(bar => bar.ZIndex).ToList() : barsOfAxis)
                {
                    // Runs for every drawn series whether or not resetBarRects was set.
                    series.mtzpn(graphArea);
                    jjksk clipMask = null;
                    // When clip areas exist, mtvoc builds a mask from the X span and segment, and
                    // mttdh and mttdg are issued. Every mask made here is passed to jjksk.mtsbk at
                    // the end of the iteration.
                    bool hasClipAreas = series.m_aClipAreas != null;
                    if (hasClipAreas)
                    {
                        clipMask = mtvoc(series, xMin, xMax, segmentTop, segmentHeight);
                        m_rd.mttdh(mtuuc, 0);
                        m_rd.mttdg(mtuyl);
                    }
                    else
                    {
                        // Without clip areas, muanm is cleared on the series.
                        series.muanm = null;
                    }
                    if (series.m_shadow.m_bVisible)
                    {
                        m_rd.mttdv(graphArea);
                        // A null mtzpf makes the whole method return here, so remaining series and
                        // remaining Y axes are not drawn in this call.
                        if (series.mtzpf == null)
                        {
                            return;
                        }
                        // One shadow rectangle per bar rectangle keeps indices aligned with mtwys.
                        RectangleRD[] shadowRects = new RectangleRD[series.mtzpf.mtwys.Count];
                        for (int rectIndex = 0; rectIndex < series.mtzpf.mtwys.Count; rectIndex++)
                        {
                            RectangleRD barRect = series.mtzpf.mtwys[rectIndex];
                            // A bar counts as outside only when both the bar and its offset copy
                            // lie past the same edge. For example, with areaLeft 50, a bar Right
                            // of 40 and an X offset of 15, Max(55, 40) = 55 is not below 50, so
                            // the shadow is kept.
                            bool outsideArea = Math.Max(barRect.Right + series.m_shadow.m_offset.m_iX, barRect.Right) < areaLeft
                                || areaRight < Math.Min(barRect.Left, barRect.Left + series.m_shadow.m_offset.m_iX)
                                || Math.Max(barRect.Bottom, barRect.Bottom + series.m_shadow.m_offset.m_iY) < areaTop
                                || areaBottom < Math.Min(barRect.Top, barRect.Top + series.m_shadow.m_offset.m_iY);
                            if (!outsideArea)
                            {
                                // A shadow is the bar rectangle moved by the shadow offset,
                                // keeping the bar's size.
                                shadowRects[rectIndex].X = barRect.X + series.m_shadow.m_offset.m_iX;
                                shadowRects[rectIndex].Y = barRect.Y + series.m_shadow.m_offset.m_iY;
                                shadowRects[rectIndex].Width = barRect.Width;
                                shadowRects[rectIndex].Height = barRect.Height;
                            }
                            else
                            {
                                // Off-area entries stay in the array with zero width instead of
                                // being removed, so the array length still matches the bar count.
                                shadowRects[rectIndex].Width = 0f;
                            }
                        }
                        // The previous shadow object is handed to mtsbk before a new one is built
                        // from shadowRects with the shadow colour.
                        jjksk.mtsbk(series.mtzpe);
                        series.mtzpe = m_rd.mudxp(shadowRects, series.m_shadow.mtsnw, series.m_shadow.mtsnw, jjkmp.mtrbe, 0f, series.m_shadow.mtsnw);
                        // Stacked or Segmented layouts with segment limiting clip to the axis
                        // segment after mtsnm with the graph area. All other cases clip to the
                        // whole graph area.
                        if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                            segmentRect.mtsnm(graphArea);
                            m_rd.mttdv(segmentRect);
                            // With clip areas, a white fill of the clip rectangle is drawn through
                            // mttdg and combined with the mask via mtteq. It is released right
                            // after use.
                            if (hasClipAreas)
                            {
                                jjksk maskFill = m_rd.mudxp(new RectangleRD[] { segmentRect }, ColorRD.White, ColorRD.White, jjkmp.mtrbe, 0f, ColorRD.White);
                                m_rd.mttdg(maskFill);
                                m_rd.mtteq(clipMask);
                                jjksk.mtsbk(maskFill);
                            }
                        }
                        else
                        {
                            m_rd.mttdv(graphArea);
                            if (hasClipAreas)
                            {
                                jjksk maskFill = m_rd.mudxp(new RectangleRD[] { graphArea }, ColorRD.White, ColorRD.White, jjkmp.mtrbe, 0f, ColorRD.White);
                                m_rd.mttdg(maskFill);
                                m_rd.mtteq(clipMask);
                                jjksk.mtsbk(maskFill);
                            }
                        }
                        // Draws the shadow object, then puts the entry clip back.
                        m_rd.mttde(series.mtzpe);
                        m_rd.mttdv(originalClip);
                    }
                    else
                    {
                        // A hidden shadow releases any object built in an earlier render and nulls
                        // it, so showing the shadow later builds a new one.
                        jjksk.mtsbk(series.mtzpe);
                        series.mtzpe = null;
                    }
                    // mttdk is issued only when mttdh and mttdg were issued at the top of this
                    // iteration, keeping the calls paired.
                    if (hasClipAreas)
                    {
                        m_rd.mttdk();
                    }
                    jjksk.mtsbk(clipMask);
                }

                // These five lists are parallel: entry i in each describes the same deferred
                // label. All five are appended only under the same deferLabel and on-area
                // conditions, so their counts stay equal.
                List<List<jjkoa>> deferredLabelTexts = new List<List<jjkoa>>();
                List<BarSeries> deferredSeries = new List<BarSeries>();
                List<RectangleRD> deferredLabelRects = new List<RectangleRD>();
                List<RectangleRD> deferredSavedClips = new List<RectangleRD>();
                List<bool> deferredSegmentRelative = new List<bool>();

                // Fill pass, in the same series order as the shadow pass.
                foreach (BarSeries series in m_viewXY.m_bApplyZIndex ? barsOfAxis.OrderBy(bar => bar.ZIndex).ToList() : barsOfAxis)
                {
                    jjksk clipMask = null;
                    bool hasClipAreas = series.m_aClipAreas != null;
                    if (hasClipAreas)
                    {
                        // The shadow pass released its mask, so a new one is built here for this
                        // series.
                        clipMask = mtvoc(series, xMin, xMax, segmentTop, segmentHeight);
                    }
                    else
                    {
                        series.muanm = null;
                    }
                    // With no bar rectangles the fill and label work is skipped, but the mask is
                    // still released and the clip cleared below.
                    int rectCount = series.mtzpf.mtwys.Count;
                    if (0 < rectCount)
                    {
                        bool highlighted = series.IsHighlighted();
                        if (highlighted)
                        {
                            series.mtwny.mtssg(ColorRD.Black, 50d);
                        }
                        // Stores the highlight state on the series as mtups.
                        series.mtups = highlighted;
                        // For bitmap styles with an mtubh value, mtqro is set from mtqig when it
                        // is negative or when mtrqc reports true for the current value.
                        if ((series.m_fill.m_enumStyle == RectFillStyle.Bitmap || series.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                            && series.m_fill.m_bitmapFill.mtubh != null
                            && (series.m_fill.m_bitmapFill.mtqro < 0 || m_rd.mtrqc(series.m_fill.m_bitmapFill.mtqro)))
                        {
                            series.m_fill.m_bitmapFill.mtqro = m_rd.mtqig(series.m_fill.m_bitmapFill.mtubm, series.m_fill.m_bitmapFill.m_iImageAlpha);
                        }
                        // Grows mtwyu until there is one Fill per rectangle. Each added Fill comes
                        // from Fill.mtubs applied to the series fill.
                        while (series.mtzpf.mtwyu.Count < rectCount)
                        {
                            series.mtzpf.mtwyu.Add(Fill.mtubs(series.m_fill, true));
                        }
                        foreach (Fill barFill in series.mtzpf.mtwyu)
                        {
                            if (barFill.mtuos != null)
                            {
                                barFill.mtuos.muect();
                            }
                            if (barFill.mtuou != null)
                            {
                                barFill.mtuou.muect();
                            }
                        }
                        // When there are more fills than rectangles, mtzpo receives the first
                        // surplus index and the surplus count.
                        if (series.mtzpf.mtwyu.Count > series.mtzpf.mtwys.Count)
                        {
                            for (int fillIndex = series.mtzpf.mtwys.Count; fillIndex < series.mtzpf.mtwyu.Count; fillIndex++)
                            {
                                series.mtzpo(series.mtzpf.mtwys.Count, series.mtzpf.mtwyu.Count - series.mtzpf.mtwys.Count);
                            }
                        }
                        // Series-level colours are read before any highlight changes. They are the
                        // base for the highlight mix and the values written back after drawing.
                        int fillCount = series.mtzpf.mtwyu.Count;
                        ColorRD fillColor = series.m_fill.mtsnw;
                        ColorRD gradientColor = series.m_fill.mtuot;
                        ColorRD bitmapTint = series.m_fill.m_bitmapFill.mtubi;
                        double gradientDirection = series.m_fill.m_dGradientDirection;
                        GradientFill gradientFillType = series.m_fill.m_enumGradientFillType;
                        if (highlighted)
                        {
                            // Blink mixes the fill, gradient and bitmap tint at 50 with mtuqh, and
                            // increments mtuqz on each such render.
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                mtuqz++;
                                for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                                {
                                    series.mtzpf.mtwyu[fillIndex].mtsnw = fillColor.mtssg(mtuqh, 50d);
                                    series.mtzpf.mtwyu[fillIndex].mtuot = gradientColor.mtssg(mtuqh, 50d);
                                    series.mtzpf.mtwyu[fillIndex].m_bitmapFill.mtubi = bitmapTint.mtssg(mtuqh, 50d);
                                    series.mtzpf.mtwyu[fillIndex].m_enumGradientFillType = gradientFillType;
                                }
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                // Simple highlight mixes the same three colours at 50 with the
                                // colour from jjkrh.mttis(DefaultColors.mtujj).
                                for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                                {
                                    series.mtzpf.mtwyu[fillIndex].mtsnw = fillColor.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50d);
                                    series.mtzpf.mtwyu[fillIndex].mtuot = gradientColor.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50d);
                                    series.mtzpf.mtwyu[fillIndex].m_bitmapFill.mtubi = bitmapTint.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50d);
                                    series.mtzpf.mtwyu[fillIndex].m_enumGradientFillType = gradientFillType;
                                }
                            }
                        }
                        // Each fill's gradient direction is saved, so the changes below only last
                        // for this draw.
                        int directionCount = series.mtzpf.mtwyu.Count;
                        List<double> savedDirections = null;
                        if (0 < directionCount)
                        {
                            savedDirections = new List<double>(directionCount);
                            for (int fillIndex = 0; fillIndex < directionCount; fillIndex++)
                            {
                                savedDirections.Add(series.mtzpf.mtwyu[fillIndex].m_dGradientDirection);
                            }
                            for (int fillIndex = 0; fillIndex < directionCount; fillIndex++)
                            {
                                // For bars whose mtwyt entry is negative, the direction becomes
                                // 360 minus the series direction modulo 360; for example, 90 gives
                                // 270 and 450 also gives 270. mtwyt needs at least as many entries
                                // as mtwyu.
                                if (series.mtzpf.mtwyt[fillIndex] < 0d)
                                {
                                    series.mtzpf.mtwyu[fillIndex].m_dGradientDirection = 360d - gradientDirection % 360d;
                                }
                            }
                        }
                        // Clip choice matches the shadow pass. Here the mask fill is made from the
                        // bar rectangles themselves and the series border width, rather than from
                        // the clip rectangle.
                        if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                            segmentRect.mtsnm(graphArea);
                            m_rd.mttdv(segmentRect);
                            if (hasClipAreas)
                            {
                                m_rd.mttdh(mtuuc, 0);
                                jjksk maskFill = m_rd.mudxp(series.mtzpf.mtwys.ToArray(), ColorRD.White, ColorRD.White, jjkmp.mtrbe, (float)series.m_dBorderWidth, ColorRD.White);
                                m_rd.mttdg(maskFill);
                                m_rd.mtteq(clipMask);
                                jjksk.mtsbk(maskFill);
                            }
                        }
                        else
                        {
                            m_rd.mttdv(graphArea);
                            if (hasClipAreas)
                            {
                                m_rd.mttdh(mtuuc, 0);
                                jjksk maskFill = m_rd.mudxp(series.mtzpf.mtwys.ToArray(), ColorRD.White, ColorRD.White, jjkmp.mtrbe, (float)series.m_dBorderWidth, ColorRD.White);
                                m_rd.mttdg(maskFill);
                                m_rd.mtteq(clipMask);
                                jjksk.mtsbk(maskFill);
                            }
                        }
                        // Draws all bar rectangles with their per-bar fills, border width and
                        // mtwny. hasClipAreas tells mtvsm whether the mask is active.
                        mtvsm(series.mtzpf.mtwys, series.mtzpf.mtwyu, 0d, (float)series.m_dBorderWidth, series.mtwny, hasClipAreas);
                        // Closes the mttdh issued in whichever clip branch ran above.
                        if (hasClipAreas)
                        {
                            m_rd.mttdk();
                        }
                        // Writes back each fill's own gradient direction, undoing the per-bar
                        // flip.
                        if (savedDirections != null)
                        {
                            for (int fillIndex = 0; fillIndex < directionCount; fillIndex++)
                            {
                                series.mtzpf.mtwyu[fillIndex].m_dGradientDirection = savedDirections[fillIndex];
                            }
                        }
                        // Writes back the pre-highlight colours on the series fill and on every
                        // per-bar fill, undoing the highlight mix.
                        if (highlighted)
                        {
                            series.m_fill.mtsnw = fillColor;
                            series.m_fill.mtuot = gradientColor;
                            for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                            {
                                series.mtzpf.mtwyu[fillIndex].mtsnw = fillColor;
                                series.mtzpf.mtwyu[fillIndex].mtuot = gradientColor;
                                series.mtzpf.mtwyu[fillIndex].m_bitmapFill.mtubi = bitmapTint;
                            }
                        }
                    }
                    jjksk.mtsbk(clipMask);
                    // Clears the clip before label placement; each label sets its own clip below.
                    m_rd.mttdv(RectangleRD.Empty);

                    for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
                    {
                        RectangleRD barRect = series.mtzpf.mtwys[rectIndex];
                        // mtwyv maps a rectangle to its entry in m_aValues. A negative entry falls
                        // back to the rectangle's own index.
                        int valueIndex = series.mtzpf.mtwyv[rectIndex];
                        if (valueIndex < 0)
                        {
                            valueIndex = rectIndex;
                        }
                        // Labels are skipped when the label style is hidden or the value's text is
                        // null or empty.
                        if (!series.m_labelStyle.m_bVisible || series.m_aValues[valueIndex].Text == null || series.m_aValues[valueIndex].Text.Length <= 0)
                        {
                            continue;
                        }
                        jjkol font = series.m_labelStyle.mtsaa;
                        // The cached text size mtwsz is measured again only when it is still empty
                        // or the font key mtpwr has changed since it was stored.
                        if (series.m_aValues[valueIndex].mtwsz == RectangleRD.Empty || series.m_aValues[valueIndex].mtwta != font.mtpwr)
                        {
                            series.m_aValues[valueIndex].mtwsz = mtuvd(series.m_aValues[valueIndex].Text, font);
                            series.m_aValues[valueIndex].mtwta = font.mtpwr;
                        }
                        RectangleRD textRect = series.m_aValues[valueIndex].mtwsz;
                        // For any angle that is not a multiple of 360, the size becomes the span
                        // between the extents mttux returns for the rotated text.
                        if (series.m_labelStyle.m_dAngle % 360d != 0d)
                        {
                            float rotatedMaxX, rotatedMinX, rotatedMaxY, rotatedMinY;
                            float angleRadians = MathUtil.DegreesToRadians((float)series.m_labelStyle.m_dAngle);
                            RenderingEngineBase.mttux(textRect.Width, textRect.Height, angleRadians, out rotatedMaxX, out rotatedMinX, out rotatedMaxY, out rotatedMinY);
                            textRect.Width = rotatedMaxX - rotatedMinX;
                            textRect.Height = rotatedMaxY - rotatedMinY;
                        }
                        double value = series.m_aValues[valueIndex].Value;
                        Alignment horizontalAlignment = Alignment.Center;
                        Alignment verticalAlignment = Alignment.Center;
                        int labelX = 0;
                        float labelY = 0f;
                        bool relativeToSegment = false;
                        bool deferLabel = false;
                        // BarCenter puts the anchor halfway down the bar, rounded to whole pixels.
                        if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                        {
                            labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2f);
                            verticalAlignment = Alignment.Center;
                        }
                        else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop || series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                        {
                            bool atRectTop = false;
                            int distance = series.m_labelStyle.m_iDistance;
                            float borderWidth = (float)series.m_labelStyle.m_border.m_dWidth;
                            bool reversed = series.mtwmw.m_bReversed;
                            // With no stacking or plain Stack, the value's sign and axis reversal
                            // decide the edge. For example, BarTop on a normal axis with value -5
                            // goes to the rectangle's bottom, because the bar extends downward.
                            // Other stacking modes use only the alignment and reversal.
                            if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None || m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                            {
                                if ((series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !reversed && 0d <= value)
                                    || (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && reversed && value < 0d)
                                    || (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && reversed && 0d <= value))
                                {
                                    atRectTop = true;
                                }
                                else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && !reversed)
                                {
                                    atRectTop = value < 0d;
                                }
                                else
                                {
                                    atRectTop = false;
                                }
                            }
                            else
                            {
                                atRectTop = series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !reversed
                                    || series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && reversed;
                            }
                            // Any stacking mode other than None defers the label to the pass after
                            // all bars.
                            deferLabel = m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.None;
                            if (atRectTop)
                            {
                                labelY = MathRoutines.RoundToInt(barRect.Y);
                            }
                            else
                            {
                                // At the bottom edge, an inside label moves up by its own height
                                // and an outside one moves down by it. Distance and border are
                                // then negated, so the shared adjustments below push the other
                                // way. Example: bottom 200, height 14, outside, distance 5 gives
                                // 214, then 214 - (-5) = 219.
                                labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height);
                                if (!series.m_labelStyle.m_bOutside)
                                {
                                    labelY -= textRect.Height;
                                }
                                else
                                {
                                    labelY += textRect.Height;
                                }
                                distance = -distance;
                                borderWidth = -borderWidth;
                            }
                            // Outside labels are Near-aligned and moved away from the edge; inside
                            // labels are Far-aligned and moved into the bar. An Outer border adds
                            // its width to the shift.
                            if (series.m_labelStyle.m_bOutside)
                            {
                                verticalAlignment = Alignment.Near;
                                labelY -= distance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY -= borderWidth;
                                }
                            }
                            else
                            {
                                verticalAlignment = Alignment.Far;
                                labelY += distance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY += borderWidth;
                                }
                            }
                        }
                        else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                        {
                            relativeToSegment = true;
                            labelY = segmentTop;
                            if (series.m_labelStyle.m_bOutside)
                            {
                                verticalAlignment = Alignment.Near;
                                labelY -= series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else
                            {
                                verticalAlignment = Alignment.Far;
                                labelY += series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                        }
                        else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                        {
                            relativeToSegment = true;
                            labelY = segmentTop + segmentHeight;
                            if (series.m_labelStyle.m_bOutside)
                            {
                                verticalAlignment = Alignment.Far;
                                labelY += series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else
                            {
                                verticalAlignment = Alignment.Near;
                                labelY -= series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                        }
                        // BarLeft outside moves left by the distance, inside moves right. The
                        // border width is truncated to int here, so 1.5 shifts by 1.
                        if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
                        {
                            labelX = MathRoutines.RoundToInt(barRect.X);
                            if (series.m_labelStyle.m_bOutside)
                            {
                                horizontalAlignment = Alignment.Near;
                                labelX -= series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else
                            {
                                horizontalAlignment = Alignment.Far;
                                labelX += series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelX += (int)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                        }
                        else if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                        {
                            labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2f);
                            horizontalAlignment = Alignment.Center;
                        }
                        else if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
                        {
                            labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width);
                            if (series.m_labelStyle.m_bOutside)
                            {
                                horizontalAlignment = Alignment.Far;
                                labelX += series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelX += (int)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else
                            {
                                horizontalAlignment = Alignment.Near;
                                labelX -= series.m_labelStyle.m_iDistance;
                                if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                {
                                    labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                        }
                        // The style offset is applied last, after all alignment shifts.
                        labelX += series.m_labelStyle.m_offset.m_iX;
                        labelY += series.m_labelStyle.m_offset.m_iY;
                        RectangleRD savedClip = RectangleRD.Empty;
                        // Segment-relative labels save the current clip and clear it; others clip
                        // to the graph area.
                        if (relativeToSegment)
                        {
                            savedClip = m_rd.mttdu();
                            m_rd.mttdv(RectangleRD.Empty);
                        }
                        else
                        {
                            m_rd.mttdv(graphArea);
                        }
                        List<jjkoa> labelTexts = new List<jjkoa>();
                        RectangleRD measuredRect = series.m_aValues[valueIndex].mtwsz;
                        // measuredRect goes in by ref, and its width and height after the call
                        // size labelRect.
                        jjkoa labelText = new jjkoa(series, null, series.m_aValues[valueIndex].Text, new PointFloat(labelX, labelY), font, series.m_labelStyle.mtsnw, (jjkmq)horizontalAlignment, (jjkmq)verticalAlignment, series.m_labelStyle.m_dAngle, ref measuredRect);
                        // labelRect is centred on the point mtvij returns for the text.
                        PointFloat labelCenter = mtvij(labelText, mtuvd);
                        RectangleRD labelRect = new RectangleRD(labelCenter.X - measuredRect.Width / 2f, labelCenter.Y - measuredRect.Height / 2f, measuredRect.Width, measuredRect.Height);
                        // Horizontal visibility is tested against the graph area, vertical against
                        // 0 and mturb. Labels failing it are not drawn or deferred.
                        bool labelOutside = labelRect.Right < areaLeft || areaRight < labelRect.Left || labelRect.Bottom < 0f || mturb < labelRect.Top;
                        if (!labelOutside)
                        {
                            // The text is re-anchored at the rectangle centre with both alignments
                            // set to mtsix, so it draws centred in labelRect.
                            labelText.mtsnv.X = labelRect.X + labelRect.Width / 2f;
                            labelText.mtsnv.Y = labelRect.Y + labelRect.Height / 2f;
                            labelText.mtsnx = jjkmq.mtsix;
                            labelText.mtsny = jjkmq.mtsix;
                            // A deferred label stores its series, rectangle, saved clip and
                            // segment flag. mtvpu is not called for it in this pass.
                            if (deferLabel)
                            {
                                deferredSeries.Add(series);
                                deferredLabelRects.Add(labelRect);
                                deferredSavedClips.Add(savedClip);
                                deferredSegmentRelative.Add(relativeToSegment);
                            }
                            else
                            {
                                // Immediate labels in Stacked/Segmented with segment limiting clip
                                // to the raw segment rectangle for mtvpu, which receives the label
                                // fill, border and angle.
                                if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                {
                                    RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                                    m_rd.mttdv(segmentRect);
                                }
                                mtvpu(labelRect, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.mtxxn, series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.mtubx, series.m_labelStyle.m_border.mtuby, false);
                            }
                            // Shadow texts from mtxcn are added before the label itself, so they
                            // come first in the list passed to mttdr.
                            if (series.m_labelStyle.m_shadow != null)
                            {
                                labelTexts.AddRange(series.m_labelStyle.m_shadow.mtxcn(labelText));
                            }
                            labelTexts.Add(labelText);
                            if (deferLabel)
                            {
                                deferredLabelTexts.Add(labelTexts);
                            }
                            else
                            {
                                // The text clip is the segment intersected with the graph area, an
                                // empty clip for outside labels, or otherwise the graph area set
                                // above.
                                if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                {
                                    RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                                    segmentRect.mtsnm(graphArea);
                                    m_rd.mttdv(segmentRect);
                                }
                                else if (series.m_labelStyle.m_bOutside)
                                {
                                    m_rd.mttdv(RectangleRD.Empty);
                                }
                                m_rd.mttdr(labelTexts, false);
                            }
                        }
                        // Puts back the clip saved for segment-relative labels.
                        if (relativeToSegment)
                        {
                            m_rd.mttdv(savedClip);
                        }
                    }
                    // Each series ends with the entry clip restored.
                    m_rd.mttdv(originalClip);
                }

                // Deferred labels are drawn after every series of this Y axis, in the order they
                // were queued.
                if (0 < deferredSeries.Count)
                {
                    int deferredCount = deferredSeries.Count;
                    for (int deferredIndex = 0; deferredIndex < deferredCount; deferredIndex++)
                    {
                        BarSeries series = deferredSeries[deferredIndex];
                        RectangleRD labelRect = deferredLabelRects[deferredIndex];
                        List<jjkoa> labelTexts = deferredLabelTexts[deferredIndex];
                        bool relativeToSegment = deferredSegmentRelative[deferredIndex];
                        RectangleRD savedClip = deferredSavedClips[deferredIndex];
                        jjksk clipMask = null;
                        bool hasClipAreas = series.m_aClipAreas != null;
                        if (hasClipAreas)
                        {
                            // The fill pass released its mask, so it is built again here; mttdk
                            // closes the mttdh/mttdg issued here at the end of the iteration.
                            clipMask = mtvoc(series, xMin, xMax, segmentTop, segmentHeight);
                            m_rd.mttdh(mtuuc, 0);
                            m_rd.mttdg(mtuyl);
                            m_rd.mtteq(clipMask);
                        }
                        else
                        {
                            series.muanm = null;
                        }
                        if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                            m_rd.mttdv(segmentRect);
                        }
                        else
                        {
                            // For labels that are not segment-relative, savedClip is still Empty
                            // from its initial value, so mtvpu runs with a cleared clip.
                            m_rd.mttdv(savedClip);
                        }
                        jjksk.mtsbk(clipMask);
                        mtvpu(labelRect, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.mtxxn, series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.mtubx, series.m_labelStyle.m_border.mtuby, hasClipAreas);
                        // The text clip is then set to the segment intersected with the graph
                        // area, or to the full graph area.
                        if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                            segmentRect.mtsnm(graphArea);
                            m_rd.mttdv(segmentRect);
                        }
                        else
                        {
                            m_rd.mttdv(graphArea);
                        }
                        m_rd.mttdr(labelTexts, false);
                        // Restores the clip saved when a segment-relative label was queued.
                        if (relativeToSegment)
                        {
                            m_rd.mttdv(savedClip);
                        }
                        if (hasClipAreas)
                        {
                            m_rd.mttdk();
                        }
                    }
                }
            }
        }
    }
}
