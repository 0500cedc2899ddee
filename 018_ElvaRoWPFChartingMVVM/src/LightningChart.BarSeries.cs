/*
 * Draws the horizontal bar series that use one X axis, handling one Y axis at a time. For each Y
 * axis it collects the visible, non-excluded series bound to both axes. Helper methods then build
 * the bar groups and the rectangles for each bar. Drawing happens in three passes: shadows, then
 * filled bars with temporary highlight tinting, then value labels. When stacking is on, labels
 * aligned left or right are held back and drawn after the other series of that Y axis. Each pass
 * sets the renderer's clip rectangle, sometimes with excluded clip-area regions, and then restores
 * the clip it saved beforehand.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Renders bars, shadows and labels for the series attached to xAxis on every Y axis. When
        /// viewport is given, its DrawRectangle left and right edges replace the margin and client
        /// width as the horizontal limits for labels, and it is also passed to the group
        /// calculation.
        /// </summary>
        private void RenderBarSeries(AxisX xAxis, RectangleRD graphRect, tasqq viewport = null)
        {
            float segmentTop = (float)graphRect.Left;
            _ = graphRect.Right;
            _ = graphRect.Width;
            _ = xAxis.m_dMinimum;
            _ = xAxis.m_dMaximum;
            if (viewport != null)
            {
                _ = viewport.Minimum;
                _ = viewport.Maximum;
            }

            // With no axis layout object the layout counts as Layered, so the stack-segment
            // clipping branches below are never taken.
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            m_rdGDI.CreateRectangle(new RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH), 0.0, ColorRD.White, ColorRD.White, 0.0);
            int yAxisCount = ((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0);
            // For SVG file output the rectangular clip is set after the excluded clip paths are
            // applied; for every other destination it is set before them.
            bool clipFirst = m_dcGDI.Item != ElvaRo.Common.InternalEnums.Destination.FileSVG;
            for (int i = 0; i < yAxisCount; i++)
            {
                AxisY axisY = m_viewXY.m_listYAxes[i];
                List<BarSeries> seriesOnAxis = new List<BarSeries>();
                float segmentHeight;
                // Gives this Y axis's vertical segment in pixels; the shadow and label code below
                // reads the segment again per series.
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                int maxValueCount = 0;
                // Screen coordinate of X value 0, passed to the group calculation together with
                // the bar groups.
                float zeroCoord = xAxis.ValueToCoord(0.0, true);
                bool excluded = false;
                int barSeriesCount = ((m_viewXY.m_listBarSeries != null) ? m_viewXY.m_listBarSeries.Count : 0);
                for (int j = 0; j < barSeriesCount; j++)
                {
                    BarSeries barSeries = m_viewXY.m_listBarSeries[j];
                    if (barSeries.m_bVisible)
                    {
                        // Assigns the view as owner of the series' sub-nodes before its axis
                        // indexes are checked.
                        barSeries?.SetSubNodeOwners(m_viewXY);
                        // A visible series whose X axis index cannot be resolved stops the whole
                        // render with a ChartException rather than being skipped.
                        if (!m_viewXY.CheckAndUpdateSeriesXAxis(barSeries))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(74304), false);
                        }

                        // Only series on the X axis being rendered go on to the Y axis check;
                        // others are handled by a call for their own X axis.
                        if (barSeries.m_axisX == xAxis)
                        {
                            if (!m_viewXY.CheckAndUpdateSeriesYAxis(barSeries))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(74630), false);
                            }

                            if (barSeries.m_axisY == axisY)
                            {
                                // muaob may set excluded through the ref argument; a series
                                // reported as excluded gets no rectangles cleared and no place in
                                // the groups.
                                barSeries.muaob(ref excluded);
                                if (!excluded)
                                {
                                    // Old rectangles are dropped so that the group calculation
                                    // below can rebuild them from the current axis ranges.
                                    barSeries.m_barRenderingData.m_rectangles.Clear();
                                    seriesOnAxis.Add(barSeries);
                                    // maxValueCount ends as the length of the longest included
                                    // series, e.g. series with 3 and 5 values give 5, and it sizes
                                    // the grouping.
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

                List<BarGroupData> barGroups = new List<BarGroupData>();
                // Fills barGroups from the included series and returns the number of groups;
                // barGroups starts empty for each Y axis.
                int groupCount = GetBarSeriesGroupsHorizontal(seriesOnAxis, maxValueCount, ref barGroups);
                // The groups are kept on the Y axis, replacing those from the previous frame.
                axisY.m_stackGroups = barGroups;
                // Pixel row of the bottom margin edge, e.g. client height 400 with bottom margin
                // 30 gives 370, used for the group layout.
                int bottomY = m_iClientSizeH - m_viewXY.m_iMarginBottom;
                // setBarGrouping returns the column width in pixels, which the rectangle
                // calculation uses for every group on this axis.
                int columnWidth = setBarGrouping(axisY, groupCount, barGroups, bottomY);
                // Fills each included series' m_barRenderingData.m_rectangles, which the shadow,
                // fill and label passes below read.
                CalculateBarSeriesGroupDataHorizontal(xAxis, axisY, groupCount, zeroCoord, barGroups, columnWidth, viewport);
                // Reset first so the X axis holds nothing when this Y axis has no groups; because
                // this runs per Y axis, the values left afterwards come from the last Y axis.
                xAxis.mudcn = null;
                xAxis.mudco = null;
                if (barGroups.Count > 0)
                {
                    xAxis.mudcn = barGroups[0];
                    xAxis.mudco = barGroups[barGroups.Count - 1];
                }

                // Graph-area edges used to cull shadow rectangles and the vertical extent of
                // labels.
                float clipLeft = graphRect.Left;
                float clipRight = graphRect.Right;
                float clipTop = graphRect.Top;
                float clipBottom = graphRect.Bottom;
                int seriesCount = seriesOnAxis.Count;
                for (int k = 0; k < seriesCount; k++)
                {
                    BarSeries series = seriesOnAxis[k];
                    int rectCount = series.m_barRenderingData.m_rectangles.Count;
                    // Re-reads the segment of the series' own Y axis, which the clip-area geometry
                    // and the stacked shadow clip use.
                    series.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    RenderPrimitive clipMask = null;
                    // Series with clip areas get a geometry that is later added as an excluded
                    // region, so bars inside those areas are cut away.
                    if (series.m_aClipAreas != null)
                    {
                        clipMask = CreateClipAreaGeometry(series, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);
                    }

                    if (series.m_shadow.m_bVisible)
                    {
                        RectangleRD savedClip = m_rdGDI.GetClipRect();
                        // One shadow per bar rectangle, keeping indexes aligned; entries never
                        // assigned stay zero-sized.
                        RectangleRD[] shadowRects = new RectangleRD[rectCount];
                        for (int l = 0; l < rectCount; l++)
                        {
                            RectangleRD barRect = series.m_barRenderingData.m_rectangles[l];
                            // Culls a bar when the box covering both the bar and its offset shadow
                            // lies fully outside the graph area; e.g. bar Right 90, offset X 5,
                            // clipLeft 100 gives max(95, 90) = 95 < 100, so it is culled.
                            if (Math.Max(barRect.Right + series.m_shadow.m_offset.m_iX, barRect.Right) < clipLeft || clipRight < Math.Min(barRect.Left, barRect.Left + series.m_shadow.m_offset.m_iX) || Math.Max(barRect.Bottom, barRect.Bottom + series.m_shadow.m_offset.m_iY) < clipTop || clipBottom < Math.Min(barRect.Top, barRect.Top + series.m_shadow.m_offset.m_iY))
                            {
                                // Zero width keeps the array slot but draws nothing for this bar.
                                shadowRects[l].Width = 0f;
                                continue;
                            }

                            shadowRects[l].X = barRect.X + series.m_shadow.m_offset.m_iX;
                            shadowRects[l].Y = barRect.Y + series.m_shadow.m_offset.m_iY;
                            shadowRects[l].Width = barRect.Width;
                            shadowRects[l].Height = barRect.Height;
                        }

                        // Fill, gradient and border all use the shadow color, so every shadow is
                        // one flat color.
                        RenderPrimitive shadowGeometry = m_rdGDI.CreateRectangles(shadowRects, series.m_shadow.m_color, series.m_shadow.m_color, ElvaRo.RenderingDefinitions.Direction.None, 0f, series.m_shadow.m_color);
                        RectangleRD shadowClip;
                        // In the Stacked layout a series limited to its stack segment has its
                        // shadow clipped to that segment intersected with the graph area;
                        // otherwise the whole graph area is used.
                        if (series.m_bLimitYToStackSegment && layout == YAxesLayout.Stacked)
                        {
                            RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(graphRect);
                            shadowClip = segmentRect;
                        }
                        else
                        {
                            shadowClip = graphRect;
                        }

                        if (clipFirst)
                        {
                            m_rdGDI.SetClipRect(shadowClip);
                        }

                        if (clipMask != null)
                        {
                            m_rdGDI.AddExcludedRegion(clipMask);
                            m_rdGDI.ApplyClipPaths();
                        }

                        if (!clipFirst)
                        {
                            m_rdGDI.SetClipRect(shadowClip);
                        }

                        m_rdGDI.DrawPrimitive(shadowGeometry, true);
                        // Restores the clip saved before the shadow so the bar pass starts from
                        // the same clip state.
                        m_rdGDI.SetClipRect(savedClip);
                    }
                    else
                    {
                        // Without a visible shadow, mtzpe on the series is set to null.
                        series.mtzpe = null;
                    }
                }

                // Parallel lists for deferred labels: entries with the same index in all five
                // lists describe one label, because they are added together below.
                List<List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>> deferredLabels = new List<List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>>();
                List<BarSeries> deferredSeries = new List<BarSeries>();
                List<RectangleRD> deferredLabelRects = new List<RectangleRD>();
                List<RectangleRD> deferredClips = new List<RectangleRD>();
                List<bool> deferredRestoreClip = new List<bool>();
                for (int m = 0; m < seriesCount; m++)
                {
                    BarSeries series = seriesOnAxis[m];
                    float seriesSegmentTop;
                    // The segment top for the clip-area geometry comes from the series' own Y
                    // axis.
                    series.m_axisY.GetGraphSegmentTopAndHeight(out seriesSegmentTop, out segmentHeight);
                    RenderPrimitive clipMask = null;
                    if (series.m_aClipAreas != null)
                    {
                        clipMask = CreateClipAreaGeometry(series, xAxis.m_dMinimum, xAxis.m_dMaximum, seriesSegmentTop, segmentHeight);
                    }

                    // Clip saved here is restored after both the bars and the labels of this
                    // series are drawn.
                    RectangleRD savedClip = m_rdGDI.GetClipRect();
                    bool highlighted = series.IsHighlighted();
                    _ = series.mtwny;
                    if (highlighted)
                    {
                        series.mtwny.CalculateGradient(ColorRD.Black, 50.0);
                    }

                    // Stores this frame's highlight state on the series.
                    series.m_bLastTranslation = highlighted;
                    int rectCount = series.m_barRenderingData.m_rectangles.Count;
                    // Series with no rectangles skip filling entirely but still run the label
                    // loop, which then does nothing.
                    if (0 < rectCount)
                    {
                        // Makes sure there is one fill per rectangle by cloning the series fill,
                        // e.g. 2 fills and 5 rectangles adds 3 clones.
                        while (series.m_barRenderingData.m_fills.Count < rectCount)
                        {
                            series.m_barRenderingData.m_fills.Add(Fill.Clone(series.m_fill, true));
                        }

                        // When more fills than rectangles remain, mtzpo is called with the
                        // rectangle count as start index and the surplus count.
                        if (series.m_barRenderingData.m_fills.Count > series.m_barRenderingData.m_rectangles.Count)
                        {
                            for (int surplus = series.m_barRenderingData.m_rectangles.Count; surplus < series.m_barRenderingData.m_fills.Count; surplus++)
                            {
                                series.mtzpo(series.m_barRenderingData.m_rectangles.Count, series.m_barRenderingData.m_fills.Count - series.m_barRenderingData.m_rectangles.Count);
                            }
                        }

                        // The base colors are captured before tinting so they can be written back
                        // after drawing; without this the 50% mixes would build up frame after
                        // frame.
                        int fillCount = series.m_barRenderingData.m_fills.Count;
                        ColorRD fillColor = series.m_fill.m_color;
                        ColorRD gradientColor = series.m_fill.m_colorGradient;
                        ColorRD bitmapTint = series.m_fill.m_bitmapFill.m_imageTintColor;
                        GradientFill gradientType = series.m_fill.m_enumGradientFillType;
                        if (highlighted)
                        {
                            // Blink highlight mixes each fill color, gradient color and bitmap
                            // tint 50% with m_colorBlinkGradient and increments
                            // m_iActiveEffectCount.
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                m_iActiveEffectCount++;
                                for (int f = 0; f < fillCount; f++)
                                {
                                    series.m_barRenderingData.m_fills[f].m_color = fillColor.CalculateGradient(m_colorBlinkGradient, 50.0);
                                    series.m_barRenderingData.m_fills[f].m_colorGradient = gradientColor.CalculateGradient(m_colorBlinkGradient, 50.0);
                                    series.m_barRenderingData.m_fills[f].m_bitmapFill.m_imageTintColor = bitmapTint.CalculateGradient(m_colorBlinkGradient, 50.0);
                                    series.m_barRenderingData.m_fills[f].m_enumGradientFillType = gradientType;
                                }
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                // Simple highlight mixes the same three colors 50% with the
                                // default simple-highlight color, without changing the effect
                                // count.
                                for (int f = 0; f < fillCount; f++)
                                {
                                    series.m_barRenderingData.m_fills[f].m_color = fillColor.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    series.m_barRenderingData.m_fills[f].m_colorGradient = gradientColor.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    series.m_barRenderingData.m_fills[f].m_bitmapFill.m_imageTintColor = bitmapTint.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    series.m_barRenderingData.m_fills[f].m_enumGradientFillType = gradientType;
                                }
                            }
                        }

                        RectangleRD barClip;
                        // Bars are clipped to their stack segment, intersected with the graph
                        // area, when the series is limited to it and the layout is Stacked or
                        // Segmented; otherwise to the whole graph area.
                        if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(graphRect);
                            barClip = segmentRect;
                        }
                        else
                        {
                            barClip = graphRect;
                        }

                        if (clipFirst)
                        {
                            m_rdGDI.SetClipRect(barClip);
                        }

                        if (clipMask != null)
                        {
                            m_rdGDI.AddExcludedRegion(clipMask);
                            m_rdGDI.ApplyClipPaths();
                        }

                        if (!clipFirst)
                        {
                            m_rdGDI.SetClipRect(barClip);
                        }

                        // Draws every rectangle from index 0 with the fill at the same index and
                        // an inner border of m_dBorderWidth.
                        FillRectanglesWithInnerBorder(series.m_barRenderingData.m_rectangles, series.m_barRenderingData.m_fills, 0, (float)series.m_dBorderWidth, series.mtwny, false);
                        // Writes the captured base colors back into the series fill and every
                        // per-bar fill, undoing the highlight tint applied above.
                        if (highlighted)
                        {
                            series.m_fill.m_color = fillColor;
                            series.m_fill.m_colorGradient = gradientColor;
                            for (int f = 0; f < fillCount; f++)
                            {
                                series.m_barRenderingData.m_fills[f].m_color = fillColor;
                                series.m_barRenderingData.m_fills[f].m_colorGradient = gradientColor;
                                series.m_barRenderingData.m_fills[f].m_bitmapFill.m_imageTintColor = bitmapTint;
                            }
                        }
                    }

                    for (int n = 0; n < rectCount; n++)
                    {
                        RectangleRD barRect = series.m_barRenderingData.m_rectangles[n];
                        // Bars narrower than one pixel get no label.
                        if (!(barRect.Width < 1f))
                        {
                            // m_dataIndexs maps a rectangle to its value; a negative entry means
                            // the rectangle index itself is the value index.
                            int valueIndex = series.m_barRenderingData.m_dataIndexs[n];
                            if (valueIndex < 0)
                            {
                                valueIndex = n;
                            }

                            // A label is drawn only when the label style is visible and the value
                            // has non-empty text.
                            if (!series.m_labelStyle.m_bVisible || series.m_aValues[valueIndex].Text == null || series.m_aValues[valueIndex].Text.Length <= 0)
                            {
                                continue;
                            }

                            double value = series.m_aValues[valueIndex].Value;
                            Alignment horizontalAlign = Alignment.Center;
                            Alignment verticalAlign = Alignment.Center;
                            int labelX = 0;
                            float labelY = 0f;
                            bool useSegmentClip = false;
                            // Vertical placement: Outside puts the label beyond the chosen edge
                            // and Inside puts it within, moved by the distance plus the border
                            // width for outer borders; e.g. BarTop with Y 50.6 rounds to 51, and
                            // Outside with distance 3 gives 48 with Near alignment.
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
                                // Centered labels ignore both distance and border width.
                                labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2f);
                                verticalAlign = Alignment.Center;
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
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
                                useSegmentClip = true;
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
                                useSegmentClip = true;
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

                            // Set only in the stacked branch below, so only stacked labels that
                            // are not centered are deferred.
                            bool deferLabel = false;
                            BarsTitleHorizontalAlign horizAlign = series.m_labelStyle.m_enumHorizAlign;
                            if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2f);
                                horizontalAlign = Alignment.Center;
                            }
                            else
                            {
                                bool alignToLeftEdge;
                                // Without stacking, the side depends on the value's sign and the
                                // axis direction; e.g. BarLeft, axis not reversed, value 5 gives
                                // the left edge, but value -5 gives the right edge.
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
                                {
                                    alignToLeftEdge = (((series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.m_axisX.m_bReversed && 0.0 <= value) || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && series.m_axisX.m_bReversed && value < 0.0) || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.m_axisX.m_bReversed && 0.0 <= value) || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && !series.m_axisX.m_bReversed && value < 0.0)) ? true : false);
                                }
                                else
                                {
                                    // With stacking, the sign is ignored: BarLeft on a normal axis
                                    // or BarRight on a reversed axis uses the left edge.
                                    alignToLeftEdge = ((series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.m_axisX.m_bReversed) || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.m_axisX.m_bReversed));
                                    deferLabel = true;
                                }

                                // Left edge example: X 100.4 rounds to 100; Outside with distance
                                // 4 and an outer border of width 2 gives 94 with Near alignment.
                                if (alignToLeftEdge)
                                {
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

                            // The user offset is applied after alignment, so it shifts the label
                            // from its computed anchor.
                            labelX += series.m_labelStyle.m_offset.m_iX;
                            labelY += series.m_labelStyle.m_offset.m_iY;
                            // For stack-segment labels the current clip is captured so it can be
                            // reapplied after the label, or after the deferred label is drawn.
                            RectangleRD labelClip = GDIRectFEmpty;
                            if (useSegmentClip)
                            {
                                labelClip = m_rdGDI.GetClipRect();
                                _ = GDIRectFEmpty;
                            }

                            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                            // Labels use the style font at 90% of its size.
                            global::ElvaRo.RenderingDefinitions.SharedFont labelFont = new global::ElvaRo.RenderingDefinitions.SharedFont(series.m_labelStyle.m_font, series.m_labelStyle.m_font.Size * 0.9f);
                            // m_rectTextMeasured is overwritten for measuring this label and set
                            // back after the label is drawn or deferred.
                            RectangleRD savedLabelRect = series.m_labelStyle.m_rectTextMeasured;
                            series.m_labelStyle.m_rectTextMeasured = amxcp(series.m_aValues[valueIndex].Text, labelFont);
                            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem label = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, null, series.m_aValues[valueIndex].Text, new PointFloat(labelX, labelY).RDConv(), labelFont, series.m_labelStyle.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizontalAlign, (global::ElvaRo.RenderingDefinitions.Alignment)verticalAlign, series.m_labelStyle.m_dAngle, ref series.m_labelStyle.m_rectTextMeasured);
                            label.m_rectFTextMeasured = amxcp(series.m_aValues[valueIndex].Text, labelFont);
                            // GetLabelPosition gives the label center, and the rectangle below is
                            // built around it with the measured size; e.g. center (200, 50) and
                            // size 40x12 give left 180 and top 44.
                            PointFloat labelCenter = GetLabelPosition(label, amxcp).ToChartType();
                            RectangleRD labelRect = new RectangleRD(labelCenter.X - series.m_labelStyle.m_rectTextMeasured.Width / 2f, labelCenter.Y - series.m_labelStyle.m_rectTextMeasured.Height / 2f, series.m_labelStyle.m_rectTextMeasured.Width, series.m_labelStyle.m_rectTextMeasured.Height);
                            // Horizontal limits default to the left margin and client width, or to
                            // the viewport's draw rectangle when one is given.
                            float rightLimit = m_iClientSizeW;
                            float leftLimit = m_viewXY.m_iMarginLeft;
                            if (viewport != null)
                            {
                                leftLimit = viewport.DrawRectangle.Left;
                                rightLimit = viewport.DrawRectangle.Right;
                            }

                            // A label is kept when its left edge is not before leftLimit, it
                            // starts at or before rightLimit, it does not end left of 0, and it
                            // overlaps the graph area vertically.
                            if (!(labelRect.Right < 0f || rightLimit < labelRect.Left || labelRect.Left < leftLimit || labelRect.Bottom < clipTop || clipBottom < labelRect.Top))
                            {
                                // Deferred labels store their series, rectangle, clip and restore
                                // flag now; their texts are added below at the same index.
                                if (deferLabel)
                                {
                                    deferredSeries.Add(series);
                                    deferredLabelRects.Add(labelRect);
                                    deferredClips.Add(labelClip);
                                    deferredRestoreClip.Add(useSegmentClip);
                                }
                                else
                                {
                                    // The label background is clipped to the label rectangle,
                                    // intersected with the stack segment when the series is
                                    // limited to it.
                                    RectangleRD backgroundClip;
                                    if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                                    {
                                        RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                        segmentRect.Intersect(labelRect);
                                        backgroundClip = segmentRect;
                                    }
                                    else
                                    {
                                        backgroundClip = labelRect;
                                    }

                                    m_rdGDI.SetClipRect(backgroundClip);
                                    DrawRectangle(labelRect, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.m_drawRoundGraphRectInside, series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.m_color1, series.m_labelStyle.m_border.m_color2);
                                }

                                // Shadow texts are added before the label so the label text is
                                // drawn over them.
                                if (series.m_labelStyle.m_shadow != null)
                                {
                                    labelItems.AddRange(series.m_labelStyle.m_shadow.CreateShadowTexts(label));
                                }
                                labelItems.Add(label);
                                if (deferLabel)
                                {
                                    deferredLabels.Add(labelItems);
                                }
                                else
                                {
                                    RectangleRD textClip;
                                    // The text is clipped to the graph area or the segment, not to
                                    // the label rectangle, so text larger than its background is
                                    // not cut at the background edge.
                                    if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                                    {
                                        RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                        segmentRect.Intersect(graphRect);
                                        textClip = segmentRect;
                                    }
                                    else
                                    {
                                        textClip = graphRect;
                                    }

                                    m_rdGDI.SetClipRect(textClip);
                                    m_rdGDI.DrawTexts(labelItems);
                                }

                                series.m_labelStyle.m_rectTextMeasured = savedLabelRect;
                            }

                            // Reapplies the clip captured before this stack-segment label was
                            // drawn.
                            if (useSegmentClip)
                            {
                                m_rdGDI.SetClipRect(labelClip);
                            }
                        }
                    }

                    // Restores the clip saved before this series' bars, then frees the series'
                    // draw data.
                    m_rdGDI.SetClipRect(savedClip);
                    series.FreeDrawData(false);
                }

                // Deferred labels are drawn after every series on this Y axis, so no bar drawn in
                // this call for the axis covers them.
                if (0 < deferredSeries.Count)
                {
                    int deferredCount = deferredSeries.Count;
                    for (int d = 0; d < deferredCount; d++)
                    {
                        BarSeries series = deferredSeries[d];
                        // A series with no Y axis gets its sub-node owners set again before its
                        // segment is read.
                        if (series.m_axisY == null)
                        {
                            series.SetSubNodeOwners(m_viewXY);
                        }

                        // The null-conditional call leaves segmentTop and segmentHeight at their
                        // previous values if the series still has no Y axis.
                        series.m_axisY?.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                        RectangleRD labelRect = deferredLabelRects[d];
                        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelItems = deferredLabels[d];
                        bool restoreClip = deferredRestoreClip[d];
                        RectangleRD labelClip = deferredClips[d];
                        RectangleRD backgroundClip;
                        // Same clipping as for labels drawn directly: the background is clipped to
                        // the label rectangle, or to its overlap with the segment.
                        if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(labelRect);
                            backgroundClip = segmentRect;
                        }
                        else
                        {
                            backgroundClip = labelRect;
                        }

                        m_rdGDI.SetClipRect(backgroundClip);
                        DrawRectangle(labelRect, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.m_drawRoundGraphRectInside, series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.m_color1, series.m_labelStyle.m_border.m_color2);
                        RectangleRD textClip;
                        if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(graphRect);
                            textClip = segmentRect;
                        }
                        else
                        {
                            textClip = graphRect;
                        }

                        m_rdGDI.SetClipRect(textClip);
                        m_rdGDI.DrawTexts(labelItems);
                        // Restores the clip captured for stack-segment labels when the label was
                        // placed.
                        if (restoreClip)
                        {
                            m_rdGDI.SetClipRect(labelClip);
                        }
                    }
                }
            }
        }
    }
}
