/*
 * Draws horizontal bar series for one X axis, handling each Y axis in turn. For each Y axis it
 * collects the visible bar series bound to both axes and lets each series' before-rendering event
 * veto it. It then groups the values and lays out bar rectangles, and makes three drawing passes
 * over the kept series: shadows, filled bars, and value labels. Clipping uses the renderer's
 * scissor rectangle and, when a series has clip areas, a stencil built from bars or plot bands
 * with the clip mask cleared out of it. In stacked bar views the side-aligned labels are queued
 * and painted only after every bar of that Y axis has been filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Renders every horizontal bar series attached to axisX. graphRect bounds the plot area
        /// and is the default scissor box. With clearRectangles, each kept series refreshes its
        /// visible bars and empties its cached rectangle and index lists before layout. zoomArea,
        /// when given, replaces the axis range used for clip masks and the horizontal limits used
        /// to drop labels. The scissor box is saved and restored around shadow drawing and around
        /// each series' fill and label step.
        /// </summary>
        private void DrawBarSeriesHorizontal(AxisX axisX, RectangleRD graphRect, bool clearRectangles, AxisRange zoomArea = null)
        {
            // The starting value is replaced by GetGraphSegmentTopAndHeight for each Y axis before
            // it is ever read.
            float segmentTop = (float)graphRect.Left;
            double axisMin = axisX.m_dMinimum;
            double axisMax = axisX.m_dMaximum;
            // axisMin and axisMax feed only CreateClipAreaData, so a zoomed view builds its clip
            // masks against the zoom range instead of the full axis range.
            if (zoomArea != null)
            {
                axisMin = zoomArea.Minimum;
                axisMax = zoomArea.Maximum;
            }
            // Layered is used when the view has no axis layout. Only the Stacked and Segmented
            // layouts let a series' m_bLimitYToStackSegment confine drawing to its Y axis band.
            YAxesLayout stackingLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                stackingLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // Each Y axis is finished in full (grouping, shadows, fills, labels, deferred labels)
            // before the next starts, so bars of later Y axes are painted after those of earlier
            // ones.
            int yAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
            for (int j = 0; j < yAxisCount; j++)
            {
                AxisY axisY = m_viewXY.m_listYAxes[j];
                List<BarSeries> series = new List<BarSeries>();
                // Writes this Y axis' band into segmentTop and height. Every series kept below has
                // m_axisY equal to this axis, so the later per-series calls read the same axis,
                // and the stacked-band clips in all three passes use this band.
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out float height);
                int maxValueCount = 0;
                // Pixel position of value 0 on the X axis, computed once per Y axis and passed on
                // to ComputeHorizontalBarRectangles.
                float zeroCoord = axisX.ValueToCoordPx(0.0, false);
                // Declared once per Y axis and passed by reference to each series' event, so a
                // value set by one handler is still set when the next series' event is raised.
                bool enough = false;
                int count = (m_viewXY.m_listBarSeries != null) ? m_viewXY.m_listBarSeries.Count : 0;
                // A series is kept only if it is visible, its X axis resolves to axisX, its Y axis
                // resolves to this axisY, it has a value array, and its event leaves enough false.
                // A failed axis assignment throws rather than skipping the series.
                for (int seriesIndex = 0; seriesIndex < count; seriesIndex++)
                {
                    BarSeries value = m_viewXY.m_listBarSeries[seriesIndex];
                    if (!value.m_bVisible)
                    {
                        continue;
                    }

                    value?.SetNewParent(m_viewXY);

                    if (!m_viewXY.AssignSeriesXAxis(value))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(79235));
                    }
                    // Y axis assignment is attempted only for series on this X axis, so a series
                    // belonging to another X axis never triggers the second exception here.
                    if (value.m_axisX == axisX)
                    {
                        if (!m_viewXY.AssignSeriesYAxis(value))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(79169));
                        }
                        if (value.m_axisY == axisY && value.m_aValues != null)
                        {
                            value.RaiseBeforeSeriesRenderingEvent(ref enough);
                            if (!enough)
                            {
                                series.Add(value);
                                // With clearRectangles the cached rectangles and their data
                                // indexes start empty before the layout step; without it the
                                // existing lists are kept as they are. UpdateVisibleBars runs
                                // again for every kept series in the shadow pass.
                                if (clearRectangles)
                                {
                                    value.UpdateVisibleBars(graphRect);
                                    if (value.m_BarSeriesDrawData != null)
                                    {
                                        value.m_BarSeriesDrawData.m_rectangles.Clear();
                                        value.m_BarSeriesDrawData.m_dataIndexs.Clear();
                                    }
                                }
                                // maxValueCount ends as the longest value array among kept series;
                                // e.g. arrays of 3, 7 and 5 values give 7, which is passed to
                                // CreateBarGroups.
                                int valueCount = value.m_aValues.Length;
                                if (valueCount > maxValueCount)
                                {
                                    maxValueCount = valueCount;
                                }
                            }
                        }
                    }
                }
                // CreateBarGroups fills groups from the kept series and returns the group count.
                // When that count is 0, no layout runs and axisY keeps whatever m_listBarGroupData
                // it already had.
                List<BarGroup> groups = new List<BarGroup>();
                int groupCount = CreateBarGroups(series, maxValueCount, ref groups);
                // These two fields are cleared for every Y axis and set again only when that axis
                // yields groups, so after the loop they hold the first and last group of the last
                // Y axis, or null if it had none.
                axisX.m_barGroupLeft = null;
                axisX.m_barGroupRight = null;
                if (0 < groupCount)
                {
                    axisY.m_listBarGroupData = groups;
                    // plotBottom is rbixc minus the bottom margin, cast to int; e.g. rbixc 600 and
                    // a margin of 40 give 560.
                    int plotBottom = (int)rbixc - m_viewXY.m_iMarginBottom;
                    // The value returned from the group positioning step is handed straight to
                    // ComputeHorizontalBarRectangles together with the zero coordinate and zoom
                    // area.
                    int limits = ComputeHorizontalBarGroupPositions(axisY, groupCount, groups, plotBottom);
                    ComputeHorizontalBarRectangles(axisX, axisY, groupCount, zeroCoord, groups, limits, zoomArea);
                    axisX.m_barGroupLeft = groups[0];
                    axisX.m_barGroupRight = groups[groups.Count - 1];
                }
                float graphLeft = graphRect.Left;
                float graphRight = graphRect.Right;
                float graphTop = graphRect.Top;
                float graphBottom = graphRect.Bottom;
                // Shadow pass. With m_bApplyZIndex, series are taken in ascending m_iZIndex order;
                // OrderBy is stable, so equal values keep their list order. Otherwise they come in
                // the order they were kept.
                foreach (BarSeries series2 in m_viewXY.m_bApplyZIndex ? series.OrderBy(p => p.m_iZIndex).ToList() : series)
                {
                    series2.UpdateVisibleBars(graphRect);
                    // A series with no draw data after UpdateVisibleBars ends the whole method, so
                    // no further shadows, fills, labels or Y axes are drawn in this call. It also
                    // means every series that reaches the fill pass has draw data.
                    if (series2.m_BarSeriesDrawData == null)
                    {
                        return;
                    }
                    int rectCount = series2.m_BarSeriesDrawData.m_rectangles.Count;
                    series2.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out height);
                    global::ElvaRo.RenderingEngine.DrawData clipMask = null;
                    // When the series has clip areas, a mask is built from them over
                    // axisMin..axisMax and this band; otherwise the series' internal clip list is
                    // set to null.
                    bool useClipRectangles = series2.m_aClipAreas != null;
                    if (useClipRectangles)
                    {
                        clipMask = CreateClipAreaData(series2, axisMin, axisMax, segmentTop, height);
                    }
                    else
                    {
                        series2.m_aClipAreasInternal = null;
                    }
                    // Shadows are drawn before any fill of this Y axis, so bars, including those
                    // of other series, are painted over them.
                    if (series2.m_shadow.m_bVisible)
                    {
                        RectangleRD scissorBox = m_rd.GetClipRect();
                        m_rd.SetClipRect(graphRect);
                        // Array slots are written field by field, so RectangleRD is a struct and
                        // each slot starts at its default value.
                        RectangleRD[] shadowRects = new RectangleRD[rectCount];
                        for (int index = 0; index < rectCount; index++)
                        {
                            RectangleRD rect = series2.m_BarSeriesDrawData.m_rectangles[index];
                            // A shadow is kept when the span covering both the bar and its offset
                            // copy touches graphRect; e.g. a bar from 100 to 150 with an X offset
                            // of 5 is tested over 100..155. Bars wholly outside get a zero-width
                            // slot, so slot indexes still match rectangle indexes.
                            if (!(Math.Max(rect.Right + series2.m_shadow.m_offset.m_iX, rect.Right) < (double)graphLeft || (double)graphRight < Math.Min(rect.Left, rect.Left + series2.m_shadow.m_offset.m_iX) || Math.Max(rect.Bottom, rect.Bottom + series2.m_shadow.m_offset.m_iY) < (double)graphTop || (double)graphBottom < Math.Min(rect.Top, rect.Top + series2.m_shadow.m_offset.m_iY)))
                            {
                                shadowRects[index].X = rect.X + series2.m_shadow.m_offset.m_iX;
                                shadowRects[index].Y = rect.Y + series2.m_shadow.m_offset.m_iY;
                                shadowRects[index].Width = rect.Width;
                                shadowRects[index].Height = rect.Height;
                            }
                            else
                            {
                                shadowRects[index].Width = 0;
                            }
                        }
                        // The previous rbncc is passed to global::ElvaRo.RenderingEngine.DrawData.Dispose before it is replaced, the
                        // same call used on the clip masks once they are drawn.
                        global::ElvaRo.RenderingEngine.DrawData.Dispose(series2.rbncc);
                        // The shadow color is passed in all three color arguments, with
                        // Direction.None and a width argument of 0f.
                        series2.rbncc = m_rd.MakeRectListDrawData(shadowRects, series2.m_shadow.m_color, series2.m_shadow.m_color, ElvaRo.RenderingDefinitions.Direction.None, 0f, series2.m_shadow.m_color);
                        // With band limiting in a Stacked or Segmented layout, the shadow is
                        // clipped to the Y axis band trimmed to graphRect; otherwise to graphRect.
                        // With clip areas, the band or graphRect is drawn into the stencil and the
                        // clip mask is then cleared from it.
                        if (series2.m_bLimitYToStackSegment && (stackingLayout == YAxesLayout.Stacked || stackingLayout == YAxesLayout.Segmented))
                        {
                            // E.g. graphRect at X 50 and 800 wide, with a band top of 120 and
                            // height 200, gives a band rectangle at (50, 120) of 800 by 200, which
                            // is then intersected with graphRect.
                            RectangleRD rectangle = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, height);
                            rectangle.Intersect(graphRect);
                            m_rd.SetClipRect(rectangle);
                            if (useClipRectangles)
                            {
                                // The band is wrapped as a one-rectangle white draw data only so
                                // it can be written into the stencil, and is disposed right after.
                                global::ElvaRo.RenderingEngine.DrawData camera = m_rd.MakeRectListDrawData(new RectangleRD[1] { rectangle }, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0f, ColorRD.White);
                                m_rd.DrawDataAsStencil(camera);
                                m_rd.ClearDataFromStencil(clipMask);
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(camera);
                            }
                        }
                        else
                        {
                            m_rd.SetClipRect(graphRect);
                            if (useClipRectangles)
                            {
                                global::ElvaRo.RenderingEngine.DrawData camera2 = m_rd.MakeRectListDrawData(new RectangleRD[1] { graphRect }, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0f, ColorRD.White);
                                m_rd.DrawDataAsStencil(camera2);
                                m_rd.ClearDataFromStencil(clipMask);
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(camera2);
                            }
                        }
                        // The stencil set up above is still enabled while the shadow is drawn; the
                        // scissor box saved before shadow drawing is restored afterwards.
                        m_rd.DrawWithDrawData(series2.rbncc);
                        m_rd.SetClipRect(scissorBox);
                    }
                    else
                    {
                        // Without a visible shadow, the series' shadow draw data reference is set
                        // to null.
                        series2.rbncc = null;
                    }
                    // The stencil is switched off and the clip mask released for each series, so
                    // the fill pass builds its own mask again.
                    if (useClipRectangles)
                    {
                        m_rd.DisableStencil();
                    }
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(clipMask);
                }

                // Labels deferred in stacked views are collected here instead of being drawn at
                // once. The five lists are appended together, one entry per deferred label, so one
                // index addresses a label's text items, series, box, saved scissor and restore
                // flag.
                List<List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>> deferredLabels = new List<List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>>();
                List<BarSeries> deferredSeries = new List<BarSeries>();
                List<RectangleRD> deferredRects = new List<RectangleRD>();
                List<RectangleRD> deferredClips = new List<RectangleRD>();
                List<bool> deferredRestoreFlags = new List<bool>();
                // Fill and label pass, in the same series order as the shadow pass.
                foreach (BarSeries series3 in m_viewXY.m_bApplyZIndex ? System.Linq.Enumerable.ToList(series.OrderBy(p => p.m_iZIndex)) : series)
                {
                    // seriesTop and height match the band in segmentTop, because each kept series
                    // uses this Y axis; the band clipping below reads segmentTop.
                    series3.m_axisY.GetGraphSegmentTopAndHeight(out float seriesTop, out height);
                    global::ElvaRo.RenderingEngine.DrawData clipMask2 = null;
                    bool useClipRectangles = series3.m_aClipAreas != null;
                    if (useClipRectangles)
                    {
                        clipMask2 = CreateClipAreaData(series3, axisMin, axisMax, seriesTop, height);
                    }
                    else
                    {
                        series3.m_aClipAreasInternal = null;
                    }
                    // This scissor box is restored after the series' labels, whatever clip
                    // rectangles the fill and label steps set in between.
                    RectangleRD scissorBox = m_rd.GetClipRect();

                    var barHighlighted = series3.IsHighlighted();

                    if (barHighlighted)
                    {
                        series3.m_colorBorderRD.CalculateGradient(ColorRD.Black, 50.0);
                    }
                    series3.m_bIsDrawnHighlighted = barHighlighted;

                    // With no rectangles the fill step is skipped and the label loop below runs
                    // zero times.
                    int rectCount = series3.m_BarSeriesDrawData.m_rectangles.Count;
                    if (0 < rectCount)
                    {
                        ColorRD bitmapColor = ColorRD.White;
                        // Bitmap fills take their tint from the bitmap settings. A texture is
                        // created when an image exists and the texture handle is negative or
                        // reported disposed, so a lost texture is rebuilt on the next draw.
                        if ((series3.m_fill.m_enumStyle == RectFillStyle.Bitmap || series3.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) && series3.m_fill.m_bitmapFill != null)
                        {
                            bitmapColor = series3.m_fill.m_bitmapFill.m_imageTintColor;
                            if (series3.m_fill.m_bitmapFill.m_image != null && (series3.m_fill.m_bitmapFill.m_texture < 0 || m_rd.IsTextureDisposed(series3.m_fill.m_bitmapFill.m_texture)))
                            {
                                series3.m_fill.m_bitmapFill.m_texture = m_rd.CreateTexture(series3.m_fill.m_bitmapFill.m_bitmapData, series3.m_fill.m_bitmapFill.m_iImageAlpha);
                            }
                        }
                        // The per-bar fill list is kept the same length as the rectangle list.
                        // Missing entries are created by Fill.HandleFill from the series fill;
                        // e.g. 5 rectangles and 3 fills add 2. Surplus entries go through
                        // RemoveRectangles with the rectangle count as start and the surplus as
                        // count, e.g. 5 and 3 for 8 fills.
                        while (series3.m_BarSeriesDrawData.m_fills.Count < rectCount)
                        {
                            series3.m_BarSeriesDrawData.m_fills.Add(Fill.HandleFill(series3.m_fill, true));
                        }
                        if (series3.m_BarSeriesDrawData.m_fills.Count > series3.m_BarSeriesDrawData.m_rectangles.Count)
                        {
                            for (int extraIndex = series3.m_BarSeriesDrawData.m_rectangles.Count; extraIndex < series3.m_BarSeriesDrawData.m_fills.Count; extraIndex++)
                            {
                                series3.RemoveRectangles(series3.m_BarSeriesDrawData.m_rectangles.Count, series3.m_BarSeriesDrawData.m_fills.Count - series3.m_BarSeriesDrawData.m_rectangles.Count);
                            }
                        }
                        int fillCount = series3.m_BarSeriesDrawData.m_fills.Count;
                        ColorRD mColor = series3.m_fill.m_color;
                        ColorRD gradientColor = series3.m_fill.m_colorGradient;
                        GradientFill m_enumGradientFillType = series3.m_fill.m_enumGradientFillType;

                        // Blink tints with rbiwi and advances rbixa on every draw while
                        // highlighted. Simple tints with DefaultColors.SimpleHighlightGradient. Both mix 50.0 from
                        // the untinted base colors saved above, so repeated frames do not compound
                        // the tint. Any other mode leaves the fills as they are.
                        if (barHighlighted)
                        {
                            if (series3.m_mouseHighlight == Highlight.Blink)
                            {
                                // rbixa is incremented once for each highlighted Blink series
                                // drawn, so several blinking series advance it several times
                                // within one draw.
                                rbixa++;
                                for (int n = 0; n < fillCount; n++)
                                {
                                    series3.m_BarSeriesDrawData.m_fills[n].m_color = mColor.CalculateGradient(rbiwi, 50.0);
                                    series3.m_BarSeriesDrawData.m_fills[n].m_colorGradient = gradientColor.CalculateGradient(rbiwi, 50.0);
                                    if (series3.m_fill.m_enumStyle == RectFillStyle.Bitmap || series3.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        series3.m_BarSeriesDrawData.m_fills[n].m_bitmapFill.m_imageTintColor = bitmapColor.CalculateGradient(rbiwi, 50.0);
                                    }
                                    series3.m_BarSeriesDrawData.m_fills[n].m_enumGradientFillType = m_enumGradientFillType;
                                }
                            }
                            else if (series3.m_mouseHighlight == Highlight.Simple)
                            {
                                for (int n = 0; n < fillCount; n++)
                                {
                                    series3.m_BarSeriesDrawData.m_fills[n].m_color = mColor.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    series3.m_BarSeriesDrawData.m_fills[n].m_colorGradient = gradientColor.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    if (series3.m_fill.m_enumStyle == RectFillStyle.Bitmap || series3.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        series3.m_BarSeriesDrawData.m_fills[n].m_bitmapFill.m_imageTintColor = bitmapColor.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    }
                                    series3.m_BarSeriesDrawData.m_fills[n].m_enumGradientFillType = m_enumGradientFillType;
                                }
                            }
                        }
                        // graphRect is set first; the branch below then narrows the clip to the Y
                        // axis band or sets graphRect again.
                        m_rd.SetClipRect(graphRect);
                        // Unlike the shadow pass, the stencil here is built from the bar
                        // rectangles themselves, using the series border width. It is first
                        // cleared with rbjad and 0, the bars are drawn into it, and the clip mask
                        // is cleared out of it.
                        if (series3.m_bLimitYToStackSegment && (stackingLayout == YAxesLayout.Stacked || stackingLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, height);
                            segmentRect.Intersect(graphRect);
                            m_rd.SetClipRect(segmentRect);
                            if (useClipRectangles)
                            {
                                m_rd.ClearStencil(rbjad, 0);
                                global::ElvaRo.RenderingEngine.DrawData camera3 = m_rd.MakeRectListDrawData(series3.m_BarSeriesDrawData.m_rectangles.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)series3.m_dBorderWidth, ColorRD.White);
                                m_rd.DrawDataAsStencil(camera3);
                                m_rd.ClearDataFromStencil(clipMask2);
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(camera3);
                            }
                        }
                        else
                        {
                            m_rd.SetClipRect(graphRect);
                            if (useClipRectangles)
                            {
                                m_rd.ClearStencil(rbjad, 0);
                                global::ElvaRo.RenderingEngine.DrawData camera4 = m_rd.MakeRectListDrawData(series3.m_BarSeriesDrawData.m_rectangles.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)series3.m_dBorderWidth, ColorRD.White);
                                m_rd.DrawDataAsStencil(camera4);
                                m_rd.ClearDataFromStencil(clipMask2);
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(camera4);
                            }
                        }
                        // Each rectangle is drawn with the fill entry at the same index, plus the
                        // border width and border color; the last argument tells it whether the
                        // stencil above was set up.
                        RenderFillRectangles(series3.m_BarSeriesDrawData.m_rectangles, series3.m_BarSeriesDrawData.m_fills, 0, (float)series3.m_dBorderWidth, series3.m_colorBorderRD, useClipRectangles);
                        if (useClipRectangles)
                        {
                            m_rd.DisableStencil();
                        }
                        // After drawing, the series fill and every fill entry get the saved base
                        // colors and bitmap tint back, so any tint applies only to this draw.
                        if (barHighlighted)
                        {
                            series3.m_fill.m_color = mColor;
                            series3.m_fill.m_colorGradient = gradientColor;
                            for (int n = 0; n < fillCount; n++)
                            {
                                series3.m_BarSeriesDrawData.m_fills[n].m_color = mColor;
                                series3.m_BarSeriesDrawData.m_fills[n].m_colorGradient = gradientColor;
                                series3.m_BarSeriesDrawData.m_fills[n].m_bitmapFill.m_imageTintColor = bitmapColor;
                            }
                        }
                    }
                    // The clip mask is released once the bars are filled; labels are clipped only
                    // by scissor rectangles, never by clip areas.
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(clipMask2);
                    // Label loop. Each rectangle maps to a value through m_dataIndexs, and a
                    // negative index falls back to the rectangle's own position. Labels are
                    // skipped when the label style is hidden or the value's text is null or empty.
                    for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
                    {
                        RectangleRD barRect = series3.m_BarSeriesDrawData.m_rectangles[rectIndex];
                        int valueIndex = series3.m_BarSeriesDrawData.m_dataIndexs[rectIndex];
                        if (valueIndex < 0)
                        {
                            valueIndex = rectIndex;
                        }
                        if (!series3.m_labelStyle.m_bVisible || series3.m_aValues[valueIndex].Text == null || series3.m_aValues[valueIndex].Text.Length <= 0)
                        {
                            continue;
                        }
                        double barValue = series3.m_aValues[valueIndex].Value;
                        Alignment horizAlignment = Alignment.Center;
                        Alignment vertAlignment = Alignment.Center;
                        int labelX = 0;
                        float bottom = 0f;
                        bool stackSegmentLabel = false;
                        // Vertical placement sets bottom, the anchor Y, and the vertical
                        // alignment. Outside moves the anchor away from the bar or band edge by
                        // m_iDistance, plus the border width when the border is Outer, and inside
                        // moves it the other way. E.g. BarTop outside at Y 40 with distance 5 and
                        // an Outer border 2 wide gives 40 - 5 - 2 = 33 with Near alignment.
                        switch (series3.m_labelStyle.m_enumVertAlign)
                        {
                            case BarsTitleVerticalAlign.BarTop:
                                bottom = MathRoutines.RoundToInt(barRect.Y);
                                if (series3.m_labelStyle.m_bOutside)
                                {
                                    vertAlignment = Alignment.Near;
                                    bottom -= series3.m_labelStyle.m_iDistance;
                                    if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        bottom -= (float)series3.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    vertAlignment = Alignment.Far;
                                    bottom += series3.m_labelStyle.m_iDistance;
                                    if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        bottom += (float)series3.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                break;
                            // Center placement ignores outside, distance and border; only the
                            // label offset added later moves it.
                            case BarsTitleVerticalAlign.BarCenter:
                                bottom = MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2f);
                                vertAlignment = Alignment.Center;
                                break;
                            case BarsTitleVerticalAlign.BarBottom:
                                bottom = MathRoutines.RoundToInt(barRect.Y + barRect.Height);
                                if (series3.m_labelStyle.m_bOutside)
                                {
                                    vertAlignment = Alignment.Far;
                                    bottom += series3.m_labelStyle.m_iDistance;
                                    if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        bottom += (float)series3.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    vertAlignment = Alignment.Near;
                                    bottom -= series3.m_labelStyle.m_iDistance;
                                    if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        bottom -= (float)series3.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                break;
                            // Band modes anchor every label of the series to the same Y axis band
                            // edge and set stackSegmentLabel, which saves and later restores the
                            // scissor around this label.
                            case BarsTitleVerticalAlign.StackSegmentTop:
                                stackSegmentLabel = true;
                                bottom = segmentTop;
                                if (series3.m_labelStyle.m_bOutside)
                                {
                                    vertAlignment = Alignment.Near;
                                    bottom -= series3.m_labelStyle.m_iDistance;
                                    if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        bottom -= (float)series3.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    vertAlignment = Alignment.Far;
                                    bottom += series3.m_labelStyle.m_iDistance;
                                    if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        bottom += (float)series3.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                break;
                            case BarsTitleVerticalAlign.StackSegmentBottom:
                                stackSegmentLabel = true;
                                bottom = segmentTop + height;
                                if (series3.m_labelStyle.m_bOutside)
                                {
                                    vertAlignment = Alignment.Far;
                                    bottom += series3.m_labelStyle.m_iDistance;
                                    if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        bottom += (float)series3.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    vertAlignment = Alignment.Near;
                                    bottom -= series3.m_labelStyle.m_iDistance;
                                    if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        bottom -= (float)series3.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                break;
                        }
                        // applyYOffsetLater is set only on the left/right edge path in a stacked
                        // view, where the label is queued rather than drawn at once; centered
                        // labels are never queued.
                        bool applyYOffsetLater = false;
                        switch (series3.m_labelStyle.m_enumHorizAlign)
                        {
                            // BarCenter anchors the label at the rounded horizontal middle of the
                            // bar, e.g. X 100 and width 50 give 125.
                            case BarsTitleHorizontalAlign.BarCenter:
                                labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2f);
                                horizAlignment = Alignment.Center;
                                break;
                            default:
                                {
                                    bool leftEdge;
                                    // Without stacking, the edge flips with both axis reversal and
                                    // the value's sign: BarLeft on a normal axis picks the left
                                    // edge for values of 0 or more and the right edge for
                                    // negatives, and BarRight or a reversed axis inverts that.
                                    // E.g. BarRight, normal axis, value -3 picks the left edge.
                                    // With stacking the sign is ignored and only reversal flips
                                    // the edge.
                                    if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
                                    {
                                        leftEdge = (series3.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series3.m_axisX.m_bReversed && 0.0 <= barValue)
                                            || (series3.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && series3.m_axisX.m_bReversed && barValue < 0.0)
                                            || (series3.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series3.m_axisX.m_bReversed && 0.0 <= barValue)
                                            || (series3.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && !series3.m_axisX.m_bReversed && barValue < 0.0);
                                    }
                                    else
                                    {
                                        leftEdge = ((series3.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series3.m_axisX.m_bReversed) || (series3.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series3.m_axisX.m_bReversed));
                                        applyYOffsetLater = true;
                                    }
                                    // On the left edge, outside places the label with Near
                                    // alignment and moves it left, inside uses Far and moves it
                                    // right; the right edge mirrors this. The border width is cast
                                    // to int here but added as float vertically, so a 1.5 border
                                    // shifts 1 pixel horizontally and 1.5 vertically.
                                    if (leftEdge)
                                    {
                                        labelX = MathRoutines.RoundToInt(barRect.X);
                                        switch (series3.m_labelStyle.m_bOutside)
                                        {
                                            case true:
                                                horizAlignment = Alignment.Near;
                                                labelX -= series3.m_labelStyle.m_iDistance;
                                                if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                                {
                                                    labelX -= (int)series3.m_labelStyle.m_border.m_dWidth;
                                                }
                                                break;
                                            default:
                                                horizAlignment = Alignment.Far;
                                                labelX += series3.m_labelStyle.m_iDistance;
                                                if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                                {
                                                    labelX += (int)series3.m_labelStyle.m_border.m_dWidth;
                                                }
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width);
                                        switch (series3.m_labelStyle.m_bOutside)
                                        {
                                            case true:
                                                horizAlignment = Alignment.Far;
                                                labelX += series3.m_labelStyle.m_iDistance;
                                                if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                                {
                                                    labelX += (int)series3.m_labelStyle.m_border.m_dWidth;
                                                }
                                                break;
                                            default:
                                                horizAlignment = Alignment.Near;
                                                labelX -= series3.m_labelStyle.m_iDistance;
                                                if (series3.m_labelStyle.m_border.m_style == BorderType.Outer)
                                                {
                                                    labelX -= (int)series3.m_labelStyle.m_border.m_dWidth;
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                }
                        }
                        // The style offset is added after placement, so it shifts the anchor in
                        // every alignment mode, centered ones included.
                        labelX += series3.m_labelStyle.m_offset.m_iX;
                        bottom += series3.m_labelStyle.m_offset.m_iY;
                        var leftOutRect = RectangleRD.Empty;
                        // For band-edge labels, the current scissor is saved in leftOutRect and
                        // replaced by RectangleRD.Empty; other labels set graphRect instead.
                        if (stackSegmentLabel)
                        {
                            leftOutRect = m_rd.GetClipRect();
                            m_rd.SetClipRect(RectangleRD.Empty);
                        }
                        else
                        {
                            m_rd.SetClipRect(graphRect);
                        }
                        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                        global::ElvaRo.RenderingDefinitions.SharedFont labelFont = series3.m_labelStyle.m_font;
                        // The measured text rectangle is cached on the value and recomputed by
                        // rbjbe only when none is cached yet (Empty) or the font size changed;
                        // e.g. switching from size 10 to 12 remeasures once and later draws reuse
                        // the result.
                        if (series3.m_aValues[valueIndex].rbkue == RectangleRD.Empty || series3.m_aValues[valueIndex].rbkuf != labelFont.Size)
                        {
                            series3.m_aValues[valueIndex].rbkue = rbjbe(series3.m_aValues[valueIndex].Text, labelFont);
                            series3.m_aValues[valueIndex].rbkuf = labelFont.Size;
                        }
                        RectangleRD textRect = series3.m_aValues[valueIndex].rbkue;
                        // textRect is passed by reference here and then supplies the label box
                        // size.
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem labelText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series3, null, series3.m_aValues[valueIndex].Text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, bottom), labelFont, series3.m_labelStyle.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizAlignment, (global::ElvaRo.RenderingDefinitions.Alignment)vertAlignment, series3.m_labelStyle.m_dAngle, ref textRect);
                        PointFloat labelCenter = rbjol(labelText, rbjbe).ToChartType();
                        // labelRect is a textRect-sized box centered on the point rbjol returns;
                        // e.g. center (200, 80) with text 40 by 16 gives a box from (180, 72) to
                        // (220, 88).
                        RectangleRD labelRect = new RectangleRD(labelCenter.X - textRect.Width / 2f, labelCenter.Y - textRect.Height / 2f, textRect.Width, textRect.Height);
                        // Horizontal limits are rbixd and the left margin, or the zoom area's draw
                        // rectangle when zoomed; vertical limits are always graphRect's top and
                        // bottom.
                        float rightLimit = rbixd;
                        float leftLimit = m_viewXY.m_iMarginLeft;
                        if (zoomArea != null)
                        {
                            leftLimit = (float)zoomArea.DrawRectangle.Left;
                            rightLimit = (float)zoomArea.DrawRectangle.Right;
                        }
                        bool labelClipped = false;
                        // A label is dropped if it lies wholly right of rightLimit, ends left of
                        // 0, or falls wholly above or below graphRect. On a normal axis a label
                        // whose left edge crosses leftLimit is dropped; on a reversed one only a
                        // label wholly left of it. With leftLimit 50, a box from 45 to 80 is
                        // dropped on a normal axis and kept on a reversed one.
                        labelClipped = ((!axisX.m_bReversed) ? (labelRect.Right < 0f || rightLimit < labelRect.Left || labelRect.Left < leftLimit || labelRect.Bottom < graphTop || graphBottom < labelRect.Top) : (labelRect.Right < 0f || rightLimit < labelRect.Left || labelRect.Right < leftLimit || labelRect.Bottom < graphTop || graphBottom < labelRect.Top));
                        if (!labelClipped)
                        {
                            // Deferred labels store their series, box, saved scissor and flag now;
                            // background and text are drawn after all bars of this Y axis.
                            if (applyYOffsetLater)
                            {
                                deferredSeries.Add(series3);
                                deferredRects.Add(labelRect);
                                deferredClips.Add(leftOutRect);
                                deferredRestoreFlags.Add(stackSegmentLabel);
                            }
                            else
                            {
                                // With band limiting, the background is clipped to the label box
                                // within the Y axis band, while the text below is clipped to the
                                // band within graphRect.
                                if (series3.m_bLimitYToStackSegment && (stackingLayout == YAxesLayout.Stacked || stackingLayout == YAxesLayout.Segmented))
                                {
                                    RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, height);
                                    segmentRect.Intersect(labelRect);
                                    m_rd.SetClipRect(segmentRect);
                                }
                                else
                                {
                                    m_rd.SetClipRect(graphRect);
                                }
                                // FillShape paints the label background and border before the
                                // text, with the style's fill, angle and border; the inside flag
                                // passed is the negation of m_bOutside.
                                FillShape(labelRect, new PointFloat(0.5f, 0.5f), series3.m_labelStyle.m_fill, !series3.m_labelStyle.m_bOutside, m_viewXY.rblup, series3.m_labelStyle.m_dAngle, series3.m_labelStyle.m_border.m_style, (float)series3.m_labelStyle.m_border.m_dWidth, series3.m_labelStyle.m_border.m_color1, series3.m_labelStyle.m_border.m_color2, false);
                            }
                            // Shadow text items are added first, so they precede the label text in
                            // the batch.
                            if (series3.m_labelStyle.m_shadow != null)
                            {
                                labelTexts.AddRange(series3.m_labelStyle.m_shadow.MakeShadowBatchTextDrawItems(labelText));
                            }
                            labelTexts.Add(labelText);
                            if (applyYOffsetLater)
                            {
                                deferredLabels.Add(labelTexts);
                            }
                            else
                            {
                                if (series3.m_bLimitYToStackSegment && (stackingLayout == YAxesLayout.Stacked || stackingLayout == YAxesLayout.Segmented))
                                {
                                    RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, height);
                                    segmentRect.Intersect(graphRect);
                                    m_rd.SetClipRect(segmentRect);
                                }
                                else
                                {
                                    m_rd.SetClipRect(graphRect);
                                }
                                m_rd.DrawRotatedStringBatch(labelTexts, false);
                            }
                        }
                        // Band-edge labels put back the scissor saved in leftOutRect, even when
                        // the label was dropped or deferred.
                        if (stackSegmentLabel)
                        {
                            m_rd.SetClipRect(leftOutRect);
                        }
                    }
                    m_rd.SetClipRect(scissorBox);
                }
                // Deferred labels are drawn after every series of this Y axis has been filled, so
                // no later bar of this axis is painted over them. Unlike immediate labels, the
                // background is clipped to the label box itself when band limiting is off.
                if (0 < deferredSeries.Count)
                {
                    int deferredCount = deferredSeries.Count;
                    for (int deferredIndex = 0; deferredIndex < deferredCount; deferredIndex++)
                    {
                        BarSeries barSeries = deferredSeries[deferredIndex];
                        RectangleRD deferredRect = deferredRects[deferredIndex];
                        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labels = deferredLabels[deferredIndex];
                        bool restoreClip = deferredRestoreFlags[deferredIndex];
                        RectangleRD leftOutRect2 = deferredClips[deferredIndex];
                        // segmentTop and height still hold this Y axis' band here, which is the
                        // band of every deferred series since each uses this axis.
                        if (barSeries.m_bLimitYToStackSegment && (stackingLayout == YAxesLayout.Stacked || stackingLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, height);
                            segmentRect.Intersect(deferredRect);
                            m_rd.SetClipRect(segmentRect);
                        }
                        else
                        {
                            m_rd.SetClipRect(deferredRect);
                        }
                        FillShape(deferredRect, new PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside, m_viewXY.rblup, barSeries.m_labelStyle.m_dAngle, barSeries.m_labelStyle.m_border.m_style, (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.m_color1, barSeries.m_labelStyle.m_border.m_color2, false);
                        if (barSeries.m_bLimitYToStackSegment && (stackingLayout == YAxesLayout.Stacked || stackingLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, height);
                            segmentRect.Intersect(graphRect);
                            m_rd.SetClipRect(segmentRect);
                        }
                        else
                        {
                            m_rd.SetClipRect(graphRect);
                        }
                        m_rd.DrawRotatedStringBatch(labels, false);
                        // Only band-edge labels restore a saved scissor here; other deferred
                        // labels leave the clip as it was set for their text.
                        if (restoreClip)
                        {
                            m_rd.SetClipRect(leftOutRect2);
                        }
                    }
                }
            }
        }
    }
}
