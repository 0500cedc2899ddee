/*
 * Draws XY series through the m_rdGDI renderer. RenderPointLineSeries draws the point-line series
 * of one X axis: error bars, then line, then point markers, then event markers. RenderBlockSeries
 * refreshes a list of block series and draws them either one at a time or as one batch, and calls
 * RenderSeriesEventMarkers only in the one-at-a-time mode. Each drawn series gets a clip rectangle
 * built from the pass's graph rectangle, its Y stack segment and the current scale-break segment,
 * plus an optional excluded mask from CreateClipAreaGeometry. Before asking a series for
 * coordinates, the code saves its incremental-update start fields, resets them so the whole
 * visible range is fetched, and afterwards restores them, so that order must be kept. The
 * renderer's clip rectangle and clip paths are shared state, and each step sets them before
 * drawing and resets them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Documents;
using System.Windows.Media.Animation;

using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Xml.Serialization;

using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;

using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System.Windows.Threading;
using ElvaRo.WPF.ChartingMVVM.Views;
#region public
namespace ElvaRo.WPF.ChartingMVVM
{
	///  <summary>
    ///  Chart control.
    ///  </summary>
    public sealed partial class LightningChart 
        : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector
    {
        #region private


        /// <summary>
        /// Draws every point-line series bound to axisX for the X range minX..maxX. pass picks the
        /// graph rectangle and turns on scale-break clipping when it is 0. passStart reaches
        /// GetLineCoordinates only. For each qualifying series the steps run in this order: error
        /// bars, line, point markers, mask disposal, event markers, then clip reset.
        /// </summary>
        private void RenderPointLineSeries(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double minX, double maxX, int pass, double passStart, int passOption)
        {
            // Without a renderer the method returns before it touches any series state or clip.
            if (m_rdGDI == null)
            {
                return;
            }
            System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase> lineSeries = m_viewXY.GetLineSeriesOfAxisX(axisX);
            // clipGeometry is a rectangle covering the clip that is current on entry. It is the
            // inclusive region each time a mask is applied, and it is disposed once after the
            // loop.
            ElvaRo.RenderingDefinitions.RectangleRD currentClip = m_rdGDI.GetClipRect();
            RenderPrimitive clipGeometry = m_rdGDI.CreateRectangle(currentClip, 0d, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0d);
            // When there is no axis layout object, the code treats the layout as Layered, so no
            // series is narrowed to a stack segment.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if ((object)m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // Pass 0 uses mudcp as the bounding graph rectangle and any other pass uses mudcq.
            // Every series clip is narrowed from this rectangle.
            ElvaRo.RenderingDefinitions.RectangleRD graphRect = pass == 0 ? axisX.mudcp : axisX.mudcq;
            m_rdGDI.SetClipRect(GDIRectFEmpty);
            // For SVG file output the series clip rectangle is set after the mask clip paths
            // instead of before. Every drawing step below repeats this same two-branch order.
            bool clipBeforeMask = !(m_dcGDI.Item == ElvaRo.Common.InternalEnums.Destination.FileSVG);
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase series in lineSeries)
            {
                // Series that are hidden, have a negative X or Y axis index, or have
                // m_bCancelRendering set are skipped entirely, with no state change and no event
                // markers.
                if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0 && !series.m_bCancelRendering)
                {
                    // When muant returns false for the view, the series' sub-nodes are re-parented
                    // to the view before the axis checks.
                    if (!series.muant(m_viewXY))
                    {
                        series.SetSubNodeOwners(m_viewXY);
                    }
                    // A series whose X or Y axis cannot be resolved aborts the whole render with a
                    // ChartException rather than just being skipped.
                    if (!m_viewXY.CheckAndUpdateSeriesXAxis((ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY)series))
                    {
                        throw new ChartException((object)this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(74889), false);
                    }
                    if (!m_viewXY.CheckAndUpdateSeriesYAxis((ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY)series))
                    {
                        throw new ChartException((object)this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(74955), false);
                    }
                    if ((object)series.m_axisX != null)
                    {
                        ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = series.m_axisY;
                        if ((object)axisY != null)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD seriesClip = graphRect;
                            float segmentTop, segmentHeight;
                            axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            RenderPrimitive maskGeometry;
                            bool showErrorBars;
                            ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries freeformSeries;
                            // The stack-segment limit only narrows the clip in Stacked or
                            // Segmented layouts. In Layered layout the flag has no effect and
                            // seriesClip stays graphRect.
                            if (series.m_bLimitYToStackSegment)
                            {
                                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                {
                                    // The segment band spans the full inner graph width but only
                                    // the axis segment's vertical range. For example, top 120 and
                                    // height 200 give a band from y 120 to 320, which is then cut
                                    // to graphRect.
                                    ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, segmentTop, m_viewXY.m_drawRoundGraphRectInside.Width, segmentHeight);
                                    segmentRect.Intersect(graphRect);
                                    seriesClip = segmentRect;
                                }
                            }
                            // Scale-break clipping applies only on pass 0, and only when mudcr is
                            // a valid index into ListVisibleRangePage0. Otherwise the clip from
                            // the steps above is used unchanged.
                            if (pass == 0)
                            {
                                int segmentCount = axisX.m_drawingSettings.ListVisibleRangePage0.Count;
                                if (0 <= axisX.mudcr && axisX.mudcr < segmentCount)
                                {
                                    global::tasqq scaleBreakSegment = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.mudcr];
                                    ElvaRo.RenderingDefinitions.RectangleRD segmentArea = scaleBreakSegment.DrawRectangle;
                                    // A continuous series is allowed to draw across the gap after
                                    // its segment. For example, a segment at X 300 with width 200
                                    // and gap 10 becomes width 210. On a reversed axis X also
                                    // moves to 290, so the extra room is on the left instead.
                                    if (series.m_bContinuousOverScaleBreak && 0 <= scaleBreakSegment.ScaleBreakIndex)
                                    {
                                        float gap = (float)axisX.muddg[scaleBreakSegment.ScaleBreakIndex].m_dGap;
                                        segmentArea.Width += gap;
                                        if (axisX.m_bReversed)
                                        {
                                            segmentArea.X -= gap;
                                        }
                                    }
                                    // The widened segment is still intersected with the
                                    // stack-limited clip, so the gap extension never escapes
                                    // graphRect or the Y band.
                                    segmentArea.Intersect(seriesClip);
                                    seriesClip = segmentArea;
                                }
                            }
                            // A clip of zero or negative width skips all drawing for this series,
                            // including event markers and the VisibleXMin update.
                            if (!(seriesClip.Width <= 0f))
                            {
                                // A mask exists only when the series has clip areas. The same mask
                                // is reused by the error-bar, line and point steps and disposed
                                // after them.
                                maskGeometry = null;
                                if (series.m_aClipAreas != null)
                                {
                                    maskGeometry = CreateClipAreaGeometry(series, minX, maxX, segmentTop, segmentHeight);
                                }
                                // Only PointLineSeries and FreeformPointLineSeries can show error
                                // bars. For any other PointLineSeriesBase, showErrorBars stays
                                // false and freeformSeries stays null.
                                showErrorBars = false;
                                freeformSeries = null;
                                if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries)
                                {
                                    ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries pointLineSeries = (object)series as ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries;
                                    showErrorBars = pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError;
                                }
                                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
                                {
                                    freeformSeries = (object)series as ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries;
                                    showErrorBars = freeformSeries.m_errorBarSettings.m_bShowXError || freeformSeries.m_errorBarSettings.m_bShowYError;
                                }
                                if (showErrorBars && series.m_iPointCount > 0)
                                {
                                    // Error bars are always requested with pass 0, passStart minX
                                    // and passOption 0, whatever pass is being rendered.
                                    System.Collections.Generic.List<RenderPrimitive> errorBars = CreateErrorBarGeometries(series, minX, maxX, 0, minX, 0);
                                    if (clipBeforeMask)
                                    {
                                        m_rdGDI.SetClipRect(seriesClip);
                                    }
                                    if (maskGeometry != null)
                                    {
                                        // The clip paths are rebuilt so drawing lands inside
                                        // clipGeometry but outside the mask region.
                                        m_rdGDI.ResetClipPaths();
                                        m_rdGDI.AddClipRegion(clipGeometry);
                                        m_rdGDI.AddExcludedRegion(maskGeometry);
                                        m_rdGDI.ApplyClipPaths();
                                    }
                                    if (!clipBeforeMask)
                                    {
                                        m_rdGDI.SetClipRect(seriesClip);
                                    }
                                    m_rdGDI.DrawPrimitives(errorBars);
                                    // The mask clip paths are cleared after the error bars so they
                                    // do not carry over as stale state; the line step rebuilds
                                    // them.
                                    if (maskGeometry != null)
                                    {
                                        m_rdGDI.ResetClipPaths();
                                    }
                                }
                                if (series.m_bLineVisible && series.m_iPointCount > 0)
                                {
                                    // mudds(pass) decides whether the reset line-update state is
                                    // kept after drawing or the saved values are put back.
                                    bool keepState = axisX.mudds(pass);
                                    // The incremental line state is saved here because the next
                                    // lines overwrite it so that GetLineCoordinates starts from
                                    // minX with no previous sample (index -1).
                                    double savedStartX = series.m_dLinePreviousUpdateLastPointX;
                                    int savedStartIndex = series.m_iLinePreviousUpdateLastSampleIndex;
                                    int savedFreeformIndex = 0;
                                    if (freeformSeries != null)
                                    {
                                        // For freeform series the non-limited update index is also
                                        // saved and then zeroed, so the line is fetched from the
                                        // start of the data.
                                        savedFreeformIndex = freeformSeries.m_iLineLastNonPointCountLimitedUpdateIndex0;
                                        freeformSeries.m_iLineLastNonPointCountLimitedUpdateIndex0 = 0;
                                    }
                                    series.m_iLinePreviousUpdateLastSampleIndex = -1;
                                    series.m_dLinePreviousUpdateLastPointX = minX;
                                    // Whether data breaking is enabled is passed to CreateLine as
                                    // its boolean argument for every polyline of this series.
                                    bool lineClosed = series.IsDataBreakingEnabled();
                                    int extraPoints = 0;
                                    // On pass 0, when the series' m_ddLineList0 is still empty,
                                    // one extra point is requested from GetLineCoordinates.
                                    if (pass == 0 && series.m_ddLineList0.Count == 0)
                                    {
                                        extraPoints = 1;
                                    }
                                    System.Collections.Generic.List<int[]> segmentIndices = null;
                                    // GetLineCoordinates may return several polylines, for example
                                    // separate runs split by data breaks. Each one is converted to
                                    // the renderer's point type, and a null result stays null
                                    // here.
                                    System.Collections.Generic.List<ElvaRo.RenderingDefinitions.PointFloat[]> polylines = series.GetLineCoordinates(minX, maxX, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, pass, passStart, extraPoints, 0d, false, out segmentIndices, true)?.ConvertAll(p => p.ToRenderingType());
                                    // No polylines draw no line; the points, event markers, mask
                                    // release and the VisibleXMin update below still run.
                                    if (polylines == null)
                                    {
                                        polylines = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.PointFloat[]>();
                                    }
                                    for (int polylineIndex = 0; polylineIndex < polylines.Count; polylineIndex++)
                                    {
                                        ElvaRo.RenderingDefinitions.PointFloat[] points = polylines[polylineIndex];
                                        // Polylines with fewer than two points cannot form a
                                        // segment and are skipped, so none of the steps below run
                                        // for them.
                                        if (points != null && points.Length >= 2)
                                        {
                                            // The series' own line width is saved because the
                                            // scaling below writes into m_lineStyle directly and
                                            // must be undone after drawing.
                                            float originalWidth = (float)series.m_lineStyle.m_dWidth;
                                            RenderPrimitive lineGeometry;
                                            // When GDI line compression is off and a GDI render is
                                            // triggered, the width is shrunk for dense data so
                                            // many points do not merge into a solid band.
                                            if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null && !m_renderOptions.m_renderOptionsViewXY.m_bGDILineSeriesCompression && m_bTriggerGDIRender && points.Length != 0)
                                            {
                                                // The smaller of the print X and Y extents is
                                                // divided by half the point count. For example,
                                                // extents 800 and 400 with 1000 points give 400 /
                                                // 500 = 0.8, so a width of 2 becomes 0.8 while a
                                                // width of 0.5 stays. With 100000 points the result,
                                                // 0.008, is raised to the 0.05 floor.
                                                float availableWidth = series.m_fPrintXMax - series.m_fPrintXMin;
                                                if (series.m_fPrintYMax - series.m_fPrintYMin < availableWidth)
                                                {
                                                    availableWidth = series.m_fPrintYMax - series.m_fPrintYMin;
                                                }
                                                series.m_lineStyle.m_dWidth = (availableWidth / (points.Length / 2d));
                                                if (originalWidth < series.m_lineStyle.m_dWidth)
                                                {
                                                    series.m_lineStyle.m_dWidth = originalWidth;
                                                }
                                                if (series.m_lineStyle.m_dWidth < 0.05)
                                                {
                                                    series.m_lineStyle.m_dWidth = 0.05;
                                                }
                                            }
                                            // The clip and mask are set again for each polyline
                                            // because the error-bar step may have cleared the clip
                                            // paths.
                                            if (clipBeforeMask)
                                            {
                                                m_rdGDI.SetClipRect(seriesClip);
                                            }
                                            if (maskGeometry != null)
                                            {
                                                m_rdGDI.ResetClipPaths();
                                                m_rdGDI.AddClipRegion(clipGeometry);
                                                m_rdGDI.AddExcludedRegion(maskGeometry);
                                                m_rdGDI.ApplyClipPaths();
                                            }
                                            if (!clipBeforeMask)
                                            {
                                                m_rdGDI.SetClipRect(seriesClip);
                                            }
                                            lineGeometry = m_rdGDI.CreateLine(points, lineClosed, series.m_lineStyle, true);
                                            if (lineGeometry != null)
                                            {
                                                // The original width is written back only after a
                                                // line primitive was created and drawn. The
                                                // primitive is disposed right after it is drawn.
                                                m_rdGDI.DrawPrimitive(lineGeometry, true);
                                                series.m_lineStyle.m_dWidth = originalWidth;
                                                lineGeometry.Dispose();
                                            }
                                            // When keepState is false, the saved incremental state
                                            // is restored after each drawn polyline. If no
                                            // polyline has at least two points, the reset values
                                            // from above remain.
                                            if (!keepState)
                                            {
                                                series.m_dLinePreviousUpdateLastPointX = savedStartX;
                                                series.m_iLinePreviousUpdateLastSampleIndex = savedStartIndex;
                                                if (freeformSeries != null)
                                                {
                                                    freeformSeries.m_iLineLastNonPointCountLimitedUpdateIndex0 = savedFreeformIndex;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The clip rectangle is restored between the line step and the
                                // point step.
                                m_rdGDI.RestoreClipRect();
                                if (series.m_bPointsVisible && series.m_iPointCount > 0)
                                {
                                    // Point-marker state gets the same save, reset to minX and -1,
                                    // fetch and restore cycle as the line state. Here the restore
                                    // is unconditional.
                                    double savedPointsX = series.m_dPointsPreviousUpdateLastPointX;
                                    int savedPointsIndex = series.m_iPointsPreviousUpdateLastSampleIndex;
                                    series.m_dPointsPreviousUpdateLastPointX = minX;
                                    series.m_iPointsPreviousUpdateLastSampleIndex = -1;
                                    // For freeform series the main point start index is set to 0
                                    // so points are fetched from the beginning. This value is not
                                    // restored afterwards.
                                    if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
                                    {
                                        ((object)series as ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries).m_iPointStartIndexMain = 0;
                                    }
                                    int[] pointIndices = null;
                                    // Point coordinates are fetched with pass 0, start minX and
                                    // option 1, and the series' scroll-mode shift error is passed
                                    // along. pointIndices receives the source index of each
                                    // coordinate.
                                    ElvaRo.RenderingDefinitions.PointFloat[] pointCoords = series.GetPointCoordinates(minX, maxX, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, minX, 1, series.m_fScrollModeShiftError, out pointIndices).ToRenderingType();
                                    if (clipBeforeMask)
                                    {
                                        m_rdGDI.SetClipRect(seriesClip);
                                    }
                                    if (maskGeometry != null)
                                    {
                                        m_rdGDI.ResetClipPaths();
                                        m_rdGDI.AddClipRegion(clipGeometry);
                                        m_rdGDI.AddExcludedRegion(maskGeometry);
                                        m_rdGDI.ApplyClipPaths();
                                    }
                                    if (!clipBeforeMask)
                                    {
                                        m_rdGDI.SetClipRect(seriesClip);
                                    }
                                    // Series that implement IPerPointColoredSeries supply their
                                    // own coloring target; all others use the enum default.
                                    PointColoringTarget coloringTarget = series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IPerPointColoredSeries ? ((object)series as ElvaRo.WPF.ChartingMVVM.SeriesXY.IPerPointColoredSeries).PointColoringTaget : default(PointColoringTarget);
                                    // The point style is converted to marker symbol data, and the
                                    // indices let per-point colouring look up each point's source
                                    // sample.
                                    m_rdGDI.DrawPrimitive(m_rdGDI.CreatePoints(pointCoords, ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(series.m_pointStyle), coloringTarget, pointIndices), true);
                                    series.m_iPointsPreviousUpdateLastSampleIndex = savedPointsIndex;
                                    series.m_dPointsPreviousUpdateLastPointX = savedPointsX;
                                }
                                // The mask is disposed only after the error bars, line and points
                                // have all used it.
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(maskGeometry);
                                // Event markers are drawn with pass 0 and set their own clip
                                // rectangles internally.
                                RenderSeriesEventMarkers(minX, maxX, series, 0);
                                // The clip paths and clip rectangle are reset so the next series
                                // starts without this series' mask or clip.
                                m_rdGDI.ResetClipPaths();
                                m_rdGDI.RestoreClipRect();
                                // VisibleXMin is updated only for series that reached the drawing
                                // steps.
                                series.m_stat.VisibleXMin = minX;
                            }
                        }
                    }
                }
            }
            // The shared inclusive clip rectangle is released once, after every series has used
            // it.
            global::ElvaRo.RenderingEngine.DrawData.Dispose(clipGeometry);
        }
        /// <summary>
        /// Draws a list of block series for the X range minX..maxX. Every series is refreshed
        /// first, then their data is built into one batch. Depending on renderPerSeries, each
        /// visible series is then drawn on its own with its clip, or its clip and mask are stored
        /// and the batch is drawn once at the end.
        /// </summary>
        private void RenderBlockSeries(System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase> blockSeries, ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double minX, double maxX, int pass, int passOption)
        {
            bool renderPerSeries = false;
            // anapt decides whether anything is drawn and sets renderPerSeries. When it returns
            // false, no series is refreshed and no renderer state is changed.
            if (!m_viewXY.anapt<ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase>(minX, maxX, m_rdGDI, pass, passOption, blockSeries, out renderPerSeries))
            {
                return;
            }
            _ = axisX.m_enumScrollMode;
            ElvaRo.RenderingDefinitions.RectangleRD graphRect;
            // As in the point-line path, pass 0 bounds the series by mudcp and other passes by
            // mudcq.
            if (pass == 0)
            {
                graphRect = axisX.mudcp;
            }
            else
            {
                graphRect = axisX.mudcq;
            }
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // Multisampling is turned on only when the renderer does not use DirectX, and it is
            // turned off again at the end.
            m_rdGDI.SetMultisampling(!m_rdGDI.UsesDirectX());
            // The plot width in pixels is the client width minus both margins. For example, 1000 -
            // 60 - 20 = 920.
            int graphWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
            bool reversed = axisX.m_bReversed;
            int seriesCount = blockSeries.Count;
            // The shared per-series property block is reused across renders and reallocated only
            // when it is missing or its AllStartIndex first dimension differs from the series
            // count.
            if (m_multiSeriesCommonProperties == null || m_multiSeriesCommonProperties.AllStartIndex.GetLength(0) != seriesCount)
            {
                m_multiSeriesCommonProperties = new global::ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties(seriesCount);
            }
            // The per-series arrays are indexed by list position and filled by
            // RefreshRenderingData through ref parameters, then passed to BuildSampledSeries.
            ElvaRo.RenderingDefinitions.ColorRD[] colors = new ElvaRo.RenderingDefinitions.ColorRD[seriesCount];
            float[][] floatRows = new float[seriesCount][];
            double[][,] valueGrids = new double[seriesCount][,];
            float[][][] floatRowSets = new float[seriesCount][][];
            float[][][,] floatGridSets = new float[seriesCount][][,];
            double[][][,] valueGridSets = new double[seriesCount][][,];
            AxisValueBuffer segmentInfo = new AxisValueBuffer(seriesCount);
            bool clipBeforeMask;
            global::ElvaRo.RenderingEngine.DrawData batch;
            for (int index = 0; index < seriesCount; index++)
            {
                // Each series is forced to refresh all its drawing data from its blocks before the
                // batch is built.
                blockSeries[index].m_bRefreshAllDDFromBlocks = true;
                blockSeries[index].RefreshRenderingData(minX, maxX, pass, passOption, ref colors, ref floatRows, ref valueGrids, ref floatRowSets, ref floatGridSets, ref valueGridSets, graphWidth, reversed, m_multiSeriesCommonProperties, true, index);
                float segmentTop, segmentHeight;
                blockSeries[index].m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                // segmentInfo holds, per series: the limit mode, the axis segment top in m_coordsX
                // and its height in m_coordsY, both axes, and the X range in m_valuesX and
                // m_valuesY.
                m_multiSeriesCommonProperties.Color[index] = blockSeries[index].m_color;
                segmentInfo.m_limitYToSegment[index] = blockSeries[index].m_eLimitYToSegment;
                segmentInfo.m_coordsY[index] = segmentHeight;
                segmentInfo.m_coordsX[index] = segmentTop;
                segmentInfo.m_axesX[index] = blockSeries[index].m_axisX;
                segmentInfo.m_axesY[index] = blockSeries[index].m_axisY;
                segmentInfo.m_valuesX[index] = minX;
                segmentInfo.m_valuesY[index] = maxX;
            }
            clipBeforeMask = !(m_dcGDI.Item == ElvaRo.Common.InternalEnums.Destination.FileSVG);
            batch = null;
            // The batch is built from every series in the list, including those the visibility
            // check below then skips.
            m_rdGDI.BuildSampledSeries(ref batch, valueGrids, floatRowSets, valueGridSets, m_multiSeriesCommonProperties, segmentInfo);
            for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase series = blockSeries[seriesIndex];
                // Visibility and axis indices are checked only after the refresh, so hidden series
                // still get their data refreshed.
                if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                {
                    // A series is drawn if it has at least one point to render or if inhwj reports
                    // true for the X range.
                    if (series.m_iPointCountToRender >= 1 || series.inhwj(minX, maxX))
                    {
                        ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = series.m_axisY;
                        if (axisY != null && series.m_axisX != null)
                        {
                            global::tasqq scaleBreakSegment = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.mudcr];
                            ElvaRo.RenderingDefinitions.RectangleRD segmentArea = scaleBreakSegment.DrawRectangle;
                            int segmentCount = axisX.m_drawingSettings.ListVisibleRangePage0.Count;
                            if (0 <= axisX.mudcr && axisX.mudcr < segmentCount)
                            {
                                segmentArea.Intersect(graphRect);
                            }
                            ElvaRo.RenderingDefinitions.RectangleRD seriesClip = graphRect;
                            // Clipping, Y limits and drawing only run for series with more than
                            // one point to render. A series with exactly one point gets nothing
                            // drawn here.
                            if (1 < series.m_iPointCountToRender)
                            {
                                float top, height;
                                axisY.GetGraphSegmentTopAndHeight(out top, out height);
                                RenderPrimitive maskGeometry;
                                // In Clip mode with a Stacked or Segmented layout, the clip is cut
                                // to the axis segment's vertical band. It takes the full inner
                                // graph width, or the scale-break segment's X extent when the
                                // border is rendered behind series.
                                if (series.m_eLimitYToSegment == LimitYToSegment.Clip)
                                {
                                    if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                    {
                                        ElvaRo.RenderingDefinitions.RectangleRD segmentRect;
                                        segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD();
                                        if (!m_viewXY.Border.m_RenderBehindSeries)
                                        {
                                            segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, top, m_viewXY.m_drawRoundGraphRectInside.Width, height);
                                        }
                                        else
                                        {
                                            segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(scaleBreakSegment.DrawRectangle.X, top, scaleBreakSegment.DrawRectangle.Width, height);
                                        }
                                        segmentRect.Intersect(graphRect);
                                        seriesClip = segmentRect;
                                    }
                                }
                                // On pass 0 with a valid scale-break index, the clip is further
                                // cut to the current scale-break segment's rectangle.
                                if (pass == 0 && 0 <= axisX.mudcr && axisX.mudcr < segmentCount)
                                {
                                    ElvaRo.RenderingDefinitions.RectangleRD clippedArea = scaleBreakSegment.DrawRectangle;
                                    clippedArea.Intersect(seriesClip);
                                    seriesClip = clippedArea;
                                }
                                // A clip of zero or negative width leaves this series out of both
                                // the per-series drawing and the batched clip data.
                                if (!(seriesClip.Width <= 0f))
                                {
                                    // The & operator evaluates both flags. Only the per-series
                                    // mode touches the renderer's clip rectangle here, since batch
                                    // mode stores clips instead.
                                    if (renderPerSeries & clipBeforeMask)
                                    {
                                        m_rdGDI.SetClipRect(seriesClip);
                                    }
                                    maskGeometry = null;
                                    object maskObject;
                                    if (series.m_aClipAreas != null)
                                    {
                                        maskGeometry = CreateClipAreaGeometry(series, minX, maxX, top, height);
                                        // In per-series mode the mask is pushed at once, and the
                                        // mask object is then passed to global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull by reference.
                                        if (renderPerSeries)
                                        {
                                            // In per-series mode the stencil is cleared to
                                            // m_colorStencilClear, filled with the chart stencil,
                                            // and the mask is excluded before the series is drawn.
                                            m_rdGDI.ResetClipPaths(m_colorStencilClear);
                                            m_rdGDI.SetClipRegion(m_ddFillChartStencilGDI);
                                            m_rdGDI.AddExcludedRegion(maskGeometry);
                                            m_rdGDI.ApplyClipPaths();
                                            maskObject = maskGeometry;
                                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref maskObject);
                                        }
                                    }
                                    if (renderPerSeries && !clipBeforeMask)
                                    {
                                        m_rdGDI.SetClipRect(seriesClip);
                                    }
                                    // Unless the series clamps to its segment, the Y limits are
                                    // the full double range, so no clamping happens.
                                    // ClampToSegment uses the Y axis minimum and maximum.
                                    double minY = double.MinValue;
                                    double maxY = double.MaxValue;
                                    if (series.m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
                                    {
                                        minY = series.m_axisY.m_dMinimum;
                                        maxY = series.m_axisY.m_dMaximum;
                                    }
                                    m_multiSeriesCommonProperties.YAxisMinMax[seriesIndex, 0] = minY;
                                    m_multiSeriesCommonProperties.YAxisMinMax[seriesIndex, 1] = maxY;
                                    float lineWidth = (float)series.m_dLineWidth;
                                    // Highlighted series are drawn 2 px wider; for example, a
                                    // width of 1.5 becomes 3.5.
                                    if (series.IsHighlighted())
                                    {
                                        lineWidth += 2f;
                                    }
                                    m_multiSeriesCommonProperties.LineWidth[seriesIndex] = lineWidth;
                                    if (renderPerSeries)
                                    {
                                        // In per-series mode the batched data is drawn for this
                                        // series index alone, using the clip and mask state set
                                        // above.
                                        m_rdGDI.DrawClippedSeries(batch, m_multiSeriesCommonProperties, clipBeforeMask, seriesIndex);
                                    }
                                    else
                                    {
                                        // In batch mode the clip rectangle and mask are stored per
                                        // series index, for the single DrawClippedSeries call
                                        // after the loop.
                                        m_multiSeriesCommonProperties.ClipRects[seriesIndex] = seriesClip;
                                        m_multiSeriesCommonProperties.ClipAreas[seriesIndex] = maskGeometry;
                                        m_multiSeriesCommonProperties.Fill = m_ddFillChartStencil;
                                        m_multiSeriesCommonProperties.StencilClearColor = m_colorStencilClear;
                                    }
                                    // The clip rectangle is restored only for series that have
                                    // clip areas.
                                    if (series.m_aClipAreas != null)
                                    {
                                        m_rdGDI.RestoreClipRect();
                                    }
                                    if (renderPerSeries)
                                    {
                                        RenderSeriesEventMarkers(minX, maxX, series, pass);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (!renderPerSeries)
            {
                // Batch mode draws every series at once; index -1 is passed here instead of a
                // series index.
                m_rdGDI.DrawClippedSeries(batch, m_multiSeriesCommonProperties, clipBeforeMask, -1);
            }
            // Final state: the clip returns to the pass's graph rectangle, multisampling is off,
            // and culling is counter-clockwise.
            m_rdGDI.SetClipRect(graphRect);
            m_rdGDI.SetMultisampling(false);
            m_rdGDI.SetCulling(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.CounterClockwise);
        }
        /// <summary>
        /// Builds up to two line primitives for the visible error data of a series: all X error
        /// bars first, then all Y error bars. An empty list comes back for any other series type,
        /// when the series is not of the ErrorPoints type, or when neither error direction is
        /// enabled.
        /// </summary>
        private System.Collections.Generic.List<RenderPrimitive> CreateErrorBarGeometries(ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase series, double minX, double maxX, int pass, double passStart, int passOption)
        {
            System.Collections.Generic.List<RenderPrimitive> result = new System.Collections.Generic.List<RenderPrimitive>();
            if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries || series is ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries pointLineSeries = (object)series as ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries;
                ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries freeformSeries = (object)series as ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries;
                ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ErrorBarSettings errorBarSettings = null;
                System.Collections.Generic.List<RenderPrimitive> xErrorGeometries = new System.Collections.Generic.List<RenderPrimitive>();
                System.Collections.Generic.List<RenderPrimitive> yErrorGeometries = new System.Collections.Generic.List<RenderPrimitive>();
                bool isErrorPoints = false;
                if (pointLineSeries != null)
                {
                    errorBarSettings = pointLineSeries.m_errorBarSettings;
                    isErrorPoints = pointLineSeries.m_pointsType == PointsType.ErrorPoints;
                }
                else if (freeformSeries != null)
                {
                    errorBarSettings = freeformSeries.m_errorBarSettings;
                    isErrorPoints = freeformSeries.m_pointsType == PointsType.ErrorPoints;
                }
                // Both conditions are evaluated with &, and bars are built only for series whose
                // points type is ErrorPoints.
                if (errorBarSettings != null & isErrorPoints)
                {
                    if (errorBarSettings.m_bShowXError || errorBarSettings.m_bShowYError)
                    {
                        // endLength is an int, so the halving below uses integer division.
                        int endLength = errorBarSettings.m_iEndLength;
                        SeriesErrorPoint[] errorPoints = null;
                        int pointCount;
                        if (pointLineSeries != null)
                        {
                            // The show-from fields are saved, reset to index 0, -1 and minX so
                            // GetErrorDrawData covers the whole range, then restored right after
                            // the call.
                            int savedStartOffset = pointLineSeries.m_iShowFromPointIndex_XMinIndex;
                            int savedStartIndex = pointLineSeries.m_iShowFromPointIndex;
                            double savedStartX = pointLineSeries.m_dDrawFromMinValue;
                            pointLineSeries.m_iShowFromPointIndex_XMinIndex = 0;
                            pointLineSeries.m_iShowFromPointIndex = -1;
                            pointLineSeries.m_dDrawFromMinValue = minX;
                            errorPoints = pointLineSeries.GetErrorDrawData(minX, maxX, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, pass, passStart, passOption);
                            pointLineSeries.m_iShowFromPointIndex_XMinIndex = savedStartOffset;
                            pointLineSeries.m_iShowFromPointIndex = savedStartIndex;
                            pointLineSeries.m_dDrawFromMinValue = savedStartX;
                        }
                        else
                        {
                            // For freeform series only the error start index needs resetting to 0
                            // before the call and restoring after it.
                            int savedFreeformIndex = freeformSeries.m_iErrorStartIndexMain;
                            freeformSeries.m_iErrorStartIndexMain = 0;
                            errorPoints = freeformSeries.CalculateErrorPointCoords(minX, maxX, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, pass, passStart, passOption);
                            freeformSeries.m_iErrorStartIndexMain = savedFreeformIndex;
                        }
                        pointCount = 0;
                        if (errorPoints != null)
                        {
                            pointCount = errorPoints.Length;
                        }
                        if (errorBarSettings.m_bShowXError && pointCount > 0)
                        {
                            // Each error point uses six points as three pairs: the main bar, then
                            // the cap at the minus end, then the cap at the plus end.
                            ElvaRo.RenderingDefinitions.PointFloat[] xErrorPoints = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * 6];
                            float halfThickness = errorBarSettings.m_iXThickness / 2f;
                            LineStyle xErrorLineStyle;
                            for (int index = 0; index < pointCount; index++)
                            {
                                float pointX = (float)errorPoints[index].X;
                                float pointY = (float)errorPoints[index].Y;
                                // The main bar is inset by half the thickness at both ends so it
                                // does not overshoot the caps. For example, X 100 with minus 10,
                                // plus 20 and thickness 4 gives a bar from 92 to 118 and caps at
                                // 90 and 120.
                                xErrorPoints[index * 6].X = (float)(pointX - errorPoints[index].ErrorXMinus + halfThickness);
                                xErrorPoints[index * 6].Y = pointY;
                                xErrorPoints[index * 6 + 1].X = (float)(pointX + errorPoints[index].ErrorXPlus - halfThickness);
                                xErrorPoints[index * 6 + 1].Y = pointY;
                                xErrorPoints[index * 6 + 2].X = (float)(pointX - errorPoints[index].ErrorXMinus);
                                // The caps span endLength around the point's Y. With endLength 6
                                // they run from Y-3 to Y+3. With endLength 5, integer division
                                // gives Y-2 to Y+3.
                                xErrorPoints[index * 6 + 2].Y = pointY - endLength / 2;
                                xErrorPoints[index * 6 + 3].X = (float)(pointX - errorPoints[index].ErrorXMinus);
                                xErrorPoints[index * 6 + 3].Y = xErrorPoints[index * 6 + 2].Y + endLength;
                                xErrorPoints[index * 6 + 4].X = (float)(pointX + errorPoints[index].ErrorXPlus);
                                xErrorPoints[index * 6 + 4].Y = xErrorPoints[index * 6 + 2].Y;
                                xErrorPoints[index * 6 + 5].X = (float)(pointX + errorPoints[index].ErrorXPlus);
                                xErrorPoints[index * 6 + 5].Y = xErrorPoints[index * 6 + 3].Y;
                            }
                            // The X bars get a style of their own, with width equal to the X
                            // thickness and colour equal to the X error colour. Highlighting can
                            // tint that colour.
                            xErrorLineStyle = new LineStyle(null);
                            xErrorLineStyle.m_dWidth = errorBarSettings.m_iXThickness;
                            xErrorLineStyle.m_color = errorBarSettings.m_colorX;
                            if (series.IsHighlighted())
                            {
                                // Blink highlighting tints with m_colorBlinkGradient and increments m_iActiveEffectCount for
                                // each bar set drawn. Other highlight modes tint with the
                                // DefaultColors.amysl colour. Both use factor 50.
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    m_iActiveEffectCount++;
                                    xErrorLineStyle.m_color = xErrorLineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50d);
                                }
                                else
                                {
                                    xErrorLineStyle.m_color = xErrorLineStyle.m_color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50d);
                                }
                            }
                            // The style is disposed after CreateLine has used it to build the
                            // primitive.
                            xErrorGeometries.Add(m_rdGDI.CreateLine(xErrorPoints, true, xErrorLineStyle, true));
                            xErrorLineStyle.Dispose();
                        }
                        if (errorBarSettings.m_bShowYError && errorPoints != null && 0 < pointCount)
                        {
                            ElvaRo.RenderingDefinitions.PointFloat[] yErrorPoints = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * 6];
                            float halfThicknessY = errorBarSettings.m_iYThickness / 2f;
                            // On a reversed Y axis the inset is negated because the plus and minus
                            // ends change sides on screen.
                            if (series.m_axisY.m_bReversed)
                            {
                                halfThicknessY = -halfThicknessY;
                            }
                            LineStyle yErrorLineStyle;
                            for (int index = 0; index < pointCount; index++)
                            {
                                float pointX = (float)errorPoints[index].X;
                                float pointY = (float)errorPoints[index].Y;
                                // For Y 200 with plus 15, minus 10 and thickness 4 on a normal
                                // axis, the bar runs from 213 to 192 and the caps sit at 215 and
                                // 190, each endLength wide around X.
                                yErrorPoints[index * 6].X = pointX;
                                yErrorPoints[index * 6].Y = (float)(pointY + errorPoints[index].ErrorYPlus - halfThicknessY);
                                yErrorPoints[index * 6 + 1].X = pointX;
                                yErrorPoints[index * 6 + 1].Y = (float)(pointY - errorPoints[index].ErrorYMinus + halfThicknessY);
                                yErrorPoints[index * 6 + 2].X = pointX - endLength / 2;
                                yErrorPoints[index * 6 + 2].Y = (float)(pointY + errorPoints[index].ErrorYPlus);
                                yErrorPoints[index * 6 + 3].X = yErrorPoints[index * 6 + 2].X + endLength;
                                yErrorPoints[index * 6 + 3].Y = (float)(pointY + errorPoints[index].ErrorYPlus);
                                yErrorPoints[index * 6 + 4].X = yErrorPoints[index * 6 + 2].X;
                                yErrorPoints[index * 6 + 4].Y = (float)(pointY - errorPoints[index].ErrorYMinus);
                                yErrorPoints[index * 6 + 5].X = yErrorPoints[index * 6 + 3].X;
                                yErrorPoints[index * 6 + 5].Y = (float)(pointY - errorPoints[index].ErrorYMinus);
                            }
                            yErrorLineStyle = new LineStyle((IChartNode)null);
                            yErrorLineStyle.m_dWidth = errorBarSettings.m_iYThickness;
                            yErrorLineStyle.m_color = errorBarSettings.m_colorY;
                            if (series.IsHighlighted())
                            {
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    m_iActiveEffectCount++;
                                    yErrorLineStyle.m_color = yErrorLineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50d);
                                }
                                else
                                {
                                    yErrorLineStyle.m_color = yErrorLineStyle.m_color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50d);
                                }
                            }
                            yErrorGeometries.Add(m_rdGDI.CreateLine(yErrorPoints, true, yErrorLineStyle, true));
                            yErrorLineStyle.Dispose();
                        }
                    }
                }
                // X error primitives always come before Y error primitives in the result.
                result.AddRange(xErrorGeometries);
                result.AddRange(yErrorGeometries);
            }
            return result;
        }

		/// <summary>
		/// Draws the event markers of one series. Markers drawn inside the graph clip and markers
		/// drawn without a clip are collected into two text batches, and each batch is drawn once
		/// at the end. Information messages are raised for resolver or tracking problems.
		/// </summary>
		private void RenderSeriesEventMarkers(double minX, double maxX, ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series, int pass)
        {
            // The owner and axis checks repeat those done by the callers, so this method can be
            // called on its own and still throws for an unresolved axis.
            if (!series.muant(m_viewXY))
            {
                series.SetSubNodeOwners(m_viewXY);
            }
            if (!m_viewXY.CheckAndUpdateSeriesXAxis(series))
            {
                throw new ChartException((object)this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(74805), false);
            }
            if (!m_viewXY.CheckAndUpdateSeriesYAxis(series))
            {
                throw new ChartException((object)this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(74873), false);
            }
            // Without both axes there is no coordinate mapping, so the method returns before
            // collecting any markers.
            if ((object)series.m_axisY == null || (object)series.m_axisX == null)
            {
                return;
            }
            float segmentTop, segmentHeight;
            series.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            bool invalidResolverData = false;
            bool notTrackable = false;
            System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> unclippedMarkers = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> clippedMarkers = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker> markers = new System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>();
            LightningChart.CoordinateSolveHandler resolver = null;
            bool seriesOption = false;
            ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase pointLineSeries;
            System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker> markerList;
            // The series type selects the marker list and a Y-at-X resolver. High-low and
            // progressive single-line series get resolvers; other point-line types keep a null
            // resolver. Only point-line and block series pass their points-added flag.
            if ((object)series is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase)
            {
                pointLineSeries = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase;
                if ((object)pointLineSeries.m_listSeriesEventMarkers != null)
                {
                    markerList = pointLineSeries.m_listSeriesEventMarkers;
                    markers = markerList ?? global::tasph<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>.amsyy;
                }
                if ((object)series is ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase)
                {
                    resolver = new LightningChart.CoordinateSolveHandler(((series as ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase)).mtzsb);
                }
                else if ((object)series is ElvaRo.WPF.ChartingMVVM.SeriesXY.ProgressiveSingleLineSeriesBase)
                {
                    resolver = new LightningChart.CoordinateSolveHandler(((series as ElvaRo.WPF.ChartingMVVM.SeriesXY.ProgressiveSingleLineSeriesBase)).SolveYCoordAtXCoord);
                }
                seriesOption = pointLineSeries.m_bPointsAddedSinceCursorResolverFullUpdate;
            }
            else if ((object)series is ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase blockSeries = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase;
                if (blockSeries.m_listSeriesEventMarkers != null)
                {
                    markerList = blockSeries.m_listSeriesEventMarkers;
                    markers = markerList ?? global::tasph<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>.amsyy;
                }
                resolver = new LightningChart.CoordinateSolveHandler(blockSeries.inhwc);
                seriesOption = blockSeries.m_bPointsAddedSinceCursorResolverFullUpdate;
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries stockSeries = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries;
                if (stockSeries.m_listSeriesEventMarkers != null)
                {
                    markerList = stockSeries.m_listSeriesEventMarkers;
                    markers = markerList ?? global::tasph<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>.amsyy;
                }
                resolver = new LightningChart.CoordinateSolveHandler(stockSeries.SolveYCoordAtXCoord);
            }
            // With no markers nothing is drawn and neither information message is raised.
            if (markers.Count > 0)
            {
                // The clip current on entry is captured as the graph clip used for clipped
                // markers.
                ElvaRo.RenderingDefinitions.RectangleRD graphClip = m_rdGDI.GetClipRect();
                int graphWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
                float left = m_iMarginLeft;
                float right = m_iClientSizeW - m_iMarginRight;
                ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = null;
                double axisMin = 0d;
                double axisMax = 0d;
                double axisFactor = 0d;
                // axisX is null just above and series.m_axisX was checked non-null, so the X-axis
                // measurement parameters are always prepared here.
                if (series.m_axisX != axisX)
                {
                    PrepareXAxisMeasurementParameters(series, minX, maxX, pass, ref graphWidth, ref left, ref right, out axisX, ref axisMin, ref axisMax, out axisFactor);
                }
                foreach (ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker marker in markers)
                {
                    bool drawSecond = false;
                    if (marker != null)
                    {
                        // Each marker is re-parented to this series before its position is
                        // computed.
                        marker.SetSubNodeOwners(series);
                    }
                    float markerX, markerY, markerY2;
                    // aneln returns whether the marker is drawn and outputs its X and one or two Y
                    // positions. The two ref flags accumulate across all markers.
                    if (marker.aneln(resolver, m_viewXY, series, axisX, minX, maxX, pass, 1, graphWidth, left, right, segmentTop, segmentHeight, axisFactor, axisMin, axisMax, seriesOption, ref invalidResolverData, ref notTrackable, out drawSecond, out markerX, out markerY, out markerY2))
                    {
                        // Markers not clipped to the graph are queued with an empty clip rectangle
                        // so they can draw over margins.
                        if (!marker.m_bClipInsideGraph)
                        {
                            m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            this.drawSingleEventMarker<SeriesMarkerPointShapeStyle>(markerX, markerY, marker, pass, ref unclippedMarkers, false);
                            // When a second position is reported, the marker is drawn again at
                            // markerY2 with the same X.
                            if (drawSecond)
                            {
                                this.drawSingleEventMarker<SeriesMarkerPointShapeStyle>(markerX, markerY2, marker, pass, ref unclippedMarkers, false);
                            }
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(graphClip);
                            this.drawSingleEventMarker<SeriesMarkerPointShapeStyle>(markerX, markerY, marker, pass, ref clippedMarkers, false);
                            if (drawSecond)
                            {
                                this.drawSingleEventMarker<SeriesMarkerPointShapeStyle>(markerX, markerY2, marker, pass, ref clippedMarkers, false);
                            }
                        }
                    }
                }
                // Each text batch is drawn under the clip it was collected with: the unclipped
                // batch first, then the clipped one.
                if (0 < unclippedMarkers.Count)
                {
                    m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                    m_rdGDI.DrawTexts(unclippedMarkers);
                }
                if (clippedMarkers.Count > 0)
                {
                    m_rdGDI.SetClipRect(graphClip);
                    m_rdGDI.DrawTexts(clippedMarkers);
                }
                // Each problem raises a single message per call, however many markers flagged it.
                if (invalidResolverData)
                {
                    HandleChartMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, global::tastd.anfys(75181), "", false, null);
                }
                if (notTrackable)
                {
                    HandleChartMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, global::tastd.anfys(74418), "", false, null);
                }
            }
        }
        #endregion // private
    }
}
#endregion // public
