/*
 * Draws the series attached to one X axis of the XY view, plus their error bars and event markers.
 * RenderPointLineSeries walks the point-line series of an axis. For each one it builds a clip
 * rectangle from the pass, the Y segment and the active X segment, then draws error bars, line
 * segments and points, applying the clip through ApplySeriesClip before each draw, and ends with
 * the series' event markers. RenderBlockSeries prepares render data for every block series,
 * optionally in parallel, and fills one shared buffer. It then either draws each series at once or
 * records its clip and width in oapkj for a single batched draw after the loop. Series cache
 * fields are reset before each data query and put back afterwards under the conditions noted at
 * each step.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen
    {
        /// <summary>
        /// Draws every point-line series of axisX. Pass 0 clips to axisX.MainClipRectangle and
        /// narrows to the active X segment; any other pass clips to axisX.SweepClipRectangle and
        /// skips that narrowing.
        /// </summary>
        private void RenderPointLineSeries(AxisX axisX, double minimum, double maximum, int pass, double position, int phase)
        {
            // Every drawing call below goes through oapkn, so without it the method does nothing.
            if (oapkn == null)
            {
                return;
            }

            IList<PointLineSeriesBase> seriesList = m_viewXY.GetLineSeriesOfAxisX(axisX);
            // The current clip rectangle becomes a white filled geometry. ApplySeriesClip fills
            // the stencil with it before passing a series' clip areas to CutStencil. It is shared
            // by all series and disposed once after the loop.
            RectangleRD currentClip = oapkn.GetClipRectangle();
            RenderGeometry clipBackground = oapkn.CreateRectangleGeometry(currentClip, 0d, ColorRD.White, ColorRD.White, 0d);
            // Layered is the fallback when the view has no axis layout object. Only Stacked and
            // Segmented enable the per-segment Y clipping below.
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            RectangleRD axisClipRect = pass == 0 ? axisX.MainClipRectangle : axisX.SweepClipRectangle;
            oapkn.SetClipRectangle(oapkr);
            // On hardware engines the clip rectangle is set before the stencil mask is built; on
            // the software engine it is set after. ApplySeriesClip and the block series path both
            // follow this order.
            bool clipBeforeMask = oapkm.EngineType != RenderEngineType.Software;

            foreach (PointLineSeriesBase series in seriesList)
            {
                // A negative axis index skips the series silently, while a non-negative index that
                // fails validation below throws.
                if (!series.m_bVisible || series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0 || series.IsRenderingSuppressed)
                {
                    continue;
                }

                // The owner is attached before the axis indices are validated, because validation
                // is done against m_viewXY.
                if (!series.IsOwnerSet(m_viewXY))
                {
                    series.SetOwner(m_viewXY);
                }
                if (!m_viewXY.IsXAxisIndexValid(series))
                {
                    // The exception ends the loop, so the series after an invalid one are not
                    // drawn in this call either.
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ResourceStrings.GetString(44500), false);
                }
                if (!m_viewXY.IsYAxisIndexValid(series))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ResourceStrings.GetString(44554), false);
                }
                // Even with valid indices, a series whose axis does not resolve is skipped rather
                // than treated as an error.
                if (series.AssignedXAxis == null)
                {
                    continue;
                }
                AxisY axisY = series.AssignedYAxis;
                if (axisY == null)
                {
                    continue;
                }

                RectangleRD seriesClipRect = axisClipRect;
                float segmentTop, segmentHeight;
                // The segment top and height are needed both for the stack clip and for building
                // the clip area geometry.
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                // The Y range is limited to the axis segment across the full graph width,
                // intersected with the pass clip. Example: graph area left 50 and width 400, with
                // segment top 100 and height 80, gives (50,100,400,80) before the intersection.
                if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                {
                    RectangleRD segmentRect = new RectangleRD(m_viewXY.GraphArea.Left, segmentTop, m_viewXY.GraphArea.Width, segmentHeight);
                    segmentRect.Intersect(axisClipRect);
                    seriesClipRect = segmentRect;
                }

                if (pass == 0)
                {
                    int segmentCount = axisX.SegmentLayout.Segments.Count;
                    // An out-of-range ActiveSegmentIndex leaves the clip at its Y-limited value
                    // instead of failing.
                    if (0 <= axisX.ActiveSegmentIndex && axisX.ActiveSegmentIndex < segmentCount)
                    {
                        AxisSegment segment = axisX.SegmentLayout.Segments[axisX.ActiveSegmentIndex];
                        RectangleRD segmentBounds = segment.Bounds;
                        // With a continuous line over a scale break, the segment is widened by the
                        // break's gap so the line reaches across it. On a reversed axis the extra
                        // width goes to the left. Example: X 200, width 100 and gap 10 gives width
                        // 110, and reversed shifts X to 190.
                        if (series.m_bContinuousOverScaleBreak && 0 <= segment.BreakIndex)
                        {
                            float gap = (float)axisX.ScaleBreakList[segment.BreakIndex].m_dGap;
                            segmentBounds.Width += gap;
                            if (axisX.m_bReversed)
                            {
                                segmentBounds.X -= gap;
                            }
                        }
                        segmentBounds.Intersect(seriesClipRect);
                        seriesClipRect = segmentBounds;
                    }
                }

                // An empty or inverted clip means nothing of the series can show, so the series is
                // skipped, and so are its event markers and the VisibleXMin update.
                if (seriesClipRect.Width <= 0f)
                {
                    continue;
                }

                RenderGeometry clipAreaGeometry = null;
                if (series.ClipAreaList != null)
                {
                    // The clip area geometry is built only when ClipAreaList exists, and it is
                    // disposed after the points are drawn.
                    clipAreaGeometry = CreateClipAreaGeometry(series, minimum, maximum, segmentTop, segmentHeight);
                }

                // Error bars exist only for PointLineSeries and FreeformPointLineSeries.
                // freeformSeries is also kept for the freeform line cache handling below.
                bool showErrorBars = false;
                FreeformPointLineSeries freeformSeries = null;
                if (series is PointLineSeries)
                {
                    PointLineSeries pointLineSeries = series as PointLineSeries;
                    showErrorBars = pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError;
                }
                else if (series is FreeformPointLineSeries)
                {
                    freeformSeries = series as FreeformPointLineSeries;
                    showErrorBars = freeformSeries.m_errorBarSettings.m_bShowXError || freeformSeries.m_errorBarSettings.m_bShowYError;
                }

                if (showErrorBars && series.PointCount > 0)
                {
                    // Error points are always queried with pass 0 and position set to minimum,
                    // whatever the current pass.
                    List<RenderGeometry> errorBars = CreateErrorBarGeometries(series, minimum, maximum, 0, minimum, 0);
                    ApplySeriesClip(seriesClipRect, clipAreaGeometry, clipBackground, clipBeforeMask);
                    oapkn.DrawGeometries(errorBars);
                    // The stencil is cleared only when a clip area mask was applied for the error
                    // bars.
                    if (clipAreaGeometry != null)
                    {
                        oapkn.ClearStencil();
                    }
                }

                if (series.m_bLineVisible && series.PointCount > 0)
                {
                    // The line cache fields are saved, then reset to index -1 and start minimum
                    // for the segment query. The freeform line cache index is reset to 0.
                    bool isFinalPass = axisX.IsFinalPass(pass);
                    double lineCacheStart = series.m_dLineCacheStart;
                    int lineCacheIndex = series.m_iLineCacheIndex;
                    int freeformLineCacheIndex = 0;
                    if (freeformSeries != null)
                    {
                        freeformLineCacheIndex = freeformSeries.m_iFreeformLineCacheIndex;
                        freeformSeries.m_iFreeformLineCacheIndex = 0;
                    }
                    series.m_iLineCacheIndex = -1;
                    series.m_dLineCacheStart = minimum;
                    bool segmentedLine = series.IsSegmentedLine();
                    int extraPoints = 0;
                    // On pass 0 one extra point is requested, but only when the series has no
                    // gaps. Every other case requests none.
                    if (pass == 0 && series.Gaps.Count == 0)
                    {
                        extraPoints = 1;
                    }

                    List<int[]> colorIndices = null;
                    List<PointFloat[]> lineSegments = series.GetLinePointSegments(minimum, maximum, oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, pass, position, extraPoints, 0d, false, out colorIndices, true);
                    // A null result is treated as no segments, so nothing is drawn for the line.
                    if (lineSegments == null)
                    {
                        lineSegments = new List<PointFloat[]>();
                    }

                    for (int segmentIndex = 0; segmentIndex < lineSegments.Count; segmentIndex++)
                    {
                        PointFloat[] points = lineSegments[segmentIndex];
                        // Fewer than two points cannot form a line, so such segments are skipped.
                        if (points == null || points.Length < 2)
                        {
                            continue;
                        }

                        float originalWidth = (float)series.m_lineStyle.m_dWidth;
                        // When GDI rendering is triggered and GDI line compression is off, the
                        // width becomes the smaller series pixel extent divided by half the point
                        // count. It is capped at the original width and floored at 0.05. Example:
                        // extents 400 and 300 with 1200 points give 300/600 = 0.5; with 30000
                        // points the 0.02 result becomes 0.05.
                        if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null && !m_renderOptions.m_renderOptionsViewXY.m_bGDILineSeriesCompression && m_bTriggerGDIRender && points.Length != 0)
                        {
                            float pixelSpan = series.PixelRight - series.PixelLeft;
                            if (series.PixelBottom - series.PixelTop < pixelSpan)
                            {
                                pixelSpan = series.PixelBottom - series.PixelTop;
                            }
                            series.m_lineStyle.m_dWidth = pixelSpan / (points.Length / 2d);
                            if (originalWidth < series.m_lineStyle.m_dWidth)
                            {
                                series.m_lineStyle.m_dWidth = originalWidth;
                            }
                            if (series.m_lineStyle.m_dWidth < 0.05)
                            {
                                series.m_lineStyle.m_dWidth = 0.05;
                            }
                        }

                        // The clip is reapplied for each segment, because ApplySeriesClip clears
                        // and rebuilds the stencil whenever a clip area exists.
                        ApplySeriesClip(seriesClipRect, clipAreaGeometry, clipBackground, clipBeforeMask);

                        // The shrunk width is written back to originalWidth after the geometry is
                        // drawn, leaving the series style as it was.
                        RenderGeometry lineGeometry = oapkn.CreateLineGeometry(points, segmentedLine, series.m_lineStyle, true);
                        if (lineGeometry != null)
                        {
                            oapkn.DrawGeometry(lineGeometry, true);
                            series.m_lineStyle.m_dWidth = originalWidth;
                            lineGeometry.Dispose();
                        }

                        // On a non-final pass the saved cache values are put back after every
                        // segment. On the final pass, the values left by the query are kept.
                        if (!isFinalPass)
                        {
                            series.m_dLineCacheStart = lineCacheStart;
                            series.m_iLineCacheIndex = lineCacheIndex;
                            if (freeformSeries != null)
                            {
                                freeformSeries.m_iFreeformLineCacheIndex = freeformLineCacheIndex;
                            }
                        }
                    }
                }

                // Clipping is reset between the line and the points so the point pass starts from
                // its own ApplySeriesClip.
                oapkn.ResetClipping();

                if (series.m_bPointsVisible && series.PointCount > 0)
                {
                    // The point cache is saved and reset for the query, then always put back after
                    // drawing. The freeform point cache index is set to 0 and is not put back.
                    double pointCacheStart = series.m_dPointCacheStart;
                    int pointCacheIndex = series.m_iPointCacheIndex;
                    series.m_dPointCacheStart = minimum;
                    series.m_iPointCacheIndex = -1;
                    if (series is FreeformPointLineSeries)
                    {
                        (series as FreeformPointLineSeries).m_iFreeformPointCacheIndex = 0;
                    }

                    int[] pointColorIndices = null;
                    // Point coordinates are requested with pass 0, position minimum, one extra
                    // point and the series' point margin.
                    PointFloat[] points = series.GetPointCoordinates(minimum, maximum, oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, minimum, 1, (double)series.m_fPointMargin, out pointColorIndices);

                    ApplySeriesClip(seriesClipRect, clipAreaGeometry, clipBackground, clipBeforeMask);

                    // The default coloring target is used unless the series implements
                    // IPerPointColoredSeries.
                    PointColoringTarget coloringTarget = default(PointColoringTarget);
                    if (series is IPerPointColoredSeries)
                    {
                        coloringTarget = (series as IPerPointColoredSeries).PointColoringTaget;
                    }
                    oapkn.DrawGeometry(oapkn.CreatePointsGeometry(points, StyleConverter.ToRenderStyle(series.m_pointStyle), coloringTarget, pointColorIndices), true);
                    series.m_iPointCacheIndex = pointCacheIndex;
                    series.m_dPointCacheStart = pointCacheStart;
                }

                RenderResource.DisposeIfNotNull(clipAreaGeometry);
                // Event markers are drawn with pass 0 while the series clip is still in place. The
                // stencil and clipping are reset afterwards so the next series starts clean.
                RenderSeriesEventMarkers(minimum, maximum, series, 0);
                oapkn.ClearStencil();
                oapkn.ResetClipping();
                // VisibleXMin records the range start only for series that reached this point.
                series.m_stat.VisibleXMin = minimum;
            }
            RenderResource.DisposeIfNotNull(clipBackground);
        }

        /// <summary>
        /// Restricts drawing to clipRect and, when a clip area geometry is given, to a stencil
        /// mask. The mask is built by clearing the stencil, filling it with clipBackground, passing
        /// clipAreaGeometry to CutStencil and applying the result. clipBeforeMask decides whether
        /// the rectangle is set before or after the mask.
        /// </summary>
        private void ApplySeriesClip(RectangleRD clipRect, RenderGeometry clipAreaGeometry, RenderGeometry clipBackground, bool clipBeforeMask)
        {
            if (clipBeforeMask)
            {
                oapkn.SetClipRectangle(clipRect);
            }
            if (clipAreaGeometry != null)
            {
                oapkn.ClearStencil();
                oapkn.FillStencil(clipBackground);
                oapkn.CutStencil(clipAreaGeometry);
                oapkn.ApplyStencil();
            }
            if (!clipBeforeMask)
            {
                oapkn.SetClipRectangle(clipRect);
            }
        }

        /// <summary>
        /// Draws a list of block series for axisX in one of two modes chosen by
        /// PrepareSeriesRendering. In immediate mode each series is drawn inside the loop together
        /// with its markers. In deferred mode per-series state is stored in oapkj and one
        /// DrawBlockSeries call with index -1 draws them all at the end.
        /// </summary>
        private void RenderBlockSeries(List<BlockSeriesBase> seriesList, AxisX axisX, double minimum, double maximum, int pass, int phase)
        {
            bool renderImmediately = false;
            // A false result from PrepareSeriesRendering stops the method before any state
            // changes. renderImmediately picks the drawing mode.
            if (!m_viewXY.PrepareSeriesRendering<BlockSeriesBase>(minimum, maximum, oapkn, pass, phase, seriesList, out renderImmediately))
            {
                return;
            }

            RectangleRD axisClipRect;
            if (pass == 0)
            {
                axisClipRect = axisX.MainClipRectangle;
            }
            else
            {
                axisClipRect = axisX.SweepClipRectangle;
            }

            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Batching is on unless oapkn reports software rendering, and it is switched off again
            // at the end of the method.
            oapkn.SetBatchMode(!oapkn.IsSoftwareRendering());
            int graphWidth = oapci - oapjn - oapjp;
            bool reversed = axisX.m_bReversed;
            int seriesCount = seriesList.Count;
            // oapkj is reused between calls while its SeriesStates first dimension matches
            // seriesCount, and it is recreated when the count changes.
            if (oapkj == null || oapkj.SeriesStates.GetLength(0) != seriesCount)
            {
                oapkj = new BlockSeriesRenderData(seriesCount);
            }

            // These arrays hold one slot per series position and are passed by ref to
            // PrepareRenderData, which fills the slot for the given index.
            ColorRD[] colors = new ColorRD[seriesCount];
            float[][] coordinates = new float[seriesCount][];
            double[][,] dataValues = new double[seriesCount][,];
            float[][][] vertexArrays = new float[seriesCount][][];
            float[][][,] vertexGrids = new float[seriesCount][][,];
            double[][][,] valueGrids = new double[seriesCount][][,];
            BlockSeriesLayoutData layoutData = new BlockSeriesLayoutData(seriesCount);

            // Prepares one series. It runs for every series in the list, including hidden ones,
            // before any visibility filtering. Each call writes the oapkj.Colors and layoutData
            // entries for its own index, so parallel calls use separate slots.
            void PrepareSeries(int index)
            {
                BlockSeriesBase blockSeries = seriesList[index];
                blockSeries.m_bUpdateRenderData = true;
                blockSeries.PrepareRenderData(minimum, maximum, pass, phase, ref colors, ref coordinates, ref dataValues, ref vertexArrays, ref vertexGrids, ref valueGrids, graphWidth, reversed, oapkj, true, index);
                float top, height;
                blockSeries.AssignedYAxis.GetGraphSegmentTopAndHeight(out top, out height);
                oapkj.Colors[index] = blockSeries.Color;
                layoutData.LimitModes[index] = blockSeries.m_eLimitYToSegment;
                layoutData.SegmentHeights[index] = height;
                layoutData.SegmentTops[index] = top;
                layoutData.XAxes[index] = blockSeries.AssignedXAxis;
                layoutData.YAxes[index] = blockSeries.AssignedYAxis;
                layoutData.Minimums[index] = minimum;
                layoutData.Maximums[index] = maximum;
            }

            if (m_viewXY.m_bUseMultithreadingForBlockSeries)
            {
                // With multithreading enabled, preparation is spread over threads by Parallel.For
                // using ParallelRendering.Options. Otherwise it runs in list order.
                Parallel.For(0, seriesCount, ParallelRendering.Options, PrepareSeries);
            }
            else
            {
                for (int index = 0; index < seriesCount; index++)
                {
                    PrepareSeries(index);
                }
            }

            bool clipBeforeMask = oapkm.EngineType != RenderEngineType.Software;
            RenderResource blockBuffer = null;
            // The shared buffer is built from every series' prepared data before drawing. Both
            // draw modes then pass it to DrawBlockSeries.
            oapkn.CreateBlockSeriesBuffer(ref blockBuffer, dataValues, vertexArrays, valueGrids, oapkj, layoutData);

            for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
            {
                BlockSeriesBase series = seriesList[seriesIndex];
                if (!series.m_bVisible || series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                // A series is skipped when it rendered no points and has no data in the range; the
                // check at the next step drops single-point series as well.
                if (series.m_iRenderedPointCount < 1 && !series.HasDataInRange(minimum, maximum))
                {
                    continue;
                }
                AxisY axisY = series.AssignedYAxis;
                if (axisY == null || series.AssignedXAxis == null)
                {
                    continue;
                }

                int segmentCount = axisX.SegmentLayout.Segments.Count;
                bool segmentInRange = 0 <= axisX.ActiveSegmentIndex && axisX.ActiveSegmentIndex < segmentCount;
                AxisSegment segment = segmentInRange ? axisX.SegmentLayout.Segments[axisX.ActiveSegmentIndex] : default(AxisSegment);
                RectangleRD seriesClipRect = axisClipRect;
                // Combined with the earlier check, only series with at least two rendered points
                // reach the drawing steps.
                if (series.m_iRenderedPointCount <= 1)
                {
                    continue;
                }

                float segmentTop, segmentHeight;
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                // Clipping to the Y segment applies only in Stacked or Segmented layouts. The
                // segment spans the full graph width unless the border renders behind the series
                // and the active X segment is in range; then it uses that segment's bounds.
                if (series.m_eLimitYToSegment == LimitYToSegment.Clip && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                {
                    RectangleRD segmentRect;
                    if (!m_viewXY.Border.m_RenderBehindSeries || !segmentInRange)
                    {
                        segmentRect = new RectangleRD(m_viewXY.GraphArea.Left, segmentTop, m_viewXY.GraphArea.Width, segmentHeight);
                    }
                    else
                    {
                        segmentRect = new RectangleRD(segment.Bounds.X, segmentTop, segment.Bounds.Width, segmentHeight);
                    }
                    segmentRect.Intersect(axisClipRect);
                    seriesClipRect = segmentRect;
                }

                // On pass 0 the clip is also narrowed to the active X segment. Unlike point-line
                // series, there is no widening across scale breaks here.
                if (pass == 0 && 0 <= axisX.ActiveSegmentIndex && axisX.ActiveSegmentIndex < segmentCount)
                {
                    RectangleRD segmentBounds = segment.Bounds;
                    segmentBounds.Intersect(seriesClipRect);
                    seriesClipRect = segmentBounds;
                }

                if (seriesClipRect.Width <= 0f)
                {
                    continue;
                }

                // In immediate mode the rectangle clip is set before the mask on hardware engines,
                // and after it at the later step on software.
                if (renderImmediately && clipBeforeMask)
                {
                    oapkn.SetClipRectangle(seriesClipRect);
                }

                RenderGeometry clipAreaGeometry = null;
                if (series.ClipAreaList != null)
                {
                    clipAreaGeometry = CreateClipAreaGeometry(series, minimum, maximum, segmentTop, segmentHeight);
                    // In immediate mode the mask is built from oapeu and oapkp plus the clip area
                    // geometry, which is then disposed at once. In deferred mode the geometry is
                    // kept in oapkj.ClipGeometries for the batched draw.
                    if (renderImmediately)
                    {
                        oapkn.ClearMask(oapeu);
                        oapkn.FillMask(oapkp);
                        oapkn.CutStencil(clipAreaGeometry);
                        oapkn.ApplyStencil();
                        object disposable = clipAreaGeometry;
                        RenderResource.DisposeAndClear(ref disposable);
                    }
                }

                if (renderImmediately && !clipBeforeMask)
                {
                    oapkn.SetClipRectangle(seriesClipRect);
                }

                // Values are effectively unclamped unless the series uses ClampToSegment, in which
                // case the Y axis minimum and maximum become the limits for this series index.
                double clampMinimum = double.MinValue;
                double clampMaximum = double.MaxValue;
                if (series.m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
                {
                    clampMinimum = series.AssignedYAxis.m_dMinimum;
                    clampMaximum = series.AssignedYAxis.m_dMaximum;
                }
                oapkj.ValueClamps[seriesIndex, 0] = clampMinimum;
                oapkj.ValueClamps[seriesIndex, 1] = clampMaximum;

                // Highlighting widens the line by 2, so a width of 1.5 is drawn as 3.5.
                float lineWidth = (float)series.m_dLineWidth;
                if (series.IsHighlighted())
                {
                    lineWidth += 2f;
                }
                oapkj.LineWidths[seriesIndex] = lineWidth;

                if (renderImmediately)
                {
                    oapkn.DrawBlockSeries(blockBuffer, oapkj, clipBeforeMask, seriesIndex);
                }
                else
                {
                    // Deferred mode records this series' clip rectangle and clip geometry, along
                    // with oapjc and oapeu, for the final batched draw.
                    oapkj.ClipRectangles[seriesIndex] = seriesClipRect;
                    oapkj.ClipGeometries[seriesIndex] = clipAreaGeometry;
                    oapkj.RenderTarget = oapjc;
                    oapkj.MaskColor = oapeu;
                }

                if (series.ClipAreaList != null)
                {
                    // Clipping is reset only for series that had clip areas.
                    oapkn.ResetClipping();
                }

                if (renderImmediately)
                {
                    // Event markers are drawn with the current pass, and only in immediate mode.
                    RenderSeriesEventMarkers(minimum, maximum, series, pass);
                }
            }

            if (!renderImmediately)
            {
                // Index -1 makes a single DrawBlockSeries call for all recorded series after the
                // loop.
                oapkn.DrawBlockSeries(blockBuffer, oapkj, clipBeforeMask, -1);
            }
            // After drawing, the axis clip is restored, batching is turned off and the cull mode
            // is set to CounterClockwise.
            oapkn.SetClipRectangle(axisClipRect);
            oapkn.SetBatchMode(false);
            oapkn.SetRenderState(RenderStateType.CullMode, Cull.CounterClockwise);
        }

        /// <summary>
        /// Builds error bar line geometries for a series. The list is empty unless the series is a
        /// PointLineSeries or FreeformPointLineSeries whose points type is ErrorPoints and at least
        /// one of the X or Y flags is on. It holds at most one X geometry, followed by at most one
        /// Y geometry.
        /// </summary>
        private List<RenderGeometry> CreateErrorBarGeometries(PointLineSeriesBase series, double minimum, double maximum, int pass, double position, int phase)
        {
            List<RenderGeometry> geometries = new List<RenderGeometry>();
            if (series is PointLineSeries || series is FreeformPointLineSeries)
            {
                PointLineSeries pointLineSeries = series as PointLineSeries;
                FreeformPointLineSeries freeformSeries = series as FreeformPointLineSeries;
                ErrorBarSettings settings = null;
                List<RenderGeometry> xErrorGeometries = new List<RenderGeometry>();
                List<RenderGeometry> yErrorGeometries = new List<RenderGeometry>();
                bool errorPoints = false;

                if (pointLineSeries != null)
                {
                    settings = pointLineSeries.m_errorBarSettings;
                    errorPoints = pointLineSeries.m_pointsType == PointsType.ErrorPoints;
                }
                else if (freeformSeries != null)
                {
                    settings = freeformSeries.m_errorBarSettings;
                    errorPoints = freeformSeries.m_pointsType == PointsType.ErrorPoints;
                }

                if (settings != null && errorPoints && (settings.m_bShowXError || settings.m_bShowYError))
                {
                    int endLength = settings.m_iEndLength;
                    SeriesErrorPoint[] errorPointArray = null;

                    if (pointLineSeries != null)
                    {
                        // The three error cache fields of a PointLineSeries are saved, reset to
                        // index 0, end -1 and start minimum for the query, and put back
                        // afterwards. A freeform series has only its cache index handled this way.
                        int cacheIndex = pointLineSeries.m_iErrorCacheIndex;
                        int cacheEnd = pointLineSeries.m_iErrorCacheEnd;
                        double cacheStart = pointLineSeries.m_dErrorCacheStart;
                        pointLineSeries.m_iErrorCacheIndex = 0;
                        pointLineSeries.m_iErrorCacheEnd = -1;
                        pointLineSeries.m_dErrorCacheStart = minimum;
                        errorPointArray = pointLineSeries.GetErrorPoints(minimum, maximum, oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, pass, position, phase);
                        pointLineSeries.m_iErrorCacheIndex = cacheIndex;
                        pointLineSeries.m_iErrorCacheEnd = cacheEnd;
                        pointLineSeries.m_dErrorCacheStart = cacheStart;
                    }
                    else
                    {
                        int cacheIndex = freeformSeries.m_iErrorCacheIndex;
                        freeformSeries.m_iErrorCacheIndex = 0;
                        errorPointArray = freeformSeries.GetErrorPoints(minimum, maximum, oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, pass, position, phase);
                        freeformSeries.m_iErrorCacheIndex = cacheIndex;
                    }

                    // A null error point array counts as zero points, so no geometry is built.
                    int count = 0;
                    if (errorPointArray != null)
                    {
                        count = errorPointArray.Length;
                    }

                    if (settings.m_bShowXError && count > 0)
                    {
                        // Each error point yields six points in three pairs: the horizontal bar,
                        // the left cap and the right cap.
                        PointFloat[] points = new PointFloat[count * 6];
                        float halfThickness = settings.m_iXThickness / 2f;
                        for (int pointIndex = 0; pointIndex < count; pointIndex++)
                        {
                            SeriesErrorPoint errorPoint = errorPointArray[pointIndex];
                            float x = (float)errorPoint.X;
                            float y = (float)errorPoint.Y;
                            int offset = pointIndex * 6;
                            // The bar ends are pulled in by half the thickness, and the caps sit
                            // at the full error extents. Example: x 100, minus 10, plus 20 and
                            // thickness 4 give a bar from 92 to 118 with caps at 90 and 120.
                            points[offset].X = (float)(x - errorPoint.ErrorXMinus + halfThickness);
                            points[offset].Y = y;
                            points[offset + 1].X = (float)(x + errorPoint.ErrorXPlus - halfThickness);
                            points[offset + 1].Y = y;
                            points[offset + 2].X = (float)(x - errorPoint.ErrorXMinus);
                            // endLength / 2 is integer division. An end length of 7 puts the cap
                            // from y-3 to y+4, and 6 puts it from y-3 to y+3.
                            points[offset + 2].Y = y - endLength / 2;
                            points[offset + 3].X = (float)(x - errorPoint.ErrorXMinus);
                            points[offset + 3].Y = points[offset + 2].Y + endLength;
                            points[offset + 4].X = (float)(x + errorPoint.ErrorXPlus);
                            points[offset + 4].Y = points[offset + 2].Y;
                            points[offset + 5].X = (float)(x + errorPoint.ErrorXPlus);
                            points[offset + 5].Y = points[offset + 3].Y;
                        }

                        // The style has no owner node. It takes the X thickness and colour, may be
                        // blended for highlight, and is disposed once the geometry is created.
                        LineStyle lineStyle = new LineStyle((IChartNode)null);
                        lineStyle.m_dWidth = settings.m_iXThickness;
                        lineStyle.RenderColor = settings.XErrorColor;
                        ApplyErrorBarHighlight(series, lineStyle);
                        xErrorGeometries.Add(oapkn.CreateLineGeometry(points, true, lineStyle, true));
                        lineStyle.Dispose();
                    }

                    if (settings.m_bShowYError && errorPointArray != null && 0 < count)
                    {
                        PointFloat[] points = new PointFloat[count * 6];
                        float halfThickness = settings.m_iYThickness / 2f;
                        // On a reversed Y axis the half thickness is negated, so the inset of the
                        // bar ends flips direction.
                        if (series.AssignedYAxis.m_bReversed)
                        {
                            halfThickness = -halfThickness;
                        }
                        for (int pointIndex = 0; pointIndex < count; pointIndex++)
                        {
                            SeriesErrorPoint errorPoint = errorPointArray[pointIndex];
                            float x = (float)errorPoint.X;
                            float y = (float)errorPoint.Y;
                            int offset = pointIndex * 6;
                            points[offset].X = x;
                            // Example on a normal axis: y 200, plus 15, minus 5 and thickness 2
                            // give a bar from 214 to 196 with caps at 215 and 195.
                            points[offset].Y = (float)(y + errorPoint.ErrorYPlus - halfThickness);
                            points[offset + 1].X = x;
                            points[offset + 1].Y = (float)(y - errorPoint.ErrorYMinus + halfThickness);
                            points[offset + 2].X = x - endLength / 2;
                            points[offset + 2].Y = (float)(y + errorPoint.ErrorYPlus);
                            // Each cap runs from x minus endLength / 2 (integer division) across
                            // endLength, at both the plus and minus Y extents.
                            points[offset + 3].X = points[offset + 2].X + endLength;
                            points[offset + 3].Y = (float)(y + errorPoint.ErrorYPlus);
                            points[offset + 4].X = points[offset + 2].X;
                            points[offset + 4].Y = (float)(y - errorPoint.ErrorYMinus);
                            points[offset + 5].X = points[offset + 3].X;
                            points[offset + 5].Y = (float)(y - errorPoint.ErrorYMinus);
                        }

                        LineStyle lineStyle = new LineStyle((IChartNode)null);
                        lineStyle.m_dWidth = settings.m_iYThickness;
                        lineStyle.RenderColor = settings.YErrorColor;
                        ApplyErrorBarHighlight(series, lineStyle);
                        yErrorGeometries.Add(oapkn.CreateLineGeometry(points, true, lineStyle, true));
                        lineStyle.Dispose();
                    }
                }

                geometries.AddRange(xErrorGeometries);
                geometries.AddRange(yErrorGeometries);
            }
            return geometries;
        }

        /// <summary>
        /// Leaves the style unchanged unless the series is highlighted. Blink highlighting
        /// increments oapcf and blends the colour 50 with oapbn; any other highlight blends 50 with
        /// the default simple highlight colour.
        /// </summary>
        private void ApplyErrorBarHighlight(PointLineSeriesBase series, LineStyle lineStyle)
        {
            if (!series.IsHighlighted())
            {
                return;
            }
            if (series.m_mouseHighlight == Highlight.Blink)
            {
                oapcf++;
                lineStyle.RenderColor = lineStyle.RenderColor.Blend(oapbn, 50d);
            }
            else
            {
                lineStyle.RenderColor = lineStyle.RenderColor.Blend(StyleConverter.ToColor(DefaultColors.SimpleHighlightGradient), 50d);
            }
        }

        /// <summary>
        /// Resolves and draws a series' event markers. Markers are collected into two lists and
        /// drawn after the loop: unclipped ones with an empty clip rectangle, then clipped ones
        /// with the clip rectangle that was current on entry. Invalid axis indices throw, as in
        /// RenderPointLineSeries.
        /// </summary>
        private void RenderSeriesEventMarkers(double minimum, double maximum, SeriesBaseXY series, int pass)
        {
            if (!series.IsOwnerSet(m_viewXY))
            {
                series.SetOwner(m_viewXY);
            }
            if (!m_viewXY.IsXAxisIndexValid(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ResourceStrings.GetString(44616), false);
            }
            if (!m_viewXY.IsYAxisIndexValid(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ResourceStrings.GetString(44676), false);
            }
            if (series.AssignedYAxis == null || series.AssignedXAxis == null)
            {
                return;
            }

            float segmentTop, segmentHeight;
            series.AssignedYAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            bool invalidResolverData = false;
            bool notTrackable = false;
            List<MarkerShape> unclippedShapes = new List<MarkerShape>();
            List<MarkerShape> clippedShapes = new List<MarkerShape>();
            // markers starts as an empty list, so series types without a marker list, or with a
            // null one, draw nothing.
            IList<SeriesEventMarker> markers = new List<SeriesEventMarker>();
            SeriesDataAccessor dataAccessor = null;
            bool xValuesAscending = false;

            // Only HighLow and progressive single-line series get a data accessor among point-line
            // types; others pass a null accessor to ResolvePosition.
            if (series is PointLineSeriesBase)
            {
                PointLineSeriesBase lineSeries = series as PointLineSeriesBase;
                if (lineSeries.m_listSeriesEventMarkers != null)
                {
                    markers = lineSeries.m_listSeriesEventMarkers;
                }
                if (series is HighLowSeriesBase)
                {
                    dataAccessor = new SeriesDataAccessor((series as HighLowSeriesBase).HighLowData);
                }
                else if (series is ProgressiveSingleLineSeriesBase)
                {
                    dataAccessor = new SeriesDataAccessor((series as ProgressiveSingleLineSeriesBase).PointData);
                }
                xValuesAscending = lineSeries.XValuesAscending;
            }
            else if (series is BlockSeriesBase)
            {
                BlockSeriesBase blockSeries = series as BlockSeriesBase;
                if (blockSeries.m_listSeriesEventMarkers != null)
                {
                    markers = blockSeries.m_listSeriesEventMarkers;
                }
                dataAccessor = new SeriesDataAccessor(blockSeries.BlockData);
                xValuesAscending = blockSeries.XValuesAscending;
            }
            else if (series is StockSeries)
            {
                StockSeries stockSeries = series as StockSeries;
                if (stockSeries.m_listSeriesEventMarkers != null)
                {
                    markers = stockSeries.m_listSeriesEventMarkers;
                }
                dataAccessor = new SeriesDataAccessor(stockSeries.StockData);
            }

            if (markers.Count > 0)
            {
                // The clip captured here is the one every clipped marker is drawn with.
                RectangleRD graphClip = oapkn.GetClipRectangle();
                int graphWidth = oapci - oapjn - oapjp;
                float graphLeft = oapjn;
                float graphRight = oapci - oapjp;
                AxisX mappedAxisX = null;
                double axisMinimum = 0d;
                double axisMaximum = 0d;
                double pixelsPerUnit = 0d;
                // mappedAxisX starts null and AssignedXAxis is known to be non-null, so the
                // mapping is computed on each call that reaches this point. It may adjust
                // graphWidth, graphLeft and graphRight.
                if (series.AssignedXAxis != mappedAxisX)
                {
                    GetMarkerAxisMapping(series, minimum, maximum, pass, ref graphWidth, ref graphLeft, ref graphRight, out mappedAxisX, ref axisMinimum, ref axisMaximum, out pixelsPerUnit);
                }

                foreach (SeriesEventMarker marker in markers)
                {
                    if (marker == null)
                    {
                        continue;
                    }
                    bool hasSecondPoint = false;
                    // Each marker is attached to this series before its position is resolved.
                    marker.SetOwner(series);

                    float markerX, markerY, secondY;
                    // A false result skips the marker. The two flags accumulate across all
                    // markers, and a second point at the same X uses secondY.
                    if (marker.ResolvePosition(dataAccessor, m_viewXY, series, mappedAxisX, minimum, maximum, pass, 1, graphWidth, graphLeft, graphRight, segmentTop, segmentHeight, pixelsPerUnit, axisMinimum, axisMaximum, xValuesAscending, ref invalidResolverData, ref notTrackable, out hasSecondPoint, out markerX, out markerY, out secondY))
                    {
                        // Markers with m_bClipInsideGraph off are collected for the unclipped
                        // batch; the rest go to the clipped batch with graphClip.
                        if (!marker.m_bClipInsideGraph)
                        {
                            oapkn.SetClipRectangle(RectangleRD.Empty);
                            AddMarkerShape<SeriesMarkerPointShapeStyle>(markerX, markerY, marker, pass, ref unclippedShapes, false);
                            if (hasSecondPoint)
                            {
                                AddMarkerShape<SeriesMarkerPointShapeStyle>(markerX, secondY, marker, pass, ref unclippedShapes, false);
                            }
                        }
                        else
                        {
                            oapkn.SetClipRectangle(graphClip);
                            AddMarkerShape<SeriesMarkerPointShapeStyle>(markerX, markerY, marker, pass, ref clippedShapes, false);
                            if (hasSecondPoint)
                            {
                                AddMarkerShape<SeriesMarkerPointShapeStyle>(markerX, secondY, marker, pass, ref clippedShapes, false);
                            }
                        }
                    }
                }

                if (0 < unclippedShapes.Count)
                {
                    oapkn.SetClipRectangle(RectangleRD.Empty);
                    oapkn.DrawShapes(unclippedShapes);
                }
                if (clippedShapes.Count > 0)
                {
                    oapkn.SetClipRectangle(graphClip);
                    oapkn.DrawShapes(clippedShapes);
                }

                // Each flag produces one information message per call, after the markers have been
                // drawn, rather than an exception.
                if (invalidResolverData)
                {
                    ReportMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, ResourceStrings.GetString(44848), "", false, null);
                }
                if (notTrackable)
                {
                    ReportMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, ResourceStrings.GetString(45005), "", false, null);
                }
            }
        }
    }
}
