/*
 * Positions series cursors on line-type series, composes and draws high-low and area series for
 * one X axis, paints their limit regions, and tests whether a client point lies on the chart.
 * UpdateAndRenderCursorSeriesShape starts from an already solved nearest-point result: lssr for
 * most series, lssrDigital for a DigitalLineSeries. It may move that result onto the data point
 * nearest the cursor X, gets a screen Y from CalculateYCoordinate, and then either draws a
 * horizontal hair-cross band or appends a point to listPointShapes. The cursor-position-change
 * values are ref parameters, so a caller passing the same variables for several series keeps the
 * snapped X that lies closest to the old cursor position. Both ComposeHighLowSeriesDrawData and
 * DrawHighLowSeries need a non-null m_rd and a sweep page index of 0 or 1. They hand the matching
 * series to their list-based counterparts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

using RepaintEventArgs = System.Windows.Forms.PaintEventArgs;
using PointDouble2D = ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D;


namespace ElvaRo.WPF.BindableCharting
{
    #region --- public class LightningChart ---

    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable

    {
        /// <summary>
        /// Updates the solve result for one series under one cursor and renders its tracking shape.
        /// fCenterX is read and written, because CalculateYCoordinate takes it by ref. renderDX
        /// picks m_rd when true, which is the default, and m_rdGDI when false. lineColor only
        /// matters when hair-cross color mixing is on.
        /// </summary>
        void UpdateAndRenderCursorSeriesShape(AxisX axisX, double xAxisMin, double xAxisMax,
            LineSeriesCursor cursor,
            List<ElvaRo.RenderingDefinitions.PointInt> listPointShapes,
            ref bool bSendCursorPosChangeEvent,
            ref double dCursorPositionXNew,
            double dCursorPositionXOld,
            ref double dCursorPositionXDiff,
            SeriesBaseXY seriesBaseXY,
            ColorRD lineColor,
            ref float fCenterX,
            ref LineSeriesCoordinateSolveResult lssr,
            ref DigitalLineSeriesCoordinateSolveResult lssrDigital,
            bool renderDX = true
           )
        {
            // firstDigital decides, all through the method, whether lssrDigital or lssr is read
            // and written. It is set only for DigitalLineSeries.
            bool firstDigital = false;
            if (seriesBaseXY is DigitalLineSeries)
            {
                firstDigital = true;

                // A failed solve returns before anything is drawn, so a series whose nearest point
                // could not be solved leaves listPointShapes and the event values as they were.
                if (lssrDigital.SolveStatus != LineSeriesSolveStatus.OK)
                {
                    return;
                }
            }
            else
            {
                if (lssr.SolveStatus != LineSeriesSolveStatus.OK)
                {
                    return;
                }
            }

            // Snapping moves the solve result onto an actual sample before the Y coordinate is
            // taken. The non-snapping path further down tells CalculateYCoordinate that the center
            // is already known.
            if (cursor.m_bSnapToPoints)
            {
                if (seriesBaseXY is PointLineSeries)
                {
                    #region --- PointLineSeries ---

                    // The search begins at the solved MinIndex and walks only forward while the
                    // distance to the cursor X keeps shrinking. For example, with point X values
                    // 1, 2, 3, 4, a cursor at 2.9 and MinIndex 0, the distances are 1.9, 0.9, 0.1
                    // and then 1.1, so t ends at 2.
                    PointLineSeries slin = seriesBaseXY as PointLineSeries;

                    int iOldMinIndex = lssr.MinIndex;
                    int t = iOldMinIndex;
                    // m_pointsType selects which array holds the data: m_points, or
                    // m_pointsWithErrors for points that carry error values.
                    double dDif = (slin.m_pointsType == PointsType.Points) ?
                                  Math.Abs(slin.m_points[iOldMinIndex].X - cursor.m_dXValue) :
                                  Math.Abs(slin.m_pointsWithErrors[iOldMinIndex].X - cursor.m_dXValue);

                    // A distance of zero is already an exact hit, so no search is needed.
                    if (dDif > 0)
                    {
                        for (int iPointIndex = lssr.MinIndex + 1; iPointIndex < slin.m_iActualPointCount; iPointIndex++)
                        {
                            double d2 = (slin.m_pointsType == PointsType.Points) ?
                                Math.Abs(slin.m_points[iPointIndex].X - cursor.m_dXValue) :
                                Math.Abs(slin.m_pointsWithErrors[iPointIndex].X - cursor.m_dXValue);
                            // The walk stops as soon as a distance fails to be strictly smaller.
                            // On a tie the earlier index is therefore kept.
                            if (!(d2 < dDif))
                            {
                                break;
                            }
                            else
                            {
                                dDif = d2;
                                t = iPointIndex;
                                // An exact match cannot be improved on, so the walk ends early.
                                if (d2 == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // Top and bottom collapse to the single snapped point's screen Y. NearestX is
                    // rewritten in every case, even when the index stays the same.
                    float coordTop = lssr.CoordTop;
                    float coordBottom = lssr.CoordBottom;
                    lssr.MinIndex = t;

                    if (slin.m_pointsType == PointsType.Points)
                    {
                        coordTop = coordBottom =
                            slin.m_axisY.ValueToCoordNonDPI(slin.m_points[t].Y);
                        lssr.NearestX = (int)slin.m_axisX.ValueToCoordNonDPI(
                            slin.m_points[t].X, false, null);
                    }
                    else
                    {
                        coordTop = coordBottom =
                            slin.m_axisY.ValueToCoordNonDPI(slin.m_pointsWithErrors[t].Y);
                        lssr.NearestX = (int)slin.m_axisX.ValueToCoordNonDPI(
                            slin.m_pointsWithErrors[t].X, false, null);
                    }

                    // If the walk stayed on the solved index, lssr keeps its solved CoordTop,
                    // CoordBottom and PointCount, which may span several points sharing one pixel
                    // column.
                    if (iOldMinIndex != lssr.MinIndex)
                    {
                        lssr.CoordTop = coordTop;
                        lssr.CoordBottom = coordBottom;
                        lssr.PointCount = 1;
                    }

                    {
                        // The snapped point's X value becomes a candidate for the new cursor
                        // position.
                        double d3 = (slin.m_pointsType == PointsType.Points) ?
                            slin.m_points[lssr.MinIndex].X : slin.m_pointsWithErrors[lssr.MinIndex].X;
                        double d4 = Math.Abs(dCursorPositionXOld - d3);

                        // The first candidate is always taken. Later ones replace it only when
                        // they are strictly closer to the old cursor position, so on a tie the
                        // earlier series wins.
                        if (!bSendCursorPosChangeEvent || d4 < dCursorPositionXDiff)
                        {
                            bSendCursorPosChangeEvent = true;
                            dCursorPositionXNew = d3;
                            dCursorPositionXDiff = d4;
                        }
                    }

                    #endregion
                }
                else if (seriesBaseXY is SampleDataSeries)
                {
                    #region --- SampleDataSeries ---

                    SampleDataSeries sindata = seriesBaseXY as SampleDataSeries;

                    // Adding 0.5 before the cast rounds to the nearest sample for non-negative
                    // offsets. For example, first time 0, frequency 1000 and cursor 0.0126 give
                    // 12.6 + 0.5 = 13.1, which is index 13.
                    int index = (int)((cursor.m_dXValue - sindata.m_dFirstSampleTimeStamp) * sindata.m_dSamplingFrequency + 0.5);

                    // lssr is changed only when the rounded index differs from the solved one and
                    // lies inside the sample count. This branch leaves the cursor-position-change
                    // values untouched.
                    if (lssr.MinIndex != index && 0 <= index && index < sindata.m_iActualPointCount)
                    {
                        // The sample time is index / frequency + first timestamp. It is mapped to
                        // an X pixel and rounded.
                        lssr.NearestX = (float)Math.Round(
                                             axisX.ValueToCoordNonDPI(
                                                 index / sindata.m_dSamplingFrequency + sindata.m_dFirstSampleTimeStamp,
                                                 xAxisMin, xAxisMax));

                        lssr.MinIndex = index;

                        // The sample format decides whether the double or the single array is
                        // read. Top and bottom both get that one sample's Y coordinate.
                        if (sindata.m_enumSampleFormat == SampleFormat.DoubleFloat)
                            lssr.CoordTop = lssr.CoordBottom = sindata.m_axisY.ValueToCoord(sindata.SamplesDouble[index],
                                                                                            false);
                        else
                            lssr.CoordTop =
                                lssr.CoordBottom =
                                sindata.m_axisY.ValueToCoord((double)sindata.SamplesSingle[index], false);

                        lssr.PointCount = 1;
                    }

                    #endregion
                }
                else if (firstDigital)
                {
                    #region --- digital line ---

                    DigitalLineSeries ds = seriesBaseXY as DigitalLineSeries;

                    // The cast truncates toward zero, so this gives the sample at or below the
                    // cursor time for non-negative offsets. The branch below then compares it with
                    // the next sample.
                    long index = (long)((cursor.m_dXValue - ds.m_dFirstSampleTimeStamp) * ds.m_dSamplingFrequency);
                    // Out-of-range indexes leave lssrDigital unchanged, and no position candidate
                    // is offered.
                    if (0 <= index && index < ds.m_lActualBitCount)
                    {
                        float f1 = (float)Math.Round(axisX.ValueToCoordNonDPI(
                            index / ds.m_dSamplingFrequency + ds.m_dFirstSampleTimeStamp, xAxisMin, xAxisMax));
                        float f2 = (float)Math.Round(axisX.ValueToCoordNonDPI(
                            (index + 1) / ds.m_dSamplingFrequency + ds.m_dFirstSampleTimeStamp, xAxisMin, xAxisMax));

                        // The choice is made in rounded pixel coordinates against the solved
                        // NearestX. A tie goes to index + 1, except at the last sample, which is
                        // kept, since index + 1 would equal m_lActualBitCount.
                        if (index + 1 >= ds.m_lActualBitCount || Math.Abs(f1 - lssrDigital.NearestX) < Math.Abs(f2 - lssrDigital.NearestX))
                        {
                            lssrDigital.MinIndex = index;
                        }
                        else
                        {
                            lssrDigital.MinIndex = index + 1;
                        }


                        // This is the time of the chosen sample, and it is used as the
                        // cursor-position candidate.
                        double dXX = lssrDigital.MinIndex / ds.m_dSamplingFrequency + ds.m_dFirstSampleTimeStamp;
                        // The Y value read from the series has m_dOffset added before it is mapped
                        // to a screen Y.
                        double dYY = ds.GetSeriesDataPointFromIndex(lssrDigital.MinIndex).m_Y;

                        lssrDigital.CoordTop =
                            lssrDigital.CoordBottom = ds.m_axisY.ValueToCoord(dYY + ds.m_dOffset, false);

                        lssrDigital.PointCount = 1;

                        // This uses the same nearest-to-old-position rule as the other branches.
                        double d2 = Math.Abs(dCursorPositionXOld - dXX);

                        if (!bSendCursorPosChangeEvent || d2 < dCursorPositionXDiff)
                        {
                            bSendCursorPosChangeEvent = true;
                            dCursorPositionXNew = dXX;
                            dCursorPositionXDiff = d2;
                        }
                    }

                    #endregion
                }
                else if (seriesBaseXY is SampleDataBlockSeries)
                {
                    #region --- SampleDataBlockSeries ---

                    SampleDataBlockSeries ds = seriesBaseXY as SampleDataBlockSeries;

                    // This truncates toward zero in the same way as the digital branch. The closer
                    // of index and index + 1 is then chosen by screen X; the last sample is kept.
                    int index = (int)((cursor.m_dXValue - ds.m_dFirstSampleTimeStamp) * ds.m_dSamplingFrequency);

                    // The index must lie within the actual point count before any sample is read.
                    if (0 <= index && index < ds.m_iActualPointCount)
                    {
                        float f1 = (float)Math.Round(axisX.ValueToCoordNonDPI(
                            index / ds.m_dSamplingFrequency + ds.m_dFirstSampleTimeStamp, xAxisMin, xAxisMax));
                        float f2 = (float)Math.Round(axisX.ValueToCoordNonDPI(
                            (index + 1) / ds.m_dSamplingFrequency + ds.m_dFirstSampleTimeStamp, xAxisMin, xAxisMax));

                        if (index + 1 >= ds.m_iActualPointCount || Math.Abs(f1 - lssr.NearestX) < Math.Abs(f2 - lssr.NearestX))
                        {
                            lssr.MinIndex = index;
                        }
                        else
                        {
                            lssr.MinIndex = index + 1;
                        }

                        double dXX = lssr.MinIndex / ds.m_dSamplingFrequency + ds.m_dFirstSampleTimeStamp;
                        double dYY;
                        // GetValueAtIndex supplies the raw value, and m_dOffset is added below, as
                        // in the digital branch.
                        ds.GetValueAtIndex(lssr.MinIndex, out dYY);

                        lssr.CoordTop = lssr.CoordBottom = ds.m_axisY.ValueToCoord(dYY + ds.m_dOffset, false);

                        lssr.PointCount = 1;

                        double d2 = Math.Abs(dCursorPositionXOld - dXX);

                        // This uses the same candidate rule as the other snapped branches.
                        if (!bSendCursorPosChangeEvent || d2 < dCursorPositionXDiff)
                        {
                            bSendCursorPosChangeEvent = true;
                            dCursorPositionXNew = dXX;
                            dCursorPositionXDiff = d2;
                        }
                    }

                    #endregion
                }
                else if (seriesBaseXY is LiteLineSeries)
                {
                    #region --- LiteLineSeries ---

                    // This branch keeps MinIndex and NearestX as solved. It fills in the Y
                    // coordinates and the position candidate from the point at that index.
                    LiteLineSeries lls = seriesBaseXY as LiteLineSeries;

                    int index;
                    PointDouble2D v = new PointDouble2D(double.NaN, double.NaN);
                    int iDataBlock;
                    int iActualSample;

                    // For a solved result, the point lookup starts at m_iStartBlockIndexForAllData
                    // with that block's sample index, and v receives the point at MinIndex.
                    if (lssr.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        iDataBlock = lls.m_iStartBlockIndexForAllData;
                        iActualSample = lls.m_aSampleIndex[iDataBlock];

                        index = lssr.MinIndex;
                        lls.GetPointAtIndex(index, ref iDataBlock, ref iActualSample, out v);
                    }
                    else
                    {
                        int iSampleInBlock;
                        // Otherwise the index comes from the cursor X, as the point at or below
                        // it, together with its data block.
                        index = lls.GetIndexBelowOrAtX(cursor.m_dXValue, out iDataBlock, out iSampleInBlock);
                    }

                    // The sample index is re-read from whichever block was chosen above, before
                    // any further lookup.
                    iActualSample = lls.m_aSampleIndex[iDataBlock];

                    // v is used only for an index inside the point count. Outside that range it
                    // stays NaN and nothing is written.
                    if (0 <= index && index < lls.m_iActualPointCount)
                    {
                        if (lssr.SolveStatus != LineSeriesSolveStatus.OK)
                        {
                            lls.GetPointAtIndex(index, ref iDataBlock, ref iActualSample, out v);
                        }

                        lssr.CoordTop = lssr.CoordBottom = lls.m_axisY.ValueToCoord(v.m_Y + lls.m_dOffset, false);

                        lssr.PointCount = 1;

                        // The point's own X value is the position candidate.
                        double d1 = v.m_X;
                        double d2 = Math.Abs(dCursorPositionXOld - d1);

                        if (!bSendCursorPosChangeEvent || d2 < dCursorPositionXDiff)
                        {
                            bSendCursorPosChangeEvent = true;
                            dCursorPositionXNew = d1;
                            dCursorPositionXDiff = d2;
                        }
                    }

                    #endregion
                }

                bool bCursorCenterAlreadyCalculated = false;

                if (cursor.m_bSnapToPoints)
                {
                    if (firstDigital)
                    {
                        fCenterX = lssrDigital.NearestX;
                    }
                    else
                    {
                        // fCenterX takes the NearestX from the result that matches the series
                        // type, which the snapping above may have moved.
                        fCenterX = lssr.NearestX;
                    }
                }
                else
                {
                    if (firstDigital)
                    {
                        if (lssrDigital.PointCount == 1)
                        {
                            bCursorCenterAlreadyCalculated = true;
                        }
                    }
                    else if (lssr.PointCount == 1)
                    {
                        bCursorCenterAlreadyCalculated = true;
                    }
                }

                // These copies are taken after snapping, so they hold the snapped point's Y when
                // the index changed.
                float fCoordTop;
                float fCoordBottom;

                if (firstDigital)
                {
                    fCoordTop = lssrDigital.CoordTop;
                    fCoordBottom = lssrDigital.CoordBottom;
                }
                else
                {
                    fCoordTop = lssr.CoordTop;
                    fCoordBottom = lssr.CoordBottom;

                }

                // s is the screen Y of the tracking point. Both solve results are passed, and
                // firstDigital tells CalculateYCoordinate which one applies.
                int s = seriesBaseXY.CalculateYCoordinate(
                    ref fCenterX,
                    firstDigital,
                    lssr, lssrDigital,
                    bCursorCenterAlreadyCalculated,
                    xAxisMin, xAxisMax,
                    null
                    );

                // A hair cross is a filled horizontal rectangle spanning the plot width between
                // the margins. Its top and height are worked out below.
                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float hairCrossW = 1;
                    // By default the band is centered between top and bottom. For example, a top
                    // of 100 and a bottom of 120 give 110.
                    float coord = fCoordTop + fCoordBottom;
                    {
                        coord /= 2;
                    }
                    if (bCursorCenterAlreadyCalculated)
                    {
                        coord = s;
                    }

                    // With the track Y range shown, the band covers top to bottom and is at least
                    // one pixel high. For example, a top of 100 and a bottom of 100.4 give a
                    // height of 0.4, which is raised to 1.
                    if (cursor.m_bIndicateTrackYRange)
                    {
                        hairCrossW = (float)fCoordBottom - (float)fCoordTop;

                        if (bCursorCenterAlreadyCalculated)
                        {
                            coord = s;
                        }
                        else
                        {
                            coord = fCoordTop;
                        }

                        if (hairCrossW < 1)
                        {
                            hairCrossW = 1;
                        }
                    }
                    else if (cursor.m_bThinHairCross)
                    {
                        hairCrossW = 1;
                    }
                    else
                    {
                        // A line-width band is centered on its Y. For example, a width of 3 with a
                        // top of 110 puts its top at 108.5.
                        hairCrossW = (float)cursor.m_lineStyle.m_dWidth;

                        if (bCursorCenterAlreadyCalculated)
                        {
                            coord = s - hairCrossW / 2;
                        }
                        else
                        {
                            coord = fCoordTop - hairCrossW / 2;
                        }
                    }

                    // The band starts at the left margin. Its width is the client width minus both
                    // margins, truncated to an integer.
                    RectangleRD rect = new RectangleRD(m_viewXY.m_iMarginLeft,
                                                      coord,
                                                      (int)(m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight),
                                                      hairCrossW);

                    ColorRD colorHC;

                    // With mixing on, the cursor color is blended with the series line color using
                    // a factor of 40.0.
                    if (cursor.m_bHairCrossColorMixing)
                    {
                        colorHC = cursor.m_lineStyle.m_color.CalculateGradient(lineColor, 40.0);
                    }
                    else
                    {
                        colorHC = cursor.m_lineStyle.m_color;
                    }

                    // renderDX chooses between the two renderers for the hair-cross rectangle.
                    if (renderDX)
                    {
                        m_rd.DrawRect(rect, colorHC);
                    }
                    else
                    {
                        m_rdGDI.DrawRect(rect, colorHC);
                    }
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                {
                    // Point tracking only records the truncated center X and s here, and draws
                    // nothing.
                    listPointShapes.Add(new ElvaRo.RenderingDefinitions.PointInt((int)fCenterX, s));
                }
            }
            else
            {
                // Without snapping, the solved result is used as it is, and the center is passed
                // as already calculated.
                int s = seriesBaseXY.CalculateYCoordinate(
                    ref fCenterX,
                    firstDigital,
                    lssr, lssrDigital,
                    true,
                    xAxisMin, xAxisMax,
                    null
                    );

                // int.MinValue means no Y coordinate could be found, so nothing is drawn or
                // recorded for this series.
                if (s == int.MinValue)
                {
                    return;
                }

                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float hairCrossW = 1;
                    // The band rules match the snapping path, except that the default position is
                    // s itself rather than the midpoint of top and bottom.
                    float coord = s;

                    if (cursor.m_bIndicateTrackYRange)
                    {
                        // The range comes from the solve result that matches the series type.
                        hairCrossW = firstDigital ? lssrDigital.CoordBottom - lssrDigital.CoordTop : lssr.CoordBottom - lssr.CoordTop;
                        coord = firstDigital ? lssrDigital.CoordTop : lssr.CoordTop;

                        if (hairCrossW < 1)
                        {
                            hairCrossW = 1;
                        }
                    }
                    else if (cursor.m_bThinHairCross)
                    {
                        hairCrossW = 1;
                    }
                    else
                    {
                        hairCrossW = (float)cursor.m_lineStyle.m_dWidth;
                        coord = s - hairCrossW / 2;
                    }

                    RectangleRD rect = new RectangleRD(m_viewXY.m_iMarginLeft,
                                                      coord,
                                                      (int)(m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight),
                                                      hairCrossW);

                    ColorRD colorHC;

                    if (cursor.m_bHairCrossColorMixing)
                    {
                        colorHC = cursor.m_lineStyle.m_color.CalculateGradient(lineColor, 40.0);
                    }
                    else
                    {
                        colorHC = cursor.m_lineStyle.m_color;
                    }

                    if (renderDX)
                    {
                        m_rd.DrawRect(rect, colorHC);
                    }
                    else
                    {
                        m_rdGDI.DrawRect(rect, colorHC);
                    }
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                {
                    listPointShapes.Add(new ElvaRo.RenderingDefinitions.PointInt((int)fCenterX, s));
                }
            }
        }

        #region --- ComposeHighLowSeriesDrawData ---

        /// <summary>
        /// Compose geometric drawing data for all HighLowSeries.
        /// </summary>
        private void ComposeHighLowSeriesDrawData(AxisX axisX, double xAxisMin, double xAxisMax,
                                            int sweepPageIndex, double firstValueToDraw, int pageCount)
        {
            // Without a DirectX renderer there is nothing to compose against, so nothing is done.
            if (m_rd == null)
            {
                return;
            }

            // Only sweep pages 0 and 1 are handled. Any other index returns at once.
            if (sweepPageIndex < 0 || sweepPageIndex > 1)
            {
                return;
            }



            // The list holds every visible HighLowSeries on this axis, followed by every visible
            // AreaSeries on it, each group in the order of its view list.
            System.Collections.Generic.IList<HighLowSeriesBase> listOfSeriesThatHasXAxisX = new System.Collections.Generic.List<HighLowSeriesBase>();

            // Collect HighLowSeries and AreaSeries.
            int iNumSeries = m_viewXY.m_listHighLowSeries.Count;
            for (int i = 0; i < iNumSeries; i++)
            {
                HighLowSeries s = m_viewXY.m_listHighLowSeries[i];
                if (s.m_axisX == axisX)
                {
                    if (s.m_bVisible)
                    {
                        listOfSeriesThatHasXAxisX.Add(s);
                    }
                }
            }

            int iNumAreaSeries = m_viewXY.m_listAreaSeries.Count;
            for (int i = 0; i < iNumAreaSeries; i++)
            {
                AreaSeries s = m_viewXY.m_listAreaSeries[i];
                if (s.m_axisX == axisX)
                {
                    if (s.m_bVisible)
                    {
                        listOfSeriesThatHasXAxisX.Add(s);
                    }
                }
            }

            // The list-based overload is called only when at least one series matched.
            if (0 < listOfSeriesThatHasXAxisX.Count)
            {
                ComposeHighLowSeriesDrawData(listOfSeriesThatHasXAxisX, pageCount, firstValueToDraw, sweepPageIndex,
                                             xAxisMin, xAxisMax);
            }

        }
        #endregion
        #region --- DrawHighLowSeries ---

        /// <summary>
        /// Draw all visible HighLowSeries.
        /// </summary>
        private void DrawHighLowSeries(AxisX axisX, double xAxisMin, double xAxisMax,
                                            int sweepPageIndex, double firstValueToDraw, int pageCount)
        {
            // This applies the same renderer and sweep-page guards as
            // ComposeHighLowSeriesDrawData.
            if (m_rd == null)
            {
                return;
            }

            if (sweepPageIndex < 0 || sweepPageIndex > 1)
            {
                return;
            }

            // The series to draw are taken from the view for this axis rather than gathered here.
            System.Collections.Generic.IList<HighLowSeriesBase> listOfSeriesThatHasXAxisX = m_viewXY.GetHighLowSeriesOfAxisX(axisX);

            if (0 < listOfSeriesThatHasXAxisX.Count)
            {
                DoDrawHighLowSeries(listOfSeriesThatHasXAxisX, sweepPageIndex, axisX, xAxisMin, xAxisMax, false, pageCount);
            }

        }
        #endregion
        #region --- Draw regions of HighLowSeries ---

        /// <summary>
        /// Paints the graph-area background for one high-low series: a fill, optional exceed and
        /// deceed bands, and a highlight overlay. reversedData switches the choice between the
        /// normal and the reverse fill.
        /// </summary>
        private void DrawHighLowSeriesRegions(HighLowSeriesBase hls, bool reversedData)
        {

            // y1 is the deceed limit's screen Y, and y2 is the exceed limit's screen Y.
            float y1 = hls.m_fDeceedCoordinate;
            float y2 = hls.m_fExceedCoordinate;

            // The graph rectangle edges are truncated to whole pixels for the band rectangles.
            int iLeft = (int)m_viewXY.m_drawRoundGraphRect.Left;
            int iTop = (int)m_viewXY.m_drawRoundGraphRect.Top;
            int iRight = (int)m_viewXY.m_drawRoundGraphRect.Right;
            int iBottom = (int)m_viewXY.m_drawRoundGraphRect.Bottom;

            ColorRD highlight = hls.m_colorSimpleHighlight;
            bool bHighlight = hls.IsHighlighted();

            if (bHighlight)
            {
                // Blink highlighting raises m_iActiveEffectCount and uses the chart-wide blink
                // fill color instead of the series' own highlight color.
                if (hls.m_mouseHighlight == Highlight.Blink)
                {

                    #region --- Blink ---

                    m_iActiveEffectCount++;
                    highlight = m_colorFillBlinkOnHighLowSeries;

                    #endregion
                }
                else
                {
                    highlight = hls.m_colorSimpleHighlight;
                }
            }

            // This records whether this pass painted the series highlighted.
            hls.m_bIsDrawnHighlighted = bHighlight;

            // The band between the limits starts at the smaller Y and spans their distance,
            // whatever their order on screen.
            float y = (y1 < y2 ? y1 : y2);
            float length = Math.Abs(y1 - y2);

            if (hls.m_bUseLimits)
            {
                RectangleRD rect1 = new
                    RectangleRD(iLeft, y, (int)(iRight - iLeft), length);

                // The XOR picks the reverse fill when exactly one of axis reversal and
                // reversedData is set. For example, a reversed axis with reversed data uses
                // m_fill.
                if (hls.m_axisY.m_bReversed ^ reversedData)
                {
                    DrawRectFill(rect1, hls.m_fillReverse, false, m_viewXY.m_drawRoundGraphRectInside);
                }
                else
                {
                    DrawRectFill(rect1, hls.m_fill, false, m_viewXY.m_drawRoundGraphRectInside);
                }

                #region --- Highlight ---

                // The highlight here covers the whole graph rectangle, clipped with
                // RectangleRD.Empty. The Fill is disposed straight after use.
                if (bHighlight)
                {
                    Fill fill = new Fill(null);
                    fill.m_color = highlight;
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;

                    RectangleRD rect2 = m_viewXY.m_drawRoundGraphRect;
                    DrawRectFill(rect2, fill, false, RectangleRD.Empty);
                    fill.Dispose();
                }

                #endregion

                // On a reversed Y axis, the exceed color runs from y2 down to the bottom and the
                // deceed color from the top to y1. These are drawn after the fill, so they paint
                // over it.
                if (hls.m_axisY.m_bReversed)
                {
                    m_rd.DrawRect(new RectangleRD(iLeft, (float)y2, (int)(iRight - iLeft), (float)(iBottom - y2 + 1)),
                                  hls.m_colorExceed);
                    m_rd.DrawRect(
                        new RectangleRD(iLeft, (float)iTop, (int)(iRight - iLeft), (float)(y1 - iTop + 0.5f)),
                        hls.m_colorDeceed);
                }
                else
                {
                    // Not reversed: with a top of 10, a bottom of 210, y2 = 60 and y1 = 150, the
                    // exceed band is 50 high at 10, and the deceed band is 61 high at 150.
                    m_rd.DrawRect(new RectangleRD(iLeft, (float)iTop, (int)(iRight - iLeft), (float)(y2 - iTop)),
                                  hls.m_colorExceed);

                    m_rd.DrawRect(
                        new RectangleRD(iLeft, (float)y1, (int)(iRight - iLeft), (float)(iBottom - y1 + 1)),
                        hls.m_colorDeceed);
                }
            }
            else
            {
                // Use normal fill style.
                RectangleRD rect = new RectangleRD((int)iLeft, (float)iTop, (int)(iRight - iLeft), (int)(iBottom - iTop));

                if (hls.m_axisY.m_bReversed ^ reversedData)
                {
                    DrawRectFill(rect, hls.m_fillReverse, false, m_viewXY.m_drawRoundGraphRectInside);
                }
                else
                {
                    DrawRectFill(rect, hls.m_fill, false, m_viewXY.m_drawRoundGraphRectInside);
                }
            }

            #region --- Highlight ---

            // The final highlight overlay is clipped to the inner graph rectangle and drawn after
            // every other region.
            if (bHighlight)
            {
                Fill fill = new Fill(null);
                fill.m_color = highlight;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;

                RectangleRD rect3 = m_viewXY.m_drawRoundGraphRect;
                DrawRectFill(rect3, fill, false, m_viewXY.m_drawRoundGraphRectInside);
                fill.Dispose();
            }

            #endregion
        }

        #endregion

        #region --- public bool IsPositionOver(int x, int y) ---

        /// <summary>
        /// Checks if given position is over this instance.
        /// </summary>
        /// <param name="x">x position in client coordinates</param>
        /// <param name="y">y position in client coordinates</param>
        /// <returns>
        /// True if position given is inside chart area.
        /// False if position isn't over this instance.
        /// </returns>
        public bool IsPositionOver(int x, int y)
        {
            // Check if point x,y is inside of this chart control.
            if (0 <= x && x <= m_iClientSizeW && 0 <= y && y <= m_iClientSizeH)
            {
                // Both edges count as inside. With a client width of 400, x = 400 returns true,
                // while x = 401 and x = -1 return false.
                return true;
            }
            return false;
        }

        #endregion


    }



    #endregion



}
