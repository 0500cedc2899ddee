/*
 * Draws parts of an XY chart through the lmtlq device: error-bar geometries for point-line series,
 * series event markers, high-low series, and the choice of bar drawing by orientation.
 * DrawHighLowSeries walks the high-low series of one X axis and collects fill, reverse-fill, line
 * and point geometries from each series' column data. It then picks a clip rectangle and draws
 * fills (directly, or between dyckd and dycke with FillHighLowLimitArea when limit colouring is
 * on), lines, points and last the series' event markers. The four-argument DrawSeriesEventMarkers
 * places each marker, draws its shape and batches its labels by clip mode; the five-argument
 * variant does the same through m_rd and restores the clip it found. The clip set with dycla
 * carries over between calls, so each step sets its own clip before it draws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using LayeredItem = ElvaRo.RenderingDefinitions.BatchTextDrawItem; // the marker label lists DrawMarkerShapeGdi fills and the GDI device draws
using AxisSegment = global::Lcal;
using Geometry = ElvaRo.RenderingEngines.Gdi.DrawDataGdi; // the GDI device's draw data (gtawf), as DrawHighLowSeries below names it
using Cartesian3Graph = ElvaRo.RenderingDefinitions.DrawColumnForArea; // the high-low columns (gtawf's gtate), as DrawHighLowSeries names them
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Builds at most two line geometries for one series, the X error bars first and then the Y
        /// error bars, each holding the bars of all error points in the xMin..xMax range. Series
        /// that are neither PointLineSeries nor FreeformPointLineSeries, series whose points are
        /// not PointsType.ErrorPoints, and series with both show flags off all get an empty list.
        /// segmentIndex, xOffset and segmentCount are passed straight to the series'
        /// screen-coordinate export.
        /// </summary>
        private List<ElvaRo.RenderingEngines.Gdi.DrawDataGdi> CreateErrorBarGeometries(PointLineSeriesBase series, double xMin, double xMax, int segmentIndex, double xOffset, int segmentCount)
        {
            List<ElvaRo.RenderingEngines.Gdi.DrawDataGdi> geometries = new List<ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
            // Both casts are taken below, so exactly one of pointLineSeries and
            // freeformPointLineSeries is non-null inside this block.
            if (series is PointLineSeries || series is FreeformPointLineSeries)
            {
                PointLineSeries pointLineSeries = series as PointLineSeries;
                FreeformPointLineSeries freeformPointLineSeries = series as FreeformPointLineSeries;
                ErrorBarSettings errorBarSettings = null;
                List<ElvaRo.RenderingEngines.Gdi.DrawDataGdi> xErrorGeometries = new List<ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                List<ElvaRo.RenderingEngines.Gdi.DrawDataGdi> yErrorGeometries = new List<ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
                bool hasErrorPoints = false;
                if (pointLineSeries != null)
                {
                    errorBarSettings = pointLineSeries.m_errorBarSettings;
                    hasErrorPoints = (pointLineSeries.m_pointsType == PointsType.ErrorPoints);
                }
                else
                {
                    if (freeformPointLineSeries != null)
                    {
                        errorBarSettings = freeformPointLineSeries.m_errorBarSettings;
                        hasErrorPoints = (freeformPointLineSeries.m_pointsType == PointsType.ErrorPoints);
                    }
                }
                // Three conditions must all hold before any coordinates are computed: settings
                // exist, the series holds error points, and at least one axis of error is switched
                // on.
                if (errorBarSettings != null && hasErrorPoints && (errorBarSettings.m_bShowXError || errorBarSettings.m_bShowYError))
                {
                    int iEndLength = errorBarSettings.m_iEndLength;
                    SeriesErrorPoint[] errorPoints = null;
                    if (pointLineSeries != null)
                    {
                        // The three nauh fields are saved, set to 0, -1 and xMin for the
                        // GetErrorDrawData call, and then put back. The call therefore starts from
                        // index 0 at xMin, and the series keeps the values it held before the call
                        // for whatever reads them later.
                        int savedFirstIndex = pointLineSeries.nauhr;
                        int savedLastIndex = pointLineSeries.nauht;
                        double savedStartValue = pointLineSeries.nauhs;
                        pointLineSeries.nauhr = 0;
                        pointLineSeries.nauht = -1;
                        pointLineSeries.nauhs = xMin;
                        // Screen coordinates are computed against the control width lmtct and the
                        // view's left and right margins, so the returned X, Y and error lengths
                        // are in pixels.
                        errorPoints = pointLineSeries.GetErrorDrawData(xMin, xMax, lmtct, m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, segmentIndex, xOffset, segmentCount);
                        pointLineSeries.nauhr = savedFirstIndex;
                        pointLineSeries.nauht = savedLastIndex;
                        pointLineSeries.nauhs = savedStartValue;
                    }
                    else
                    {
                        // Same save, reset and restore pattern as above, applied to the freeform
                        // series' single start index.
                        int savedFreeformIndex = freeformPointLineSeries.m_iErrorStartIndex0;
                        freeformPointLineSeries.m_iErrorStartIndex0 = 0;
                        errorPoints = freeformPointLineSeries.p_exportAsScreenCoordinatesForError(xMin, xMax, this.lmtct, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, segmentIndex, xOffset, segmentCount);
                        freeformPointLineSeries.m_iErrorStartIndex0 = savedFreeformIndex;
                    }
                    // A null result from either export counts as zero points, and with zero points
                    // neither bar geometry is built.
                    int pointCount = 0;
                    if (errorPoints != null)
                    {
                        pointCount = errorPoints.Length;
                    }
                    if (errorBarSettings.m_bShowXError && pointCount > 0)
                    {
                        // Six points per error point form three pairs: 0 and 1 are the horizontal
                        // bar, 2 and 3 the cap at the minus end, 4 and 5 the cap at the plus end.
                        // Example: X=100, ErrorXMinus=10, ErrorXPlus=20, thickness 4 (half 2)
                        // gives a bar from 92 to 118 and caps at X=90 and X=120.
                        ElvaRo.RenderingDefinitions.PointFloat[] xErrorPoints = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * 6];
                        // Half the bar thickness is taken off each end of the main bar, so its end
                        // points stop that far inside the cap positions.
                        float halfThickness = errorBarSettings.m_iXThickness / 2f;
                        for (int i = 0; i < pointCount; i++)
                        {
                            float xcoord = (float)errorPoints[i].X;
                            float ycoord = (float)errorPoints[i].Y;
                            xErrorPoints[i * 6].X = (float)((double)xcoord - errorPoints[i].ErrorXMinus + halfThickness);
                            xErrorPoints[i * 6].Y = ycoord;
                            xErrorPoints[i * 6 + 1].X = (float)((double)xcoord + errorPoints[i].ErrorXPlus - halfThickness);
                            xErrorPoints[i * 6 + 1].Y = ycoord;
                            xErrorPoints[i * 6 + 2].X = (float)((double)xcoord - errorPoints[i].ErrorXMinus);
                            // iEndLength / 2 is integer division, so an odd length is split
                            // unevenly: with iEndLength=5 and Y=50 the cap runs from 48 to 53.
                            xErrorPoints[i * 6 + 2].Y = ycoord - iEndLength / 2;
                            xErrorPoints[i * 6 + 3].X = (float)((double)xcoord - errorPoints[i].ErrorXMinus);
                            xErrorPoints[i * 6 + 3].Y = xErrorPoints[i * 6 + 2].Y + iEndLength;
                            xErrorPoints[i * 6 + 4].X = (float)((double)xcoord + errorPoints[i].ErrorXPlus);
                            xErrorPoints[i * 6 + 4].Y = xErrorPoints[i * 6 + 2].Y;
                            xErrorPoints[i * 6 + 5].X = (float)((double)xcoord + errorPoints[i].ErrorXPlus);
                            xErrorPoints[i * 6 + 5].Y = xErrorPoints[i * 6 + 3].Y;
                        }
                        // The pen width follows the X thickness; the colour starts as the X error
                        // colour and may be blended below when the series is highlighted.
                        LineStyle lineStyle = new LineStyle(null);
                        lineStyle.m_dWidth = errorBarSettings.m_iXThickness;
                        lineStyle.natja = errorBarSettings.a_clrXErrorBarColor;
                        if (series.IsHighlighted())
                        {
                            // Blink highlighting blends 50 toward lmtby and counts the draw in
                            // lmtcq; any other highlight mode blends 50 toward the simple
                            // highlight gradient colour.
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                this.lmtcq++;
                                lineStyle.natja = lineStyle.natja.CalculateGradient(this.lmtby, 50.0);
                            }
                            else
                            {
                                lineStyle.natja = lineStyle.natja.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
                            }
                        }
                        // The line style is disposed right after dyckn returns, so each geometry
                        // gets a new LineStyle built just for it.
                        xErrorGeometries.Add(this.lmtlq.dyckn(xErrorPoints, true, lineStyle, true));
                        lineStyle.Dispose();
                    }
                    if (errorBarSettings.m_bShowYError && errorPoints != null && 0 < pointCount)
                    {
                        // Same six-point layout turned vertical: 0 and 1 are the vertical bar, 2
                        // and 3 the cap at the plus end, 4 and 5 the cap at the minus end.
                        // Example: Y=200, ErrorYPlus=15, ErrorYMinus=5, half thickness 2 gives a
                        // bar from 213 to 197 and caps at 215 and 195.
                        ElvaRo.RenderingDefinitions.PointFloat[] yErrorPoints = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * 6];
                        float halfThickness = errorBarSettings.m_iYThickness / 2f;
                        // On a reversed natkq axis the inset is negated, so with the numbers above
                        // the bar ends would move to 217 and 193 instead.
                        if (series.natkq.m_bReversed)
                        {
                            halfThickness = -halfThickness;
                        }
                        for (int j = 0; j < pointCount; j++)
                        {
                            float xcoord2 = (float)errorPoints[j].X;
                            float ycoord2 = (float)errorPoints[j].Y;
                            yErrorPoints[j * 6].X = xcoord2;
                            yErrorPoints[j * 6].Y = (float)((double)ycoord2 + errorPoints[j].ErrorYPlus - halfThickness);
                            yErrorPoints[j * 6 + 1].X = xcoord2;
                            yErrorPoints[j * 6 + 1].Y = (float)((double)ycoord2 - errorPoints[j].ErrorYMinus + halfThickness);
                            // The caps are centred on X with the same integer halving of
                            // iEndLength as the X caps.
                            yErrorPoints[j * 6 + 2].X = xcoord2 - iEndLength / 2;
                            yErrorPoints[j * 6 + 2].Y = (float)((double)ycoord2 + errorPoints[j].ErrorYPlus);
                            yErrorPoints[j * 6 + 3].X = yErrorPoints[j * 6 + 2].X + iEndLength;
                            yErrorPoints[j * 6 + 3].Y = (float)((double)ycoord2 + errorPoints[j].ErrorYPlus);
                            yErrorPoints[j * 6 + 4].X = yErrorPoints[j * 6 + 2].X;
                            yErrorPoints[j * 6 + 4].Y = (float)((double)ycoord2 - errorPoints[j].ErrorYMinus);
                            yErrorPoints[j * 6 + 5].X = yErrorPoints[j * 6 + 3].X;
                            yErrorPoints[j * 6 + 5].Y = (float)((double)ycoord2 - errorPoints[j].ErrorYMinus);
                        }
                        LineStyle lineStyle = new LineStyle(null);
                        lineStyle.m_dWidth = errorBarSettings.m_iYThickness;
                        lineStyle.natja = errorBarSettings.a_clrYErrorBarColor;
                        // Highlight colouring repeats the X-bar rule, so a blinking series adds
                        // one to lmtcq for each axis of bars it draws.
                        if (series.IsHighlighted())
                        {
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                this.lmtcq++;
                                lineStyle.natja = lineStyle.natja.CalculateGradient(this.lmtby, 50.0);
                            }
                            else
                            {
                                lineStyle.natja = lineStyle.natja.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
                            }
                        }
                        yErrorGeometries.Add(this.lmtlq.dyckn(yErrorPoints, true, lineStyle, true));
                        lineStyle.Dispose();
                    }
                }
                // X geometries are added before Y geometries, so whatever draws this list draws
                // the X bars first.
                geometries.AddRange(xErrorGeometries);
                geometries.AddRange(yErrorGeometries);
            }
            return geometries;
        }

        /// <summary>
        /// Places and draws the event markers of one series for one X segment through lmtlq. An
        /// axis index the view does not hold throws ChartException; a series without natkq or natkp
        /// returns with nothing drawn. Marker shapes are drawn one by one, while their labels are
        /// collected and drawn as two batches after the loop, one per clip mode.
        /// </summary>
        private void DrawSeriesEventMarkers(double xMin, double xMax, SeriesBaseXY series, int segmentIndex)
        {
            // The series is first attached to the view when opjyo reports it is not, so the axis
            // checks below run against this view.
            if (!series.opjyo(this.m_viewXY))
            {
                series.ChangeParentChartNode(this.m_viewXY);
            }
            if (!this.m_viewXY.ContainsXAxisIndex(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "", false);
            }
            if (!this.m_viewXY.ContainsYAxisIndex(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "", false);
            }
            if (series.natkq == null || series.natkp == null)
            {
                return;
            }
            float graphSegmentStack;
            float graphSegmentStackHeight;
            // The segment top and height of the series' Y axis go to rspvu for every marker.
            series.natkq.GetGraphSegmentTopAndHeight(out graphSegmentStack, out graphSegmentStackHeight);
            bool invalidResolverData = false;
            bool notTrackable = false;
            List<LayeredItem> unclippedMarkers = new List<LayeredItem>();
            List<LayeredItem> clippedMarkers = new List<LayeredItem>();
            IList<SeriesEventMarker> eventMarkers = new List<SeriesEventMarker>();
            // The resolver is chosen by series type: HighLowSeriesBase uses
            // privGetValueYatScreenX, ProgressiveSingleLineSeriesBase uses SolveFromMappingBlock,
            // other point-line series leave it null, BlockSeriesBase uses inhwc and StockSeries
            // uses evlxd.
            LightningChart.dgjti valueResolver = null;
            // fillGraphOnly is read from nauco for point-line and block series; stock series and
            // other types leave it false.
            bool fillGraphOnly = false;
            if (series is PointLineSeriesBase)
            {
                PointLineSeriesBase pointLineSeriesBase = series as PointLineSeriesBase;
                if (pointLineSeriesBase.m_listSeriesEventMarkers != null)
                {
                    eventMarkers = pointLineSeriesBase.m_listSeriesEventMarkers;
                }
                if (series is HighLowSeriesBase)
                {
                    valueResolver = new LightningChart.dgjti((series as HighLowSeriesBase).privGetValueYatScreenX);
                }
                else
                {
                    if (series is ProgressiveSingleLineSeriesBase)
                    {
                        valueResolver = new LightningChart.dgjti((series as ProgressiveSingleLineSeriesBase).SolveFromMappingBlock);
                    }
                }
                fillGraphOnly = pointLineSeriesBase.nauco;
            }
            else
            {
                if (series is BlockSeriesBase)
                {
                    BlockSeriesBase blockSeriesBase = series as BlockSeriesBase;
                    if (blockSeriesBase.m_listSeriesEventMarkers != null)
                    {
                        eventMarkers = blockSeriesBase.m_listSeriesEventMarkers;
                    }
                    valueResolver = new LightningChart.dgjti(blockSeriesBase.inhwc);
                    fillGraphOnly = blockSeriesBase.nauco;
                }
                else
                {
                    if (series is StockSeries)
                    {
                        StockSeries stockSeries = series as StockSeries;
                        if (stockSeries.m_listSeriesEventMarkers != null)
                        {
                            eventMarkers = stockSeries.m_listSeriesEventMarkers;
                        }
                        valueResolver = new LightningChart.dgjti(stockSeries.evlxd);
                    }
                }
            }
            // Series types not matched above keep the empty list, so nothing is drawn or reported
            // for them.
            if (eventMarkers.Count > 0)
            {
                // graphRect is the clip rectangle for markers with m_bClipInsideGraph set.
                RectangleRD graphRect = this.m_viewXY.natrc;
                // These defaults come from ibitf and the control's left and right edges, and
                // GetSeriesXAxisProperties may replace them through its ref arguments with values
                // taken from the series' own X axis.
                int yind = this.ibitf();
                float graphLeft = (float)this.lmtkp;
                float graphRight = (float)(this.lmtct - this.lmtkr);
                AxisX axisX = null;
                double rangeStart = 0.0;
                double rangeEnd = 0.0;
                double rangeOffset = 0.0;
                // axisX is still null here, so this compares natkp against null; once the call
                // runs, axisX and the range values come from the series' X axis.
                if (series.natkp != axisX)
                {
                    GetSeriesXAxisProperties(series, xMin, xMax, segmentIndex, ref yind, ref graphLeft, ref graphRight, out axisX, ref rangeStart, ref rangeEnd, out rangeOffset);
                }
                foreach (SeriesEventMarker seriesEventMarker in eventMarkers)
                {
                    bool drawSecondMarker = false;
                    if (seriesEventMarker != null)
                    {
                        seriesEventMarker.ChangeParentChartNode(series);
                    }
                    float markerX;
                    float markerY;
                    float secondMarkerY;
                    // rspvu returns whether the marker is drawn and gives its screen position. For
                    // a second marker, drawSecondMarker is set and secondMarkerY holds its Y at
                    // the same X. It may also raise the two shared flags, which are reported once
                    // after the loop. The page count passed here is 1.
                    if (seriesEventMarker.rspvu(valueResolver, this.m_viewXY, series, axisX, xMin, xMax, segmentIndex, 1, yind, graphLeft, graphRight, graphSegmentStack, graphSegmentStackHeight, rangeOffset, rangeStart, rangeEnd, fillGraphOnly, ref invalidResolverData, ref notTrackable, out drawSecondMarker, out markerX, out markerY, out secondMarkerY))
                    {
                        if (!seriesEventMarker.m_bClipInsideGraph)
                        {
                            // The clip is set to RectangleRD.Empty before an unclipped marker's
                            // shape is drawn, and to graphRect before a clipped one, since dycla's
                            // setting stays in force for later calls.
                            this.lmtlq.dycla(RectangleRD.Empty);
                            // DrawMarkerShapeGdi appends any label it makes to the list passed by
                            // ref, so unclipped and clipped labels stay apart for the two batches
                            // below.
                            this.DrawMarkerShapeGdi<SeriesMarkerPointShapeStyle>(markerX, markerY, seriesEventMarker, segmentIndex, ref unclippedMarkers, false);
                            if (drawSecondMarker)
                            {
                                this.DrawMarkerShapeGdi<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, seriesEventMarker, segmentIndex, ref unclippedMarkers, false);
                            }
                        }
                        else
                        {
                            this.lmtlq.dycla(graphRect);
                            this.DrawMarkerShapeGdi<SeriesMarkerPointShapeStyle>(markerX, markerY, seriesEventMarker, segmentIndex, ref clippedMarkers, false);
                            if (drawSecondMarker)
                            {
                                this.DrawMarkerShapeGdi<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, seriesEventMarker, segmentIndex, ref clippedMarkers, false);
                            }
                        }
                    }
                }
                // Each label batch is drawn after every shape, under the same clip its markers
                // used, so labels end up on top of all marker shapes of this series.
                if (0 < unclippedMarkers.Count)
                {
                    this.lmtlq.dycla(RectangleRD.Empty);
                    this.lmtlq.dyckv(unclippedMarkers);
                }
                if (clippedMarkers.Count > 0)
                {
                    this.lmtlq.dycla(graphRect);
                    this.lmtlq.dyckv(clippedMarkers);
                }
                // Each message is reported at most once per call, however many markers raised its
                // flag.
                if (invalidResolverData)
                {
                    this.ReportChartMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, "", "", false, null);
                }
                if (notTrackable)
                {
                    this.ReportChartMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, "", "", false, null);
                }
            }
        }

        // DrawSeriesEventMarkers (5 arguments, the Direct3D pass LanneRen.LineSeriesLists/PersistentLayers and LightningChart.HighLowPass call), on the names of the GDI
        // counterpart above (DrawSeriesEventMarkersGDI): OwnerAndChartValidAndAxesNotNull/SetSubNodeOwners ->
        // opjyo/ChangeParentChartNode, CheckAndUpdateSeriesX/YAxis -> ContainsX/YAxisIndex, m_axisY/m_axisX -> natkq/natkp,
        // CalculateLocation -> kyphc (this pass gives pageCount where the GDI counterpart passes 1), DrawEventMarker ->
        // RenderMarkerShape (LightningChart.EventMarkers), HandleChartMessage -> ReportChartMessage. Engine calls:
        // m_rd.GetClipRect/SetClipRect/DrawRotatedStringBatch.
        private void DrawSeriesEventMarkers(double xMin, double xMax, SeriesBaseXY series, int segmentIndex, int pageCount)
        {
            if (!series.opjyo(this.m_viewXY))
            {
                series.ChangeParentChartNode(this.m_viewXY);
            }
            if (!this.m_viewXY.ContainsXAxisIndex(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "", false);
            }
            if (!this.m_viewXY.ContainsYAxisIndex(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "", false);
            }
            if (series.natkq == null || series.natkp == null)
            {
                return;
            }
            float graphSegmentStack;
            float graphSegmentStackHeight;
            series.natkq.GetGraphSegmentTopAndHeight(out graphSegmentStack, out graphSegmentStackHeight);
            bool invalidResolverData = false;
            bool notTrackable = false;
            List<BatchTextDrawItem> unclippedMarkers = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> clippedMarkers = new List<BatchTextDrawItem>();
            IList<SeriesEventMarker> eventMarkers = new List<SeriesEventMarker>();
            LightningChart.dgjti valueResolver = null;
            bool fillGraphOnly = false;
            if (series is PointLineSeriesBase)
            {
                PointLineSeriesBase pointLineSeriesBase = series as PointLineSeriesBase;
                if (pointLineSeriesBase.m_listSeriesEventMarkers != null)
                {
                    eventMarkers = pointLineSeriesBase.m_listSeriesEventMarkers;
                }
                if (series is HighLowSeriesBase)
                {
                    valueResolver = new LightningChart.dgjti((series as HighLowSeriesBase).privGetValueYatScreenX);
                }
                else if (series is ProgressiveSingleLineSeriesBase)
                {
                    valueResolver = new LightningChart.dgjti((series as ProgressiveSingleLineSeriesBase).SolveFromMappingBlock);
                }
                fillGraphOnly = pointLineSeriesBase.nauco;
            }
            else if (series is BlockSeriesBase)
            {
                BlockSeriesBase blockSeriesBase = series as BlockSeriesBase;
                if (blockSeriesBase.m_listSeriesEventMarkers != null)
                {
                    eventMarkers = blockSeriesBase.m_listSeriesEventMarkers;
                }
                valueResolver = new LightningChart.dgjti(blockSeriesBase.inhwc);
                fillGraphOnly = blockSeriesBase.nauco;
            }
            else if (series is StockSeries)
            {
                StockSeries stockSeries = series as StockSeries;
                if (stockSeries.m_listSeriesEventMarkers != null)
                {
                    eventMarkers = stockSeries.m_listSeriesEventMarkers;
                }
                valueResolver = new LightningChart.dgjti(stockSeries.evlxd);
            }
            if (eventMarkers.Count > 0)
            {
                // previousClipRect is the caller's clip: clipped markers draw under it, and it is
                // set back after both label batches.
                RectangleRD previousClipRect = m_rd.GetClipRect();
                int yind = this.ibitf();
                float graphLeft = (float)this.lmtkp;
                float graphRight = (float)(this.lmtct - this.lmtkr);
                AxisX axisX = null;
                double rangeStart = 0.0;
                double rangeEnd = 0.0;
                double rangeOffset = 0.0;
                if (series.natkp != axisX)
                {
                    GetSeriesXAxisProperties(series, xMin, xMax, segmentIndex, ref yind, ref graphLeft, ref graphRight, out axisX, ref rangeStart, ref rangeEnd, out rangeOffset);
                }
                foreach (SeriesEventMarker seriesEventMarker in eventMarkers)
                {
                    // A null entry is skipped before anything is called on it.
                    if (seriesEventMarker == null)
                    {
                        continue;
                    }
                    bool drawSecondMarker = false;
                    seriesEventMarker.ChangeParentChartNode(series);
                    float markerX;
                    float markerY;
                    float secondMarkerY;
                    if (seriesEventMarker.rspvu(valueResolver, this.m_viewXY, series, axisX, xMin, xMax, segmentIndex, pageCount, yind, graphLeft, graphRight, graphSegmentStack, graphSegmentStackHeight, rangeOffset, rangeStart, rangeEnd, fillGraphOnly, ref invalidResolverData, ref notTrackable, out drawSecondMarker, out markerX, out markerY, out secondMarkerY))
                    {
                        if (!seriesEventMarker.m_bClipInsideGraph)
                        {
                            this.m_rd.SetClipRect(RectangleRD.Empty);
                            // RenderMarkerShape gets the marker's clip flag as its own argument,
                            // along with the label list for that flag.
                            this.RenderMarkerShape<SeriesMarkerPointShapeStyle>(markerX, markerY, seriesEventMarker, segmentIndex, ref unclippedMarkers, seriesEventMarker.m_bClipInsideGraph, false);
                            if (drawSecondMarker)
                            {
                                this.RenderMarkerShape<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, seriesEventMarker, segmentIndex, ref unclippedMarkers, seriesEventMarker.m_bClipInsideGraph, false);
                            }
                        }
                        else
                        {
                            this.m_rd.SetClipRect(previousClipRect);
                            this.RenderMarkerShape<SeriesMarkerPointShapeStyle>(markerX, markerY, seriesEventMarker, segmentIndex, ref clippedMarkers, seriesEventMarker.m_bClipInsideGraph, false);
                            if (drawSecondMarker)
                            {
                                this.RenderMarkerShape<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, seriesEventMarker, segmentIndex, ref clippedMarkers, seriesEventMarker.m_bClipInsideGraph, false);
                            }
                        }
                    }
                }
                // Marker labels are made again each frame, so they are disposed right after drawing.
                if (0 < unclippedMarkers.Count)
                {
                    this.m_rd.SetClipRect(RectangleRD.Empty);
                    this.m_rd.DrawRotatedStringBatch(unclippedMarkers, false);
                    foreach (BatchTextDrawItem item in unclippedMarkers)
                    {
                        item.Dispose();
                    }
                }
                if (0 < clippedMarkers.Count)
                {
                    // Clipped labels are drawn under the caller's clip, as their shapes were.
                    this.m_rd.SetClipRect(previousClipRect);
                    this.m_rd.DrawRotatedStringBatch(clippedMarkers, false);
                    foreach (BatchTextDrawItem item in clippedMarkers)
                    {
                        item.Dispose();
                    }
                }
                // The loop or the unclipped batch may have left the empty clip set, so the entry
                // clip is set again before the method returns.
                this.m_rd.SetClipRect(previousClipRect);
                if (invalidResolverData)
                {
                    this.ReportChartMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, "", "", false, null);
                }
                if (notTrackable)
                {
                    this.ReportChartMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, "", "", false, null);
                }
            }
        }

        /// <summary>
        /// Draws every visible high-low series bound to axisX for one X segment. Nothing is drawn
        /// without lmtlq or without matching series. Each series' geometries are collected first
        /// and drawn afterwards in a fixed order: fills, reverse fills, optional clip-area setup,
        /// low and high lines, low and high points, then its event markers, so later layers paint
        /// over earlier ones.
        /// </summary>
        private void DrawHighLowSeries(AxisX axisX, double xMin, double xMax, int segmentIndex, double xOffset, int segmentCount, bool drawHidden)
        {
            if (this.lmtlq == null)
            {
                return;
            }
            IList<HighLowSeriesBase> highLowSeriesOfAxisX = this.m_viewXY.GetHighLowSeriesOfAxisX(axisX);
            if (highLowSeriesOfAxisX.Count <= 0)
            {
                return;
            }
            RectangleRD graphArea;
            // Segment 0 uses the axis' navbl rectangle; every other segment index uses navbm.
            if (segmentIndex == 0)
            {
                graphArea = axisX.navbl;
            }
            else
            {
                graphArea = axisX.navbm;
            }
            // With no axis layout object the Y axes are treated as Layered.
            YAxesLayout yaxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yaxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            using (IEnumerator<HighLowSeriesBase> enumerator = highLowSeriesOfAxisX.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    HighLowSeriesBase highLowSeriesBase = enumerator.Current;
                    if (highLowSeriesBase != null)
                    {
                        highLowSeriesBase.ChangeParentChartNode(this.m_viewXY);
                    }
                    // A hidden series is drawn only when drawHidden is set; a series without natkq
                    // or with nauip set is skipped either way.
                    if (!highLowSeriesBase.m_bVisible && !drawHidden)
                    {
                        continue;
                    }
                    if (highLowSeriesBase.natkq == null)
                    {
                        continue;
                    }
                    if (highLowSeriesBase.nauip)
                    {
                        continue;
                    }
                    if (!highLowSeriesBase.opjyo(this.m_viewXY))
                    {
                        highLowSeriesBase.ChangeParentChartNode(this.m_viewXY);
                    }
                    if (!this.m_viewXY.ContainsXAxisIndex(highLowSeriesBase))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "", false);
                    }
                    if (!this.m_viewXY.ContainsYAxisIndex(highLowSeriesBase))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "", false);
                    }
                    // In the Layered layout the index is forced to 0, so a series is kept even
                    // when its Y axis is not in m_listYAxes. In the other layouts a series whose
                    // axis is not in the list, or a view with no list, yields -1 and the series is
                    // skipped.
                    int yAxisIndex = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.IndexOf(highLowSeriesBase.natkq) : -1;
                    if (yaxesLayout == YAxesLayout.Layered)
                    {
                        yAxisIndex = 0;
                    }
                    if (yAxisIndex < 0)
                    {
                        continue;
                    }

                    // The reversed flag comes from the X axis natkp and is passed to dyclk when
                    // the fill geometries are built.
                    bool reversed = highLowSeriesBase.natkp.m_bReversed;
                    List<Geometry> fillGeometries = new List<Geometry>();
                    List<Geometry> reverseFillGeometries = new List<Geometry>();
                    List<Geometry> lowLineGeometries = new List<Geometry>();
                    List<Geometry> highLineGeometries = new List<Geometry>();
                    List<Geometry> lowPointGeometries = new List<Geometry>();
                    List<Geometry> highPointGeometries = new List<Geometry>();
                    // The graph parts are always requested for segment 0 of 1 with the given
                    // xOffset, whatever segmentIndex is.
                    List<HighLowSeriesBase.afpuv> graphParts = highLowSeriesBase.atnta(xMin, xMax, lmtct, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, xOffset, 1, 0.0);
                    if (graphParts != null)
                    {
                        for (int j = 0; j < graphParts.Count; j++)
                        {
                            Cartesian3Graph[] graph = graphParts[j].rvxpk;
                            if (graph != null)
                            {
                                List<Geometry> reverseFills = null;
                                // dyclk returns the fill geometries and, through reverseFills, the
                                // reverse-fill geometries of one part. It gets the series' naues
                                // and nauer values, the limit-colour flag (nauex or nauey) and
                                // both fill colours.
                                List<Geometry> fills = this.lmtlq.dyclk(graph, highLowSeriesBase.naues, highLowSeriesBase.nauer, reversed, highLowSeriesBase.nauex || highLowSeriesBase.nauey, highLowSeriesBase.m_fill.m_color, highLowSeriesBase.m_fillReverse.m_color, out reverseFills);
                                fillGeometries.AddRange(fills);
                                reverseFillGeometries.AddRange(reverseFills);
                                if (highLowSeriesBase.m_bLineVisible || highLowSeriesBase.m_bLineVisibleLow)
                                {
                                    bool bLineVisible = highLowSeriesBase.m_bLineVisible;
                                    bool bLineVisibleLow = highLowSeriesBase.m_bLineVisibleLow;
                                    // dycln returns a two-entry list, index 0 the low line and
                                    // index 1 the high line; an entry is null when its line is not
                                    // built, so each is checked before it is added.
                                    List<Geometry> lineGeometries = this.lmtlq.dycln(graph, bLineVisibleLow, bLineVisible, highLowSeriesBase.m_lineStyleLow, highLowSeriesBase.m_lineStyle);
                                    if (lineGeometries[0] != null)
                                    {
                                        lowLineGeometries.Add(lineGeometries[0]);
                                    }
                                    if (lineGeometries[1] != null)
                                    {
                                        highLineGeometries.Add(lineGeometries[1]);
                                    }
                                }
                            }
                            // The continue statements below skip only the points of the current
                            // part; line and fill geometries already gathered for it are kept.
                            if (!highLowSeriesBase.m_bPointsVisibleHigh && !highLowSeriesBase.m_bPointsVisibleLow)
                            {
                                continue;
                            }
                            if (highLowSeriesBase.m_pointStyleHigh == null && highLowSeriesBase.m_pointStyleLow == null)
                            {
                                continue;
                            }
                            RenderingDefinitions.PointFloat[] pointPositionLow = null;
                            int[] pointColorIndices = null;
                            // GetDrawGraphArray gives the high point positions as the return value
                            // and the low positions and per-point colour indices through out
                            // arguments; a null high array skips this part's points.
                            RenderingDefinitions.PointFloat[] pointPositionsHigh = highLowSeriesBase.GetDrawGraphArray(xMin, xMax, lmtct, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, xMin, 1, out pointPositionLow, 0.0, out pointColorIndices);
                            if (pointPositionsHigh == null)
                            {
                                continue;
                            }
                            // AreaSeries never gets low points even when low points are visible.
                            // Both point sets share the series' PointColoringTaget and the same
                            // colour indices.
                            PointShapeStyle lowPointStyle = highLowSeriesBase.m_bPointsVisibleLow ? ((!(highLowSeriesBase is AreaSeries)) ? highLowSeriesBase.m_pointStyleLow : null) : null;
                            PointShapeStyle highPointStyle = highLowSeriesBase.m_bPointsVisibleHigh ? highLowSeriesBase.m_pointStyleHigh : null;
                            PointColoringTarget pointColoringPointTargetHigh = ((IPerPointColoredSeries)highLowSeriesBase).PointColoringTaget;
                            if (lowPointStyle != null)
                            {
                                lowPointGeometries.Add(this.lmtlq.dycld(pointPositionLow, ChartExtensions.ToShapeStyleData(lowPointStyle), pointColoringPointTargetHigh, pointColorIndices));
                            }
                            if (highPointStyle != null)
                            {
                                highPointGeometries.Add(this.lmtlq.dycld(pointPositionsHigh, ChartExtensions.ToShapeStyleData(highPointStyle), pointColoringPointTargetHigh, pointColorIndices));
                            }
                        }
                    }
                    // The clip is the graph area unless one of two rules narrows it. With
                    // m_bLimitYToStackSegment in a Stacked or Segmented layout, it becomes the Y
                    // axis segment band cut to the graph area.
                    highLowSeriesBase.natkq.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
                    RectangleRD clipRect = graphArea;
                    if (highLowSeriesBase.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
                    {
                        RectangleRD rectangle = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                        rectangle.Intersect(graphArea);
                        clipRect = rectangle;
                    }
                    // On a broken X scale in segment 0 with a valid navbn index, the clip becomes
                    // that axis segment's oqoit rectangle instead, replacing any stack-segment
                    // band. With m_bContinuousOverScaleBreak it is widened by the gap of scale
                    // break oqois: oqoit X=100, W=200, gap 10 gives X=100, W=210 normally and
                    // X=90, W=210 on a reversed axis.
                    if (segmentIndex == 0 && axisX.IsBrokenScale(segmentIndex) && 0 <= axisX.navbn && axisX.navbn < axisX.navbq.yxkhn.Count)
                    {
                        AxisSegment axisSegment = axisX.navbq.yxkhn[axisX.navbn];
                        RectangleRD rectangle2 = axisSegment.oqoit;
                        if (highLowSeriesBase.m_bContinuousOverScaleBreak && 0 <= axisSegment.oqois)
                        {
                            float scaleBreakGap = (float)axisX.navcc[axisSegment.oqois].m_dGap;
                            rectangle2.Width += scaleBreakGap;
                            if (axisX.m_bReversed)
                            {
                                rectangle2.X -= scaleBreakGap;
                            }
                        }
                        // The widened rectangle is cut back to the graph area, so the gap never
                        // lets drawing past the area's edges.
                        rectangle2.Intersect(graphArea);
                        clipRect = rectangle2;
                    }
                    Geometry clipGeometry = null;
                    if (highLowSeriesBase.m_aClipAreas != null)
                    {
                        // clipGeometry is built only when the series has clip areas; it takes part
                        // in the masks below and in the step before the lines.
                        clipGeometry = this.MakeClipAreasDrawDataGdi(highLowSeriesBase, xMin, xMax, segmentTop, segmentHeight);
                    }
                    // Limit colouring uses the same two flags that were passed to dyclk. Rectangle
                    // filling is used for every destination except SVG file output.
                    bool useLimitColoring = highLowSeriesBase.nauey || highLowSeriesBase.nauex;
                    bool fillWithRectangles = this.m_dcGDI.botgm != global::ElvaRo.Common.InternalEnums.Destination.FileSVG;
                    if (0 < fillGeometries.Count)
                    {
                        // Without limit colouring the fills are drawn as they are under clipRect.
                        if (!useLimitColoring)
                        {
                            this.lmtlq.dycla(clipRect);
                            this.lmtlq.dycjx(fillGeometries);
                        }
                        else
                        {
                            if (fillWithRectangles)
                            {
                                this.lmtlq.dycla(clipRect);
                            }
                            // With limit colouring the fill geometries, plus clipGeometry when
                            // present, are added between dyckd and dycke. Then
                            // FillHighLowLimitArea paints rectangles, or for SVG output the
                            // geometries get solid m_fill brushes and are drawn under clipRect.
                            this.lmtlq.dyckd();
                            this.AddMaskGeometries(fillGeometries);
                            if (clipGeometry != null)
                            {
                                this.lmtlq.dyckf(clipGeometry);
                            }
                            this.lmtlq.dycke();
                            if (fillWithRectangles)
                            {
                                this.FillHighLowLimitArea(highLowSeriesBase, false);
                            }
                            else
                            {
                                this.lmtlq.dycla(clipRect);
                                foreach (Geometry fillGeometry in fillGeometries)
                                {
                                    fillGeometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(highLowSeriesBase.m_fill.m_color));
                                }
                                this.lmtlq.dycjx(fillGeometries);
                            }
                        }
                    }
                    // dyckg follows each fill stage that used dyckd and dycke, so the reverse-fill
                    // stage starts from the same state as the first one.
                    if (useLimitColoring)
                    {
                        this.lmtlq.dyckg();
                    }
                    // Reverse fills repeat the fill steps with m_fillReverse and reverseFill set
                    // to true.
                    if (0 < reverseFillGeometries.Count)
                    {
                        if (!useLimitColoring)
                        {
                            this.lmtlq.dycla(clipRect);
                            this.lmtlq.dycjx(reverseFillGeometries);
                        }
                        else
                        {
                            if (fillWithRectangles)
                            {
                                this.lmtlq.dycla(clipRect);
                            }
                            this.lmtlq.dyckd();
                            this.AddMaskGeometries(reverseFillGeometries);
                            if (clipGeometry != null)
                            {
                                this.lmtlq.dyckf(clipGeometry);
                            }
                            this.lmtlq.dycke();
                            if (fillWithRectangles)
                            {
                                this.FillHighLowLimitArea(highLowSeriesBase, true);
                            }
                            else
                            {
                                this.lmtlq.dycla(clipRect);
                                foreach (Geometry reverseFillGeometry in reverseFillGeometries)
                                {
                                    reverseFillGeometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(highLowSeriesBase.m_fillReverse.m_color));
                                }
                                this.lmtlq.dycjx(reverseFillGeometries);
                            }
                        }
                    }
                    if (useLimitColoring)
                    {
                        this.lmtlq.dyckg();
                    }
                    // For rectangle filling the clip is set before the clip-area step; for SVG it
                    // is set after, and either way clipRect is in force when lines are drawn.
                    if (fillWithRectangles)
                    {
                        this.lmtlq.dycla(clipRect);
                    }
                    // With clip areas, a geometry covering the whole control (lmtct by lmtcs) is
                    // passed to dyckc and clipGeometry to dyckf between dyckd and dycke, before
                    // lines and points are drawn. dyckg is not called again for this series until
                    // the end of the method.
                    if (clipGeometry != null)
                    {
                        Geometry fullAreaGeometry = this.lmtlq.dyckt(new RectangleRD(0f, 0f, this.lmtct, this.lmtcs), 0.0, ColorRD.White, ColorRD.White, 0.0);
                        this.lmtlq.dyckd();
                        this.lmtlq.dyckc(fullAreaGeometry);
                        this.lmtlq.dyckf(clipGeometry);
                        this.lmtlq.dycke();
                    }
                    if (!fillWithRectangles)
                    {
                        this.lmtlq.dycla(clipRect);
                    }
                    if (0 < lowLineGeometries.Count)
                    {
                        this.lmtlq.dycjx(lowLineGeometries);
                    }
                    if (0 < highLineGeometries.Count)
                    {
                        this.lmtlq.dycjx(highLineGeometries);
                    }
                    // Point geometries exist only when a point flag was set, so this test repeats
                    // the collection rule before drawing low points and then high points.
                    if (highLowSeriesBase.m_bPointsVisibleLow || highLowSeriesBase.m_bPointsVisibleHigh)
                    {
                        if (0 < lowPointGeometries.Count)
                        {
                            this.lmtlq.dycjx(lowPointGeometries);
                        }
                        if (0 < highPointGeometries.Count)
                        {
                            this.lmtlq.dycjx(highPointGeometries);
                        }
                    }
                    // Event markers are drawn last for each series, always for segment 0; that
                    // call sets its own clips with dycla.
                    this.DrawSeriesEventMarkers(xMin, xMax, highLowSeriesBase, 0);
                }
            }
            // After all series the final dyckg and a clip covering the whole control (lmtct by
            // lmtcs) leave the device in a fixed state for whatever draws next.
            this.lmtlq.dyckg();
            this.lmtlq.dycla(new RectangleRD(0f, 0f, this.lmtct, this.lmtcs));
        }

        /// <summary>
        /// Paints the limit colouring for one high-low series over the plot rectangle natrb,
        /// truncated to whole pixels. naues and nauer are used as two screen Y values: their
        /// smaller one is the band top and their difference its height. Example: naues=120 and
        /// nauer=300 give a band at Y=120 with height 180. The fill is m_fillReverse when exactly
        /// one of natkq reversed and reverseFill is true, and m_fill otherwise.
        /// </summary>
        private void FillHighLowLimitArea(HighLowSeriesBase series, bool reverseFill)
        {
            float graphSegmentTop = (float)(series.naues);
            float graphSegmentHeight = (float)(series.nauer);
            int left = (int)this.m_viewXY.natrb.Left;
            int top = (int)this.m_viewXY.natrb.Top;
            int right = (int)this.m_viewXY.natrb.Right;
            int bottom = (int)this.m_viewXY.natrb.Bottom;
            ColorRD highlightColor = series.m_colorSimpleHighlight;
            bool highlighted = series.IsHighlighted();
            // A blinking series uses lmtbz and adds one to lmtcq; a series highlighted any other
            // way, or not highlighted, keeps m_colorSimpleHighlight.
            if (highlighted)
            {
                if (series.m_mouseHighlight == Highlight.Blink)
                {
                    this.lmtcq++;
                    highlightColor = this.lmtbz;
                }
                else
                {
                    highlightColor = series.m_colorSimpleHighlight;
                }
            }
            float limitTop = (graphSegmentTop < graphSegmentHeight) ? graphSegmentTop : graphSegmentHeight;
            float limitHeight = Math.Abs(graphSegmentTop - graphSegmentHeight);
            if (series.m_bUseLimits)
            {
                // Band position and height are cut to whole pixels here, so with naues=120.7 the
                // band starts at Y=120.
                RectangleRD limitArea = new RectangleRD((float)left, (float)(int)limitTop, (float)(right - left), (float)(int)limitHeight);
                if (series.natkq.m_bReversed ^ reverseFill)
                {
                    this.ibivn(limitArea, series.m_fillReverse, false, default(RectangleRD), false, true);
                }
                else
                {
                    this.ibivn(limitArea, series.m_fill, false, default(RectangleRD), false, true);
                }
                // A highlighted series also gets one solid, colour-only fill over the whole plot
                // rectangle, disposed straight after use.
                if (highlighted)
                {
                    Fill fill = new Fill(null);
                    fill.m_color = highlightColor;
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    this.ibivn(this.m_viewXY.natrb, fill, false, default(RectangleRD), false, true);
                    fill.Dispose();
                }
                // Two rectangles go to dyclb, one with naudv and one with naudw, each running half
                // a pixel past its limit line. Example: plot top 50, bottom 400, naues 120, nauer
                // 300 gives, when not reversed, Y 50 to 300.5 with naudv and Y 119.5 to 400.5 with
                // naudw. A reversed axis swaps which plot edge each rectangle starts from.
                if (series.natkq.m_bReversed)
                {
                    this.lmtlq.dyclb(new RectangleRD((float)left, graphSegmentHeight - 0.5f, (float)(right - left), (float)bottom - graphSegmentHeight + 1f), series.naudv);
                    this.lmtlq.dyclb(new RectangleRD((float)left, (float)top, (float)(right - left), graphSegmentTop - (float)top + 0.5f), series.naudw);
                    return;
                }
                this.lmtlq.dyclb(new RectangleRD((float)left, (float)top, (float)(right - left), graphSegmentHeight - (float)top + 0.5f), series.naudv);
                this.lmtlq.dyclb(new RectangleRD((float)left, graphSegmentTop - 0.5f, (float)(right - left), (float)bottom - graphSegmentTop + 1f), series.naudw);
                return;
            }
            else
            {
                // Without limits the whole plot rectangle takes the chosen fill, with no highlight
                // overlay and no dyclb rectangles.
                RectangleRD plotArea = new RectangleRD((float)left, (float)top, (float)(right - left), (float)(bottom - top));
                if (series.natkq.m_bReversed ^ reverseFill)
                {
                    this.ibivn(plotArea, series.m_fillReverse, false, default(RectangleRD), false, true);
                    return;
                }
                this.ibivn(plotArea, series.m_fill, false, default(RectangleRD), false, true);
                return;
            }
        }

        /// <summary>
        /// Forwards one rectangle to lmtlq.dycjy.
        /// </summary>
        private void AddMaskRectangle(RectangleRD rectangle)
        {
            this.lmtlq.dycjy(rectangle);
        }

        /// <summary>
        /// Forwards the whole list to lmtlq.dycjz in one call; DrawHighLowSeries calls it between
        /// dyckd and dycke.
        /// </summary>
        private void AddMaskGeometries(List<ElvaRo.RenderingEngines.Gdi.DrawDataGdi> geometries)
        {
            this.lmtlq.dycjz(geometries);
        }

        /// <summary>
        /// Forwards one geometry to lmtlq.dyckc, the same call DrawHighLowSeries uses for its
        /// full-control geometry.
        /// </summary>
        private void AddMaskGeometry(ElvaRo.RenderingEngines.Gdi.DrawDataGdi geometry)
        {
            this.lmtlq.dyckc(geometry);
        }
        /// <summary>
        /// Draws the view's bar series for one X axis and graph area. A null or empty bar list
        /// draws nothing. Horizontal orientation goes to DrawBarSeriesHorizontalGdi and vertical to
        /// RenderBarSeries, and the optional axisSegment is passed through unchanged; any other
        /// orientation value draws nothing.
        /// </summary>
        private void DrawBarSeries(AxisX axisX, RectangleRD graphArea, AxisSegment axisSegment = null)
        {
            if (this.m_viewXY.m_listBarSeries == null || this.m_viewXY.m_listBarSeries.Count < 1)
            {
                return;
            }
            if (this.m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
            {
                this.DrawBarSeriesHorizontalGdi(axisX, graphArea, axisSegment);
                return;
            }
            if (this.m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
            {
                this.RenderBarSeries(axisX, graphArea, axisSegment);
            }
        }
    }
}
