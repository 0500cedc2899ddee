/*
 * Draws every bar series of one x axis, working through the y axes one at a time and clipping to
 * the graph area. For each y axis it collects the visible series bound to this x axis and that y
 * axis, turns their values into bar groups and rectangles, and then draws in three passes. The
 * first pass draws all bar shadows. The second draws the bars with any highlight tint and gradient
 * flip, and draws value labels either at once or, when bars are stacked, queues them in parallel
 * lists. The third pass draws the queued labels so they sit on top of every bar of that axis. Each
 * series keeps its own clip rectangle and clip-area stencil, and these are rebuilt and reset in
 * every pass.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using SharpDX.DirectWrite;
using System.Security.Cryptography;
using System.Windows.Media.TextFormatting;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    ///  Chart control.
    /// </summary>
    public sealed partial class LightningChart :
        ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        //--------------------------------------------------------------------
        //area DrawMisc
        private void DrawBarSeries(ElvaRo.WPF.Charting.Axes.AxisX axisX, RectangleRD rectGraph, AxisRange range = default(AxisRange))
        {
            // Pixel top and height of the current y axis's graph segment. They are reassigned on
            // each pass of the y-axis loop and feed the zero line, the segment clip rectangle, the
            // clip-area geometry and the StackSegment label positions.
            float segmentTop = 0f;
            float segmentHeight = 0f;
            // The value span used to build bar groups comes from the x axis unless a range is
            // passed. The override reaches only CreateBarGroupsInRange and CalculateBarPositions;
            // clip-area geometry below is still built from the axis's own minimum and maximum.
            double minimum = axisX.m_dMinimum;
            double maximum = axisX.m_dMaximum;
            if (range != null)
            {
                minimum = range.Minimum;
                maximum = range.Maximum;
            }
            // A null y-axis list counts as zero axes, so the method then draws nothing and throws
            // nothing.
            int yAxisCount = ((m_viewXY.m_listYAxes != null) ?
                m_viewXY.m_listYAxes.Count : 0);
            // For every destination except SVG file output, each clip/stencil block below sets the
            // clip rectangle before building the stencil. For SVG output the stencil is built
            // first and the clip rectangle is set afterwards.
            bool clipFirst = rbjfw.m_destination != ElvaRo.Common.InternalEnums.Destination.FileSVG;
            // Each y axis is handled on its own, with its own series list, bar groups, shadows,
            // bars and labels. Its deferred labels are finished before the next axis starts, so a
            // later axis can paint over an earlier axis's labels.
            for (int yAxisIndex = 0; yAxisIndex < yAxisCount; yAxisIndex++)
            {
                ElvaRo.WPF.Charting.Axes.AxisY axisY = m_viewXY.m_listYAxes[yAxisIndex];
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                // Receives the series that belong to this x and y axis pair, in m_listBarSeries
                // order. Z ordering is applied later, only when drawing.
                List<ElvaRo.WPF.Charting.SeriesXY.BarSeries> seriesList = new List<ElvaRo.WPF.Charting.SeriesXY.BarSeries>();
                int maxValueCount = 0;
                // Pixel coordinate of value 0 inside this axis's segment. CalculateBarRectangles
                // receives it as the baseline that bars grow from, upward or downward.
                float zeroLevel = axisY.ValueToCoord(0d, segmentTop, segmentHeight);
                {
                    // Declared once for the whole series loop and passed by reference to each
                    // series' rendering event. A series is collected only if the flag is false
                    // after its event returns.
                    bool noValues = false;
                    int barSeriesCount = ((m_viewXY.m_listBarSeries != null) ?
                        m_viewXY.m_listBarSeries.Count : 0);
                    for (int seriesIndex = 0; seriesIndex < barSeriesCount; seriesIndex++)
                    {
                        ElvaRo.WPF.Charting.SeriesXY.BarSeries barSeries = m_viewXY.m_listBarSeries[seriesIndex];
                        // Hidden series are skipped entirely: they get no axis checks, raise no
                        // event and draw no shadow, bar or label.
                        if (barSeries.m_bVisible)
                        {
                            // A series that reports it cannot highlight in this view is given the
                            // view as its new parent before its axes are resolved.
                            if (!barSeries.CanHighlight(m_viewXY))
                            {
                                barSeries.SetNewParent(m_viewXY);
                            }
                            // The x-axis assignment is checked for every visible series, including
                            // those that turn out to sit on a different x axis. A series with an
                            // unresolvable x axis therefore throws no matter which x axis is being
                            // drawn.
                            if (!m_viewXY.AssignSeriesXAxis(barSeries))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(69195), false);
                            }
                            if (barSeries.m_axisX == axisX)
                            {
                                // The y axis is resolved only for series on the x axis being
                                // drawn. A failed assignment throws the same message type as the x
                                // check, with a different message argument.
                                if (!m_viewXY.AssignSeriesYAxis(barSeries))
                                {
                                    throw new ChartException(
                                        this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(69134), false);
                                }
                                if (barSeries.m_axisY == axisY)
                                {
                                    // The rendering event runs once per y-axis pass for each
                                    // matching series. A handler can set the flag to keep the
                                    // series out of this draw.
                                    barSeries.RaiseBeforeSeriesRenderingEvent(ref noValues);
                                    if (!noValues)
                                    {
                                        seriesList.Add(barSeries);
                                        // Tracks the longest value array among the collected
                                        // series. For example, series holding 3, 7 and 5 values
                                        // give maxValueCount 7, which CreateBarGroupsInRange
                                        // receives as its group count bound.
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
                }
                List<BarGroup> dataPoints = new List<BarGroup>();
                // CreateBarGroupsInRange fills dataPoints through the reference parameter and
                // returns how many groups fall inside minimum..maximum. A result of zero skips all
                // positioning.
                int pointCount = CreateBarGroupsInRange(seriesList, maxValueCount, ref dataPoints, minimum, maximum);
                // Both ends are cleared up front, so an axis with no groups in range reports none.
                // m_listBarGroupData, however, keeps its previous list when the count is zero,
                // because it is only replaced inside the branch.
                axisY.m_barGroupDataFirst = null;
                axisY.m_barGroupDataLast = null;
                if (0 < pointCount)
                {
                    axisY.m_listBarGroupData = dataPoints;
                    // CalculateBarPositions returns the index that CalculateBarRectangles starts
                    // from. The draw passes below read each series' m_BarSeriesDrawData
                    // rectangles, values, data indexes and fills.
                    int startIndex = CalculateBarPositions(axisX, pointCount, dataPoints, range);
                    CalculateBarRectangles(axisX, segmentTop, segmentHeight, axisY, startIndex, pointCount, zeroLevel, dataPoints);
                    axisY.m_barGroupDataFirst = dataPoints[0];
                    axisY.m_barGroupDataLast = dataPoints[dataPoints.Count - 1];
                }
                // Graph edges used to cull shadow rectangles and label boxes that lie completely
                // outside the graph area.
                float top = rectGraph.Top;
                float bottom = rectGraph.Bottom;
                float left = rectGraph.Left;
                float right = rectGraph.Right;
                // A white rectangle the size of rectGraph. It is drawn into the stencil as the
                // base area from which clip-area geometry is then excluded.
                global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi blueColorDX = m_rdGDI.MakeRectangle(rectGraph, 0.0,
                    ColorRD.White, ColorRD.White, 0.0);
                // Layered is assumed when the view has no axis layout object. Only Stacked and
                // Segmented layouts narrow the clip to the axis segment.
                YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                {
                    enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                }
                // Shadow pass. With z ordering on, series are sorted by ascending m_iZIndex, so
                // higher values draw later and end on top. OrderBy is a stable sort, so series
                // with equal z keep their list order. All shadows of this axis are drawn before
                // any bar, so no shadow covers a bar of this axis.
                foreach (ElvaRo.WPF.Charting.SeriesXY.BarSeries seriesShadow in (m_viewXY.m_bApplyZIndex ?
                     (from s in seriesList orderby s.m_iZIndex select s).ToList<ElvaRo.WPF.Charting.SeriesXY.BarSeries>() : seriesList))
                {
                    global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clipGeometry = null;
                    // Clip areas are a per-series option. Their geometry spans the x axis's full
                    // minimum..maximum and the current segment, and it is rebuilt and disposed for
                    // each series in each pass.
                    bool hasClipAreas = seriesShadow.m_aClipAreas != null;
                    if (hasClipAreas)
                    {
                        clipGeometry = MakeClipAreasDrawDataGDI(seriesShadow, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                    }
                    if (seriesShadow.m_shadow.m_bVisible)
                    {
                        // The clip rectangle in force before this series is saved and restored
                        // once its shadow is drawn.
                        RectangleRD rect = m_rdGDI.GetClipRect();
                        // One shadow slot per bar rectangle. Every slot starts as a zero
                        // rectangle, so a culled slot differs from a kept one only by the fields
                        // set below.
                        RectangleRD[] arectShadow = new RectangleRD[seriesShadow.m_BarSeriesDrawData.m_rectangles.Count];
                        {
                            for (int rectIndex = 0; rectIndex < seriesShadow.m_BarSeriesDrawData.m_rectangles.Count; rectIndex++)
                            {
                                RectangleRD rectSource = seriesShadow.m_BarSeriesDrawData.m_rectangles[rectIndex];
                                // The test uses the union of the bar and its offset copy. Example:
                                // a bar from x 10 to 30 with offset x 5 spans 10..35, so with
                                // graph left at 40 the test finds 35 < 40 and the shadow gets zero
                                // width.
                                if (!(Math.Max(rectSource.Right + seriesShadow.m_shadow.m_offset.m_iX, rectSource.Right) < left
                                    || right < Math.Min(rectSource.Left, rectSource.Left + seriesShadow.m_shadow.m_offset.m_iX)
                                    || Math.Max(rectSource.Bottom, rectSource.Bottom + seriesShadow.m_shadow.m_offset.m_iY) < top
                                    || bottom < Math.Min(rectSource.Top, rectSource.Top + seriesShadow.m_shadow.m_offset.m_iY)))
                                {
                                    arectShadow[rectIndex].X = rectSource.X + seriesShadow.m_shadow.m_offset.m_iX;
                                    arectShadow[rectIndex].Y = rectSource.Y + seriesShadow.m_shadow.m_offset.m_iY;
                                    arectShadow[rectIndex].Width = rectSource.Width;
                                    arectShadow[rectIndex].Height = rectSource.Height;
                                }
                                else
                                {
                                    // Only the width is written. X, Y and Height stay at the zero
                                    // values the array was created with.
                                    arectShadow[rectIndex].Width = 0;
                                }
                            }
                        }
                        // All shadows of the series go into one draw-data object. The shadow
                        // colour is used for the first colour, the second colour and the border,
                        // with no gradient direction and zero border width.
                        global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi shadowColorDX = m_rdGDI.MakeRectListDrawData(arectShadow, seriesShadow.m_shadow.m_color,
                            seriesShadow.m_shadow.m_color, ElvaRo.RenderingDefinitions.Direction.None, 0.0f, seriesShadow.m_shadow.m_color);
                        // With m_bLimitYToStackSegment on a Stacked or Segmented layout, the clip
                        // is the segment's band across the full graph width, trimmed to rectGraph.
                        // In every other case the clip is rectGraph itself.
                        if (seriesShadow.m_bLimitYToStackSegment)
                        {
                            if (enumYAxesLayout == YAxesLayout.Stacked || enumYAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD rectYAxis = new RectangleRD(rectGraph.Left, segmentTop, rectGraph.Width, segmentHeight);
                                rectYAxis.Intersect(rectGraph);
                                if (clipFirst)
                                {
                                    m_rdGDI.SetClipRect(rectYAxis);
                                }
                                if (hasClipAreas)
                                {
                                    // The stencil sequence is clear, draw the white graph
                                    // rectangle, exclude the clip-area geometry, then apply. After
                                    // it, drawing is allowed inside the graph except inside the
                                    // series' clip areas.
                                    m_rdGDI.ClearStencil();
                                    m_rdGDI.DrawDataAsStencil(blueColorDX);
                                    m_rdGDI.ExcludeDrawDataFromStencil(clipGeometry);
                                    m_rdGDI.ApplyStencil();
                                }
                                if (!clipFirst)
                                {
                                    m_rdGDI.SetClipRect(rectYAxis);
                                }
                            }
                            else
                            {
                                if (clipFirst)
                                {
                                    m_rdGDI.SetClipRect(rectGraph);
                                }
                                if (hasClipAreas)
                                {
                                    m_rdGDI.ClearStencil();
                                    m_rdGDI.DrawDataAsStencil(blueColorDX);
                                    m_rdGDI.ExcludeDrawDataFromStencil(clipGeometry);
                                    m_rdGDI.ApplyStencil();
                                }
                                if (!clipFirst)
                                {
                                    m_rdGDI.SetClipRect(rectGraph);
                                }
                            }
                        }
                        else
                        {
                            if (clipFirst)
                            {
                                m_rdGDI.SetClipRect(rectGraph);
                            }
                            if (hasClipAreas)
                            {
                                m_rdGDI.ClearStencil();
                                m_rdGDI.DrawDataAsStencil(blueColorDX);
                                m_rdGDI.ExcludeDrawDataFromStencil(clipGeometry);
                                m_rdGDI.ApplyStencil();
                            }
                            if (!clipFirst)
                            {
                                m_rdGDI.SetClipRect(rectGraph);
                            }
                        }
                        // The shadow draw data is drawn with its second argument true. The saved
                        // clip rectangle is restored right after, before the stencil is disabled.
                        m_rdGDI.DrawWithDrawData(shadowColorDX, true);
                        m_rdGDI.SetClipRect(rect);
                    }
                    else
                    {
                        // When the series' shadow is hidden, rbncc is set to null for that series.
                        seriesShadow.rbncc = null;
                    }
                    // The stencil is disabled per series so one series' clip areas never mask the
                    // next series. The geometry is disposed whether or not a shadow was drawn.
                    if (hasClipAreas)
                    {
                        m_rdGDI.DisableStencil();
                    }
                    if (clipGeometry != null)
                    {
                        clipGeometry.Dispose();
                    }
                }
                // Five lists describe the queued labels. listDrawLabelsAfterRect, its rectangle,
                // clip and flag lists are appended together, and listsLabels is appended under the
                // same condition in the same visible-label branch. Index i therefore always refers
                // to the same label in all five lists.
                List<List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>> listsLabels = new List<List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>>();
                List<ElvaRo.WPF.Charting.SeriesXY.BarSeries> listDrawLabelsAfterRect = new List<ElvaRo.WPF.Charting.SeriesXY.BarSeries>();
                List<RectangleRD> listDrawLabelsAfterRect_rect = new List<RectangleRD>();
                List<RectangleRD> listDrawLabelsAfterRect_clippingRect = new List<RectangleRD>();
                List<bool> listDrawLabelsAfterRect_b = new List<bool>();
                // Bar and label pass, in the same series order as the shadow pass.
                foreach (ElvaRo.WPF.Charting.SeriesXY.BarSeries seriesBar in (m_viewXY.m_bApplyZIndex ?
                     (from s in seriesList orderby s.m_iZIndex select s).ToList<ElvaRo.WPF.Charting.SeriesXY.BarSeries>() : seriesList))
                {
                    global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clipGeometry = null;
                    bool hasClipAreas = seriesBar.m_aClipAreas != null;
                    if (hasClipAreas)
                    {
                        clipGeometry = MakeClipAreasDrawDataGDI(seriesBar, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                    }
                    int rectCount = seriesBar.m_BarSeriesDrawData.m_rectangles.Count;
                    // The clip rectangle in force before this series is saved here and restored
                    // after its bars and labels are done.
                    RectangleRD clipRectBackup = m_rdGDI.GetClipRect();
                    if (0 < rectCount)
                    {
                        // The highlight state at draw time is stored on the series as
                        // m_bIsDrawnHighlighted.
                        bool highlighted = seriesBar.IsHighlighted();
                        if (highlighted)
                        {
                            seriesBar.m_colorBorderRD.CalculateGradient(ColorRD.Black, 50.0);
                        }
                        seriesBar.m_bIsDrawnHighlighted = highlighted;
                        {
                            // Each rectangle needs a fill. Missing fills are made from the series
                            // fill with Fill.HandleFill; for example, 3 fills and 5 rectangles
                            // gain two copies.
                            while (seriesBar.m_BarSeriesDrawData.m_fills.Count < rectCount)
                            {
                                seriesBar.m_BarSeriesDrawData.m_fills.Add(Fill.HandleFill(seriesBar.m_fill, true));
                            }
                        }
                        {
                            // When more fills than rectangles exist, RemoveRectangles is called
                            // from the rectangle count with the surplus as the count.
                            if (seriesBar.m_BarSeriesDrawData.m_fills.Count > seriesBar.m_BarSeriesDrawData.m_rectangles.Count)
                            {
                                for (int fillIndex = seriesBar.m_BarSeriesDrawData.m_rectangles.Count; fillIndex < seriesBar.m_BarSeriesDrawData.m_fills.Count; fillIndex++)
                                {
                                    seriesBar.RemoveRectangles(seriesBar.m_BarSeriesDrawData.m_rectangles.Count,
                                        seriesBar.m_BarSeriesDrawData.m_fills.Count - seriesBar.m_BarSeriesDrawData.m_rectangles.Count);
                                }
                            }
                            // The series fill's colours, tint, gradient direction and fill type
                            // are captured before any tinting. Highlight blending always starts
                            // from these originals, and the restore step puts them back.
                            int fillCount = seriesBar.m_BarSeriesDrawData.m_fills.Count;
                            ColorRD fillColorOriginal = seriesBar.m_fill.m_color;
                            ColorRD gradientColor2_original = seriesBar.m_fill.m_colorGradient;
                            ColorRD textureColor = seriesBar.m_fill.m_bitmapFill.m_imageTintColor;
                            double gradientDirectionOriginal = seriesBar.m_fill.m_dGradientDirection;
                            GradientFill gradientFillTypeOriginal = seriesBar.m_fill.m_enumGradientFillType;
                            if (highlighted)
                            {
                                if (seriesBar.m_mouseHighlight == Highlight.Blink)
                                {
                                    // rbixa is incremented once each time a blink-highlighted
                                    // series with at least one bar is drawn.
                                    ++rbixa;
                                    for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                                    {
                                        // In blink mode each fill's colour, second colour and
                                        // texture colour is blended 50 with rbiwi. Simple mode
                                        // blends them with DefaultColors.SimpleHighlightGradient instead.
                                        seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_color =
                                            fillColorOriginal.CalculateGradient(rbiwi, 50.0);
                                        seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_colorGradient =
                                            gradientColor2_original.CalculateGradient(rbiwi, 50.0);
                                        seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_bitmapFill.m_imageTintColor =
                                            textureColor.CalculateGradient(rbiwi, 50.0);
                                        seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_enumGradientFillType = gradientFillTypeOriginal;
                                    }
                                }
                                else if (seriesBar.m_mouseHighlight == Highlight.Simple)
                                {
                                    // In both highlight modes every fill also takes the series
                                    // fill's gradient fill type, so a per-fill type is replaced by
                                    // the series type while highlighted.
                                    for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                                    {
                                        seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_color =
                                            fillColorOriginal.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                        seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_colorGradient =
                                            gradientColor2_original.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                        seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_bitmapFill.m_imageTintColor =
                                            textureColor.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                        seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_enumGradientFillType = gradientFillTypeOriginal;
                                    }
                                }
                            }
                            {
                                // Bars with negative values get a mirrored gradient direction,
                                // computed from the series fill's original direction rather than
                                // the fill's own. For example, 90 becomes 270, 450 also becomes
                                // 270 (450 % 360 = 90), and 0 becomes 360.
                                int directionCount = seriesBar.m_BarSeriesDrawData.m_fills.Count;
                                List<double> listAngleBackups = null;
                                if (0 < directionCount)
                                {
                                    // Every fill's current direction is saved first, so the flip
                                    // lasts only for this draw call.
                                    listAngleBackups = new List<double>(directionCount);
                                    for (int angleIndex = 0; angleIndex < directionCount; angleIndex++)
                                    {
                                        listAngleBackups.Add(seriesBar.m_BarSeriesDrawData.m_fills[angleIndex].m_dGradientDirection);
                                    }
                                    for (int angleIndex = 0; angleIndex < directionCount; angleIndex++)
                                    {
                                        if (seriesBar.m_BarSeriesDrawData.m_values[angleIndex] < 0)
                                        {
                                            seriesBar.m_BarSeriesDrawData.m_fills[angleIndex].m_dGradientDirection =
                                                360 - (gradientDirectionOriginal % 360);
                                        }
                                    }
                                }
                                // The clip and stencil setup matches the shadow pass: segment
                                // band, or rectGraph, with the stencil built before or after the
                                // clip depending on clipFirst.
                                if (seriesBar.m_bLimitYToStackSegment)
                                {
                                    if (enumYAxesLayout == YAxesLayout.Stacked ||
                                        enumYAxesLayout == YAxesLayout.Segmented)
                                    {
                                        RectangleRD rectYAxis = new RectangleRD(rectGraph.Left, segmentTop, rectGraph.Width, segmentHeight);
                                        rectYAxis.Intersect(rectGraph);
                                        if (clipFirst)
                                        {
                                            m_rdGDI.SetClipRect(rectYAxis);
                                        }
                                        if (hasClipAreas)
                                        {
                                            m_rdGDI.ClearStencil();
                                            m_rdGDI.DrawDataAsStencil(blueColorDX);
                                            m_rdGDI.ExcludeDrawDataFromStencil(clipGeometry);
                                            m_rdGDI.ApplyStencil();
                                        }
                                        if (!clipFirst)
                                        {
                                            m_rdGDI.SetClipRect(rectYAxis);
                                        }
                                    }
                                    else
                                    {
                                        if (clipFirst)
                                        {
                                            m_rdGDI.SetClipRect(rectGraph);
                                        }
                                        if (hasClipAreas)
                                        {
                                            m_rdGDI.ClearStencil();
                                            m_rdGDI.DrawDataAsStencil(blueColorDX);
                                            m_rdGDI.ExcludeDrawDataFromStencil(clipGeometry);
                                            m_rdGDI.ApplyStencil();
                                        }
                                        if (!clipFirst)
                                        {
                                            m_rdGDI.SetClipRect(rectGraph);
                                        }
                                    }
                                }
                                else
                                {
                                    if (clipFirst)
                                    {
                                        m_rdGDI.SetClipRect(rectGraph);
                                    }
                                    if (hasClipAreas)
                                    {
                                        m_rdGDI.ClearStencil();
                                        m_rdGDI.DrawDataAsStencil(blueColorDX);
                                        m_rdGDI.ExcludeDrawDataFromStencil(clipGeometry);
                                        m_rdGDI.ApplyStencil();
                                    }
                                    if (!clipFirst)
                                    {
                                        m_rdGDI.SetClipRect(rectGraph);
                                    }
                                }
                                // All bars of the series are drawn in one call with angle 0, the
                                // series border width and colour, and the extra-ellipse flag
                                // false.
                                DrawBarRectangles(seriesBar.m_BarSeriesDrawData.m_rectangles,
                                    seriesBar.m_BarSeriesDrawData.m_fills, 0,
                                    (float)seriesBar.m_dBorderWidth,
                                    seriesBar.m_colorBorderRD, false);
                                // The stencil is disabled before the directions are restored, so
                                // labels drawn later in this series are not masked by its clip
                                // areas.
                                if (hasClipAreas)
                                {
                                    m_rdGDI.DisableStencil();
                                }
                                // Puts back each fill's saved direction, index for index, undoing
                                // the flip applied to negative bars.
                                if (listAngleBackups != null)
                                {
                                    for (int angleIndex = 0; angleIndex < directionCount; angleIndex++)
                                    {
                                        seriesBar.m_BarSeriesDrawData.m_fills[angleIndex].m_dGradientDirection = listAngleBackups[angleIndex];
                                    }
                                }
                            }
                            // After a highlighted draw, the series fill's two colours are
                            // restored, and every fill's colours and texture tint are reset to the
                            // captured originals. Without this the tint would carry into the next,
                            // unhighlighted frame.
                            if (highlighted)
                            {
                                seriesBar.m_fill.m_color = fillColorOriginal;
                                seriesBar.m_fill.m_colorGradient = gradientColor2_original;
                                for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                                {
                                    seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_color = fillColorOriginal;
                                    seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_colorGradient = gradientColor2_original;
                                    seriesBar.m_BarSeriesDrawData.m_fills[fillIndex].m_bitmapFill.m_imageTintColor = textureColor;
                                }
                            }
                        }
                    }
                    // Clip geometry is needed only for the bars. Labels drawn inline below run
                    // with the stencil already disabled.
                    if (clipGeometry != null)
                    {
                        clipGeometry.Dispose();
                    }
                    // Labels are placed per rectangle. A label is drawn only when the label style
                    // is visible and the value at the mapped index has non-empty text.
                    for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
                    {
                        RectangleRD rectBar = seriesBar.m_BarSeriesDrawData.m_rectangles[rectIndex];
                        // A negative data index means the rectangle has no mapped value, so the
                        // rectangle's own position in the list is used as the value index.
                        int valueIndex = seriesBar.m_BarSeriesDrawData.m_dataIndexs[rectIndex];
                        if (valueIndex < 0)
                        {
                            valueIndex = rectIndex;
                        }
                        if (seriesBar.m_labelStyle.m_bVisible && seriesBar.m_aValues[valueIndex].Text != null
                            && 0 < seriesBar.m_aValues[valueIndex].Text.Length)
                        {
                            global::ElvaRo.RenderingDefinitions.SharedFont style = seriesBar.m_labelStyle.m_font;
                            // The rbjbe result for the text is cached in rbkue together with the
                            // font size in rbkuf. It is recomputed only when the cache is empty or
                            // the font size has changed since it was stored.
                            if (seriesBar.m_aValues[valueIndex].rbkue == RectangleRD.Empty
                                || seriesBar.m_aValues[valueIndex].rbkuf != style.Size)
                            {
                                seriesBar.m_aValues[valueIndex].rbkue =
                                    rbjbe(seriesBar.m_aValues[valueIndex].Text, style);
                                seriesBar.m_aValues[valueIndex].rbkuf = style.Size;
                            }
                            RectangleRD textSize = seriesBar.m_aValues[valueIndex].rbkue;
                            // Only a real rotation changes the size used for placement, so 360,
                            // 720 or -360 degrees skip it. Otherwise the width becomes f1 − f2 and
                            // the height f3 − f4 from RotateRect, and only the bar-bottom offset
                            // uses this rotated size.
                            if (seriesBar.m_labelStyle.m_dAngle % 360.0 != 0.0)
                            {
                                float f1, f2, f3, f4;
                                float radianAngle = SharpDX.MathUtil.DegreesToRadians((float)seriesBar.m_labelStyle.m_dAngle);
                                ElvaRo.RenderingEngine.RenderingEngineBase.RotateRect(
                                  textSize.Width, textSize.Height, radianAngle,
                                    out f1, out f2, out f3, out f4);
                                textSize.Width = f1 - f2;
                                textSize.Height = f3 - f4;
                            }
                            double value = seriesBar.m_aValues[valueIndex].Value;
                            Alignment alignHorizontal = Alignment.Center;
                            Alignment alignVertical = Alignment.Center;
                            // labelX is an integer, so horizontal border widths are truncated when
                            // cast; for example, a 1.5 width moves the label by 1. labelY is a
                            // float that starts from rounded bar edges.
                            int labelX = 0;
                            float labelY = 0;
                            bool inStackSegment = false;
                            bool drawAfterBars = false;
                            // BarCenter places the label's vertical center on the bar's midline.
                            // Distance and border are ignored for this alignment.
                            if (seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                labelY = MathRoutines.RoundToInt(rectBar.Y + rectBar.Height / 2f);
                                alignVertical = Alignment.Center;
                            }
                            else if (seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop
                                || seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                // Decides whether the label attaches to the bar's top or bottom
                                // edge. With no stacking or plain stacking it depends on the
                                // value's sign and axis reversal: BarTop on a normal axis uses the
                                // top for value 5 and the bottom for value −3. With other stacking
                                // modes the sign is ignored.
                                bool labelAtBarTop = false;
                                int gapBetweenBarAndTitleString = seriesBar.m_labelStyle.m_iDistance;
                                float borderSubtraction = (float)seriesBar.m_labelStyle.m_border.m_dWidth;
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None
                                    || m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                                {
                                    if (seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop
                                        && !seriesBar.m_axisY.m_bReversed && 0 <= value
                                        || seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop
                                        && seriesBar.m_axisY.m_bReversed && value < 0
                                        || seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom
                                        && seriesBar.m_axisY.m_bReversed && 0 <= value
                                        || seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom
                                         && !seriesBar.m_axisY.m_bReversed && value < 0)
                                    {
                                        labelAtBarTop = true;
                                    }
                                }
                                else
                                {
                                    labelAtBarTop = ((seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop
                                        && !seriesBar.m_axisY.m_bReversed) || (seriesBar.m_labelStyle.m_enumVertAlign ==
                                        BarsTitleVerticalAlign.BarBottom && seriesBar.m_axisY.m_bReversed));
                                }
                                // Labels are queued until after all bars only for BarTop or
                                // BarBottom alignment with some stacking. Every other alignment is
                                // drawn as soon as its series is reached.
                                drawAfterBars = m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.None;
                                if (labelAtBarTop)
                                {
                                    labelY = MathRoutines.RoundToInt(rectBar.Y);
                                }
                                else
                                {
                                    // Bottom attachment starts at the bar's lower edge and moves
                                    // by the rotated text height. For example, Y 100, height 50,
                                    // text 12 and distance 4 give 150 − 12 = 138, then 134 inside,
                                    // or 150 + 12 = 162, then 166 outside.
                                    labelY = MathRoutines.RoundToInt(
                                        rectBar.Y + rectBar.Height);
                                    if (!seriesBar.m_labelStyle.m_bOutside)
                                    {
                                        labelY -= textSize.Height;
                                    }
                                    else
                                    {
                                        labelY += textSize.Height;
                                    }
                                    // Negating the gap and border makes the shared outside/inside
                                    // code below move the label downward at a bottom edge instead
                                    // of upward.
                                    gapBetweenBarAndTitleString = 0 - gapBetweenBarAndTitleString;
                                    borderSubtraction = 0 - borderSubtraction;
                                }
                                // Outside labels anchor with Near alignment and move away from the
                                // bar. Inside labels anchor with Far alignment and move into it.
                                // An outer border adds its width to the distance.
                                if (seriesBar.m_labelStyle.m_bOutside)
                                {
                                    alignVertical = Alignment.Near;
                                    labelY -= gapBetweenBarAndTitleString;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= borderSubtraction;
                                    }
                                }
                                else
                                {
                                    alignVertical = Alignment.Far;
                                    labelY += gapBetweenBarAndTitleString;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY += borderSubtraction;
                                    }
                                }
                            }
                            else if (seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // StackSegmentTop ignores the bar entirely and anchors to the top
                                // of the y axis segment. Outside moves the label up past the
                                // segment edge, and inside moves it down.
                                inStackSegment = true;
                                labelY = segmentTop;
                                if (seriesBar.m_labelStyle.m_bOutside)
                                {
                                    alignVertical = Alignment.Near;
                                    labelY -= seriesBar.m_labelStyle.m_iDistance;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= (float)seriesBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    alignVertical = Alignment.Far;
                                    labelY += seriesBar.m_labelStyle.m_iDistance;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY += (float)seriesBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (seriesBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                inStackSegment = true;
                                // StackSegmentBottom mirrors the top case at the segment's lower
                                // edge: outside moves the label down and uses Far alignment,
                                // inside moves it up and uses Near alignment.
                                labelY = segmentTop + segmentHeight;
                                if (seriesBar.m_labelStyle.m_bOutside)
                                {
                                    alignVertical = Alignment.Far;
                                    labelY += seriesBar.m_labelStyle.m_iDistance;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY += (float)seriesBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    alignVertical = Alignment.Near;
                                    labelY -= seriesBar.m_labelStyle.m_iDistance;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= (float)seriesBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            // BarLeft anchors at the bar's left edge. Outside shifts the label
                            // left with Near alignment, and inside shifts it right with Far
                            // alignment.
                            if (seriesBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
                            {
                                labelX = MathRoutines.RoundToInt(rectBar.X);
                                if (seriesBar.m_labelStyle.m_bOutside)
                                {
                                    alignHorizontal = Alignment.Near;
                                    labelX -= seriesBar.m_labelStyle.m_iDistance;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelX -= (int)seriesBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    alignHorizontal = Alignment.Far;
                                    labelX += seriesBar.m_labelStyle.m_iDistance;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelX += (int)seriesBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (seriesBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                // BarCenter centers the label on the bar's horizontal midpoint,
                                // with no distance or border applied.
                                labelX = MathRoutines.RoundToInt(rectBar.X + rectBar.Width / 2f);
                                alignHorizontal = Alignment.Center;
                            }
                            else if (seriesBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
                            {
                                // BarRight mirrors BarLeft at the bar's right edge.
                                labelX = MathRoutines.RoundToInt(rectBar.X + rectBar.Width);
                                if (seriesBar.m_labelStyle.m_bOutside)
                                {
                                    alignHorizontal = Alignment.Far;
                                    labelX += seriesBar.m_labelStyle.m_iDistance;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelX += (int)seriesBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    alignHorizontal = Alignment.Near;
                                    labelX -= seriesBar.m_labelStyle.m_iDistance;
                                    if (seriesBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelX -= (int)seriesBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            // The style's pixel offset is added last, after all alignment and
                            // distance adjustments.
                            labelX += seriesBar.m_labelStyle.m_offset.m_iX;
                            labelY += seriesBar.m_labelStyle.m_offset.m_iY;
                            // Segment-anchored labels save the current clip and switch to rbjgb,
                            // and that saved clip is restored after the label. Other labels clip
                            // to rectGraph, and the later rectangle-specific clips replace that.
                            RectangleRD orePostClipRectSegment = rbjgb;
                            if (inStackSegment)
                            {
                                orePostClipRectSegment = m_rdGDI.GetClipRect();
                                m_rdGDI.SetClipRect(rbjgb);
                            }
                            else
                            {
                                m_rdGDI.SetClipRect(rectGraph);
                            }
                            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listDrawColoredInterpolatedText =
                                new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                            // The value's cached size and the style's measured rectangle are both
                            // saved. The measured rectangle is overwritten for this label and
                            // restored once the label is done.
                            var tempTextSizeBackup = seriesBar.m_aValues[valueIndex].rbkue;
                            var measureSizeBackup = seriesBar.m_labelStyle.m_rectTextMeasured;
                            seriesBar.m_labelStyle.m_rectTextMeasured = rbjbe(
                                seriesBar.m_aValues[valueIndex].Text, style);
                            // One draw item is built for the label's text, font, colour, alignment
                            // and angle, anchored at the computed point. The measured rectangle is
                            // passed to it by reference.
                            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem cachedDrawNormal =
                                new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(
                                seriesBar, null,
                                seriesBar.m_aValues[valueIndex].Text,
                                new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), style,
                                seriesBar.m_labelStyle.m_color,
                                (global::ElvaRo.RenderingDefinitions.Alignment)alignHorizontal, (global::ElvaRo.RenderingDefinitions.Alignment)alignVertical,
                                seriesBar.m_labelStyle.m_dAngle,
                                ref seriesBar.m_labelStyle.m_rectTextMeasured);
                            cachedDrawNormal.m_rectFTextMeasured =
                                rbjbe(
                                    seriesBar.m_aValues[valueIndex].Text, style);
                            // rbjol returns the label center from the draw item and the rbjbe
                            // method. The background box is centered there, sized by the unrotated
                            // cached text size.
                            PointFloat pfCenter = rbjol(cachedDrawNormal, rbjbe).ToChartType();
                            RectangleRD ore1Positional = new RectangleRD(
                                pfCenter.X - tempTextSizeBackup.Width / 2,
                                pfCenter.Y - tempTextSizeBackup.Height / 2,
                                tempTextSizeBackup.Width,
                                tempTextSizeBackup.Height);
                            // A label is kept only if its box overlaps the graph horizontally and
                            // its vertical span lies between 0 and rbixc. The horizontal test uses
                            // the graph edges, but the vertical test does not.
                            if (!(ore1Positional.Right < left || right < ore1Positional.Left
                                || ore1Positional.Bottom < 0 || rbixc < ore1Positional.Top))
                            {
                                // Queued labels keep their series, box, saved clip and segment
                                // flag, so the later pass can rebuild the same clip state.
                                if (drawAfterBars)
                                {
                                    listDrawLabelsAfterRect.Add(seriesBar);
                                    listDrawLabelsAfterRect_rect.Add(ore1Positional);
                                    listDrawLabelsAfterRect_clippingRect.Add(orePostClipRectSegment);
                                    listDrawLabelsAfterRect_b.Add(inStackSegment);
                                }
                                else
                                {
                                    // The background is clipped to its own box, narrowed to the
                                    // segment band when the series is limited to a Stacked or
                                    // Segmented segment.
                                    if (seriesBar.m_bLimitYToStackSegment)
                                    {
                                        if (enumYAxesLayout == YAxesLayout.Stacked
                                            || enumYAxesLayout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD rectYAxis =
                                                new RectangleRD(rectGraph.Left,
                                                segmentTop, rectGraph.Width, segmentHeight);
                                            rectYAxis.Intersect(ore1Positional);
                                            m_rdGDI.SetClipRect(rectYAxis);
                                        }
                                        else
                                        {
                                            m_rdGDI.SetClipRect(ore1Positional);
                                        }
                                    }
                                    else
                                    {
                                        m_rdGDI.SetClipRect(ore1Positional);
                                    }
                                    // Draws the label box's fill and border with the style's fill,
                                    // angle, border type, width and two border colours.
                                    // m_viewXY.rblup is passed as the clip argument, and the
                                    // fourth argument is true for inside labels.
                                    RenderBorderedFill(ore1Positional,
                                        new PointFloat(0.5f, 0.5f),
                                        seriesBar.m_labelStyle.m_fill,
                                        seriesBar.m_labelStyle.m_bOutside == false,
                                        m_viewXY.rblup,
                                        seriesBar.m_labelStyle.m_dAngle,
                                        seriesBar.m_labelStyle.m_border.m_style,
                                        (float)seriesBar.m_labelStyle.m_border.m_dWidth,
                                        seriesBar.m_labelStyle.m_border.m_color1,
                                        seriesBar.m_labelStyle.m_border.m_color2);
                                }
                                // Shadow text items are added before the main item, so the text
                                // draws over its own shadow.
                                if (seriesBar.m_labelStyle.m_shadow != null)
                                {
                                    listDrawColoredInterpolatedText.AddRange(
                                        seriesBar.m_labelStyle.m_shadow.MakeShadowBatchTextDrawItems(cachedDrawNormal));
                                }
                                listDrawColoredInterpolatedText.Add(cachedDrawNormal);
                                if (drawAfterBars)
                                {
                                    listsLabels.Add(listDrawColoredInterpolatedText);
                                }
                                else
                                {
                                    // Text is clipped to the segment band when limited to a
                                    // Stacked or Segmented segment, to rbjgb for outside labels,
                                    // and to rectGraph otherwise.
                                    if (seriesBar.m_bLimitYToStackSegment
                                        && (enumYAxesLayout == YAxesLayout.Stacked
                                        || enumYAxesLayout == YAxesLayout.Segmented))
                                    {
                                        RectangleRD rectYAxis =
                                            new RectangleRD(rectGraph.Left,
                                            segmentTop, rectGraph.Width, segmentHeight);
                                        rectYAxis.Intersect(rectGraph);
                                        m_rdGDI.SetClipRect(rectYAxis);
                                    }
                                    else if (seriesBar.m_labelStyle.m_bOutside)
                                    {
                                        m_rdGDI.SetClipRect(rbjgb);
                                    }
                                    else
                                    {
                                        m_rdGDI.SetClipRect(rectGraph);
                                    }
                                    m_rdGDI.DrawRotatedStringBatch(
                                        listDrawColoredInterpolatedText);
                                }
                            }
                            // Restoring the measured rectangle keeps one label's measurement from
                            // leaking into the next label of the same style.
                            seriesBar.m_labelStyle.m_rectTextMeasured = measureSizeBackup;
                            if (inStackSegment)
                            {
                                m_rdGDI.SetClipRect(orePostClipRectSegment);
                            }
                        }
                    }
                    // After all of a series' labels, the series' original clip is restored and its
                    // draw data is freed, so the rectangles and fills used above must not be read
                    // again for this draw.
                    m_rdGDI.SetClipRect(clipRectBackup);
                    seriesBar.FreeDrawData(false);
                }
                // Deferred pass: queued labels are drawn in queue order after every bar of this y
                // axis, so stacked bars cannot cover them.
                if (0 < listDrawLabelsAfterRect.Count)
                {
                    for (int labelCount = listDrawLabelsAfterRect.Count,
                        labelIndex = 0; labelIndex < labelCount; labelIndex++)
                    {
                        ElvaRo.WPF.Charting.SeriesXY.BarSeries seriesDeferred = listDrawLabelsAfterRect[labelIndex];
                        RectangleRD ore1Positional =
                            listDrawLabelsAfterRect_rect[labelIndex];
                        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelTexts =
                            listsLabels[labelIndex];
                        bool inSegment =
                            listDrawLabelsAfterRect_b[labelIndex];
                        RectangleRD orePostClipRectSegment =
                            listDrawLabelsAfterRect_clippingRect[labelIndex];
                        global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clipGeometry = null;
                        bool hasClipAreas = seriesDeferred.m_aClipAreas != null;
                        if (hasClipAreas)
                        {
                            // The stencil here starts from rbjfz instead of the white graph
                            // rectangle. The clip geometry is disposed once the stencil has been
                            // applied, before drawing.
                            clipGeometry = MakeClipAreasDrawDataGDI(seriesDeferred,
                                axisX.m_dMinimum, axisX.m_dMaximum,
                                segmentTop, segmentHeight);
                            m_rdGDI.ClearStencil();
                            m_rdGDI.DrawDataAsStencil(rbjfz);
                            m_rdGDI.ExcludeDrawDataFromStencil(clipGeometry);
                            m_rdGDI.ApplyStencil();
                        }
                        // The background clip follows the inline path: the label box, narrowed to
                        // the segment band for segment-limited series on a Stacked or Segmented
                        // layout.
                        if (seriesDeferred.m_bLimitYToStackSegment)
                        {
                            if (enumYAxesLayout == YAxesLayout.Stacked
                                || enumYAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD rectYAxis =
                                    new RectangleRD(rectGraph.Left,
                                    segmentTop, rectGraph.Width, segmentHeight);
                                rectYAxis.Intersect(ore1Positional);
                                m_rdGDI.SetClipRect(rectYAxis);
                            }
                            else
                            {
                                m_rdGDI.SetClipRect(ore1Positional);
                            }
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(ore1Positional);
                        }
                        global::ElvaRo.RenderingEngine.DrawData.Dispose(clipGeometry);
                        RenderBorderedFill(ore1Positional,
                            new PointFloat(0.5f, 0.5f),
                            seriesDeferred.m_labelStyle.m_fill,
                            seriesDeferred.m_labelStyle.m_bOutside == false,
                            m_viewXY.rblup,
                            seriesDeferred.m_labelStyle.m_dAngle,
                            seriesDeferred.m_labelStyle.m_border.m_style,
                            (float)seriesDeferred.m_labelStyle.m_border.m_dWidth,
                            seriesDeferred.m_labelStyle.m_border.m_color1,
                            seriesDeferred.m_labelStyle.m_border.m_color2);
                        // The text is clipped to the segment band or to rectGraph. Unlike the
                        // inline path, outside labels not limited to a segment are clipped to
                        // rectGraph rather than rbjgb.
                        if (seriesDeferred.m_bLimitYToStackSegment)
                        {
                            if (enumYAxesLayout == YAxesLayout.Stacked
                                || enumYAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD rectYAxis =
                                    new RectangleRD(rectGraph.Left,
                                    segmentTop, rectGraph.Width, segmentHeight);
                                rectYAxis.Intersect(rectGraph);
                                m_rdGDI.SetClipRect(rectYAxis);
                            }
                            else
                            {
                                m_rdGDI.SetClipRect(rectGraph);
                            }
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(rectGraph);
                        }
                        m_rdGDI.DrawRotatedStringBatch(labelTexts);
                        // A segment-anchored label puts back the clip saved when it was queued.
                        // The stencil is disabled per label so clip areas don't carry over.
                        if (inSegment)
                        {
                            m_rdGDI.SetClipRect(orePostClipRectSegment);
                        }
                        if (hasClipAreas)
                        {
                            m_rdGDI.DisableStencil();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws each rectangle with the fill at the same index, an inner border of the given
        /// width, and the border colour used for both border colours. fillArray must be at least as
        /// long as rectArray.
        /// </summary>
        private void DrawBarRectangles(
            List<RectangleRD> rectArray,
            List<Fill> fillArray,
            int angle,
            float lineWidth,
            ColorRD borderColor,
            bool additionalEllipse)
        {
            int rectCount = rectArray.Count;
            // The clip rectangle is read once, before the loop, and the same value is passed to
            // every RenderBorderedFill call. The corner point (0.5, 0.5) is reused for each
            // rectangle.
            RectangleRD rectClip = m_rdGDI.GetClipRect();
            PointFloat centerCorner = new PointFloat(0.5f, 0.5f);
            for (int index = 0; index < rectCount; index++)
            {
                RectangleRD rectCurrent = rectArray[index];
                Fill si = fillArray[index];
                RenderBorderedFill(rectCurrent, centerCorner,
                    si, additionalEllipse, rectClip, angle,
                    BorderType.Inner, lineWidth, borderColor, borderColor);
            }
        }

        //\area DrawMisc
        //--------------------------------------------------------------------

    }
}
