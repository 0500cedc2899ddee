/*
 * Draws XY-view content through the GDI rendering engine m_rdGDI: series event markers, high-low
 * and area series with optional stencil-limited fills, and bar series chosen by orientation.
 * DrawHighLowSeriesGDI walks the high-low series of one x-axis and turns each series' points into
 * GDI draw data, one column container at a time. It then picks a clip rectangle from the sweep
 * page, the stacked y-segment and any scale break. It draws the areas (directly or through the
 * stencil), then the lines and points, and finally calls DrawSeriesEventMarkersGDI for the series.
 * Every step changes the shared clip rectangle and stencil of m_rdGDI, so each draw sets its own
 * clip first, and the high-low pass ends by disabling the stencil and resetting the clip to the
 * full client area.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
// ReSharper disable PossibleLossOfFraction

namespace ElvaRo.WPF.BindableCharting
{
    partial class LightningChart
    {
        #region SeriesEventMarker


        /// <summary>
        /// Draws markers when the direct rendering mode is <see cref="DirectRenderTargetType.Gdi"/>.
        /// </summary>
        /// <param name="xAxisMin"></param>
        /// <param name="xAxisMax"></param>
        /// <param name="ls"></param>
        /// <param name="sweepPageIndex"></param>
        private void DrawSeriesEventMarkersGDI(double xAxisMin, double xAxisMax, SeriesBaseXY ls, int sweepPageIndex)
        {
            // Owner links are restored first, because the axis checks and lookups below read the
            // series' owner and axes.
            if (!ls.OwnerAndChartValidAndAxesNotNull(m_viewXY))
            {
                ls.SetSubNodeOwners(m_viewXY);
            }

            // When the axis check returns false, drawing stops with a ChartException for the whole
            // call instead of skipping this series.
            if (!m_viewXY.CheckAndUpdateSeriesXAxis(ls))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                    "Invalid x-axis or index for series when trying to draw series event marker.", false);
            }

            if (!m_viewXY.CheckAndUpdateSeriesYAxis(ls))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                    "Invalid y-axis or index for series when trying to draw series event marker.", false);
            }

            // Even after both checks pass, a null axis ends the method quietly and no marker is
            // drawn.
            if (ls.m_axisY == null || ls.m_axisX == null)
            {
                return;
            }

            // Bounds of the segment
            float fSegmentTop, fSegmentHeight;
            // The y-axis segment top and height are handed to every marker's location calculation.
            ls.m_axisY.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);

            // CalculateLocation sets these two flags by ref as it handles the markers. Each one is
            // reported once, after the loop, as an information message rather than once per
            // marker.
            bool bInvalidTrackingMarkerSkip = false;
            bool reportedTrackingSeries = false;
            // DrawEventMarkerGDI appends marker label items to one of these lists instead of
            // drawing text at once; the first is for unclipped markers, the second for markers
            // clipped to the graph area.
            var listInsideGraphMarkers = new List<BatchTextDrawItem>();
            var listInsideGraphAreaMarkers = new List<BatchTextDrawItem>();

            // Starts empty, so a series that is none of the three types below gives Count 0 and
            // draws nothing.
            IList<SeriesEventMarker> listEventMarkers = new List<SeriesEventMarker>();
             
            // Stays null for a PointLineSeriesBase that is neither high-low nor progressive
            // single-line, and CalculateLocation then receives null.
            SolveYCoordAtXCoordDelegate solveYcoordAtXcoordDelegate = null;
            bool bAddedPointsToSeriesStartingWithTheSeriesEventMarker = false;

            // Each of the three series families keeps its own marker list and y-solver; only
            // PointLineSeriesBase and BlockSeriesBase supply the points-added flag, so it stays
            // false for StockSeries.
            if (ls is PointLineSeriesBase)
            {
                var ls1 = ls as PointLineSeriesBase;

                if (ls1.m_listSeriesEventMarkers != null)
                {
                    listEventMarkers = ls1.m_listSeriesEventMarkers ?? EmptyList<SeriesEventMarker>.Value;
                }

                if (ls is HighLowSeriesBase)
                {
                    var hls = ls as HighLowSeriesBase;
                    solveYcoordAtXcoordDelegate = new SolveYCoordAtXCoordDelegate(hls.SolveYCoordAtXCoord);
                }
                else if (ls is ProgressiveSingleLineSeriesBase)
                {
                    solveYcoordAtXcoordDelegate =
                        new SolveYCoordAtXCoordDelegate((ls as ProgressiveSingleLineSeriesBase).SolveYCoordAtXCoord);
                }

                bAddedPointsToSeriesStartingWithTheSeriesEventMarker = ls1.m_bPointsAddedSinceCursorResolverFullUpdate;
            }
            else if (ls is BlockSeriesBase)
            {
                var ls1 = ls as BlockSeriesBase;
                if (ls1.m_listSeriesEventMarkers != null)
                {
                    listEventMarkers = ls1.m_listSeriesEventMarkers ?? EmptyList<SeriesEventMarker>.Value;
                }
                solveYcoordAtXcoordDelegate = new SolveYCoordAtXCoordDelegate(ls1.SolveYCoordAtXCoord);
                bAddedPointsToSeriesStartingWithTheSeriesEventMarker = ls1.m_bPointsAddedSinceCursorResolverFullUpdate;
            }
            else if (ls is StockSeries)
            {
                var ls1 = ls as StockSeries;
                if (ls1.m_listSeriesEventMarkers != null)
                {
                    listEventMarkers = ls1.m_listSeriesEventMarkers ?? EmptyList<SeriesEventMarker>.Value;
                }
                solveYcoordAtXcoordDelegate = new SolveYCoordAtXCoordDelegate(ls1.SolveYCoordAtXCoord);
            }

            if (listEventMarkers.Count > 0)
            {
                // The inner rounded graph rectangle is the clip used for markers whose
                // m_bClipInsideGraph is set.
                RectangleRD rectClipGraphArea = m_viewXY.m_drawRoundGraphRectInside;
                // Default width and edges come from the client width minus the margins, and
                // GetSeriesXAxisProperties may replace them by ref. Example: client 800 with
                // margins 50 and 30 gives drawWidth 720, graphLeft 50 and graphRight 770.
                int drawWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
                float graphLeft = m_iMarginLeft;
                float graphRight = m_iClientSizeW - m_iMarginRight;

                AxisX axisX = null;
                double iScreenRangeMin = 0, iScreenRangeMax = 0;
                double screenRange = 0;

                // axisX is null here and ls.m_axisX was checked non-null above, so this call runs
                // every time and fills axisX and the screen range values.
                if (ls.m_axisX != axisX)
                {
                    GetSeriesXAxisProperties(ls, xAxisMin, xAxisMax, sweepPageIndex, ref drawWidth, ref graphLeft,
                        ref graphRight, out axisX, ref iScreenRangeMin, ref iScreenRangeMax, out screenRange);
                }

                foreach (var marker in listEventMarkers)
                {
                    // Reset for each marker; CalculateLocation sets it when a second y coordinate,
                    // resultY2, is to be drawn at the same x.
                    bool bMultipleReturnValue = false;
                    // Null entries in the marker list are skipped.
                    if (marker == null)
                    {
                        continue;
                    }
                    // Each marker gets this series as its owner before its location is calculated.
                    marker.SetSubNodeOwners(ls);

                    float resultX, resultY, resultY2;
                    // Only markers for which CalculateLocation returns true are drawn; the rest
                    // are skipped with no message of their own.
                    if (marker.CalculateLocation(solveYcoordAtXcoordDelegate, m_viewXY, ls, axisX, xAxisMin, xAxisMax, sweepPageIndex, 1, drawWidth, (float) graphLeft, graphRight, fSegmentTop, fSegmentHeight, screenRange, iScreenRangeMin, iScreenRangeMax, bAddedPointsToSeriesStartingWithTheSeriesEventMarker, ref bInvalidTrackingMarkerSkip, ref reportedTrackingSeries, out bMultipleReturnValue, out resultX, out resultY, out resultY2))
                    {
                        // The clip is chosen per marker from its own flag. The label items go to
                        // the list that matches that clip, so the later batch draw can reuse the
                        // same clip.
                        if (marker.m_bClipInsideGraph == false)
                        {
                            m_rdGDI.SetClipRect(RectangleRD.Empty);
                            this.DrawEventMarkerGDI<SeriesMarkerPointShapeStyle>(resultX, resultY, marker, sweepPageIndex, ref listInsideGraphMarkers, false);
                            if (bMultipleReturnValue)
                            {
                                this.DrawEventMarkerGDI<SeriesMarkerPointShapeStyle>(resultX, resultY2, marker, sweepPageIndex, ref listInsideGraphMarkers, false);
                            }
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(rectClipGraphArea);
                            this.DrawEventMarkerGDI<SeriesMarkerPointShapeStyle>(resultX, resultY, marker, sweepPageIndex, ref listInsideGraphAreaMarkers, false);
                            if (bMultipleReturnValue)
                            {
                                this.DrawEventMarkerGDI<SeriesMarkerPointShapeStyle>(resultX, resultY2, marker, sweepPageIndex, ref listInsideGraphAreaMarkers, false);
                            }
                        }
                    }
                }

                // The labels are drawn after every marker symbol, so they lie on top. Each batch
                // sets its clip again, because the last marker may have left the other clip in
                // place.
                if (0 < listInsideGraphMarkers.Count)
                {
                    m_rdGDI.SetClipRect(RectangleRD.Empty);
                    m_rdGDI.DrawRotatedStringBatch(listInsideGraphMarkers);
                }

                if (listInsideGraphAreaMarkers.Count > 0)
                {
                    m_rdGDI.SetClipRect(rectClipGraphArea);
                    m_rdGDI.DrawRotatedStringBatch(listInsideGraphAreaMarkers);
                }

                // These messages are raised at most once per call, whatever the number of markers
                // that set the flags.
                if (bInvalidTrackingMarkerSkip)
                {
                    HandleChartMessage(MessageSeverity.Information,
                        MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this,
                        "One or more series event markers are set as TrackSeries.\nThe tracking solver data is has became invalid with "+
                        "current X-axis scroll mode.\nDefine event markers with AtYValue and convert them as TrackSeries\nWhen entering data review mode.", "", false, null);
                }
                if (reportedTrackingSeries)
                {
                    HandleChartMessage(MessageSeverity.Information,
                        MessageType.SeriesIsNotTrackable, this,
                        "Marker event's owner series is not trackable.", "", false, null);
                }
            }
        }



        #endregion

        #region HighLowSeries

        /// <summary>
        /// Draws all visible series which collection of axisX and axisY are given.
        /// </summary>
        /// <param name="axisX">In the collection of [0]-th page</param>
        /// <param name="xAxisMin"></param>
        /// <param name="xAxisMax"></param>
        /// <param name="sweepPageIndex"></param>
        /// <param name="firstValueToDraw"></param>
        /// <param name="pageCount"></param>
        /// <param name="renderingAtPersistentLayer">if rendering to image with persistent surface, some items do not have to get drawn because they have already been rendered.</param>
        private void DrawHighLowSeriesGDI(AxisX axisX, double xAxisMin, double xAxisMax, int sweepPageIndex,
           double firstValueToDraw, int pageCount, bool renderingAtPersistentLayer)
        {
            // Do not draw if target rendering engine is WPF.
            if (m_rdGDI == null)
            {
                // A null m_rdGDI means no GDI engine; nothing is drawn and the clip and stencil
                // are left unchanged.
                return;
            }

            // Only the high-low series bound to the given x-axis are drawn; an empty list returns
            // before any clip or stencil change.
            IList<HighLowSeriesBase> listSeries = m_viewXY.GetHighLowSeriesOfAxisX(axisX);

            if (listSeries.Count <= 0)
                return;

            RectangleRD rectClipRegionInside;
            // Sweep page 0 uses the page-0 clip rectangle of the x-axis; any other index uses the
            // page-1 clip.
            if (sweepPageIndex == 0)
            {
                rectClipRegionInside = axisX.m_rectClipSweepPage0;
            }
            else
            {
                rectClipRegionInside = axisX.m_rectClipSweepPage1;
            }

            // Process the series one by one
            YAxesLayout layout = YAxesLayout.Layered;
            // The layout is Layered when the view has no axis layout object.
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            foreach (var ls in listSeries)
            {
                if (ls != null)
                {
                    ls.SetSubNodeOwners(m_viewXY);
                }

                // Hidden series are still drawn when rendering to the persistent layer.
                if (!ls.m_bVisible && !renderingAtPersistentLayer)
                {

                    continue;
                }
                // Series with no y-axis, or with their cancel-rendering flag set, are skipped
                // without error.
                if (ls.m_axisY == null || ls.m_bCancelRendering)
                {
                    continue;
                }
                if (!ls.OwnerAndChartValidAndAxesNotNull(m_viewXY))
                {
                    ls.SetSubNodeOwners(m_viewXY);
                }
                if (!m_viewXY.CheckAndUpdateSeriesXAxis(ls))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                        "Invalid x-axis or index for highlow series in when drawing GDI.", false);
                }
                if (!m_viewXY.CheckAndUpdateSeriesYAxis(ls))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                        "Invalid y-axis or index for highlow series in when drawing GDI.", false);
                }

                // yIndex only decides whether the series is skipped. In Layered layout it is
                // forced to 0, so whether the y-axis is in the view's axis list matters only in
                // the other layouts.
                int yIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(ls.m_axisY) : -1;
                if (layout == YAxesLayout.Layered)
                {
                    yIndex = 0;
                }
                if (yIndex < 0)
                {
                    continue;
                }

                bool antialias = ls.m_bAntialias;
                bool lineAntiAliasingHigh = (ls.m_lineStyle.m_enumAntiAliasing == LineAntialias.None) ? false : true;
                bool lineAntiAliasingLow = (ls.m_lineStyleLow == null || ls.m_lineStyleLow.m_enumAntiAliasing == LineAntialias.None) ? false : true;

                bool bYReversed = ls.m_axisX.m_bReversed;

                // Draw data is gathered over all column containers, then drawn in a fixed order:
                // high area, low area, low line, high line, low points, high points.
                List<DrawDataGdi> listAreaDrawDataHigh = new List<DrawDataGdi>();
                List<DrawDataGdi> listAreaDrawDataLow = new List<DrawDataGdi>();
                List<DrawDataGdi> listLineDrawDataHigh = new List<DrawDataGdi>();
                List<DrawDataGdi> listLineDrawDataLow = new List<DrawDataGdi>();
                List<DrawDataGdi> listPointDrawDataHigh = new List<DrawDataGdi>();
                List<DrawDataGdi> listPointDrawDataLow = new List<DrawDataGdi>();


                // Draw Area series, Points and Lines
                var listDrawColumnContainers = ls.PointsToColumns(xAxisMin, xAxisMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, firstValueToDraw, 1);
                for (int j = 0; j < listDrawColumnContainers.Count; j++)
                {
                    var columns = listDrawColumnContainers[j].Columns;

                    if (columns != null)
                    {
                        // Rendering data to float coordinates
                        List<DrawDataGdi> drawDataArrayAreaStencil;
                        // Each container gives the high area draw data as its return value and the
                        // low (reverse) area draw data through out; stencil draw data is asked for
                        // when stencil fill is on or a limit has been exceeded.
                        List<DrawDataGdi> ddAreaTostencil = m_rdGDI.MakeHighLowAreaStencilDrawData(columns,
                          ls.m_fDeceedCoordinate, ls.m_fExceedCoordinate, bYReversed,
                          ls.m_bUseStencilFill || ls.m_bLimitExceeded, ls.m_fill.m_color,
                          ls.m_fillReverse.m_color, out drawDataArrayAreaStencil);
                        listAreaDrawDataHigh.AddRange(ddAreaTostencil);
                        listAreaDrawDataLow.AddRange(drawDataArrayAreaStencil);

                        if (ls.m_bLineVisible || ls.m_bLineVisibleLow) // Draw Line
                        {
                            // The high line's visibility is passed as bConnectLowLineWithHighLine
                            // and the low line's as bConnectHighLineWithLowLine. The result holds
                            // the low line at index 0 and the high line at index 1, and null
                            // entries are skipped.
                            bool bConnectLowLineWithHighLine = ls.m_bLineVisible;
                            bool bConnectHighLineWithLowLine = ls.m_bLineVisibleLow;
                            var arrLine = m_rdGDI.MakeLineDrawData(columns, bConnectHighLineWithLowLine, bConnectLowLineWithHighLine, ls.m_lineStyleLow, ls.m_lineStyle);
                            if (arrLine[0] != null)
                            {
                                listLineDrawDataLow.Add(arrLine[0]);
                            }
                            if (arrLine[1] != null)
                            {                                
                                listLineDrawDataHigh.Add(arrLine[1]);
                            }
                        }
                    }
                    // Point markers are built for every container, even one with null Columns. The
                    // high coordinates come from the return value, the low ones from the out list,
                    // and the thresholds drive per-point coloring.
                    if (ls.m_bPointsVisibleHigh || ls.m_bPointsVisibleLow)
                    {
                        if (ls.m_pointStyleHigh != null || ls.m_pointStyleLow != null)
                        {
                            PointFloat[] listPoints;
                            int[] listThresholds;
                            PointFloat[] listPoints2 = ls.PointsToCoords(xAxisMin, xAxisMax, m_iClientSizeW,
                                m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, firstValueToDraw, 1, out listPoints, 0, out listThresholds);
                            if (listPoints2 != null)
                            {
                                // Low points are suppressed for AreaSeries even when they are set
                                // visible.
                                PointShapeStyle ps1 = (ls.m_bPointsVisibleLow) ? ls is AreaSeries ? null : ls.m_pointStyleLow : null;
                                PointShapeStyle ps2 = (ls.m_bPointsVisibleHigh) ? ls.m_pointStyleHigh : null;
                                // The per-point coloring target comes from the
                                // IPerPointColoredSeries cast, and the same target is used for
                                // both the low and the high markers.
                                PointColoringTarget pt1 = ls != null ? ((IPerPointColoredSeries)ls).PointColoringTaget : PointColoringTarget.Off;
                                if (ps1 != null)
                                    listPointDrawDataLow.Add(
                                        m_rdGDI.MakeShapeListDrawData(listPoints.ToRenderingType(),
                                            ps1.ToMarkerSymbolData(), pt1, listThresholds));

                                if (ps2 != null)
                                    listPointDrawDataHigh.Add(
                                       m_rdGDI.MakeShapeListDrawData(listPoints2.ToRenderingType(),
                                            ps2.ToMarkerSymbolData(), pt1, listThresholds));
                            }
                        }
                    }
                }

                // Draw to graph with clipping
                float fYAxisTop, fYAxisHeight;
                // The y-axis segment bounds are used for the stacked clip below and for the
                // clip-area draw data.
                ls.m_axisY.GetGraphSegmentTopAndHeight(out fYAxisTop, out fYAxisHeight);

                RectangleRD rectCurrentClipRegion = rectClipRegionInside;

                // When drawing series to y segment, limit it to y-segment height
                if (ls.m_bLimitYToStackSegment)
                {
                    if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                    {
                        var rectX = new RectangleRD(rectClipRegionInside.Left, fYAxisTop,
                         rectClipRegionInside.Width, fYAxisHeight);
                        rectX.Intersect(rectClipRegionInside);
                        rectCurrentClipRegion = rectX;
                    }
                }

                // Limit the clip region to the visible range of overlapping scale breaks
                if (sweepPageIndex == 0)
                {
                    if (axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex))
                    {
                        // An out-of-range visible range index keeps the clip chosen so far.
                        if (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
                        {
                            var visibleRange = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
                            var visibleRangeRect = visibleRange.DrawRectangle;

                            // Continuous series widen the range by the scale break gap so they run
                            // across the break; on a reversed axis the extension moves left.
                            // Example: X 100, width 200, gap 10 gives width 210, and X 90 when
                            // reversed.
                            if (ls.m_bContinuousOverScaleBreak && 0 <= visibleRange.ScaleBreakIndex)
                            {
                                float fExtPix = (float)axisX.m_listScaleBreaks[visibleRange.ScaleBreakIndex].m_dGap;
                                visibleRangeRect.Width += fExtPix;
                                if (axisX.m_bReversed)
                                {
                                    visibleRangeRect.X -= fExtPix;
                                }
                            }
                            visibleRangeRect.Intersect(rectClipRegionInside);
                            rectCurrentClipRegion = visibleRangeRect;
                        }
                    }
                }


                // Draw clip areas needs to be inverted before storing draw data in area clipping.
                DrawDataGdi ddClipAreaGDI = null;
                // Clip-area draw data is built once and reused by both area stencils and by the
                // inverted stencil before the lines.
                if (ls.m_aClipAreas != null)
                {
                    ddClipAreaGDI = MakeClipAreasDrawDataGDI(ls, xAxisMin, xAxisMax, fYAxisTop, fYAxisHeight);
                }

                // Stencil mode is used when limits are exceeded or stencil fill is requested.
                bool bUseStencilFillMode = ls.m_bLimitExceeded || ls.m_bUseStencilFill;

                // True for every destination except FileSVG. It decides whether the clip is set
                // before the stencil and whether the limited regions are drawn as rectangles or as
                // filled paths.
                bool bIsFileOutputDevice = !(m_dcGDI.m_destination == Destination.FileSVG);



                // Draw AreaSeries
                if (0 < listAreaDrawDataHigh.Count)
                {
                    // Without stencil, the area draw data is drawn directly with its own colors
                    // under the current clip.
                    if (!bUseStencilFillMode)
                    {
                        m_rdGDI.SetClipRect(rectCurrentClipRegion);
                        // Draw by using only the drawdataarray
                        m_rdGDI.DrawWithDrawData(listAreaDrawDataHigh);
                    }
                    else
                    {
                        // Set DC:s clip region to the graph area, only when output is not file 
                        if (bIsFileOutputDevice)
                        {
                            m_rdGDI.SetClipRect(rectCurrentClipRegion);
                        }

                        // Draw using stencil buffer if limit needed
                        m_rdGDI.ClearStencil();
                        AddDrawDataToStencilGDI(listAreaDrawDataHigh);

                        if (ddClipAreaGDI != null)
                        {
                            m_rdGDI.ExcludeDrawDataFromStencil(ddClipAreaGDI);
                        }

                        m_rdGDI.ApplyStencil();
                        if (bIsFileOutputDevice)
                        {
                            // Draw stencil limited regions as rects
                            DrawHighLowSeriesRegionsGDI(ls, false);
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(rectCurrentClipRegion);
                            // Draw as path with the series fill color
                            foreach (var ddrHigh in listAreaDrawDataHigh)
                            {
                                // For SVG output the brush of each item is replaced with a new
                                // solid brush in the series fill color before the paths are drawn.
                                ddrHigh.m_brush = new SolidBrush(ls.m_fill.m_color.ToWinFormsColor());
                            }

                            m_rdGDI.DrawWithDrawData(listAreaDrawDataHigh);
                        }
                    }
                }

                // The stencil is disabled between the high and low areas so the low area builds
                // its own stencil from scratch.
                if (bUseStencilFillMode)
                {
                    m_rdGDI.DisableStencil();
                }

                // Draw reverse area series
                if (0 < listAreaDrawDataLow.Count)
                {
                    if (!bUseStencilFillMode)
                    {
                        m_rdGDI.SetClipRect(rectCurrentClipRegion);

                        // Draw by using only the drawdata array
                        m_rdGDI.DrawWithDrawData(listAreaDrawDataLow);
                    }
                    else
                    {
                        // Set DC:s clip region to the graph area, only when output is not file 
                        if (bIsFileOutputDevice)
                        {
                            m_rdGDI.SetClipRect(rectCurrentClipRegion);
                        }

                        // Draw using stencil buffer if limit needed
                        m_rdGDI.ClearStencil();
                        // Same stencil sequence as for the high area, but with the low area shapes
                        // and the reverse fill.
                        AddDrawDataToStencilGDI(listAreaDrawDataLow);

                        if (ddClipAreaGDI != null)
                        {
                            m_rdGDI.ExcludeDrawDataFromStencil(ddClipAreaGDI);
                        }

                        m_rdGDI.ApplyStencil();
                        if (bIsFileOutputDevice)
                        {
                            // Draw stencil limited regions as rects
                            DrawHighLowSeriesRegionsGDI(ls, true);
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(rectCurrentClipRegion);
                            // Draw as path with the series reverse fill color
                            foreach (var ddrLow in listAreaDrawDataLow)
                            {
                                ddrLow.m_brush = new SolidBrush(ls.m_fillReverse.m_color.ToWinFormsColor());
                            }

                            m_rdGDI.DrawWithDrawData(listAreaDrawDataLow);
                        }
                    }
                }

                // Disabled again so the lines are not limited by the area stencil.
                if (bUseStencilFillMode)
                {
                    m_rdGDI.DisableStencil();
                }

                // Draw lines using previously defined clip rect, outside stencil
                if (bIsFileOutputDevice)
                {
                    m_rdGDI.SetClipRect(rectCurrentClipRegion);
                }

                // Draw the clip region as inverted white recangle
                if (ddClipAreaGDI != null)
                {
                    var drawDataRect = m_rdGDI.MakeRectangle(
                        new RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH),
                        0, ColorRD.White, ColorRD.White, 0);

                    m_rdGDI.ClearStencil();
                    m_rdGDI.AddDrawDataToStencil(drawDataRect);
                    m_rdGDI.ExcludeDrawDataFromStencil(ddClipAreaGDI);
                    m_rdGDI.ApplyStencil();
                }

                if (!bIsFileOutputDevice)
                {
                    m_rdGDI.SetClipRect(rectCurrentClipRegion);
                }

                // The low line is drawn before the high line, and the points after both, so the
                // high series ends on top.
                if (0 < listLineDrawDataLow.Count)
                {
                    m_rdGDI.DrawWithDrawData(listLineDrawDataLow);
                }

                if (0 < listLineDrawDataHigh.Count)
                {
                    m_rdGDI.DrawWithDrawData(listLineDrawDataHigh);
                }

                // Draw the point markers
                if (ls.m_bPointsVisibleLow || ls.m_bPointsVisibleHigh)
                {
                    if (0 < listPointDrawDataLow.Count)
                    {
                        m_rdGDI.DrawWithDrawData(listPointDrawDataLow);
                    }
                    if (0 < listPointDrawDataHigh.Count)
                    {
                        m_rdGDI.DrawWithDrawData(listPointDrawDataHigh);
                    }
                }

                // Event markers are drawn for each series with sweep page 0, whatever
                // sweepPageIndex was passed in.
                DrawSeriesEventMarkersGDI(xAxisMin, xAxisMax, ls, 0);

            }

            // Disable stencil after drawing
            m_rdGDI.DisableStencil();
            // After all series, the stencil is off and the clip covers the whole client area, so
            // later drawing is not limited by this pass.
            m_rdGDI.SetClipRect(new RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH));
        }

        /// <summary>
        /// Draws exceed and deceed areas
        /// </summary>
        /// <param name="hls"></param>
        /// <param name="reversedData"></param>
        private void DrawHighLowSeriesRegionsGDI(HighLowSeriesBase hls, bool reversedData)
        {
            // Pixel y coordinates of the deceed and exceed limits, as stored on the series.
            float fcoDeceed = hls.m_fDeceedCoordinate;
            float fcoExceed = hls.m_fExceedCoordinate;

            // The graph rectangle edges are truncated to whole pixels for the rectangles below.
            int drawLeft = (int)m_viewXY.m_drawRoundGraphRect.Left;
            int drawTop = (int)m_viewXY.m_drawRoundGraphRect.Top;
            int drawRight = (int)m_viewXY.m_drawRoundGraphRect.Right;
            int drawBottom = (int)m_viewXY.m_drawRoundGraphRect.Bottom;

            ColorRD colorHighLight = hls.m_colorSimpleHighlight;

            // A blinking highlight increments m_iActiveEffectCount and uses the chart-level blink
            // color; any other highlight uses the series' simple highlight color.
            bool bNeedsHighLight = hls.IsHighlighted();
            if (bNeedsHighLight)
            {
                if (hls.m_mouseHighlight == Highlight.Blink)
                {
                    m_iActiveEffectCount++;
                    colorHighLight = m_colorFillBlinkOnHighLowSeries;
                }
                else
                {
                    colorHighLight = hls.m_colorSimpleHighlight;
                }
            }

            // Draw limited areas
            float regionTop = (fcoDeceed < fcoExceed) ? fcoDeceed : fcoExceed;
            float regionHeight = Math.Abs(fcoDeceed - fcoExceed);

            // With limits, the band is filled, a highlight overlay is added, and the exceed and
            // deceed bands are drawn in their own colors; without limits, the whole graph
            // rectangle gets the fill.
            if (hls.m_bUseLimits)
            {
                var srcRectFill =
                    new RectangleRD(drawLeft, (int)regionTop, (drawRight - drawLeft), (int)regionHeight);
                // The reverse fill is used when exactly one of the y-axis reversed flag and
                // reversedData is true. For example, a reversed axis drawing low data has both
                // true and uses the normal fill.
                if (hls.m_axisY.m_bReversed ^ reversedData)
                {
                    DrawRectFillGDI(srcRectFill, hls.m_fillReverse, false);
                }
                else
                {
                    DrawRectFillGDI(srcRectFill, hls.m_fill, false);
                }

                if (bNeedsHighLight)
                {
                    // A temporary solid Fill in the highlight color is drawn over the whole graph
                    // rectangle and disposed right after.
                    var fill = new Fill(null);
                    fill.m_color = colorHighLight;
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    DrawRectFillGDI(m_viewXY.m_drawRoundGraphRect, fill, false);
                    fill.Dispose();
                }

                // On a reversed y-axis the exceed band runs from fcoExceed to the bottom and the
                // deceed band from the top to fcoDeceed; otherwise they swap. The half-pixel terms
                // make the bands overlap the limit line. Example: top 20 and exceed 100 give
                // height 80.5.
                if (hls.m_axisY.m_bReversed)
                {
                    m_rdGDI.DrawRect(new RectangleRD(drawLeft, fcoExceed - .5f, (drawRight - drawLeft), 1 + drawBottom - fcoExceed), hls.m_colorExceed);
                    m_rdGDI.DrawRect(new RectangleRD(drawLeft, drawTop, (drawRight - drawLeft), fcoDeceed - drawTop + .5f), hls.m_colorDeceed);
                }
                else
                {
                    m_rdGDI.DrawRect(new RectangleRD(drawLeft, drawTop, (drawRight - drawLeft), fcoExceed - drawTop + .5f), hls.m_colorExceed);
                    m_rdGDI.DrawRect(new RectangleRD(drawLeft, fcoDeceed - .5f, (drawRight - drawLeft), 1 + drawBottom - fcoDeceed), hls.m_colorDeceed);
                }
            }
            else
            {

                RectangleRD srcRectFill =
                    new RectangleRD(drawLeft, drawTop, (drawRight - drawLeft), (drawBottom - drawTop));

                if (hls.m_axisY.m_bReversed ^ reversedData)
                {
                    DrawRectFillGDI(srcRectFill, hls.m_fillReverse, false);
                }
                else
                {
                    DrawRectFillGDI(srcRectFill, hls.m_fill, false);
                }

            }

        }


        /// <summary>
        /// These overloads forward a rectangle, a list or a single draw data item to the engine's
        /// stencil.
        /// </summary>
        private void AddDrawDataToStencilGDI(RectangleRD ClipRect)
        {
            m_rdGDI.AddDrawDataToStencil(ClipRect);
        }

        private void AddDrawDataToStencilGDI(List<DrawDataGdi> listAreaDrawData)
        {
            m_rdGDI.AddDrawDataToStencil(listAreaDrawData);
        }

        private void AddDrawDataToStencilGDI(DrawDataGdi drawData)
        {
            m_rdGDI.AddDrawDataToStencil(drawData);
        }
        #endregion

        #region BarView

        /// <summary>
        /// Nothing is drawn when the view has no bar series. The orientation picks the horizontal
        /// or vertical routine, and any other orientation value draws nothing.
        /// </summary>
        private void DrawBarSeriesGDI(AxisX axisX, RectangleRD clipRect, AxisRange axisRange = null)
        {
            if (m_viewXY.m_listBarSeries == null || m_viewXY.m_listBarSeries.Count < 1)
                return;

            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
            {
                DrawBarSeriesHorizontalGDI(axisX, clipRect, axisRange);
            }
            else if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
            {
                DrawBarSeriesVerticalGDI(axisX, clipRect, axisRange);
            }
        }

        #endregion
    }
}
