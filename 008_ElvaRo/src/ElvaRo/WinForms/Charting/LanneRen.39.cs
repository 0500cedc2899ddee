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
using LayeredItem = ElvaRo.RenderingDefinitions.BatchTextDrawItem; // the marker label lists ibjag fills and the GDI device draws (016: List<BatchTextDrawItem>)
using AxisSegment = global::Lcal;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws a series' event markers. An axis check that fails throws ChartException, and a
        /// missing X or Y axis draws nothing. Only PointLineSeriesBase, BlockSeriesBase and
        /// StockSeries supply markers; other series keep an empty list and return.
        /// </summary>
        private void DrawSeriesEventMarkers(double xMin, double xMax, SeriesBaseXY series, int segmentIndex)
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
            // These flags collect results across all markers and are reported once each after
            // drawing.
            bool invalidResolverData = false;
            bool notTrackable = false;
            List<LayeredItem> unclippedMarkers = new List<LayeredItem>();
            List<LayeredItem> clippedMarkers = new List<LayeredItem>();
            IList<SeriesEventMarker> eventMarkers = new List<SeriesEventMarker>();
            // valueResolver stays null for a PointLineSeriesBase that is neither high-low nor
            // progressive single-line, and kyphc then gets null.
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
                else
                {
                    if (series is ProgressiveSingleLineSeriesBase)
                    {
                        valueResolver = new LightningChart.dgjti((series as ProgressiveSingleLineSeriesBase).SolveFromMappingBlock);
                    }
                }
                // Only point-line and block series set fillGraphOnly; stock series keep false.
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
            if (eventMarkers.Count > 0)
            {
                RectangleRD graphRect = this.m_viewXY.natrc;
                int yind = this.ibitf();
                float graphLeft = (float)this.lmtkp;
                float graphRight = (float)(this.lmtct - this.lmtkr);
                AxisX axisX = null;
                double rangeStart = 0.0;
                double rangeEnd = 0.0;
                double rangeOffset = 0.0;
                // axisX is still null here and natkp was checked non-null above, so ibinc always
                // runs. It supplies axisX and rangeOffset and may adjust yind, the graph edges and
                // the range.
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
                    // A marker is queued only when kyphc returns true. When drawSecondMarker is
                    // set, a second marker is queued at the same X using secondMarkerY.
                    if (seriesEventMarker.rspvu(valueResolver, this.m_viewXY, series, axisX, xMin, xMax, segmentIndex, 1, yind, graphLeft, graphRight, graphSegmentStack, graphSegmentStackHeight, rangeOffset, rangeStart, rangeEnd, fillGraphOnly, ref invalidResolverData, ref notTrackable, out drawSecondMarker, out markerX, out markerY, out secondMarkerY))
                    {
                        // Markers are split by m_bClipInsideGraph into two lists. All unclipped
                        // markers are drawn before any clipped ones, whatever the list order.
                        if (!seriesEventMarker.m_bClipInsideGraph)
                        {
                            this.lmtlq.dycla(RectangleRD.Empty);
                            this.ibjag<SeriesMarkerPointShapeStyle>(markerX, markerY, seriesEventMarker, segmentIndex, ref unclippedMarkers, false);
                            if (drawSecondMarker)
                            {
                                this.ibjag<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, seriesEventMarker, segmentIndex, ref unclippedMarkers, false);
                            }
                        }
                        else
                        {
                            this.lmtlq.dycla(graphRect);
                            this.ibjag<SeriesMarkerPointShapeStyle>(markerX, markerY, seriesEventMarker, segmentIndex, ref clippedMarkers, false);
                            if (drawSecondMarker)
                            {
                                this.ibjag<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, seriesEventMarker, segmentIndex, ref clippedMarkers, false);
                            }
                        }
                    }
                }
                // Each batch is drawn with its own clip setting restored: empty for unclipped
                // markers, the graph rectangle for clipped ones.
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

        // DrawSeriesEventMarkers (5 arguments, the Direct3D pass LanneRen.30/.31 and LightningChart.16 call): declared in no 008 piece;
        // joined from 016 LightningChart.30.cs:195 DrawSeriesEventMarkers, written on the names of the GDI twin above (016
        // DrawSeriesEventMarkersGDI): OwnerAndChartValidAndAxesNotNull/SetSubNodeOwners → opjyo/ChangeParentChartNode,
        // CheckAndUpdateSeriesX/YAxis → ContainsX/YAxisIndex, m_axisY/m_axisX → natkq/natkp, CalculateLocation → kyphc (016 passes
        // pageCount where the GDI twin passes 1), DrawEventMarker → RenderMarkerShape (LightningChart.19), HandleChartMessage →
        // ReportChartMessage (the GDI twin's arguments). Engine calls are 016's: m_rd.GetClipRect/SetClipRect/DrawRotatedStringBatch.
        // Left out: 016's m_iNonBindXCoordinate/Y updates (no such field in 008's SeriesEventMarker).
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
                    this.m_rd.SetClipRect(previousClipRect);
                    this.m_rd.DrawRotatedStringBatch(clippedMarkers, false);
                    foreach (BatchTextDrawItem item in clippedMarkers)
                    {
                        item.Dispose();
                    }
                }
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
        /// naues and nauer are used as two Y edges, not as top and height. The smaller one is the
        /// band top and their difference is its height, so 120 and 80 give top 80 and height 40.
        /// </summary>
        private void FillHighLowLimitArea(HighLowSeriesBase series, bool reverseFill)
        {
            float graphSegmentTop = (float)(series.naues);
            float graphSegmentHeight = (float)(series.nauer);
            int left = (int)this.m_viewXY.natrb.Left;
            int top = (int)this.m_viewXY.natrb.Top;
            int right = (int)this.m_viewXY.natrb.Right;
            int bottom = (int)this.m_viewXY.natrb.Bottom;
            // The color stays naudu unless the series is blinking, in which case lmtbz is used and
            // lmtcq is incremented.
            ColorRD highlightColor = series.m_colorSimpleHighlight;
            bool highlighted = series.IsHighlighted();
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
                // The band top and height are truncated to whole pixels before filling.
                RectangleRD limitArea = new RectangleRD((float)left, (float)(int)limitTop, (float)(right - left), (float)(int)limitHeight);
                // The fill is chosen by XOR. A reversed Y axis on the reverse pass uses m_fill,
                // and a normal axis on the reverse pass uses m_fillReverse.
                if (series.natkq.m_bReversed ^ reverseFill)
                {
                    this.ibivn(limitArea, series.m_fillReverse, false, default(RectangleRD), false, true);
                }
                else
                {
                    this.ibivn(limitArea, series.m_fill, false, default(RectangleRD), false, true);
                }
                if (highlighted)
                {
                    // This temporary Fill is disposed right after use.
                    Fill fill = new Fill((IChartNode)null);
                    fill.m_color = highlightColor;
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    // When highlighted, the whole natrb area is covered with a solid highlight
                    // fill after the band.
                    this.ibivn(this.m_viewXY.natrb, fill, false, default(RectangleRD), false, true);
                    fill.Dispose();
                }
                // The outer rectangles overlap the band edges by half a pixel and run one pixel
                // past the bottom. With top 0, bottom 400, naues 300 and nauer 100, naudv covers
                // 0..100.5 and naudw covers 299.5..400.5. A reversed axis swaps the sides.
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
                // Without limits, the whole natrb rectangle is filled with a single fill.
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

        private void AddMaskRectangle(RectangleRD rectangle)
        {
            this.lmtlq.dycjy(rectangle);
        }

        private void AddMaskGeometries(List<ElvaRo.RenderingEngines.Gdi.DrawDataGdi> geometries)
        {
            this.lmtlq.dycjz(geometries);
        }

        private void AddMaskGeometry(ElvaRo.RenderingEngines.Gdi.DrawDataGdi geometry)
        {
            this.lmtlq.dyckc(geometry);
        }
        /// <summary>
        /// Routes bar drawing by orientation. Nothing is drawn when there are no bar series or when
        /// the orientation is neither Horizontal nor Vertical.
        /// </summary>
        private void DrawBarSeries(AxisX axisX, RectangleRD graphArea, AxisSegment axisSegment = null)
        {
            if (this.m_viewXY.m_listBarSeries == null || this.m_viewXY.m_listBarSeries.Count < 1)
            {
                return;
            }
            if (this.m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
            {
                this.ibjat(axisX, graphArea, axisSegment);
                return;
            }
            if (this.m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
            {
                this.RenderBarSeries(axisX, graphArea, axisSegment);
            }
        }
    }
}
