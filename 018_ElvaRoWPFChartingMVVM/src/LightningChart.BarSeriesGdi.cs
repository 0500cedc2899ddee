/*
 * Draws every bar series bound to one X axis through the GDI renderer `m_rdGDI`, taking one Y axis
 * at a time. For each Y axis it gathers the visible series that point at both axes and builds bar
 * groups and rectangles from them. It then draws in three passes: shadows for all gathered series,
 * then each series' bars followed by its labels, then any labels held back under stacking, which
 * are drawn last so they sit over every bar on that axis. Clip state on `m_rdGDI` is changed and
 * restored around each step. `FillRectanglesWithInnerBorder` draws each bar rectangle with its
 * matching fill under whatever clip is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// When `range` is null, groups are built from the X axis limits; otherwise `range`
        /// supplies the minimum and maximum. A `ChartException` is thrown when a visible series' X
        /// or Y axis index cannot be resolved.
        /// </summary>
        private void DrawBarSeriesGDI(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, ElvaRo.RenderingDefinitions.RectangleRD graphRect, global::tasqq range = null)
        {
            // Both values are written per Y axis by `GetGraphSegmentTopAndHeight` and give the
            // pixel band that axis occupies.
            float segmentTop = 0;
            float segmentHeight = 0;
            double rangeMin = axisX.m_dMinimum;
            double rangeMax = axisX.m_dMaximum;
            // Only grouping and centring use the overriding range; clip-area geometry below still
            // uses `axisX.m_dMinimum` and `m_dMaximum`.
            if (range != null)
            {
                rangeMin = range.Minimum;
                rangeMax = range.Maximum;
            }
            // A null Y axis list gives a count of zero, so nothing is drawn.
            int yAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
            // For SVG file output the clip rectangle is set after the clip paths are applied; for
            // every other destination it is set before them. Each clip block below keeps this
            // order through `clipFirst`.
            bool clipFirst = m_dcGDI.Item != ElvaRo.Common.InternalEnums.Destination.FileSVG;
            for (int yIndex = 0; yIndex < yAxisCount; ++yIndex)
            {
                ElvaRo.WPF.ChartingMVVM.Axes.AxisY yAxis = m_viewXY.m_listYAxes[yIndex];
                yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> axisSeries = new List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries>();
                int maxValueCount = 0;
                // Pixel coordinate of value 0 on this Y axis, passed to `CalculateBarRectangles`
                // as the bar baseline.
                float zeroCoord = yAxis.ValueToCoordInternal(0.0, segmentTop, segmentHeight);
                // Declared once per Y axis and passed by reference to `muaob` for each matching
                // series; a series is gathered only when it is false after that call.
                bool skip = false;
                {
                    // A null bar series list leaves `axisSeries` empty, so the passes below draw
                    // nothing for this axis.
                    int barSeriesCount = (m_viewXY.m_listBarSeries != null) ? m_viewXY.m_listBarSeries.Count : 0;
                    for (int seriesIndex = 0; seriesIndex < barSeriesCount; ++seriesIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series = m_viewXY.m_listBarSeries[seriesIndex];
                        if (series.m_bVisible)
                        {
                            // When `muant` returns false for the view, the series' sub-node owners
                            // are set to the view before its axes are checked.
                            if (!series.muant(m_viewXY))
                                series.SetSubNodeOwners(m_viewXY);
                            // The X axis check runs for every visible series before the `axisX`
                            // filter, so a bad index on any visible series throws even while
                            // another X axis is being drawn.
                            if (!m_viewXY.CheckAndUpdateSeriesXAxis(series))
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(74692), false);
                            // Matching is by reference. A series is collected only when both its X
                            // and Y axis objects are the ones being drawn.
                            if (series.m_axisX == axisX)
                            {
                                if (!m_viewXY.CheckAndUpdateSeriesYAxis(series))
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(74527), false);
                                if (series.m_axisY == yAxis)
                                {
                                    series.muaob(ref skip);
                                    if (!skip)
                                    {
                                        axisSeries.Add(series);
                                        // `maxValueCount` becomes the largest value count among
                                        // the gathered series; series with 5 and 8 values give 8.
                                        int valueCount = series.m_aValues.Length;
                                        if (valueCount > maxValueCount)
                                            maxValueCount = valueCount;
                                    }
                                }
                            }
                        }
                    }
                }
                List<BarGroupData> groups = new List<BarGroupData>();
                // GetBarSeriesGroupsVertical fills groups and returns their count. maxValueCount is the longest
                // m_aValues among the gathered series.
                int groupCount = GetBarSeriesGroupsVertical(axisSeries, maxValueCount, ref groups, rangeMin, rangeMax);
                // The groups are stored on the Y axis, and the first and last group are kept as
                // its edge groups just below.
                yAxis.m_stackGroups = groups;
                // The layout value returned here is passed straight to `CalculateBarRectangles`
                // with the same groups.
                int groupLayout = CalculateBarGroupCenters(axisX, groupCount, groups, range);
                // The passes below read each gathered series' `m_barRenderingData`
                // (`m_rectangles`, `m_fills`, `m_values`, `m_dataIndexs`).
                CalculateBarRectangles(axisX, segmentTop, segmentHeight, yAxis, groupLayout, groupCount, zeroCoord, groups);
                // Edge groups are cleared first so that an axis with no groups leaves both null
                // rather than keeping groups from an earlier draw.
                yAxis.m_minEdgeBarGroup = null;
                yAxis.m_maxEdgeBarGroup = null;
                if (groupCount > 0)
                {
                    yAxis.m_minEdgeBarGroup = groups[0];
                    yAxis.m_maxEdgeBarGroup = groups[groups.Count - 1];
                }
                float graphLeft = graphRect.Left;
                float graphRight = graphRect.Right;
                float graphTop = graphRect.Top;
                float graphBottom = graphRect.Bottom;
                // A rectangle covering the whole graph, used as the base clip region from which
                // each series' clip-area geometry is excluded.
                RenderPrimitive graphRegion = m_rdGDI.CreateRectangle(graphRect, 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0.0);
                // `Layered` is the layout used when the view has no axis layout object.
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                    yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                int seriesCount = axisSeries.Count;
                // Shadow pass. It runs for all series before any bar is filled, so every shadow
                // lies beneath every bar on this Y axis.
                for (int shadowSeriesIndex = 0; shadowSeriesIndex < seriesCount; ++shadowSeriesIndex)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries barSeries = axisSeries[shadowSeriesIndex];
                    RenderPrimitive seriesClip = null;
                    bool hasClip = barSeries.m_aClipAreas != null;
                    if (hasClip)
                        seriesClip = CreateClipAreaGeometry(barSeries, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                    if (barSeries.m_shadow.m_bVisible)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD savedClip = m_rdGDI.GetClipRect();
                        // One shadow entry per bar, so indices stay aligned with `m_rectangles`.
                        ElvaRo.RenderingDefinitions.RectangleRD[] shadowRects = new ElvaRo.RenderingDefinitions.RectangleRD[barSeries.m_barRenderingData.m_rectangles.Count];
                        for (int rectIndex = 0; rectIndex < barSeries.m_barRenderingData.m_rectangles.Count; ++rectIndex)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD barRect = barSeries.m_barRenderingData.m_rectangles[rectIndex];
                            // Culling tests the union of the bar and its offset copy against the
                            // graph. For example, a bar with Right 5 and shadow offset X 4 gives
                            // max(9, 5) = 9; with `graphLeft` 10 that is left of the graph, so the
                            // entry is skipped.
                            if (!((float)Math.Max(barRect.Right + barSeries.m_shadow.m_offset.m_iX, barRect.Right) < graphLeft || graphRight < (float)Math.Min(barRect.Left, barRect.Left + barSeries.m_shadow.m_offset.m_iX) || (float)Math.Max(barRect.Bottom, barRect.Bottom + barSeries.m_shadow.m_offset.m_iY) < graphTop || graphBottom < (float)Math.Min(barRect.Top, barRect.Top + barSeries.m_shadow.m_offset.m_iY)))
                            {
                                shadowRects[rectIndex].X = barRect.X + barSeries.m_shadow.m_offset.m_iX;
                                shadowRects[rectIndex].Y = barRect.Y + barSeries.m_shadow.m_offset.m_iY;
                                shadowRects[rectIndex].Width = barRect.Width;
                                shadowRects[rectIndex].Height = barRect.Height;
                            }
                            else
                                shadowRects[rectIndex].Width = 0.0f;
                        }
                        RenderPrimitive shadowGeometry = m_rdGDI.CreateRectangles(shadowRects, barSeries.m_shadow.m_color, barSeries.m_shadow.m_color, ElvaRo.RenderingDefinitions.Direction.None, 0.0f, barSeries.m_shadow.m_color);
                        // Clipping to the Y axis band applies only when the series limits Y to its
                        // stack segment and the layout is `Stacked` or `Segmented`; otherwise the
                        // whole graph rectangle is used.
                        if (barSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            // The band spans the full graph width and this axis' segment height.
                            // Intersecting it with the graph keeps it inside the graph.
                            ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(graphRect);
                            if (clipFirst)
                                m_rdGDI.SetClipRect(segmentRect);
                            // Clip areas are applied as the graph region minus the series' clip
                            // geometry, so bars inside a clip area are hidden.
                            if (hasClip)
                            {
                                m_rdGDI.ResetClipPaths();
                                m_rdGDI.SetClipRegion(graphRegion);
                                m_rdGDI.AddExcludedRegion(seriesClip);
                                m_rdGDI.ApplyClipPaths();
                            }
                            if (!clipFirst)
                                m_rdGDI.SetClipRect(segmentRect);
                        }
                        else
                        {
                            if (clipFirst)
                                m_rdGDI.SetClipRect(graphRect);
                            if (hasClip)
                            {
                                m_rdGDI.ResetClipPaths();
                                m_rdGDI.SetClipRegion(graphRegion);
                                m_rdGDI.AddExcludedRegion(seriesClip);
                                m_rdGDI.ApplyClipPaths();
                            }
                            if (!clipFirst)
                                m_rdGDI.SetClipRect(graphRect);
                        }
                        m_rdGDI.DrawPrimitive(shadowGeometry, true);
                        // The clip that was in effect before the shadow is restored, so the next
                        // series starts from the same state.
                        m_rdGDI.SetClipRect(savedClip);
                    }
                    else
                        barSeries.mtzpe = null;
                    // Called whenever the series has clip areas, whether or not a shadow was
                    // drawn.
                    if (hasClip)
                        m_rdGDI.RestoreClipRect();
                    if (seriesClip != null)
                        seriesClip.Dispose();
                }
                // These five lists are parallel. Entry i of each belongs to the same held-back
                // label, and all are appended in one branch so their counts stay equal.
                List<List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>> deferredLabels = new List<List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>>();
                List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> deferredSeries = new List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries>();
                List<ElvaRo.RenderingDefinitions.RectangleRD> deferredLabelRects = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
                List<ElvaRo.RenderingDefinitions.RectangleRD> deferredSavedClips = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
                List<bool> deferredRestoreClip = new List<bool>();
                // Bar pass. Each series' bars are filled, then its labels are drawn or held back,
                // before the next series starts.
                for (int barSeriesIndex = 0; barSeriesIndex < seriesCount; ++barSeriesIndex)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries barSeries = axisSeries[barSeriesIndex];
                    RenderPrimitive seriesClip = null;
                    bool hasClip = barSeries.m_aClipAreas != null;
                    if (hasClip)
                        seriesClip = CreateClipAreaGeometry(barSeries, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                    int barCount = barSeries.m_barRenderingData.m_rectangles.Count;
                    // Captured before any clip change in this iteration and restored after the
                    // labels, at the end of the iteration.
                    ElvaRo.RenderingDefinitions.RectangleRD savedClip = m_rdGDI.GetClipRect();
                    if (0 < barCount)
                    {
                        bool highlighted = barSeries.IsHighlighted();
                        if (highlighted)
                            barSeries.mtwny.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 50.0);
                        // Records whether this draw used highlight colours.
                        barSeries.m_bLastTranslation = highlighted;
                        // Pads the per-bar fills with clones of the series fill until there is one
                        // per rectangle. For example, 3 rectangles and 1 fill add 2 clones.
                        // `FillRectanglesWithInnerBorder` indexes fills by rectangle index and
                        // depends on this.
                        while (barSeries.m_barRenderingData.m_fills.Count < barCount)
                            barSeries.m_barRenderingData.m_fills.Add(Fill.Clone(barSeries.m_fill, true));
                        // When fills outnumber rectangles, `mtzpo` receives the rectangle count
                        // and the surplus; 5 fills and 3 rectangles give (3, 2).
                        if (barSeries.m_barRenderingData.m_fills.Count > barSeries.m_barRenderingData.m_rectangles.Count)
                        {
                            for (int fillIndex = barSeries.m_barRenderingData.m_rectangles.Count; fillIndex < barSeries.m_barRenderingData.m_fills.Count; ++fillIndex)
                                barSeries.mtzpo(barSeries.m_barRenderingData.m_rectangles.Count, barSeries.m_barRenderingData.m_fills.Count - barSeries.m_barRenderingData.m_rectangles.Count);
                        }
                        int fillCount = barSeries.m_barRenderingData.m_fills.Count;
                        // These are snapshots of the series fill taken before any highlight
                        // change. The highlight branches blend from them, and the restore step
                        // after drawing writes them back.
                        ElvaRo.RenderingDefinitions.ColorRD fillColor = barSeries.m_fill.m_color;
                        ElvaRo.RenderingDefinitions.ColorRD gradientColor = barSeries.m_fill.m_colorGradient;
                        ElvaRo.RenderingDefinitions.ColorRD bitmapTint = barSeries.m_fill.m_bitmapFill.m_imageTintColor;
                        double gradientDirection = barSeries.m_fill.m_dGradientDirection;
                        GradientFill gradientType = barSeries.m_fill.m_enumGradientFillType;
                        if (highlighted)
                        {
                            // `Blink` blends toward `m_colorBlinkGradient`. `Simple` blends toward
                            // `DefaultColors.SimpleHighlightGradient`. Any other highlight mode
                            // leaves the fills unchanged.
                            if (barSeries.m_mouseHighlight == Highlight.Blink)
                            {
                                // m_iActiveEffectCount is advanced once for each highlighted blink series drawn.
                                m_iActiveEffectCount++;
                                for (int k = 0; k < fillCount; ++k)
                                {
                                    // Blink blends every per-bar colour halfway toward m_colorBlinkGradient.
                                    barSeries.m_barRenderingData.m_fills[k].m_color = fillColor.CalculateGradient(m_colorBlinkGradient, 50.0);
                                    barSeries.m_barRenderingData.m_fills[k].m_colorGradient = gradientColor.CalculateGradient(m_colorBlinkGradient, 50.0);
                                    barSeries.m_barRenderingData.m_fills[k].m_bitmapFill.m_imageTintColor = bitmapTint.CalculateGradient(m_colorBlinkGradient, 50.0);
                                    barSeries.m_barRenderingData.m_fills[k].m_enumGradientFillType = gradientType;
                                }
                            }
                            else if (barSeries.m_mouseHighlight == Highlight.Simple)
                            {
                                // Each per-bar fill is blended 50 percent toward the simple
                                // highlight colour, starting from the series' base colours rather
                                // than the fill's own.
                                for (int k = 0; k < fillCount; ++k)
                                {
                                    barSeries.m_barRenderingData.m_fills[k].m_color = fillColor.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    barSeries.m_barRenderingData.m_fills[k].m_colorGradient = gradientColor.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    barSeries.m_barRenderingData.m_fills[k].m_bitmapFill.m_imageTintColor = bitmapTint.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    barSeries.m_barRenderingData.m_fills[k].m_enumGradientFillType = gradientType;
                                }
                            }
                        }
                        // Gradient directions are saved first so the mirroring below lasts only
                        // for this draw.
                        int directionCount = barSeries.m_barRenderingData.m_fills.Count;
                        List<double> savedDirections = null;
                        if (0 < directionCount)
                        {
                            savedDirections = new List<double>(directionCount);
                            for (int k = 0; k < directionCount; ++k)
                                savedDirections.Add(barSeries.m_barRenderingData.m_fills[k].m_dGradientDirection);
                            // `m_values` is read with the fill index, so it must have at least as
                            // many entries as there are fills.
                            for (int k = 0; k < directionCount; ++k)
                            {
                                // Negative bars get the series direction mirrored. A direction of
                                // 30 becomes 330, and 400 becomes 360 - 40 = 320. The mirrored
                                // value comes from the series fill, not from that bar's own fill.
                                if (barSeries.m_barRenderingData.m_values[k] < 0.0)
                                    barSeries.m_barRenderingData.m_fills[k].m_dGradientDirection = 360.0 - gradientDirection % 360.0;
                            }
                        }
                        if (barSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(graphRect);
                            if (clipFirst)
                                m_rdGDI.SetClipRect(segmentRect);
                            if (hasClip)
                            {
                                m_rdGDI.ResetClipPaths();
                                m_rdGDI.SetClipRegion(graphRegion);
                                m_rdGDI.AddExcludedRegion(seriesClip);
                                m_rdGDI.ApplyClipPaths();
                            }
                            if (!clipFirst)
                                m_rdGDI.SetClipRect(segmentRect);
                        }
                        else
                        {
                            if (clipFirst)
                                m_rdGDI.SetClipRect(graphRect);
                            if (hasClip)
                            {
                                m_rdGDI.ResetClipPaths();
                                m_rdGDI.SetClipRegion(graphRegion);
                                m_rdGDI.AddExcludedRegion(seriesClip);
                                m_rdGDI.ApplyClipPaths();
                            }
                            if (!clipFirst)
                                m_rdGDI.SetClipRect(graphRect);
                        }
                        // Fills every bar with its matching fill and draws an inner border of
                        // width `m_dBorderWidth` in `mtwny` under the clip just set.
                        FillRectanglesWithInnerBorder(barSeries.m_barRenderingData.m_rectangles, barSeries.m_barRenderingData.m_fills, 0, (float)barSeries.m_dBorderWidth, barSeries.mtwny, false);
                        // Clip areas are removed right after the bars, so the labels drawn below
                        // are not cut by them.
                        if (hasClip)
                            m_rdGDI.RestoreClipRect();
                        // Puts back the per-fill directions saved before mirroring.
                        if (savedDirections != null)
                        {
                            for (int k = 0; k < directionCount; ++k)
                                barSeries.m_barRenderingData.m_fills[k].m_dGradientDirection = savedDirections[k];
                        }
                        // Restoring writes the snapshot series colours into every per-bar fill,
                        // not each fill's own colour from before the blend.
                        if (highlighted)
                        {
                            barSeries.m_fill.m_color = fillColor;
                            barSeries.m_fill.m_colorGradient = gradientColor;
                            for (int k = 0; k < fillCount; ++k)
                            {
                                barSeries.m_barRenderingData.m_fills[k].m_color = fillColor;
                                barSeries.m_barRenderingData.m_fills[k].m_colorGradient = gradientColor;
                                barSeries.m_barRenderingData.m_fills[k].m_bitmapFill.m_imageTintColor = bitmapTint;
                            }
                        }
                    }
                    // The clip-area geometry is not needed for this series' labels and is released
                    // here.
                    if (seriesClip != null)
                        seriesClip.Dispose();
                    // Label loop for this series. Labels drawn here can be covered by bars of
                    // series drawn later. Held-back labels avoid this.
                    for (int barIndex = 0; barIndex < barCount; ++barIndex)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD barRect = barSeries.m_barRenderingData.m_rectangles[barIndex];
                        // `m_dataIndexs` maps a bar to its source value. A negative entry means
                        // the bar index itself is used.
                        int valueIndex = barSeries.m_barRenderingData.m_dataIndexs[barIndex];
                        if (valueIndex < 0)
                            valueIndex = barIndex;
                        // A label is drawn only when the label style is visible and the value has
                        // non-empty text.
                        if (barSeries.m_labelStyle.m_bVisible && barSeries.m_aValues[valueIndex].Text != null && (barSeries.m_aValues[valueIndex].Text.Length > 0))
                        {
                            global::ElvaRo.RenderingDefinitions.SharedFont labelFont = barSeries.m_labelStyle.m_font;
                            // The measured text size is cached on the value in `amzis` and
                            // `amzit`. It is re-measured with `amxcp` when the cache is empty or
                            // the font size has changed.
                            if (barSeries.m_aValues[valueIndex].amzis == ElvaRo.RenderingDefinitions.RectangleRD.Empty || barSeries.m_aValues[valueIndex].amzit != labelFont.Size)
                            {
                                barSeries.m_aValues[valueIndex].amzis = amxcp(barSeries.m_aValues[valueIndex].Text, labelFont);
                                barSeries.m_aValues[valueIndex].amzit = labelFont.Size;
                            }
                            ElvaRo.RenderingDefinitions.RectangleRD labelSize = barSeries.m_aValues[valueIndex].amzis;
                            // For a rotated label the size becomes the bounding extents from
                            // `RotateRect`. This size is used only for the vertical shift below;
                            // culling uses the unrotated cached size.
                            if (barSeries.m_labelStyle.m_dAngle % 360 != 0)
                            {
                                float angleRadians = SharpDX.MathUtil.DegreesToRadians((float)barSeries.m_labelStyle.m_dAngle);
                                float maxX;
                                float minX;
                                float maxY;
                                float minY;
                                ElvaRo.RenderingEngine.RenderingEngineBase.RotateRect(labelSize.Width, labelSize.Height, angleRadians, out maxX, out minX, out maxY, out minY);
                                labelSize.Width = maxX - minX;
                                labelSize.Height = maxY - minY;
                            }
                            double value = barSeries.m_aValues[valueIndex].Value;
                            Alignment horizAlign = Alignment.Center;
                            Alignment vertAlign = Alignment.Center;
                            int labelX = 0;
                            float labelY = 0;
                            bool segmentAligned = false;
                            bool deferLabel = false;
                            // `BarCenter` puts the label at the middle of the bar height.
                            if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2);
                                vertAlign = Alignment.Center;
                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop || barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                bool atBarTop = default;
                                int distance = barSeries.m_labelStyle.m_iDistance;
                                float borderWidth = (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                // Without stacking or with plain `Stack`, the chosen edge follows
                                // the value sign and axis direction. For example, `BarTop` with a
                                // value of -3 on a non-reversed axis gives `atBarTop` false. Other
                                // stacking modes decide from the alignment and axis direction
                                // only.
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None || m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                                {
                                    if ((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.m_axisY.m_bReversed && 0.0 <= value) || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && barSeries.m_axisY.m_bReversed && value < 0.0) || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.m_axisY.m_bReversed && 0.0 <= value) || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && !barSeries.m_axisY.m_bReversed && value < 0.0))
                                        atBarTop = true;
                                    else
                                        atBarTop = false;
                                }
                                else
                                    atBarTop = (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.m_axisY.m_bReversed) || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.m_axisY.m_bReversed);
                                // Labels are held back whenever any stacking is active. Only the
                                // `BarTop` and `BarBottom` alignments can set this.
                                deferLabel = m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.None;
                                if (atBarTop)
                                {
                                    // Example: bar Y of 100 with an outside label and distance 4
                                    // gives 96, drawn with `Near` alignment.
                                    labelY = MathRoutines.RoundToInt(barRect.Y);
                                }
                                else
                                {
                                    // At the lower edge the label is moved by its own height, up
                                    // when inside and down when outside. Distance and border width
                                    // are then negated so the steps below push the other way. For
                                    // example, bar bottom 200, height 12, inside, distance 4 gives
                                    // 200 - 12 + (-4) = 184.
                                    labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height);
                                    if (!barSeries.m_labelStyle.m_bOutside)
                                        labelY -= labelSize.Height;
                                    else
                                        labelY += labelSize.Height;
                                    distance = -distance;
                                    borderWidth = -borderWidth;
                                }
                                // Outside labels step away from the bar and inside labels step
                                // into it, with an outer border adding its width to the step.
                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= distance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY -= borderWidth;
                                }
                                else
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += distance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY += borderWidth;
                                }
                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // Segment-aligned labels anchor to this axis' band, not to the
                                // bar. The clip is set to `GDIRectFEmpty` and the saved clip is
                                // restored after the label.
                                segmentAligned = true;
                                labelY = segmentTop;
                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                // `StackSegmentBottom` mirrors the top case: outside moves down
                                // with `Far` alignment, inside moves up with `Near` alignment.
                                segmentAligned = true;
                                labelY = segmentTop + segmentHeight;
                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            // `labelX` is an int, so the border width is truncated when added. A
                            // value outside these three cases leaves `labelX` at 0 with `Center`
                            // alignment.
                            switch (barSeries.m_labelStyle.m_enumHorizAlign)
                            {
                                case BarsTitleHorizontalAlign.BarLeft:
                                    labelX = MathRoutines.RoundToInt(barRect.X);
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        horizAlign = Alignment.Near;
                                        labelX -= barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            labelX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                    else
                                    {
                                        horizAlign = Alignment.Far;
                                        labelX += barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            labelX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                    break;
                                case BarsTitleHorizontalAlign.BarCenter:
                                    labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2);
                                    horizAlign = Alignment.Center;
                                    break;
                                case BarsTitleHorizontalAlign.BarRight:
                                    labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width);
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        horizAlign = Alignment.Far;
                                        labelX += barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            labelX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                    else
                                    {
                                        horizAlign = Alignment.Near;
                                        labelX -= barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            labelX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                    break;
                            }
                            // The style offset is added last, after every alignment adjustment.
                            labelX += barSeries.m_labelStyle.m_offset.m_iX;
                            labelY += barSeries.m_labelStyle.m_offset.m_iY;
                            // Stays `GDIRectFEmpty` unless the label is segment-aligned. It is
                            // stored with held-back labels.
                            ElvaRo.RenderingDefinitions.RectangleRD labelSavedClip = GDIRectFEmpty;
                            if (segmentAligned)
                            {
                                labelSavedClip = m_rdGDI.GetClipRect();
                                m_rdGDI.SetClipRect(GDIRectFEmpty);
                            }
                            else
                                m_rdGDI.SetClipRect(graphRect);
                            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                            ElvaRo.RenderingDefinitions.RectangleRD valueTextRect = barSeries.m_aValues[valueIndex].amzis;
                            // The style's measured rectangle is replaced by this text's
                            // measurement while the draw item is built by reference, then put back
                            // after the label is handled.
                            ElvaRo.RenderingDefinitions.RectangleRD savedLabelRect = barSeries.m_labelStyle.m_rectTextMeasured;
                            barSeries.m_labelStyle.m_rectTextMeasured = amxcp(barSeries.m_aValues[valueIndex].Text, labelFont);
                            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem labelText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(barSeries, null, barSeries.m_aValues[valueIndex].Text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont, barSeries.m_labelStyle.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)vertAlign, barSeries.m_labelStyle.m_dAngle, ref barSeries.m_labelStyle.m_rectTextMeasured)
                            {
                                m_rectFTextMeasured = amxcp(barSeries.m_aValues[valueIndex].Text, labelFont)
                            };
                            // `labelRect` is the unrotated cached text size centred on the
                            // position `GetLabelPosition` returns. It serves for culling and as
                            // the label background.
                            ElvaRo.RenderingDefinitions.PointFloat labelCenter = GetLabelPosition(labelText, amxcp);
                            ElvaRo.RenderingDefinitions.RectangleRD labelRect = new ElvaRo.RenderingDefinitions.RectangleRD(labelCenter.X - valueTextRect.Width / 2, labelCenter.Y - valueTextRect.Height / 2, valueTextRect.Width, valueTextRect.Height);
                            // Horizontal culling is against the graph edges. Vertical culling is
                            // against 0 and the client height `m_iClientSizeH`, not the graph.
                            if (!(labelRect.Right < graphLeft || graphRight < labelRect.Left || labelRect.Bottom < 0 || m_iClientSizeH < labelRect.Top))
                            {
                                // A held-back label stores its series, rectangle, saved clip and
                                // segment flag now. Its background and text are drawn after every
                                // series on this Y axis.
                                if (deferLabel)
                                {
                                    deferredSeries.Add(barSeries);
                                    deferredLabelRects.Add(labelRect);
                                    deferredSavedClips.Add(labelSavedClip);
                                    deferredRestoreClip.Add(segmentAligned);
                                }
                                else
                                {
                                    // The background is clipped to the label rectangle, cut down
                                    // to this axis' band when the series limits Y to its segment.
                                    if (barSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                    {
                                        ElvaRo.RenderingDefinitions.RectangleRD clippedRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                        clippedRect.Intersect(labelRect);
                                        m_rdGDI.SetClipRect(clippedRect);
                                    }
                                    else
                                        m_rdGDI.SetClipRect(labelRect);
                                    // Draws the label background fill and border.
                                    DrawRectangle(labelRect, new PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside, m_viewXY.m_drawRoundGraphRectInside, barSeries.m_labelStyle.m_dAngle, barSeries.m_labelStyle.m_border.m_style, (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.m_color1, barSeries.m_labelStyle.m_border.m_color2);
                                }
                                // Shadow texts are added before the label text, so the label is
                                // drawn over its shadow.
                                if (barSeries.m_labelStyle.m_shadow != null)
                                    labelTexts.AddRange(barSeries.m_labelStyle.m_shadow.CreateShadowTexts(labelText));
                                labelTexts.Add(labelText);
                                if (deferLabel)
                                    deferredLabels.Add(labelTexts);
                                else
                                {
                                    if (barSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                    {
                                        ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                        segmentRect.Intersect(graphRect);
                                        m_rdGDI.SetClipRect(segmentRect);
                                    }
                                    else
                                    {
                                        // Outside labels that are not band-limited get the
                                        // `GDIRectFEmpty` clip; inside labels get the graph
                                        // rectangle.
                                        if (barSeries.m_labelStyle.m_bOutside)
                                            m_rdGDI.SetClipRect(GDIRectFEmpty);
                                        else
                                            m_rdGDI.SetClipRect(graphRect);
                                    }
                                    m_rdGDI.DrawTexts(labelTexts);
                                }
                            }
                            barSeries.m_labelStyle.m_rectTextMeasured = savedLabelRect;
                            if (segmentAligned)
                                m_rdGDI.SetClipRect(labelSavedClip);
                        }
                    }
                    // Restores the clip from the start of this series' iteration. Draw data is
                    // then freed; the held-back pass reads only the stored rectangles and texts
                    // plus the series' label style and clip areas.
                    m_rdGDI.SetClipRect(savedClip);
                    barSeries.FreeDrawData(false);
                }
                // Held-back pass. It runs after every series on this Y axis, so these labels lie
                // over all bars.
                if (0 < deferredSeries.Count)
                {
                    int deferredCount = deferredSeries.Count;
                    for (int deferredIndex = 0; deferredIndex < deferredCount; ++deferredIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries labelSeries = deferredSeries[deferredIndex];
                        ElvaRo.RenderingDefinitions.RectangleRD labelRect = deferredLabelRects[deferredIndex];
                        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts = deferredLabels[deferredIndex];
                        bool restoreClip = deferredRestoreClip[deferredIndex];
                        ElvaRo.RenderingDefinitions.RectangleRD restoredClip = deferredSavedClips[deferredIndex];
                        RenderPrimitive seriesClip = null;
                        bool hasClip = labelSeries.m_aClipAreas != null;
                        if (hasClip)
                        {
                            // The base region here is `m_ddFillChartStencilGDI`, not the graph
                            // rectangle region used in the bar passes.
                            seriesClip = CreateClipAreaGeometry(labelSeries, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                            m_rdGDI.ResetClipPaths();
                            m_rdGDI.SetClipRegion(m_ddFillChartStencilGDI);
                            m_rdGDI.AddExcludedRegion(seriesClip);
                            m_rdGDI.ApplyClipPaths();
                        }
                        if (labelSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD clippedRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            clippedRect.Intersect(labelRect);
                            m_rdGDI.SetClipRect(clippedRect);
                        }
                        else
                            m_rdGDI.SetClipRect(labelRect);
                        // The clip-area geometry is released once the clip paths have been
                        // applied.
                        global::ElvaRo.RenderingEngine.DrawData.Dispose(seriesClip);
                        DrawRectangle(labelRect, new PointFloat(0.5f, 0.5f), labelSeries.m_labelStyle.m_fill, !labelSeries.m_labelStyle.m_bOutside, m_viewXY.m_drawRoundGraphRectInside, labelSeries.m_labelStyle.m_dAngle, labelSeries.m_labelStyle.m_border.m_style, (float)labelSeries.m_labelStyle.m_border.m_dWidth, labelSeries.m_labelStyle.m_border.m_color1, labelSeries.m_labelStyle.m_border.m_color2);
                        // Text is clipped to the band or graph rather than to the label rectangle,
                        // so text wider than its background is not cut at the background edge.
                        if (labelSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(graphRect);
                            m_rdGDI.SetClipRect(segmentRect);
                        }
                        else
                            m_rdGDI.SetClipRect(graphRect);
                        m_rdGDI.DrawTexts(texts);
                        if (restoreClip)
                            m_rdGDI.SetClipRect(restoredClip);
                        // Removes the clip areas applied for this label before the next one.
                        if (hasClip)
                            m_rdGDI.RestoreClipRect();
                    }
                }
            }
        }

        /// <summary>
        /// Fills are matched to rectangles by index, so `fills` needs at least `rects.Count`
        /// entries. The clip is read once and passed to every `DrawRectangle` call, and
        /// `borderColor` serves as both border colours of an inner border.
        /// </summary>
        private void FillRectanglesWithInnerBorder(List<ElvaRo.RenderingDefinitions.RectangleRD> rects, List<Fill> fills, int angle, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor, bool inside)
        {
            int count = rects.Count;
            ElvaRo.RenderingDefinitions.RectangleRD clipRect = m_rdGDI.GetClipRect();
            PointFloat center = new PointFloat(0.5f, 0.5f);
            for (int index = 0; index < count; ++index)
            {
                ElvaRo.RenderingDefinitions.RectangleRD rect = rects[index];
                Fill fill = fills[index];
                DrawRectangle(rect, center, fill, inside, clipRect, angle, BorderType.Inner, borderWidth, borderColor, borderColor);
            }
        }
    }
}
