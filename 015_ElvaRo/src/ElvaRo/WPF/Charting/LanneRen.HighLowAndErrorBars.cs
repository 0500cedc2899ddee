/*
 * Builds GDI draw data and issues draw calls for three parts of XY rendering: error bars of
 * point-line series, series event markers, and the fills, lines and points of high-low series.
 * DrawHighLowSeries walks the high-low series of one X axis. It gathers per-segment primitives,
 * sets a clip rectangle and, when limits or clip areas exist, a stencil. It then draws fills, then
 * lines, then points, and finally calls DrawSeriesEventMarkers for each series. With limits, the
 * fill shapes go into the stencil through DrawMaskShape, and FillHighLowArea paints rectangles
 * through that stencil, except for SVG output, which draws the shapes with solid brushes. All of
 * this shares the clip and stencil state of m_rdGDI and the rbixa counter, which blink
 * highlighting increments.
 */
using ElvaRo.Common.InternalExtensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Primitives;


namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        // The blink colour of high-low series fills, declared beside rbiwk/rbiwn/rbiwl; FillHighLowArea reads it for
        // Highlight.Blink.
        internal ElvaRo.RenderingDefinitions.ColorRD rbiwj;
        private List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> CreateErrorBarPrimitives(PointLineSeriesBase series, double minX, double maxX, int passIndex, double resolution, int stride)
        {
            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> primitives = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
            // Only these two series types can produce error bars; any other PointLineSeriesBase
            // gets an empty list back.
            if (series is PointLineSeries || series is FreeformPointLineSeries)
            {
                PointLineSeries pointLineSeries = series as PointLineSeries;
                FreeformPointLineSeries freeformPointLineSeries = series as FreeformPointLineSeries;
                ElvaRo.WPF.Charting.Views.ViewXY.ErrorBarSettings errorBarSettings = null;
                List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> xErrorPrimitives = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> yErrorPrimitives = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                bool hasErrorPoints = false;
                if (pointLineSeries != null)
                {
                    errorBarSettings = pointLineSeries.m_errorBarSettings;
                    hasErrorPoints = (pointLineSeries.m_pointsType == PointsType.ErrorPoints);
                }
                else if (freeformPointLineSeries != null)
                {
                    errorBarSettings = freeformPointLineSeries.m_errorBarSettings;
                    hasErrorPoints = (freeformPointLineSeries.m_pointsType == PointsType.ErrorPoints);
                }
                // Nothing is built unless settings exist, the points are of type ErrorPoints and
                // at least one of the X or Y bars is switched on; the two intermediate lists then
                // stay empty.
                if (errorBarSettings != null && hasErrorPoints && (errorBarSettings.m_bShowXError || errorBarSettings.m_bShowYError))
                {
                    int iEndLength = errorBarSettings.m_iEndLength;
                    SeriesErrorPoint[] errorPoints = null;
                    if (pointLineSeries != null)
                    {
                        // The three range fields are saved, overwritten with 0, -1 and minX for
                        // the call, and restored right after it, so the series keeps its own
                        // values once the error data has been fetched.
                        int savedFirstIndex = pointLineSeries.rbnsy;
                        int savedLastIndex = pointLineSeries.rbnta;
                        double savedFirstX = pointLineSeries.rbnsz;
                        pointLineSeries.rbnsy = 0;
                        pointLineSeries.rbnta = -1;
                        pointLineSeries.rbnsz = minX;
                        errorPoints = pointLineSeries.GetErrorDrawData(minX, maxX, this.rbixd, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, passIndex, resolution, stride);
                        pointLineSeries.rbnsy = savedFirstIndex;
                        pointLineSeries.rbnta = savedLastIndex;
                        pointLineSeries.rbnsz = savedFirstX;
                    }
                    else
                    {
                        // Same save, overwrite and restore pattern as above, for the single field
                        // that the freeform series uses.
                        int savedIndex = freeformPointLineSeries.rbnhz;
                        freeformPointLineSeries.rbnhz = 0;
                        errorPoints = freeformPointLineSeries.CalculateErrorPointCoords(minX, maxX, this.rbixd, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, passIndex, resolution, stride);
                        freeformPointLineSeries.rbnhz = savedIndex;
                    }
                    // A null result leaves count at 0, which skips both the X and the Y bar
                    // blocks, so the method returns an empty list.
                    int count = 0;
                    if (errorPoints != null)
                    {
                        count = errorPoints.Length;
                    }
                    if (errorBarSettings.m_bShowXError && count > 0)
                    {
                        // Each error point takes six points. Points 0–1 are the horizontal bar,
                        // 2–3 the vertical end cap at the minus end, and 4–5 the end cap at the
                        // plus end.
                        PointFloat[] xLines = new PointFloat[count * 6];
                        float halfThicknessX = errorBarSettings.m_iXThickness / 2f;
                        for (int i = 0; i < count; i++)
                        {
                            float pointX = (float)errorPoints[i].X;
                            float pointY = (float)errorPoints[i].Y;
                            // The bar ends are pulled in by half the line thickness so that the
                            // thick bar stops at the caps. Example: X=100, ErrorXMinus=10,
                            // ErrorXPlus=20, thickness 4 gives a bar from 92 to 118 and caps at 90
                            // and 120.
                            xLines[i * 6].X = (float)((double)pointX - errorPoints[i].ErrorXMinus + (double)halfThicknessX);
                            xLines[i * 6].Y = pointY;
                            xLines[i * 6 + 1].X = (float)((double)pointX + errorPoints[i].ErrorXPlus - (double)halfThicknessX);
                            xLines[i * 6 + 1].Y = pointY;
                            xLines[i * 6 + 2].X = (float)((double)pointX - errorPoints[i].ErrorXMinus);
                            // iEndLength / 2 is integer division. With iEndLength 5, the cap runs
                            // from Y−2 to Y+3 (Y−2 plus 5), so an odd length places the extra
                            // pixel below.
                            xLines[i * 6 + 2].Y = pointY - iEndLength / 2;
                            xLines[i * 6 + 3].X = (float)((double)pointX - errorPoints[i].ErrorXMinus);
                            xLines[i * 6 + 3].Y = xLines[i * 6 + 2].Y + iEndLength;
                            xLines[i * 6 + 4].X = (float)((double)pointX + errorPoints[i].ErrorXPlus);
                            xLines[i * 6 + 4].Y = xLines[i * 6 + 2].Y;
                            xLines[i * 6 + 5].X = (float)((double)pointX + errorPoints[i].ErrorXPlus);
                            xLines[i * 6 + 5].Y = xLines[i * 6 + 3].Y;
                        }
                        // The style is only needed to build the draw data and is disposed right
                        // after MakeLineDrawData.
                        LineStyle lineStyle = new LineStyle(null);
                        lineStyle.m_dWidth = errorBarSettings.m_iXThickness;
                        lineStyle.m_color = errorBarSettings.m_colorX;
                        // A highlighted series blends its bar colour 50% toward rbiwi when
                        // blinking, and counts the blink in rbixa. Otherwise it blends toward the
                        // default simple highlight colour.
                        if (series.IsHighlighted())
                        {
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                this.rbixa++;
                                lineStyle.m_color = lineStyle.m_color.CalculateGradient(this.rbiwi, 50.0);
                            }
                            else
                            {
                                lineStyle.m_color = lineStyle.m_color.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                            }
                        }
                        // All X bars of the series go into one line draw data object holding
                        // 6×count points.
                        xErrorPrimitives.Add(this.m_rdGDI.MakeLineDrawData(xLines.ToRenderingType(), true, lineStyle, true));
                        lineStyle.Dispose();
                    }
                    // Unlike the X block, this condition also checks errorPoints directly; count >
                    // 0 already implies it is non-null.
                    if (errorBarSettings.m_bShowYError && errorPoints != null && 0 < count)
                    {
                        PointFloat[] yLines = new PointFloat[count * 6];
                        float halfThicknessY = errorBarSettings.m_iYThickness / 2f;
                        // On a reversed Y axis the inset sign flips, so the bar ends move the
                        // other way on screen. Example: thickness 3 gives 1.5, which becomes −1.5.
                        if (series.m_axisY.m_bReversed)
                        {
                            halfThicknessY = -halfThicknessY;
                        }
                        for (int j = 0; j < count; j++)
                        {
                            float pointX = (float)errorPoints[j].X;
                            float pointY = (float)errorPoints[j].Y;
                            // Points 0–1 form the vertical bar, inset at both ends; points 2–3
                            // form the horizontal cap at the plus end and 4–5 the cap at the minus
                            // end.
                            yLines[j * 6].X = pointX;
                            yLines[j * 6].Y = (float)((double)pointY + errorPoints[j].ErrorYPlus - (double)halfThicknessY);
                            yLines[j * 6 + 1].X = pointX;
                            yLines[j * 6 + 1].Y = (float)((double)pointY - errorPoints[j].ErrorYMinus + (double)halfThicknessY);
                            // As with the X caps, iEndLength / 2 truncates, so a cap of length 5
                            // spans X−2 to X+3.
                            yLines[j * 6 + 2].X = pointX - iEndLength / 2;
                            yLines[j * 6 + 2].Y = (float)((double)pointY + errorPoints[j].ErrorYPlus);
                            yLines[j * 6 + 3].X = yLines[j * 6 + 2].X + iEndLength;
                            yLines[j * 6 + 3].Y = (float)((double)pointY + errorPoints[j].ErrorYPlus);
                            yLines[j * 6 + 4].X = yLines[j * 6 + 2].X;
                            yLines[j * 6 + 4].Y = (float)((double)pointY - errorPoints[j].ErrorYMinus);
                            yLines[j * 6 + 5].X = yLines[j * 6 + 3].X;
                            yLines[j * 6 + 5].Y = (float)((double)pointY - errorPoints[j].ErrorYMinus);
                        }
                        LineStyle lineStyle2 = new LineStyle(null);
                        lineStyle2.m_dWidth = errorBarSettings.m_iYThickness;
                        lineStyle2.m_color = errorBarSettings.m_colorY;
                        if (series.IsHighlighted())
                        {
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                this.rbixa++;
                                lineStyle2.m_color = lineStyle2.m_color.CalculateGradient(this.rbiwi, 50.0);
                            }
                            else
                            {
                                lineStyle2.m_color = lineStyle2.m_color.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                            }
                        }
                        yErrorPrimitives.Add(this.m_rdGDI.MakeLineDrawData(yLines.ToRenderingType(), true, lineStyle2, true));
                        lineStyle2.Dispose();
                    }
                }
                // X bars always come before Y bars in the result, so Y bars are drawn over X bars
                // when the list is drawn in order.
                primitives.AddRange(xErrorPrimitives);
                primitives.AddRange(yErrorPrimitives);
            }
            return primitives;
        }

        /// <summary>
        /// Prepares the series (parent and axes), picks its marker list and Y resolver by series
        /// type, computes each marker's screen location and batches text items into unclipped and
        /// clipped lists. The batches are drawn after the loop, and chart messages are raised for
        /// resolver problems.
        /// </summary>
        private void DrawSeriesEventMarkers(double minX, double maxX, SeriesBaseXY series, int passIndex)
        {
            // A series that cannot highlight in this view is reparented to it first, before the
            // axes are assigned.
            if (!series.CanHighlight(this.m_viewXY))
            {
                series.SetNewParent(this.m_viewXY);
            }
            if (!this.m_viewXY.AssignSeriesXAxis(series))
            {
                // A series whose X axis cannot be assigned stops rendering with a ChartException;
                // the same holds for the Y axis below.
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(78116), false);
            }
            if (!this.m_viewXY.AssignSeriesYAxis(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(78056), false);
            }
            // Even after assignment succeeded, a null axis makes the method return quietly without
            // drawing markers.
            if (series.m_axisY == null || series.m_axisX == null)
            {
                return;
            }
            float top;
            float height;
            series.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
            bool invalidResolverData = false;
            bool notTrackable = false;
            // The list starts empty, so a series of an unmatched type, or one with a null marker
            // list, reaches the Count check below and returns.
            IList<SeriesEventMarker> markers = new List<SeriesEventMarker>();
            LightningChart.SolveYCoordAtXCoordDelegate dataResolver = null;
            bool seriesFlag = false;
            if (series is PointLineSeriesBase)
            {
                PointLineSeriesBase pointLineSeriesBase = series as PointLineSeriesBase;
                if (pointLineSeriesBase.m_listSeriesEventMarkers != null)
                {
                    markers = pointLineSeriesBase.m_listSeriesEventMarkers;
                }
                // The resolver is HighLowSeriesBase.rbnev for high-low series,
                // SolveYCoordAtXCoord_Internal for progressive single-line series, and null for
                // any other point-line series. Stock series use rbnev further down and leave
                // seriesFlag false.
                if (series is HighLowSeriesBase)
                {
                    dataResolver = new LightningChart.SolveYCoordAtXCoordDelegate((series as HighLowSeriesBase).rbnev);
                }
                else if (series is ProgressiveSingleLineSeriesBase)
                {
                    dataResolver = new LightningChart.SolveYCoordAtXCoordDelegate((series as ProgressiveSingleLineSeriesBase).SolveYCoordAtXCoord_Internal);
                }
                seriesFlag = pointLineSeriesBase.rbnen;
            }
            else if (series is BlockSeriesBase)
            {
                BlockSeriesBase blockSeriesBase = series as BlockSeriesBase;
                if (blockSeriesBase.m_listSeriesEventMarkers != null)
                {
                    markers = blockSeriesBase.m_listSeriesEventMarkers;
                }
                dataResolver = new LightningChart.SolveYCoordAtXCoordDelegate(blockSeriesBase.SolveYCoordAtXCoord);
                seriesFlag = blockSeriesBase.rbnen;
            }
            else if (series is StockSeries)
            {
                StockSeries stockSeries = series as StockSeries;
                if (stockSeries.m_listSeriesEventMarkers != null)
                {
                    markers = stockSeries.m_listSeriesEventMarkers;
                }
                dataResolver = new LightningChart.SolveYCoordAtXCoordDelegate(stockSeries.rbnev);
            }
            if (markers.Count <= 0)
            {
                return;
            }
            RectangleRD clipRectangle = this.m_viewXY.rblup;
            // These starting values are passed by ref to GetSeriesAxisRange, which may replace
            // them.
            int clipTopOffset = this.GetGraphWidth();
            float left = (float)this.rbjex;
            float right = (float)(this.rbixd - this.rbjez);
            AxisX axisX = null;
            double graphicsYShowAreaMinGraphically = 0.0;
            double graphicsYShowAreaMaxGraphically = 0.0;
            double zGraphicsValue = 0.0;
            // axisX is null here and series.m_axisX is non-null after the earlier return, so this
            // branch runs on every call that reaches it, and axisX and zGraphicsValue are always
            // set by GetSeriesAxisRange.
            if (series.m_axisX != axisX)
            {
                GetSeriesAxisRange(series, minX, maxX, passIndex, ref clipTopOffset, ref left, ref right, out axisX, ref graphicsYShowAreaMinGraphically, ref graphicsYShowAreaMaxGraphically, out zGraphicsValue);
            }
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> unclippedMarkers = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> clippedMarkers = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            for (int j = 0; j < markers.Count; j++)
            {
                bool canReverse = false;
                SeriesEventMarker seriesEventMarker = markers[j];
                if (seriesEventMarker != null)
                {
                    seriesEventMarker.SetNewParent(series);
                }
                float markerX;
                float markerY;
                float centerY;
                // CalculateLocation returns false to skip a marker. It can set invalidResolverData
                // and notTrackable, which accumulate over all markers of the series, and
                // canReverse, which asks for a second copy at centerY.
                if (seriesEventMarker.CalculateLocation(dataResolver, this.m_viewXY, series, axisX, minX, maxX, passIndex, 1, clipTopOffset, left, right, top, height, zGraphicsValue, graphicsYShowAreaMinGraphically, graphicsYShowAreaMaxGraphically, seriesFlag, ref invalidResolverData, ref notTrackable, out canReverse, out markerX, out markerY, out centerY))
                {
                    // A marker that is not limited to the graph clears the clip and goes to the
                    // unclipped batch. Otherwise the clip is set to the view rectangle rblup and
                    // the marker goes to the clipped batch.
                    if (!seriesEventMarker.m_bClipInsideGraph)
                    {
                        this.m_rdGDI.SetClipRect(RectangleRD.Empty);
                        this.DrawEventMarkerGDI<SeriesMarkerPointShapeStyle>(markerX, markerY, seriesEventMarker, passIndex, ref unclippedMarkers, false);
                        if (canReverse)
                        {
                            this.DrawEventMarkerGDI<SeriesMarkerPointShapeStyle>(markerX, centerY, seriesEventMarker, passIndex, ref unclippedMarkers, false);
                        }
                    }
                    else
                    {
                        this.m_rdGDI.SetClipRect(clipRectangle);
                        this.DrawEventMarkerGDI<SeriesMarkerPointShapeStyle>(markerX, markerY, seriesEventMarker, passIndex, ref clippedMarkers, false);
                        if (canReverse)
                        {
                            this.DrawEventMarkerGDI<SeriesMarkerPointShapeStyle>(markerX, centerY, seriesEventMarker, passIndex, ref clippedMarkers, false);
                        }
                    }
                }
            }
            // Text items are drawn in two batches, unclipped first and clipped second, each after
            // setting its own clip, so the clip state left by the loop does not matter.
            if (0 < unclippedMarkers.Count)
            {
                this.m_rdGDI.SetClipRect(RectangleRD.Empty);
                this.m_rdGDI.DrawRotatedStringBatch(unclippedMarkers);
            }
            if (clippedMarkers.Count > 0)
            {
                this.m_rdGDI.SetClipRect(clipRectangle);
                this.m_rdGDI.DrawRotatedStringBatch(clippedMarkers);
            }
            // Each message is raised at most once per call, however many markers set the flag.
            if (invalidResolverData)
            {
                this.OnChartMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, tawgm.rbqwg(77916), "", false, null);
            }
            if (notTrackable)
            {
                this.OnChartMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, tawgm.rbqwg(69537), "", false, null);
            }
        }

        /// <summary>
        /// Renders all high-low series bound to axisX for one pass. Each series has its fills
        /// (optionally through a stencil), lines, points and event markers drawn in that order. The
        /// method ends with the stencil disabled and the clip set to the full rectangle.
        /// </summary>
        private void DrawHighLowSeries(AxisX axisX, double minX, double maxX, int passIndex, double resolution, int stride, bool drawHidden)
        {
            // Without a GDI renderer nothing is drawn, and the clip and stencil are left
            // unchanged.
            if (this.m_rdGDI == null)
            {
                return;
            }
            IList<HighLowSeriesBase> highLowSeriesOfAxisX = this.m_viewXY.GetHighLowSeriesOfAxisX(axisX);
            if (highLowSeriesOfAxisX.Count <= 0)
            {
                return;
            }
            RectangleRD graphRect;
            // Pass 0 clips to the primary range rectangle of the X axis; any other pass uses the
            // secondary range rectangle.
            if (passIndex == 0)
            {
                graphRect = axisX.m_rectPrimaryRange;
            }
            else
            {
                graphRect = axisX.m_rectSecondaryRange;
            }
            // Layered is used when the view has no axis layout object.
            YAxesLayout yaxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yaxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (HighLowSeriesBase highLowSeriesBase in highLowSeriesOfAxisX)
            {
                if (highLowSeriesBase != null)
                {
                    highLowSeriesBase.SetNewParent(this.m_viewXY);
                }
                // drawHidden lets invisible series render too. A series with no Y axis or with
                // m_bCancelRendering set is skipped entirely.
                if (highLowSeriesBase.m_bVisible || drawHidden)
                {
                    if ((highLowSeriesBase.m_axisY != null) && (highLowSeriesBase.m_bCancelRendering == false))
                    {
                        if (!highLowSeriesBase.CanHighlight(this.m_viewXY))
                        {
                            highLowSeriesBase.SetNewParent(this.m_viewXY);
                        }
                        if (!this.m_viewXY.AssignSeriesXAxis(highLowSeriesBase))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(69495), false);
                        }
                        if (!this.m_viewXY.AssignSeriesYAxis(highLowSeriesBase))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(69431), false);
                        }
                        // The Y axis index is −1 when the axis is not in the view's list. Layered
                        // layout forces 0, so only Stacked or Segmented layouts skip a series
                        // whose Y axis is not listed.
                        int yAxisIndex = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.IndexOf(highLowSeriesBase.m_axisY) : -1;
                        if (yaxesLayout == YAxesLayout.Layered)
                        {
                            yAxisIndex = 0;
                        }
                        if (yAxisIndex >= 0)
                        {
                            bool isAxisReversed = highLowSeriesBase.m_axisX.m_bReversed;
                            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> fillPrimitives = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> reverseFillPrimitives = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> lowLinePrimitives = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> highLinePrimitives = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> lowPointPrimitives = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> highPointPrimitives = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                            // The segments are requested with the literal values 0 and 1 for pass
                            // and stride, plus this call's range and resolution. Each segment
                            // holds columns used for the fill, line and point data.
                            List<HighLowSeriesBase.yswbj> segments = highLowSeriesBase.rbnlh(minX, maxX, this.rbixd, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, 0, resolution, 1, 0.0);
                            if (segments != null)
                            {
                                for (int k = 0; k < segments.Count; k++)
                                {
                                    global::ElvaRo.RenderingDefinitions.DrawColumnForArea[] segmentPoints = segments[k].rbnlr;
                                    if (segmentPoints != null)
                                    {
                                        List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> reverseFillItems;
                                        // For each segment this returns the normal fill shapes
                                        // and, through the out parameter, the reverse fill shapes,
                                        // built from the two limit values, the X axis reversal and
                                        // whether either limit flag is set.
                                        List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> fillItems = m_rdGDI.MakeHighLowAreaStencilDrawData(segmentPoints, highLowSeriesBase.rbnkr, highLowSeriesBase.rbnkq, isAxisReversed, highLowSeriesBase.rbnkw || highLowSeriesBase.rbnkx, highLowSeriesBase.m_fill.m_color, highLowSeriesBase.m_fillReverse.m_color, out reverseFillItems);
                                        fillPrimitives.AddRange(fillItems);
                                        reverseFillPrimitives.AddRange(reverseFillItems);
                                        if (highLowSeriesBase.m_bLineVisible || highLowSeriesBase.m_bLineVisibleLow)
                                        {
                                            bool highLineVisible = highLowSeriesBase.m_bLineVisible;
                                            bool lowLineVisible = highLowSeriesBase.m_bLineVisibleLow;
                                            // The result is read as a pair: index 0 is the low
                                            // line and index 1 the high line. Null entries are not
                                            // queued, so a hidden line adds nothing.
                                            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> linePrimitives = this.m_rdGDI.MakeLineDrawData(segmentPoints, lowLineVisible, highLineVisible, highLowSeriesBase.m_lineStyleLow, highLowSeriesBase.m_lineStyle);
                                            if (linePrimitives[0] != null)
                                            {
                                                lowLinePrimitives.Add(linePrimitives[0]);
                                            }
                                            if (linePrimitives[1] != null)
                                            {
                                                highLinePrimitives.Add(linePrimitives[1]);
                                            }
                                        }
                                    }
                                    if (highLowSeriesBase.m_bPointsVisibleHigh || highLowSeriesBase.m_bPointsVisibleLow)
                                    {
                                        if (highLowSeriesBase.m_pointStyleHigh != null || highLowSeriesBase.m_pointStyleLow != null)
                                        {
                                            PointFloat[] lowPoints = null;
                                            int[] pointIndices;
                                            PointFloat[] highPoints = highLowSeriesBase.rbnlj(minX, maxX, this.rbixd, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, 0, resolution, 1, out lowPoints, 0.0, out pointIndices);
                                            if (highPoints != null)
                                            {
                                                // AreaSeries never gets low point markers, even when
                                                // m_bPointsVisibleLow is set.
                                                PointShapeStyle lowStyle = highLowSeriesBase.m_bPointsVisibleLow ? (highLowSeriesBase is AreaSeries ? null : highLowSeriesBase.m_pointStyleLow) : null;
                                                PointShapeStyle highStyle = highLowSeriesBase.m_bPointsVisibleHigh ? highLowSeriesBase.m_pointStyleHigh : null;
                                                // The coloring target and pointIndices go with both
                                                // shape lists, so per-point colours follow the
                                                // original data indices.
                                                PointColoringTarget pointColoringTarget = (highLowSeriesBase != null) ? ((IPerPointColoredSeries)highLowSeriesBase).PointColoringTaget : PointColoringTarget.Off;
                                                if (lowStyle != null)
                                                {
                                                    lowPointPrimitives.Add(this.m_rdGDI.MakeShapeListDrawData(lowPoints.ToRenderingType(), lowStyle.ToMarkerSymbolData(), pointColoringTarget, pointIndices));
                                                }
                                                if (highStyle != null)
                                                {
                                                    highPointPrimitives.Add(this.m_rdGDI.MakeShapeListDrawData(highPoints.ToRenderingType(), highStyle.ToMarkerSymbolData(), pointColoringTarget, pointIndices));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            float top;
                            float height;
                            highLowSeriesBase.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                            RectangleRD clipRect = graphRect;
                            // For Stacked or Segmented layouts, m_bLimitYToStackSegment narrows
                            // the clip to the Y axis segment, intersected with the range
                            // rectangle.
                            if (highLowSeriesBase.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
                            {
                                RectangleRD segmentRect = new RectangleRD(graphRect.Left, top, graphRect.Width, height);
                                segmentRect.Intersect(graphRect);
                                clipRect = segmentRect;
                            }
                            // On pass 0 with scale breaks in range and a valid visible range
                            // index, the clip is replaced by that range's rectangle, which
                            // overrides the segment clip. With a continuous series the width grows
                            // by the break gap, and on a reversed axis X also moves left. Example:
                            // X=200, W=100 and gap 10 give W=110 and, when reversed, X=190.
                            if (passIndex == 0 && axisX.HasScaleBreaksInRange(passIndex) && 0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < axisX.m_segments.ListVisibleRangePage0.Count)
                            {
                                AxisRange scaleBreakSegment = axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
                                RectangleRD breakRect = scaleBreakSegment.DrawRectangle;
                                if (highLowSeriesBase.m_bContinuousOverScaleBreak && 0 <= scaleBreakSegment.ScaleBreakIndex)
                                {
                                    float gap = (float)axisX.m_listScaleBreaks[scaleBreakSegment.ScaleBreakIndex].m_dGap;
                                    breakRect.Width += gap;
                                    if (axisX.m_bReversed)
                                    {
                                        breakRect.X -= gap;
                                    }
                                }
                                breakRect.Intersect(graphRect);
                                clipRect = breakRect;
                            }
                            // The clip-area mask is built only when clip areas exist. It is cut
                            // out of every stencil used below.
                            global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clipAreaMask = null;
                            if (highLowSeriesBase.m_aClipAreas != null)
                            {
                                clipAreaMask = this.MakeClipAreasDrawDataGDI(highLowSeriesBase, minX, maxX, top, height);
                            }
                            // With either limit flag set, the fill goes through the stencil path
                            // instead of being drawn directly.
                            bool hasLimits = highLowSeriesBase.rbnkx || highLowSeriesBase.rbnkw;
                            // True for every output destination except FileSVG, and it chooses the
                            // fill method and when the clip is set.
                            bool directXPlotSupportRenderingBug = !(this.rbjfw.m_destination == ElvaRo.Common.InternalEnums.Destination.FileSVG);
                            if (0 < fillPrimitives.Count)
                            {
                                // Without limits the fill shapes are simply drawn inside the clip.
                                if (!hasLimits)
                                {
                                    this.m_rdGDI.SetClipRect(clipRect);
                                    this.m_rdGDI.DrawWithDrawData(fillPrimitives);
                                }
                                else
                                {
                                    if (directXPlotSupportRenderingBug)
                                    {
                                        this.m_rdGDI.SetClipRect(clipRect);
                                    }
                                    // Stencil sequence: clear, write the fill shapes, cut out the
                                    // clip areas, apply. Then either FillHighLowArea paints full
                                    // rectangles that only show through the stencil, or, for SVG,
                                    // each shape gets a solid brush of the fill colour and is
                                    // drawn directly.
                                    this.m_rdGDI.ClearStencil();
                                    this.DrawMaskShape(fillPrimitives);
                                    if (clipAreaMask != null)
                                    {
                                        this.m_rdGDI.ExcludeDrawDataFromStencil(clipAreaMask);
                                    }
                                    this.m_rdGDI.ApplyStencil();
                                    if (directXPlotSupportRenderingBug)
                                    {
                                        this.FillHighLowArea(highLowSeriesBase, false);
                                    }
                                    else
                                    {
                                        this.m_rdGDI.SetClipRect(clipRect);
                                        foreach (global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi fillPrimitive in fillPrimitives)
                                        {
                                            fillPrimitive.m_brush = new System.Drawing.SolidBrush(highLowSeriesBase.m_fill.m_color.ToWinFormsColor());
                                        }
                                        this.m_rdGDI.DrawWithDrawData(fillPrimitives);
                                    }
                                }
                            }
                            // The stencil is turned off after a limited fill so that the next step
                            // starts without a mask.
                            if (hasLimits)
                            {
                                this.m_rdGDI.DisableStencil();
                            }
                            // The reverse fill repeats the same steps with the reverse shapes and
                            // the reverse colour.
                            if (0 < reverseFillPrimitives.Count)
                            {
                                if (!hasLimits)
                                {
                                    this.m_rdGDI.SetClipRect(clipRect);
                                    this.m_rdGDI.DrawWithDrawData(reverseFillPrimitives);
                                }
                                else
                                {
                                    if (directXPlotSupportRenderingBug)
                                    {
                                        this.m_rdGDI.SetClipRect(clipRect);
                                    }
                                    this.m_rdGDI.ClearStencil();
                                    this.DrawMaskShape(reverseFillPrimitives);
                                    if (clipAreaMask != null)
                                    {
                                        this.m_rdGDI.ExcludeDrawDataFromStencil(clipAreaMask);
                                    }
                                    this.m_rdGDI.ApplyStencil();
                                    if (directXPlotSupportRenderingBug)
                                    {
                                        this.FillHighLowArea(highLowSeriesBase, true);
                                    }
                                    else
                                    {
                                        this.m_rdGDI.SetClipRect(clipRect);
                                        foreach (global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi reverseFillPrimitive in reverseFillPrimitives)
                                        {
                                            reverseFillPrimitive.m_brush = new System.Drawing.SolidBrush(highLowSeriesBase.m_fillReverse.m_color.ToWinFormsColor());
                                        }
                                        this.m_rdGDI.DrawWithDrawData(reverseFillPrimitives);
                                    }
                                }
                            }
                            if (hasLimits)
                            {
                                this.m_rdGDI.DisableStencil();
                            }
                            // For non-SVG output the clip is set before the clip-area stencil
                            // below; for SVG it is set after it.
                            if (directXPlotSupportRenderingBug)
                            {
                                this.m_rdGDI.SetClipRect(clipRect);
                            }
                            if (clipAreaMask != null)
                            {
                                // The stencil becomes the rectangle from 0,0 of size rbixd by
                                // rbixc, minus the clip areas. It stays applied while this series'
                                // lines, points and event markers are drawn, so they leave the
                                // clip areas empty.
                                global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi fullAreaMask = this.m_rdGDI.MakeRectangle(new RectangleRD(0f, 0f, (float)this.rbixd, (float)this.rbixc), 0.0, ColorRD.White, ColorRD.White, 0.0);
                                this.m_rdGDI.ClearStencil();
                                this.m_rdGDI.AddDrawDataToStencil(fullAreaMask);
                                this.m_rdGDI.ExcludeDrawDataFromStencil(clipAreaMask);
                                this.m_rdGDI.ApplyStencil();
                            }
                            if (!directXPlotSupportRenderingBug)
                            {
                                this.m_rdGDI.SetClipRect(clipRect);
                            }
                            // Low lines come before high lines, then low points, then high points,
                            // so each later group paints over the earlier ones.
                            if (0 < lowLinePrimitives.Count)
                            {
                                this.m_rdGDI.DrawWithDrawData(lowLinePrimitives);
                            }
                            if (0 < highLinePrimitives.Count)
                            {
                                this.m_rdGDI.DrawWithDrawData(highLinePrimitives);
                            }
                            if (highLowSeriesBase.m_bPointsVisibleLow || highLowSeriesBase.m_bPointsVisibleHigh)
                            {
                                if (0 < lowPointPrimitives.Count)
                                {
                                    this.m_rdGDI.DrawWithDrawData(lowPointPrimitives);
                                }
                                if (0 < highPointPrimitives.Count)
                                {
                                    this.m_rdGDI.DrawWithDrawData(highPointPrimitives);
                                }
                            }
                            // Event markers are drawn with pass 0 after the series' own graphics,
                            // so they appear on top.
                            this.DrawSeriesEventMarkers(minX, maxX, highLowSeriesBase, 0);
                        }
                    }
                }
            }
            // After the last series, the stencil is switched off and the clip is reset to the
            // rectangle from 0,0 of size rbixd by rbixc.
            this.m_rdGDI.DisableStencil();
            this.m_rdGDI.SetClipRect(new RectangleRD(0f, 0f, (float)this.rbixd, (float)this.rbixc));
        }

        /// <summary>
        /// Paints fill rectangles over the view area rbluo; it is called while a stencil made from
        /// the high-low shapes is applied, so only the shaped parts show. With m_bUseLimits, it
        /// fills the band between the two limit values, may overlay a highlight, and draws the two
        /// regions outside the band with rbnju and rbnjv. Without limits, it fills the whole area.
        /// </summary>
        private void FillHighLowArea(HighLowSeriesBase series, bool reverseFill)
        {
            float lowLimitY = series.rbnkr;
            float highLimitY = series.rbnkq;
            int left = (int)this.m_viewXY.rbluo.Left;
            int top = (int)this.m_viewXY.rbluo.Top;
            int right = (int)this.m_viewXY.rbluo.Right;
            int bottom = (int)this.m_viewXY.rbluo.Bottom;
            // The highlight colour starts as series.rbnjt. A blinking highlight swaps in the
            // chart's rbiwj and counts the blink in rbixa.
            ColorRD highlightColor = series.rbnjt;
            bool highlighted = series.IsHighlighted();
            if (highlighted)
            {
                if (series.m_mouseHighlight == Highlight.Blink)
                {
                    this.rbixa++;
                    highlightColor = this.rbiwj;
                }
                else
                {
                    highlightColor = series.rbnjt;
                }
            }
            // The band is placed from the smaller limit and sized by the distance between the two,
            // both truncated to whole pixels. Example: lowLimitY 300.7 and highLimitY 120.4 give
            // Y=120 and height 180.
            float minY = (lowLimitY < highLimitY) ? lowLimitY : highLimitY;
            float limitHeight = System.Math.Abs(lowLimitY - highLimitY);
            if (series.m_bUseLimits)
            {
                RectangleRD limitRect = new RectangleRD((float)left, (float)((int)minY), (float)(right - left), (float)((int)limitHeight));
                // Reversal of the Y axis and a reverse fill cancel out. Example: a reversed axis
                // with reverseFill true uses m_fill, while only one of them set uses
                // m_fillReverse.
                if (series.m_axisY.m_bReversed ^ reverseFill)
                {
                    this.RenderFill(limitRect, series.m_fillReverse, false);
                }
                else
                {
                    this.RenderFill(limitRect, series.m_fill, false);
                }
                // The highlight overlay is solid and covers the whole rbluo rectangle, not just
                // the band.
                if (highlighted)
                {
                    Fill fill = new Fill(null);
                    fill.m_color = highlightColor;
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    this.RenderFill(this.m_viewXY.rbluo, fill, false);
                    fill.Dispose();
                }
                // The two outer rectangles overlap each limit by half a pixel. Example,
                // non-reversed: top 50 and highLimitY 120 give a rectangle at Y 50 of height 70.5,
                // and lowLimitY 300 with bottom 400 gives Y 299.5 with height 101. On a reversed
                // axis the rbnju rectangle lies below highLimitY and the rbnjv rectangle lies
                // above lowLimitY.
                if (series.m_axisY.m_bReversed)
                {
                    this.m_rdGDI.DrawRect(new RectangleRD((float)left, highLimitY - 0.5f, (float)(right - left), (float)bottom - highLimitY + 1f), series.rbnju);
                    this.m_rdGDI.DrawRect(new RectangleRD((float)left, (float)top, (float)(right - left), lowLimitY - (float)top + 0.5f), series.rbnjv);
                    return;
                }
                this.m_rdGDI.DrawRect(new RectangleRD((float)left, (float)top, (float)(right - left), highLimitY - (float)top + 0.5f), series.rbnju);
                this.m_rdGDI.DrawRect(new RectangleRD((float)left, lowLimitY - 0.5f, (float)(right - left), (float)bottom - lowLimitY + 1f), series.rbnjv);
                return;
            }
            else
            {
                // Without limits the whole area gets one fill, m_fill or m_fillReverse, chosen by
                // the same XOR as above.
                RectangleRD areaRect = new RectangleRD((float)left, (float)top, (float)(right - left), (float)(bottom - top));
                if (series.m_axisY.m_bReversed ^ reverseFill)
                {
                    this.RenderFill(areaRect, series.m_fillReverse, false);
                    return;
                }
                this.RenderFill(areaRect, series.m_fill, false);
            }
        }

        /// <summary>
        /// Each DrawMaskShape overload only adds its shape to the stencil. Callers wrap it between
        /// ClearStencil and ApplyStencil, and nothing is drawn to the output here.
        /// </summary>
        private void DrawMaskShape(RectangleRD rect)
        {
            this.m_rdGDI.AddDrawDataToStencil(rect);
        }

        /// <summary>
        /// Adds every fill shape in the list to the stencil, as DrawHighLowSeries does for the
        /// normal and reverse fills.
        /// </summary>
        private void DrawMaskShape(List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> primitives)
        {
            this.m_rdGDI.AddDrawDataToStencil(primitives);
        }

        /// <summary>
        /// Adds a single draw data shape to the stencil.
        /// </summary>
        private void DrawMaskShape(global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi primitive)
        {
            this.m_rdGDI.AddDrawDataToStencil(primitive);
        }

    }
}
