/*
 * Draws cursor tracking and high-low or area series fills, hit-tests a pixel against the chart
 * size, and renders the whole XY view through a GDI device context. DrawCursorTrackingForSeries is
 * called once per series for a cursor. Through its ref parameters it keeps the data X nearest to
 * the cursor across all those calls. It then either draws a horizontal hair-cross band or adds a
 * point to the caller's list. RenderViewXY builds a new m_rdGDI device for its target, and the
 * cursor drawing uses that device when drawToChart is false. It draws in a fixed layer order:
 * background, map, grids behind, series pages, grids in front, axes, titles, legends, overlays. In
 * a finally block it restores the destination and any DPI-scaled size fields.
 */
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
namespace ElvaRo.WPF.Charting
{
    #region Custom namespace imports
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Controls;
    using ElvaRo.WPF.Charting.SeriesXY;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.Views.ViewXY;
    using ElvaRo.RenderingDefinitions;
    using Views;
    using System.Windows.Threading;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using WpfImage = System.Windows.Controls.Image;
    using System.Security.Cryptography;
    using System.Collections;
    using System.Windows.Resources;
    using System.Linq;
    using System.Net.Http;
    #endregion

    #region Type redirects

    ///<summary>Chart control.</summary>
	[Description("Chart control.")]
	[DefaultProperty("ChartBackground")]
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
        /// <summary>
        /// Handles one series for one cursor and works on the solve result that matches the series
        /// kind: digitalResult for DigitalLineSeries, lineResult for all others. nearestFound,
        /// nearestValue and nearestDistance carry over between calls, so once all series have been
        /// handled the caller has the data X closest to cursorValue. trackX is a pixel X that is
        /// both read and written. With drawToChart true the hair-cross is drawn on m_rd; otherwise
        /// it is drawn on m_rdGDI.
        /// </summary>
        private void DrawCursorTrackingForSeries(AxisX axisX, double axisMin, double axisMax, LineSeriesCursor cursor, List<ElvaRo.RenderingDefinitions.PointInt> trackPoints, ref bool nearestFound, ref double nearestValue, double cursorValue, ref double nearestDistance, SeriesBaseXY series, ColorRD backgroundColor, ref float trackX, ref LineSeriesCoordinateSolveResult lineResult, ref DigitalLineSeriesCoordinateSolveResult digitalResult, bool drawToChart = true)
        {
            bool isDigital = series is DigitalLineSeries;
            // A series whose solve did not return OK is skipped entirely: nothing is drawn and the
            // nearest-value outputs are left unchanged.
            if (isDigital && digitalResult.SolveStatus != LineSeriesSolveStatus.OK)
            {
                return;
            }
            if (!isDigital && lineResult.SolveStatus != LineSeriesSolveStatus.OK)
            {
                return;
            }
            // In snap mode each series kind replaces the solver's index with a nearby data sample,
            // sets top and bottom to that sample's single Y pixel, and offers the sample's X as a
            // nearest-value candidate.
            if (cursor.m_bSnapToPoints)
            {
                bool singlePoint;
                float coordTop, coordBottom;
                int trackY;
                if (series is PointLineSeries)
                {
                    PointLineSeries pointLineSeries = series as PointLineSeries;
                    // The solver's MinIndex is the starting point of the search; -1 means it found
                    // no point, so the series is skipped.
                    int startIndex = lineResult.MinIndex;
                    int nearestIndex = startIndex;
                    if (startIndex == -1)
                    {
                        return;
                    }
                    // Reads X from the plain point array or from the points-with-errors array,
                    // depending on m_pointsType. The same choice is made at every access below.
                    double minDistance = pointLineSeries.m_pointsType == PointsType.Points ? Math.Abs(pointLineSeries.m_points[startIndex].X - cursor.m_dXValue) : Math.Abs(pointLineSeries.m_pointsWithErrors[startIndex].X - cursor.m_dXValue);
                    float top, bottom;
                    double pointX, distance;
                    // Scans forward only while each point is strictly closer than the best so far,
                    // and stops early on an exact hit. For example, with the cursor at 5.2 and
                    // points at X 3, 4, 5, 6 starting at index 0, the distances are 2.2, 1.2, 0.2
                    // and 0.8. The scan picks index 2 and stops at index 3. If the start distance
                    // is already zero, the loop is skipped.
                    if (0d < minDistance)
                    {
                        for (int index = lineResult.MinIndex + 1; index < pointLineSeries.m_iPointCount; index++)
                        {
                            double dist = pointLineSeries.m_pointsType == PointsType.Points ? Math.Abs(pointLineSeries.m_points[index].X - cursor.m_dXValue) : Math.Abs(pointLineSeries.m_pointsWithErrors[index].X - cursor.m_dXValue);
                            if (!(dist < minDistance))
                            {
                                break;
                            }
                            minDistance = dist;
                            nearestIndex = index;
                            if (dist == 0d)
                            {
                                break;
                            }
                        }
                    }
                    top = lineResult.CoordTop;
                    bottom = lineResult.CoordBottom;
                    // MinIndex always becomes the scanned index. NearestX is recomputed from that
                    // point's X in pixels.
                    lineResult.MinIndex = nearestIndex;
                    if (pointLineSeries.m_pointsType == PointsType.Points)
                    {
                        top = bottom = pointLineSeries.m_axisY.ValueToCoordNonDPI(pointLineSeries.m_points[nearestIndex].Y);
                        lineResult.NearestX = (int)pointLineSeries.m_axisX.ValueToCoordPx(pointLineSeries.m_points[nearestIndex].X, false, null);
                    }
                    else
                    {
                        top = bottom = pointLineSeries.m_axisY.ValueToCoordNonDPI(pointLineSeries.m_pointsWithErrors[nearestIndex].Y);
                        lineResult.NearestX = (int)pointLineSeries.m_axisX.ValueToCoordPx(pointLineSeries.m_pointsWithErrors[nearestIndex].X, false, null);
                    }
                    // Top, bottom and PointCount are written back only when the scan moved past
                    // the start index. Otherwise the solver's own top and bottom span is kept.
                    if (startIndex != lineResult.MinIndex)
                    {
                        lineResult.CoordTop = top;
                        lineResult.CoordBottom = bottom;
                        lineResult.PointCount = 1;
                    }
                    pointX = (pointLineSeries.m_pointsType == PointsType.Points ? pointLineSeries.m_points[lineResult.MinIndex].X : pointLineSeries.m_pointsWithErrors[lineResult.MinIndex].X);
                    distance = Math.Abs(cursorValue - pointX);
                    // A candidate replaces the shared nearest value when no value has been found
                    // yet or when it is strictly closer. On a tie, the value from an earlier
                    // series is kept.
                    if (!nearestFound || distance < nearestDistance)
                    {
                        nearestFound = true;
                        nearestValue = pointX;
                        nearestDistance = distance;
                    }
                }
                else if (series is SampleDataSeries)
                {
                    SampleDataSeries sampleSeries = series as SampleDataSeries;
                    // Rounds to the nearest sample by adding 0.5 before the integer cast. With
                    // first timestamp 0 and 100 Hz, a cursor at 0.123 gives 12.3 + 0.5 = 12.8, so
                    // sample 12. A cursor at 0.127 gives 13.2, so sample 13.
                    int sampleIndex = (int)((cursor.m_dXValue - sampleSeries.m_dFirstSampleTimeStamp) * sampleSeries.m_dSamplingFrequency + 0.5);
                    // Nothing is recomputed when the solve already landed on this sample. The
                    // nearest-value outputs are updated afterwards in either case.
                    if (lineResult.MinIndex != sampleIndex && 0 <= sampleIndex && sampleIndex < sampleSeries.m_iPointCount)
                    {
                        // The pixel X is computed from the sample's own time, index / frequency +
                        // first timestamp, so the track lands exactly on the sample and not on the
                        // cursor.
                        lineResult.NearestX = (float)Math.Round(axisX.ValueToCoordPx(sampleIndex / sampleSeries.m_dSamplingFrequency + sampleSeries.m_dFirstSampleTimeStamp, axisMin, axisMax));
                        lineResult.MinIndex = sampleIndex;
                        // Samples come from the double array or the single array, depending on
                        // m_enumSampleFormat.
                        if (sampleSeries.m_enumSampleFormat == SampleFormat.DoubleFloat)
                        {
                            lineResult.CoordTop = lineResult.CoordBottom = sampleSeries.m_axisY.ValueToCoord(sampleSeries.m_aSamplesDouble[sampleIndex], false);
                        }
                        else
                        {
                            lineResult.CoordTop = lineResult.CoordBottom = sampleSeries.m_axisY.ValueToCoord(sampleSeries.m_aSamplesSingle[sampleIndex], false);
                        }
                        lineResult.PointCount = 1;
                    }
                    // The candidate uses MinIndex whether it was just set or came from the solver.
                    // It is skipped when that index is outside the sample count.
                    if (0 <= lineResult.MinIndex && lineResult.MinIndex < sampleSeries.m_iPointCount)
                    {
                        double sampleX = lineResult.MinIndex / sampleSeries.m_dSamplingFrequency + sampleSeries.m_dFirstSampleTimeStamp;
                        double distance = Math.Abs(cursorValue - sampleX);
                        if (!nearestFound || distance < nearestDistance)
                        {
                            nearestFound = true;
                            nearestValue = sampleX;
                            nearestDistance = distance;
                        }
                    }
                }
                else if (isDigital)
                {
                    DigitalLineSeries digitalSeries = series as DigitalLineSeries;
                    // The index is truncated, not rounded. The choice between this sample and the
                    // next is then made in pixels. For example, at 10 Hz with first timestamp 0, a
                    // cursor at 0.37 gives index 3, and the pixel positions of samples 3 and 4 are
                    // compared against the solver's NearestX.
                    long digitalIndex = (long)((cursor.m_dXValue - digitalSeries.m_dFirstSampleTimeStamp) * digitalSeries.m_dSamplingFrequency);
                    // The check covers digitalIndex; at the last sample it is kept below, since
                    // digitalIndex + 1 would equal the count.
                    if (0L <= digitalIndex && digitalIndex < digitalSeries.m_nMMCount)
                    {
                        float coordAtIndex = (float)Math.Round(axisX.ValueToCoordPx(digitalIndex / digitalSeries.m_dSamplingFrequency + digitalSeries.m_dFirstSampleTimeStamp, axisMin, axisMax));
                        float coordAtNext = (float)Math.Round(axisX.ValueToCoordPx((digitalIndex + 1L) / digitalSeries.m_dSamplingFrequency + digitalSeries.m_dFirstSampleTimeStamp, axisMin, axisMax));
                        // Sample index is chosen only when it is strictly closer in pixels. A tie
                        // goes to index + 1.
                        if (digitalIndex + 1L >= digitalSeries.m_nMMCount || Math.Abs(coordAtIndex - digitalResult.NearestX) < Math.Abs(coordAtNext - digitalResult.NearestX))
                        {
                            digitalResult.MinIndex = digitalIndex;
                        }
                        else
                        {
                            digitalResult.MinIndex = digitalIndex + 1L;
                        }
                        double sampleX = digitalResult.MinIndex / digitalSeries.m_dSamplingFrequency + digitalSeries.m_dFirstSampleTimeStamp;
                        // The Y value is shifted by m_dOffset before it is converted, so the track
                        // follows the drawn, offset trace.
                        double sampleY = digitalSeries.GetDataPoint(digitalResult.MinIndex).Y;
                        digitalResult.CoordTop = digitalResult.CoordBottom = digitalSeries.m_axisY.ValueToCoord(sampleY + digitalSeries.m_dOffset, false);
                        digitalResult.PointCount = 1L;
                        double distance = Math.Abs(cursorValue - sampleX);
                        if (!nearestFound || distance < nearestDistance)
                        {
                            nearestFound = true;
                            nearestValue = sampleX;
                            nearestDistance = distance;
                        }
                    }
                }
                else if (series is SampleDataBlockSeries)
                {
                    SampleDataBlockSeries blockSeries = series as SampleDataBlockSeries;
                    // Uses the same neighbour comparison as the digital branch, but with int
                    // indices and lineResult.
                    int blockIndex = (int)((cursor.m_dXValue - blockSeries.m_dFirstSampleTimeStamp) * blockSeries.m_dSamplingFrequency);
                    // blockIndex is checked against the count; at the last sample it is kept
                    // below, since blockIndex + 1 would equal the count.
                    if (0 <= blockIndex && blockIndex < blockSeries.m_iPointCount)
                    {
                        float coordAtIndex = (float)Math.Round(axisX.ValueToCoordPx(blockIndex / blockSeries.m_dSamplingFrequency + blockSeries.m_dFirstSampleTimeStamp, axisMin, axisMax));
                        float coordAtNext = (float)Math.Round(axisX.ValueToCoordPx((blockIndex + 1) / blockSeries.m_dSamplingFrequency + blockSeries.m_dFirstSampleTimeStamp, axisMin, axisMax));
                        if (blockIndex + 1 >= blockSeries.m_iPointCount || Math.Abs(coordAtIndex - lineResult.NearestX) < Math.Abs(coordAtNext - lineResult.NearestX))
                        {
                            lineResult.MinIndex = blockIndex;
                        }
                        else
                        {
                            lineResult.MinIndex = blockIndex + 1;
                        }
                        double sampleX = lineResult.MinIndex / blockSeries.m_dSamplingFrequency + blockSeries.m_dFirstSampleTimeStamp;
                        double sampleY;
                        // GetValueAtIndex supplies the Y value for the chosen index, and m_dOffset
                        // is added before conversion, as for digital series.
                        blockSeries.GetValueAtIndex(lineResult.MinIndex, out sampleY);
                        lineResult.CoordTop = lineResult.CoordBottom = blockSeries.m_axisY.ValueToCoord(sampleY + blockSeries.m_dOffset, false);
                        lineResult.PointCount = 1;
                        double distance = Math.Abs(cursorValue - sampleX);
                        if (!nearestFound || distance < nearestDistance)
                        {
                            nearestFound = true;
                            nearestValue = sampleX;
                            nearestDistance = distance;
                        }
                    }
                }
                else if (series is LiteLineSeries)
                {
                    // The status was already checked as OK on entry, so the point is read at the
                    // solver's MinIndex without any further snapping.
                    LiteLineSeries liteSeries = series as LiteLineSeries;
                    int pointIndex;
                    PointDouble2D point = new PointDouble2D(double.NaN, double.NaN);
                    int segmentIndex, segmentStart;
                    if (lineResult.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        segmentIndex = 0;
                        segmentStart = 0;
                        pointIndex = lineResult.MinIndex;
                        point = liteSeries.GetPointAtIndex(pointIndex);
                    }
                    else
                    {
                        int indexInSegment;
                        pointIndex = liteSeries.GetIndexBelowOrAtX(cursor.m_dXValue, out segmentIndex, out indexInSegment);
                        segmentStart = liteSeries.m_aSampleIndex[segmentIndex];
                    }
                    if (0 <= pointIndex && pointIndex < liteSeries.m_iPointCount)
                    {
                        if (lineResult.SolveStatus != LineSeriesSolveStatus.OK)
                        {
                            liteSeries.GetPointAtIndex(pointIndex, ref segmentIndex, ref segmentStart, out point);
                        }
                        // Top and bottom collapse to one Y pixel that includes m_dOffset, and
                        // PointCount is set to 1 to mark a single point.
                        lineResult.CoordTop = lineResult.CoordBottom = liteSeries.m_axisY.ValueToCoord(point.Y + liteSeries.m_dOffset, false);
                        lineResult.PointCount = 1;
                        double pointX = point.X;
                        double distance = Math.Abs(cursorValue - pointX);
                        if (!nearestFound || distance < nearestDistance)
                        {
                            nearestFound = true;
                            nearestValue = pointX;
                            nearestDistance = distance;
                        }
                    }
                }
                singlePoint = false;
                if (cursor.m_bSnapToPoints)
                {
                    // trackX is taken from the snapped result's NearestX, read from the result
                    // that matches the series kind.
                    if (isDigital)
                    {
                        trackX = digitalResult.NearestX;
                    }
                    else
                    {
                        trackX = lineResult.NearestX;
                    }
                }
                else if (isDigital)
                {
                    if (digitalResult.PointCount == 1L)
                    {
                        singlePoint = true;
                    }
                }
                else if (lineResult.PointCount == 1)
                {
                    singlePoint = true;
                }
                var _ = series.m_axisY;
                if (isDigital)
                {
                    coordTop = digitalResult.CoordTop;
                    coordBottom = digitalResult.CoordBottom;
                }
                else
                {
                    coordTop = lineResult.CoordTop;
                    coordBottom = lineResult.CoordBottom;
                }
                // GetDownBelowMouseX returns the Y pixel used for tracking. Because trackX is
                // passed by ref, it may also change the tracking X.
                trackY = series.GetDownBelowMouseX(ref trackX, isDigital, lineResult, digitalResult, singlePoint, axisMin, axisMax, null);
                // Hair-cross tracking draws a horizontal band as a rectangle. Its default top is
                // the midpoint between the top and bottom coordinates.
                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float lineWidth = 1f;
                    float lineTop = (coordTop + coordBottom) / 2f;
                    if (singlePoint)
                    {
                        lineTop = trackY;
                    }
                    // When the Y range is indicated, the band spans from top to bottom with a
                    // minimum height of one pixel. For example, top 120 and bottom 120.4 give 0.4,
                    // which is raised to 1.
                    if (cursor.m_bIndicateTrackYRange)
                    {
                        lineWidth = coordBottom - coordTop;
                        if (singlePoint)
                        {
                            lineTop = trackY;
                        }
                        else
                        {
                            lineTop = coordTop;
                        }
                        if (lineWidth < 1f)
                        {
                            lineWidth = 1f;
                        }
                    }
                    else if (cursor.m_bThinHairCross)
                    {
                        lineWidth = 1f;
                    }
                    else
                    {
                        // A styled line is centred on its Y position. For example, width 3 at Y
                        // 100 gives a top of 98.5.
                        lineWidth = (float)cursor.m_lineStyle.m_dWidth;
                        if (singlePoint)
                        {
                            lineTop = trackY - (lineWidth / 2);
                        }
                        else
                        {
                            lineTop = coordTop - (lineWidth / 2f);
                        }
                    }
                    // The band starts at the left margin and is rbixd minus both margins wide. For
                    // example, with rbixd 800 and margins 60 and 20, it starts at x 60 and is 720
                    // wide.
                    RectangleRD lineRect = new RectangleRD((float)m_viewXY.m_iMarginLeft, lineTop, (float)(rbixd - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), lineWidth);
                    ColorRD lineColor;
                    if (cursor.m_bHairCrossColorMixing)
                    {
                        // With colour mixing, the line colour is passed through CalculateGradient
                        // with the background colour and 40. Otherwise the line colour is used
                        // unchanged.
                        lineColor = cursor.m_lineStyle.m_color.CalculateGradient(backgroundColor, 40d);
                    }
                    else
                    {
                        lineColor = cursor.m_lineStyle.m_color;
                    }
                    // drawToChart selects the device: m_rd when true, otherwise the render target
                    // wrapper m_rdGDI.
                    if (drawToChart)
                    {
                        m_rd.DrawRect(lineRect, lineColor);
                        return;
                    }
                    m_rdGDI.DrawRect(lineRect, lineColor);
                    return;
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                {
                    // Point tracking only collects the pixel in trackPoints. Nothing is drawn
                    // here; any other cursor style draws nothing in this method.
                    trackPoints.Add(new ElvaRo.RenderingDefinitions.PointInt((int)trackX, trackY));
                    return;
                }
            }
            else
            {
                // Without snapping, no nearest-value update happens. GetDownBelowMouseX is called
                // with the single-point flag set to true.
                int trackY = series.GetDownBelowMouseX(ref trackX, isDigital, lineResult, digitalResult, true, axisMin, axisMax, null);
                // int.MinValue signals that no Y was found, so nothing is drawn or collected.
                if (trackY == int.MinValue)
                {
                    return;
                }
                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float lineWidth = 1f;
                    // The band is centred on trackY unless one of the options below moves or
                    // resizes it.
                    float lineTop = trackY;
                    if (cursor.m_bIndicateTrackYRange)
                    {
                        // The range comes from the result that matches the series type, as in the
                        // snapped branch above.
                        lineWidth = isDigital ? digitalResult.CoordBottom - digitalResult.CoordTop : lineResult.CoordBottom - lineResult.CoordTop;
                        lineTop = isDigital ? digitalResult.CoordTop : lineResult.CoordTop;
                        if (lineWidth < 1f)
                        {
                            lineWidth = 1f;
                        }
                    }
                    else if (cursor.m_bThinHairCross)
                    {
                        lineWidth = 1f;
                    }
                    else
                    {
                        // A styled line is centred on trackY, so a width of 4 at Y 50 starts at
                        // 48.
                        lineWidth = (float)cursor.m_lineStyle.m_dWidth;
                        lineTop = trackY - (lineWidth / 2);
                    }
                    // The band geometry and colour rules match the snapped branch: it spans from
                    // the left margin to rbixd minus the right margin.
                    RectangleRD lineRect = new RectangleRD((float)m_viewXY.m_iMarginLeft, lineTop, (float)(rbixd - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), lineWidth);
                    ColorRD lineColor;
                    if (cursor.m_bHairCrossColorMixing)
                    {
                        lineColor = cursor.m_lineStyle.m_color.CalculateGradient(backgroundColor, 40d);
                    }
                    else
                    {
                        lineColor = cursor.m_lineStyle.m_color;
                    }
                    if (drawToChart)
                    {
                        m_rd.DrawRect(lineRect, lineColor);
                        return;
                    }
                    m_rdGDI.DrawRect(lineRect, lineColor);
                    return;
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                {
                    trackPoints.Add(new ElvaRo.RenderingDefinitions.PointInt((int)trackX, trackY));
                }
            }
        }

        /// <summary>
        /// Collects the visible high-low series bound to axisX, then the visible area series bound
        /// to it, in that order, and renders them together. It does nothing when m_rd is null or
        /// when pass is outside 0 to 1, and it renders nothing when no series matches.
        /// </summary>
        private void DrawHighLowAndAreaSeries(AxisX axisX, double axisMin, double axisMax, int pass, double value, int index)
        {
            if (m_rd == null)
            {
                return;
            }
            if (pass < 0 || pass > 1)
            {
                return;
            }
            IList<HighLowSeriesBase> seriesList = new List<HighLowSeriesBase>();
            int highLowCount, areaCount;
            {
                highLowCount = m_viewXY.m_listHighLowSeries.Count;
                int i = 0;
                for (; i < highLowCount; i++)
                {
                    HighLowSeries highLow = m_viewXY.m_listHighLowSeries[i];
                    if (highLow.m_axisX == axisX && highLow.m_bVisible)
                    {
                        seriesList.Add(highLow);
                    }
                }
            }
            {
                areaCount = m_viewXY.m_listAreaSeries.Count;
                int j = 0;
                for (; j < areaCount; j++)
                {
                    AreaSeries area = m_viewXY.m_listAreaSeries[j];
                    if (area.m_axisX == axisX && area.m_bVisible)
                    {
                        seriesList.Add(area);
                    }
                }
            }
            // An empty list skips the render call, so axes without these series cost nothing more.
            if (0 < seriesList.Count)
            {
                RenderHighLowSeries(seriesList, index, value, pass, axisMin, axisMax);
            }
        }

        /// <summary>
        /// Renders the list that GetHighLowSeriesOfAxisX gives for axisX, using the overload that
        /// takes the axis and a false flag. The m_rd null check and the pass range of 0 to 1 are
        /// the same as in DrawHighLowAndAreaSeries.
        /// </summary>
        private void DrawHighLowSeriesOfAxis(AxisX axisX, double axisMin, double axisMax, int pass, double value, int index)
        {
            if (m_rd == null)
            {
                return;
            }
            if (pass < 0 || pass > 1)
            {
                return;
            }
            IList<HighLowSeriesBase> seriesList = m_viewXY.GetHighLowSeriesOfAxisX(axisX);
            if (0 < seriesList.Count)
            {
                RenderHighLowSeries(seriesList, pass, axisX, axisMin, axisMax, false, index);
            }
        }

        /// <summary>
        /// Fills the graph area rbluo for one series. When limits are used, it fills the band
        /// between the two pixel values rbnkr and rbnkq and draws rectangles in rbnju and rbnjv
        /// outside the band. A highlighted series also gets a solid overlay.
        /// </summary>
        private void DrawHighLowSeriesArea(HighLowSeriesBase series, bool reversed)
        {
            float high = series.rbnkr;
            float low = series.rbnkq;
            int left = (int)m_viewXY.rbluo.Left;
            int top = (int)m_viewXY.rbluo.Top;
            int right = (int)m_viewXY.rbluo.Right;
            int bottom = (int)m_viewXY.rbluo.Bottom;
            ColorRD highlightColor = series.rbnjt;
            bool highlighted = series.IsHighlighted();
            // While highlighted, Blink mode increments rbixa and uses the rbiwj colour; every
            // other mode uses the series colour rbnjt.
            if (highlighted)
            {
                if (series.m_mouseHighlight == Highlight.Blink)
                {
                    rbixa++;
                    highlightColor = rbiwj;
                }
                else
                {
                    highlightColor = series.rbnjt;
                }
            }
            // Stores whether this draw was highlighted.
            series.m_bIsDrawnHighlighted = highlighted;
            // The band's top is the smaller pixel value and its height is the absolute difference.
            // For example, high 80 and low 200 give top 80 and height 120.
            float limitTop = high < low ? high : low;
            float limitHeight = Math.Abs(high - low);
            if (series.m_bUseLimits)
            {
                RectangleRD limitRect = new RectangleRD(left, limitTop, right - left, limitHeight);
                // The XOR picks m_fillReverse when exactly one of the axis flag and the reversed
                // parameter is set. If both are set, or neither, the normal fill is used.
                if (series.m_axisY.m_bReversed ^ reversed)
                {
                    FillShape(limitRect, series.m_fillReverse, false, m_viewXY.rblup);
                }
                else
                {
                    FillShape(limitRect, series.m_fill, false, m_viewXY.rblup);
                }
                if (highlighted)
                {
                    // A temporary solid fill is built for the overlay and disposed right after the
                    // call.
                    Fill highlightFill = new Fill(null);
                    highlightFill.m_color = highlightColor;
                    highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
                    highlightFill.m_enumGradientFillType = GradientFill.Solid;
                    FillShape(m_viewXY.rbluo, highlightFill, false, RectangleRD.Empty);
                    highlightFill.Dispose();
                }
                // On a reversed Y axis, the rbnju rectangle runs from low down to bottom and the
                // rbnjv rectangle from top down to high. On a normal axis, rbnju covers top to low
                // and rbnjv covers high to bottom. The +1 and +0.5 extend some edges by part of a
                // pixel.
                if (series.m_axisY.m_bReversed)
                {
                    m_rd.DrawRect(new RectangleRD(left, low, right - left, bottom - low + 1f), series.rbnju);
                    m_rd.DrawRect(new RectangleRD(left, top, right - left, high - top + 0.5f), series.rbnjv);
                }
                else
                {
                    m_rd.DrawRect(new RectangleRD(left, top, right - left, low - top), series.rbnju);
                    m_rd.DrawRect(new RectangleRD(left, high, right - left, bottom - high + 1f), series.rbnjv);
                }
            }
            else
            {
                // Without limits, the whole graph rectangle is filled, with the same fill choice
                // rule.
                RectangleRD graphRect = new RectangleRD(left, top, right - left, bottom - top);
                if (series.m_axisY.m_bReversed ^ reversed)
                {
                    FillShape(graphRect, series.m_fillReverse, false, m_viewXY.rblup);
                }
                else
                {
                    FillShape(graphRect, series.m_fill, false, m_viewXY.rblup);
                }
            }
            if (highlighted)
            {
                Fill overlayFill = new Fill(null);
                overlayFill.m_color = highlightColor;
                overlayFill.m_enumStyle = RectFillStyle.ColorOnly;
                overlayFill.m_enumGradientFillType = GradientFill.Solid;
                FillShape(m_viewXY.rbluo, overlayFill, false, m_viewXY.rblup);
                overlayFill.Dispose();
            }
        }

        /// <summary>
        /// Bounds are inclusive at both ends. For example, x equal to rbixd still counts as over,
        /// and x equal to -1 does not.
        /// </summary>
        public bool IsPositionOver(int x, int y)
        {
            return x >= 0 && x <= rbixd && y >= 0 && y <= rbixc;
        }

        /// <summary>
        /// Renders the XY view into renderTarget with a new GDI device. It exits early when the
        /// view is missing or has no axes, when the graph area is empty, on feature gating, after a
        /// zoom-pan aspect update, or when no X axis has visible data. The finally block still
        /// restores state on those early exits.
        /// </summary>
        private void RenderViewXY(global::ElvaRo.RenderingEngines.Gdi.DeviceContext renderTarget)
        {
            if (m_viewXY == null)
            {
                return;
            }
            m_viewXY.SetNewParent(this);
            // At least one X axis and one Y axis are required; otherwise nothing is drawn.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
            {
                return;
            }
            int layoutCount = rbjfj;
            int yAxisCount = rbjfp;
            ChartUpdateTypes updateType;
            // The update status is copied into the render options, when they exist, before any
            // drawing.
            GetChartRenderingUpdateStatus(out updateType);
            if (m_renderOptions != null)
            {
                m_renderOptions.UpdateType = updateType;
            }
            ResetTitlePosition();
            // The previous destination is saved here and passed to rbjzw in the finally block.
            ElvaRo.Common.InternalEnums.Destination previousRenderType = rbiwq;
            // The current size fields are saved in rbixh and rbixg so the finally block can
            // restore them after any SVG scaling.
            rbixh = rbixd;
            rbixg = rbixc;
            // Scaling applies only to SVG file output and is triggered by DpiXFactor alone; the Y
            // size is divided by DpiYFactor. For example, 1200 pixels at factor 1.5 becomes 800.
            bool scaleDpi = renderTarget.m_destination == ElvaRo.Common.InternalEnums.Destination.FileSVG && DpiHelper.DpiXFactor != 1f;
            if (scaleDpi)
            {
                rbixd = (int)(rbixd / DpiHelper.DpiXFactor);
                rbixc = (int)(rbixc / DpiHelper.DpiYFactor);
                rbixe = rbixd;
                rbixf = rbixc;
            }
            try
            {
                // Each call replaces m_rdGDI with a device bound to this target. Code that runs
                // later, such as cursor drawing with drawToChart false, uses this device.
                m_rdGDI = new global::ElvaRo.RenderingEngines.Gdi.RenderDeviceGDIPlus(renderTarget, this);
                rbjfw = renderTarget;
                rbjid(m_rdGDI);
                rbiwq = renderTarget.m_destination;
                if (m_viewXY.m_autoLabelLocator != null)
                {
                    m_viewXY.m_autoLabelLocator.m_bRecalculate = true;
                }
                m_rdGDI.m_bExportBitmapsWithSVG = false;
                rbjgb = RectangleRD.Empty;
                // The title size is measured again unless the user has dragged the title.
                if (m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser)
                {
                    m_title.rbnbf = AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, rbjbe).ToRenderingType();
                }
                // Resources are released for an engine change because drawing now goes through the
                // new GDI device.
                ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                bool marginsChanged = false;
                bool firstPass = true;
                YAxesLayout yAxesLayout;
                AxisLayout axisLayout;
                bool layoutChanged, layoutFlag;
                UpdateViewXYState(ref marginsChanged, ref firstPass, layoutCount, yAxisCount, out yAxesLayout, out axisLayout, out layoutChanged, out layoutFlag);
                rbjct.rbllo(m_viewXY, rbjbe, rbixd, rbixc, 5, rbjaj);
                // The rblup height is zeroed before the axis layout; rblup is filled from rbluo
                // further down.
                m_viewXY.rblup.Height = 0f;
                LayoutViewXYAxes(layoutCount, yAxisCount, yAxesLayout, axisLayout, layoutChanged, false);
                rbiwh = true;
                // Print output is shifted to m_rectForVectorPrint. Every other destination is
                // clipped to rbjgb, cleared and has its transforms reset.
                if (rbiwq == ElvaRo.Common.InternalEnums.Destination.Print)
                {
                    if (m_rdGDI.m_graphics != null)
                    {
                        m_rdGDI.m_graphics.TranslateTransform(m_rectForVectorPrint.X, (float)(int)m_rectForVectorPrint.Y);
                    }
                    if (m_rdGDI.m_graphicsSVG != null)
                    {
                        m_rdGDI.m_graphicsSVG.TranslateTransform((float)(int)m_rectForVectorPrint.X, (float)(int)m_rectForVectorPrint.Y);
                    }
                }
                else
                {
                    m_rdGDI.SetClipRect(rbjgb);
                    m_rdGDI.Clear(m_iColorRenderDeviceClear);
                    if (m_rdGDI.m_graphics != null)
                    {
                        m_rdGDI.m_graphics.ResetTransform();
                    }
                    if (m_rdGDI.m_graphicsSVG != null)
                    {
                        m_rdGDI.m_graphicsSVG.ResetTransform();
                    }
                }
                // The graph area is taken from the margins. Both helper rectangles are rebuilt,
                // and the old ones are disposed first.
                m_viewXY.rbluo = m_viewXY.GetMarginsRectangle();
                if (rbjfz != null)
                {
                    rbjfz.Dispose();
                }
                rbjfz = m_rdGDI.MakeRectangle(m_viewXY.rbluo, 0d, ColorRD.White, ColorRD.White, 0d);
                if (rbjga != null)
                {
                    rbjga.Dispose();
                }
                rbjga = m_rdGDI.MakeRectangle(new RectangleRD(0f, 0f, (float)rbixd, (float)rbixc), 0d, ColorRD.White, ColorRD.White, 0d);
                RenderBackground();
                // A graph area with no width or height stops rendering. Before returning, it may
                // draw legend boxes (when entry 8 of _featureNumbers is positive) and posts an
                // information message when margins are not auto-adjusted and the chart is larger
                // than 1 by 1.
                if (m_viewXY.rbluo.Width <= 0f || m_viewXY.rbluo.Height <= 0f)
                {
                    if (_featureNumbers[8] > 0)
                    {
                        RenderLegendBoxes();
                    }
                    m_viewXY.rbluo = m_viewXY.GetMarginsRectangle();
                    if (!axisLayout.m_bAutoAdjustMargins && 1 < rbixd && 1 < rbixc)
                    {
                        OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, tawgm.rbqwg(78499), "", false, null);
                    }
                    RefreshYAxes();
                    return;
                }
                m_viewXY.rblum = m_viewXY.GetGraphSegmentInfo();
                // The current axis counts are recorded in the m_iPreviousTimerRound fields.
                m_viewXY.m_iPreviousTimerRoundYAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                m_viewXY.m_iPreviousTimerRoundXAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
                m_viewXY.rblup.X = m_viewXY.rbluo.X;
                m_viewXY.rblup.Y = m_viewXY.rbluo.Y;
                m_viewXY.rblup.Width = m_viewXY.rbluo.Width;
                m_viewXY.rblup.Height = m_viewXY.rbluo.Height;
                byte[] features = _featureNumbers;
                // When entries 8 and 9 are both zero, rendering stops after the background. rbjzw
                // is called with true here and again with false in the finally block.
                if (features[8] <= 0 && features[9] <= 0)
                {
                    rbjzw(previousRenderType, true);
                    RefreshYAxes();
                    return;
                }
                DrawGraphBackgroundGDI();
                // The full graph area is saved and put back only for print output, before the
                // margin border is drawn.
                RectangleRD savedGraphArea = m_viewXY.rbluo;
                // rblup, the clip, shrinks by one pixel on every side. rbluo moves its left and
                // top edges in by one but keeps its right and bottom edges. For example, X 50 and
                // width 400 become rblup X 51, width 398, and rbluo X 51, width 399.
                m_viewXY.rblup.X = m_viewXY.rbluo.X + 1;
                m_viewXY.rblup.Y = m_viewXY.rbluo.Y + 1;
                m_viewXY.rblup.Width = m_viewXY.rbluo.Width - 2;
                m_viewXY.rblup.Height = m_viewXY.rbluo.Height - 2;
                m_viewXY.rbluo.X = m_viewXY.rbluo.X + 1;
                m_viewXY.rbluo.Y = m_viewXY.rbluo.Y + 1;
                m_viewXY.rbluo.Width = m_viewXY.rbluo.Width - 1;
                m_viewXY.rbluo.Height = m_viewXY.rbluo.Height - 1;
                m_rdGDI.SetClipRect(m_viewXY.rblup);
                // The SVG or bitmap transform is saved before map drawing and assigned back
                // afterwards, so the series are drawn without any transform the map left behind.
                System.Drawing.Drawing2D.Matrix transform = null;
                if (rbjfw.m_destination == ElvaRo.Common.InternalEnums.Destination.FileSVG)
                {
                    transform = m_rdGDI.m_graphicsSVG.Transform;
                }
                else
                {
                    transform = m_rdGDI.m_graphics.Transform;
                }
                // When the zoom-pan aspect update returns true, this pass ends after refreshing
                // the Y axes.
                if (UpdateZoomPanAspectRatio())
                {
                    RefreshYAxes();
                    return;
                }
                bool hasXAxisData = false;
                if (m_viewXY.m_listXAxes != null)
                {
                    // Every X axis is laid out. At least one must have a non-empty visible range
                    // on page 0, or nothing else is drawn.
                    foreach (AxisX axis in m_viewXY.m_listXAxes)
                    {
                        axis.LayoutSegments(m_viewXY, rbixd, rbixc, rbjex, rbjey, rbjez, rbjfa);
                        if (axis.m_segments.ListVisibleRangePage0 != null && 0 < axis.m_segments.ListVisibleRangePage0.Count)
                        {
                            hasXAxisData = true;
                        }
                    }
                }
                if (!hasXAxisData)
                {
                    RefreshYAxes();
                    return;
                }
                bool intensityRendered = true;
                // Map layers come first. When the map names a layer index for intensity series,
                // intensityRendered becomes false and map points are drawn per axis below.
                if (m_viewXY.m_map != null && _featureNumbers[9] > 0)
                {
                    CheckMapDDFreeingStatus();
                    rbjed = true;
                    RefreshMap();
                    DrawMapTileLayersGDI(false);
                    if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                    {
                        DrawMapGeometryGDI();
                    }
                    else
                    {
                        intensityRendered = false;
                        DrawMapGeometryWithIntensitySeriesGDI(true);
                    }
                    DrawMapTileLayersGDI(true);
                    DrawMapFooter(false);
                    rbjed = true;
                }
                if (rbjfw.m_destination == ElvaRo.Common.InternalEnums.Destination.FileSVG)
                {
                    m_rdGDI.m_graphicsSVG.Transform = transform;
                }
                else
                {
                    m_rdGDI.m_graphics.Transform = transform;
                }
                m_viewXY.rblot(null, true);
                m_rdGDI.SetClipRect(m_viewXY.rblup);
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axis in m_viewXY.m_listXAxes)
                    {
                        // Static triggering grids marked as behind are drawn before the series;
                        // the ones not marked as behind are drawn after each axis's pages.
                        if (axis.m_enumScrollMode == XAxisScrollMode.Triggering && axis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                        {
                            if (axis.m_triggering.m_staticXGridMinorOptions.m_bVisible && axis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                            {
                                DrawStaticXGridMinorGDI(axis);
                            }
                            if (axis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                            {
                                DrawStaticXGridMajorGDI(axis);
                            }
                        }
                        if (!intensityRendered && _featureNumbers[9] > 0)
                        {
                            DrawMapPointsGDI(axis);
                        }
                    }
                }
                // If any axis is in sweeping mode, the batched X grid is skipped for both grid
                // orders.
                bool noSweeping = true;
                int xAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
                for (int index = 0; index < xAxisCount; index++)
                {
                    if (m_viewXY.m_listXAxes[index].m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        noSweeping = false;
                    }
                }
                // The grid order decides whether the X grids and the Y-axis grid layer are drawn
                // before or after the series pages.
                if (axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
                {
                    if (noSweeping)
                    {
                        DrawXAxisGridsInBatchGDI(xAxisCount);
                    }
                    DrawYAxesGDI(false, true);
                }
                // Bands and constant lines are flagged so their draw data counts as valid for this
                // pass.
                if (m_viewXY.m_listBands != null)
                {
                    foreach (Band band in m_viewXY.m_listBands)
                    {
                        band.m_bDraw2dDataValid = true;
                    }
                }
                if (m_viewXY.m_listConstantLineSeries != null)
                {
                    foreach (ConstantLine constantLine in m_viewXY.m_listConstantLineSeries)
                    {
                        constantLine.rbnbs = true;
                    }
                }
                CollectVisibleAnnotations();
                rbixo = rbjex;
                rbixp = rbjez;
                // Each X axis gets its pages rendered with the final flag false here. A second
                // pass with the flag true runs after the series titles.
                for (int index = 0; index < xAxisCount; index++)
                {
                    AxisX axis = m_viewXY.m_listXAxes[index];
                    if (axis != null)
                    {
                        axis.SetNewParent(m_viewXY);
                    }
                    bool sweeping = axis.m_enumScrollMode == XAxisScrollMode.Sweeping;
                    RenderPagesGDI(intensityRendered, noSweeping, index, axis, sweeping, false);
                    if (axis.m_triggering != null && axis.m_triggering.m_staticXGridMajorOptions != null && axis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                    {
                        if (axis.m_triggering.m_staticXGridMinorOptions.m_bVisible && axis.m_triggering.m_staticXGridMinorOptions.m_bBehind == false)
                        {
                            DrawStaticXGridMinorGDI(axis);
                        }
                        if (axis.m_triggering.m_staticXGridMajorOptions.m_bBehind == false)
                        {
                            DrawStaticXGridMajorGDI(axis);
                        }
                    }
                }
                m_viewXY.rblot(null, false);
                if (axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
                {
                    if (noSweeping)
                        DrawXAxisGridsInBatchGDI(xAxisCount);
                    DrawYAxesGDI(false, true);
                }
                DrawXAxes(false);
                DrawYAxesGDI(true, false);
                // When rbjfr is set, stored positioning settings are restored on the first rbjfp
                // entries of rbjfn and the flag is cleared, so this happens once.
                if (rbjfr)
                {
                    rbjfr = false;
                    for (int index = 0; index < rbjfp; index++)
                    {
                        rbjfn[index].RestoreStoredPositioningSettings();
                    }
                }
                m_rdGDI.GetClipRect();
                if (rbiwq == ElvaRo.Common.InternalEnums.Destination.Print)
                {
                    m_viewXY.rbluo = savedGraphArea;
                    if (rbiwd.m_tbMarginBorder.Visible)
                    {
                        RenderMarginBorder();
                    }
                }
                // The clip goes back to rbjgb, which was set to RectangleRD.Empty earlier, before
                // titles and legends are drawn.
                m_rdGDI.SetClipRect(rbjgb);
                if (features[8] > 0)
                {
                    DrawSeriesTitlesXY();
                    DrawAutoLocatedSeriesTitlesGDI();
                }
                for (int index = 0; index < xAxisCount; index++)
                {
                    AxisX axis = m_viewXY.m_listXAxes[index];
                    RenderPagesGDI(intensityRendered, noSweeping, index, axis, axis.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
                }
                // Polygon draw data is freed after both page passes.
                if (m_viewXY.m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries polygon in m_viewXY.m_listPolygonSeries)
                    {
                        polygon.FreeDrawData(false);
                    }
                }
                if (features[8] > 0)
                {
                    // The legend layout is computed again just before the legend boxes and the
                    // title are drawn.
                    rbjct.rbllo(m_viewXY, rbjbe, rbixd, rbixc, 5, rbjaj);
                    RenderLegendBoxes();
                    DrawTitleGDI(m_viewXY);
                }
                // The overlay depends on rbjbz.Status: 1 draws the corner overlay when rbjbc is
                // set, or else the info overlay when IsAcademic is true; 2 draws the centre
                // overlay.
                if (rbjbz.Status == 1)
                {
                    if (rbjbc)
                    {
                        RenderCornerOverlay();
                    }
                    else if (rbjbz.IsAcademic)
                    {
                        RenderInfoOverlay();
                    }
                }
                else if (rbjbz.Status == 2)
                {
                    RenderCenterOverlay();
                }
            }
            finally
            {
                // Runs on every exit. When SVG scaling was applied, rbixd, rbixc, rbixe and rbixf
                // all return to the saved values and rbiwg is set.
                rbjzw(previousRenderType, false);
                if (scaleDpi)
                {
                    // The restored size and rbixe and rbixf all get the saved values exactly.
                    rbixd = rbixh;
                    rbixc = rbixg;
                    rbixe = rbixh;
                    rbixf = rbixg;
                    rbiwg = true;
                }
            }
            // These flags are set only when the try block reaches its end. Early returns and
            // exceptions skip these lines even though the finally block runs.
            m_viewXY.rbluc = true;
            m_viewXY.rblud = true;
        }
        #endregion
    }
}
